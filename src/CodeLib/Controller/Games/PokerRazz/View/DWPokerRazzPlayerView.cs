/*
 * Drives one seat of the Razz poker table: it binds named UI elements from a
 * ViewSerializableContainer, then shows cards, chips, action labels, timers, a chat bubble,
 * stickers and winner effects for that seat. InitTrans must run before the other members are used,
 * because nearly every field is filled there. Card display shares two pieces of state: isFolded,
 * which FoldCards sets and HideCards clears, blocks both ShowCards overloads; _activeCardCount,
 * which HideCards resets to 0, is where the card lookup helpers start. Coroutines run on the
 * MonoBehaviour found on the seat's own transform, DOTween animates scale, colour and position,
 * and chip movement is handed to STChipStack between the begin and end anchors.
 */
using UnityEngine;
using UnityEngine.UI;
using Valvanix;
using Valvanix.Manager;
using Frameworks;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using System;
using Frameworks.MVC;
using CodeLib.Controller.Common;
using System.Globalization;
using Frameworks.Casino;
using CodeLib;
using DG.Tweening;

namespace CodeLib.Controller.Games.PokerRazz.View {
	/// <summary>
	/// One instance wraps one seat's transform; the owning DWPokerRazzView is kept so Controller
	/// can reach the game model and the shared dummy sprite.
	/// </summary>
	public class DWPokerRazzPlayerView : UnityTransform {

		public DWPokerRazzView View;
		public DWPokerRazzApplication Controller
		{
			get{ return View.Controller; }
		}

		public Text m_lbUserId;
		public Text m_lbChips;
		public Image m_avatar;
		public Sprite m_defaultAvatar;
		public Text m_lbChipWins;
		public Transform m_winner;
		public Transform m_dealerButton;
		public UIProgressBarColors m_timer;
		public Transform m_timerTick;
		public Slider m_newTimer;
		public Transform m_handCardValue;
		public Transform m_bigCardPos;
		/// <summary>
		/// Indexed by card number: ShowCards(int, ...) uses the index directly and the array
		/// overload pairs it with the hole-card data by position.
		/// </summary>
		public STCard[] m_holeCard;
		public Transform m_endCardPos;
		public Transform m_dummyCardPrefab;
		public Image m_bubble;
		public Text m_bubbleLabel;
		public Transform m_action;
		public Transform m_chipBeginPos;
		public Transform m_chipEndPos;
		public STChipStack m_chipStack;
		public Transform m_borderMe;
		public AvatarFrame avatarFrame;
		public Image m_lbwinchip;
		public Transform m_sticker;
		/// <summary>
		/// Handle of the pending coroutine that hides the sticker, kept so a new sticker can cancel
		/// the old timer.
		/// </summary>
		Coroutine clearSticker;
		public Transform m_winAnim;
		/// <summary>
		/// Filled in InitTrans in m_bigCardPos child order; a slot stays null when that child has
		/// no STCard.
		/// </summary>
		STCard[] DummyList;

		/// <summary>
		/// Looked up by name on every access; used to spawn and despawn the flying dummy cards
		/// while folding.
		/// </summary>
		public PathologicalGames.SpawnPool Pool
		{
			get{ return PoolManager.Pools["PokerRazz"]; }
		}

		public Button btn_showInfo;
		public Transform m_infoDialog;
		public Image m_infoAvatar;
		public Text m_infoName;
		public Text m_infoChips ;

		public Button btn_closeInfo;

		public Transform panWinOdd;
		public Text spWinOddText;

		/// <summary>
		/// Resting local Y of the hole cards, restored by ResetUpperCardUse.
		/// </summary>
		float posYCardDefault;
		public DWPokerRazzPlayerView( DWPokerRazzView _view, Transform _transform ) : base(_transform) {
			View = _view;
		}

