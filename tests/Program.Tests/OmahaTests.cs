using Xunit;

namespace Program.Tests
{
    // Omaha (lobby game 13): table 31 joined from the lobby, alice seated at seat 3 with 50K; bob (seat 1) and carol (seat 5) play.
    public class OmahaTests
    {
        private const string Game = "scene_poker_omaha/";

        private static string Reply(string cmd, string data)
        {
            return "server " + cmd + " {\"errorCode\":0,\"errorMessage\":\"\",\"data\":" + data + "}";
        }

        private static Script Sit()
        {
            return new Script().Do("scene scene_lobby 13 alice", "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":31,"
                    + "\"roomName\":\"Omaha Jade\",\"maxPlayer\":9,\"totalPlayer\":2,\"minBuy\":20000,\"maxBuy\":200000,\"smallBlind\":500,\"bigBlind\":1000,"
                    + "\"server\":\"omaha.example:9933\",\"zone\":\"omaha\",\"version\":\"SFS2X\"}]}",
                "notify lobby.roomtype@change", "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}",
                "type scene_lobby/inputSearchTable Jade", "notify lobby.findroom@change", "wait 1", "notify lobby.roomlist@select 0 0",
                "await joinRoomByTableId", "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo",
                Reply("g_getinfo", "{\"tableName\":\"Omaha Jade\",\"betTime\":15,\"maxPlayer\":9,\"gameNo\":501,\"chatEnabled\":true,\"minBuy\":20000,"
                    + "\"maxBuy\":200000,\"smallBlind\":500,\"bigBlind\":1000,\"dealerBtn\":5,\"players\":[{\"userId\":\"bob\",\"nickName\":\"Bob\",\"seatNo\":1,"
                    + "\"buyIn\":50000,\"balance\":400000},{\"userId\":\"carol\",\"nickName\":\"Carol\",\"seatNo\":5,\"buyIn\":80000,\"balance\":300000}]}"),
                "notify seat@click 3", "await g_balance", Reply("g_balance", "{\"balance\":300000}"),
                "type " + Game + "m_cashDialogView/inputChipAmount 50000", "click " + Game + "m_cashDialogView/submitButton", "await g_sit",
                Reply("g_sit", "{\"userId\":\"alice\",\"nickName\":\"Alice\",\"seatNo\":3,\"buyIn\":50000,\"balance\":250000}"));
        }

        private const string Turn = "server g_betoption {\"errorCode\":0,\"data\":{\"seatNo\":3,\"userId\":\"alice\",\"callAmount\":0,\"minRaise\":1000,\"maxRaise\":49000}}";

