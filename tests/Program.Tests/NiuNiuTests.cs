using Xunit;

namespace Program.Tests
{
    // NiuNiu (lobby game 15, scene_niuniu): table 21 joined from the lobby (row 0); bob deals (seat 1), carol at seat 2, alice sits at seat 3.
    public class NiuNiuTests
    {
        private const string Game = "scene_niuniu/";
        private const string Hand = "[200007,100003,400013,300005,100008]";

        private static string Reply(string cmd, string data)
        {
            return "server " + cmd + " {\"errorCode\":0,\"errorMessage\":\"\",\"data\":" + data + "}";
        }

        private static Script Sit()
        {
            return new Script().Do("http /cek_balance.php {\"data\":{\"balance\":500000,\"userOnline\":12,\"jackpot\":777000,\"tcoin\":0}}",
                "scene scene_lobby 15 alice", "wait 1", "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":21,"
                    + "\"roomName\":\"NiuNiu Jade\",\"maxPlayer\":6,\"totalPlayer\":2,\"minBet\":1000,\"maxBet\":50000,\"dealer\":200000,"
                    + "\"server\":\"niuniu.example:9933\",\"zone\":\"niuniu\",\"version\":\"SFS2X\"}]}",
                "notify lobby.roomtype@change", "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}",
                "notify lobby.roomlist@select row 0", "await joinRoomByTableId", "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo",
                Reply("g_getinfo", "{\"roomName\":\"NiuNiu Jade\",\"minBet\":1000,\"maxBet\":50000,\"gameNo\":300,\"maxPlayer\":6,\"dealerSeatNo\":1,"
                    + "\"players\":[{\"userId\":\"bob\",\"seatNo\":1,\"balance\":900000,\"cards\":[]},{\"userId\":\"carol\",\"seatNo\":2,\"balance\":400000,"
                    + "\"cards\":[]}],\"jackpotPrizeList\":{\"prize1\":100,\"prize2\":500,\"prize3\":1000},\"jackpotPayout\":{}}"),
                "click " + Game + "seats/2/btnSit", "await g_sit", Reply("g_sit", "{\"userId\":\"alice\",\"seatNo\":3,\"balance\":300000}"));
        }

        private static Script Deal(Script run)
        {
            return run.Do(Reply("g_startgame", "{\"time\":20,\"gameNo\":301,\"players\":[{\"userId\":\"bob\",\"seatNo\":1},{\"userId\":\"alice\",\"seatNo\":3}]}"),
                Reply("g_dealcards", "{\"players\":[{\"userId\":\"bob\",\"seatNo\":1},{\"userId\":\"alice\",\"seatNo\":3}]}"),
                Reply("g_dealhole", "{\"userId\":\"alice\",\"seatNo\":3,\"cards\":" + Hand + "}"), "wait 2");
        }

        [Fact]
        public void RoundGoesFromBetThroughPickingThreeCardsToShowdown()
        {
            Script run = Sit().Do(Reply("g_startbet", "{\"time\":10}"), "click " + Game + "panBetView/betButtons/2",
                "click " + Game + "panBetView/betButtons/1", "click " + Game + "panBetView/btnConfirmBet", "await g_bet",
                Reply("g_bet", "{\"userId\":\"alice\",\"seatNo\":3,\"amount\":15000}"));
            Deal(run).Do("click " + Game + "panActionView/cards/1", "click " + Game + "panActionView/cards/3", "click " + Game + "panActionView/cards/4",
                "print " + Game + "panActionView/txtNumbers", "click " + Game + "panActionView/cards/1", "click " + Game + "panActionView/cards/0",
                "print " + Game + "panActionView/txtNumbers", "click " + Game + "panActionView/btnHint", "await g_hint",
                Reply("g_hint", "{\"handType\":3,\"handName\":\"BULL_3\",\"cards\":" + Hand + "}"), "click " + Game + "panActionView/btnGo",
                "await g_applycards", Reply("g_applycards", "{\"userId\":\"alice\",\"seatNo\":3,\"handType\":3,\"handName\":\"BULL_3\",\"cards\":" + Hand + "}"),
                Reply("g_showdown", "{\"winners\":[{\"userId\":\"alice\",\"seatNo\":3,\"winAmount\":14250,\"feeAmount\":750,\"cards\":" + Hand + "}],"
                    + "\"losers\":[],\"dealer\":{\"userId\":\"bob\",\"seatNo\":1,\"winLoseAmount\":-15000,\"cards\":[200010,300011,100012,400004,200003]}}"),
                "wait 2", "print " + Game + "seats/2/txtWinLose", "click " + Game + "panRoomView/btnLog", "print " + Game + "panLogView/gameLogContent");
            string o = run.Output;
            Assert.Contains(">> sfs2x ext joinRoomByTableId {\"tableId\":21}", o);
            Assert.Contains(">> sfs2x ext g_sit {\"seatNo\":3}", o);
            Assert.Contains(">> sfs2x ext g_bet {\"betAmount\":15000}", o);
            Assert.Contains("  3: 16", o);
            Assert.Contains("  3: 20", o);
            Assert.Contains(">> sfs2x ext g_hint {}", o);
            Assert.Contains(">> sfs2x ext g_applycards {\"cards\":" + Hand + "}", o);
            Assert.Contains("txtWinLose: <color=white>+14,250</color><color=yellow>(750)</color>", o);
            Assert.Contains("<color=#0B8DFA>alice</color> wins 14,250(750), [7h , 3s , Kd , 5c , 8s]", o);
            Assert.Contains("<color=#FA0B0B>bob</color> loses 15,000, [10h , Jc , Qs , 4d , 3h]", o);
        }

