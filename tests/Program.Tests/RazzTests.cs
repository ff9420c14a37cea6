using Xunit;

namespace Program.Tests
{
    // Razz (lobby game 19): table 61 (SmartFox 2X, zone razz) joined from the lobby, alice takes seat 1 with 3,000; bob sits at seat 2.
    public class RazzTests
    {
        private const string Game = "scene_poker_razz/";
        private static string Reply(string cmd, string data)
        {
            return "server " + cmd + " {\"errorCode\":0,\"data\":" + data + "}";
        }

        private static string Options(int call, string acts)
        {
            return Reply("g_betoption", "{\"seatNo\":1,\"userId\":\"alice\",\"callAmount\":" + call + ",\"actions\":[" + acts + "]}");
        }

        private static Script Join()
        {
            return new Script().Do("http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":61,\"roomName\":\"Razz A\",\"maxPlayer\":5,"
                    + "\"totalPlayer\":1,\"minBuy\":1000,\"maxBuy\":20000,\"ante\":10,\"server\":\"127.0.0.1:9933\",\"zone\":\"razz\",\"version\":\"SFS2X\"}]}",
                "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}", "scene scene_lobby 19 alice", "wait 1", "notify lobby.roomtype@change",
                "type scene_lobby/inputSearchTable Razz A", "notify lobby.findroom@change", "wait 1", "notify lobby.roomlist@select row 0",
                "await joinRoomByTableId", "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo",
                Reply("g_getinfo", "{\"tableName\":\"Razz A\",\"minBuy\":1000,\"maxBuy\":20000,\"anteBlind\":10,\"bringIn\":20,\"smallBlind\":50,\"bigBlind\":100,"
                    + "\"maxPlayer\":5,\"betTime\":15,\"gameNo\":9,\"dealerBtn\":2,\"jackpotPrizeList\":{},\"jackpotPayout\":{},\"pots\":[0],"
                    + "\"players\":[{\"seatNo\":2,\"userId\":\"bob\",\"nickName\":\"bob\",\"buyIn\":6000}]}"));
        }

        private static Script Sit(int seat)
        {
            return Join().Do("notify seat@click " + seat, "await g_balance", Reply("g_balance", "{\"balance\":100000}"),
                "type " + Game + "m_cashDialogView/inputChipAmount 3000", "click " + Game + "m_cashDialogView/submitButton", "await g_sit");
        }

        // third street: antes, alice's A-2-3 and bob's king up; bob brings in 20
        private static Script Deal()
        {
            return Sit(1).Do(Reply("g_sit", "{\"seatNo\":1,\"userId\":\"alice\",\"nickName\":\"alice\",\"buyIn\":3000}"),
                Reply("g_startgame", "{\"gameNo\":10,\"userIds\":[\"alice\",\"bob\"]}"), Reply("g_act", "{\"act\":1,\"seatNo\":1,\"amount\":10}"),
                Reply("g_act", "{\"act\":1,\"seatNo\":2,\"amount\":10}"), Reply("g_dealtcard", "{\"state\":\"THIRD_STREET\",\"players\":[{\"seatNo\":1,"
                    + "\"cards\":[100001,200002,300003]},{\"seatNo\":2,\"cards\":[0,0,400013]}]}"), "wait 2", Reply("g_act", "{\"act\":2,\"seatNo\":2,\"amount\":20}"));
        }

