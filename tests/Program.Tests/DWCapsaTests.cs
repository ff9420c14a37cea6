using System.Linq;
using Xunit;

namespace Program.Tests
{
    // DW Capsa (lobby game 6, zone "capsa", scene_capsa): a table joined from the lobby as alice (seat 2); bob sits at seat 1, carol at seat 3.
    public class DWCapsaTests
    {
        private const string Game = "scene_capsa/";
        private const string Hand = "[100002,200003,400007,100009,200009,300009,200005,300005,100010,100011,100012,100013,100014]";

        private static string Reply(string cmd, string data)
        {
            return "server " + cmd + " {\"errorCode\":0,\"errorMessage\":\"\",\"data\":" + data + "}";
        }

        private static Script Join()
        {
            return new Script().Do("scene scene_lobby 6 alice", "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":9,"
                    + "\"roomName\":\"Capsa Gold\",\"maxPlayer\":4,\"totalPlayer\":2,\"server\":\"127.0.0.1:9933\",\"zone\":\"capsa\",\"version\":\"SFS2X\"}]}",
                "notify lobby.roomtype@change", "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}",
                "notify lobby.roomlist@select 0 0", "await g_getinfo",
                Reply("g_getinfo", "{\"roomName\":\"Capsa Gold\",\"gameNo\":201,\"maxPlayer\":4,\"minBet\":1000,\"maxBet\":500000,\"sideBet\":5000,"
                    + "\"players\":[{\"userId\":\"bob\",\"seatNo\":1,\"balance\":1000000},{\"userId\":\"carol\",\"seatNo\":3,\"balance\":500000}]}"));
        }

        private static Script Sit()
        {
            return Join().Do("notify seat@click 2", "await g_sit", Reply("g_sit", "{\"userId\":\"alice\",\"seatNo\":2,\"balance\":300000}"));
        }

