using Xunit;

namespace Program.Tests
{
    // The lobby as the host opens it for a game id (what the main menu would do), with the API and game server stand-ins.
    public class LobbyTests
    {
        private const string Balance = "http /cek_balance.php {\"data\":{\"balance\":60000,\"userOnline\":12,\"jackpot\":777000,\"tcoin\":0}}";
        private const string Session = "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}";
        private const string CapsaTables = "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":["
            + "{\"roomId\":11,\"roomName\":\"Capsa Alpha\",\"maxPlayer\":4,\"totalPlayer\":1,\"minBuy\":10000,\"maxBuy\":100000,\"dealer\":1000,\"server\":\"127.0.0.1:9933\",\"zone\":\"Capsa\",\"version\":\"SFS2X\"},"
            + "{\"roomId\":12,\"roomName\":\"Capsa Full\",\"maxPlayer\":4,\"totalPlayer\":4,\"minBuy\":20000,\"maxBuy\":200000,\"dealer\":2000,\"server\":\"127.0.0.1:9933\",\"zone\":\"Capsa\",\"version\":\"SFS2X\"},"
            + "{\"roomId\":13,\"roomName\":\"Capsa Rich\",\"maxPlayer\":4,\"totalPlayer\":2,\"limitBuyIn\":900000,\"minBuy\":50000,\"maxBuy\":900000,\"dealer\":5000,\"server\":\"127.0.0.1:9933\",\"zone\":\"Capsa\",\"version\":\"SFS2X\"},"
            + "{\"roomId\":14,\"roomName\":\"Capsa Locked\",\"maxPlayer\":4,\"totalPlayer\":0,\"password\":true,\"minBuy\":10000,\"maxBuy\":100000,\"dealer\":1000,\"server\":\"127.0.0.1:9933\",\"zone\":\"Capsa\",\"version\":\"SFS2X\"},"
            + "{\"roomId\":15,\"roomName\":\"Capsa Beta\",\"maxPlayer\":4,\"totalPlayer\":3,\"minBuy\":10000,\"maxBuy\":100000,\"dealer\":1000,\"server\":\"127.0.0.1:9933\",\"zone\":\"Capsa\",\"version\":\"SFS2X\"}]}";
        private const string RazzLocked = "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":64,\"roomName\":\"Razz Locked\",\"maxPlayer\":5,"
            + "\"totalPlayer\":1,\"password\":true,\"minBuy\":1000,\"maxBuy\":20000,\"smallBlind\":50,\"bigBlind\":100,\"ante\":10,\"server\":\"127.0.0.1:9933\",\"zone\":\"razz\",\"version\":\"SFS2X\"}]}";

        private static Script Lobby(int gameId, params string[] answers)
        {
            Script run = new Script();
            run.Do(answers);
            return run.Do(Balance, Session, "scene scene_lobby " + gameId + " alice", "wait 1");
        }

        // Narrows the list to the one table whose name holds the word, so that it is row 0.
        private static string[] Only(string word)
        {
            return new[] { "type scene_lobby/inputSearchTable " + word, "notify lobby.findroom@change", "wait 1" };
        }

        [Fact]
        public void StartShowsTheUserBalanceAndJackpot()
        {
            string output = Lobby(6).Do("print scene_lobby/GlobalUserInfo", "print scene_lobby/labelGlobalJackpot").Output;
            Assert.Contains(">> http GET /cek_balance.php?user=alice&session=session-alice", output);
            Assert.Contains("txtUserId: alice", output);
            Assert.Contains("txtBalance: 60,000", output);
            Assert.Contains("labelGlobalJackpot: 777,000", output);
        }

        [Fact]
        public void RoomTypeAsksTheTableListAndTheListShowsTheTables()
        {
            string output = Lobby(6, CapsaTables).Do("notify lobby.roomtype@change", "wait 1", "print scene_lobby/listViewRoom").Output;
            Assert.Contains(">> http GET /lobby/table.php?code=6&", output);
            Assert.Contains("RoomName: Capsa Alpha", output);
            Assert.Contains("BuyIn: 10K/100K", output);
            Assert.Contains("Player: 1/4", output);
            Assert.Contains("TextEnter: Full", output);
        }

        [Fact]
        public void TheListHoldsOnlyTheTablesTheApiGives()
        {
            string output = Lobby(6, CapsaTables).Do("notify lobby.roomtype@change", "wait 1", "print scene_lobby/listViewRoom").Output;
            Assert.DoesNotContain("___TEST_158_TABLEID_88", output);
            Assert.Equal(5, output.Split("RoomName: ").Length - 1);
        }

        [Fact]
        public void AnEmptyListAndAnErrorAnswerAreShown()
        {
            string output = Lobby(20, "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[]}")
                .Do("notify lobby.roomtype@change", "wait 1", "http /lobby/table.php {\"errCode\":3,\"message\":\"maintenance\"}",
                    "click scene_lobby/btnRefreshRoomList", "wait 1").Output;
            Assert.Contains("-- dialog MessageDialog: Infomation | No table is free for a quick seat.", output);
            Assert.Contains("-- dialog MessageDialog: Error | maintenance", output);
        }

        [Fact]
        public void FullTablesHideAndSearchAndSortChangeTheList()
        {
            Script run = Lobby(6, CapsaTables).Do("notify lobby.roomtype@change", "wait 1",
                "toggle scene_lobby/toggleHideFullTable on", "notify lobby.tableheaderaction.hidefull@change", "wait 1", "print scene_lobby/listViewRoom");
            string list = run.Output.Substring(run.Output.LastIndexOf("listViewRoom"));
            Assert.DoesNotContain("Capsa Full", list);
            Assert.Matches("RoomName: Capsa Rich(.|\n)*RoomName: Capsa Alpha", list);
            run.Do("notify lobby.tableheaderaction@change", "wait 1", "print scene_lobby/listViewRoom");
            list = run.Output.Substring(run.Output.LastIndexOf("listViewRoom"));
            Assert.Matches("RoomName: Capsa Alpha(.|\n)*RoomName: Capsa Rich", list);
            int before = run.Do(Only("Rich")).Output.Length;
            string shown = run.Do("print scene_lobby/listViewRoom/Cell0/Content/RoomName", "print scene_lobby/listViewRoom/Cell1").Output.Substring(before);
            Assert.StartsWith("RoomName: Capsa Rich", shown);
            Assert.Contains("Cell1 (inactive)", shown);
        }

        [Fact]
        public void JoiningChecksTheSessionJoinsTheRoomAndAsksForTheGameScene()
        {
            string output = Lobby(6, CapsaTables).Do("notify lobby.roomtype@change", "wait 1").Do(Only("Alpha"))
                .Do("notify lobby.roomlist@select row 0", "await joinRoomByTableId",
                    "server joinRoomByTableId {\"errorCode\":0,\"errorMessage\":\"\"}", "wait 3").Output;
            Assert.Contains(">> http GET /check_activeplayer.php?user=alice&session=session-alice", output);
            Assert.Contains(">> sfs2x ext joinRoomByTableId {\"tableId\":11}", output);
            Assert.Contains("-- scene loaded scene_capsa_new", output);
            Assert.Contains(">> sfs2x ext g_getinfo {}", output);
        }

        [Fact]
        public void AJoinTheServerDoesNotAnswerEndsWithAnErrorAfterTheTimeout()
        {
            string output = Lobby(6, CapsaTables).Do("notify lobby.roomtype@change", "wait 1").Do(Only("Alpha"))
                .Do("notify lobby.roomlist@select row 0", "await joinRoomByTableId", "wait 16").Output;
            Assert.Contains("-- dialog MessageDialog: Error | Cannot connect to the server.", output);
            Assert.False(Ralnerex.UI.UIManage.IsInlineLoading);
            Assert.False(Ralnerex.UI.UIManage.IsLoadingModelVisible);
        }

        [Fact]
        public void ALockedTableAsksItsPasswordAndATableOverTheBalanceIsRefused()
        {
            Script run = Lobby(6, CapsaTables).Do("notify lobby.roomtype@change", "wait 1").Do(Only("Rich"))
                .Do("notify lobby.roomlist@select row 0", "wait 1");
            Assert.Contains("-- dialog MessageDialog: Error | Not enough chips, minimum buy-in:900000", run.Output);
            Assert.DoesNotContain("joinRoomByTableId", run.Output);
            string output = Lobby(19, RazzLocked).Do("notify lobby.roomtype@change", "wait 1").Do(Only("Locked")).Do("notify lobby.roomlist@select row 0", "wait 1",
                "type scene_lobby/dialogPrivateTable/tablePrivateView/inputPassword s3cret",
                "click scene_lobby/dialogPrivateTable/tablePrivateView/btnSubmit", "await joinRoomByTableId").Output;
            Assert.Contains(">> sfs2x ext joinRoomByTableId {\"tableId\":64,\"pw\":\"s3cret\"}", output);
        }

        [Fact]
        public void QuickSeatJoinsTheTableTheApiGives()
        {
            // table 15, not the first free one (11) that the list would give without the API's answer
            string output = Lobby(6, CapsaTables, "http /flash_quickseat.php 15#Capsa Beta#127.0.0.1:9933")
                .Do("notify lobby.roomtype@change", "wait 1", "notify lobby.btnQuicktablePlay@click", "await joinRoomByTableId",
                    "server joinRoomByTableId {\"errorCode\":0}", "wait 3").Output;
            Assert.Contains(">> http GET /flash_quickseat.php?code=6&", output);
            Assert.Contains(">> sfs2x ext joinRoomByTableId {\"tableId\":15}", output);
            Assert.Contains("-- scene loaded scene_capsa_new", output);
        }

        [Fact]
        public void PrivateTableIsCreatedThroughItsDialogAndJoined()
        {
            string output = Lobby(1, "http /flash_createprivate.php SUCCESS#mytable#77#127.0.0.1:9339#10000/100000#100/200")
                .Do("toggle scene_lobby/selectionQuickAction/PrivateTable on", "type scene_lobby/dialogPrivateTable/createTableView/inputTableName mytable",
                    "type scene_lobby/dialogPrivateTable/createTableView/inputPassword pw1",
                    "notify lobby.btnPrivatetableCreate@click", "wait 3").Output;
            Assert.Contains(">> http GET /flash_createprivate.php?code=1&name=mytable&password=pw1&", output);
            Assert.Contains("-- sfs1x join room", output);
        }

        [Fact]
        public void BalanceRefreshPingAndBackToTheMainMenu()
        {
            Script run = Lobby(6, CapsaTables, "http /cek_currency_json.php {\"data\":{\"balance\":650000,\"userOnline\":13,\"jackpot\":888000,\"tcoin\":5}}",
                    "http /request_token.php {\"token\":\"tok-alice\"}")
                .Do("click scene_lobby/btnRefresh", "wait 1", "print scene_lobby/GlobalUserInfo/txtBalance",
                    "notify lobby.roomtype@change", "wait 1").Do(Only("Alpha"))
                .Do("notify lobby.roomlist@select row 0", "await joinRoomByTableId", "server joinRoomByTableId {\"errorCode\":5,\"errorMessage\":\"table_full\"}",
                    "wait 31", "notify btnCashier@click", "wait 1");
            Assert.Equal("http://127.0.0.1:18080/member/index.aspx?idntoken=tok-alice", UnityEngine.Object.FindObjectOfType<UniWebView>().Url);
            run.Do("click scene_lobby/buttonBackMainMenu", "wait 2");
            Assert.Contains(">> http GET /cek_currency_json.php?user=alice", run.Output);
            Assert.Contains("txtBalance: 650,000", run.Output);
            Assert.Contains(">> sfs2x ext keepConnect", run.Output);
            Assert.Contains(">> http GET /request_token.php?type=access&user=alice", run.Output);
            Assert.Contains("-- scene loaded scene_main_menu", run.Output);
        }
    }
}
