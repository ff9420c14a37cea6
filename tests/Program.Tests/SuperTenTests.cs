using Xunit;

namespace Program.Tests
{
    // Super Ten (lobby game 12): table 31 joined from the lobby, alice seated at seat 1 through the cash dialog; bob plays at seat 2.
    public class SuperTenTests
    {
        private const string Game = "scene_superten/";

        private static string Reply(string cmd, string data)
        {
            return "server " + cmd + " {\"errorCode\":0,\"data\":" + data + "}";
        }

        private static Script Sit(string buyIn = "2000")
        {
            return new Script().Do("scene scene_lobby 12 alice", "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":31,"
                    + "\"roomName\":\"Ten A\",\"maxPlayer\":9,\"totalPlayer\":1,\"minBuy\":1000,\"maxBuy\":10000,\"ante\":100,"
                    + "\"server\":\"superten.example:9933\",\"zone\":\"superten\",\"version\":\"SFS2X\"}]}",
                "notify lobby.roomtype@change", "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}", "wait 1",
                "notify lobby.roomlist@select 0 0", "await joinRoomByTableId", "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo",
                Reply("g_getinfo", "{\"tableName\":\"Ten A\",\"minBuy\":1000,\"maxBuy\":10000,\"anteBlind\":100,\"maxPlayer\":9,\"betTime\":15,\"gameNo\":7,"
                    + "\"dealerBtn\":2,\"chatEnabled\":true,\"players\":[{\"seatNo\":2,\"userId\":\"bob\",\"nickName\":\"Bob\",\"buyIn\":5000,\"balance\":9000}]}"),
                "notify seat@click 1", "await g_balance", Reply("g_balance", "{\"balance\":60000}"),
                "type " + Game + "m_cashDialogView/inputChipAmount " + buyIn, "click " + Game + "m_cashDialogView/submitButton", "await g_sit",
                Reply("g_sit", "{\"seatNo\":1,\"userId\":\"alice\",\"nickName\":\"Alice\",\"buyIn\":" + buyIn + ",\"balance\":58000}"));
        }

        private static Script Deal(string cards)
        {
            return Sit().Do(Reply("g_startgame", "{\"gameNo\":8,\"userIds\":[\"alice\",\"bob\"]}"), Reply("g_act", "{\"act\":1,\"seatNo\":1,\"amount\":100}"),
                Reply("g_act", "{\"act\":1,\"seatNo\":2,\"amount\":100}"), Reply("g_dealhole", "{\"seatNo\":1,\"cards\":[" + cards + "]}"), "wait 2",
                "print " + Game + "m_cardRankProgress");
        }

        [Fact]
        public void ARoundWithAnteAndRaiseIsWonBySuperTenOverAPoint()
        {
            string output = Deal("100002,200003,300005").Do("print " + Game + "Players/0/m_holeCard",
                Reply("g_betoption", "{\"seatNo\":1,\"userId\":\"alice\",\"callAmount\":0,\"minRaise\":100,\"maxRaise\":1900}"),
                "notify action.RaiseOption@confirmed 300.0", "await g_act", Reply("g_act", "{\"act\":7,\"seatNo\":1,\"amount\":300}"),
                Reply("g_act", "{\"act\":5,\"seatNo\":2,\"amount\":300}"), Reply("g_makepot", "{\"pots\":[800]}"), "wait 2", "print " + Game + "Players/0/m_chipStack",
                Reply("g_showdown", "{\"potId\":1,\"potAmount\":800,\"winners\":[{\"seatNo\":1,\"winAmount\":760,\"feeAmount\":40,\"cards\":[100002,200003,300005]}],"
                    + "\"losers\":[{\"seatNo\":2,\"cards\":[100004,200002,300001]}]}"), "wait 3",
                "print " + Game + "Players/0/m_lbChips", "print " + Game + "Players/1/m_handCardValue", "print " + Game + "m_winnerCardRank").Output;
            Assert.Contains(">> sfs2x ext g_sit {\"seatNo\":1,\"buyIn\":2000}", output);
            Assert.Contains("m_holeCard\n  0\n  1\n  2\n  3 (inactive)", output.Replace("\r", ""));
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"raise\",\"amount\":300}", output);
            Assert.Contains("m_chipStack (inactive): 0", output);
            Assert.Contains("m_lbChips: 2,360", output);
            Assert.Contains("m_handCardValue: Value 7", output);
            Assert.Contains("m_winnerCardRank: Super Ten", output);
        }