		public override void InitTrans(Transform _transform)
		{
			base.InitTrans(_transform);

			ViewSerializableContainer views = _transform.GetComponent<ViewSerializableContainer>();

			m_lbUserId = views.GetItemComponent<Text>("m_lbUserId");
			m_lbChips = views.GetItemComponent<Text>("m_lbChips");
			m_avatar = views.GetItemComponent<Image>("m_avatar");
			m_defaultAvatar = views.GetItem<Sprite>("m_defaultAvatar");
			m_lbChipWins = views.GetItemComponent<Text>("m_lbChipWins");
			m_winner = views.GetItemComponent<Transform>("m_winner");
			m_timer = views.GetItemComponent<UIProgressBarColors>("m_timer");
			m_timerTick = views.GetItemComponent<Transform>("m_timerTick");
			m_handCardValue = views.GetItemComponent<Transform>("m_handCardValue");
			m_bigCardPos = views.GetItemComponent<Transform>("m_bigCardPos");
			m_holeCard = views.GetItemsComponent<STCard>("m_holeCard");
			m_endCardPos = views.GetItemComponent<Transform>("m_endCardPos");
			m_dummyCardPrefab = views.GetItemComponent<Transform>("m_dummyCardPrefab");
			m_bubble = views.GetItemComponent<Image>("m_bubble");
			m_bubbleLabel = views.GetItemComponent<Text>("m_bubbleLabel");
			m_action = views.GetItemComponent<Transform>("m_action");
			m_chipBeginPos = views.GetItemComponent<Transform>("m_chipBeginPos");
			m_chipEndPos = views.GetItemComponent<Transform>("m_chipEndPos");
			m_chipStack = views.GetItemComponent<STChipStack>("m_chipStack");
			m_dealerButton = views.GetItemComponent<Transform>("m_dealerButton");
			m_sticker = views.GetItemComponent<Transform>("m_sticker");
			m_winAnim = views.GetItemComponent<Transform>("m_winAnim");
			// Several lookup keys differ from the field names ("m_showInfo", "m_avartar",
			// "m_name", "m_chips", "m_closeInfo"), so renaming a field does not change which
			// element it binds.
			btn_showInfo = views.GetItemComponent<Button>("m_showInfo");
			m_infoDialog = views.GetItemComponent<Transform>("m_infoDialog");
			m_infoAvatar = views.GetItemComponent<Image>("m_avartar");
			m_infoName = views.GetItemComponent<Text>("m_name");
			m_infoChips = views.GetItemComponent<Text>("m_chips");
			btn_closeInfo = views.GetItemComponent<Button>("m_closeInfo");

			m_borderMe = views.GetItemComponent<Transform>("m_borderMe");
			m_lbwinchip = views.GetItemComponent<Image>("m_lbwinchip");
			m_newTimer = views.GetItemComponent<Slider>("m_newTimer");
			panWinOdd = views.GetItemComponent<Transform>("panWinOdd");
			spWinOddText = views.GetItemComponent<Text>("spWinOddText");

			// Through the setter below, this activates m_borderMe when it exists.
			ActivemBorderMe = false;
			// Shows the win-chip image with its green tint.
			SetWinLoseChipColor = true;

			// Sets each card's flip delay to zero and records its Y; the value left in
			// posYCardDefault is the last card's Y, so all hole cards are assumed to share one
			// height.
			for(int i = 0; i < m_holeCard.Length; i++)
			{
				STCard card = m_holeCard[i];
				STCardFlip flip = card.GetComponent<STCardFlip>();
				if(flip != null)
				{
					flip.setDelay(0);
				}

				posYCardDefault = card.transform.localPosition.y;
			}

			m_chipStack.setMoveTime(1f);
			m_chipStack.setDelayTime(0.06f);

			// Sized to the child count so DummyList[i] lines up with child i; each card is hidden
			// until a hand is dealt.
			DummyList = new STCard[m_bigCardPos.childCount];
			for(int i = 0; i < DummyList.Length; i ++)
			{
				STCard card = m_bigCardPos.GetChild(i).GetComponent<STCard>();
				if(card != null) card.gameObject.SetActive(false);
				if(card != null) DummyList[i] = card;
			}

			// Hides the odds panel at start; panWinOdd and spWinOddText must exist or this throws.
			SetWinOdds(0, 0, 0, false);

			// The frame exists only when a border was bound; without it SetAvatarFrame does
			// nothing.
			if (m_borderMe) AddChild(avatarFrame = new AvatarFrame(m_borderMe, 0));
		}

		/// <summary>
		/// Start index for _GetHoleCard and _GetDummyCard; _HideCards sets it to 0.
		/// </summary>
		int _activeCardCount = 0;
		bool isFolded = false;
		/// <summary>
		/// Falls back to the world origin when no dealer button is bound.
		/// </summary>
		public Vector3 DealerButtonPosition
		{
			get 
			{
				if(m_dealerButton)
					return m_dealerButton.position;
				return Vector3.zero;
			}
		}

		/// <summary>
		/// Falls back to the seat's own transform, with a warning, so callers that scale or
		/// position cards still get a valid target.
		/// </summary>
		public Transform BigCardPosition
		{
			get 
			{
				if(m_bigCardPos == null) 
				{
					DW.Warn("Big Card Pos is missing");
					return transform;
				}
				return m_bigCardPos;
			}
		}

		public STCard[] HoleCards
		{
			get{ return m_holeCard; }
		}

		public Image Avatar
		{
			get{ return m_avatar; }
		}

