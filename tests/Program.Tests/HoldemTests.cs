using Xunit;

namespace Program.Tests
{
    // Texas Hold'em (lobby game 1): table 21 (SmartFox 2X, zone holdempoker) joined from the lobby, alice takes seat 1 with 5,000; bob sits at 2, carol at 5.
    public class HoldemTests
    {
        private const string Game = "scene_poker_holdem/";
        private static string Reply(string cmd, string data)
        {
            return "server " + cmd + " {\"errorCode\":0,\"data\":" + data + "}";
        }

        private static Script Join(string version, string zone)
        {
            return new Script().Do("http /cek_balance.php {\"data\":{\"balance\":200000,\"userOnline\":12,\"jackpot\":2500000,\"tcoin\":0}}", "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":21,\"roomName\":\"Holdem A\",\"maxPlayer\":9,"
                    + "\"totalPlayer\":2,\"minBuy\":2000,\"maxBuy\":40000,\"smallBlind\":100,\"bigBlind\":200,\"server\":\"127.0.0.1:9933\",\"zone\":\"" + zone
                    + "\",\"version\":\"" + version + "\"}]}", "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}",
                "scene scene_lobby 1 alice", "wait 1", "notify lobby.roomtype@change", "type scene_lobby/inputSearchTable Holdem A", "notify lobby.findroom@change", "wait 1",
                "notify lobby.roomlist@select row 0");
        }

        private static Script Sit()
        {
            return Join("SFS2X", "holdempoker").Do("await joinRoomByTableId", "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo",
                Reply("g_getinfo", "{\"tableName\":\"Holdem A\",\"minBuy\":2000,\"maxBuy\":40000,\"smallBlind\":100,\"bigBlind\":200,\"maxPlayer\":9,\"betTime\":15,"
                    + "\"gameNo\":40,\"dealerBtn\":2,\"chatEnabled\":true,\"jackpotEnabled\":true,\"jackpotPrizeList\":{\"prize1\":100,\"prize2\":500,\"prize3\":1000},"
                    + "\"players\":[{\"seatNo\":2,\"userId\":\"bob\",\"nickName\":\"bob\",\"buyIn\":10000},{\"seatNo\":5,\"userId\":\"carol\",\"nickName\":\"carol\",\"buyIn\":8000}]}"),
                "notify seat@click 1", "await g_balance", Reply("g_balance", "{\"balance\":200000}"),
                "type " + Game + "m_cashDialogView/inputChipAmount 5000", "click " + Game + "m_cashDialogView/submitButton", "await g_sit",
                Reply("g_sit", "{\"seatNo\":1,\"userId\":\"alice\",\"nickName\":\"alice\",\"buyIn\":5000,\"balance\":195000}"));
        }

        // a hand of alice, bob and carol: blinds, alice's two hole cards, then alice's turn with 400 to call
        private static Script Deal()
        {
            return Sit().Do(Reply("g_startgame", "{\"gameNo\":41,\"userIds\":[\"alice\",\"bob\",\"carol\"]}"), Reply("g_dealerbuttonchange", "{\"dealer\":2}"),
                Reply("g_act", "{\"act\":1,\"seatNo\":5,\"amount\":100}"), Reply("g_act", "{\"act\":2,\"seatNo\":1,\"amount\":200}"),
                Reply("g_dealhole", "{\"seatNo\":1,\"cards\":[100001,100013]}"), "wait 2", Reply("g_act", "{\"act\":7,\"seatNo\":2,\"amount\":600}"),
                Reply("g_betturn", "{\"seatNo\":1}"), Reply("g_betoption", "{\"seatNo\":1,\"userId\":\"alice\",\"callAmount\":400,\"minRaise\":1000,\"maxRaise\":4800}"));
        }

