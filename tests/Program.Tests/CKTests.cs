using System.Linq;
using Xunit;

namespace Program.Tests
{
    // Ceme Keliling, DW stack (lobby game 4, scene_ceme_keliling, CCCKApplication). 1X: table "Keliling 1" joined from the
    // lobby as alice; seats (client -> server chair): 0 dealer bob -> 4, 1 alice -> 1, 2 carol -> 2. Lines use ' for ".
    public class CKTests
    {
        private static readonly string[] Join =
        {
            "http /cek_balance.php {'data':{'balance':500000,'userOnline':12,'jackpot':2500000,'tcoin':0}}",
            "http /lobby/table.php {'errCode':0,'message':'','tables':[{'roomId':31,'roomName':'Keliling 1','maxPlayer':8,'totalPlayer':2,"
                + "'minBuy':10000,'maxBuy':200000,'minBet':1000,'server':'127.0.0.1:9339','zone':'keliling','version':'SFS1X'}]}",
            "http /check_activeplayer.php {'active':1,'errCode':0,'message':''}",
            "scene scene_lobby 4 alice", "wait 1", "notify lobby.roomtype@change", "wait 1", "notify lobby.roomlist@select row 0", "await userJoin",
            "server getCondition {'minBuyIn':10000,'maxBuyIn':200000,'maxUser':8,'whoseTurn':4,'playerName':['','carol','','bob','','','',''],"
                + "'playerCash':[0,150000,0,1000000,0,0,0,0],'playerBet':[0,0,0,0,0,0,0,0],'playerKiu1':[28,28,28,28,28,28,28,28],"
                + "'playerKiu2':[28,28,28,28,28,28,28,28],'playerCak1':[0,0,0,0,0,0,0,0]}"
        };

        private static readonly string[] Sit =
        {
            "notify seat@click 1", "click scene_ceme_keliling/GameUI/BuyInDialog/btnOk", "await setCash",
            "server setPlayerInGame {'name':'alice','id':1,'cash':200000}"
        };

        // 2X table "Keliling Emas" of zone "keliling" (g_getinfo network): dealer bob seat 0, carol seat 2
        private static readonly string[] Join2X =
        {
            "http /cek_balance.php {'data':{'balance':500000,'userOnline':12,'jackpot':2500000,'tcoin':0}}",
            "http /lobby/table.php {'errCode':0,'message':'','tables':[{'roomId':5,'roomName':'Keliling Emas','maxPlayer':8,'totalPlayer':2,"
                + "'minBuy':1000,'maxBuy':50000,'minBet':500,'server':'ck.example:9933','zone':'keliling','version':'SFS2X'}]}",
            "http /check_activeplayer.php {'active':1,'errCode':0,'message':''}",
            "scene scene_lobby 4 alice", "notify lobby.roomtype@change", "notify lobby.roomlist@select 0 0", "await joinRoomByTableId",
            "server joinRoomByTableId {'errorCode':0}", "await g_getinfo",
            "server g_getinfo {'errorCode':0,'data':{'tableName':'Keliling Emas','minBuy':1000,'maxBuy':50000,'minBet':500,'gameNo':301,'maxPlayer':8,"
                + "'dealer':0,'players':[{'userId':'bob','seatNo':0,'buyIn':800000},{'userId':'carol','seatNo':2,'buyIn':200000}],"
                + "'jackpotPrizeList':{'prize1':100,'prize2':500,'prize3':1000},'jackpotPayout':{'jpPureSmall':50,'jpPureLarge':100,'jpDouble':200,'jpSixValvanix':500}}}"
        };

        private const string Seat = "print scene_ceme_keliling/GameAction/listSeats/___PlayerLayouts/";

        private static string Run(params string[][] parts)
        {
            return Script.Run(parts.SelectMany(p => p).Select(l => l.Replace('\'', '"')).ToArray());
        }

        private static void Sent(string output, string cmd, params string[] fields)
        {
            Assert.Contains(output.Split('\n'), l => l.StartsWith(">> " + cmd + " ") && fields.All(f => l.Contains(f.Replace('\'', '"'))));
        }