		public Sprite DefaultAvatar
		{
			get{return m_defaultAvatar;}
		}

		/// <summary>
		/// Swaps in the given animator controller, rewinds it to the start and shows the sticker.
		/// Any earlier hide coroutine is stopped first so the previous sticker's timer cannot hide
		/// this one early.
		/// </summary>
		public void playSticker(RuntimeAnimatorController _anim)
		{
			Animator animator = m_sticker.GetComponent<Animator>();
			if (clearSticker != null)
			{
				transform.GetComponent<MonoBehaviour>().StopCoroutine(clearSticker);
			}
			animator.runtimeAnimatorController = _anim;
			animator.ForceStateNormalizedTime(0);
			m_sticker.gameObject.SetActive(true);
			m_sticker.GetComponent<Image>().preserveAspect = true;
			clearSticker = transform.GetComponent<MonoBehaviour>().StartCoroutine(WaitforAnimator(animator));
		}
		IEnumerator WaitforAnimator(Animator anim)
		{
			// The wait is the layer-0 clip length plus its normalized time, read when the
			// coroutine starts; for example, a 1.5 s clip at normalized time 0 stays up for 1.5 s.
			yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length + anim.GetCurrentAnimatorStateInfo(0).normalizedTime);
			m_sticker.gameObject.SetActive(false);
		}

		/// <summary>
		/// Writes the label, kills any running scale tween, then pops the label from 2.3x back to
		/// 1x over one second; the label stays visible until ResetActStatus hides it.
		/// </summary>
		public string PlayerAction
		{
			set
			{
				if (m_action == null) 
				{
					DW.Warn("Action text is missing");
					return;
				}
				var _actionLabel = m_action.GetComponentInChildren<Text>();
				if(_actionLabel == null)
				{
					DW.Warn("Action text is missing");
					return;
				}

				_actionLabel.text = value;
				m_action.DOKill();
				m_action.localScale = Vector3.one * 2.3f;
				m_action.gameObject.SetActive(true);
				m_action.DOScale(1, 1f).OnComplete(delegate {

				});
			}
		}

		/// <summary>
		/// Reads and writes the chip label text; reads give an empty string when the label is
		/// missing, which makes SetBuyIn's parse fail and fall back to 0.
		/// </summary>
		public string PlayerCoins
		{
			get
			{
				if (m_lbChips)
					return m_lbChips.text;
				return string.Empty;
			}
			set
			{
				if (m_lbChips)
					m_lbChips.text = value;
			}
		}

		public string PlayerName
		{
			get
			{
				if (m_lbUserId)
					return m_lbUserId.text;
				return string.Empty;
			}
			set
			{
				if (m_lbUserId)
					m_lbUserId.text = value;
			}
		}

		public STChipStack PlayerChipStack
		{
			get{ return m_chipStack; }
		}

		/// <summary>
		/// Only toggles the winner object; chipWins does not change what is shown.
		/// </summary>
		public void ActiveWinnerEffect(bool _isActive, double chipWins)
		{
			if (m_winner == null)
			{
				DW.Warn("Winner object is missing");
				return;
			}

			m_winner.gameObject.SetActive(_isActive);

			if(_isActive)
			{
			}
		}

		/// <summary>
		/// When the user-id label is missing, the method returns before the chip label is written.
		/// </summary>
		public void AddPlayerInfo(string _userId, string _chips)
		{
			if (m_lbUserId == null) 
			{
				DW.Warn("Label user id is missing");
				return;
			}
			m_lbUserId.text = _userId;

			if (m_lbChips == null) 
			{
				DW.Warn("Label chip is missing");
				return;
			}
			m_lbChips.text = _chips;
		}

		public void DoDummyReverse()
		{
		}

		/// <summary>
		/// Returns the first card at or after _activeCardCount that is still a dummy, or null when
		/// there is none.
		/// </summary>
		STCard _GetHoleCard()
		{
			if(m_holeCard == null) 
			{
				DW.Warn("Hole card is missing");
				return null;
			}
			for (int i = _activeCardCount; i < m_holeCard.Length; i++) 
			{
				STCard card = m_holeCard [i];
				if(card.IsDummy)
					return card;
			}
			return null;
		}
		/// <summary>
		/// The loop returns on its first pass, so the result is DummyList[_activeCardCount] when
		/// that index is in range (possibly a null slot), otherwise null.
		/// </summary>
		STCard _GetDummyCard()
		{
			if(DummyList == null) 
			{
				DW.Warn("Dummy card is missing");
				return null;
			}
			for (int i = _activeCardCount; i < DummyList.Length; i++) 
			{
				STCard card = DummyList [i];
				return card;
			}
			return null;
		}
		public void ShowHandCardValue(string _handCardValue)
		{
			if(!m_handCardValue)
				return;
			var label = m_handCardValue.GetComponentInChildren<Text>();
			if(label)
				label.text = _handCardValue;
			m_handCardValue.gameObject.SetActive(true);
		}

