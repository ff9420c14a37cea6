using Xunit;

namespace Program.Tests
{
    // QQ Spirit (lobby game 17, new stack): a table joined from the lobby, a round, then the table's jobs; bob deals (seat 1), carol sits at seat 3.
    public class QQSpiritTests
    {
        private const string Game = "scene_qq_spirit/";
        private const string Ok = "click UIManage/General/MessageDialog/UIContent/Body/Buttons/btnOK_Center";
        private static string Reply(string cmd, string data)
        {
            return "server " + cmd + " {\"errorCode\":0,\"errorMessage\":\"\",\"data\":" + data + "}";
        }

        // Joins table 31 from the lobby's list and takes seat 2.
        private static Script Sit()
        {
            return new Script().Do("scene scene_lobby 17 alice", "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":31,"
                    + "\"roomName\":\"Spirit Jade\",\"maxPlayer\":7,\"totalPlayer\":2,\"server\":\"qq.example:9933\",\"zone\":\"QQSpirit\",\"version\":\"SFS2X\"}]}",
                "notify lobby.roomtype@change", "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}",
                "notify lobby.roomlist@select 0 0", "await joinRoomByTableId", "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo",
                Reply("g_getinfo", "{\"tableName\":\"Spirit Jade\",\"minBuy\":50000,\"maxBuy\":1000000,\"minBet\":5000,\"gameNo\":501,\"maxPlayer\":7,"
                    + "\"dealerButton\":1,\"isPlaying\":false,\"fixedDealer\":false,\"minPlayerBalance\":50000,\"minDealerBalance\":500000,\"players\":["
                    + "{\"userId\":\"bob\",\"buyIn\":800000,\"seatNo\":1,\"isPlaying\":false,\"cards\":[]},{\"userId\":\"carol\",\"buyIn\":300000,\"seatNo\":3,"
                    + "\"isPlaying\":false,\"cards\":[]}],\"jackpotPrizeList\":{},\"jackpotPayout\":{}}"),
                "click " + Game + "players/2/btnSeat", "await g_sit", Reply("g_sit", "{\"userId\":\"alice\",\"seatNo\":2,\"buyIn\":200000}"));
        }

        // Deals one face-down card to bob and alice; alice is then playing.
        private static Script Deal(Script run)
        {
            return run.Do(Reply("g_startgame", "{\"gameNo\":502,\"time\":10}"), Reply("g_dealcards", "{\"players\":[{\"userId\":\"bob\",\"seatNo\":1,"
                + "\"cards\":[-1]},{\"userId\":\"alice\",\"seatNo\":2,\"cards\":[-1]}]}"), "wait 2");
        }

