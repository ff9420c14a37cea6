using System.Linq;
using Xunit;

namespace Program.Tests
{
    // BlackJack (lobby game 5): table 7 joined from the lobby's list; alice takes seat 3 (server chair 5), bob deals (chair 4),
    // carol sits at chair 6, dave at chair 3. Lines and expected texts are written with ' for ".
    public class BlackJackTests
    {
        private const string Game = "scene_blackjack_portrait/";

        private static readonly string[] Join =
        {
            "http /cek_balance.php {'data':{'balance':200000,'userOnline':12,'jackpot':2500000,'tcoin':0}}",
            "http /lobby/table.php {'errCode':0,'message':'','tables':[{'roomId':7,'roomName':'Blackjack 1','maxPlayer':6,'totalPlayer':3,"
                + "'minBuy':1000,'maxBuy':100000,'dealer':800000,'server':'127.0.0.1:9933','zone':'bjkZone','version':'SFS2X'}]}",
            "http /check_activeplayer.php {'active':1,'errCode':0,'message':''}",
            "scene scene_lobby 5 alice", "wait 1", "notify lobby.roomtype@change", "wait 1",
            "type scene_lobby/inputSearchTable Blackjack", "notify lobby.findroom@change", "wait 1",
            "notify lobby.roomlist@select row 0", "await joinRoomByTableId", "server joinRoomByTableId {'errorCode':0}", "wait 3",
            "server room_cond {'min_buy':1000,'max_buy':100000,'min_bet':1000,'max_bet':80000,'periode':100,'player_turn':0,'room_name':'Blackjack 1',"
                + "'player':['','','dave','bob','','carol'],'player_bet':[0,0,0,0,0,0],'coin':[0,0,300000,2000000,0,100000],'hand_value':[0,0,0,0,0,0],"
                + "'split_value':[0,0,0,0,0,0],'1':[],'2':[],'3':[],'4':[],'5':[],'6':[],'jp_price':{'p1':1000,'p2':5000,'p3':10000},'gjackpot':2500000}",
            "notify seat@click 3", "await cmd_sit", "server sit {'chair_no':5,'coin':200000,'user':'alice','spectator':[]}"
        };

        private static string[] Q(params string[] lines)
        {
            return lines.Select(l => l.Replace('\'', '"')).ToArray();
        }

        // The run goes on a second, so that no value tween outlives it, then shows each text.
        private static string Has(Script run, params string[] texts)
        {
            string output = run.Do("wait 1").Output;
            foreach (string text in texts)
                Assert.Contains(Q(text)[0], output);
            return output;
        }

        private static Script Sit(params string[] lines)
        {
            return new Script().Do(Q(Join)).Do(Q(lines));
        }

        // Everyone bets 10,000 and the cards are dealt (dave holds 18); then the lines.
        private static Script Deal(int turn, string values, string dealer, string alice, string carol, params string[] lines)
        {
            return Sit("server restart_game {'periode':101,'gjackpot':2600000}", "server timer {'timer':10}",
                "click " + Game + "m_cashDialogView/m_coinButtons/2", "click " + Game + "m_cashDialogView/m_confirmBet", "await cmd_raise",
                "server raise {'chair_no':5,'player_bet':10000,'coin':190000}", "server raise {'chair_no':6,'player_bet':10000,'coin':90000}",
                "server raise {'chair_no':3,'player_bet':10000,'coin':290000}",
                "server start_game {'player_turn':" + turn + ",'hand_value':" + values + ",'1':[],'2':[],'3':[47,34],'4':" + dealer + ",'5':" + alice
                    + ",'6':" + carol + "}", "wait 2").Do(Q(lines));
        }

        private static Script Deal(params string[] lines)
        {
            return Deal(5, "[0,0,18,10,11,16]", "[9,52]", "[4,18]", "[48,31]", lines);
        }

        [Fact]
        public void SitJoinsTheTableFromTheLobbyAndTakesTheSeat()
        {
            Script run = Sit("print " + Game + "m_maxBet", "print " + Game + "Players/2/m_lbUserId", "print " + Game + "Players/2/m_lbChips");
            Assert.Matches("m_maxBet: [^\n]*: 80,000", Has(run, ">> http GET /lobby/table.php?code=5&", ">> sfs2x ext joinRoomByTableId {'tableId':7}",
                "-- scene loaded scene_blackjack_portrait", ">> sfs2x ext cmd_cekUserData {'sessid':'session-alice'}",
                ">> sfs2x ext cmd_sit {'sessid':'session-alice','sit':5,'cash':200000}", "m_lbUserId: alice", "m_lbChips: 200,000"));
        }