        [Fact]
        public void RoundGoesFromBlindsThroughTheStreetsToShowdown()
        {
            string o = Deal().Do("print " + Game + "m_buttonCheckOrCall", "notify action.CheckOrCall@click", "await g_act",
                Reply("g_act", "{\"act\":5,\"seatNo\":1,\"amount\":400}"), Reply("g_act", "{\"act\":9,\"seatNo\":5,\"amount\":0}"), Reply("g_makepot", "{\"pots\":[1300]}"),
                Reply("g_dealtcard", "{\"state\":\"FLOP\",\"cards\":[100012,100011,300002]}"), Reply("g_dealtcard", "{\"state\":\"TURN\",\"cards\":[100010]}"),
                Reply("g_dealtcard", "{\"state\":\"RIVER\",\"cards\":[400005]}"), "wait 2", "print " + Game + "CommunityCards/4",
                Reply("g_showdown", "{\"potId\":1,\"potAmount\":1300,\"winners\":[{\"seatNo\":1,\"winAmount\":1235,\"feeAmount\":65,\"cards\":[100001,100013],\"handType\":9,"
                    + "\"handResult\":[100001,100013,100012,100011,100010]}],\"losers\":[{\"seatNo\":2,\"cards\":[200009,300009],\"handType\":1}]}"),
                "wait 3", "print " + Game + "Players/0/m_lbChips", "print " + Game + "m_winnerCardRank").Output;
            Assert.Contains(">> sfs2x ext g_sit {\"seatNo\":1,\"buyIn\":5000}", o);
            Assert.Contains("spButtonTitle: CALL 400", o);
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"call\",\"amount\":400}", o);
            Assert.Contains("\n4\n", o.Replace("\r", ""));
            Assert.Contains("m_lbChips: 5,635", o);
            Assert.Contains("m_winnerCardRank: Royal flush", o);
        }