        [Fact]
        public void RoundGoesFromBetThroughDoubleDrawAndOpenToShowdown()
        {
            Script run = Sit().Do(Reply("g_startbet", "{\"time\":15}"), "click " + Game + "panBetView/betButtons/2", "click " + Game + "panBetView/betButtons/1",
                "click " + Game + "panBetView/btnConfirmBet", "await g_bet", Reply("g_bet", "{\"user\":\"alice\",\"seatNo\":2,\"amount\":15000}"));
            Deal(run).Do(Reply("g_dealfirsthole", "{\"userId\":\"alice\",\"seatNo\":2,\"cards\":[200003],\"canDouble\":true}"),
                Reply("g_doubleround", "{\"timer\":10}"), "click " + Game + "panCardView/btnDouble", "await g_double",
                Reply("g_double", "{\"userId\":\"alice\",\"seatNo\":2,\"betAmount\":30000,\"isDouble\":true}"), "print " + Game + "players/2/txtActions",
                Reply("g_dealsecondhole", "{\"userId\":\"alice\",\"seatNo\":2,\"cards\":[200003,100001]}"), Reply("g_drawround", "{\"timer\":10}"),
                "click " + Game + "panCardView/btnDrawCard", "await g_draw", Reply("g_draw", "{\"userId\":\"alice\",\"isDraw\":true}"),
                Reply("g_dealdrawcards", "{\"players\":[{\"seatNo\":2,\"isDraw\":true,\"showCard\":200003,\"showIndex\":0}]}"), "wait 2",
                Reply("g_dealdrawhole", "{\"userId\":\"alice\",\"seatNo\":2,\"cards\":[100001,400005]}"), Reply("g_openround", "{\"timer\":10}"),
                "click " + Game + "panCardView/btnOpenCard", "await g_opencard", "wait 2", "print " + Game + "players/2/panPoint",
                Reply("g_showdown", "{\"winners\":[{\"user\":\"alice\",\"seatNo\":2,\"winAmount\":28500,\"feeAmount\":1500,\"cards\":[100001,400005]}],"
                    + "\"losers\":[{\"user\":\"carol\",\"seatNo\":3,\"loseAmount\":10000,\"cards\":[100000,200001]}],"
                    + "\"dealer\":{\"user\":\"bob\",\"seatNo\":1,\"winLoseAmount\":-20000,\"feeAmount\":0,\"cards\":[300001,100002]}}"), "wait 2",
                "print " + Game + "players", "click " + Game + "panMenuView/btnHistory", "print " + Game + "panHistoryView/m_content");
            string o = run.Output;
            Assert.Contains(">> sfs2x ext g_sit {\"seatNo\":2}", o);
            Assert.Contains(">> sfs2x ext g_bet {\"bet_amount\":15000}", o);
            Assert.Contains(">> sfs2x ext g_double {\"isDouble\":true}", o);
            Assert.Contains("txtActions: Double\n<color='yellow'>(15000)</color>", o.Replace("\r", ""));
            Assert.Contains(">> sfs2x ext g_draw {\"isDraw\":true,\"showIndex\":0}", o);
            Assert.Contains(">> sfs2x ext g_opencard {}", o);
            Assert.Contains("panPoint: 1", o);
            Assert.Contains("txtWin: + 28,500<color=#FBFD43FF>(1,500)</color>", o);
            Assert.Contains("txtWin: - 10,000", o);
            Assert.Contains("txtWin: - 20,000", o);
            Assert.Contains("m_capturePrefab(Clone)", o);
        }

        [Fact]
        public void DrawButtonIsHiddenWhenThePointIsNine()
        {
            string o = Deal(Sit()).Do(Reply("g_dealsecondhole", "{\"userId\":\"alice\",\"seatNo\":2,\"cards\":[200003,300001]}"),
                Reply("g_drawround", "{\"timer\":10}"), "print " + Game + "panCardView/btnDrawCard").Output;
            Assert.Contains("btnDrawCard (inactive)", o);
        }

        [Fact]
        public void BetUnderTheTableMinimumIsRefused()
        {
            string o = Sit().Do(Reply("g_startbet", "{\"time\":15}"), "click " + Game + "panBetView/btnConfirmBet", "wait 1").Output;
            Assert.Contains("-- dialog MessageDialog:  | The bet is under the minimum bet.", o);
            Assert.DoesNotContain("g_bet", o);
        }

        [Fact]
        public void ChatIsSentAndShownInTheBubbleAndTheLog()
        {
            string o = Sit().Do("type " + Game + "panChatView/inputChat hello spirit", "await g_chat",
                Reply("g_chat", "{\"seatNo\":2,\"userId\":\"alice\",\"message\":\"hello spirit\"}"), "print " + Game + "players/2/panBubbleChat",
                "notify log@click", "print " + Game + "panLogView").Output;
            Assert.Contains(">> sfs2x ext g_chat {\"message\":\"hello spirit\"}", o);
            Assert.Contains("panBubbleChat: hello spirit", o);
            Assert.Contains("logPrefab(Clone): <color=#0B8DFA>alice</color> sits down", o);
            Assert.Contains("logPrefab(Clone): <color=#0B8DFA>alice</color>: hello spirit", o);
        }

