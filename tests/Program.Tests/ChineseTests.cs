using Xunit;

namespace Program.Tests
{
    // Chinese poker / Susun (lobby game 16): table 9 joined from the lobby, a round, then the table's jobs; bob sits at seat 1, carol at seat 3.
    public class ChineseTests
    {
        private const string Game = "scene_chinese/";
        private const string Ok = "click UIManage/General/MessageDialog/UIContent/Body/Buttons/btnOK_Center";
        private const string Hand = "[100002,200003,400007,200009,300009,400009,200005,300005,100014,100013,100012,100011,100010]";

        private static string Reply(string cmd, string data)
        {
            return "server " + cmd + " {\"errorCode\":0,\"errorMessage\":\"\",\"data\":" + data + "}";
        }

        // Joins table 9 from the lobby's list and takes seat 2 (the server's seat 2 is the view's seat 1).
        private static Script Sit()
        {
            return new Script().Do("http /cek_balance.php {\"data\":{\"balance\":300000,\"userOnline\":1,\"jackpot\":0,\"tcoin\":0}}",
                "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":9,\"roomName\":\"Susun Jade\",\"maxPlayer\":4,"
                    + "\"totalPlayer\":2,\"server\":\"127.0.0.1:9933\",\"zone\":\"susun\",\"version\":\"SFS2X\"}]}",
                "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}", "scene scene_lobby 16 alice", "notify lobby.roomtype@change",
                "wait 1", "type scene_lobby/inputSearchTable Jade", "notify lobby.findroom@change", "wait 1", "notify lobby.roomlist@select row 0",
                "await joinRoomByTableId", "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo",
                Reply("g_getinfo", "{\"roomName\":\"Susun Jade\",\"gameNo\":301,\"maxPlayer\":4,\"unitAmount\":1000,\"minBalance\":50000,\"allowSwap\":true,"
                    + "\"jackpotPayout\":{},\"royaltyPayout\":{},\"naturalPayout\":{},\"scoopPayout\":{},"
                    + "\"players\":[{\"userId\":\"bob\",\"seatNo\":1,\"balance\":800000},{\"userId\":\"carol\",\"seatNo\":3,\"balance\":400000}]}"),
                "click " + Game + "players/1/btnSeat", "await g_sit", Reply("g_sit", "{\"userId\":\"alice\",\"seatNo\":2,\"balance\":300000}"));
        }

        private static Script Deal(Script run, string special)
        {
            return run.Do(Reply("g_startgame", "{\"gameNo\":302,\"time\":60}"),
                Reply("g_dealcards", "{\"players\":[{\"userId\":\"bob\",\"seatNo\":1},{\"userId\":\"alice\",\"seatNo\":2},{\"userId\":\"carol\",\"seatNo\":3}]}"),
                Reply("g_dealhole", "{\"userId\":\"alice\",\"seatNo\":2,\"cards\":" + Hand + ",\"specialRank\":\"" + special + "\"}"), "wait 3");
        }

        private static Script Showdown(Script run)
        {
            return run.Do(Reply("g_startshowdown", "{\"users\":[{\"userId\":\"alice\",\"seatNo\":2,\"cards\":" + Hand + ",\"ranks\":[{\"name\":\"HIGH_CARD\"},"
                    + "{\"name\":\"FULL_HOUSE\"},{\"name\":\"ROYAL_FLUSH\"}]},{\"userId\":\"carol\",\"seatNo\":3,\"isMisSet\":true,\"cards\":" + Hand + "}]}"),
                Reply("g_showdown", "{\"stage\":4,\"stageData\":[{\"userId\":\"alice\",\"seatNo\":2,\"unitGained\":2,\"totalUnit\":2},"
                    + "{\"userId\":\"carol\",\"seatNo\":3,\"unitGained\":-2,\"totalUnit\":-2}]}"), "print " + Game + "players/1/unitGains/0",
                Reply("g_showdown", "{\"stage\":2,\"stageData\":[{\"userId\":\"alice\",\"seatNo\":2,\"unitGained\":3,\"totalUnit\":5}]}"),
                "print " + Game + "panRoomView/txtGameState",
                Reply("g_scoop", "{\"fromUserId\":\"alice\",\"fromSeatNo\":2,\"toUserId\":\"carol\",\"toSeatNo\":3,\"fromTotalUnit\":11,\"toTotalUnit\":-9}"),
                "print " + Game + "players/2/txtGainedTotal", Reply("g_endshowdown", "{\"users\":[{\"userId\":\"alice\",\"seatNo\":2,\"realWinLose\":10450,"
                    + "\"fee\":550,\"cards\":" + Hand + "},{\"userId\":\"carol\",\"seatNo\":3,\"realWinLose\":-9000,\"cards\":" + Hand + "}]}"), "wait 1");
        }