        [Fact]
        public void TheLobbyJoinsA1XTableAndTheSceneAsksItsState()
        {
            string output = Run(Join, new[] { "print scene_ceme_keliling/GameUI/roomTitle", Seat + "0/lbUserId" });
            Assert.Contains("-- sfs1x join room 1 Keliling room", output);
            Assert.Contains("-- scene loaded scene_ceme_keliling", output);
            Sent(output, "sfs1x ext userJoin", "'name':'alice'");
            Assert.Contains("roomTitle: KELILING 1\n<color=yellow>10.00K/200.00K</color>", output);
            Assert.Contains("lbUserId: bob", output);
        }

        [Fact]
        public void A1XRoundBuyInJackpotBetTwoDominoesOpenAndResults()
        {
            string output = Run(Join, Sit, new[]
            {
                "toggle scene_ceme_keliling/GameAction/BuyJackpotOption/BG/jp2 on", "server roomCounDount {'roomTimer':10,'whoseTurn':4}",
                "notify chip@click 5000", "notify chip@click 5000", "notify bet@click", "await placeTheBet",
                "server raise {'idPlayer':1,'playerBet':[10000,0,0,0,0,0,0,0],'userInBattle':['alice','','','','','','','']}",
                "server gameStarted {'userInBattle':['alice','carol','','bob','','','',''],'playerBet':[10000,5000,0,0,0,0,0,0]}",
                "server setFirst3Card {'userInBattle':['alice','carol','','bob','','','',''],'playerKiu1':[3,1,28,14,28,28,28,28],"
                    + "'playerKiu2':[6,9,28,8,28,28,28,28],'playerCak1':[9,5,0,8,0,0,0,0],'successBuyJackpot':[500,0,0,0,0,0,0,0]}",
                "await buyJackpot", "print scene_ceme_keliling/GameUI/lbBuyJackpot", "print scene_ceme_keliling/GameAction/ObjMyCard",
                "notify opencard@click", "await showCard", "server showCard {'idPlayer':1,'card1':3,'card2':6,'cak':9}",
                "server winCondition {}", "server winningPlayer {'idPlayer':1,'winnerAward':9500}", "server winningBandar {'idPlayer':2,'winnerAward':5000}",
                "server chipBandar {'playerCash':[209500,145000,0,995500,0,0,0,0]}", "wait 3", Seat + "1", Seat + "2/totalPoint", Seat + "0/totalPoint",
                "notify history@click", "print scene_ceme_keliling/GameUI/spHandHistoryDialog/m_content"
            });
            Sent(output, "sfs1x ext setCash", "'cash':200000", "'seat':1");
            Sent(output, "sfs1x ext placeTheBet", "'bet':10000", "'seat':1");
            Sent(output, "sfs1x ext buyJackpot", "'jackpotIndex':2", "'idPlayer':1");
            Assert.Contains("lbBuyJackpot: Buy Jackpot: 500", output);
            Assert.Contains("ObjMyCard\n  PlayerMeCard", output);
            Sent(output, "sfs1x ext showCard", "'idPlayer':1");
            Assert.Contains("lbBalance: 209,500", output);
            Assert.Contains("lbCemeWin: 9,500", output);
            Assert.Contains("totalPoint\n  lbResult: 5\ntotalPoint\n  lbResult: 8", output);
            Assert.Contains("m_content\n  m_capturePrefab(Clone)", output);
        }