        [Fact]
        public void StickerIsPickedAndSent()
        {
            string o = Sit().Do("notify menu_Emoticon@click", "click " + Game + "panEmoticonView/m_emoticonContent/3", "await g_emoji").Output;
            Assert.Contains(">> sfs2x ext g_emoji {\"emo\":\"finch_3\"}", o);
        }

        [Fact]
        public void JackpotIsBoughtWithTheChosenAmount()
        {
            string o = Sit().Do("toggle " + Game + "panRoomView/jackpotToggles/1 on", "notify buyjackpot@change", "await g_buyjackpot",
                Reply("g_buyjackpotsuccess", "{\"userId\":\"alice\",\"seatNo\":2,\"amount\":500}"), "print " + Game + "panRoomView/panBoughtJackpot").Output;
            Assert.Contains(">> sfs2x ext g_buyjackpot {\"isBuy\":true,\"amount\":500}", o);
            Assert.Contains("panBoughtJackpot: Buy jackpot: 500", o);
        }

        [Fact]
        public void StandUpIsRefusedWhilePlayingThenFreesTheSeat()
        {
            string o = Deal(Sit()).Do("click " + Game + "panMenuView/btnStandUp", Ok, Reply("g_finishgame", "{}"),
                "click " + Game + "panMenuView/btnStandUp", "await g_standup", Reply("g_standup", "{\"user\":\"alice\",\"seatNo\":2}"),
                "print " + Game + "players/2/panPlayerView").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", o);
            Assert.Contains(">> sfs2x ext g_standup {}", o);
            Assert.Contains("panPlayerView (inactive)", o);
        }

        [Fact]
        public void LeavingIsRefusedWhilePlayingThenGoesBackToTheLobby()
        {
            string o = Deal(Sit()).Do("click " + Game + "panMenuView/btnLobby", Ok, Reply("g_finishgame", "{}"),
                "click " + Game + "panMenuView/btnLobby", "wait 2").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", o);
            Assert.Contains("-- scene loaded scene_lobby", o.Substring(o.IndexOf("-- sfs2x leave room 31")));
        }

        [Fact]
        public void TableListChangesToTheChosenTable()
        {
            string o = Sit().Do("click " + Game + "panTableListView/btnShow", "await g_getroomlist", Reply("g_getroomlist", "{\"listRoom\":["
                    + "{\"table_id\":31,\"room_name\":\"Spirit Jade\",\"min_buy\":50000,\"min_dealer\":500000,\"players\":3,\"max_players\":7},"
                    + "{\"table_id\":32,\"room_name\":\"Spirit Ruby\",\"min_buy\":100000,\"min_dealer\":900000,\"players\":2,\"max_players\":7,\"fixed_dealer\":true}]}"),
                "print " + Game + "panTableListView/scrollView", "click " + Game + "panTableListView/scrollView/Cell0", "await joinRoomByTableId").Output;
            Assert.Contains("roomName: Spirit Ruby\n    minBuy: 100000\n    blind: 900000\n    players: 2/7\n    swap: Fixed", o.Replace("\r", ""));
            Assert.DoesNotContain("roomName: Spirit Jade", o);
            Assert.Contains(">> sfs2x ext joinRoomByTableId {\"tableId\":32}", o);
        }

        [Fact]
        public void BalanceAfterStandingUpIsShown()
        {
            string o = Sit().Do("click " + Game + "panMenuView/btnStandUp", "await g_standup", Reply("g_standup", "{\"user\":\"alice\",\"seatNo\":2}"),
                Reply("g_balance", "{\"balance\":777000}"), "wait 1", "print " + Game + "panRoomView/txtBalance").Output;
            Assert.DoesNotContain("Exception", o);
            Assert.Contains("txtBalance: 777,000", o);
        }

        [Fact]
        public void PeekFlipBeforeTheCardsArriveDoesNotFail()
        {
            string o = Sit().Do(Reply("g_startgame", "{\"gameNo\":502,\"time\":10}"), "toggle " + Game + "panRoomView/togActivePeek on",
                "click " + Game + "panCardView/btnFlipCard").Output;
            Assert.DoesNotContain("Exception", o);
        }
    }
}
