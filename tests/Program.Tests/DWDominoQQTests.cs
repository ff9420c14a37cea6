using Xunit;

namespace Program.Tests
{
    // DominoQQ, DW stack (lobby game 2, scene_dominoqq): table 21 joined from the lobby; bob sits at 1, carol at 4, alice takes seat 2.
    public class DWDominoQQTests
    {
        private const string Game = "scene_dominoqq/";
        private static string Reply(string cmd, string data)
        {
            return "server " + cmd + " {\"errorCode\":0,\"errorMessage\":\"\",\"data\":" + data + "}";
        }

        // Joins the table from the lobby's list and buys in for 30,000 at seat 2 (the balance comes first, then the buy-in dialog).
        private static Script Sit()
        {
            return new Script().Do("http /cek_balance.php {\"data\":{\"balance\":200000,\"userOnline\":12,\"jackpot\":2500000,\"tcoin\":0}}",
                "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":21,\"roomName\":\"Domino Gold\",\"maxPlayer\":6,"
                    + "\"totalPlayer\":2,\"minBuy\":10000,\"maxBuy\":100000,\"blind\":500,\"server\":\"127.0.0.1:9933\",\"zone\":\"dominoqq\",\"version\":\"SFS2X\"}]}",
                "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}", "scene scene_lobby 2 alice", "wait 1",
                "notify lobby.roomtype@change", "wait 1", "notify lobby.roomlist@select row 0", "await joinRoomByTableId",
                "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo",
                Reply("g_getinfo", "{\"tableName\":\"Domino Gold\",\"betTime\":20,\"maxPlayer\":6,\"gameNo\":501,\"minBuy\":10000,\"maxBuy\":100000,"
                    + "\"blind\":500,\"dealerBtn\":1,\"pots\":[],\"jackpotPrizeList\":{\"prize1\":500,\"prize2\":1000,\"prize3\":2000},"
                    + "\"jackpotPayout\":{\"jpSixValvanix\":500,\"jpDouble\":100,\"jpPureLarge\":50,\"jpPureSmall\":20},\"players\":["
                    + "{\"userId\":\"bob\",\"nickName\":\"Bob\",\"seatNo\":1,\"buyIn\":50000},{\"userId\":\"carol\",\"nickName\":\"Carol\",\"seatNo\":4,\"buyIn\":80000}]}"),
                "notify seat@click 2", "await g_balance", Reply("g_balance", "{\"balance\":200000}"),
                "type " + Game + "m_cashDialogView/inputChipAmount 30000", "click " + Game + "m_cashDialogView/submitButton", "await g_sit",
                Reply("g_sit", "{\"userId\":\"alice\",\"nickName\":\"Alice\",\"seatNo\":2,\"buyIn\":30000}"));
        }

        // A hand starts: three face-down cards each, alice's three face up; bob bets 500 and it is alice's turn.
        private static Script Deal(Script run)
        {
            return run.Do(Reply("g_newgame", "{\"gameNo\":502}"), Reply("g_startgame", "{\"gameNo\":502}"),
                Reply("g_dealtcard", "{\"stateName\":\"PRE_FLOP\",\"seatNos\":[1,2,4]}"),
                Reply("g_dealhole", "{\"seatNo\":2,\"cards\":[600004,300002,100005],\"sortedCards\":[600004,300002,100005]}"), "wait 3",
                Reply("g_act", "{\"seatNo\":1,\"amount\":500,\"actName\":\"BET\"}"), Reply("g_betturn", "{\"seatNo\":2}"),
                Reply("g_betoption", "{\"optionName\":\"RAISE\",\"callAmount\":500,\"minBet\":1000,\"maxBet\":29500}"));
        }