        [Fact]
        public void ThreeKingsDealtShowThreePictures()
        {
            string output = Deal("100013,200013,300013").Output;
            Assert.Contains("m_rankValue: Three matching pictures", output);
        }

        [Fact]
        public void ChatIsSentAndShownInTheLog()
        {
            string output = Sit().Do("notify menu_Chat@confirmed hello", "await g_chat", Reply("g_chat", "{\"seatNo\":2,\"message\":\"good luck\"}"),
                "print " + Game + "panLogView/logContent").Output;
            Assert.Contains(">> sfs2x ext g_chat {\"message\":\"hello\"}", output);
            Assert.Contains("[2] Bob > good luck", output);
        }

        [Fact]
        public void StickerIsSent()
        {
            string output = Sit().Do("notify sticker@click cat_2", "await g_emoji", Reply("g_emoji", "{\"seatNo\":2,\"emo\":\"cat_2\"}")).Output;
            Assert.Contains(">> sfs2x ext g_emoji {\"emo\":\"cat_2\"}", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void HistoryKeepsTheRoundsCaptureAndTheLogListsTheSeats()
        {
            string output = Deal("100004,200003,300003").Do(Reply("g_finishgame", "{}"), "notify menu_History@click", "wait 1", "print " + Game + "m_historyDialogView",
                "print " + Game + "panLogView/logContent").Output;
            Assert.DoesNotContain("m_historyDialogView (inactive)", output);
            Assert.Contains("m_content\n    m_capturePrefab(Clone)", output.Replace("\r", ""));
            Assert.Contains("[1] alice: sits down", output);
        }

        [Fact]
        public void StandUpFreesTheSeat()
        {
            string output = Sit().Do("notify menu_StandUp@click", "await g_standup", Reply("g_standup", "{\"seatNo\":1,\"userId\":\"alice\"}"),
                "print " + Game + "panLogView/logContent").Output;
            Assert.Contains(">> sfs2x ext g_standup {}", output);
            Assert.Contains("[1] alice: stands up", output);
        }

        [Fact]
        public void LeavingIsRefusedWhilePlayingThenGoesBackToTheLobby()
        {
            string output = Sit().Do(Reply("g_startgame", "{\"gameNo\":8,\"userIds\":[\"alice\",\"bob\"]}"), "notify menu_ExitToLobby@click",
                Reply("g_showdown", "{\"potId\":1,\"potAmount\":200,\"winners\":[{\"seatNo\":2,\"winAmount\":200}],\"losers\":[]}"), "wait 2",
                "notify menu_ExitToLobby@click", "wait 2").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", output);
            Assert.Contains(">> sfs2x ext g_standup {}", output);
            Assert.Contains("-- scene loaded scene_lobby", output.Substring(output.IndexOf("You cannot leave during a game.")));
        }

        [Fact]
        public void ATopUpSubmittedInItsCountdownDoesNotCloseTheNextBuyInDialog()
        {
            string output = Sit("0").Do(Reply("g_asktopup", "{\"time\":5}"), "type " + Game + "m_cashDialogView/inputChipAmount 3000",
                "click " + Game + "m_cashDialogView/submitButton", "await g_topup", Reply("g_topup", "{\"seatNo\":1,\"buyIn\":3000}"), "notify menu_StandUp@click",
                "await g_standup", Reply("g_standup", "{\"seatNo\":1,\"userId\":\"alice\"}"), "notify seat@click 3", "await g_balance",
                Reply("g_balance", "{\"balance\":57000}"), "wait 5", "print " + Game + "m_cashDialogView/forGround").Output;
            Assert.Contains(">> sfs2x ext g_topup {\"buyIn\":3000}", output);
            Assert.Contains("forGround\n", output.Replace("\r", ""));
        }

        [Fact]
        public void BuyInBelowTheMinimumIsRaisedToTheMinimum()
        {
            string output = Sit("500").Output;
            Assert.Contains(">> sfs2x ext g_sit {\"seatNo\":1,\"buyIn\":1000}", output);
        }
    }
}
