using Xunit;

namespace Program.Tests
{
    // Domino Keliling (lobby game 20): a table joined from the lobby, a round against the dealer, then the table's std jobs.
    public class DominoKelilingTests
    {
        private const string Root = "scene_domino_keliling/";
        // Joins table 7 of game 20 from the lobby, gets the table (dealer "bandar" on seat 0, "budi" on 5) and sits on seat 3.
        private static readonly string[] Seated =
        {
            "scene scene_lobby 20 dkuser",
            "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":7,\"roomName\":\"Domino 1\",\"maxPlayer\":8,\"totalPlayer\":2,"
                + "\"minBuy\":1000,\"maxBuy\":100000,\"server\":\"dk.example:9933\",\"zone\":\"dominoqqdealer\",\"version\":\"SFS2X\"}]}",
            "notify lobby.roomtype@change",
            "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}",
            "notify lobby.roomlist@select 0 0",
            "await joinRoomByTableId",
            "server joinRoomByTableId {\"errorCode\":0}",
            "await g_getinfo",
            "server g_getinfo {\"errorCode\":0,\"data\":{\"tableName\":\"Domino 1\",\"minBuy\":1000,\"maxBuy\":100000,\"gameNo\":11,\"maxPlayer\":8,\"dealerButton\":0,"
                + "\"players\":[{\"userId\":\"bandar\",\"seatNo\":0,\"buyIn\":500000},{\"userId\":\"budi\",\"seatNo\":5,\"buyIn\":80000}],\"jackpotPrizeList\":{},\"jackpotPayout\":{}}}",
            "click " + Root + "players/3/btnSeat",
            "await g_sit",
            "server g_sit {\"errorCode\":0,\"data\":{\"userId\":\"dkuser\",\"seatNo\":3,\"buyIn\":200000}}",
        };

        // Buys the 500 jackpot, bets 10,000, is dealt [6|4][3|3][5|2][1|1] (hands 6 and 9) and the game starts.
        private static readonly string[] Dealt =
        {
            "toggle " + Root + "panRoomView/jackpotToggles/1 on",
            "notify buyjackpot@change",
            "await g_buyjackpot",
            "server g_buyjackpotsuccess {\"errorCode\":0,\"data\":{\"userId\":\"dkuser\",\"seatNo\":3,\"amount\":500}}",
            "server g_startbet {\"errorCode\":0,\"data\":{\"time\":10}}",
            "click " + Root + "panBetView/betButtons/1",
            "click " + Root + "panBetView/betButtons/1",
            "click " + Root + "panBetView/btnConfirmBet",
            "await g_bet",
            "server g_bet {\"errorCode\":0,\"data\":{\"user\":\"dkuser\",\"seatNo\":3,\"amount\":10000}}",
            "server g_dealcards {\"errorCode\":0,\"data\":{\"players\":[{\"userId\":\"bandar\",\"seatNo\":0},{\"userId\":\"dkuser\",\"seatNo\":3},{\"userId\":\"budi\",\"seatNo\":5}]}}",
            "server g_dealhole {\"errorCode\":0,\"data\":{\"userId\":\"dkuser\",\"seatNo\":3,\"cards\":[600004,300003,500002,100001]}}",
            "server g_startgame {\"errorCode\":0,\"data\":{\"gameNo\":12,\"time\":15}}",
            "wait 2",
        };

        private static Script Sit(params string[][] parts)
        {
            Script run = new Script().Do(Seated);
            foreach (string[] part in parts)
                run.Do(part);
            return run;
        }