        [Fact]
        public void BetUnderTheTableMinimumIsRefused()
        {
            string o = Sit().Do(Reply("g_startbet", "{\"time\":10}"), "click " + Game + "panBetView/btnConfirmBet", "wait 1").Output;
            Assert.Contains("-- dialog MessageDialog:  | The bet is under the minimum bet.", o);
            Assert.DoesNotContain("g_bet {", o);
        }

        [Fact]
        public void ChatIsSentAndShownInTheBubble()
        {
            string o = Sit().Do("type " + Game + "panChatView/inputChat hello table", "await g_chat",
                Reply("g_chat", "{\"userId\":\"alice\",\"seatNo\":3,\"message\":\"hello table\"}"), "print " + Game + "seats/2/txtChat").Output;
            Assert.Contains(">> sfs2x ext g_chat {\"message\":\"hello table\"}", o);
            Assert.Contains("txtChat: hello table", o);
        }

        [Fact]
        public void StickerIsPickedAndSent()
        {
            string o = Sit().Do("click " + Game + "panRoomView/btnEmoticon", "wait 1", "click " + Game + "panEmoticonView/m_emoticonContent/3",
                "await g_emoji").Output;
            Assert.Contains(">> sfs2x ext g_emoji {\"emo\":\"finch_3\"}", o);
        }

        [Fact]
        public void JackpotIsBoughtWithThePickedPrize()
        {
            string o = Sit().Do("toggle " + Game + "panRoomView/jackpotToggles/1 on", "notify buyjackpot@click", "await g_buyjackpot",
                Reply("g_buyjackpot", "{\"userId\":\"alice\",\"seatNo\":3,\"amount\":500}"), "print " + Game + "panRoomView/txtBuyJackpot").Output;
            Assert.Contains(">> sfs2x ext g_buyjackpot {\"isBuy\":true,\"amount\":500}", o);
            Assert.Contains("txtBuyJackpot: Buy jackpot: 500", o);
        }

        [Fact]
        public void StandUpIsRefusedWhilePlayingThenFreesTheSeat()
        {
            string o = Deal(Sit()).Do("click " + Game + "panMenuView/btnStandUp", "click UIManage/General/MessageDialog/UIContent/Body/Buttons/btnOK_Center",
                Reply("g_clear", "{}"), "click " + Game + "panMenuView/btnStandUp", "await g_standup",
                Reply("g_standup", "{\"userId\":\"alice\",\"seatNo\":3}"), "print " + Game + "seats/2/btnSit").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", o);
            Assert.Contains(">> sfs2x ext g_standup {}", o);
            Assert.Contains("btnSit\n", o.Replace("\r", ""));
        }

        [Fact]
        public void LobbyButtonLeavesTheRoomAndGoesBackToTheLobby()
        {
            string o = Sit().Do("click " + Game + "panMenuView/btnLobby", "wait 2").Output;
            Assert.Contains("-- sfs2x leave room", o);
            Assert.Contains("-- scene loaded scene_lobby", o);
        }

        [Fact]
        public void TableListChangesToTheChosenTable()
        {
            string o = Sit().Do("click " + Game + "panTableListView/btnShow", "await g_getroomlist", Reply("g_getroomlist", "{\"listRoom\":["
                    + "{\"id\":21,\"room_name\":\"NiuNiu Jade\",\"min_bet\":1000,\"min_dealer\":200000,\"players\":3,\"max_players\":6},"
                    + "{\"id\":22,\"room_name\":\"NiuNiu Ruby\",\"min_bet\":5000,\"min_dealer\":500000,\"players\":1,\"max_players\":6}]}"),
                "wait 1", "print " + Game + "panTableListView/scrollView", "notify tablelistingame.tablelist@select 0 0", "await joinRoomByTableId").Output;
            Assert.Contains("roomName: NiuNiu Ruby", o);
            Assert.DoesNotContain("roomName: NiuNiu Jade", o);
            Assert.Contains(">> sfs2x ext joinRoomByTableId {\"tableId\":22}", o);
        }
    }
}
