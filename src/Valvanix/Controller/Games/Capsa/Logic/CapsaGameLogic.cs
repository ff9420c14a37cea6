/*
 * Sorts Capsa cards by rank or suit, in ascending or descending order. sortCards copies the input
 * list into an array and sorts that array with a CapsaCardComparer built from a numeric type code.
 * It returns the result as a new list, so the caller's list keeps its order. The comparer puts Ace
 * above other ranks by treating it as 14.
 */
using System.Collections.Generic;
using Frameworks.Casino;
using CodeLib.Base.Collections;
using UnityEngine;

namespace Valvanix.Controller.Games.Capsa.Logic
{
    public class CapsaGameLogic
    {
        /// <summary>
        /// These delegates compare raw enum values, so unlike CapsaCardComparer they do not lift
        /// Ace to 14.
        /// </summary>
        public static System.Func<STCard, STCard, int> SORT_BY_RANK_ASC = (a, b) => (int)a.Rank - (int)b.Rank;
        public static System.Func<STCard, STCard, int> SORT_BY_RANK_DES = (a, b) => (int)b.Rank - (int)a.Rank;
        public static System.Func<STCard, STCard, int> SORT_BY_SUIT_ASC = (a, b) => (int)a.Suit - (int)b.Suit;
        public static System.Func<STCard, STCard, int> SORT_BY_SUIT_DES = (a, b) => (int)b.Suit - (int)a.Suit;
        public static List<STCard> sortCards(
            List<STCard> inCards,
            int type
            )
        {
            STCard[] lst = new STCard[inCards.Count];
            for (var i = 0; i < inCards.Count; i++)
            {
                lst[i] = inCards[i];
            }

            // Array covariance lets the same STCard array be passed as object[], so sorting
            // objectArray reorders lst in place before lst is wrapped in the returned list.
            object[] objectArray = lst;
            SorterObjectArray.Sort(objectArray, new CapsaCardComparer(type));

            return new List<STCard>(lst);
        }
    }

    public class CapsaCardComparer : IComparer
    {
        public const int SORT_BY_RANK_ASC = 1;
        public const int SORT_BY_RANK_DES = 2;
        public const int SORT_BY_SUIT_ASC = 3;
        public const int SORT_BY_SUIT_DES = 4;
        public int type = SORT_BY_RANK_ASC;

        public CapsaCardComparer(int type)
        {
            this.type = type;
        }

        public int Compare(object x, object y)
        {
            STCard xstCard = (STCard)x;
            STCard ystCard = (STCard)y;
            // Ace becomes 14, so under rank ordering it sorts after every rank whose enum value is
            // below 14.
            int xRank = xstCard.Rank == STCard.STCardRank.Ace ? 14 : (int)xstCard.Rank;
            int yRank = ystCard.Rank == STCard.STCardRank.Ace ? 14 : (int)ystCard.Rank;
            int xSuit = (int)xstCard.Suit;
            int ySuit = (int)ystCard.Suit;

            switch (type)
            {
                case SORT_BY_RANK_ASC:
                    return (int)xRank - (int)yRank;
                case SORT_BY_RANK_DES:
                    return (int)yRank - (int)xRank;
                case SORT_BY_SUIT_ASC:
                    return (int)xSuit - (int)ySuit;
                case SORT_BY_SUIT_DES:
                    return (int)ySuit - (int)xSuit;
                // Any type code other than 1 to 4 falls back to ascending rank.
                default:
                    return (int)xRank - (int)yRank;
            }
        }
    }
}
