using System.Linq;
using Xunit;

namespace Program.Tests
{
    // Casino War (lobby game 7, scene_casinowar): alice joins from the lobby's list; bob deals (seat 1), carol plays seat 4,
    // alice takes seat 3 (view seat 2). 2X table "Casino War 1"; 1X table "vip table" (server seats 0-7: dealer 3, alice 7,
    // carol 6). Lines and expected texts are written with ' for ".
    public class CasinoWarTests
    {
        private const string Game = "scene_casinowar/";
        private const string Alice = Game + "Table/listSeats/___PlayerLayouts/2";

        private static string[] Lobby(string search, string version)
        {
            return new[]
            {
                "http /cek_balance.php {'data':{'balance':200000,'userOnline':12,'jackpot':2500000,'tcoin':0}}",
                "http /lobby/table.php {'errCode':0,'message':'','tables':[{'roomId':30,'roomName':'" + search + "','maxPlayer':6,'totalPlayer':2,"
                    + "'minBuy':1000,'maxBuy':50000,'dealer':500000,'server':'127.0.0.1:9933','zone':'casinowar','version':'" + version + "'}]}",
                "http /check_activeplayer.php {'active':1,'errCode':0,'message':''}",
                "scene scene_lobby 7 alice", "wait 1", "notify lobby.roomtype@change", "wait 1",
                "type scene_lobby/inputSearchTable " + search.Split(' ')[0], "notify lobby.findroom@change", "wait 1", "notify lobby.roomlist@select row 0"
            };
        }

        private static readonly string[] Join2X = Lobby("Casino War 1", "SFS2X").Concat(new[]
        {
            "await joinRoomByTableId", "server joinRoomByTableId {'errorCode':0}", "wait 3", "await g_getinfo",
            "server g_getinfo {'errorCode':0,'data':{'table':{'tableName':'Casino War 1','gameNo':41,'minBet':1000,'maxBet':50000,'tieBet':5000,'maxPlayer':6},"
                + "'betting':{'currentTurn':{},'seconds':0},'user':{'userId':'alice','balance':200000},'players':[{'userId':'bob','seatNo':1,'buyIn':900000,"
                + "'betAmount':0,'hands':[]},{'userId':'carol','seatNo':4,'buyIn':80000,'betAmount':0,'hands':[]}]}}",
            "notify seat@click 2", "await g_sit", "server g_sit {'errorCode':0,'data':{'userId':'alice','seatNo':3,'buyIn':200000}}",
            "server g_startgame {'errorCode':0,'data':{'gameNo':42,'seconds':15}}", "server g_betturn {'errorCode':0,'data':{'seatNo':3}}"
        }).ToArray();

        // alice bets 10,000 and 2,000 on the tie; alice and bob hold a 3: a tie
        private static readonly string[] Tie =
        {
            "notify chip@click 10000", "notify action.TieBet@click", "notify chip@click 2000", "notify action.ConfirmBet@click", "await g_bet",
            "server g_playerbet {'errorCode':0,'data':{'userId':'alice','seatNo':3,'betAmount':10000,'tieBetAmount':2000}}",
            "server g_dealtcards {'errorCode':0,'data':{'players':[{'seatNo':1,'userId':'bob','cards':[400003]},{'seatNo':3,'userId':'alice','cards':[300003]}]}}",
            "wait 1"
        };

        private static string Run(params string[][] parts)
        {
            return Script.Run(parts.SelectMany(p => p).Select(l => l.Replace('\'', '"')).ToArray());
        }

        private static void Has(string output, params string[] texts)
        {
            foreach (string text in texts) Assert.Contains(text.Replace('\'', '"'), output);
        }

        [Fact]
        public void JoinsTheTableFromTheLobbyAndTakesASeat()
        {
            string o = Run(Join2X, new[] { "print " + Game + "Table/MinMaxBet", "print " + Alice + "/lbChips" });
            Has(o, ">> sfs2x ext joinRoomByTableId {'tableId':30}", "-- scene loaded scene_casinowar", ">> sfs2x ext g_getinfo {}",
                "lbMaxBet: MaxBet: 50.00K", "lbTieBet: TieBet: 5.00K", ">> sfs2x ext g_sit {'seatNo':3}", "lbChips: 200,000");
        }