        [Fact]
        public void RaiseOverTheMaximumIsHeldAtTheMaximumAndFoldIsSent()
        {
            string o = Deal().Do("click " + Game + "m_buttonRaise", "click " + Game + "m_raiseOption/inputFieldCLick",
                "click " + Game + "m_raiseOption/numKeyBoard/key9", "click " + Game + "m_raiseOption/numKeyBoard/key0",
                "click " + Game + "m_raiseOption/numKeyBoard/key0", "click " + Game + "m_raiseOption/numKeyBoard/key0",
                "click " + Game + "m_raiseOption/submitButton", "await g_act", Reply("g_act", "{\"act\":7,\"seatNo\":1,\"amount\":4800}"),
                Reply("g_betoption", "{\"seatNo\":1,\"userId\":\"alice\",\"callAmount\":200,\"minRaise\":0,\"maxRaise\":0}"), "notify action.Fold@click").Output;
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"raise\",\"amount\":4800}", o);
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"fold\"}", o);
        }

        [Fact]
        public void CallAnyTickedBeforeTheTurnIsSentWhenTheBetOptionArrives()
        {
            string o = Sit().Do(Reply("g_startgame", "{\"gameNo\":41,\"userIds\":[\"alice\",\"bob\"]}"), Reply("g_act", "{\"act\":7,\"seatNo\":2,\"amount\":700}"),
                "toggle " + Game + "m_prebetCallAny on", Reply("g_betoption", "{\"seatNo\":1,\"userId\":\"alice\",\"callAmount\":700,\"minRaise\":1400,\"maxRaise\":5000}")).Output;
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"call\",\"amount\":700}", o);
        }

        [Fact]
        public void JackpotIsBoughtAndWon()
        {
            string o = Sit().Do("toggle " + Game + "m_buyJackpot/1 on", "notify buyjackpot@change", "await g_buyjackpot",
                Reply("g_buyjackpotsuccess", "{\"amount\":500}"), Reply("g_winjackpot", "{\"user\":\"alice\",\"jackpot\":1000000,\"prizeName\":\"Royal_flush\"}"),
                "wait 1", "print " + Game + "m_jackPotWinView").Output;
            Assert.Contains(">> sfs2x ext g_buyjackpot {\"isBuy\":true,\"amount\":500}", o);
            Assert.Contains("1,000,000", o);
        }

        [Fact]
        public void TopUpAndQuickBuyInAreSent()
        {
            string o = Sit().Do(Reply("g_startgame", "{\"gameNo\":41,\"userIds\":[\"alice\",\"bob\"]}"), Reply("g_act", "{\"act\":8,\"seatNo\":1,\"amount\":5000}"),
                Reply("g_asktopup", "{\"topuptime\":10}"), "print " + Game + "m_cashDialogView/lbMaximumChips", "type " + Game + "m_cashDialogView/inputChipAmount 3000",
                "click " + Game + "m_cashDialogView/submitButton", "await g_topup", Reply("g_topup", "{\"seatNo\":1,\"buyIn\":3000}"),
                "wait 2", "print " + Game + "Players/0/m_lbChips", Reply("g_askquickbuyin", "{}"), "notify action.quickBuy@confirmed 2000.0", "await g_quickbuyin").Output;
            Assert.Contains(">> sfs2x ext g_topup {\"buyIn\":3000}", o);
            Assert.Contains("m_lbChips: 3,000", o);
            Assert.Contains(">> sfs2x ext g_quickbuyin {\"buyIn\":2000}", o);
        }

        [Fact]
        public void RoundOnSmartFox1XGoesThroughTheTxhExtension()
        {
            string o = Join("SFS1X", "naga_poker").Do("await userJoin", "server getCondition {\"minBuyIn\":2000,\"maxBuyIn\":40000,\"smallBlind\":100,\"bigBlind\":200,"
                    + "\"maxUser\":9,\"dealer\":1,\"playerName\":[\"\",\"bob\"],\"playerCash\":[0,10000]}", "notify seat@click 1",
                "await cekUserData", "server userData {\"cash\":200000}", "type " + Game + "m_cashDialogView/inputChipAmount 4000", "click " + Game + "m_cashDialogView/submitButton", "await setCash",
                "server setPlayerInGame {\"id\":0,\"name\":\"alice\",\"cash\":4000}", "server gameStarted {\"period\":7,\"players\":[\"alice\",\"bob\"]}",
                "server holeCards {\"id\":0,\"cards\":[300001,400001]}", "server betOption {\"id\":0,\"call\":200,\"minRaise\":400,\"maxRaise\":3800}",
                "notify action.CheckOrCall@click", "await action", "server playerAction {\"id\":0,\"act\":\"call\",\"amount\":200}",
                "server flop {\"cards\":[200001,100005,300009]}", "server showDown {\"potId\":1,\"potAmount\":400,\"winners\":[{\"id\":0,\"win\":380,\"fee\":20,"
                    + "\"cards\":[300001,400001],\"hand\":[300001,400001,200001],\"handType\":3}]}", "wait 3", "print " + Game + "Players/0/m_lbChips").Output;
            Assert.Matches(">> sfs1x ext setCash .*\"cash\":4000", o);
            Assert.Matches(">> sfs1x ext action .*\"act\":\"call\"", o);
            Assert.Contains("m_lbChips: 4,180", o);
            Assert.DoesNotContain("Exception", o); // no playerBet nor losers: both are optional
        }

        [Fact]
        public void ChatAndStickerAreSentAndShown()
        {
            string o = Sit().Do("notify menu_Chat@confirmed hello", "await g_chat", Reply("g_chat", "{\"seatNo\":2,\"userId\":\"bob\",\"message\":\"hello\"}"),
                "print " + Game + "Players/1/m_bubbleLabel", "notify sticker@click finch_3", "await g_emoji", Reply("g_emoji", "{\"seatNo\":2,\"emo\":\"finch_3\"}")).Output;
            Assert.Contains(">> sfs2x ext g_chat {\"message\":\"hello\"}", o);
            Assert.Contains("m_bubbleLabel: hello", o);
            Assert.Contains(">> sfs2x ext g_emoji {\"emo\":\"finch_3\"}", o);
        }

        [Fact]
        public void GameLogShowsTheActions()
        {
            string o = Deal().Do("print " + Game + "panLogView/logContent").Output;
            Assert.Contains("Big blind 200", o);
            Assert.Contains("Raise 600", o);
        }

        [Fact]
        public void StandUpAndLeavingAreRefusedWhilePlayingThenDone()
        {
            string o = Deal().Do("notify menu_ExitToLobby@click", Reply("g_showdown", "{\"potId\":1,\"potAmount\":900,\"winners\":[{\"seatNo\":2,\"winAmount\":900}]}"),
                "wait 3", "notify menu_StandUp@click", "await g_standup", Reply("g_standup", "{\"seatNo\":1,\"userId\":\"alice\"}"),
                "notify menu_ExitToLobby@click", "wait 1").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", o);
            Assert.Contains(">> sfs2x ext g_standup {}", o);
            Assert.Contains("-- scene loaded scene_lobby", o.Substring(o.IndexOf("g_standup")));
        }
    }
}