        [Fact]
        public void RoundGoesFromSitAndBetThroughArrangingSwapAndShowdown()
        {
            Script run = Deal(Sit().Do("click " + Game + "panBetView/betButtons/1", "click " + Game + "panBetView/btnConfirmBet", "await g_bet"), "NONE")
                .Do("click " + Game + "panCardView/btnSortByRank", "click " + Game + "panCardView/initHolders/0/0", "click " + Game + "panCardView/btnReset",
                "click " + Game + "panCardView/btnAutoFill", "await g_sortcards", Reply("g_sortcards", "{\"userId\":\"alice\",\"seatNo\":2,\"cards\":" + Hand + "}"),
                "await g_preapplycards", Reply("g_preapplycards", "{\"isMisSet\":true}"), "print " + Game + "panCardView/txtStatus",
                "click " + Game + "panCardView/btnOk", "await g_applycards", Reply("g_applycards", "{\"userId\":\"alice\",\"seatNo\":2,\"cards\":" + Hand
                    + ",\"ranks\":[{\"name\":\"HIGH_CARD\"},{\"name\":\"FULL_HOUSE\"},{\"name\":\"ROYAL_FLUSH\"}]}"), "print " + Game + "players/1/panRanks",
                Reply("g_startswapcard", "{\"time\":15}"), Reply("g_dealswaphole", "{\"cards\":" + Hand + "}"), "click " + Game + "panSwapView/cards/0",
                "click " + Game + "panSwapView/cards/1", "click " + Game + "panSwapView/btnSwap", "await g_requestswapcard",
                Reply("g_requestswapcard", "{\"userId\":\"bob\",\"seatNo\":1,\"isSwapCard\":false}"), "print " + Game + "players/0/txtStatus",
                Reply("g_endswapcard", "{\"hasSwapPhrase\":true,\"swapCandidates\":[{\"userId\":\"alice\",\"seatNo\":2,\"swapCount\":2}]}"), "wait 1");
            string o = Showdown(run).Do("print " + Game + "players/1/txtWin", Reply("g_finishgame", "{}"), "wait 1", "print " + Game + "panRoomView/txtBalance").Output;
            Assert.Contains(">> sfs2x ext g_sit {\"seatNo\":2}", o);
            Assert.Contains(">> sfs2x ext g_bet {\"betAmount\":5000}", o);
            Assert.Contains(">> sfs2x ext g_preapplycards {\"cards\":" + Hand + "}", o);
            Assert.Contains("txtStatus: Wrong", o);
            Assert.Contains(">> sfs2x ext g_applycards {\"cards\":" + Hand + ",\"natural\":false}", o);
            Assert.Contains("2: ROYAL_FLUSH", o);
            Assert.Contains(">> sfs2x ext g_requestswapcard {\"isSwapCard\":true,\"cards\":[100002,200003]}", o);
            Assert.Contains("txtStatus: NO SWAP", o);
            Assert.Contains("0: +2", o);
            Assert.Contains("txtGameState: Back", o);
            Assert.Contains("txtGainedTotal: Total:-9", o);
            Assert.Contains("txtWin: + 10,450<color=#FBFD43FF>(550)</color>", o);
            Assert.Contains("txtBalance: 310,450", o);
        }

        [Fact]
        public void NaturalHandIsShownAndSubmittedAsNatural()
        {
            string o = Deal(Sit(), "SIXPAIRS").Do("print " + Game + "panCardView/txtNaturalTitle", "click " + Game + "panCardView/btnAutoFill", "await g_sortcards",
                Reply("g_sortcards", "{\"userId\":\"alice\",\"seatNo\":2,\"cards\":" + Hand + "}"), "click " + Game + "panCardView/btnNaturalConfirm",
                "await g_applycards").Output;
            Assert.Contains("txtNaturalTitle: Six pairs", o);
            Assert.Contains(">> sfs2x ext g_applycards {\"cards\":" + Hand + ",\"natural\":true}", o);
        }