        [Fact]
        public void JackpotPrizesOfTheSameSizeAreEachListed()
        {
            Script run = new Script().Do(Q(Join.Select(l => l.Replace("'jp_price'", "'jp_prize':{'threeEights':100,'straight':10,'threeKind':10},'jp_price'")).ToArray()))
                .Do("print " + Game + "m_gameUI/jackpotContent/text");
            Has(run, "0: Three eights\n  1: Straight\n  2: Three of a kind");
        }

        [Fact]
        public void BetIsHeldToTheTableMaximumAndSent()
        {
            Script run = Sit("server restart_game {'periode':101,'gjackpot':2600000}", "server timer {'timer':10}",
                "click " + Game + "m_cashDialogView/m_coinButtons/3", "click " + Game + "m_cashDialogView/m_coinButtons/3",
                "print " + Game + "m_cashDialogView/lbCurrentBuyAmount", "click " + Game + "m_cashDialogView/m_confirmBet", "await cmd_raise",
                "server raise {'chair_no':5,'player_bet':80000,'coin':120000}", "wait 1", "print " + Game + "Players/2/m_chipStack", "print " + Game + "Players/2/m_lbChips");
            Has(run, "lbCurrentBuyAmount: 80K", ">> sfs2x ext cmd_raise {'sessid':'session-alice','chair_no':5,'player_bet':80000}",
                "m_chipStack: 80,000", "m_lbChips: 120,000");
        }

        [Fact]
        public void TheLastBetOfferedAgainIsHeldToTheBalance()
        {
            Script run = Sit("server restart_game {'periode':101,'gjackpot':2600000}", "server timer {'timer':10}",
                "click " + Game + "m_cashDialogView/m_coinButtons/3", "click " + Game + "m_cashDialogView/m_coinButtons/3", "click " + Game + "m_cashDialogView/m_confirmBet",
                "await cmd_raise", "server raise {'chair_no':5,'player_bet':80000,'coin':120000}",
                "server win {'chair_no':5,'player_turn':5,'total_win':-80000,'fee':0,'coin':18000,'coin_dealer':0}", "server end_game {}", "wait 1",
                "server restart_game {'periode':102,'gjackpot':2700000}", "server timer {'timer':10}", "print " + Game + "m_cashDialogView/lbCurrentBuyAmount",
                "click " + Game + "m_cashDialogView/m_confirmBet");
            Has(run, "lbCurrentBuyAmount: 18K", ">> sfs2x ext cmd_raise {'sessid':'session-alice','chair_no':5,'player_bet':18000}");
        }

        [Fact]
        public void HitDealsACardAndShowsTheNewValue()
        {
            Script run = Deal("notify action.Hit@click", "await cmd_hit", "server hit {'chair_no':5,'player_turn':5,'hand_value':21,'split_value':0,'split_turn':0,'card':35}",
                "wait 1", "print " + Game + "Players/2/m_cardResult");
            Has(run, ">> sfs2x ext cmd_hit {'sessid':'session-alice','chair_no':5}", "m_cardResult\n  lbResult: 21");
        }

        [Fact]
        public void StandEndsTheHand()
        {
            Script run = Deal("notify action.Stand@click", "await cmd_stand", "server stand {'chair_no':5,'player_turn':6}", "print " + Game + "m_gameLogs");
            Has(run, ">> sfs2x ext cmd_stand {'sessid':'session-alice','chair_no':5}", "alice</color>: Stand");
        }

        [Fact]
        public void DoubleDoublesTheStakeForOneCard()
        {
            Script run = Deal("notify action.Double@click", "await cmd_double", "server double {'chair_no':5,'player_turn':6,'card':21,'hand_value':20,'coin':180000}",
                "wait 1", "print " + Game + "Players/2/m_chipStack", "print " + Game + "Players/2/m_lbChips", "print " + Game + "Players/2/m_cardResult");
            Has(run, ">> sfs2x ext cmd_double {'sessid':'session-alice','chair_no':5}", "m_chipStack: 20,000", "m_lbChips: 180,000", "lbResult: 20");
        }

