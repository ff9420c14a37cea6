using System.Linq;
using Xunit;

namespace Program.Tests
{
    // Ceme (lobby game 3, new stack, 1X and 2X): a table joined from the lobby, a round against the rotating dealer on each
    // protocol, then the table's std jobs. Row 0 of the lobby's list is the script's table.
    public class CemeTests
    {
        private const string Root = "scene_ceme_new/";
        private const string Ok = "click UIManage/General/MessageDialog/UIContent/Body/Buttons/btnOK_Center";

        private static string[] Join(string version, string minBuy)
        {
            return new[]
            {
                "scene scene_lobby 3 alice",
                "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":31,\"roomName\":\"vip ceme\",\"maxPlayer\":8,\"totalPlayer\":2,\"minBuy\":"
                    + minBuy + ",\"maxBuy\":50000,\"server\":\"ceme.example:9933\",\"zone\":\"Ceme\",\"version\":\"" + version + "\"}]}",
                "notify lobby.roomtype@change",
                "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}",
                "notify lobby.roomlist@select row 0",
            };
        }

        // 2X: joins table 31; bob on seat 0, carol on seat 2, no dealer yet; alice sits on seat 3, then bob gets the dealer button.
        private static Script Sit(string minBuy = "1000")
        {
            return new Script().Do(Join("SFS2X", minBuy)).Do("await joinRoomByTableId", "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo",
                "server g_getinfo {\"errorCode\":0,\"data\":{\"tableName\":\"Ceme Emas\",\"minBuy\":" + minBuy + ",\"maxBuy\":50000,\"gameNo\":501,\"maxPlayer\":8,"
                    + "\"dealerButton\":-1,\"players\":[{\"userId\":\"bob\",\"seatNo\":0,\"buyIn\":200000},{\"userId\":\"carol\",\"seatNo\":2,\"buyIn\":80000}],"
                    + "\"jackpotPrizeList\":{},\"jackpotPayout\":{}}}",
                "click " + Root + "players/3/btnSeat", "await g_sit", "server g_sit {\"errorCode\":0,\"data\":{\"userId\":\"alice\",\"seatNo\":3,\"buyIn\":30000}}",
                "server g_dealerbuttonchange {\"errorCode\":0,\"data\":{\"dealer\":0}}");
        }

        private const string Deal = "server g_dealcards {\"errorCode\":0,\"data\":{\"players\":[{\"userId\":\"bob\",\"seatNo\":0},{\"userId\":\"carol\",\"seatNo\":2},{\"userId\":\"alice\",\"seatNo\":3}]}}";

        // 1X, older protocol: "Bandar room", then the table's room; bob on server seat 3 (view seat 0, the dealer), carol on 5; alice takes view seat 1.
        private static Script Sit1X()
        {
            return Watch1X().Do("click " + Root + "players/1/btnSeat", "await setCash", "server setPlayerInGame {\"name\":\"alice\",\"id\":1,\"cash\":30000}");
        }

        private static Script Watch1X()
        {
            return new Script().Do(Join("SFS1X", "1000")).Do("await userJoin",
                "server getCondition {\"minBuyIn\":1000,\"maxBuyIn\":50000,\"maxUser\":8,\"playerName\":[\"\",\"\",\"\",\"bob\",\"\",\"carol\",\"\",\"\"],"
                    + "\"playerCash\":[0,0,0,200000,0,80000,0,0],\"playerBet\":[0,0,0,0,0,0,0,0],\"playerKiu1\":[28,28,28,28,28,28,28,28],"
                    + "\"playerKiu2\":[28,28,28,28,28,28,28,28],\"playerCak1\":[0,0,0,0,0,0,0,0]}");
        }

        // A 1X request's fields come in no fixed order: one line of the run has the command and each field.
        private static void Sent1X(string output, string cmd, params string[] fields)
        {
            Assert.Contains(output.Split('\n'), line => line.StartsWith(">> sfs1x ext " + cmd + " {") && fields.All(line.Contains));
        }

