using Xunit;

namespace Program.Tests
{
    // Poker NiuNiu: no lobby entry (lobby game 15 opens the other NiuNiu), so the NiuNiu lobby connects and joins,
    // then the host opens scene_poker_niuniu on that connection (examples/Host/scripts/pokerniuniu.txt).
    public class PokerNiuNiuTests
    {
        const string Game = "scene_poker_niuniu/";

        static string Reply(string cmd, string data)
        {
            return "server " + cmd + " {\"errorCode\":0,\"data\":" + data + "}";
        }

        // seated at 2 with 3000, bob (seat 1) banker, x3 chosen, 300 bet, five cards dealt
        static Script Dealt()
        {
            return new Script().Do(
                "http /cek_balance.php {\"data\":{\"balance\":50000,\"userOnline\":1,\"jackpot\":0,\"tcoin\":0}}", "scene scene_lobby 15 alice", "wait 1",
                "http /lobby/table.php {\"errCode\":0,\"message\":\"\",\"tables\":[{\"roomId\":21,\"roomName\":\"Niu Gold\",\"maxPlayer\":5,\"minBet\":1000,\"maxBet\":10000,\"server\":\"127.0.0.1:9933\",\"zone\":\"niuniu\",\"version\":\"SFS2X\"}]}",
                "notify lobby.roomtype@change", "http /check_activeplayer.php {\"active\":1,\"errCode\":0,\"message\":\"\"}",
                "wait 1", "type scene_lobby/inputSearchTable Niu Gold", "notify lobby.findroom@change", "wait 1",
                "notify lobby.roomlist@select row 0", "await joinRoomByTableId", "server joinRoomByTableId {\"errorCode\":0}", "await g_getinfo",
                "scene scene_poker_niuniu", "await g_getinfo",
                Reply("g_getinfo", "{\"tableName\":\"Niu Gold\",\"minBuy\":1000,\"maxBuy\":10000,\"ante\":100,\"maxPlayer\":5,\"gameNo\":40,\"players\":[{\"seatNo\":1,\"userId\":\"bob\",\"buyIn\":5000,\"balance\":9000}]}"),
                "notify seat@click 2", "type " + Game + "m_cashDialogView/inputChipAmount 3000", "click " + Game + "m_cashDialogView/submitButton", "await g_sit",
                Reply("g_sit", "{\"seatNo\":2,\"userId\":\"alice\",\"buyIn\":3000,\"balance\":47000}"),
                Reply("g_startgame", "{\"gameNo\":41,\"seats\":[1,2]}"), Reply("g_dealerbuttonchange", "{\"seatNo\":1}"),
                Reply("g_askmultiplier", "{\"multipliers\":[1,2,3,5],\"time\":8}"), "click " + Game + "m_multiplierDialog/btnMultiplier/2", "await g_multiplier",
                Reply("g_multiplier", "{\"seatNo\":2,\"multiplier\":3}"), Reply("g_startbet", "{\"time\":8}"), "notify action.Bet@click", "await g_bet",
                Reply("g_bet", "{\"seatNo\":2,\"amount\":300,\"buyIn\":2700}"),
                Reply("g_dealhole", "{\"seatNo\":2,\"cards\":[100004,200006,300010,400013,100007],\"time\":15}"), "wait 3");
        }

        [Fact]
        public void RoundSendsBuyInMultiplierBetAndPickThenShowsTheHandValueAndKeepsItsCapture()
        {
            string output = Dealt().Do("click " + Game + "m_sortCardView/spCards/0", "click " + Game + "m_sortCardView/spCards/1",
                "click " + Game + "m_sortCardView/spCards/2", "click " + Game + "m_sortCardView/btnSubmit", "await g_arrange",
                Reply("g_showdown", "{\"results\":[{\"seatNo\":2,\"cards\":[100004,200006,300010,400013,100007],\"handType\":3,\"handName\":\"NIU 10\",\"winAmount\":570,\"feeAmount\":30,\"buyIn\":3270}]}"),
                "print " + Game + "Players/1", Reply("g_finishgame", "{}"), "notify menu_History@click", "wait 1", "print " + Game + "m_historyDialogView").Output;
            Assert.Contains(">> sfs2x ext joinRoomByTableId {\"tableId\":21}", output);
            Assert.Contains(">> sfs2x ext g_sit {\"seatNo\":2,\"buyIn\":3000}", output);
            Assert.Contains(">> sfs2x ext g_multiplier {\"multiplier\":3}", output);
            Assert.Contains(">> sfs2x ext g_bet {\"amount\":300}", output);
            Assert.Contains(">> sfs2x ext g_arrange {\"cards\":[100004,200006,300010,400013,100007]}", output);
            Assert.Contains("m_handCardValue: NIU 10", output);
            Assert.Contains("m_multiplier: x3", output);
            Assert.Contains("m_content\n    m_capturePrefab(Clone)", output.Replace("\r", ""));
        }

        [Fact]
        public void PickNotSummingToTenIsRefused()
        {
            string output = Dealt().Do("click " + Game + "m_sortCardView/spCards/0", "click " + Game + "m_sortCardView/spCards/1",
                "click " + Game + "m_sortCardView/spCards/4", "click " + Game + "m_sortCardView/btnSubmit", "wait 1").Output;
            Assert.Contains("Please, Select total point 10 , 20 or 30", output);
            Assert.DoesNotContain(">> sfs2x ext g_arrange", output);
        }

        [Fact]
        public void ChatAndStickerAreSentAndShown()
        {
            string output = Dealt().Do("notify menu_Chat@confirmed gg", "await g_chat", Reply("g_chat", "{\"seatNo\":2,\"message\":\"gg\"}"),
                "notify sticker@click finch_1", "await g_emoji", Reply("g_emoji", "{\"seatNo\":2,\"emo\":\"finch_1\"}"),
                "print " + Game + "Players/1/m_bubbleLabel", "print " + Game + "Players/1/m_sticker", "wait 2", "print " + Game + "Players/1/m_sticker").Output;
            Assert.Contains(">> sfs2x ext g_chat {\"message\":\"gg\"}", output);
            Assert.Contains("m_bubbleLabel: gg", output);
            Assert.Contains(">> sfs2x ext g_emoji {\"emo\":\"finch_1\"}", output);
            Assert.Contains("\nm_sticker\nm_sticker (inactive)\n", output); // shown, then hidden when its clip ends
        }

        [Fact]
        public void StandUpAndLeaveAreRefusedWhilePlayingThenAllowed()
        {
            string output = Dealt().Do("notify menu_StandUp@click", "notify menu_ExitToLobby@click",
                Reply("g_finishgame", "{}"), "notify menu_StandUp@click", "await g_standup").Output;
            Assert.Contains("You cannot leave during a game.", output);
            Assert.Contains(">> sfs2x ext g_standup {}", output);
        }
    }
}