        [Fact]
        public void ARoundDealsFourHoleCardsAndTheStraightWins()
        {
            string output = Sit().Do("print " + Game + "Players/2/m_lbChips", Reply("g_startgame", "{\"gameNo\":502,\"userIds\":[\"bob\",\"alice\",\"carol\"]}"),
                Reply("g_act", "{\"act\":1,\"seatNo\":1,\"amount\":500}"), Reply("g_act", "{\"act\":2,\"seatNo\":3,\"amount\":1000}"), "print " + Game + "Players/0/m_action",
                Reply("g_dealhole", "{\"seatNo\":3,\"cards\":[100014,300013,200009,400004]}"), "wait 2", "print " + Game + "Players/2/m_holeCard",
                Turn, "notify action.CheckOrCall@click", "await g_act",
                Reply("g_makepot", "{\"pots\":[3000]}"), Reply("g_dealtcard", "{\"state\":\"FLOP\",\"cards\":[100012,100011,300010]}"),
                Turn, "notify action.RaiseOption@confirmed 2000.0", "await g_act",
                Reply("g_act", "{\"act\":7,\"seatNo\":3,\"amount\":2000}"), Reply("g_act", "{\"act\":5,\"seatNo\":1,\"amount\":2000}"),
                Reply("g_makepot", "{\"pots\":[7000]}"), Reply("g_dealtcard", "{\"state\":\"TURN\",\"cards\":[200002]}"),
                Reply("g_dealtcard", "{\"state\":\"RIVER\",\"cards\":[400005]}"), "wait 1", "print " + Game + "CommunityCards",
                Reply("g_showdown", "{\"potId\":1,\"potAmount\":7000,\"winners\":[{\"seatNo\":3,\"winAmount\":6650,\"feeAmount\":350,\"handType\":4,"
                    + "\"cards\":[100014,300013,200009,400004],\"handResult\":[100014,300013,100012,100011,300010]}],\"losers\":[]}"),
                "wait 3", "print " + Game + "Players/2", "print " + Game + "m_winnerCardRank").Output;
            Assert.Contains(">> sfs2x ext g_sit {\"seatNo\":3,\"buyIn\":50000}", output);
            Assert.Contains("m_lbChips: 50,000", output);
            Assert.Contains("m_action: <color=yellow>SB</color>", output);
            Assert.Contains("m_holeCard\n  0\n  1\n  2\n  3\n  4 (inactive)", output.Replace("\r", ""));
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"check\"}", output);
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"raise\",\"amount\":2000}", output);
            Assert.Contains("CommunityCards\n  0\n  1\n  2\n  3\n  4\n  5 (inactive)", output.Replace("\r", ""));
            Assert.Contains("m_lbChips: 53,650", output);
            Assert.Contains("m_winnerCardRank: Straight", output);
        }

        [Fact]
        public void QuickBuyInAddsChips()
        {
            string output = Sit().Do(Reply("g_startgame", "{\"gameNo\":502}"), Reply("g_askquickbuyin", "{}"),
                "notify action.quickBuy@confirmed 30000.0", "await g_quickbuyin", Reply("g_buyin", "{\"seatNo\":3,\"buyIn\":80000}"), "wait 1",
                "print " + Game + "Players/2/m_lbChips").Output;
            Assert.Contains(">> sfs2x ext g_quickbuyin {\"buyIn\":30000}", output);
            Assert.Contains("m_lbChips: 80,000", output);
        }

        [Fact]
        public void ChatIsSentAndShownInTheLog()
        {
            string output = Sit().Do("notify menu_Chat@confirmed hello", "await g_chat",
                Reply("g_chat", "{\"seatNo\":1,\"message\":\"good luck\"}"), "print " + Game + "panLogView/logContent").Output;
            Assert.Contains(">> sfs2x ext g_chat {\"message\":\"hello\"}", output);
            Assert.Contains("[1] Bob > good luck", output);
        }

        [Fact]
        public void StickerIsSent()
        {
            string output = Sit().Do("notify sticker@click cat_2", "await g_emoji", Reply("g_emoji", "{\"seatNo\":1,\"emo\":\"cat_2\"}")).Output;
            Assert.Contains(">> sfs2x ext g_emoji {\"emo\":\"cat_2\"}", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void HistoryOpensAndTheLogListsTheSeats()
        {
            string output = Sit().Do("notify menu_History@click", "wait 1", "print " + Game + "m_historyDialogView",
                "print " + Game + "panLogView/logContent").Output;
            Assert.DoesNotContain("m_historyDialogView (inactive)", output);
            Assert.Contains("[3] alice: sits down", output);
        }

        [Fact]
        public void StandUpFreesTheSeat()
        {
            string output = Sit().Do("notify menu_StandUp@click", "await g_standup", Reply("g_standup", "{\"seatNo\":3,\"userId\":\"alice\"}"),
                "print " + Game + "panLogView/logContent").Output;
            Assert.Contains(">> sfs2x ext g_standup {}", output);
            Assert.Contains("[3] alice: stands up", output);
        }

        [Fact]
        public void LeavingIsRefusedWhilePlayingThenGoesBackToTheLobby()
        {
            string output = Sit().Do(Reply("g_startgame", "{\"gameNo\":502}"), "notify menu_ExitToLobby@click",
                Reply("g_showdown", "{\"potId\":1,\"potAmount\":3000,\"winners\":[{\"seatNo\":1,\"winAmount\":3000}],\"losers\":[]}"), "wait 2",
                "notify menu_ExitToLobby@click", "wait 2").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", output);
            Assert.Contains(">> sfs2x ext g_standup {}", output);
            Assert.Contains("-- scene loaded scene_lobby", output.Substring(output.IndexOf("You cannot leave during a game.")));
        }
    }
}