		public void HideHandCardValue()
		{
			if(!m_handCardValue)
				return;
			var label = m_handCardValue.GetComponentInChildren<Text>();
			if(label)
				label.text = String.Empty;
			m_handCardValue.gameObject.SetActive(false);
		}

		/// <summary>
		/// Sets one hole card by index. Null card data shows the card but keeps it marked as a
		/// dummy (face hidden); an index past the end warns and returns, e.g. index 3 on a 3-card
		/// array.
		/// </summary>
		public void ShowCards(int _holeCardNo, STCard.STCardData _cardData)
		{
			if (this.isFolded) return;

			if(m_holeCard == null) 
			{
				DW.Warn("Hole card is missing");
				return;
			}

			if(_holeCardNo > m_holeCard.Length - 1)
			{
				DW.Warn("Pos not sure");
				return;
			}

			STCard card = m_holeCard [_holeCardNo];

			bool isDummy = _cardData == null;

			card.gameObject.SetActive(true);

			if(!isDummy)
			{
				card.ChangeCard (_cardData.suit, _cardData.rank);
			}
			// The m_bigCardPos container is revealed as well, even though the card comes from
			// m_holeCard.
			m_bigCardPos.gameObject.SetActive(true);

			card.IsDummy = isDummy;
		}

		/// <summary>
		/// Pairs cards and data by index up to the longer length. With 7 cards and 3 data entries,
		/// cards 0 to 2 are set and cards 3 to 6 are hidden; data past the card count is ignored. A
		/// null data array changes nothing.
		/// </summary>
		public void ShowCards(STCard[] cards, STCard.STCardData[] holeCards, bool isTransparency = false)
		{
			if (this.isFolded) return;

			if (holeCards != null)
			{
				int maxIndex = Math.Max(holeCards.Length, cards.Length);
				for (int i = 0; i < maxIndex; i++)
				{
					if (i < cards.Length)
					{
						STCard card = cards[i];
						if (!card) continue;

						if (i < holeCards.Length)
						{
							STCard.STCardData cardData = holeCards[i];
							if (cardData != null)
							{
								card.gameObject.SetActive(true);
								card.ChangeCard(cardData.suit, cardData.rank);
								card.IsDummy = false;
								// Transparency tints the face with the shared highlight colour;
								// otherwise it is reset to white.
								if(isTransparency)
									card.image.color = DWGlobal.HIGHLIGHT_COLOR_DEFAULT;
								else 	
									card.image.color = Color.white;
							}
							else
							{
								// A null entry shows the card as a dummy back.
								card.gameObject.SetActive(true);
								card.IsDummy = true;
							}
						}
						else
						{
							card.gameObject.SetActive(false);
						}
					}
				}
			}
		}
		/// <summary>
		/// Tints every hole card with the default highlight colour, whether or not it is active.
		/// </summary>
		public void resetHighlightCards()
		{
			for(int i=0; i<HoleCards.Length; i++ )
			{
				STCard card = HoleCards[i];
				card.image.color = DWGlobal.HIGHLIGHT_COLOR_DEFAULT;
			}
		}

		/// <summary>
		/// Clearing isFolded here lets the next hand's ShowCards calls take effect again. Both card
		/// sets get the dummy sprite and m_bigCardPos is hidden.
		/// </summary>
		public void HideCards(Sprite dummySprite)
		{
			this.isFolded = false;
			_HideCards (m_holeCard, dummySprite);
			_HideCards (DummyList, dummySprite);

			m_bigCardPos.gameObject.SetActive(false);
		}

		/// <summary>
		/// The flag is set before the animation starts, so ShowCards calls made while cards fly
		/// away are ignored.
		/// </summary>
		public void FoldCards(bool _isActiveCard = false)
		{
			this.isFolded = true;
			transform.GetComponent<MonoBehaviour>().StartCoroutine(_FoldCards(_isActiveCard));
		}

		/// <summary>
		/// Gives each card the dummy graphic, marks it dummy, resets its tint, hides it and kills
		/// its tweens; every entry must be non-null.
		/// </summary>
		void _HideCards(STCard[] cards, Sprite dummySprite)
		{
			for(int i = 0; i < cards.Length; i++)
			{
				cards[i].UpdateCardGraphic(dummySprite);
				cards[i].IsDummy = true;
				cards[i].image.color = Color.white;
				cards[i].gameObject.SetActive(false);
				cards[i].gameObject.transform.DOKill();
			}

			_activeCardCount = 0;
		}

