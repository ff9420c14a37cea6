using System.Linq;
using Xunit;

namespace Program.Tests
{
    // DominoQQ, new stack (lobby game 2, zone "DominoQQ"): table 31 joined from the lobby as alice; bob deals at seat 1, carol sits at 4.
    public class DominoQQTests
    {
        private const string Game = "scene_dominoqq_new/";

        private static string Reply(string cmd, string data)
        {
            return "server " + cmd + " {\"errorCode\":0,\"errorMessage\":\"\",\"data\":" + data + "}";
        }

        // Joins table 31 (row 0 of the lobby's list).
        private static Script Join()
        {
            return new Script().Do("http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":31,\"roomName\":\"QQ Bandar\","
                    + "\"maxPlayer\":8,\"minBuy\":10000,\"maxBuy\":100000,\"server\":\"127.0.0.1:9933\",\"zone\":\"DominoQQ\",\"version\":\"SFS2X\"}]}",
                "http /cek_balance.php {\"data\":{\"balance\":200000,\"userOnline\":9,\"jackpot\":0,\"tcoin\":0}}",
                "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}", "scene scene_lobby 2 alice", "wait 1",
                "notify lobby.roomtype@change", "wait 1", "notify lobby.roomlist@select row 0", "await joinRoomByTableId",
                "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo",
                Reply("g_getinfo", "{\"tableName\":\"QQ Bandar\",\"maxPlayer\":8,\"gameNo\":701,\"minBuy\":10000,\"maxBuy\":100000,\"dealerBtn\":1,"
                    + "\"jackpotPrizeList\":{},\"jackpotPayout\":{},\"players\":[{\"userId\":\"bob\",\"seatNo\":1,\"buyIn\":50000},"
                    + "{\"userId\":\"carol\",\"seatNo\":4,\"buyIn\":80000}]}"));
        }

        // Takes seat 2 with the buy-in typed on the buy-in view's keypad.
        private static Script Sit(string buyIn = "30000")
        {
            Script run = Join().Do("click " + Game + "players/2/btnSeat", "click " + Game + "panBuyInView/inputFieldClick");
            run.Do(buyIn.Select(d => "click " + Game + "panBuyInView/numKeyBoard/key" + d).ToArray());
            return run.Do("click " + Game + "panBuyInView/submitButton", "await g_sit", Reply("g_sit", "{\"userId\":\"alice\",\"seatNo\":2,\"buyIn\":30000}"));
        }

        [Fact]
        public void TheLobbyOpensTheTableAndTheBuyInViewTakesTheSeat()
        {
            string output = Sit().Do("print " + Game + "players/2/txtBalance").Output;
            Assert.Contains("-- sfs2x login alice zone DominoQQ", output);
            Assert.Contains("-- scene loaded scene_dominoqq_new", output);
            Assert.Contains(">> sfs2x ext g_sit {\"seatNo\":2,\"buyIn\":30000}", output);
            Assert.Contains("txtBalance: 30,000", output);
        }

        [Fact]
        public void ABuyInBelowTheMinimumIsRaisedToIt()
        {
            Assert.Contains(">> sfs2x ext g_sit {\"seatNo\":2,\"buyIn\":10000}", Sit("5000").Output);
        }

        [Fact]
        public void ARoundIsBetDealtOpenedAndSettled()
        {
            string players = "\"players\":[{\"userId\":\"bob\",\"seatNo\":1},{\"userId\":\"alice\",\"seatNo\":2},{\"userId\":\"carol\",\"seatNo\":4}]";
            string output = Sit().Do("click " + Game + "panBetView/betButtons/2", "click " + Game + "panBetView/betButtons/0",
                "click " + Game + "panBetView/btnConfirmBet", "await g_bet",
                Reply("g_newgame", "{\"gameNo\":702,\"userIds\":[\"bob\",\"alice\",\"carol\"]}"),
                Reply("g_dealcards", "{\"stateName\":\"PRE_FLOP\"," + players + "}"), "wait 2",
                Reply("g_dealhole", "{\"userId\":\"alice\",\"seatNo\":2,\"cards\":[600005,300002,100004]}"),
                Reply("g_dealcards", "{\"stateName\":\"FLOP\"," + players + "}"), "wait 2",
                Reply("g_deallasthole", "{\"userId\":\"alice\",\"seatNo\":2,\"cards\":[600005,300002,100004,200003]}"),
                "click " + Game + "panCardView/btnFlipCard", "click " + Game + "panCardView/btnOpenCard", "await g_opencard",
                Reply("g_act", "{\"userId\":\"bob\",\"actName\":\"ANTE\",\"seatNo\":1,\"amount\":1000,\"buyIn\":49000}"),
                Reply("g_showdown", "{\"winners\":[{\"user\":\"alice\",\"seatNo\":2,\"winAmount\":11000}],\"losers\":[{\"user\":\"carol\",\"seatNo\":4,"
                    + "\"loseAmount\":5000}],\"dealer\":{\"user\":\"bob\",\"seatNo\":1,\"winLoseAmount\":-6000}}"), "wait 3",
                "print " + Game + "panRoomView/txtGameNo", "print " + Game + "players/1", "print " + Game + "players/2",
                "print " + Game + "players/4/cards", Reply("g_finishgame", "{}"), Reply("g_clear", "{}"), "click " + Game + "panBetView/betButtons/2",
                "click " + Game + "panBetView/btnConfirmBet", "await g_bet").Output;
            Assert.Contains(">> sfs2x ext g_bet {\"bet_amount\":11000}", output);
            Assert.Contains("\ncards\n  0\n  1\n  2\n  3\n  4 (inactive)", output);
            Assert.Contains("  points\n    0: 6\n", output);
            Assert.Contains(">> sfs2x ext g_bet {\"bet_amount\":10000}", output);
            Assert.Contains("txtGameNo: GAME: 702", output);
            Assert.Contains(">> sfs2x ext g_opencard {}", output);
            Assert.Contains("txtWin: - 6,000", output);
            Assert.Contains("txtBalance: 44,000", output);
            Assert.Contains("txtWin: + 11,000", output);
            Assert.Contains("txtBalance: 41,000", output);
        }