        [Fact]
        public void RoundGoesFromBetAndSideBetsThroughArrangingToShowdown()
        {
            Script run = Sit().Do(Reply("g_startbet", "{\"time\":15}"));
            for (int i = 0; i < 4; i++) run.Do("click " + Game + "m_cashDialogView/m_coinButtons/4");
            run.Do("print " + Game + "m_cashDialogView/lbCurrentBuyAmount", "click " + Game + "m_cashDialogView/m_clearBetBtn",
                "click " + Game + "m_cashDialogView/m_coinButtons/2", "click " + Game + "m_cashDialogView/m_confirmBet", "await g_bet",
                Reply("g_bet", "{\"userId\":\"alice\",\"seatNo\":2,\"amount\":11000}"),
                Reply("g_requestsidebet", "{\"otherId\":\"carol\",\"sideBetAmount\":5000}"),
                "click " + Game + "Players/1/m_sideBetChallengeView/m_playerBetViews/0/btnAccept", "await g_asksidebet",
                Reply("g_answersidebet", "{\"askUserId\":\"alice\",\"answerUserId\":\"carol\",\"accept\":true}"),
                Reply("g_asksidebet", "{\"askUserId\":\"bob\",\"answerUserId\":\"alice\"}"),
                "click " + Game + "Players/1/m_sideBetReceiveView/m_playerBetViews/1/btnAccept", "await g_answersidebet",
                Reply("g_answersidebet", "{\"askUserId\":\"bob\",\"answerUserId\":\"alice\",\"accept\":true}"),
                Reply("g_sit", "{\"userId\":\"nina\",\"seatNo\":4,\"balance\":200000}"), Reply("g_requestsidebet", "{\"otherId\":\"nina\",\"sideBetAmount\":5000}"),
                "click " + Game + "Players/1/m_sideBetChallengeView/m_playerBetViews/0/btnAccept", "await g_asksidebet",
                Reply("g_answersidebet", "{\"askUserId\":\"alice\",\"answerUserId\":\"nina\",\"accept\":false}"),
                "print " + Game + "Players/1/m_sideBetReceiveView/m_playerBetViews/1",
                Reply("g_startgame", "{\"gameNo\":202,\"time\":60}"), Reply("g_dealcards", "{\"players\":[{\"userId\":\"alice\",\"seatNo\":2},{\"userId\":\"carol\",\"seatNo\":3}]}"),
                Reply("g_dealhole", "{\"userId\":\"alice\",\"seatNo\":2,\"cards\":[100010,100011,100012,100013,100014,100009,200009,300009,200005,300005,100002,200003,400007]}"),
                "click " + Game + "m_handCardView/suitSortButton");
            for (int i = 0; i < 13; i++) run.Do("click " + Game + "m_handCardView/m_playerCard/" + i);
            run.Do("await g_preapplycards", Reply("g_preapplycards", "{\"isMisSet\":true}"), "print " + Game + "Players/1/m_action",
                "click " + Game + "m_handCardView/resetButton");
            foreach (int i in new[] { 13, 14, 15, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }) run.Do("click " + Game + "m_handCardView/m_playerCard/" + i);
            run.Do("click " + Game + "m_handCardView/submitButton", "await g_applycards",
                Reply("g_applycards", "{\"userId\":\"alice\",\"seatNo\":2,\"cards\":" + Hand + ",\"ranks\":[{\"name\":\"HIGH_CARD\"},{\"name\":\"FULL_HOUSE\"},{\"name\":\"ROYAL_FLUSH\"}]}"),
                Reply("g_showdown", "{\"winners\":[{\"userId\":\"alice\",\"seatNo\":2,\"winAmount\":19000,\"feeAmount\":1000,\"cards\":" + Hand
                    + ",\"ranks\":[{\"name\":\"HIGH_CARD\"},{\"name\":\"FULL_HOUSE\"},{\"name\":\"ROYAL_FLUSH\"}]}],\"losers\":[{\"userId\":\"carol\",\"seatNo\":3,\"loseAmount\":10000,\"isMisSet\":true}]}"),
                "print " + Game + "Players/1/m_playerCardView/m_cardLineStatusThird", "print " + Game + "Players/1/m_lbChipWins",
                "print " + Game + "Players/2/m_action", "print " + Game + "m_balance",
                Reply("g_resultsidebet", "{\"players\":[{\"userId\":\"alice\",\"seatNo\":2,\"results\":[{\"userId\":\"carol\",\"amount\":5000},{\"userId\":\"bob\",\"amount\":5000}]}]}"),
                "print " + Game + "m_balance",
                Reply("g_clear", "{}"), Reply("g_startbet", "{\"time\":15}"), "click " + Game + "m_cashDialogView/m_lastBetBtn");
            string o = run.Output;
            Assert.Contains("-- scene loaded scene_capsa", o);
            Assert.Contains(">> sfs2x ext g_sit {\"seatNo\":2}", o);
            Assert.Contains("lbCurrentBuyAmount: 300K", o);
            Assert.Contains(">> sfs2x ext g_asksidebet {\"askUserId\":\"alice\",\"answerUserId\":\"carol\"}", o);
            Assert.Contains(">> sfs2x ext g_answersidebet {\"askUserId\":\"bob\",\"answerUserId\":\"alice\",\"accept\":true}", o);
            Assert.Contains(">> sfs2x ext g_asksidebet {\"askUserId\":\"alice\",\"answerUserId\":\"nina\"}", o);
            Assert.Contains("lbUserId: bob\n  lbBetAmount: 5,000\n  btnAccept (inactive)\n  btnIgnore (inactive)\n  contentView\n", o.Replace("\r", ""));
            Assert.Contains(">> sfs2x ext g_preapplycards {\"cards\":[300005,300009,400007,100011,100010,200003,200005,200009,100002,100009,100014,100013,100012]}", o);
            Assert.Contains("m_action: <color=red>Wrong</color>", o);
            Assert.Contains(">> sfs2x ext g_applycards {\"cards\":" + Hand + "}", o);
            Assert.Contains("m_cardLineStatusThird: ROYAL_FLUSH", o);
            Assert.Contains("m_lbChipWins: 19,000", o);
            Assert.Contains("m_action: <color=red>LOSE</color>", o);
            Assert.Contains("m_balance: 319,000", o);
            Assert.Contains("m_balance: 329,000", o);
            Assert.Equal(2, o.Split(">> sfs2x ext g_bet {\"betAmount\":11000}").Length - 1);
            Assert.DoesNotContain("Exception", o);
        }

