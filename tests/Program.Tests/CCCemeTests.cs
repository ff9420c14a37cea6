using System.Linq;
using Xunit;

namespace Program.Tests
{
    // Ceme, DW stack (lobby game 3, tables of zone "ceme"; the new stack keeps zone "Ceme"): joined from the lobby's list
    // (row 0) into scene_ceme, CCCemeApplication. Bob deals (seat 0), carol sits, alice takes a seat. Lines are written
    // with ' for ".
    public class CCCemeTests
    {
        private const string Seats = "print scene_ceme/GameAction/listSeats/___PlayerLayouts/";

        private static string[] Join(string version, string port)
        {
            return new[]
            {
                "http /cek_balance.php {'data':{'balance':500000,'userOnline':12,'jackpot':2500000,'tcoin':0}}",
                "http /lobby/table.php {'errCode':0,'message':'','tables':[{'roomId':41,'roomName':'bandar vip 1','maxPlayer':8,'totalPlayer':2,"
                    + "'minBuy':10000,'maxBuy':200000,'minBet':1000,'server':'127.0.0.1:" + port + "','zone':'ceme','version':'" + version + "'}]}",
                "http /check_activeplayer.php {'active':1,'errCode':0,'message':''}",
                "scene scene_lobby 3 alice", "notify lobby.roomtype@change", "notify lobby.roomlist@select row 0"
            };
        }

        private static readonly string[] Join2X = Join("SFS2X", "9933").Concat(new[]
        {
            "await joinRoomByTableId", "server joinRoomByTableId {'errorCode':0}", "await g_getinfo",
            "server g_getinfo {'errorCode':0,'data':{'maxPlayer':8,'minBuy':10000,'maxBuy':200000,'gameNo':77,'jackpotPrizeList':{'prize1':1000,'prize2':5000,'prize3':10000},"
                + "'jackpotPayout':{'jpSixValvanix':6666,'jpDouble':200,'jpPureLarge':50,'jpPureSmall':50},"
                + "'players':[{'userId':'bob','seatNo':0,'buyIn':1000000,'cards':[]},{'userId':'carol','seatNo':4,'buyIn':150000,'cards':[]}]}}"
        }).ToArray();

        private static readonly string[] Sit2X = { "notify seat@click 2", "await g_sit", "server g_sit {'errorCode':0,'data':{'userId':'alice','seatNo':2,'buyIn':200000}}" };

        // 1X: "Bandar room", then the table's room; server slots map to seats by [3,0,1,2,4,5,6,7]: bob (slot 3) deals at seat 0.
        private static readonly string[] Sit1X = Join("SFS1X", "9339").Concat(new[]
        {
            "await userJoin",
            "server getCondition {'minBuyIn':10000,'maxBuyIn':200000,'maxUser':8,'playerName':['','','','bob','','carol','',''],'playerCash':[0,0,0,1000000,0,150000,0,0],"
                + "'playerBet':[0,0,0,0,0,0,0,0],'playerKiu1':[28,28,28,28,28,28,28,28],'playerKiu2':[28,28,28,28,28,28,28,28],'playerCak1':[0,0,0,0,0,0,0,0]}",
            "notify seat@click 1", "await setCash", "server setPlayerInGame {'name':'alice','id':1,'cash':200000}"
        }).ToArray();

        private static string Run(params string[][] parts)
        {
            return Script.Run(parts.SelectMany(p => p).Select(l => l.Replace('\'', '"')).ToArray());
        }

        private static void Has(string output, params string[] texts)
        {
            foreach (string t in texts) Assert.Contains(t.Replace('\'', '"'), output);
        }

        [Fact]
        public void RoundOn2XBetJackpotDealOpenAndShowdown()
        {
            string output = Run(Join2X, Sit2X, new[]
            {
                "print scene_ceme/GameUI/roomTitle", "server g_sit {'errorCode':0,'data':{'userId':'dave','seatNo':6,'buyIn':90000}}", "server g_startbet {'errorCode':0,'data':{'time':15}}",
                "notify chip@click 10000", "notify chip@click 5000", "toggle scene_ceme/GameAction/BuyJackpotOption/BG/jp2 on", "notify bet@click", "await g_bet",
                "server g_bet {'errorCode':0,'data':{'user':'alice','amount':15000}}", "server g_buyjackpotsuccess {'errorCode':0,'data':{'amount':5000}}",
                "print scene_ceme/GameUI/lbBuyJackpot", "server g_startgame {'errorCode':0,'data':{'time':10}}",
                "server g_dealhole {'errorCode':0,'data':{'players':[{'seatNo':2,'cards':[300004,200001]}]}}",
                "notify opencard@click", "await g_opencard", "server g_opencard {'errorCode':0,'data':{'userId':'alice','seatNo':2,'cards':[300004,200001]}}",
                "server g_showdown {'errorCode':0,'data':{'dealer':{'cards':[100001,200002],'winLoseAmount':-2000},"
                    + "'winners':[{'user':'alice','seatNo':2,'winAmount':15000,'cards':[300004,200001]}],'losers':[{'user':'carol','seatNo':4,'loseAmount':-5000,'cards':[0,100000]},"
                    + "{'user':'dave','seatNo':6,'loseAmount':-8000,'cards':[200003,100004]}]}}",
                "wait 1", Seats + "0/winner", Seats + "0/totalPoint", Seats + "2/winner", Seats + "4/totalPoint", "print scene_ceme/GameAction/UserInfo/lbBalance",
                "server g_chat {'errorCode':0,'data':{'userId':'carol','seatNo':4,'message':'gl'}}", Seats + "4/bubbleChat"
            });
            Has(output, "-- sfs2x login alice zone ceme", "-- scene loaded scene_ceme", ">> sfs2x ext g_getinfo {}", "roomTitle: BANDAR VIP 1",
                ">> sfs2x ext g_sit {'seatNo':2}", ">> sfs2x ext g_bet {'bet_amount':15000}", ">> sfs2x ext g_buyjackpot {'isBuy':true,'amount':5000}",
                "lbBuyJackpot: Buy Jackpot: 5,000", ">> sfs2x ext g_opencard {}", "lbResult: 6",
                "winner\n  ChipsWin\n    lbCemeWin: -2,000", "lbCemeWin: 15,000", "lbResult: 1", "lbBalance: 515,000", "bubbleChat\n  lbMessage: gl");
        }