        [Fact]
        public void RoundGoesFromBuyInThroughDealAndBetsToShowdown()
        {
            Script run = Deal(Sit()).Do("print " + Game + "Players/0/m_bigCardPos", "print " + Game + "Players/1/m_handCardValue",
                "print " + Game + "m_buttonCheckOrCall", "notify action.CheckOrCall@click", "await g_act",
                Reply("g_act", "{\"seatNo\":2,\"amount\":500,\"actName\":\"CALL\"}"), Reply("g_act", "{\"seatNo\":4,\"amount\":0,\"actName\":\"FOLD\"}"),
                Reply("g_makepot", "{\"pots\":[1000]}"), "print " + Game + "m_totalPot",
                Reply("g_dealtcard", "{\"stateName\":\"FLOP\",\"seatNos\":[1,2]}"),
                Reply("g_dealhole", "{\"seatNo\":2,\"cards\":[600004,300002,100005,400004],\"sortedCards\":[300002,100005,600004,400004]}"), "wait 3",
                Reply("g_betturn", "{\"seatNo\":2}"), Reply("g_betoption", "{\"optionName\":\"BET\",\"callAmount\":0,\"minBet\":500,\"maxBet\":29500}"),
                "click " + Game + "m_buttonRaise", "type " + Game + "m_raiseOption/inputChips 2000", "click " + Game + "m_raiseOption/submitButton",
                "await g_act", Reply("g_act", "{\"seatNo\":2,\"amount\":2000,\"actName\":\"RAISE\"}"),
                Reply("g_act", "{\"seatNo\":1,\"amount\":2000,\"actName\":\"CALL\"}"), Reply("g_makepot", "{\"pots\":[5000]}"),
                Reply("g_handvalue", "{\"handType\":9,\"handResult\":[300002,100005,600004,400004]}"), "print " + Game + "m_cardRankProgress",
                Reply("g_showdown", "{\"potId\":1,\"potAmount\":5000,\"winners\":[{\"seatNo\":2,\"user\":\"alice\",\"winAmount\":4750,\"feeAmount\":250,"
                    + "\"handType\":9,\"handResult\":[300002,100005,600004,400004]}],\"losers\":[{\"seatNo\":1,\"user\":\"bob\",\"handResult\":[200001,200002,100003,300003]}]}"),
                "wait 2", "print " + Game + "Players/1", "print " + Game + "Players/0/m_handCardValue", Reply("g_finishgame", "{}"), "wait 1",
                "notify menu_History@click", "print " + Game + "m_historyDialogView/m_content");
            string o = run.Output;
            Assert.Contains(">> sfs2x ext g_sit {\"seatNo\":2,\"buyIn\":30000}", o);
            Assert.Contains("m_bigCardPos\n  0\n  1\n  2\n  3 (inactive)", o);
            Assert.Contains("m_handCardValue\n  0: 6\n  1: 5", o);
            Assert.Contains("spButtonTitle: CALL 500", o);
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"c\",\"callAmount\":500}", o);
            Assert.Contains("m_totalPot: 1,000", o);
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"r\",\"callAmount\":2000}", o);
            Assert.Contains("m_rankValue: Royal flush", o);
            Assert.Contains("m_lbChips: 32,250", o);
            Assert.Contains("m_lbChipWins:  + 4,750<color=#FBFD43FF>(250)</color>", o);
            Assert.Contains("m_handCardValue\n    0: 1\n    1: 8", o);
            Assert.Contains("m_handCardValue\n  0: 7\n  1: 0", o);
            Assert.Contains("m_content\n  m_capturePrefab(Clone)", o);
        }

        [Fact]
        public void RaiseOverTheMaximumIsCutToTheMaximum()
        {
            string o = Deal(Sit()).Do("click " + Game + "m_buttonRaise", "type " + Game + "m_raiseOption/inputChips 99999",
                "click " + Game + "m_raiseOption/submitButton", "await g_act").Output;
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"r\",\"callAmount\":29500}", o);
        }

        [Fact]
        public void ARaiseThatNeedsEveryChipIsShownAsAllIn()
        {
            string o = Deal(Sit()).Do(Reply("g_betoption", "{\"optionName\":\"RAISE\",\"callAmount\":500,\"minBet\":30000,\"maxBet\":30000}"),
                "print " + Game + "m_buttonRaise/spButtonTitle", "click " + Game + "m_buttonRaise", "await g_act").Output;
            Assert.Contains("spButtonTitle: ALL-IN", o);
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"r\",\"callAmount\":30000}", o);
        }

        [Fact]
        public void QuickBuyInAndTopUpAddChips()
        {
            string o = Sit().Do(Reply("g_askquickbuyin", "{}"), "click " + Game + "m_quickbuy/m_minBuy", "await g_quickbuyin",
                Reply("g_buyin", "{\"seatNo\":2,\"buyIn\":40000}"), "wait 1", "print " + Game + "Players/1/m_lbChips",
                Reply("g_buyin", "{\"seatNo\":2,\"buyIn\":0}"), Reply("g_asktopup", "{\"topuptime\":10}"),
                "type " + Game + "m_cashDialogView/inputChipAmount 20000", "click " + Game + "m_cashDialogView/submitButton", "await g_topup",
                Reply("g_topup", "{\"seatNo\":2,\"buyIn\":20000}"), "wait 1", "print " + Game + "Players/1/m_lbChips").Output;
            Assert.Contains(">> sfs2x ext g_quickbuyin {\"buyIn\":10000}", o);
            Assert.Contains("m_lbChips: 40,000", o);
            Assert.Contains(">> sfs2x ext g_topup {\"buyIn\":20000}", o);
            Assert.Contains("m_lbChips: 20,000", o);
        }

        [Fact]
        public void JackpotIsBoughtAndItsWinnerShown()
        {
            string o = Sit().Do("toggle " + Game + "m_buyJackpot/1 on", "notify buyjackpot@change", "await g_buyjackpot",
                Reply("g_buyjackpot", "{\"userId\":\"alice\",\"amount\":1000}"), "print " + Game + "m_jackPotMoney",
                Reply("g_winjackpot", "{\"prizeName\":\"SIX DEWA\",\"user\":\"alice\",\"jackpot\":150000}"), "print " + Game + "m_jackPotWinView").Output;
            Assert.Contains(">> sfs2x ext g_buyjackpot {\"isBuy\":true,\"amount\":1000}", o);
            Assert.Contains("m_jackPotMoney: Buy jackpot: 1,000", o);
            Assert.Contains("m_userWinMoney: 150,000", o);
        }

        [Fact]
        public void ChatIsSentAndShownInTheBubble()
        {
            string o = Sit().Do("notify menu_Chat@confirmed hello", "await g_chat", Reply("g_chat", "{\"seatNo\":2,\"userId\":\"alice\",\"message\":\"hello\"}"),
                "print " + Game + "Players/1/m_bubbleLabel").Output;
            Assert.Contains(">> sfs2x ext g_chat {\"message\":\"hello\"}", o);
            Assert.Contains("m_bubbleLabel: hello", o);
        }

        [Fact]
        public void StickerIsSentAndPlayed()
        {
            string o = Sit().Do("notify sticker@click finch_3", "await g_emoji", Reply("g_emoji", "{\"seatNo\":2,\"emo\":\"finch_3\"}"), "wait 1").Output;
            Assert.Contains(">> sfs2x ext g_emoji {\"emo\":\"finch_3\"}", o);
            Assert.DoesNotContain("Exception", o);
        }

        [Fact]
        public void GameLogShowsTheSeatsAndBets()
        {
            string o = Deal(Sit()).Do("print " + Game + "panLogView/logContent").Output;
            Assert.Contains("logPrefab(Clone): [2] Alice: sits down", o);
            Assert.Contains("logPrefab(Clone): [1] Bob: Bet 500", o);
        }

        [Fact]
        public void LeavingIsRefusedWhilePlayingThenStandUpAndBackToTheLobby()
        {
            string o = Deal(Sit()).Do("notify menu_ExitToLobby@click", "notify action.Fold@click", "await g_act",
                Reply("g_act", "{\"seatNo\":2,\"amount\":0,\"actName\":\"FOLD\"}"), "notify menu_StandUp@click", "await g_standup",
                Reply("g_standup", "{\"seatNo\":2,\"user\":\"alice\"}"), "print " + Game + "Seats/1", "print " + Game + "m_balance", "notify menu_ExitToLobby@click", "wait 2").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", o);
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"f\"}", o);
            Assert.Contains(">> sfs2x ext g_standup {}", o);
            Assert.Contains("m_balance: 200,000", o);
            Assert.Contains("-- sfs2x leave room 21 Room21", o);
            Assert.Contains("-- scene loaded scene_lobby", o);
        }
    }
}
