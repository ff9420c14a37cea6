using System.Linq;
using Xunit;

namespace Program.Tests
{
    // Samgong (lobby game 8, SFS1X): table "Samgong 1" joined from the lobby's list; alice takes seat 1 (server chair 1),
    // bob deals (seat 0, chair 4), carol sits at seat 4 (chair 5). Lines are written with ' for ".
    public class SamgongTests
    {
        private static readonly string[] Join =
        {
            "http /cek_balance.php {'data':{'balance':500000,'userOnline':12,'jackpot':2500000,'tcoin':0}}",
            "http /lobby/table.php {'errCode':0,'message':'','tables':[{'roomId':21,'roomName':'Samgong 1','maxPlayer':8,'totalPlayer':2,"
                + "'minBuy':10000,'maxBuy':200000,'minBet':1000,'server':'127.0.0.1:9339','zone':'samgong','version':'SFS1X'}]}",
            "http /check_activeplayer.php {'active':1,'errCode':0,'message':''}",
            "scene scene_lobby 8 alice", "wait 1", "notify lobby.roomtype@change", "wait 1",
            "type scene_lobby/inputSearchTable Samgong", "notify lobby.findroom@change", "wait 1",
            "notify lobby.roomlist@select row 0", "await userJoin",
            "server getCondition {'minBuyIn':10000,'maxBuyIn':200000,'minBet':1000,'maxBet':50000,'maxUser':8,"
                + "'playerName':['','','','bob','carol','','',''],'playerCash':[0,0,0,1000000,150000,0,0,0],'playerBet':[0,0,0,0,0,0,0,0]}"
        };

        private static readonly string[] Sit = { "notify seat@click 1", "await setCash", "server setPlayerInGame {'name':'alice','id':1,'cash':200000}" };
        private static readonly string[] BetTime = { "server roomCounDount {'roomTimer':10,'whoseTurn':4}", "notify chip@click 10000", "notify chip@click 10000" };

        private static string Run(params string[][] parts)
        {
            return Script.Run(parts.SelectMany(p => p).Select(l => l.Replace('\'', '"')).ToArray());
        }

        // The request was sent with these fields (a 1X request's field order varies).
        private static void Sent(string output, string cmd, params string[] fields)
        {
            Assert.Contains(output.Split('\n'), l => l.StartsWith(">> sfs1x ext " + cmd + " ") && fields.All(f => l.Contains(f.Replace('\'', '"'))));
        }

        [Fact]
        public void TheLobbyJoinsTheTableAndTheSceneAsksItsState()
        {
            string output = Run(Join, new[] { "print scene_samgong/GameUI/roomTitle" });
            Assert.Contains("-- sfs1x join room 1 Samgong room", output);
            Assert.Contains("-- scene loaded scene_samgong", output);
            Sent(output, "userJoin", "'name':'alice'");
            Assert.Contains("roomTitle: SAMGONG 1", output);
        }

        [Fact]
        public void ARoundSitBetThreeCardsOpenAndResultsAgainstTheDealer()
        {
            string output = Run(Join, Sit, BetTime, new[]
            {
                "notify bet@click", "await placeTheBet",
                "server raise {'idPlayer':1,'playerBet':[20000,0,0,0,0,0,0,0]}", "server gameStarted {'playerBet':[20000,0,0,0,5000,0,0,0]}",
                "server setFirst3Card {'playerCard1':[6,52,52,43,13,52,52,52],'playerCard2':[25,52,52,2,16,52,52,52],'playerCard3':[27,52,52,11,9,52,52,52]}",
                "server piritCounDount {'piritTimer':8}", "wait 1", "print scene_samgong/GameAction/ObjMyCard/PlayerMeCard/TimeAction",
                "print scene_samgong/Table/listSeats/___PlayerLayouts/1/totalPoint",
                "notify opencard@click", "await showCard", "server showCard {'idPlayer':1,'card1':6,'card2':25,'card3':27}",
                "server winCondition {}", "server winningPlayer {'idPlayer':1,'winnerAward':19000}",
                "server chipBandar {'playerCash':[219000,0,0,986000,145000,0,0,0]}", "print scene_samgong/Table/listSeats/___PlayerLayouts/0/totalPoint",
                "print scene_samgong/Table/listSeats/___PlayerLayouts/1"
            });
            Sent(output, "setCash", "'cash':200000", "'seat':1");
            Sent(output, "placeTheBet", "'bet':20000", "'seat':1");
            Assert.Contains("TimeAction: 7\ntotalPoint\n  lbResult: 9", output);
            Sent(output, "showCard", "'idPlayer':1");
            Assert.Contains("totalPoint\n  lbResult: 8", output);
            Assert.Contains("lbWin: 19,000", output);
            Assert.Contains("lbBalance: 219,000", output);
        }

        [Fact]
        public void StandUpAndLeaveToTheLobby()
        {
            string output = Run(Join, Sit, new[]
            {
                "notify menu_StandUp@click", "await standUpPlayer", "server setStandUpPlayer {'idPlayer':1}",
                "print scene_samgong/Table/listSeats/___PlayerLayouts/1", "notify menu_ExitToLobby@click", "await leaver", "server leaverResponse {}", "wait 1"
            });
            Sent(output, "standUpPlayer", "'idPlayer':1");
            Assert.Contains("1 (inactive)\n  lbUserId\n", output);
            Sent(output, "leaver", "'leaverName':'alice'");
            Assert.Contains("-- scene loaded scene_lobby", output.Substring(output.IndexOf(">> sfs1x ext leaver")));
        }

        [Fact]
        public void ABetOverTheMaximumIsRefused()
        {
            string output = Run(Join, Sit, BetTime, new[] { "notify chip@click 50000", "print scene_samgong/GameAction/PlayerBetAction" });
            Assert.Contains("-- dialog MessageDialog:  | Maximum bet 50,000", output);
            Assert.Contains("lbBetValue: 20,000", output);
            Assert.DoesNotContain("placeTheBet", output);
        }
    }
}
