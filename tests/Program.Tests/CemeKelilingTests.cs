using Xunit;

namespace Program.Tests
{
    // Ceme Keliling (lobby game 4, new stack): a table joined from the lobby, a round against the dealer, then the table's std jobs.
    public class CemeKelilingTests
    {
        private const string Root = "scene_ceme_keliling_new/";
        // Joins table 5 of game 4 from the lobby; dealer bob on seat 0, carol on seat 2; alice sits on seat 1.
        private static readonly string[] Seated =
        {
            "scene scene_lobby 4 alice",
            "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":5,\"roomName\":\"Keliling Emas\",\"maxPlayer\":8,\"totalPlayer\":2,"
                + "\"minBuy\":1000,\"maxBuy\":50000,\"server\":\"ck.example:9933\",\"zone\":\"Keliling\",\"version\":\"SFS2X\"}]}",
            "notify lobby.roomtype@change",
            "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}",
            "notify lobby.roomlist@select 0 0",
            "await joinRoomByTableId",
            "server joinRoomByTableId {\"errorCode\":0}",
            "await g_getinfo",
            "server g_getinfo {\"errorCode\":0,\"data\":{\"tableName\":\"Keliling Emas\",\"minBuy\":1000,\"maxBuy\":50000,\"gameNo\":301,\"maxPlayer\":8,\"dealerButton\":0,"
                + "\"players\":[{\"userId\":\"bob\",\"seatNo\":0,\"buyIn\":800000},{\"userId\":\"carol\",\"seatNo\":2,\"buyIn\":200000}],\"jackpotPrizeList\":{},\"jackpotPayout\":{}}}",
            "click " + Root + "players/1/btnSeat",
            "await g_sit",
            "server g_sit {\"errorCode\":0,\"data\":{\"userId\":\"alice\",\"seatNo\":1,\"buyIn\":300000}}",
        };

        // The hand is dealt to bob, alice and carol.
        private const string Deal = "server g_dealcards {\"errorCode\":0,\"data\":{\"players\":[{\"userId\":\"bob\",\"seatNo\":0},{\"userId\":\"alice\",\"seatNo\":1},{\"userId\":\"carol\",\"seatNo\":2}]}}";

        private static Script Sit(params string[] lines)
        {
            return new Script().Do(Seated).Do(lines);
        }

        [Fact]
        public void RoundShowsThePointsThenTheWinnerAndTheLoserAgainstTheDealer()
        {
            string output = Sit("toggle " + Root + "panRoomView/jackpotToggles/1 on", "notify buyjackpot@change", "await g_buyjackpot",
                "server g_buyjackpotsuccess {\"errorCode\":0,\"data\":{\"userId\":\"alice\",\"seatNo\":1,\"amount\":500}}",
                "server g_startbet {\"errorCode\":0,\"data\":{\"time\":10}}",
                "click " + Root + "panBetView/betButtons/2", "click " + Root + "panBetView/betButtons/0", "click " + Root + "panBetView/btnConfirmBet", "await g_bet",
                "server g_bet {\"errorCode\":0,\"data\":{\"user\":\"alice\",\"seatNo\":1,\"amount\":11000}}",
                "server g_startgame {\"errorCode\":0,\"data\":{\"gameNo\":302,\"time\":10}}", Deal,
                "server g_dealhole {\"errorCode\":0,\"data\":{\"userId\":\"alice\",\"seatNo\":1,\"cards\":[300004,500003]}}", "wait 2",
                "click " + Root + "panCardView/btnOpenCard", "await g_opencard",
                "server g_opencard {\"errorCode\":0,\"data\":{\"userId\":\"alice\",\"seatNo\":1,\"cards\":[300004,500003]}}",
                "server g_opencard {\"errorCode\":0,\"data\":{\"userId\":\"bob\",\"seatNo\":0,\"cards\":[100000,100001]}}",
                "server g_showdown {\"errorCode\":0,\"data\":{\"winners\":[{\"user\":\"alice\",\"seatNo\":1,\"winAmount\":10450,\"feeAmount\":550,\"cards\":[]}],"
                    + "\"losers\":[{\"user\":\"carol\",\"seatNo\":2,\"loseAmount\":5000}],\"dealer\":{\"user\":\"bob\",\"seatNo\":0,\"winLoseAmount\":-6000,\"cards\":[]}}}",
                "wait 2", "print " + Root + "players/1/panPoint", "print " + Root + "players/0/panPoint", "print " + Root + "players/1/txtWin",
                "print " + Root + "players/2/txtWin", "print " + Root + "players/1/txtBalance", "print " + Root + "panRoomView/panBoughtJackpot").Output;
            Assert.Contains(">> sfs2x ext g_sit {\"seatNo\":1}", output);
            Assert.Contains(">> sfs2x ext g_buyjackpot {\"isBuy\":true,\"amount\":500}", output);
            Assert.Contains("Buy jackpot: 500", output);
            Assert.Contains(">> sfs2x ext g_bet {\"bet_amount\":11000}", output);
            Assert.Contains(">> sfs2x ext g_opencard {}", output);
            Assert.Contains("panPoint: 5\n", output);
            Assert.Contains("panPoint: 3\n", output);
            Assert.Contains("txtWin: + 10,450<color=#FBFD43FF>(550)</color>", output);
            Assert.Contains("txtWin: - 5,000", output);
            Assert.Contains("txtBalance: 309,950", output);
        }

