using Xunit;

namespace Program.Tests
{
    // All-In poker (lobby game 11): table 41 joined from the lobby, alice seated at seat 2 with 20K; bob (seat 1) and carol (seat 4) play.
    public class AllInTests
    {
        private const string Game = "scene_poker_allin/";

        private static string Reply(string cmd, string data)
        {
            return "server " + cmd + " {\"errorCode\":0,\"errorMessage\":\"\",\"data\":" + data + "}";
        }

        private static Script Join()
        {
            return new Script().Do("scene scene_lobby 11 alice", "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":41,"
                    + "\"roomName\":\"All-In Ruby\",\"maxPlayer\":9,\"totalPlayer\":2,\"minBuy\":10000,\"maxBuy\":100000,\"smallBlind\":200,\"bigBlind\":400,"
                    + "\"server\":\"allin.example:9933\",\"zone\":\"allinpoker\",\"version\":\"SFS2X\"}]}",
                "notify lobby.roomtype@change", "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}", "wait 1",
                "notify lobby.roomlist@select 0 0", "await joinRoomByTableId", "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo",
                Reply("g_getinfo", "{\"tableName\":\"All-In Ruby\",\"betTime\":15,\"maxPlayer\":9,\"gameNo\":700,\"minBuy\":10000,\"maxBuy\":100000,"
                    + "\"smallBlind\":200,\"bigBlind\":400,\"dealerBtn\":4,\"jackpotPrizeList\":{\"prize1\":500,\"prize2\":1000,\"prize3\":2000},"
                    + "\"players\":[{\"userId\":\"bob\",\"nickName\":\"Bob\",\"seatNo\":1,\"buyIn\":30000,\"balance\":90000},"
                    + "{\"userId\":\"carol\",\"nickName\":\"Carol\",\"seatNo\":4,\"buyIn\":25000,\"balance\":70000}]}"));
        }

        private static Script Sit()
        {
            return Join().Do("notify seat@click 2", "await g_balance", Reply("g_balance", "{\"balance\":150000}"),
                "type " + Game + "m_cashDialogView/inputChipAmount 20000", "click " + Game + "m_cashDialogView/submitButton", "await g_sit",
                Reply("g_sit", "{\"userId\":\"alice\",\"nickName\":\"Alice\",\"seatNo\":2,\"buyIn\":20000,\"balance\":130000}"));
        }

        private static string Option(int call)
        {
            return Reply("g_betoption", "{\"seatNo\":2,\"userId\":\"alice\",\"callAmount\":" + call + "}");
        }