        [Fact]
        public void RoundOfWarAfterATieWinsTheTieBetAndTheWar()
        {
            string o = Run(Join2X, Tie, new[]
            {
                "server g_wintiebet {'errorCode':0,'data':{'userId':'alice','seatNo':3,'tieBetAmount':20000}}",
                "server g_betoption {'errorCode':0,'data':{'seatNo':3,'timeTieMode':10}}", "print " + Game + "GameAction/PlayerAction",
                "notify action.War@click", "await g_act", "server g_act {'errorCode':0,'data':{'userId':'alice','seatNo':3,'act':2}}",
                "server g_dealtcard {'errorCode':0,'data':{'userId':'alice','seatNo':3,'cardCode':400013}}",
                "server g_dealtcard {'errorCode':0,'data':{'userId':'bob','seatNo':1,'cardCode':100005}}",
                "server g_showdown {'errorCode':0,'data':[{'seatNo':3,'userId':'alice','balance':228000,'winLose':20000,'outCome':1}]}",
                "server g_finished {'errorCode':0,'data':{}}", "wait 1", "print " + Alice, "print " + Game + "lbBalance", "server g_clear {'errorCode':0,'data':{}}",
                "print " + Alice + "/Card1", "notify menu_History@click", "print " + Game + "HistoryDialog/m_content"
            });
            Has(o, ">> sfs2x ext g_bet {'betAmount':10000,'tieBetAmount':2000}", "PlayerAction\n", ">> sfs2x ext g_act {'act':'hit'}",
                "  Card2\n  winner\n    ChipsWin\n      lbWin: 20,000", "  winTieBet\n    ChipsWin\n      lbWin: 20,000", "lbBalance: 228,000", "Card1 (inactive)",
                "m_content\n  m_capturePrefab(Clone)");

            // a round alice deals (seat 1; a maximum of 20,000 lets her 200,000 cover six seats): she cannot leave it, and it goes to the history
            o = Run(Lobby("Casino War 2", "SFS2X"), new[]
            {
                "await joinRoomByTableId", "server joinRoomByTableId {'errorCode':0}", "wait 3", "await g_getinfo",
                "server g_getinfo {'errorCode':0,'data':{'table':{'tableName':'Casino War 2','gameNo':5,'minBet':1000,'maxBet':20000,'tieBet':2000,'maxPlayer':6},"
                    + "'betting':{'currentTurn':{},'seconds':0},'user':{'userId':'alice','balance':200000},'players':[{'userId':'dave','seatNo':5,'buyIn':60000,"
                    + "'betAmount':0,'hands':[]}]}}",
                "notify seat@click 0", "await g_sit", "server g_sit {'errorCode':0,'data':{'userId':'alice','seatNo':1,'buyIn':200000}}",
                "server g_startgame {'errorCode':0,'data':{'gameNo':6,'seconds':10}}",
                "server g_playerbet {'errorCode':0,'data':{'userId':'dave','seatNo':5,'betAmount':6000,'tieBetAmount':0}}",
                "server g_dealtcards {'errorCode':0,'data':{'players':[{'seatNo':1,'userId':'alice','cards':[200012]},{'seatNo':5,'userId':'dave','cards':[100004]}]}}",
                "wait 1", "notify menu_StandUp@click", "notify menu_ExitToLobby@click",
                "server g_showdown {'errorCode':0,'data':[{'seatNo':5,'userId':'dave','balance':54000,'winLose':-6000,'outCome':2},"
                    + "{'seatNo':1,'userId':'alice','balance':206000,'winLose':6000,'outCome':1}]}",
                "server g_finished {'errorCode':0,'data':{}}", "wait 1", "notify menu_History@click", "print " + Game + "HistoryDialog/m_content"
            });
            Assert.Equal(2, o.Split("-- dialog MessageDialog:  | You cannot leave during a game.").Length - 1);
            Assert.DoesNotContain(">> sfs2x ext g_standup", o);
            Assert.DoesNotContain("-- sfs2x leave room", o);
            Has(o, "m_content\n  m_capturePrefab(Clone)");

            // the same at a 1X table (alice deals from server seat 3, id 4; dave plays server seat 5, id 6)
            o = Run(Lobby("vip table", "SFS1X"), new[]
            {
                "await userJoin",
                "server getCondition {'minBuyIn':1000,'maxBuyIn':20000,'playerName':['','','','','','dave','',''],'playerCash':[0,0,0,0,0,60000,0,0],"
                    + "'playerBet':[0,0,0,0,0,0,0,0],'playerTieBet':[0,0,0,0,0,0,0,0],'playerKiu1':[52,52,52,52,52,52,52,52],'playerKiu2':[52,52,52,52,52,52,52,52]}",
                "notify seat@click 0", "await setCash", "server setPlayerInGame {'id':4,'name':'alice','cash':200000}", "server roomCounDount {'roomTimer':10}",
                "server raise {'idPlayer':6,'playerBet':[0,0,0,0,0,6000,0,0]}",
                "server setFirst3Card {'playerKiu1':[52,52,52,24,3,52,52,52],'userInBattle':['-','-','-','alice','-','dave','-','-']}", "wait 1",
                "notify menu_StandUp@click", "notify menu_ExitToLobby@click", "server winningPlayer {'idPlayer':4,'winnerAward':6000}",
                "server chipBandar {'cashBandar4':206000,'cashBandar1':0,'cashBandar8':0,'cashBandar7':0,'cashBandar6':54000,'cashBandar5':0}",
                "wait 1", "server newCondition {}", "wait 1", "notify menu_History@click", "print " + Game + "HistoryDialog/m_content"
            });
            Assert.Equal(2, o.Split("-- dialog MessageDialog:  | You cannot leave during a game.").Length - 1);
            Assert.DoesNotContain(">> sfs1x ext standUpPlayer", o);
            Assert.DoesNotContain(">> sfs1x ext leaver", o);
            Has(o, ">> sfs1x ext setCash {", "'seat':4", "m_content\n  m_capturePrefab(Clone)");
        }

