// Own NiuNiu rules shared by the views and the network: the shown name of a jackpot prize.
using Valvanix.Manager;

namespace Valvanix.Controller.Games.NiuNiu.Logic
{
    public static class NiuNiuGameLogic
    {
        // The prizes are the hands of the jackpot payout list (g_getinfo jackpotPayout).
        public static string GetJackpotPrizeName(string prizeName)
        {
            switch (prizeName)
            {
                case "ROYAL_FLUSH":
                case "STRAIGHT_FLUSH":
                case "BULL_BULL_FLUSH":
                case "FOUR_OF_A_KIND":
                case "FULL_HOUSE":
                case "TWO_BULL_BULL":
                    return DWLocalizationManager.GetString("POKER_JACKPOT_" + prizeName);
            }
            return DWLocalizationManager.GetString(prizeName);
        }
    }
}