		/// <summary>
		/// For each active child of m_bigCardPos, spawns a pooled dummy card at that child's
		/// position, rotation and scale, slides it to m_endCardPos over 0.5 s and despawns it on
		/// arrival unless it was already despawned; a 0.1 s pause separates cards.
		/// </summary>
		IEnumerator _FoldCards(bool _isActiveCard = false)
		{	
			if(!_isActiveCard)
			{
				for(int i = 0; i < this.m_bigCardPos.childCount; i++)
				{
					Transform _card = m_bigCardPos.GetChild(i).transform;
					if(_card.gameObject.activeInHierarchy)
					{
						Transform _dummy = Pool.Spawn(this.m_dummyCardPrefab);
						_dummy.SetParent(this.m_endCardPos);
						_dummy.localScale = _card.transform.localScale;
						_dummy.position = _card.transform.position;
						_dummy.rotation = _card.transform.rotation;
						_dummy.DOMove(this.m_endCardPos.position, 0.5f).OnComplete(delegate {

							if(!Pool.isDespawned(_dummy.transform))
								Pool.Despawn(_dummy.transform);
						});
						this.m_bigCardPos.gameObject.SetActive(false);
						yield return new WaitForSeconds(0.1f);
					}
				}
			}
			else
			{

				for(int i = 0; i < this.m_bigCardPos.childCount; i++)
				{
					
					Transform _card = m_bigCardPos.GetChild(i).transform;
					if(_card.gameObject.activeInHierarchy)
					{
						Transform _dummy = Pool.Spawn(this.m_dummyCardPrefab);
						_dummy.SetParent(this.m_endCardPos);
						_dummy.localScale = _card.transform.localScale;
						_dummy.position = _card.transform.position;
						_dummy.rotation = _card.transform.rotation;
						_dummy.DOMove(this.m_endCardPos.position, 0.5f).OnComplete(delegate {

							if(!Pool.isDespawned(_dummy.transform))
								Pool.Despawn(_dummy.transform);
						});
						this.m_bigCardPos.gameObject.SetActive(false);
						yield return new WaitForSeconds(0.1f);
					}
				}

				// In the active-card branch, visible hole cards are then tinted with the highlight
				// colour after the fly-out.
				for(int i = 0; i < HoleCards.Length; i++)
				{
					STCard _card = HoleCards[i];
					if(_card.gameObject.activeInHierarchy)
					{
						if (_card.image != null)
							_card.image.color = DWGlobal.HIGHLIGHT_COLOR_DEFAULT;
					}
				}
			}
			yield return null;
		}

		/// <summary>
		/// With tween on, the label counts from its current value to amount over 0.3 s, reformatted
		/// each step. The label is parsed with the current culture; if parsing fails the label is
		/// set to "0" and TryParse leaves oldChips at 0, so the count starts from 0.
		/// </summary>
		public void SetBuyIn(double amount, bool tween = true)
		{
			if(tween)
			{
				double oldChips = 0;
				if (!double.TryParse( PlayerCoins , NumberStyles.Any, CultureInfo.CurrentCulture.NumberFormat, out oldChips))
				{
					PlayerCoins = "0";
				}

				oldChips.Tween(amount, 0.3f, Ease.Linear, (value) => {
					PlayerCoins = DWUtils.ConvertToCurrencyWithoutFloating(value);
				},() =>{
					
				});
			}
			else
			{
				PlayerCoins = DWUtils.ConvertToCurrencyWithoutFloating(amount);		
			}
		}

		/// <summary>
		/// Chips travel from the seat anchor to the table anchor.
		/// </summary>
		public void MoveChipToTable(double _chips)
		{
			if (m_chipStack == null) 
			{
				DW.Warn("Chip stack is missing");
				return;
			}
			m_chipStack.MoveChips (m_chipBeginPos, m_chipEndPos, _chips);
		}

		/// <summary>
		/// Returns the stack's whole current amount from the table anchor back to the seat anchor.
		/// </summary>
		public void MoveChipsToPlayer()
		{
			if (m_chipStack == null) 
			{
				DW.Warn("Chip stack is missing");
				return;
			}
			m_chipStack.MoveChips(m_chipEndPos, m_chipBeginPos, m_chipStack.Chips);
		}

		/// <summary>
		/// Sends the whole stack from the table anchor to the dealer position, where the chips are
		/// despawned.
		/// </summary>
		public void MoveChipsToDealer(Transform _dealerPos)
		{
			if (m_chipStack == null) 
			{
				DW.Warn("Chip stack is missing");
				return;
			}
			m_chipStack.MoveChipsAndDespawn(m_chipEndPos, _dealerPos, m_chipStack.Chips);
		}

