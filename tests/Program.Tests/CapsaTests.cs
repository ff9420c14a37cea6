using Xunit;

namespace Program.Tests
{
    // Capsa (lobby game 6, new stack): a table joined from the lobby, a round, then the table's jobs; alice sits at the first seat, bob at seat 2, carol at seat 3.
    public class CapsaTests
    {
        private const string Game = "scene_capsa_new/";
        private const string Ok = "click UIManage/General/MessageDialog/UIContent/Body/Buttons/btnOK_Center";
        private const string Hand = "[100002,200003,400007,200009,300009,400009,200005,300005,100014,100013,100012,100011,100010]";

        private static string Reply(string cmd, string data)
        {
            return "server " + cmd + " {\"errorCode\":0,\"errorMessage\":\"\",\"data\":" + data + "}";
        }

        // Joins table 7 from the lobby's list and takes seat 1 (the server's seat 1 is the view's seat 0).
        private static Script Sit()
        {
            return new Script().Do("scene scene_lobby 6 alice", "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":7,"
                    + "\"roomName\":\"Capsa Ruby\",\"maxPlayer\":3,\"totalPlayer\":2,\"server\":\"capsa.example:9933\",\"zone\":\"Capsa\",\"version\":\"SFS2X\"}]}",
                "notify lobby.roomtype@change", "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}",
                "notify lobby.roomlist@select 0 0", "await joinRoomByTableId", "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo",
                Reply("g_getinfo", "{\"roomName\":\"Capsa Ruby\",\"gameNo\":101,\"maxPlayer\":3,\"minBet\":1000,\"maxBet\":20000,\"sideBet\":5000,"
                    + "\"players\":[{\"userId\":\"bob\",\"seatNo\":2,\"balance\":1000000},{\"userId\":\"carol\",\"seatNo\":3,\"balance\":500000}]}"),
                "click " + Game + "players/0/btnSeat", "await g_sit",
                Reply("g_sit", "{\"userId\":\"alice\",\"seatNo\":1,\"balance\":300000}"));
        }

        private static Script Deal(Script run, string cards)
        {
            return run.Do(Reply("g_startgame", "{\"gameNo\":102,\"time\":60}"),
                Reply("g_dealcards", "{\"players\":[{\"userId\":\"alice\",\"seatNo\":1},{\"userId\":\"bob\",\"seatNo\":2},{\"userId\":\"carol\",\"seatNo\":3}]}"),
                Reply("g_dealhole", "{\"userId\":\"alice\",\"seatNo\":1,\"cards\":" + cards + "}"), "wait 2");
        }

        private static Script Showdown(Script run)
        {
            return run.Do(Reply("g_startshowdown", "{}"), Reply("g_showdown", "{\"winners\":[{\"userId\":\"alice\",\"seatNo\":1,\"winAmount\":19000,"
                + "\"feeAmount\":1000,\"cards\":" + Hand + ",\"ranks\":[{\"name\":\"NOTHING\"},{\"name\":\"FULL_HOUSE\"},{\"name\":\"ROYAL_FLUSH\"}]}],"
                + "\"losers\":[{\"userId\":\"carol\",\"seatNo\":3,\"loseAmount\":10000,\"isMisSet\":true}]}"), "wait 2");
        }

        [Fact]
        public void RoundGoesFromBetAndSideBetThroughArrangingToShowdown()
        {
            Script run = Sit().Do(Reply("g_startbet", "{\"time\":15}"), "click " + Game + "panBetView/betButtons/2",
                "click " + Game + "panBetView/betButtons/2", "click " + Game + "panBetView/betButtons/1", "click " + Game + "panBetView/btnConfirmBet",
                "await g_bet", Reply("g_bet", "{\"userId\":\"alice\",\"seatNo\":1,\"amount\":20000}"),
                Reply("g_requestsidebet", "{\"otherId\":\"carol\",\"sideBetAmount\":5000}"), "click " + Game + "players/0/panSideBetView/btnChallenge",
                "await g_asksidebet", Reply("g_asksidebet", "{\"askUserId\":\"alice\",\"answerUserId\":\"carol\"}"), "print " + Game + "players/0/panSideBetView/txtStatus",
                Reply("g_answersidebet", "{\"askUserId\":\"alice\",\"answerUserId\":\"carol\",\"accept\":true}"), "print " + Game + "players/0/panSideBetView/txtStatus");
            Deal(run, "[200003,100014,300009,100002,100013,200005,400009,100012,400007,100011,300005,200009,100010]");
            foreach (int card in new[] { 3, 0, 8, 5, 10, 1, 4, 7, 9, 12, 11, 2, 6 })
                run.Do("click " + Game + "panCardView/initHolders/" + card + "/" + card);
            run.Do("await g_preapplycards", Reply("g_preapplycards", "{\"isMisSet\":true}"), "print " + Game + "panCardView/txtStatus",
                "click " + Game + "panCardView/btnReset", "click " + Game + "panCardView/btnAutoFill", "await g_sortcards",
                Reply("g_sortcards", "{\"userId\":\"alice\",\"seatNo\":1,\"cards\":" + Hand + "}"), "await g_preapplycards",
                Reply("g_preapplycards", "{\"isMisSet\":false}"), "click " + Game + "panCardView/btnOk", "await g_applycards",
                Reply("g_applycards", "{\"userId\":\"alice\",\"seatNo\":1,\"cards\":" + Hand + ",\"ranks\":[{\"type\":1,\"name\":\"NOTHING\"},"
                    + "{\"type\":7,\"name\":\"FULL_HOUSE\"},{\"type\":10,\"name\":\"ROYAL_FLUSH\"}]}"), "wait 1", "print " + Game + "players/0/panRanks");
            Showdown(run).Do(Reply("g_resultsidebet", "{\"players\":[{\"userId\":\"alice\",\"seatNo\":1,\"results\":[{\"userId\":\"carol\",\"amount\":4750,\"feeAmount\":250}]}]}"),
                "print " + Game + "players", Reply("g_finishgame", "{}"), Reply("g_clear", "{}"),
                Reply("g_balance", "{\"userId\":\"alice\",\"balance\":323750}"), "wait 1", "print " + Game + "panRoomView/txtBalance");
            string o = run.Output;
            Assert.Contains(">> sfs2x ext g_sit {\"seatNo\":1}", o);
            Assert.Contains(">> sfs2x ext g_bet {\"betAmount\":20000}", o);
            Assert.Contains(">> sfs2x ext g_asksidebet {\"askUserId\":\"alice\",\"answerUserId\":\"carol\"}", o);
            Assert.Contains("txtStatus: Pending", o);
            Assert.Contains("txtStatus: Accepted", o);
            Assert.Contains(">> sfs2x ext g_preapplycards {\"cards\":[200009,300009,400009,100014,100013,100012,100011,100010,100002,200003,400007,200005,300005]}", o);
            Assert.Contains("txtStatus: Wrong", o);
            Assert.Contains(">> sfs2x ext g_applycards {\"cards\":" + Hand + "}", o);
            Assert.Contains("2: Royal flush", o);
            Assert.Contains("txtWin: + 19,000", o);
            Assert.Contains("txtStatus: WIN", o);
            Assert.Contains("txtResult: +4,750", o);
            Assert.Contains("txtStatus: WRONG", o);
            Assert.Contains("txtBalance: 323,750", o);
        }