        [Fact]
        public void ConfirmWithNoCoinChosenBetsTheMinimumAndTheDialogShowsNoOldAmount()
        {
            string o = Sit().Do(Reply("g_startbet", "{\"time\":15}"), "click " + Game + "m_cashDialogView/m_coinButtons/2", "click " + Game + "m_cashDialogView/m_confirmBet",
                "await g_bet", Reply("g_bet", "{\"userId\":\"alice\",\"seatNo\":2,\"amount\":10000}"), Reply("g_clear", "{}"), Reply("g_startbet", "{\"time\":15}"),
                "print " + Game + "m_cashDialogView/lbCurrentBuyAmount", "click " + Game + "m_cashDialogView/m_confirmBet").Output;
            Assert.Contains("lbCurrentBuyAmount: 0", o);
            Assert.Contains(">> sfs2x ext g_bet {\"betAmount\":1000}", o);
        }

        [Fact]
        public void A2XTableWithNoZoneGoesToTheNewCapsa()
        {
            string o = new Script().Do("scene scene_lobby 6 alice", "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":15,"
                    + "\"roomName\":\"Capsa Ruby\",\"maxPlayer\":4,\"totalPlayer\":1,\"server\":\"127.0.0.1:9933\",\"version\":\"SFS2X\"}]}",
                "notify lobby.roomtype@change", "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}",
                "notify lobby.roomlist@select 0 0", "await joinRoomByTableId", "server joinRoomByTableId {\"errorCode\":0}", "wait 1").Output;
            Assert.Contains("-- scene loaded scene_capsa_new", o);
            Assert.DoesNotContain("-- scene loaded scene_capsa\n", o);
        }

        [Fact]
        public void TakenSeatIsRefusedWithoutARequest()
        {
            string o = Join().Do("notify seat@click 1").Output;
            Assert.Contains("-- dialog MessageDialog:  | This seat is taken.", o);
            Assert.DoesNotContain("g_sit", o);
        }

        [Fact]
        public void ChatIsSentAndShownInTheBubble()
        {
            string o = Sit().Do("notify menu_Chat@confirmed good game", "await g_chat",
                Reply("g_chat", "{\"userId\":\"alice\",\"seatNo\":2,\"message\":\"good game\"}"), "print " + Game + "Players/1/m_bubbleLabel").Output;
            Assert.Contains(">> sfs2x ext g_chat {\"message\":\"good game\"}", o);
            Assert.Contains("m_bubbleLabel: good game", o);
        }

        [Fact]
        public void HistoryDialogOpensWithTheRoundPlayed()
        {
            string o = Sit().Do("print " + Game + "m_historyDialogView/m_dialogView", Reply("g_startgame", "{\"gameNo\":202,\"time\":60}"),
                Reply("g_showdown", "{\"winners\":[],\"losers\":[{\"userId\":\"alice\",\"seatNo\":2,\"loseAmount\":1000}]}"), "wait 1",
                "notify menu_History@click", "print " + Game + "m_historyDialogView/m_dialogView", "print " + Game + "m_historyDialogView/m_content").Output;
            Assert.Contains("m_dialogView (inactive)", o);
            Assert.Contains("m_dialogView\nm_content\n  m_capturePrefab(Clone)", o);
        }

        [Fact]
        public void StandUpIsRefusedInAHandThenSentAndLeavingGoesBackToTheLobby()
        {
            string o = Sit().Do(Reply("g_startbet", "{\"time\":15}"), "click " + Game + "m_cashDialogView/m_coinButtons/2",
                "click " + Game + "m_cashDialogView/m_confirmBet", "await g_bet", Reply("g_bet", "{\"userId\":\"alice\",\"seatNo\":2,\"amount\":10000}"), "notify menu_StandUp@click",
                Reply("g_startgame", "{\"gameNo\":202,\"time\":60}"), Reply("g_dealcards", "{\"players\":[{\"userId\":\"alice\",\"seatNo\":2}]}"),
                "notify menu_StandUp@click", Reply("g_clear", "{}"), "notify menu_StandUp@click", "await g_standup",
                Reply("g_standup", "{\"userId\":\"alice\",\"seatNo\":2}"), "print " + Game + "Players/1/m_lbUserId", "notify menu_ExitToLobby@click", "wait 1").Output;
            Assert.Equal(2, o.Split('\n').Count(l => l == "-- dialog MessageDialog:  | You cannot leave during a game."));
            Assert.Single(o.Split('\n'), l => l.StartsWith(">> sfs2x ext g_standup"));
            Assert.Contains("m_lbUserId\n", o.Replace("\r", ""));
            Assert.Contains("-- scene loaded scene_lobby", o.Substring(o.IndexOf("g_standup")));
        }
    }
}
