using Xunit;

namespace Program.Tests
{
    // The in-game table list (open it, the server's rooms at this game, pick one: leave, join, the new table's info) and
    // the avatar frames, each at a table joined from the lobby (SmartFox 2X unless said).
    public class TableListTests
    {
        private static string Reply(string cmd, string data)
        {
            return "server " + cmd + " {\"errorCode\":0,\"errorMessage\":\"\",\"data\":" + data + "}";
        }

        // the table named is found with the lobby's search
        private static Script Join(string game, string name, string table, string version = "SFS2X")
        {
            return new Script().Do("http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomName\":\"" + name + "\"," + table + ",\"maxPlayer\":8,\"totalPlayer\":2,"
                    + "\"minBuy\":1000,\"maxBuy\":40000,\"smallBlind\":100,\"bigBlind\":200,\"server\":\"127.0.0.1:9933\",\"version\":\"" + version + "\"}]}",
                "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}", "scene scene_lobby " + game + " alice", "wait 1",
                "notify lobby.roomtype@change", "type scene_lobby/inputSearchTable " + name, "notify lobby.findroom@change", "wait 1",
                "notify lobby.roomlist@select row 0");
        }

        private static Script Holdem()
        {
            return Join("1", "Holdem A", "\"roomId\":21,\"zone\":\"holdempoker\"").Do("await joinRoomByTableId",
                "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo", Reply("g_getinfo", "{\"tableName\":\"Holdem A\",\"minBuy\":2000,"
                    + "\"maxBuy\":40000,\"smallBlind\":100,\"bigBlind\":200,\"maxPlayer\":9,\"gameNo\":40,\"players\":[]}"));
        }

        private static Script Ceme(string version)
        {
            return Join("3", "Ceme Emas", "\"roomId\":31,\"zone\":\"Ceme\"", version);
        }

        [Fact]
        public void CapsaListsTheOtherRoomsHidesFullOnesAndChangesTable()
        {
            const string Game = "scene_capsa_new/panTableListView/";
            string o = Join("6", "Capsa Ruby", "\"roomId\":7,\"zone\":\"Capsa\"").Do("await joinRoomByTableId",
                "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo", Reply("g_getinfo", "{\"roomName\":\"Capsa Ruby\",\"gameNo\":101,\"maxPlayer\":3,"
                    + "\"minBet\":1000,\"maxBet\":20000,\"sideBet\":5000,\"players\":[]}"), "click " + Game + "btnShow", "await g_getroomlist",
                Reply("g_getroomlist", "{\"listRoom\":[{\"id\":7,\"room_name\":\"Capsa Ruby\",\"min_bet\":1000,\"players\":2,\"max_players\":3},"
                    + "{\"id\":8,\"room_name\":\"Capsa Emas\",\"min_bet\":2000,\"players\":3,\"max_players\":3},"
                    + "{\"id\":9,\"room_name\":\"Capsa Perak\",\"min_bet\":500,\"players\":1,\"max_players\":4}]}"),
                "print " + Game + "scrollView", "toggle " + Game + "togHideFull on", "click " + Game + "scrollView/Cell0", "await joinRoomByTableId",
                "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo").Output.Replace("\r", "");
            Assert.DoesNotContain("roomName: Capsa Ruby", o);
            Assert.Contains("roomName: Capsa Emas\n    minBuy: 2000\n    blind: 0\n    players: 3/3", o);
            Assert.Matches("-- sfs2x leave room 7 [^>]*>> sfs2x ext joinRoomByTableId \\{\"tableId\":9", o);
            Assert.Contains(">> sfs2x ext g_getinfo {}", o.Substring(o.LastIndexOf("joinRoomByTableId")));
        }