        [Fact]
        public void RoundGoesThroughTheStreetsToShowdown()
        {
            string o = Deal().Do(Options(20, "{\"act\":\"fold\"},{\"act\":\"call\",\"amount\":20},{\"act\":\"complete\",\"amount\":100}"),
                "print " + Game + "m_buttonRaise", "click " + Game + "m_buttonRaise", "await g_act", Reply("g_act", "{\"act\":3,\"seatNo\":1,\"amount\":100}"),
                Reply("g_act", "{\"act\":5,\"seatNo\":2,\"amount\":80}"), Reply("g_makepot", "{\"pots\":[220]}"),
                Reply("g_dealtcard", "{\"state\":\"FOURTH_STREET\",\"players\":[{\"seatNo\":1,\"cards\":[400004]},{\"seatNo\":2,\"cards\":[100012]}]}"),
                Reply("g_handvalue", "{\"handType\":0,\"handResult\":[100001,200002,300003,400004]}"), "wait 2",
                Options(0, "{\"act\":\"fold\"},{\"act\":\"check\"},{\"act\":\"bet\",\"amount\":100}"), "click " + Game + "m_buttonRaise", "await g_act",
                Reply("g_act", "{\"act\":6,\"seatNo\":1,\"amount\":100}"), Reply("g_act", "{\"act\":5,\"seatNo\":2,\"amount\":100}"), Reply("g_makepot", "{\"pots\":[420]}"),
                Reply("g_winodds", "{\"players\":[{\"seatNo\":1,\"winOdds\":80,\"loseOdds\":20}]}"),
                Reply("g_showdown", "{\"potId\":1,\"potAmount\":420,\"winners\":[{\"seatNo\":1,\"winAmount\":400,\"feeAmount\":20,\"cards\":[100001,200002,300003,400004,100005],"
                    + "\"handType\":0,\"handResult\":[100005,400004,300003,200002,100001]}],\"losers\":[{\"seatNo\":2,\"cards\":[300008,200009,400013,100012,100007],"
                    + "\"handResult\":[300008,200009,100012,400013,100007]}]}"), "wait 3",
                "print " + Game + "Players/0/m_lbChips", "print " + Game + "panLogView/logContent").Output;
            Assert.Contains(">> sfs2x ext g_sit {\"seatNo\":1,\"buyIn\":3000}", o);
            Assert.Contains("spButtonTitle: COMPLETE 100", o);
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"complete\"}", o);
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"bet\"}", o);
            Assert.Contains("m_lbChips: 3,190", o);
            Assert.Contains("wins 400", o);
        }

        [Fact]
        public void CheckRaiseBringInAndFoldAreSent()
        {
            string check = Options(0, "{\"act\":\"fold\"},{\"act\":\"check\"},{\"act\":\"bring_in\",\"amount\":20}");
            string raise = Options(100, "{\"act\":\"fold\"},{\"act\":\"call\",\"amount\":100},{\"act\":\"raise\",\"amount\":200}");
            string o = Deal().Do(check, "click " + Game + "m_buttonCheckOrCall", "await g_act", check, "click " + Game + "m_buttonRaise", "await g_act",
                raise, "click " + Game + "m_buttonRaise", "await g_act", raise, "click " + Game + "m_buttonFold", "await g_act").Output;
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"check\"}", o);
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"bringin\"}", o);
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"raise\"}", o);
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"fold\"}", o);
        }

        [Fact]
        public void TakenSeatIsRefused()
        {
            string o = Sit(2).Do("server g_sit {\"errorCode\":1,\"errorMessage\":\"SEAT_TAKEN\",\"data\":{}}").Output;
            Assert.Contains("-- dialog MessageDialog:  | This seat is taken.", o);
        }

        [Fact]
        public void TopUpAndQuickBuyInAreSent()
        {
            string o = Deal().Do(Reply("g_act", "{\"act\":8,\"seatNo\":1,\"amount\":2990}"), Reply("g_asktopup", "{\"topuptime\":10}"),
                "type " + Game + "m_cashDialogView/inputChipAmount 2000", "click " + Game + "m_cashDialogView/submitButton", "await g_topup",
                Reply("g_askquickbuyin", "{}"), "notify action.quickBuy@confirmed 1500.0", "await g_quickbuyin").Output;
            Assert.Contains(">> sfs2x ext g_topup {\"buyIn\":2000}", o);
            Assert.Contains(">> sfs2x ext g_quickbuyin {\"buyIn\":1500}", o);
        }

        [Fact]
        public void ChatAndStickerAreSentAndShown()
        {
            string o = Deal().Do("notify menu_Chat@confirmed hello", "await g_chat", Reply("g_chat", "{\"seatNo\":2,\"userId\":\"bob\",\"message\":\"hello\"}"),
                "print " + Game + "Players/1/m_bubbleLabel", "notify sticker@click finch_3", "await g_emoji").Output;
            Assert.Contains(">> sfs2x ext g_chat {\"message\":\"hello\"}", o);
            Assert.Contains("m_bubbleLabel: hello", o);
            Assert.Contains(">> sfs2x ext g_emoji {\"emo\":\"finch_3\"}", o);
        }

        [Fact]
        public void StandUpAndLeavingAreRefusedWhilePlayingThenDone()
        {
            string o = Deal().Do("notify menu_ExitToLobby@click", Reply("g_showdown", "{\"potId\":1,\"potAmount\":40,\"winners\":[{\"seatNo\":2,\"user\":\"bob\",\"winAmount\":40,\"feeAmount\":0}],\"losers\":[]}"),
                "wait 3", "notify menu_StandUp@click", "await g_standup", Reply("g_standup", "{\"seatNo\":1,\"user\":\"alice\"}"),
                "notify menu_ExitToLobby@click", "wait 1").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", o);
            Assert.Contains("-- scene loaded scene_lobby", o.Substring(o.IndexOf(">> sfs2x ext g_standup")));
        }

        [Fact]
        public void ErrorRepliesShowTheDialogAndStop()
        {
            string o = Join().Do("server g_dealtcard {\"errorCode\":1,\"errorMessage\":\"E1\"}", "server g_dealhole {\"errorCode\":1,\"errorMessage\":\"E2\"}",
                "server g_winjackpot {\"errorCode\":1,\"errorMessage\":\"E3\"}", "server g_updateglobaljackpot {\"errorCode\":1,\"errorMessage\":\"E4\"}").Output;
            Assert.Contains("-- dialog MessageDialog:  | E4", o);
            Assert.DoesNotContain("Exception", o);
        }
    }
}