		/// <summary>
		/// Sends the given amount from the seat anchor to another player's position, where the
		/// chips are despawned.
		/// </summary>
		public void MoveChipsToPlayer(Transform _playerPos, double _chips)
		{
			if (m_chipStack == null) 
			{
				DW.Warn("Chip stack is missing");
				return;
			}
			m_chipStack.MoveChipsAndDespawn(m_chipBeginPos, _playerPos, _chips);
		}

		/// <summary>
		/// Reapplies the stack's current amount to itself, passing false as the second argument.
		/// </summary>
		public void refreshChipStack()
		{
			PlayerChipStack.ChangeAmount(PlayerChipStack.Chips, false);
		}

		/// <summary>
		/// Inputs are fractions; they are scaled to percent and rounded to two decimals, so winOdds
		/// 0.4567 shows as 45.67. Only the win and draw lines are written to the text.
		/// </summary>
		public void SetWinOdds(double drawOdds, double loseOdds, double winOdds, bool active = true)
		{
			drawOdds = drawOdds * 100;
			loseOdds = loseOdds * 100;
			winOdds = winOdds * 100;
			panWinOdd.gameObject.SetActive(active);
			spWinOddText.text = string.Format("<color='#7CED02'>{0}:{1}%</color>\n <color='#FAB500'>{2}:{3}%</color>", DWLocalizationManager.GetString("WIN_ODDS"), Math.Round(winOdds, 2), DWLocalizationManager.GetString("DRAW_ODDS"), Math.Round(drawOdds, 2));
		}



		/// <summary>
		/// Each action method uppercases a localized string, wraps it in a rich-text colour tag and
		/// passes it through PlayerAction.
		/// </summary>
		public void PostBRING_IN() {
			PlayerAction = "<color=yellow>" + DWLocalizationManager.GetString("BRING_IN").ToUpper() + "</color>";
		}

		public void PostCOMPLETE() {
			PlayerAction = "<color=yellow>" + DWLocalizationManager.GetString("COMPLETE").ToUpper() + "</color>";
		}

		public void Check() {
			PlayerAction = "<color=#00FF00>" + DWLocalizationManager.GetString("check").ToUpper() + "</color>";
		}

		public void Call() {
			PlayerAction = "<color=#00A0FFFF>" + DWLocalizationManager.GetString("call").ToUpper() + "</color>";
		}

		public void Bet() {
			PlayerAction = "<color=yellow>" + DWLocalizationManager.GetString("P_BET").ToUpper() + "</color>";
		}

		public void Raise() {
			PlayerAction = "<color=yellow>" + DWLocalizationManager.GetString("raise").ToUpper() + "</color>";
		}

		public void AllIn() {
			PlayerAction = "<color=#FFA500>" + DWLocalizationManager.GetString("all_in").ToUpper() + "</color>";
		}

		public void Fold() {
			PlayerAction = "<color=red>" + DWLocalizationManager.GetString("fold").ToUpper() + "</color>";
		}

		/// <summary>
		/// Hides the action object first, so it is hidden even when its label is missing.
		/// </summary>
		public void ResetActStatus()
		{
			if (m_action == null) 
			{
				DW.Warn("Action text is missing");
				return;
			}
			m_action.gameObject.SetActive (false);

			var _actionLabel = m_action.GetComponentInChildren<Text>();
			if(_actionLabel == null)
			{
				DW.Warn("Action text is missing");
				return;
			}

			_actionLabel.text = string.Empty;
		}

		/// <summary>
		/// Fades the bubble in to 0.8 alpha over 0.15 s, then after 5 s fades it out over 1 s, then
		/// clears the text and hides it. DOKill stops any earlier fades, so a new message restarts
		/// the timing. m_bubbleLabel must exist whenever m_bubble does.
		/// </summary>
		public void ShowPublicMsg(string msg)
		{
			if(m_bubbleLabel)
				m_bubbleLabel.text = msg;
			if(m_bubble)
			{
				m_bubble.DOKill();

				var show = new Color(1, 1, 1, 0);
				var show1 = new Color(1, 1, 1, 0.8f);

				var textColor = m_bubbleLabel.color;
				m_bubble.color = show;
				m_bubble.gameObject.SetActive(true);
				m_bubble.DOColor(show1, 0.15f).SetDelay(0).SetEase(Ease.Linear).Play();
				m_bubble.DOColor(show, 1).SetDelay(5).SetEase(Ease.Linear).OnPlay(delegate
				{
					// The text alpha is copied once, when the fade-out starts.
					textColor.a = m_bubble.color.a;
					m_bubbleLabel.color = textColor;
				}).OnComplete(delegate 
				{
					m_bubbleLabel.text = String.Empty;
					m_bubble.gameObject.SetActive(false);
				}).Play();
			}
		}

