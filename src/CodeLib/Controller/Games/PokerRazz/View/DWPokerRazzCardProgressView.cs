/*
 * Shows how strong a poker hand is as a progress bar fill and a localized hand name.
 * UpdateCardRankProgress either clears both widgets when given the -999 value or passes the hand
 * type to Solver. Solver maps hand types 0 to 10 to a localization key and a short description
 * built from the leading cards' ranks. The fill is the hand type divided by ten and is tweened up
 * from zero. GetCardRank returns the same Solver result to callers without touching the UI.
 * InitTrans must run first, because it resolves the Image and Text references that the update path
 * writes to.
 */
using Valvanix;
using Valvanix.Manager;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using System;
using Frameworks.MVC;
using static Frameworks.Casino.STCard;
#pragma warning disable
namespace CodeLib.Controller.Games.PokerRazz.View
{
    public class DWPokerRazzCardProgressView : UnityTransform
    {
        public Image m_progress;
        /// <summary>
        /// Handle of the most recent fill animation started by TweenRank.
        /// </summary>
        public Tween m_timerTween;
        public Text m_rankValue;
        public DWPokerRazzCardProgressView(Transform _transform) : base(_transform)
        {
        }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            // Widgets are looked up by name in the container on this transform, so the names must
            // match entries serialized there.
            var container = _transform.GetComponent<ViewSerializableContainer>();
            m_progress = container.GetItemComponent<Image>("m_progress");
            m_rankValue = container.GetItemComponent<Text>("m_rankValue");
        }


        /// <summary>
        /// Both parameters have defaults, so a bare call clears the bar and label: -999 stands for
        /// "no hand" and returns before Solver is reached.
        /// </summary>
        public void UpdateCardRankProgress(int _handType = -999, STCardData[] _cards = null)
        {
            if (_handType == -999)
            {
                if (m_progress) m_progress.fillAmount = 0;
                if (m_rankValue) m_rankValue.text = string.Empty;
                return;
            }
            // Each helper calls Solver on its own, so the hand is evaluated twice per update; both
            // get the same inputs and therefore matching results.
            _OnCalculateHandType(_handType, _cards);
            _OnCalculateHandDescribe(_handType, _cards);
        }

        /// <summary>
        /// Lookup only, with no side effects on the bar or label, for callers that need the name or
        /// rank without updating the view.
        /// </summary>
        public CardRankResult GetCardRank(int _handType, STCardData[] _cards = null)
        {
            CardRankResult result = Solver(_handType, _cards);
            return result;
        }

        [Serializable]
        public class CardRankResult
        {
            /// <summary>
            /// A suffix such as ", K High" with a leading comma for most hands, the same key as
            /// name for the three straight-flush levels, or empty when the cards are missing.
            /// </summary>
            public string descr;
            /// <summary>
            /// Localization key for the hand type; empty for unknown types.
            /// </summary>
            public string name;
            /// <summary>
            /// Copied straight from the hand type, including out-of-range values.
            /// </summary>
            public int rank;
        }

        #region SHOW HIGH CARD
        private void _OnCalculateHandDescribe(int _handType, STCardData[] _cards = null)
        {
            CardRankResult result = Solver(_handType, _cards);
            // Only the localized name is displayed; descr is not used by the view. An unknown hand
            // type passes an empty key to the localization lookup.
            m_rankValue.text = DWLocalizationManager.GetString(result.name);
        }
        #endregion
        private void _OnCalculateHandType(int _handType, STCardData[] _cards = null)
        {
            CardRankResult result = Solver(_handType, _cards);

            // Maps hand types 0–10 onto a fill of 0.0–1.0. For example, a flush (5) fills half the
            // bar and a super royal flush (10) fills it completely.
            float rank = (float)result.rank / 10;

            TweenRank(rank);
            DW.Log("RANK: " + result.rank);
        }

        private void TweenRank(float value, float timeAction = 1.0f)
        {
            if (m_progress)
            {
                // Reset to empty so that every update animates up from zero rather than from the
                // previous hand's level.
                m_progress.fillAmount = 0;
                // Linear tween from 0 to value over timeAction seconds, writing each step back
                // into fillAmount, with no completion callback.
                m_timerTween = DWUtilsExtension.Tween(m_progress.fillAmount, value, timeAction, Ease.Linear, x => m_progress.fillAmount = x, null);
            }
        }