        [Fact]
        public void SplitMakesTwoHands()
        {
            Script run = Deal(5, "[0,0,18,10,16,16]", "[9,52]", "[20,33]", "[48,31]", "notify action.Split@click", "await cmd_split",
                "server split {'chair_no':5,'card':20,'split_card':33,'hand_value':8,'split_value':8,'coin':180000}", "wait 1",
                "print " + Game + "Players/2/m_cardResult", "print " + Game + "Players/2/m_cardSplitResult", "print " + Game + "m_gameLogs");
            Has(run, ">> sfs2x ext cmd_split {'sessid':'session-alice','chair_no':5}", "m_cardResult\n  lbResult: 8", "m_cardSplitResult\n  lbResult: 8",
                "alice</color>: Split");
        }

        [Fact]
        public void SurrenderGivesUpTheHand()
        {
            Script run = Deal("notify action.Surrender@click", "await cmd_surrender", "server surrender {'chair_no':5,'player_turn':6}", "print " + Game + "m_gameLogs");
            Has(run, ">> sfs2x ext cmd_surrender {'sessid':'session-alice','chair_no':5}", "alice</color>: Surrender");
        }

        [Fact]
        public void InsuranceAgainstTheDealersAceIsBoughtAndPaid()
        {
            Script run = Deal(5, "[0,0,18,11,11,16]", "[0,52]", "[4,18]", "[48,31]", "notify action.Insurance@click", "await cmd_insurance",
                "server insurance {'chair_no':5,'player_insurance':5000,'coin':185000}", "wait 1", "print " + Game + "Players/2/m_insuranceStack",
                "server open_card {'card':48,'hand_value':21}", "wait 1", "server win_insurance {'chair_no':5,'player_turn':5,'total_win':10000,'fee':0,'coin':195000,'coin_dealer':0}",
                "wait 1", "print " + Game + "Players/2/BLInsuranceStack/blWinner", "print " + Game + "m_gameLogs");
            Has(run, ">> sfs2x ext cmd_insurance {'sessid':'session-alice','chair_no':5}", "m_insuranceStack: 5,000", "blWinChipsValue: 10,000",
                "bob</color>: Blackjack", "alice</color>: Insurance: wins 10,000");
        }

        [Fact]
        public void ResultsShowABustABlackJackAPushAWinAndALoss()
        {
            Script run = Deal(5, "[0,0,18,10,16,21]", "[9,52]", "[20,33]", "[0,25]", "notify action.Hit@click", "await cmd_hit",
                "server hit {'chair_no':5,'player_turn':3,'hand_value':26,'split_value':0,'split_turn':0,'card':35}", "print " + Game + "m_gameLogs",
                "server stand {'chair_no':3,'player_turn':0}", "server open_card {'card':21,'hand_value':18}", "wait 1",
                "server win {'chair_no':5,'player_turn':5,'total_win':-10000,'fee':0,'coin':190000,'coin_dealer':0}",
                "server win {'chair_no':6,'player_turn':6,'total_win':15000,'fee':750,'coin':114250,'coin_dealer':0}",
                "server win {'chair_no':3,'player_turn':3,'total_win':0,'fee':0,'coin':300000,'coin_dealer':0}",
                "server win {'chair_no':4,'player_turn':4,'total_win':-5000,'fee':0,'coin':0,'coin_dealer':1995000}", "wait 1",
                "print " + Game + "Players/2/m_loseObj", "print " + Game + "Players/1/m_lbChipWins", "print " + Game + "m_gameLogs");
            Has(run, "carol</color>: Blackjack", "alice</color>: Busted", "blLoseChipsValue: 10,000", "m_lbChipWins: 15,000<color=#ffec17>(750)</color>",
                "dave</color>: Push", "bob</color>: loses 5,000");
        }

        [Fact]
        public void ChatIsSentAndShown()
        {
            Script run = Sit("notify menu_Chat@confirmed good-luck", "await cmd_chat", "server chat {'user':'carol','chat':'thanks'}",
                "print " + Game + "m_chatLogs", "print " + Game + "Players/1/m_bubbleLabel");
            Has(run, ">> sfs2x ext cmd_chat {'sessid':'session-alice','chat':'good-luck'}", "carol</color>: thanks", "m_bubbleLabel: thanks");
        }

        [Fact]
        public void EmoticonIsSentAndShownAWhile()
        {
            Script run = Sit("click " + Game + "m_emoticonPanel/scroll/mask/contents/3", "await cmd_emoticon", "server emoticon {'user':'carol','chat':'3'}",
                "print " + Game + "Players/1/emo", "wait 4", "print " + Game + "Players/1/emo");
            Has(run, ">> sfs2x ext cmd_emoticon {'sessid':'session-alice','chat':'3'}", "<< server ext emoticon {'user':'carol','chat':'3'}\nemo\nemo (inactive)\n");
        }