		/// <summary>
		/// Runs the bar from 0.75 down to 0 over timeAction seconds and hides it at the end. On the
		/// local player's turn an alert plays once when progress reaches 0.32; with 10 s that is
		/// about (0.75 - 0.32) / 0.75 * 10 = 5.7 s in.
		/// </summary>
		public void PlayTimer(float timeAction)
		{
			if(m_timerTick)
			{
				m_timerTick.gameObject.SetActive(true);
			}

			if (m_timer != null) 
			{
				m_timer.Progress = 0.75f;
				m_timer.gameObject.SetActive(true);
				bool isSoundOn = false;

				_timerTween = m_timer.Progress.Tween(0f, timeAction, Ease.Linear, value => {
					m_timer.Progress = value;
					if(Controller.Model != null && Controller.Model.IsMyTurn)
					{
						if(m_timer.Progress <= 0.32f && !isSoundOn)
						{
							isSoundOn = true;
							DWSoundLoader.PlaySound("alert");
						}
					}
				}, () => {
					if (m_timer != null)
						m_timer.gameObject.SetActive(false);
				});
			} 
		}

		/// <summary>
		/// Kept so StopTimer can end the bar tween.
		/// </summary>
		Tween _timerTween = null;
		
			
        /// <summary>
        /// Handle of the running countdown coroutine, so a restart or stop can cancel it.
        /// </summary>
        public Coroutine _timer = null;