        /// <summary>
        /// Builds a CardRankResult from the hand type alone; the cards are read only to format
        /// descr. Any type outside 0–10 falls to default with empty strings.
        /// </summary>
        private CardRankResult Solver(int _handType, STCardData[] _cards = null)
        {
            string high = "High";
            string your = "'s";
            string over = "Over";
            CardRankResult result = new CardRankResult();
            result.rank = _handType;
            switch (_handType)
            {
                case 10:
                    result.name = "Super_royal_flush";
                    result.descr = "Super_royal_flush";
                    break;
                case 9:
                    result.name = "Royal_flush";
                    result.descr = "Royal_flush";
                    break;
                case 8:
                    result.name = "Straight_flush";
                    result.descr = "Straight_flush";
                    break;
                case 7:
                    result.name = "four_of_kinds";
                    // Only the first card is read, so the array is expected to lead with the
                    // defining rank; for example, a first card of K gives ", K High".
                    result.descr = _cards != null && _cards.Length > 0 ? string.Format(", {0} {1}", GetShortCardRank(_cards[0].rank), high) : string.Empty;
                    break;
                case 6:
                    result.name = "full_house";
                    // Needs at least five cards. Card 0 is taken as the trips rank and card 3 as
                    // the pair rank: Q,Q,Q,7,7 gives ", Q 's Over 7 's".
                    result.descr = _cards != null && _cards.Length >= 5 ? string.Format(", {0} {1} {2} {3} {4}", GetShortCardRank(_cards[0].rank), your, over, GetShortCardRank(_cards[3].rank), your) : string.Empty;
                    break;
                case 5:
                    result.name = "flush";
                    result.descr = _cards != null && _cards.Length > 0 ? string.Format(", {0} {1}", GetShortCardRank(_cards[0].rank), high) : string.Empty;
                    break;
                case 4:
                    result.name = "Straight";
                    result.descr = _cards != null && _cards.Length > 0 ? string.Format(", {0} {1}", GetShortCardRank(_cards[0].rank), high) : string.Empty;
                    break;
                case 3:
                    result.name = "three_of_kinds";
                    result.descr = _cards != null && _cards.Length > 0 ? string.Format(", {0} {1}", GetShortCardRank(_cards[0].rank), high) : string.Empty;
                    break;
                case 2:
                    result.name = "two_pairs";
                    // Card 0 and card 2 are taken as the two pair ranks: A,A,9,9,4 gives ", A 's &
                    // 9 's". Fewer than five cards gives an empty suffix.
                    result.descr = _cards != null && _cards.Length >= 5 ? string.Format(", {0} {1} & {2} {3}", GetShortCardRank(_cards[0].rank), your, GetShortCardRank(_cards[2].rank), your) : string.Empty;
                    break;
                case 1:
                    result.name = "one_pair";
                    result.descr = _cards != null && _cards.Length > 0 ? string.Format(", {0} {1}", GetShortCardRank(_cards[0].rank), high) : string.Empty;
                    break;
                case 0:
                    result.name = "High_card";
                    result.descr = _cards != null && _cards.Length > 0 ? string.Format(", {0} {1}", GetShortCardRank(_cards[0].rank), high) : string.Empty;
                    break;
                default:
                    result.name = string.Empty;
                    result.descr = string.Empty;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Any rank not listed returns an empty string, so the description shows a blank instead of
        /// failing.
        /// </summary>
        private string GetShortCardRank(STCardRank _rank)
        {
            switch (_rank)
            {
                case STCardRank.J:
                    return "J";
                case STCardRank.Q:
                    return "Q";
                case STCardRank.K:
                    return "K";
                case STCardRank.A:
                    return "A";
                case STCardRank.r2:
                    return "2";
                case STCardRank.r3:
                    return "3";
                case STCardRank.r4:
                    return "4";
                case STCardRank.r5:
                    return "5";
                case STCardRank.r6:
                    return "6";
                case STCardRank.r7:
                    return "7";
                case STCardRank.r8:
                    return "8";
                case STCardRank.r9:
                    return "9";
                case STCardRank.r10:
                    return "10";
                default:
                    return string.Empty;
            }
        }
    }
}
