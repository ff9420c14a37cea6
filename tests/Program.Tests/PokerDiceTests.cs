using Xunit;

namespace Program.Tests
{
    // Poker Dice (lobby game 18, scene_poker_dice): table 31 joined from the lobby; bob sits at seat 1, alice takes seat 2.
    public class PokerDiceTests
    {
        private const string Game = "scene_poker_dice/";
        private const string Ok = "click UIManage/General/MessageDialog/UIContent/Body/Buttons/btnOK_Center";
        private static string Reply(string cmd, string data)
        {
            return "server " + cmd + " {\"errorCode\":0,\"errorMessage\":\"\",\"data\":" + data + "}";
        }

        // Joins table 31; alicePlaying puts alice at seat 2 in a round already running (a rejoin), else she sits there.
        private static Script Join(bool alicePlaying)
        {
            string alice = alicePlaying ? ",{\"userId\":\"alice\",\"seatNo\":2,\"buyIn\":300000,\"isPlaying\":true,\"cards\":[4,4,4,1,5]}" : "";
            Script run = new Script().Do("http /cek_balance.php {\"data\":{\"balance\":500000,\"userOnline\":12,\"jackpot\":777000,\"tcoin\":0}}",
                "scene scene_lobby 18 alice", "wait 1", "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":31,"
                    + "\"roomName\":\"Dice Onyx\",\"maxPlayer\":6,\"totalPlayer\":1,\"minBet\":2000,\"maxBet\":40000,\"server\":\"dice.example:9933\","
                    + "\"zone\":\"pokerdice\",\"version\":\"SFS2X\"}]}",
                "notify lobby.roomtype@change", "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}",
                "notify lobby.roomlist@select 0 0", "await joinRoomByTableId", "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo",
                Reply("g_getinfo", "{\"tableName\":\"Dice Onyx\",\"minBuy\":20000,\"maxBuy\":400000,\"ante\":2000,\"gameNo\":500,\"betTime\":10,"
                    + "\"maxPlayer\":6,\"dealerButton\":1,\"isPlaying\":" + (alicePlaying ? "true" : "false") + ",\"minPlayerBalance\":20000,"
                    + "\"players\":[{\"userId\":\"bob\",\"seatNo\":1,\"buyIn\":150000,\"cards\":[]}" + alice + "],"
                    + "\"jackpotPrizeList\":{\"prize1\":100,\"prize2\":500,\"prize3\":1000},\"jackpotPayout\":{\"jpSixValvanix\":100}}"));
            if (!alicePlaying)
                run.Do("click " + Game + "players/2/btnSeat", "await g_sit", Reply("g_sit", "{\"userId\":\"alice\",\"seatNo\":2,\"buyIn\":300000,\"dices\":[]}"));
            return run;
        }

        [Fact]
        public void RoundGoesFromAnteThroughRollAndRerollToShowdown()
        {
            string o = Join(false).Do(Reply("g_startbet", "{\"time\":5}"), Reply("g_bet", "{\"totalBetAnount\":4000,\"players\":[{\"userId\":\"bob\","
                    + "\"seatNo\":1,\"betAmount\":2000},{\"userId\":\"alice\",\"seatNo\":2,\"betAmount\":2000}]}"), "print " + Game + "panRoomView/totalpotChipStack",
                "click " + Game + "panMenuView/btnStandUp", Ok,
                Reply("g_startgame", "{\"gameNo\":501,\"time\":20}"), Reply("g_rolldices", "{\"players\":[{\"userId\":\"bob\",\"seatNo\":1,\"handType\":2,"
                    + "\"dices\":[6,6,3,2,0]},{\"userId\":\"alice\",\"seatNo\":2,\"handType\":4,\"dices\":[4,4,4,1,5]}]}"), "wait 2",
                "print " + Game + "players/2/panPoint", Reply("g_rerollround", "{\"timer\":15}"), "toggle " + Game + "panCardView/toggles/3 on",
                "toggle " + Game + "panCardView/toggles/4 on", "click " + Game + "panCardView/btnRerollDiceCard", "await g_reroll",
                Reply("g_reroll", "{\"userId\":\"alice\",\"seatNo\":2,\"isReroll\":true,\"betAmount\":2000}"),
                Reply("g_rerolldices", "{\"players\":[{\"userId\":\"alice\",\"seatNo\":2,\"isReroll\":true,\"handType\":6,\"newDices\":[4,4,4,6,6]}]}"),
                "wait 2", "print " + Game + "players/2/panPoint", Reply("g_showdown", "{\"winners\":[{\"user\":\"alice\",\"seatNo\":2,\"winAmount\":5700,"
                    + "\"feeAmount\":300,\"cards\":[4,4,4,6,6]}],\"losers\":[{\"user\":\"bob\",\"seatNo\":1,\"loseAmount\":2000,\"cards\":[6,6,3,2,0]}]}"),
                "wait 1", "print " + Game + "players/1", "print " + Game + "players/2/txtWin", Reply("g_finishgame", "{}"), Reply("g_clear", "{}")).Output;
            Assert.Contains(">> sfs2x ext g_sit {\"seatNo\":2}", o);
            Assert.Contains("totalpotChipStack: 4,000", o);
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", o);
            Assert.DoesNotContain("g_standup", o);
            Assert.Contains("panPoint: 4", o);
            Assert.Contains(">> sfs2x ext g_reroll {\"isReroll\":true,\"rerollIndexes\":[3,4]}", o);
            Assert.Contains("panPoint: 6", o);
            Assert.Contains("txtWin: + 5,700<color=#FBFD43FF>(300)</color>", o);
            Assert.Contains("  txtBalance: 148,000", o);
            Assert.Contains("  panChipWin (inactive)", o); // the loser's seat shows no amount (ShowWinLose only shows wins)
        }

