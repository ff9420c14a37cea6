// Own table of the lobby's game ids: the localisation term of each game's name.
namespace Valvanix
{
    public static class DWGameType
    {
        private static readonly string[] LocalizeNames =
        {
            "", "GAME_TEXAS_HOLDEM", "GAME_DOMINOQQ", "GAME_CEME", "GAME_CEME_KELILING", "GAME_BLACKJACK", "GAME_CAPSA",
            "GAME_CASINO_WAR", "GAME_SAMGONG", "", "GAME_POKER_TOURNAMENT", "GAME_POKER_ALLIN", "GAME_SUPER_TEN",
            "GAME_OMAHA", "GAME_TEXAS_HOLDEM", "GAME_NIUNIU", "GAME_SUSUN", "GAME_QQ_SPIRIT", "GAME_POKER_DICE",
            "GAME_RAZZ", "GAME_DOMINO_KELILING"
        };

        public static string GetLocalizeName(int gameType)
        {
            return gameType > 0 && gameType < LocalizeNames.Length ? LocalizeNames[gameType] : string.Empty;
        }
    }
}