        [Fact]
        public void BetUnderTheUnitAmountIsRefused()
        {
            string o = Sit().Do("click " + Game + "panBetView/btnConfirmBet", "wait 1").Output;
            Assert.Contains("-- dialog MessageDialog:  | The bet is under the minimum bet.", o);
            Assert.DoesNotContain("g_bet", o);
        }

        [Fact]
        public void ChatIsSentAndShownInTheBubbleAndTheLog()
        {
            string o = Sit().Do("type " + Game + "panChatView/inputChat hello table", "await g_chat",
                Reply("g_chat", "{\"seatNo\":2,\"userId\":\"alice\",\"message\":\"hello table\"}"), "print " + Game + "players/1/panBubbleChat",
                "notify log@click", "print " + Game + "panLogView").Output;
            Assert.Contains(">> sfs2x ext g_chat {\"message\":\"hello table\"}", o);
            Assert.Contains("panBubbleChat: hello table", o);
            Assert.Contains("<color=#0BFA21>alice</color>: hello table", o);
        }

        [Fact]
        public void StickerIsPickedAndSent()
        {
            string o = Sit().Do("notify menu_Emoticon@click", "notify sticker@click finch_3", "await g_emoji").Output;
            Assert.Contains(">> sfs2x ext g_emoji {\"emo\":\"finch_3\"}", o);
        }

        [Fact]
        public void JackpotIsBoughtAndAWinIsShown()
        {
            string o = Sit().Do("toggle " + Game + "panRoomView/jackpotToggles/1 on", "notify buyjackpot@change", "await g_buyjackpot",
                Reply("g_buyjackpot", "{\"userId\":\"alice\",\"seatNo\":2,\"amount\":500}"), "print " + Game + "panRoomView/panBoughtJackpot",
                Reply("g_winjackpot", "{\"user\":\"bob\",\"prizeName\":\"DRAGON\",\"jackpot\":250000,\"prizeType\":1,\"seatNo\":1}"),
                "print " + Game + "panRoomView/panJackpotReward", "wait 3", "print " + Game + "players/1/txtBalance", "print " + Game + "players/0/txtBalance").Output;
            Assert.Contains(">> sfs2x ext g_buyjackpot {\"isBuy\":true,\"amount\":500}", o);
            Assert.Contains("Buy jackpot: 500", o);
            Assert.Contains("winJPMoney: 250,000", o);
            Assert.Contains("txtBalance: 299,500", o);
            Assert.Contains("txtBalance: 1,050,000", o);
        }

        [Fact]
        public void GameLogAndHistoryShowTheHand()
        {
            string o = Showdown(Deal(Sit(), "NONE")).Do(Reply("g_finishgame", "{}"), "wait 1", "notify log@click", "print " + Game + "panLogView",
                "click " + Game + "panMenuView/btnHistory", "print " + Game + "panHistoryView/m_content").Output;
            Assert.Contains("<color=#0BFA21>alice</color> sits down", o);
            Assert.Contains("wins 10,450 (550) \n2d 3h 7c \n9h 9s 9c 5h 5s \nAd Kd Qd Jd 10d", o);
            Assert.Contains("m_capturePrefab(Clone)", o);
        }

        [Fact]
        public void StandUpIsRefusedWhilePlayingThenFreesTheSeat()
        {
            string o = Deal(Sit(), "NONE").Do("click " + Game + "panMenuView/btnStandUp", Ok, Reply("g_finishgame", "{}"), "wait 1",
                "click " + Game + "panMenuView/btnStandUp", "await g_standup", Reply("g_standup", "{\"userId\":\"alice\",\"seatNo\":2}"),
                "print " + Game + "players/1/panSeatView").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", o);
            Assert.Contains(">> sfs2x ext g_standup {}", o);
            Assert.Contains("panSeatView\n", o.Replace("\r", ""));
        }

        [Fact]
        public void LeavingIsRefusedWhilePlayingThenGoesBackToTheLobby()
        {
            string o = Deal(Sit(), "NONE").Do("click " + Game + "panMenuView/btnLobby", Ok, Reply("g_finishgame", "{}"), "wait 1",
                "click " + Game + "panMenuView/btnLobby", "wait 1").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", o);
            Assert.Contains("-- scene loaded scene_lobby", o);
        }
    }
}
