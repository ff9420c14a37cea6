// Own All-In CardProgressView: after its Hold'em twin DWPokerHoldemCardProgressView.
using System;
using UnityEngine;
using UnityEngine.UI;
using static Frameworks.Casino.STCard;
using DG.Tweening;
using Valvanix;
using Valvanix.Manager;
using Frameworks.MVC;

namespace CodeLib.Controller.Games.PokerAllIn.View
{
	public class DWPokerAllInCardProgressView : UnityTransform
	{

		[Serializable]
		public class CardRankResult
		{
			public string descr;
			public string name;
			public int rank;
		}

		public Image m_progress;
		public Tween m_timerTween;
		public Text m_rankValue;

		public DWPokerAllInCardProgressView (Transform _transform) : base (_transform)
		{
		}

		public override void InitTrans (Transform _transform)
		{
			base.InitTrans (_transform);

			ViewSerializableContainer container = _transform.GetComponent<ViewSerializableContainer>();
			m_progress = container.GetItemComponent<Image>("m_progress");
			m_rankValue = container.GetItemComponent<Text>("m_rankValue");
		}

		public void UpdateCardRankProgress(int _handType = -999, STCardData[] _cards = null)
		{
			if (_handType == -999)
			{
				if (m_progress) m_progress.fillAmount = 0;
				if (m_rankValue) m_rankValue.text = string.Empty;
			}
			else
			{
				_OnCalculateHandType(_handType, _cards);
				_OnCalculateHandDescribe(_handType, _cards);
			}
		}

		public CardRankResult GetCardRank(int _handType, STCardData[] _cards = null)
		{
			CardRankResult cardRank = Solver (_handType, _cards);
			return cardRank;
		}

		void _OnCalculateHandDescribe(int _handType, STCardData[] _cards = null)
		{
			CardRankResult cardRank = Solver (_handType, _cards);
			m_rankValue.text = DWLocalizationManager.GetString(cardRank.name);
		}

		void _OnCalculateHandType(int _handType, STCardData[] _cards = null)
		{
			CardRankResult cardRank = Solver (_handType, _cards);
			float fillAmountValue = cardRank.rank / 10f;

			TweenRank (fillAmountValue);
			DW.Log("RANK: " + cardRank.rank);
		}

		void TweenRank(float value, float timeAction = 1.0f)
		{
			if(m_progress)
			{
				m_progress.fillAmount = 0f;
				m_timerTween = m_progress.fillAmount.Tween(value, timeAction, Ease.Linear, x => {
					m_progress.fillAmount = x;
				});
			}
		}

		CardRankResult Solver(int _handType, STCardData[] _cards = null)
		{
			string high = "High";
			string upper = "'s";
			string over = "Over";

			CardRankResult cardRank = new CardRankResult();
			cardRank.rank = _handType;
			switch (_handType) {
			case 10:
				cardRank.name = "Super_royal_flush";
				cardRank.descr = "Super_royal_flush";
				break;
			case 9:
				cardRank.name = "Royal_flush";
				cardRank.descr = "Royal_flush";
				break;
			case 8:
				cardRank.name = "Straight_flush";
				cardRank.descr = "Straight_flush";
				break;
			case 7:
				cardRank.name = "four_of_kinds";
				cardRank.descr = _cards != null && _cards.Length > 0 ? string.Format(", {0} {1}", GetShortCardRank(_cards [0].rank), high) : string.Empty;
				break;
			case 6:
				cardRank.name = "full_house";
				cardRank.descr = _cards != null && _cards.Length >= 5 ? string.Format(", {0} {1} {2} {3} {4}", GetShortCardRank(_cards[0].rank), upper, over, GetShortCardRank(_cards[3].rank), upper) : string.Empty;
				break;
			case 5:
				cardRank.name = "flush";
				cardRank.descr = _cards != null && _cards.Length > 0 ? string.Format(", {0} {1}", GetShortCardRank(_cards [0].rank), high) : string.Empty;
				break;
			case 4:
				cardRank.name = "Straight";
				cardRank.descr = _cards != null && _cards.Length > 0 ? string.Format(", {0} {1}", GetShortCardRank(_cards [0].rank), high) : string.Empty;
				break;
			case 3:
				cardRank.name = "three_of_kinds";
				cardRank.descr = _cards != null && _cards.Length > 0 ? string.Format(", {0} {1}", GetShortCardRank(_cards [0].rank), high) : string.Empty;
				break;
			case 2:
				cardRank.name = "two_pairs";
				cardRank.descr = _cards != null && _cards.Length >= 5 ? string.Format(", {0} {1} & {2} {3}", GetShortCardRank(_cards [0].rank), upper, GetShortCardRank(_cards [2].rank), upper) : string.Empty;
				break;
			case 1:
				cardRank.name = "one_pair";
				cardRank.descr = _cards != null && _cards.Length > 0 ? string.Format(", {0} {1}", GetShortCardRank(_cards [0].rank), high) : string.Empty;
				break;
			case 0:
				cardRank.name = "High_card";
				cardRank.descr = _cards != null && _cards.Length > 0 ? string.Format(", {0} {1}", GetShortCardRank(_cards [0].rank), high) : string.Empty;
				break;
			default:
				cardRank.name = string.Empty;
				cardRank.descr = string.Empty;
				break;
			}
			return cardRank;
		}

		string GetShortCardRank(STCardRank _rank)
		{
			switch (_rank)
			{
				case STCardRank.Jack:
					return "J";
				case STCardRank.Queen:
					return "Q";
				case STCardRank.King:
					return "K";
				case STCardRank.Ace:
					return "A";
				case STCardRank.Two:
					return "2";
				case STCardRank.Three:
					return "3";
				case STCardRank.Four:
					return "4";
				case STCardRank.Five:
					return "5";
				case STCardRank.Six:
					return "6";
				case STCardRank.Seven:
					return "7";
				case STCardRank.Eight:
					return "8";
				case STCardRank.Nine:
					return "9";
				case STCardRank.Ten:
					return "10";
				default:
					return string.Empty;
			}
		}
	}
}