        [Fact]
        public void RoundShowsTwoPointsPerHandThenTheWinnerAndTheLoser()
        {
            string output = Sit(Dealt).Do(
                "click " + Root + "panCardView/meCardsBtn/0",
                "click " + Root + "panCardView/btnOpenCard",
                "await g_opencard",
                "server g_opencard {\"errorCode\":0,\"data\":{\"userId\":\"dkuser\",\"seatNo\":3,\"cards\":[600004,300003,500002,100001]}}",
                "server g_opencard {\"errorCode\":0,\"data\":{\"userId\":\"bandar\",\"seatNo\":0,\"cards\":[200001,400003,600006,0]}}",
                "wait 1",
                "print " + Root + "players/3/panPoint",
                "print " + Root + "players/0/panPoint",
                "server g_showdown {\"errorCode\":0,\"data\":{\"winners\":[{\"user\":\"dkuser\",\"seatNo\":3,\"winAmount\":9500,\"feeAmount\":500,\"cards\":[]}],"
                    + "\"losers\":[{\"user\":\"budi\",\"seatNo\":5,\"loseAmount\":20000}],\"dealer\":{\"user\":\"bandar\",\"seatNo\":0,\"winLoseAmount\":10500,\"cards\":[]}}}",
                "wait 2",
                "print " + Root + "players/3/txtWin",
                "print " + Root + "players/5/txtWin",
                "print " + Root + "players/3/txtBalance", "print " + Root + "panRoomView/panBoughtJackpot").Output;
            Assert.Contains(">> sfs2x ext g_buyjackpot {\"isBuy\":true,\"amount\":500}", output);
            Assert.Contains("Buy jackpot: 500", output);
            Assert.Contains(">> sfs2x ext g_bet {\"bet_amount\":10000}", output);
            Assert.Contains(">> sfs2x ext g_opencard {}", output);
            Assert.Contains("panPoint\n  0: 6\n  1: 9\n", output);
            Assert.Contains("panPoint\n  0: 0\n  1: 2\n", output);
            Assert.Contains("txtWin: + 9,500<color=#FBFD43FF>(500)</color>", output);
            Assert.Contains("txtWin: - 20,000", output);
            Assert.Contains("txtBalance: 209,000", output);
        }

        [Fact]
        public void BetBelowTheTableMinimumIsRefused()
        {
            string output = Sit().Do("server g_startbet {\"errorCode\":0,\"data\":{\"time\":10}}", "click " + Root + "panBetView/btnConfirmBet", "wait 1").Output;
            Assert.Contains("-- dialog MessageDialog:  | The bet is under the minimum bet.", output);
            Assert.DoesNotContain(">> sfs2x ext g_bet", output);
        }

        [Fact]
        public void ChatIsSentAndShownInTheSeatBubbleAndTheLog()
        {
            string output = Sit().Do("type " + Root + "panChatView/inputChat halo semua", "await g_chat",
                "server g_chat {\"errorCode\":0,\"data\":{\"seatNo\":3,\"userId\":\"dkuser\",\"message\":\"halo semua\"}}",
                "print " + Root + "players/3/panBubbleChat", "print " + Root + "panLogView/chatLogContent").Output;
            Assert.Contains(">> sfs2x ext g_chat {\"message\":\"halo semua\"}", output);
            Assert.Contains("panBubbleChat: halo semua", output);
            Assert.Contains("<color=#FAF30B>dkuser</color>: halo semua", output);
        }

        [Fact]
        public void StickerIsSentAndShownOnTheSendersSeat()
        {
            string output = Sit().Do("notify menu_Emoticon@click", "notify sticker@click finch_3", "await g_emoji",
                "server g_emoji {\"errorCode\":0,\"data\":{\"seatNo\":5,\"userId\":\"budi\",\"emo\":\"finch_3\"}}").Output;
            Assert.Contains(">> sfs2x ext g_emoji {\"emo\":\"finch_3\"}", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void GameLogAndHistoryAreShown()
        {
            string output = Sit(Dealt).Do("notify log@click", "print " + Root + "panLogView/gameLogContent",
                "click " + Root + "panMenuView/btnHistory", "print " + Root + "panHistoryView/m_dialogView").Output;
            Assert.Contains("<color=#FAF30B>dkuser</color> bets 10000", output);
            Assert.Contains("<color=#FFCE00>The game starts</color>", output);
            Assert.Contains("\nm_dialogView\n", output);
        }

        [Fact]
        public void StandUpFreesTheSeat()
        {
            string output = Sit().Do("click " + Root + "panMenuView/btnStandUp", "await g_standup",
                "server g_standup {\"errorCode\":0,\"data\":{\"user\":\"dkuser\",\"seatNo\":3}}", "print " + Root + "players/3/txtUserId").Output;
            Assert.Contains(">> sfs2x ext g_standup {}", output);
            Assert.Contains("\ntxtUserId\n", output);
        }

        [Fact]
        public void LeavingIsRefusedWhilePlayingThenGoesBackToTheLobby()
        {
            string output = Sit(Dealt).Do("click " + Root + "panMenuView/btnLobby", "wait 1",
                "click UIManage/General/MessageDialog/UIContent/Body/Buttons/btnOK_Center",
                "server g_finishgame {\"errorCode\":0,\"data\":{}}", "click " + Root + "panMenuView/btnLobby", "wait 2").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", output);
            Assert.Contains("-- scene loaded scene_lobby", output.Substring(output.IndexOf("-- sfs2x leave room 7")));
        }
    }
}
