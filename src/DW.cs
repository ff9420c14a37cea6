// Own logger DW (alias BELMEZA) with its Utils: log lines through Unity's Debug, web view, screen orientation, text helpers.
using UnityEngine;
using Frameworks.Casino;
using Valvanix;

public class DW
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void LogFormat(string format, params object[] args)
    {
        Debug.LogFormat(format, args);
    }

    public static void Warn(object message)
    {
        Debug.LogWarning(message);
    }

    public static void WarnFormat(string format, params object[] args)
    {
        Debug.LogWarningFormat(format, args);
    }

    public static void Error(object message)
    {
        Debug.LogError(message);
    }

    public static class Utils
    {
        private static readonly string[] Ranks = { "", "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
        private static readonly string[] Suits = { "", "s", "h", "c", "d" };

        public static string ConvertToCurrencyWithoutFloating(double amount)
        {
            return DWUtils.ConvertToCurrencyWithoutFloating(amount);
        }

        public static void OpenWebView(string url)
        {
            Log("[DW.Utils] OpenWebView " + url);
            UniWebView webView = new GameObject("UniWebView").AddComponent<UniWebView>();
            webView.Load(url);
            webView.Show();
        }

        public static void ForceSceneOrientation(ScreenOrientation orientation)
        {
            if (Screen.orientation != orientation)
                Screen.orientation = orientation;
        }

        // "As", "10h", "Kd": rank then suit letter, as the game logs print cards.
        public static string ConvertSTCardDataToString(STCard.STCardData card)
        {
            if (card == null)
                return string.Empty;
            int rank = (int)card.rank, suit = (int)card.suit;
            return (rank >= 0 && rank < Ranks.Length ? Ranks[rank] : "?") + (suit >= 0 && suit < Suits.Length ? Suits[suit] : "?");
        }

        public static string ConvertIntToOrdinal(int number)
        {
            if (number <= 0)
                return number.ToString();
            switch (number % 100)
            {
                case 11:
                case 12:
                case 13:
                    return number + "th";
            }
            switch (number % 10)
            {
                case 1:
                    return number + "st";
                case 2:
                    return number + "nd";
                case 3:
                    return number + "rd";
                default:
                    return number + "th";
            }
        }
    }
}

public class BELMEZA : DW
{
}