        [Fact]
        public void RoundOn2XGoesFromBetAndJackpotToShowdownWithTheDealer()
        {
            string output = Sit().Do("server g_startbet {\"errorCode\":0,\"data\":{\"time\":15}}", "click " + Root + "panBetView/betButtons/1",
                "click " + Root + "panBetView/betButtons/1", "click " + Root + "panBetView/betButtons/0", "click " + Root + "panBetView/btnConfirmBet", "await g_bet",
                "server g_bet {\"errorCode\":0,\"data\":{\"user\":\"alice\",\"seatNo\":3,\"amount\":11000}}",
                "toggle " + Root + "panRoomView/jackpotToggles/1 on", "notify buyjackpot@change", "await g_buyjackpot",
                "server g_buyjackpotsuccess {\"errorCode\":0,\"data\":{\"userId\":\"alice\",\"seatNo\":3,\"amount\":500}}",
                "server g_startgame {\"errorCode\":0,\"data\":{\"gameNo\":502,\"time\":10}}", Deal,
                "server g_dealhole {\"errorCode\":0,\"data\":{\"userId\":\"alice\",\"seatNo\":3,\"cards\":[300004,500001]}}", "wait 2",
                "click " + Root + "panCardView/btnOpenCard", "await g_opencard",
                "server g_opencard {\"errorCode\":0,\"data\":{\"userId\":\"carol\",\"seatNo\":2,\"cards\":[100000,200001]}}",
                "server g_showdown {\"errorCode\":0,\"data\":{\"winners\":[{\"user\":\"alice\",\"seatNo\":3,\"winAmount\":10450,\"feeAmount\":550,\"cards\":[300004,500001]}],"
                    + "\"losers\":[{\"user\":\"carol\",\"seatNo\":2,\"loseAmount\":5000}],\"dealer\":{\"user\":\"bob\",\"seatNo\":0,\"winLoseAmount\":-6000,\"cards\":[]}}}",
                "wait 2", "server g_balance {\"errorCode\":0,\"data\":{\"balance\":39950}}", "wait 1", "print " + Root + "panRoomView/panBoughtJackpot",
                "print " + Root + "players/3", "print " + Root + "players/2/panPoint", "print " + Root + "players/0/txtWin").Output;
            Assert.Contains(">> sfs2x ext g_getinfo {}", output);
            Assert.Contains(">> sfs2x ext g_bet {\"bet_amount\":11000}", output);
            Assert.Contains(">> sfs2x ext g_buyjackpot {\"isBuy\":true,\"amount\":500}", output);
            Assert.Contains("panBoughtJackpot: Buy jackpot: 500", output);
            Assert.Contains(">> sfs2x ext g_opencard {}", output);
            Assert.Contains("txtWin: + 10,450<color=#FBFD43FF>(550)</color>\n  txtUserId: alice\n  txtBalance: 39,950\n", output);
            Assert.Contains("  panPoint: 3\n", output);
            Assert.Contains("panPoint: 4\n", output);
            Assert.Contains("txtWin: - 6,000", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void RoundOn1XRunsTheOlderProtocol()
        {
            string output = Sit1X().Do("server roomCounDount {\"roomTimer\":15}", "click " + Root + "panBetView/betButtons/1",
                "click " + Root + "panBetView/btnConfirmBet", "await placeTheBet",
                "server raise {\"idPlayer\":1,\"playerBet\":[5000,0,0,0,0,0,0,0],\"userInBattle\":[\"alice\",\"\",\"\",\"\",\"\",\"\",\"\",\"\"]}",
                "server gameStarted {\"userInBattle\":[\"alice\",\"\",\"\",\"bob\",\"\",\"carol\",\"\",\"\"],\"playerBet\":[5000,0,0,0,0,2000,0,0]}",
                "server setFirst3Card {\"userInBattle\":[\"alice\"],\"playerKiu1\":[3],\"playerKiu2\":[20],\"playerCak1\":[4],\"successBuyJackpot\":[0]}", "wait 2",
                "click " + Root + "panCardView/btnOpenCard", "await showCard", "server showCard {\"idPlayer\":1,\"card1\":3,\"card2\":20,\"cak\":4}",
                "server winCondition {\"playerKiu1\":[3,28,28,0,28,26,28,28],\"playerKiu2\":[20,28,28,12,28,27,28,28],\"playerCak1\":[4,0,0,2,0,1,0,0]}", "wait 1",
                "server winningPlayer {\"idPlayer\":1,\"winnerAward\":4750}", "server winningBandar {\"idPlayer\":6,\"winnerAward\":2000}", "wait 1",
                "print " + Root + "players/5/panPoint", "print " + Root + "players/5/txtWin", "print " + Root + "players/0/txtWin",
                "server chipBandar {\"cashBandar1\":34650,\"cashBandar4\":197000}", "wait 1", "print " + Root + "players/1",
                "server newCondition {}", "print " + Root + "players/1/panPoint").Output;
            Assert.Contains("-- sfs1x join room 1 Bandar room", output);
            Assert.Contains("-- sfs1x join room 2 VIP ceme", output);
            Sent1X(output, "setCash", "\"player\":\"alice\"", "\"seat\":1");
            Sent1X(output, "placeTheBet", "\"bet\":5000", "\"seat\":1", "\"player\":\"alice\"");
            Sent1X(output, "showCard", "\"namePlayer\":\"alice\"", "\"idPlayer\":1");
            Assert.Contains("panPoint: 1\ntxtWin: - 2,000\ntxtWin: - 2,750\n", output);
            Assert.Contains("txtWin: + 4,750\n  txtUserId: alice\n  txtBalance: 34,650\n", output);
            Assert.Contains("  panPoint: 4\n", output);
            Assert.EndsWith("panPoint (inactive): 4\n", output);
        }

        [Fact]
        public void HoleCardsDealtOn1XWhileWatchingAreSkipped()
        {
            string output = Watch1X().Do("server setFirst3Card {\"userInBattle\":[\"\",\"\",\"\",\"bob\",\"\",\"carol\",\"\",\"\"],\"playerKiu1\":[28,28,28,3,28,5,28,28],"
                + "\"playerKiu2\":[28,28,28,20,28,7,28,28],\"playerCak1\":[0,0,0,4,0,2,0,0],\"successBuyJackpot\":[0,0,0,0,0,0,0,0]}", "wait 2",
                "print " + Root + "panCardView").Output;
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("panCardView (inactive)", output);
        }

        [Fact]
        public void ChatOn1XGoesAsAPublicMessageAndIsShown()
        {
            string output = Sit1X().Do("type " + Root + "panChatView/inputChat halo semua", "wait 1", "print " + Root + "players/1/panBubbleChat").Output;
            Assert.Contains(">> sfs1x pub halo semua", output);
            Assert.Contains("panBubbleChat: halo semua", output);
        }

        [Fact]
        public void BetBelowTheTableMinimumIsRefused()
        {
            string output = Sit("2000").Do("server g_startbet {\"errorCode\":0,\"data\":{\"time\":15}}", "click " + Root + "panBetView/betButtons/0",
                "click " + Root + "panBetView/btnConfirmBet", "wait 1").Output;
            Assert.Contains("-- dialog MessageDialog:  | The bet is under the minimum bet.", output);
            Assert.DoesNotContain(">> sfs2x ext g_bet", output);
        }

        [Fact]
        public void ChatIsSentAndShownInTheSeatBubbleAndTheLog()
        {
            string output = Sit().Do("type " + Root + "panChatView/inputChat halo semua", "await g_chat",
                "server g_chat {\"errorCode\":0,\"data\":{\"seatNo\":3,\"userId\":\"alice\",\"message\":\"halo semua\"}}",
                "print " + Root + "players/3/panBubbleChat", "print " + Root + "panLogView/chatLogContent").Output;
            Assert.Contains(">> sfs2x ext g_chat {\"message\":\"halo semua\"}", output);
            Assert.Contains("panBubbleChat: halo semua", output);
            Assert.Contains("<color=#FAF30B>alice</color>: halo semua", output);
        }

        [Fact]
        public void StickerPickedInTheEmoticonViewIsSentAndShown()
        {
            string output = Sit().Do("notify menu_Emoticon@click", "click " + Root + "panEmoticonView/m_emoticonContent/2", "await g_emoji",
                "server g_emoji {\"errorCode\":0,\"data\":{\"seatNo\":2,\"userId\":\"carol\",\"emo\":\"finch_2\"}}",
                "print " + Root + "players/2/animEmoticon", "wait 2", "print " + Root + "players/2/animEmoticon").Output;
            Assert.Contains(">> sfs2x ext g_emoji {\"emo\":\"finch_2\"}", output);
            Assert.Contains("\nanimEmoticon\nanimEmoticon (inactive)\n", output); // shown, then hidden when its clip ends
        }

        [Fact]
        public void GameLogAndHistoryAreShownAfterAHand()
        {
            string output = Sit().Do(Deal, "server g_showdown {\"errorCode\":0,\"data\":{\"winners\":[],\"losers\":[{\"user\":\"alice\",\"seatNo\":3,\"loseAmount\":2000}]}}",
                "wait 2", "notify log@click", "print " + Root + "panLogView/gameLogContent",
                "click " + Root + "panMenuView/btnHistory", "print " + Root + "panHistoryView/m_content").Output;
            Assert.Contains("<color=#FAF30B>alice</color> sits down", output);
            Assert.Contains("<color=#FAF30B>alice</color> loses 2,000", output);
            Assert.Contains("m_content\n  m_capturePrefab(Clone)", output);
        }

        [Fact]
        public void StandUpFreesTheSeat()
        {
            string output = Sit().Do("click " + Root + "panMenuView/btnStandUp", "await g_standup",
                "server g_standup {\"errorCode\":0,\"data\":{\"user\":\"alice\",\"seatNo\":3}}", "print " + Root + "players/3/txtUserId").Output;
            Assert.Contains(">> sfs2x ext g_standup {}", output);
            Assert.Contains("\ntxtUserId\n", output);
        }

        [Fact]
        public void BalanceAfterStandingUpIsShown()
        {
            string output = Sit().Do("click " + Root + "panMenuView/btnStandUp", "await g_standup",
                "server g_standup {\"errorCode\":0,\"data\":{\"user\":\"alice\",\"seatNo\":3}}",
                "server g_balance {\"errorCode\":0,\"data\":{\"balance\":39950}}", "wait 1", "print " + Root + "panRoomView/txtBalance").Output;
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("txtBalance: 39,950", output);
        }

        [Fact]
        public void LeavingIsRefusedWhilePlayingThenGoesBackToTheLobby()
        {
            string output = Sit().Do(Deal, "click " + Root + "panMenuView/btnLobby", "wait 1", Ok,
                "server g_finishgame {\"errorCode\":0,\"data\":{}}", "click " + Root + "panMenuView/btnLobby", "wait 2").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", output);
            Assert.Contains("-- scene loaded scene_lobby", output.Substring(output.IndexOf("-- sfs2x leave room 31")));
        }

        [Fact]
        public void TableListInGameChangesToTheChosenTable()
        {
            string output = Sit().Do("click " + Root + "panTableListView/btnShow", "await g_getroomlist",
                "server g_getroomlist {\"errorCode\":0,\"data\":{\"listRoom\":[{\"table_id\":32,\"room_name\":\"Ceme Perak\",\"min_buy\":500,\"min_dealer\":2000,\"players\":1,\"max_players\":8}]}}",
                "print " + Root + "panTableListView/scrollView", "click " + Root + "panTableListView/scrollView/Cell0", "await joinRoomByTableId",
                "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo").Output;
            Assert.Contains("roomName: Ceme Perak\n    minBuy: 500\n    blind: 2000\n    players: 1/8", output);
            Assert.Contains("-- sfs2x leave room 31", output);
            Assert.Contains(">> sfs2x ext joinRoomByTableId {\"tableId\":32}", output);
        }
    }
}
