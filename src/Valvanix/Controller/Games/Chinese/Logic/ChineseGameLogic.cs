/*
 * Static helpers for the Chinese poker table. They sort card lists through ChineseCardComparer,
 * convert showdown stages between integers and the enum, and turn server keys for jackpots, stages
 * and naturals into localized text via DWLocalizationManager. sortCards copies the input into a
 * new array, sorts that array and returns a new list, so the caller's list keeps its order. The
 * two stage converters are matching switch tables for the values 0–7, with None as the fallback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using CodeLib.Base.Collections;
using Valvanix.Controller.Games.Chinese.Controller;
using Valvanix.Manager;
using Frameworks.Casino;

namespace Valvanix.Controller.Games.Chinese.Logic
{
	public class ChineseGameLogic{
		public enum ShowdownStage
		{
			NaturalRoyalty = 0,
			MisSet = 1,
			BackSetting = 2,
			MiddleSetting = 3,
			FrontSetting = 4,
			Scooped = 5,
			AllScooped = 6,
			Aces = 7,
			None = 8
		}
		/// <summary>
		/// These delegates subtract the raw Rank or Suit enum values and skip the Ace-to-14 mapping
		/// that ChineseCardComparer applies.
		/// </summary>
		public static System.Func<STCard, STCard, int> SORT_BY_RANK_ASC = (a, b) => (int)a.Rank - (int)b.Rank;
		public static System.Func<STCard, STCard, int> SORT_BY_RANK_DES = (a, b) => (int)b.Rank - (int)a.Rank;
		public static System.Func<STCard, STCard, int> SORT_BY_SUIT_ASC = (a, b) => (int)a.Suit - (int)b.Suit;
		public static System.Func<STCard, STCard, int> SORT_BY_SUIT_DES = (a, b) => (int)b.Suit - (int)a.Suit;

		/// <summary>
		/// type takes the ChineseCardComparer constants 1–4, and any other value sorts by ascending
		/// rank. An empty list gives an empty new list.
		/// </summary>
		public static List<STCard> sortCards(List<STCard> inCards, int type)
		{
			STCard[] arrayResult = new STCard[inCards.Count];

			for (int i = 0; i < inCards.Count; ++i)
			{
				arrayResult[i] = inCards[i];
			}

			// Array covariance makes this an object[] view of the same array, so sorting it
			// reorders arrayResult, which the returned list is built from.
			object[] arrayResultObject = arrayResult;
			SorterObjectArray.Sort(arrayResultObject, new ChineseCardComparer(type));
			return new List<STCard>(arrayResult);
		}
		/// <summary>
		/// For example, 3 gives MiddleSetting, and any number outside 0–7, such as -1 or 8, gives
		/// None.
		/// </summary>
		public static ShowdownStage convertStageNumberToEnum(int stage)
		{
			switch (stage)
			{
				case 0:
					return ShowdownStage.NaturalRoyalty;
				case 1:
					return ShowdownStage.MisSet;
				case 2:
					return ShowdownStage.BackSetting;
				case 3:
					return ShowdownStage.MiddleSetting;
				case 4:
					return ShowdownStage.FrontSetting;
				case 5:
					return ShowdownStage.Scooped;
				case 6:
					return ShowdownStage.AllScooped;
				case 7:
					return ShowdownStage.Aces;
				default :
					return ShowdownStage.None;
			}
		}
		/// <summary>
		/// The numbers match the enum's declared values except None, which gives -1 instead of 8.
		/// convertStageNumberToEnum(-1) still gives back None.
		/// </summary>
		public static int convertStageEnumToNumber(ShowdownStage stage)
		{
			switch (stage)
			{
				case ShowdownStage.NaturalRoyalty:
					return 0;
				case ShowdownStage.MisSet:
					return 1;
				case ShowdownStage.BackSetting:
					return 2;
				case ShowdownStage.MiddleSetting:
					return 3;
				case ShowdownStage.FrontSetting:
					return 4;
				case ShowdownStage.Scooped:
					return 5;
				case ShowdownStage.AllScooped:
					return 6;
				case ShowdownStage.Aces:
					return 7;
				default:
					return -1;
			}
		}
		/// <summary>
		/// Only the three known keys are localized. Any other name comes back unchanged, and a null
		/// name matches no case and returns null.
		/// </summary>
		public static string getJackpotPrizeName(string jackpotName)
		{
			string jackpotNameLower = jackpotName;
			switch (jackpotName)
			{
				case "DRAGON":
					jackpotNameLower = DWLocalizationManager.GetString("DRAGON");
					break;
				case "STRAIGHT_FLUSH":
					jackpotNameLower = DWLocalizationManager.GetString("POKER_JACKPOT_STRAIGHT_FLUSH");
					break;
				case "ROYAL_FLUSH":
					jackpotNameLower = DWLocalizationManager.GetString("POKER_JACKPOT_ROYAL_FLUSH");
					break;
			}
			return jackpotNameLower;
		}
		/// <summary>
		/// Aces and None have no case here, so they return the initial empty value instead of
		/// localized text.
		/// </summary>
		public static string getShowdownStageName(ShowdownStage stage)
		{
			string stageName = "";
			switch (stage)
			{
				case ShowdownStage.MisSet:
					stageName = DWLocalizationManager.GetString("S_MISSET");
					break;
				case ShowdownStage.NaturalRoyalty:
					stageName = DWLocalizationManager.GetString("S_NATURAL");
					break;
				case ShowdownStage.BackSetting:
					stageName = DWLocalizationManager.GetString("S_BACK");
					break;
				case ShowdownStage.MiddleSetting:
					stageName = DWLocalizationManager.GetString("S_MIDDLE");
					break;
				case ShowdownStage.FrontSetting:
					stageName = DWLocalizationManager.GetString("S_FRONT");
					break;
				case ShowdownStage.Scooped:
					stageName = DWLocalizationManager.GetString("S_SCOOP");
					break;
				case ShowdownStage.AllScooped:
					stageName = DWLocalizationManager.GetString("S_HOMERUN");
					break;
			}
			return stageName;
		}
		public static string getNaturalNameByString(string natural)
		{
			// The input is upper-cased before matching, so matching ignores case. An unmatched
			// name comes back upper-cased rather than as passed, and a null input throws at
			// ToUpper.
			string naturalLower = natural.ToUpper();
			switch (naturalLower)
			{
				case "ALLBROADWAYCARDS":
					naturalLower = DWLocalizationManager.GetString("ALL_BROADWAY");
					break;
				case "THREESTRAIGTFLUSH":
					naturalLower = DWLocalizationManager.GetString("3_STRAIGHT_FLUSH");
					break;
				case "THREEFOUROFAKIND":
					naturalLower = DWLocalizationManager.GetString("3_QUADS");
					break;
				case "ALLHIGHCARDS":
					naturalLower = DWLocalizationManager.GetString("ALL_HIGH");
					break;
				case "ALLLOWCARDS":
					naturalLower = DWLocalizationManager.GetString("ALL_LOW");
					break;
				case "FULLCOLORED":
					naturalLower = DWLocalizationManager.GetString("FULL_COLORED");
					break;
				case "FOURTHREEOFAKIND":
					naturalLower = DWLocalizationManager.GetString("4_TRIPLES");
					break;
				case "SIXPAIRS":
					naturalLower = DWLocalizationManager.GetString("SIX_PAIRS");
					break;
				case "THREESTRAIGHT":
					naturalLower = DWLocalizationManager.GetString("THREE_STRAIGHT");
					break;
				case "THREEFLUSH":
					naturalLower = DWLocalizationManager.GetString("THREE_FLUSH");
					break;
				case "NOPICTURECARDS":
					naturalLower = DWLocalizationManager.GetString("NO_BROADWAY");
					break;
			}
			return naturalLower;
		}
	}

	/// <summary>
	/// Orders cards for sortCards. Ace counts as 14 instead of its enum value in both rank orders,
	/// and suit orders use the raw Suit value. Equal keys compare as 0, so SorterObjectArray
	/// decides how tied cards end up ordered.
	/// </summary>
	public class ChineseCardComparer : CodeLib.Base.Collections.IComparer
	{
		public const int SORT_BY_RANK_ASC = 1;
		public const int SORT_BY_RANK_DES = 2;
		public const int SORT_BY_SUIT_ASC = 3;
		public const int SORT_BY_SUIT_DES = 4;
		public int type = SORT_BY_RANK_ASC;
		public ChineseCardComparer(int type)
		{
			this.type = type;
		}
		public int Compare(object x, object y)
		{
			// Elements that are not STCard fail these casts, so only STCard lists should reach
			// this comparer.
			STCard card1 = (STCard)x;
			STCard card2 = (STCard)y;
			// For example, with SORT_BY_RANK_DES an Ace against a card of rank 10 gives 10 - 14 =
			// -4, so the Ace sorts first.
			int card1rank = (card1.Rank == STCard.STCardRank.Ace) ? 14 : (int)card1.Rank;
			int card2rank = (card2.Rank == STCard.STCardRank.Ace) ? 14 : (int)card2.Rank;
			int card1suit = (int)card1.Suit;
			int card2suit = (int)card2.Suit;
			switch (this.type)
			{
				case SORT_BY_RANK_ASC:
                    return card1rank - card2rank;
                case SORT_BY_RANK_DES:
                    return card2rank - card1rank;
                case SORT_BY_SUIT_ASC:
                    return card1suit - card2suit;
                case SORT_BY_SUIT_DES:
                    return card2suit - card1suit;
                // An unknown type value sorts the same way as ascending rank.
                default:
                    return card1rank - card2rank;
			}
		}
	}
}