        [Fact]
        public void ARoundIsPlayedCalledAndWonAllInWithAFlush()
        {
            string output = Sit().Do(Reply("g_askplay", "{\"time\":10}"), "wait 2", "print " + Game + "m_timmerText", "notify action.Play@click", "await g_play",
                Reply("g_startgame", "{\"gameNo\":701,\"userIds\":[\"bob\",\"alice\",\"carol\"]}"),
                Reply("g_act", "{\"act\":1,\"seatNo\":1,\"amount\":200}"), Reply("g_act", "{\"act\":2,\"seatNo\":2,\"amount\":400}"),
                Reply("g_dealhole", "{\"seatNo\":2,\"cards\":[300014,300012]}"), "wait 2", "print " + Game + "Players/1/m_holeCard",
                "toggle " + Game + "m_prebetCallAny on", Reply("g_betturn", "{\"seatNo\":2}"), Option(400), "wait 1",
                Reply("g_act", "{\"act\":5,\"seatNo\":2,\"amount\":400}"), Reply("g_act", "{\"act\":8,\"seatNo\":1,\"amount\":29800}"),
                Reply("g_betturn", "{\"seatNo\":2}"), Option(19200), "print " + Game + "m_buttonCheckOrCall", "notify action.CheckOrCall@click", "await g_act",
                Reply("g_act", "{\"act\":8,\"seatNo\":2,\"amount\":19200}"), Reply("g_act", "{\"act\":9,\"seatNo\":4}"),
                Reply("g_makepot", "{\"pots\":[40000]}"), Reply("g_dealtcard", "{\"state\":\"FLOP\",\"cards\":[300009,300005,100013]}"),
                Reply("g_dealtcard", "{\"state\":\"TURN\",\"cards\":[200002]}"), Reply("g_dealtcard", "{\"state\":\"RIVER\",\"cards\":[300003]}"),
                "print " + Game + "CommunityCards",
                Reply("g_showdown", "{\"potId\":1,\"potAmount\":40000,\"winners\":[{\"seatNo\":2,\"winAmount\":38000,\"feeAmount\":2000,\"handType\":5,"
                    + "\"cards\":[300014,300012],\"handResult\":[300014,300012,300009,300005,300003]}],\"losers\":[{\"seatNo\":1,\"cards\":[100008,200008]}]}"),
                "wait 3", "print " + Game + "Players/1/m_lbChips", "print " + Game + "m_winnerCardRank").Output.Replace("\r", "");
            Assert.Contains(">> sfs2x ext g_sit {\"seatNo\":2,\"buyIn\":20000}", output);
            Assert.Contains("m_timmerText: 8", output);
            Assert.Contains(">> sfs2x ext g_play {}", output);
            Assert.Contains("m_holeCard\n  0\n  1\n  2 (inactive)", output);
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"call\",\"amount\":400}", output);
            Assert.Contains("spButtonTitle: ALL-IN", output);
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"allin\"}", output);
            Assert.Contains("CommunityCards\n  0\n  1\n  2\n  3\n  4\n  5 (inactive)", output);
            Assert.Contains("m_lbChips: 38,000", output);
            Assert.Contains("m_winnerCardRank: Flush", output);
        }

        [Fact]
        public void JackpotIsBoughtAndItsWinnerShownThenHidden()
        {
            string output = Sit().Do("toggle " + Game + "m_buyJackpot/1 on", "notify buyjackpot@change", "await g_buyjackpot",
                Reply("g_buyjackpotsuccess", "{\"amount\":1000}"), "print " + Game + "m_jackPotMoney",
                Reply("g_winjackpot", "{\"user\":\"alice\",\"jackpot\":1000}"), "print " + Game + "m_jackPotWinView",
                "wait 3", "print " + Game + "m_jackPotWinView").Output.Replace("\r", "");
            Assert.Contains(">> sfs2x ext g_buyjackpot {\"isBuy\":true,\"amount\":1000}", output);
            Assert.Contains("m_jackPotMoney: Buy jackpot: 1,000", output);
            Assert.Contains("m_jackPotWinView\n  m_jackPotWinView\n  m_userWinInfo: ALICE", output);
            Assert.Contains("m_jackPotWinView (inactive)", output); // hidden 2.5 s after its shake
        }

        [Fact]
        public void ChatIsSentAndShownInTheBubble()
        {
            string output = Sit().Do("notify menu_Chat@confirmed gg", "await g_chat", Reply("g_chat", "{\"seatNo\":1,\"message\":\"nice hand\"}"),
                "print " + Game + "Players/0/m_bubbleLabel").Output;
            Assert.Contains(">> sfs2x ext g_chat {\"message\":\"gg\"}", output);
            Assert.Contains("m_bubbleLabel: nice hand", output);
        }

        [Fact]
        public void HistoryOpensWithTheRoundsCapture()
        {
            string output = Sit().Do(Reply("g_startgame", "{\"gameNo\":701,\"userIds\":[\"bob\",\"alice\"]}"), Reply("g_finishgame", "{}"),
                "notify menu_History@click", "wait 1", "print " + Game + "m_historyDialogView").Output;
            Assert.Contains("m_historyDialogView", output);
            Assert.DoesNotContain("m_historyDialogView (inactive)", output);
            Assert.Contains("m_content\n    m_capturePrefab(Clone)", output.Replace("\r", ""));
        }

        [Fact]
        public void LeaveOnThePlayPanelStandsUp()
        {
            string output = Sit().Do(Reply("g_askplay", "{\"time\":10}"), "notify action.Leave@click", "await g_standup",
                Reply("g_standup", "{\"seatNo\":2,\"userId\":\"alice\"}"), "print " + Game + "Players/1", "print " + Game + "Seats/1").Output.Replace("\r", "");
            Assert.Contains(">> sfs2x ext g_standup {}", output);
            Assert.Contains("\n1 (inactive)\n", output);
            Assert.EndsWith("\n1\n", output);
        }

        [Fact]
        public void LeavingIsRefusedWhilePlayingThenGoesBackToTheLobby()
        {
            string output = Sit().Do(Reply("g_startgame", "{\"gameNo\":701,\"userIds\":[\"bob\",\"alice\"]}"), "notify menu_ExitToLobby@click",
                Reply("g_showdown", "{\"potId\":1,\"potAmount\":800,\"winners\":[{\"seatNo\":1,\"winAmount\":800}],\"losers\":[]}"), "wait 2",
                "notify menu_ExitToLobby@click", "wait 2").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", output);
            Assert.Contains(">> sfs2x ext g_standup {}", output);
            Assert.Contains("-- scene loaded scene_lobby", output.Substring(output.IndexOf("You cannot leave during a game.")));
        }

        [Fact]
        public void ATakenSeatIsRefused()
        {
            string output = Join().Do("notify seat@click 4").Output;
            Assert.Contains("-- dialog MessageDialog:  | This seat is taken.", output);
            Assert.DoesNotContain(">> sfs2x ext g_balance", output);
        }
    }
}