        [Fact]
        public void ABetBelowTheMinimumIsRefused()
        {
            string output = Sit().Do("click " + Game + "panBetView/betButtons/0", "click " + Game + "panBetView/btnConfirmBet", "wait 1").Output;
            Assert.Contains("-- dialog MessageDialog:  | The bet is under the minimum bet.", output);
            Assert.DoesNotContain("g_bet", output);
        }

        [Fact]
        public void ChatIsSentAndShown()
        {
            string output = Sit().Do("type " + Game + "panChatView/inputChat hello all",
                Reply("g_chat", "{\"userId\":\"bob\",\"seatNo\":1,\"message\":\"hi alice\"}"), "print " + Game + "players/1/panBubbleChat").Output;
            Assert.Contains(">> sfs2x ext g_chat {\"message\":\"hello all\"}", output);
            Assert.Contains("panBubbleChat: hi alice", output);
        }

        [Fact]
        public void AnEmoticonIsSent()
        {
            Assert.Contains(">> sfs2x ext g_emoji {\"emo\":\"finch_3\"}", Sit().Do("notify sticker@click finch_3", "wait 1").Output);
        }

        [Fact]
        public void TheLogShowsTheChat()
        {
            string output = Sit().Do(Reply("g_chat", "{\"userId\":\"bob\",\"seatNo\":1,\"message\":\"hi alice\"}"), "notify log@click",
                "print " + Game + "panLogView").Output;
            Assert.Contains("logPrefab(Clone): <color=#0BFA21>bob</color>: hi alice", output);
            Assert.DoesNotContain("panLogView (inactive)", output);
        }

        [Fact]
        public void TheSecondJackpotToggleBuys500()
        {
            string output = Sit().Do("toggle " + Game + "panRoomView/jackpotToggles/1 on", "notify buyjackpot@change", "await g_buyjackpot",
                Reply("g_buyjackpot", "{\"userId\":\"alice\",\"seatNo\":2,\"amount\":500}"), "print " + Game + "panRoomView/panBoughtJackpot").Output;
            Assert.Contains(">> sfs2x ext g_buyjackpot {\"isBuy\":true,\"amount\":500}", output);
            Assert.Contains("panBoughtJackpot: 500", output);
        }

        [Fact]
        public void StandingUpIsRefusedWhilePlayingAndSentAfterTheGame()
        {
            string output = Sit().Do(Reply("g_newgame", "{\"gameNo\":702,\"userIds\":[\"bob\",\"alice\",\"carol\"]}"),
                "click " + Game + "panMenuView/btnStandUp", Reply("g_finishgame", "{}"), "click " + Game + "panMenuView/btnStandUp", "await g_standup",
                Reply("g_standup", "{\"user\":\"alice\",\"seatNo\":2}"), "print " + Game + "players/2/txtUserId").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", output);
            Assert.Contains(">> sfs2x ext g_standup {}", output);
            Assert.DoesNotContain("txtUserId: alice", output);
        }

        [Fact]
        public void TheLobbyButtonLeavesTheRoomForTheLobby()
        {
            string output = Join().Do("click " + Game + "panMenuView/btnLobby", "wait 2").Output;
            Assert.Contains("-- sfs2x leave room 31 Room31", output);
            Assert.True(output.LastIndexOf("-- scene loaded scene_lobby") > output.IndexOf("-- sfs2x leave room"));
        }
    }
}