        [Fact]
        public void StandingUpIsRefusedWhilePlayingThenFreesTheSeat()
        {
            string o = Join(true).Do("click " + Game + "panMenuView/btnStandUp", Ok, Reply("g_finishgame", "{}"),
                "click " + Game + "panMenuView/btnStandUp", "await g_standup", Reply("g_standup", "{\"user\":\"alice\",\"seatNo\":2}"),
                "print " + Game + "players/2/panSeatView").Output;
            Assert.Contains("-- dialog MessageDialog:  | You cannot leave during a game.", o);
            Assert.Contains(">> sfs2x ext g_standup {}", o);
            Assert.Contains("panSeatView\n", o.Replace("\r", ""));
        }

        [Fact]
        public void ChatIsSentAndShownInTheBubbleAndTheLog()
        {
            string o = Join(false).Do("type " + Game + "panChatView/inputChat hello dice", "await g_chat",
                Reply("g_chat", "{\"seatNo\":2,\"userId\":\"alice\",\"message\":\"hello dice\"}"), "print " + Game + "players/2/panBubbleChat",
                "notify log@click", "print " + Game + "panLogView").Output;
            Assert.Contains(">> sfs2x ext g_chat {\"message\":\"hello dice\"}", o);
            Assert.Contains("panBubbleChat: hello dice", o);
            Assert.Contains("logPrefab(Clone): <color=#0B8DFA>alice</color> sits down", o);
            Assert.Contains("logPrefab(Clone): <color=#0B8DFA>alice</color>: hello dice", o);
        }

        [Fact]
        public void StickerIsPickedAndSent()
        {
            string o = Join(false).Do("notify menu_Emoticon@click", "notify sticker@click finch_4", "await g_emoji",
                Reply("g_emoji", "{\"seatNo\":2,\"userId\":\"alice\",\"emo\":\"finch_4\"}")).Output;
            Assert.Contains(">> sfs2x ext g_emoji {\"emo\":\"finch_4\"}", o);
        }

        [Fact]
        public void JackpotIsBoughtAndShown()
        {
            string o = Join(false).Do("toggle " + Game + "panRoomView/jackpotToggles/1 on", "notify buyjackpot@change", "await g_buyjackpot",
                Reply("g_buyjackpotsuccess", "{\"userId\":\"alice\",\"seatNo\":2,\"amount\":500}"), "print " + Game + "panRoomView/panBoughtJackpot").Output;
            Assert.Contains(">> sfs2x ext g_buyjackpot {\"isBuy\":true,\"amount\":500}", o);
            Assert.Contains("panBoughtJackpot: Buy jackpot: 500", o);
        }

        [Fact]
        public void LeavingGoesBackToTheLobby()
        {
            string o = Join(false).Do("click " + Game + "panMenuView/btnLobby", "wait 1").Output;
            Assert.Contains("-- sfs2x leave room 31 Room31", o);
            Assert.Contains("-- scene loaded scene_lobby", o);
        }

        [Fact]
        public void BalanceAfterStandingUpIsShown()
        {
            string o = Join(false).Do("click " + Game + "panMenuView/btnStandUp", "await g_standup", Reply("g_standup", "{\"user\":\"alice\",\"seatNo\":2}"),
                Reply("g_balance", "{\"balance\":777000}"), "wait 1", "print " + Game + "panRoomView/txtBalance").Output;
            Assert.DoesNotContain("Exception", o);
            Assert.Contains("txtBalance: 777,000", o);
        }
    }
}
