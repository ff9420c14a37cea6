using Xunit;

namespace Program.Tests
{
    // The tournament lobby as the host opens it for a game id, with the API stand-in.
    public class TournamentLobbyTests
    {
        private const string Root = "scene_lobby_tournament/";
        private const string Currency = "http /cek_currency_json.php {\"data\":{\"balance\":50000,\"userOnline\":12,\"jackpot\":900000,\"tcoin\":7}}";
        private const string Tournaments = "http /lobby/table-tournament.php ["
            + "{\"roomId\":41,\"roomName\":\"Sunday Million\",\"startDate\":\"2026-12-13 20:00\",\"registered\":0,\"status\":\"Registering\",\"buyin\":\"1000\",\"buyinPoint\":2,\"totalPlayer\":18,\"minimumPrize\":\"100000\",\"server\":\"127.0.0.1:9933\"},"
            + "{\"roomId\":42,\"roomName\":\"Daily Turbo\",\"startDate\":\"2026-12-11 10:00\",\"registered\":1,\"status\":\"Running\",\"buyin\":\"Free\",\"buyinPoint\":0,\"totalPlayer\":40,\"minimumPrize\":\"5000\",\"server\":\"127.0.0.1:9933\"}]";

        private static Script Lobby()
        {
            return new Script().Do(Currency, Tournaments, "scene scene_lobby_tournament 10 alice", "wait 1");
        }

        // The tournament's details with this status, then row 'index' chosen.
        private static string[] Select(int index, string status)
        {
            return new[] { "http /lobby/tour-details.php {\"tourInfo\":{\"startingChip\":3000,\"maxPlayer\":90},\"status\":{" + status + "}}",
                "notify lobby.roomlist@select 0 " + index, "wait 1" };
        }

        [Fact]
        public void TheListShowsTheTournamentsAndRefreshAsksAgain()
        {
            string output = Lobby().Do("print " + Root + "listViewRoom", "print " + Root + "m_TCoin", "click " + Root + "buttonRefresh", "wait 1").Output;
            Assert.Contains("Title: Sunday Million", output);
            Assert.Contains("Title: Registering", output);
            Assert.Contains("Title: Free", output);
            Assert.Contains("m_TCoin: 7", output);
            Assert.Equal(3, output.Split(">> http GET /lobby/table-tournament.php?code=10").Length);
        }

        [Fact]
        public void EachStatusPanelShowsTheChosenTournament()
        {
            string info = "print " + Root + "tournamentInfo/";
            string output = Lobby().Do(Select(0, "\"statusName\":\"Registering\",\"startTime\":\"20:00\",\"lateReg\":\"5400\",\"remainingTime\":\"93784\""))
                .Do(info + "registerStatus").Do(Select(1, "\"statusName\":\"Running\",\"level\":\"4\",\"timeLeft\":\"300\",\"nextBreak\":\"18\""))
                .Do(info + "runStatus").Do(Select(0, "\"statusName\":\"Break\",\"timeBreak\":\"5:00\",\"nextLevel\":\"200/400\""))
                .Do(info + "breakStatus").Do(Select(1, "\"statusName\":\"Completed\",\"endTime\":\"13:12\""))
                .Do(info + "completeStatus", info + "runStatus").Output;
            Assert.Contains(">> http GET /lobby/tour-details.php?tid=41&session=session-alice", output);
            Assert.Contains("lateReg: 1h : 30 Minutes Left", output);
            Assert.Contains("remainingTime: 1 day(s) 2 hour(s) 3 minute(s) left", output);
            Assert.Contains("playerAmount: 18/90", output);
            Assert.Contains("timeLeft: 0 Hours 5 Minutes Left", output);
            Assert.Contains("timeBreak: 5:00", output);
            Assert.Contains("endTime: 13:12", output);
            Assert.Contains("runStatus (inactive)", output);
        }

        [Fact]
        public void RegisterThenUnregisterAfterTheirConfirmDialogs()
        {
            string output = Lobby().Do(Select(0, ""))
                .Do("http /lobby/tour-register-success.php {\"error\":0}", "notify lobby.btnRegister@click", "wait 1",
                    "click UIManage/General/TournamentRegisterDialog/SubmitButton", "wait 1", "print " + Root + "registerBtn")
                .Do("http /lobby/tour-unregister.php {\"error\":0,\"msg\":\"Unregistered\"}", "notify lobby.btnRegister@click", "wait 1",
                    "click UIManage/General/TournamentUnregisterDialog/SubmitButton", "wait 1", "print " + Root + "registerBtn").Output;
            Assert.Contains("-- dialog TournamentRegisterDialog", output);
            Assert.Contains(">> http GET /lobby/tour-register-success.php?tid=41&session=session-alice", output);
            Assert.Contains("-- dialog MessageDialog: Message | You are registered for the tournament.", output);
            Assert.Contains("-- dialog TournamentUnregisterDialog", output);
            Assert.Contains(">> http GET /lobby/tour-unregister.php?tid=41&session=session-alice", output);
            int unregister = output.IndexOf("registerBtn: Unregister");
            Assert.True(unregister > 0 && output.IndexOf("registerBtn: Register", unregister) > unregister);
        }

        [Fact]
        public void ARegisterRefusedByTheApiKeepsTheButton()
        {
            string output = Lobby().Do(Select(0, ""))
                .Do("http /lobby/tour-register-success.php {\"error\":10}", "notify lobby.btnRegister@click", "wait 1",
                    "click UIManage/General/TournamentRegisterDialog/SubmitButton", "wait 1", "print " + Root + "registerBtn").Output;
            Assert.Contains("-- dialog MessageDialog: Message | Not enough balance.", output);
            Assert.Contains("registerBtn: Register", output);
        }

        [Fact]
        public void ADoubleClickOpensTheTournamentsLobbyAndBackGoesToTheMenu()
        {
            string output = Lobby().Do("notify lobby.roomlist@select 0 1", "notify lobby.roomlist@select 0 1", "wait 1",
                "click " + Root + "buttonBackMainMenu", "wait 1").Output;
            Assert.Equal(3, output.Split("-- scene loaded scene_lobby_tournament").Length);
            Assert.Contains("-- loading Back To Main Menu", output);
            Assert.Contains("-- scene loaded scene_main_menu", output);
        }
    }
}