        [Fact]
        public void A2XRoundThroughTheGetInfoNetwork()
        {
            string output = Run(Join2X, new[]
            {
                "server g_chat {'errorCode':0,'data':{'userId':'carol','seatNo':2,'message':'hi all'}}", Seat + "2/bubbleChat",
                "notify seat@click 1", "click scene_ceme_keliling/GameUI/BuyInDialog/btnOk", "await g_sit",
                "server g_sit {'errorCode':0,'data':{'userId':'alice','seatNo':1,'buyIn':50000}}",
                "toggle scene_ceme_keliling/GameAction/BuyJackpotOption/BG/jp2 on", "notify jackpot@change", "await g_buyjackpot",
                "server g_startbet {'errorCode':0,'data':{'time':10}}", "notify chip@click 5000", "notify bet@click", "await g_bet",
                "server g_bet {'errorCode':0,'data':{'user':'alice','seatNo':1,'amount':5000}}",
                "server g_startgame {'errorCode':0,'data':{'gameNo':302,'time':10}}",
                "server g_dealhole {'errorCode':0,'data':{'players':[{'userId':'alice','seatNo':1,'cards':[300004,100001]}]}}",
                "print scene_ceme_keliling/GameAction/ObjMyCard",
                "notify opencard@click", "await g_opencard",
                "server g_showdown {'errorCode':0,'data':{'winners':[{'user':'alice','seatNo':1,'winAmount':5000,'cards':[300004,100001]}],'losers':[],"
                    + "'dealer':{'user':'bob','seatNo':0,'winLoseAmount':-5000,'cards':[200002,400000]}}}",
                "wait 1", Seat + "1/lbBalance", Seat + "0/lbBalance", Seat + "0/totalPoint"
            });
            Assert.Contains("-- scene loaded scene_ceme_keliling\n", output);
            Assert.Contains("bubbleChat\n  lbMessage: hi all", output);
            Sent(output, "sfs2x ext g_sit", "'seatNo':1", "'buyIn':50000");
            Sent(output, "sfs2x ext g_buyjackpot", "'isBuy':true", "'amount':500");
            Sent(output, "sfs2x ext g_bet", "'bet_amount':5000");
            Assert.Contains("ObjMyCard\n  PlayerMeCard", output);
            Assert.Contains("lbBalance: 55,000\nlbBalance: 795,000\ntotalPoint\n  lbResult: 8", output);
        }

        // the deal's countdown starts while the betting one still runs: only the new one counts and hides the timer
        [Fact]
        public void ANewCountdownReplacesTheOneStillRunning()
        {
            string output = Run(Join2X, new[]
            {
                "server g_startbet {'errorCode':0,'data':{'time':10}}", "wait 5",
                "server g_startgame {'errorCode':0,'data':{'gameNo':302,'time':10}}", "wait 6", "print scene_ceme_keliling/GameUI/TimeCountdown"
            });
            Assert.Contains("TimeCountdown: 4", output);
        }

        [Fact]
        public void StandUpAndLeaveToTheLobby()
        {
            string output = Run(Join, Sit, new[]
            {
                "notify menu_StandUp@click", "await standUpPlayer", "server setStandUpPlayer {'idPlayer':1}", Seat + "1",
                "notify menu_ExitToLobby@click", "await leaver", "server leaverResponse {}", "wait 1"
            });
            Sent(output, "sfs1x ext standUpPlayer", "'idPlayer':1");
            Assert.Contains("1 (inactive)\n  lbUserId\n", output);
            Sent(output, "sfs1x ext leaver", "'leaverName':'alice'");
            Assert.Contains("-- scene loaded scene_lobby", output.Substring(output.IndexOf(">> sfs1x ext leaver")));
        }

        // the slider runs on floats and rounds: the buy-in still stays within a fractional balance
        [Fact]
        public void TheBuyInStaysWithinTheBalance()
        {
            string output = Run(Join.Select(l => l.Replace("'balance':500000", "'balance':150000.6")).ToArray(), Sit);
            Sent(output, "sfs1x ext setCash", "'cash':150000");
        }

        [Fact]
        public void ATakenSeatIsRefused()
        {
            string output = Run(Join, new[] { "notify seat@click 0", "print scene_ceme_keliling/GameUI/BuyInDialog" });
            Assert.Contains("-- dialog MessageDialog:  | This seat is taken.", output);
            Assert.Contains("BuyInDialog (inactive)", output);
            Assert.DoesNotContain("setCash", output);
        }
    }
}
