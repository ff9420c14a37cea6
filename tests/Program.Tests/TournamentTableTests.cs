using Xunit;

namespace Program.Tests
{
    // The tournament poker table: a tournament chosen in the tournament lobby, its table opened on the tournament's server.
    public class TournamentTableTests
    {
        private const string Root = "scene_poker_tournament/";

        private static Script Table()
        {
            return new Script().Do("http /cek_currency_json.php {\"data\":{\"balance\":50000}}",
                "http /lobby/table-tournament.php [{\"roomId\":41,\"roomName\":\"Sunday Million\",\"registered\":1,\"status\":\"Running\",\"buyin\":\"1000\",\"totalPlayer\":18,\"server\":\"127.0.0.1:9933\"}]",
                "http /lobby/tour-details.php {\"tourInfo\":{\"startingChip\":3000,\"maxPlayer\":90},\"status\":{\"statusName\":\"Running\",\"level\":\"1\",\"timeLeft\":\"300\",\"nextBreak\":\"18\"}}",
                "scene scene_lobby_tournament 10 alice", "wait 1", "notify lobby.roomlist@select 0 0", "wait 1",
                "scene scene_poker_tournament", "await g_getinfo",
                "server g_getinfo {\"errorCode\":0,\"data\":{\"tableName\":\"Sunday Million #3\",\"maxPlayer\":9,\"smallBlind\":25,\"bigBlind\":50,\"players\":["
                + "{\"userId\":\"bob\",\"seatNo\":1,\"buyIn\":3000},{\"userId\":\"alice\",\"seatNo\":3,\"buyIn\":3000}]}}",
                "server g_levelinfo {\"errorCode\":0,\"data\":{\"level\":1,\"maxLevel\":10,\"smallBlind\":25,\"bigBlind\":50,\"nextLevelTime\":300}}");
        }

        [Fact]
        public void TheTableOpensOnTheTournamentsServerWithItsLevel()
        {
            string output = Table().Do("server g_rank {\"errorCode\":0,\"data\":{\"rank\":7,\"remain\":18,\"total\":18}}",
                "print " + Root + "m_levelInfo", "print " + Root + "m_nextLevel", "print " + Root + "m_rank", "print " + Root + "Players/0/m_lbChips").Output;
            Assert.Contains("-- sfs2x connect 127.0.0.1:9933", output);
            Assert.Contains(">> sfs2x ext g_getinfo {\"tid\":41}", output);
            Assert.Contains("m_levelInfo: Level 1/10: 25/50", output);
            Assert.Contains("m_nextLevel: in less than 6 minute(s)", output);
            Assert.Contains("<color=green>18</color>/18", output);
            Assert.Contains("Your rank: <color=yellow>7th</color>", output);
            Assert.Contains("m_lbChips: 3,000", output);
        }

        [Fact]
        public void AHandToShowdownWonByARaise()
        {
            string output = Table().Do("server g_startgame {\"errorCode\":0,\"data\":{\"gameNo\":2,\"userIds\":[\"bob\",\"alice\"]}}",
                "server g_act {\"errorCode\":0,\"data\":{\"act\":1,\"seatNo\":1,\"amount\":25}}",
                "server g_act {\"errorCode\":0,\"data\":{\"act\":2,\"seatNo\":3,\"amount\":50}}",
                "server g_dealhole {\"errorCode\":0,\"data\":{\"seatNo\":3,\"cards\":[100014,300014]}}",
                "server g_betturn {\"errorCode\":0,\"data\":{\"seatNo\":3}}",
                "server g_betoption {\"errorCode\":0,\"data\":{\"seatNo\":3,\"userId\":\"alice\",\"callAmount\":0,\"minRaise\":50,\"maxRaise\":2950}}",
                "notify action.RaiseOption@confirmed 200.0", "await g_act",
                "server g_act {\"errorCode\":0,\"data\":{\"act\":7,\"seatNo\":3,\"amount\":200}}",
                "server g_act {\"errorCode\":0,\"data\":{\"act\":5,\"seatNo\":1,\"amount\":200}}",
                "server g_makepot {\"errorCode\":0,\"data\":{\"pots\":[500]}}",
                "server g_showdown {\"errorCode\":0,\"data\":{\"potId\":1,\"potAmount\":500,\"winners\":[{\"seatNo\":3,\"winAmount\":500,\"handType\":3,"
                + "\"cards\":[100014,300014],\"handResult\":[100014,300014,200014,100012,200009]}]}}", "wait 2",
                "print " + Root + "Players/2/m_lbChips", "print " + Root + "Players/2/m_handCardValue").Output;
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"raise\",\"amount\":200}", output);
            Assert.Contains("m_lbChips: 3,250", output);
            Assert.Contains("m_handCardValue: Three of a kind", output);
        }

        [Fact]
        public void TheNextLevelRaisesTheBlindsAndABreakShowsTheWait()
        {
            string output = Table().Do("server g_levelinfo {\"errorCode\":0,\"data\":{\"level\":2,\"maxLevel\":10,\"smallBlind\":50,\"bigBlind\":100,\"ante\":10,\"nextLevelTime\":300}}",
                "print " + Root + "m_levelInfo", "print " + Root + "m_nextLevelEffect", "server g_break {\"errorCode\":0,\"data\":{\"breakTime\":300}}",
                "print " + Root + "m_breakTime", "print " + Root + "m_waitingDialog").Output;
            Assert.Contains("m_levelInfo: Level 2/10: 50/100 (10)", output);
            Assert.DoesNotContain("m_nextLevelEffect (inactive)", output);
            Assert.Contains("m_breakTime: Resumes in 05:00", output);
            Assert.Contains("m_Title: Break. The tournament resumes in 05:00", output);
        }

        [Fact]
        public void SitOutAndBack()
        {
            string output = Table().Do("notify menu_SitOut@click", "await g_sitout", "server g_sitout {\"errorCode\":0,\"data\":{\"seatNo\":3,\"sitOut\":true}}",
                "print " + Root + "m_sitAction", "notify sitAction.SitBack@click", "await g_sitout",
                "server g_sitout {\"errorCode\":0,\"data\":{\"seatNo\":3,\"sitOut\":false}}", "print " + Root + "m_sitAction").Output;
            Assert.Contains(">> sfs2x ext g_sitout {\"sitOut\":true}", output);
            Assert.Contains(">> sfs2x ext g_sitout {\"sitOut\":false}", output);
            int away = output.IndexOf("m_sitAction\n");
            Assert.True(away > 0 && output.IndexOf("m_sitAction (inactive)", away) > away);
        }

        [Fact]
        public void AnActionOutOfTurnIsRefused()
        {
            string output = Table().Do("notify action.Fold@click", "await g_act",
                "server g_act {\"errorCode\":1,\"errorMessage\":\"FAILED\"}").Output;
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"fold\"}", output);
            Assert.Contains("-- dialog MessageDialog:", output);
            Assert.Contains("It is not your turn.", output);
        }
    }
}