        [Fact]
        public void BetBelowTheTableMinimumIsRefused()
        {
            string output = Sit("server g_startbet {\"errorCode\":0,\"data\":{\"time\":10}}", "click " + Root + "panBetView/btnConfirmBet", "wait 1").Output;
            Assert.Contains("-- dialog MessageDialog:  | The bet is under the minimum bet.", output);
            Assert.DoesNotContain(">> sfs2x ext g_bet", output);
        }

        [Fact]
        public void ChatIsSentAndShownInTheSeatBubbleAndTheLog()
        {
            string output = Sit("type " + Root + "panChatView/inputChat halo semua", "await g_chat",
                "server g_chat {\"errorCode\":0,\"data\":{\"seatNo\":1,\"userId\":\"alice\",\"message\":\"halo semua\"}}",
                "print " + Root + "players/1/panBubbleChat", "print " + Root + "panLogView/chatLogContent").Output;
            Assert.Contains(">> sfs2x ext g_chat {\"message\":\"halo semua\"}", output);
            Assert.Contains("panBubbleChat: halo semua", output);
            Assert.Contains("<color=#0BFA21>alice</color>: halo semua", output);
        }

        [Fact]
        public void StickerPickedInTheEmoticonViewIsSentAndShown()
        {
            string output = Sit("notify menu_Emoticon@click", "click " + Root + "panEmoticonView/m_emoticonContent/2", "await g_emoji",
                "server g_emoji {\"errorCode\":0,\"data\":{\"seatNo\":2,\"userId\":\"carol\",\"emo\":\"finch_2\"}}").Output;
            Assert.Contains(">> sfs2x ext g_emoji {\"emo\":\"finch_2\"}", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void GameLogAndHistoryAreShownAfterAHand()
        {
            string output = Sit(Deal, "server g_showdown {\"errorCode\":0,\"data\":{\"winners\":[],\"losers\":[{\"user\":\"alice\",\"seatNo\":1,\"loseAmount\":2000}],"
                + "\"dealer\":{\"user\":\"bob\",\"seatNo\":0,\"winLoseAmount\":2000,\"cards\":[100003,300001]}}}",
                "wait 2", "notify log@click", "print " + Root + "panLogView/gameLogContent",
                "click " + Root + "panMenuView/btnHistory", "print " + Root + "panHistoryView/m_content").Output;
            Assert.Contains("<color=#0BFA21>alice</color> sits down", output);
            Assert.Contains("<color=#0BFA21>alice</color> loses 2,000", output);
            Assert.Contains("wins 2,000  (<color=#BA42F9FF>1:3,</color><color=#3A79F6FF>3:1</color>)", output);
            Assert.Contains("m_content\n  m_capturePrefab(Clone)", output);
        }

        [Fact]
        public void StandUpFreesTheSeat()
        {
            string output = Sit("click " + Root + "panMenuView/btnStandUp", "await g_standup",
                "server g_standup {\"errorCode\":0,\"data\":{\"user\":\"alice\",\"seatNo\":1}}", "print " + Root + "players/1/txtUserId").Output;
            Assert.Contains(">> sfs2x ext g_standup {}", output);
            Assert.Contains("\ntxtUserId\n", output);
        }

        [Fact]
        public void BalanceAfterStandingUpIsShown()
        {
            string output = Sit("click " + Root + "panMenuView/btnStandUp", "await g_standup",
                "server g_standup {\"errorCode\":0,\"data\":{\"user\":\"alice\",\"seatNo\":1}}",
                "server g_balance {\"errorCode\":0,\"data\":{\"balance\":299950}}", "wait 1", "print " + Root + "panRoomView/txtBalance").Output;
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("txtBalance: 299,950", output);
        }

        [Fact]
        public void LeavingIsRefusedWhilePlayingThenGoesBackToTheLobby()
        {
            string output = Sit(Deal, "click " + Root + "panMenuView/btnLobby", "wait 1",
                "click UIManage/General/MessageDialog/UIContent/Body/Buttons/btnOK_Center",
                "server g_finishgame {\"errorCode\":0,\"data\":{}}", "click " + Root + "panMenuView/btnLobby", "wait 2").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", output);
            Assert.Contains("-- scene loaded scene_lobby", output.Substring(output.IndexOf("-- sfs2x leave room 5")));
        }

        [Fact]
        public void TableListInGameChangesToTheChosenTable()
        {
            string output = Sit("click " + Root + "panTableListView/btnShow", "await g_getroomlist",
                "server g_getroomlist {\"errorCode\":0,\"data\":{\"listRoom\":[{\"table_id\":7,\"room_name\":\"Keliling Perak\",\"min_buy\":500,\"min_dealer\":20000,\"players\":3,\"max_players\":8}]}}",
                "print " + Root + "panTableListView/scrollView", "click " + Root + "panTableListView/scrollView/Cell0", "await joinRoomByTableId",
                "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo").Output;
            Assert.Contains("roomName: Keliling Perak\n    minBuy: 500\n    blind: 20000\n    players: 3/8", output);
            Assert.Contains("-- sfs2x leave room 5", output);
            Assert.Contains(">> sfs2x ext joinRoomByTableId {\"tableId\":7}", output);
        }
    }
}