        [Fact]
        public void BetUnderTheTableMinimumIsRefused()
        {
            string o = Sit().Do(Reply("g_startbet", "{\"time\":15}"), "click " + Game + "panBetView/btnConfirmBet", "wait 1").Output;
            Assert.Contains("-- dialog MessageDialog:  | The bet is under the minimum bet.", o);
            Assert.DoesNotContain("g_bet", o);
        }

        [Fact]
        public void ChatIsSentAndShownInTheBubbleAndTheLog()
        {
            string o = Sit().Do("type " + Game + "panChatView/inputChat hello table", "await g_chat",
                Reply("g_chat", "{\"seatNo\":1,\"userId\":\"alice\",\"message\":\"hello table\"}"), "print " + Game + "players/0/panBubbleChat",
                "notify log@click", "print " + Game + "panLogView/chatLogContent").Output;
            Assert.Contains(">> sfs2x ext g_chat {\"message\":\"hello table\"}", o);
            Assert.Contains("panBubbleChat: hello table", o);
            Assert.Contains("logPrefab(Clone): <color=#FA0B0B>alice</color>: hello table", o);
        }

        [Fact]
        public void StickerIsPickedAndSent()
        {
            string o = Sit().Do("notify menu_Emoticon@click", "click " + Game + "panEmoticonView/m_emoticonContent/3", "await g_emoji",
                Reply("g_emoji", "{\"seatNo\":1,\"userId\":\"alice\",\"emo\":\"finch_3\"}")).Output;
            Assert.Contains(">> sfs2x ext g_emoji {\"emo\":\"finch_3\"}", o);
        }

        [Fact]
        public void GameLogAndHistoryShowTheHand()
        {
            Script run = Deal(Sit(), Hand);
            string o = Showdown(run).Do("notify log@click", "print " + Game + "panLogView/gameLogContent",
                "click " + Game + "panMenuView/btnHistory", "print " + Game + "panHistoryView/m_content").Output;
            Assert.Contains("<color=#FA0B0B>alice</color> sits down", o);
            Assert.Contains("<color=#FA0B0B>alice</color> wins 19,000", o);
            Assert.Contains("m_capturePrefab(Clone)", o);
        }

        [Fact]
        public void StandUpIsRefusedWhilePlayingThenFreesTheSeat()
        {
            string o = Deal(Sit(), Hand).Do("click " + Game + "panMenuView/btnStandUp", Ok, Reply("g_finishgame", "{}"),
                "click " + Game + "panMenuView/btnStandUp", "await g_standup", Reply("g_standup", "{\"userId\":\"alice\",\"seatNo\":1}"),
                "print " + Game + "players/0/panSeatView").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", o);
            Assert.Contains(">> sfs2x ext g_standup {}", o);
            Assert.Contains("panSeatView\n", o.Replace("\r", ""));
        }

        [Fact]
        public void LeavingIsRefusedWhilePlayingThenGoesBackToTheLobby()
        {
            string o = Deal(Sit(), Hand).Do("click " + Game + "panMenuView/btnLobby", Ok, Reply("g_finishgame", "{}"),
                "click " + Game + "panMenuView/btnLobby", "wait 1").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", o);
            Assert.Contains("-- scene loaded scene_lobby", o);
        }
    }
}