        [Fact]
        public void RoundOn1XSitBetDealOpenAndResults()
        {
            string output = Run(Sit1X, new[]
            {
                "server roomCounDount {'roomTimer':10}", "notify chip@click 20000", "notify bet@click", "await placeTheBet",
                "server raise {'idPlayer':1,'playerBet':[20000,0,0,0,0,0,0,0],'userInBattle':['alice','','','','','','','']}",
                "server gameStarted {'userInBattle':['alice','','','bob','','carol','',''],'playerBet':[20000,0,0,0,0,5000,0,0]}",
                "server setFirst3Card {'userInBattle':['alice','','','bob','','carol','',''],'playerKiu1':[20,28,28,28,28,28,28,28],'playerKiu2':[3,28,28,28,28,28,28,28],"
                    + "'playerCak1':[1,0,0,0,0,0,0,0],'successBuyJackpot':[0,0,0,0,0,0,0,0]}",
                "await buyJackpot", "notify opencard@click", "await showCard", "server showCard {'idPlayer':1,'card1':20,'card2':3,'cak':1}",
                "server winCondition {}", "server winningBandar {'idPlayer':1,'winnerAward':20000}",
                "server chipBandar {'cashBandar1':180000,'cashBandar2':0,'cashBandar3':0,'cashBandar4':1015000,'cashBandar5':0,'cashBandar6':155000,'cashBandar7':0,'cashBandar8':0}",
                "wait 1", Seats + "0", Seats + "1/totalPoint", Seats + "1/lbBalance"
            });
            Has(output, "-- sfs1x join room 1 Bandar room", ">> sfs1x ext userJoin {'name':'alice'}", "lbResult: 1",
                "lbBalance: 1,015,000", "lbCemeWin: 20,000", "lbBalance: 180,000");
            Assert.Contains(output.Split('\n'), l => l.StartsWith(">> sfs1x ext placeTheBet") && l.Contains("\"bet\":20000") && l.Contains("\"seat\":1"));
            Assert.Contains(output.Split('\n'), l => l.StartsWith(">> sfs1x ext showCard") && l.Contains("\"idPlayer\":1"));
        }

        [Fact]
        public void SeatTakenOrAlreadyAtTheTableIsRefused()
        {
            string output = Run(Join2X, new[]
            {
                "notify seat@click 4", "notify seat@click 3", "await g_sit", "server g_sit {'errorCode':501,'errorMessage':'taken','data':{}}",
                "notify seat@click 5", "await g_sit", "server g_sit {'errorCode':502,'errorMessage':'same table','data':{}}"
            });
            Assert.Equal(2, output.Split('\n').Count(l => l == "-- dialog MessageDialog:  | This seat is taken."));
            Has(output, ">> sfs2x ext g_sit {'seatNo':3}", "-- dialog MessageDialog:  | You are already seated at this table.");
            Assert.DoesNotContain(">> sfs2x ext g_sit {\"seatNo\":4}", output);
        }

        [Fact]
        public void ABetOverTheMaximumIsRefused()
        {
            string output = Run(Join2X, Sit2X, new[] { "server g_startbet {'errorCode':0,'data':{'time':15}}", "notify chip@click 150000", "notify chip@click 100000" });
            Has(output, "-- dialog MessageDialog:  | Maximum bet 200,000");
        }

        [Fact]
        public void ChatIsSentAndShownAndTheHistoryKeepsTheRound()
        {
            string output = Run(Sit1X, new[]
            {
                "type scene_ceme/GameAction/Actions/Chat/m_chatInput good-luck", "wait 1", Seats + "1/bubbleChat", "server winCondition {}", "wait 3",
                "notify menu_History@click", "print scene_ceme/GameUI/spHandHistoryDialog/m_dialogView", "print scene_ceme/GameUI/spHandHistoryDialog/m_content"
            });
            Has(output, ">> sfs1x pub good-luck", "lbMessage: good-luck", "m_dialogView\nm_content\n  m_capturePrefab(Clone)");
        }

        [Fact]
        public void StandUpThenLeaveToTheLobby()
        {
            string output = Run(Join2X, Sit2X, new[]
            {
                "notify menu_StandUp@click", "await g_standup", "server g_standup {'errorCode':0,'data':{'user':'alice','seatNo':2}}",
                Seats + "2", "notify menu_ExitToLobby@click", "wait 1"
            });
            Has(output, ">> sfs2x ext g_standup {}", "2 (inactive)\n  lbUserId\n", "-- scene loaded scene_lobby\n");
            Assert.True(output.LastIndexOf("-- scene loaded scene_lobby") > output.IndexOf("-- scene loaded scene_ceme"));
        }
    }
}