        [Fact]
        public void BetOverTheTableMaximumIsRefused()
        {
            string o = Run(Join2X, new[] { "notify chip@click 40000", "notify chip@click 20000", "print " + Game + "GameAction/PlayerBetAction/UIContent/lbBetTitle/lbBetValue" });
            Has(o, "-- dialog MessageDialog:  | Maximum bet 50,000", "lbBetValue: 40,000");
        }

        // the tie's countdown starts while the betting one (15 s) still runs: only the new one counts and hides the timer
        [Fact]
        public void ANewCountdownReplacesTheOneStillRunning()
        {
            string o = Run(Join2X, new[]
            {
                "wait 8", "server g_betoption {'errorCode':0,'data':{'seatNo':3,'timeTieMode':10}}", "wait 8", "print " + Game + "TimeCountdown"
            });
            Has(o, "TimeCountdown: 2");
        }

        [Fact]
        public void LeavingIsRefusedWhilePlayingThenStandUpAndLeave()
        {
            string o = Run(Join2X, Tie, new[]
            {
                "notify menu_ExitToLobby@click", "notify menu_StandUp@click",
                "server g_showdown {'errorCode':0,'data':[{'seatNo':3,'userId':'alice','balance':190000,'winLose':-10000,'outCome':2}]}",
                "server g_finished {'errorCode':0,'data':{}}", "notify menu_StandUp@click", "await g_standup",
                "server g_standup {'errorCode':0,'data':{'userId':'alice','seatNo':3}}", "print " + Game + "Table/listSeats/___SeatLayouts/2",
                "notify menu_ExitToLobby@click", "wait 2"
            });
            Assert.Equal(1, o.Split(">> sfs2x ext g_standup").Length - 1);
            Has(o, "-- dialog MessageDialog:  | ", "2\n  btnSeat\n", "-- sfs2x leave room 30", "-- scene loaded scene_lobby");
        }

        [Fact]
        public void Round1XTieAndSurrender()
        {
            string o = Run(Lobby("vip table", "SFS1X"), new[]
            {
                "await userJoin",
                "server getCondition {'minBuyIn':1000,'maxBuyIn':50000,'playerName':['','','','bob','','','carol',''],'playerCash':[0,0,0,900000,0,0,80000,0],"
                    + "'playerBet':[0,0,0,0,0,0,0,0],'playerTieBet':[0,0,0,0,0,0,0,0],'playerKiu1':[52,52,52,52,52,52,52,52],'playerKiu2':[52,52,52,52,52,52,52,52]}",
                "notify seat@click 2", "await setCash", "server setPlayerInGame {'id':8,'name':'alice','cash':200000}",
                "server roomCounDount {'roomTimer':15}", "notify chip@click 20000", "notify action.TieBet@click", "notify chip@click 1000",
                "notify action.ConfirmBet@click", "await placeTheBet",
                "server raise {'idPlayer':8,'playerBet':[0,0,0,0,0,0,10000,20000],'playerTieBet':[0,0,0,0,0,0,0,1000]}",
                "server setFirst3Card {'playerKiu1':[52,52,52,2,52,52,34,15],'userInBattle':['-','-','-','bob','-','-','carol','alice']}", "wait 1",
                "server tieMode {'whoseTurn':8}", "notify action.Surrender@click", "await surrender", "server surrender {'idPlayer':8}",
                "server winningPlayer {'idPlayer':7,'winnerAward':10000}",
                "server chipBandar {'cashBandar4':890000,'cashBandar1':0,'cashBandar8':190000,'cashBandar7':90000,'cashBandar6':0,'cashBandar5':0}",
                "wait 1", "print " + Alice, "print " + Game + "Table/listSeats/___PlayerLayouts/3/winner", "server newCondition {}", "wait 1", "print " + Alice + "/Card1"
            });
            Has(o, "-- sfs1x join room 2 VIP table", ">> sfs1x ext userJoin {'name':'alice'}", ">> sfs1x ext setCash {", "'seat':8",
                "'bet':20000", "'bet2':1000", ">> sfs1x ext surrender {'idPlayer':8}", "  lbChips: 190,000", "    surrender\n",
                "winner\n  ChipsWin\n    lbWin: 10,000", "Card1 (inactive)");
        }
    }
}