        [Fact]
        public void GameLogAndHistoryKeepTheRound()
        {
            Script run = Deal(6, "[0,0,18,10,11,16]", "[9,52]", "[4,18]", "[48,31]", "server win {'chair_no':5,'player_turn':5,'total_win':10000,'fee':500,'coin':209500,'coin_dealer':0}",
                "server win {'chair_no':6,'player_turn':6,'total_win':-10000,'fee':0,'coin':90000,'coin_dealer':0}",
                "server win {'chair_no':3,'player_turn':3,'total_win':10000,'fee':500,'coin':309500,'coin_dealer':0}", "server end_game {}", "wait 1",
                "click " + Game + "m_gameUI/SideBtn/btnHistory", "print " + Game + "m_historyView/m_content", "print " + Game + "m_gameLogs");
            Assert.Matches("bob</color>: sits down\n[^\n]*carol</color>: sits down\n", Has(run, "m_content\n  m_capturePrefab(Clone)", "alice</color>: Bet 10,000", "carol</color>: Bet 10,000"));
        }

        [Fact]
        public void StandUpFreesTheSeat()
        {
            Script run = Sit("click " + Game + "m_buttonStandUp", "await cmd_standup", "server standup {'chair_no':5,'user':'alice'}",
                "print " + Game + "Seats/2", "print " + Game + "m_gameLogs");
            Has(run, ">> sfs2x ext cmd_standup {'sessid':'session-alice'}", "\n2\nm_gameLogs", "alice</color>: stands up");
        }

        [Fact]
        public void LeavingIsRefusedDuringTheHandThenGoesBackToTheLobby()
        {
            string o = Deal(6, "[0,0,18,10,11,16]", "[9,52]", "[4,18]", "[48,31]", "click " + Game + "m_buttonExitToLobby", "wait 1",
                "server end_game {}", "click " + Game + "m_buttonExitToLobby", "wait 2").Output;
            int end = o.IndexOf("<< server ext end_game");
            Assert.True(end > 0 && o.IndexOf("-- sfs2x leave room 7") > end);
            Assert.True(o.IndexOf(">> sfs2x ext cmd_standup") > end);
            Assert.True(o.LastIndexOf("-- scene loaded scene_lobby") > end);
        }

        private const string Rows = "m_tableList/__contenView/__content/__contenScrollView/ViewPort/Content";

        private static string[] RoomList(int rooms)
        {
            string list = string.Join(",", Enumerable.Range(7, rooms).Select(id => "{'table_id':" + id + ",'room_name':'Blackjack " + (id - 6)
                + "','players':1,'max_players':6,'min_buy':5000,'min_dealer':2000000}"));
            return new[] { "click " + Game + "m_showTableBtn", "await cmd_displayRoomList", "server displayRoomList {'table_list':[" + list + "]}" };
        }

        [Fact]
        public void AShorterRoomListHidesTheRowsItNoLongerFills()
        {
            string o = Sit(RoomList(3)).Do(Q(RoomList(2))).Do("print " + Game + Rows).Output;
            o = o.Substring(o.LastIndexOf("\nContent\n"));
            Assert.Contains("  0\n    RoomName: Blackjack 2\n", o);
            Assert.Contains("  1 (inactive)\n", o);
        }

        [Fact]
        public void AStandUpRefusedOnAChangeOfRoomStillLetsTheTableBeLeft()
        {
            string o = Sit(RoomList(2)).Do(Q("click " + Game + Rows + "/0", "await cmd_standup", "server error_message {'error_code':309}", "wait 1",
                "click " + Game + "m_buttonExitToLobby", "wait 2")).Output;
            Assert.True(o.LastIndexOf("-- scene loaded scene_lobby") > o.IndexOf("ErrorCode: 309"));
        }

        [Fact]
        public void AnActionOutOfTurnIsRefused()
        {
            string o = Deal(6, "[0,0,18,10,11,16]", "[9,52]", "[4,18]", "[48,31]", "notify action.Hit@click", "wait 1").Output;
            Assert.Contains("<< server ext start_game", o);
            Assert.DoesNotContain("cmd_hit", o);
        }
    }
}