		/// <summary>
		/// Stops any running countdown before starting a new one, so two loops never drive the same
		/// slider.
		/// </summary>
		public void PlayTimerNew(float timeAction)
		{
			if(_timer != null)
			{
				transform.GetComponent<MonoBehaviour>().StopCoroutine(_timer);
			}

			_timer = transform.GetComponent<MonoBehaviour>().StartCoroutine(_playTimerNew(timeAction));
		}
		/// <summary>
		/// Each frame the slider shows remaining / total time and the fill colour follows it. On
		/// the local player's turn an alert plays at the start and again once the value reaches
		/// 0.32; with 15 s the second alert comes after about 10.2 s.
		/// </summary>
		public IEnumerator _playTimerNew(float timeAction)
		{
			if(m_newTimer != null)
			{
				m_newTimer.gameObject.SetActive(true);

				float totalTime = timeAction;
				m_newTimer.value = 1;
				UIProgressBarColors _progressbarCorlor = m_newTimer.fillRect.GetComponent<UIProgressBarColors>();


				if(Controller.Model != null && Controller.Model.IsMyTurn)
					DWSoundLoader.PlaySound("alert");

				bool isSoundOn = false;
				while(timeAction > 0)
				{
					m_newTimer.value = timeAction/totalTime;
					if(_progressbarCorlor)
						_progressbarCorlor.Progress = m_newTimer.value;
					timeAction -= Time.deltaTime;
					if(Controller.Model != null && Controller.Model.IsMyTurn)
					{
						if(m_newTimer.value <= 0.32f && !isSoundOn)
						{
							isSoundOn = true;
							DWSoundLoader.PlaySound("alert");
						}
					}
					yield return null;
				}
				m_newTimer.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Hides the slider and stops the countdown coroutine if one was started.
		/// </summary>
		public void StopNewTimer()
		{
			if(m_newTimer)
				m_newTimer.gameObject.SetActive(false);
			if(_timer != null)
				transform.GetComponent<MonoBehaviour>().StopCoroutine(_timer);	
		}

		/// <summary>
		/// Kill(true) completes the tween before killing it, so its completion callback hides the
		/// bar; progress is then zeroed and the tick hidden.
		/// </summary>
		public void StopTimer()
		{
			if (_timerTween != null) {
				_timerTween.Kill (true);
			}
			if(m_timer != null)
				m_timer.Progress = 0;
			if(m_timerTick)
				m_timerTick.gameObject.SetActive(false);
		}

		/// <summary>
		/// Writes "+win(fee)" to the win label, shows the green win chip and winner object, starts
		/// the pulse, and reveals the given hole cards; with null holeCards the cards are left
		/// unchanged.
		/// </summary>
		public void ShowWinner(double winAmount, double feeAmount, STCard.STCardData[] holeCards = null, Func<double, string> formatter = null) {
			m_lbChipWins.text = "+" + winAmount.ConvertToCurrencyWithoutFloating() + "<color=white>(" + feeAmount.ConvertToCurrencyWithoutFloating() + ")</color>";
			if(m_winner)
			{
				SetWinLoseChipColor = true;
				m_winner.gameObject.SetActive(true);
				doWinAnimation();
			}
			if(m_winAnim && holeCards != null){
				m_winAnim.gameObject.SetActive (true);
				doWinAnimation ();
			}
			ShowCards (m_holeCard, holeCards);
		}

		/// <summary>
		/// Same as ShowWinner but leaves the win label and chip colour untouched.
		/// </summary>
		public void ShowWinner2X(double winAmount, double feeAmount, STCard.STCardData[] holeCards = null, Func<double, string> formatter = null)
		{
			if(m_winner)
			{
				m_winner.gameObject.SetActive(true);
				doWinAnimation();
			}
			if(m_winAnim && holeCards != null){
				m_winAnim.gameObject.SetActive (true);
				doWinAnimation ();
			}
			ShowCards (m_holeCard, holeCards);
		}

		/// <summary>
		/// Hides the winner objects and stops the pulse, then hides the hand value and all cards
		/// using the controller's dummy sprite, which also clears the folded flag.
		/// </summary>
		public void HideWinner() {

			if(m_winner) m_winner.gameObject.SetActive(false);
			if(m_winAnim) 
			{
				m_winAnim.gameObject.SetActive(false);
				m_winAnim.DOKill ();
			}
			HideHandCardValue();
			HideCards(this.Controller.View.DummySprite);
		}

		/// <summary>
		/// Scales m_winAnim to 1.2 and back in 0.5 s steps, restarting itself each time; it loops
		/// until HideWinner kills the tweens on m_winAnim.
		/// </summary>
		void doWinAnimation(){
			if (m_winAnim) {
				m_winAnim.DOScale (1.2f, 0.5f).OnComplete(delegate {
					m_winAnim.DOScale (1.0f, 0.5f).OnComplete(delegate {
						doWinAnimation ();
					});
				});
			}
		}

		/// <summary>
		/// Scales the whole seat to 1.3 or back to 1 over 0.5 s.
		/// </summary>
		public bool ActiveTurnEffect
		{
			set
			{
				if(value)
				{
					transform.DOScale(1.3f, 0.5f);
				}
				else
				{
					transform.DOScale(1f, 0.5f);
				}
			}
		}


		public bool ActiveEnemyTurnEffect
		{
			set
			{
				if(value)
				{
					transform.DOScale(1.3f, 0.5f);
				}
				else
				{
					transform.DOScale(1f, 0.5f);
				}
			}
		}

		/// <summary>
		/// Shrinks the card area to 0.7 or restores it over 0.2 s, using the seat transform when no
		/// card area is bound.
		/// </summary>
		public bool ActiveEnemyCard
		{
			set
			{
				if(value)
				{
					BigCardPosition.DOScale(0.7f, 0.2f);
				}
				else
				{
					BigCardPosition.DOScale(1f, 0.2f);
				}
			}
		}

		public bool ActivemBorderMe
		{
			get
			{
				if(m_borderMe)
					return m_borderMe.gameObject.activeSelf;
				return false;
			}

			// Both true and false activate the border; nothing here deactivates it.
			set
			{
				if(m_borderMe)
				{
					m_borderMe.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Always shows the chip image; true tints it green, false red.
		/// </summary>
		public bool SetWinLoseChipColor
		{
			set
			{
				if(m_lbwinchip)
				{
					m_lbwinchip.gameObject.SetActive(true);
					if (value)
						m_lbwinchip.color = new Color32 (0, 165, 0, 255);
					else
						m_lbwinchip.color = new Color32 (208, 5, 5, 255);
				}
			}
		}
		public void SetAvatarFrame(int avatarFrame)
		{
			if (this.avatarFrame != null) this.avatarFrame.StartAvatarFrameAnim(avatarFrame, false);
		}
		/// <summary>
		/// Restores every hole card to the Y recorded in InitTrans, keeping its X and Z.
		/// </summary>
		public void ResetUpperCardUse()
		{
			foreach(var c in m_holeCard)
			{
				c.transform.localPosition = new Vector3(c.transform.localPosition.x, posYCardDefault, c.transform.localPosition.z);
			}
		}

		/// <summary>
		/// Copies the seat avatar's sprite into the info dialog; a null name or chip argument
		/// leaves that text unchanged.
		/// </summary>
		public void UpdateInfo(string _name = null, string _chips = null)
		{
			if (m_infoAvatar) m_infoAvatar.sprite = m_avatar.sprite;
			if (m_infoName && _name != null) m_infoName.text = _name;
			if (m_infoChips && _chips != null) m_infoChips.text = _chips ;

		}

	}
}