        [Fact]
        public void CapsaTableRefusedOnChangeShowsWhyAndGoesBackToTheLobby()
        {
            const string Game = "scene_capsa_new/panTableListView/";
            string o = Join("6", "Capsa Ruby", "\"roomId\":7,\"zone\":\"Capsa\"").Do("await joinRoomByTableId",
                "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo", "click " + Game + "btnShow", "await g_getroomlist",
                Reply("g_getroomlist", "{\"listRoom\":[{\"id\":9,\"room_name\":\"Capsa Perak\",\"min_bet\":500,\"players\":1,\"max_players\":4}]}"),
                "click " + Game + "scrollView/Cell0", "await joinRoomByTableId", "server joinRoomByTableId {\"errorCode\":1,\"errorMessage\":\"INVALID_TABLE\"}",
                "click UIManage/General/MessageDialog/UIContent/Body/Buttons/btnOK_Center", "wait 1").Output;
            Assert.Contains("-- dialog MessageDialog:  | This table is not available.", o);
            Assert.Contains("-- scene loaded scene_lobby", o.Substring(o.LastIndexOf("INVALID_TABLE")));
        }

        [Fact]
        public void CapsaRoomListRefusedByTheServerShowsWhy()
        {
            string o = Join("6", "Capsa Ruby", "\"roomId\":7,\"zone\":\"Capsa\"").Do("await joinRoomByTableId", "server joinRoomByTableId {\"errorCode\":0}",
                "await g_getinfo", "click scene_capsa_new/panTableListView/btnShow", "await g_getroomlist",
                "server g_getroomlist {\"errorCode\":2,\"errorMessage\":\"INVALID_TABLE\"}", "wait 1").Output;
            Assert.Contains("-- dialog MessageDialog:  | This table is not available.", o);
            Assert.DoesNotContain("Exception", o);
        }

        [Fact]
        public void HoldemChangesToTheChosenTableAndShowsItsInfo()
        {
            const string Game = "scene_poker_holdem/";
            string o = Holdem().Do("click " + Game + "panTableListView/btnShow", "await g_getroomlist", Reply("g_getroomlist", "{\"listRoom\":["
                    + "{\"id\":22,\"room_name\":\"Holdem B\",\"min_buy\":5000,\"s_blinds\":250,\"b_blinds\":500,\"players\":3,\"max_players\":9}]}"),
                "print " + Game + "panTableListView/scrollView", "notify tablelistingame.tablelist@select 0 0", "await joinRoomByTableId",
                "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo", Reply("g_getinfo", "{\"tableName\":\"Holdem B\",\"minBuy\":5000,"
                    + "\"maxBuy\":90000,\"smallBlind\":250,\"bigBlind\":500,\"maxPlayer\":9,\"gameNo\":7,\"players\":[]}"), "print " + Game + "m_roomName").Output;
            Assert.Contains("roomName: Holdem B\n    minBuy: 5000\n    blind: 250/500\n    players: 3/9", o.Replace("\r", ""));
            Assert.Matches("-- sfs2x leave room 21 [^>]*>> sfs2x ext joinRoomByTableId \\{\"tableId\":22", o);
            Assert.Contains("HOLDEM B", o.Substring(o.LastIndexOf("m_roomName")));
        }

        [Fact]
        public void CemeEmptyListShowsNoRoom()
        {
            string o = Ceme("SFS2X").Do("await joinRoomByTableId", "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo",
                "click scene_ceme_new/panTableListView/btnShow", "await g_getroomlist", Reply("g_getroomlist", "{\"listRoom\":[]}"),
                "print scene_ceme_new/panTableListView/scrollView").Output.Replace("\r", "");
            Assert.Contains(">> sfs2x ext g_getroomlist {}", o);
            Assert.Contains("\nscrollView\n", o);
            Assert.DoesNotContain("Cell0", o);
        }

        [Fact]
        public void ListIsHiddenAndNotAskedAtASmartFox1XTable()
        {
            string o = Ceme("SFS1X").Do("await userJoin", "print scene_ceme_new/panTableListView/btnShow", "click scene_ceme_new/panTableListView/btnShow",
                "wait 1").Output;
            Assert.Contains("btnShow (inactive)", o);
            Assert.DoesNotContain("g_getroomlist", o);
        }

        [Fact]
        public void HoldemAvatarFrameChoiceIsSent()
        {
            string o = Holdem().Do(Reply("g_preferences", "{\"preferences\":{\"frame\":[0,3,5]},\"usedFrameId\":3}"),
                "toggle scene_poker_holdem/m_avatarFrameView/contentView/avaframePrefab(Clone)/useTog on").Output;
            Assert.Contains(">> sfs2x ext g_useframe {\"frameId\":0}", o);
        }
    }
}
