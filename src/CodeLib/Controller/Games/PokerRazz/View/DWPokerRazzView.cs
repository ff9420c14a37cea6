/*
 * Drives a poker table screen. InitTrans looks up its widgets by name in a
 * ViewSerializableContainer, wraps the dialog transforms in child views, and builds one seat view
 * and one player view for each seat transform. The DWPokerRazzApplication controller then calls
 * the setters and update methods here to change labels, visibility, positions and card highlights.
 * BetOption and UpdateBetOption relabel the fold, check/call and raise buttons at runtime and
 * attach listeners that call back into the controller. The prebet toggles hold an action picked
 * before the player's turn. InitTrans must run before the other members, because most fields stay
 * null until it does. Several update methods return this so calls can be chained.
 */
using CodeLib.Controller.Common;
using CodeLib.Controller.Games.PokerRazz.Model;
using DG.Tweening;
using Valvanix;
using Valvanix.Common;
using Valvanix.Controller;
using Valvanix.Controller.Games.PokerRazz.View;
using Valvanix.Manager;
using Frameworks.Casino;
using Frameworks.MVC;
using Frameworks.MVC.UI;
using Ralnerex.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace CodeLib.Controller.Games.PokerRazz.View
{
    public class DWPokerRazzView : UnityTransform
	{
		/// <summary>
		/// Hand ranks in ascending order of strength, from high card (0) to royal flush (9), so a
		/// larger value is a stronger hand.
		/// </summary>
		public const int PRIZE_HIGH_CARD        = 0x00;
		public const int PRIZE_ONE_PAIR         = 0x01;
		public const int PRIZE_TWO_PAIRS         = 0x02;
		public const int PRIZE_THREE_OF_KINDS   = 0x03;
		public const int PRIZE_STRAIGHT         = 0x04;
		public const int PRIZE_FLUSH            = 0x05;
		public const int PRIZE_FULL_HOUSE       = 0x06;
		public const int PRIZE_FOUR_OF_KINDS    = 0x07;
		public const int PRIZE_STRAIGHT_FLUSH   = 0x08;
		public const int PRIZE_ROYAL_FLUSH      = 0x09;

		/// <summary>
		/// Receives every bet-button callback wired in UpdateBetOption, applies layouts when
		/// MaxPlayer changes, and supplies the jackpot-enabled flag read by ActiveBuyJackPotGroup.
		/// </summary>
		public DWPokerRazzApplication Controller;

		#region UI
		/// <summary>
		/// Backing field for MaxPlayer. It is written only through the property so that layouts and
		/// dummy cards are refreshed on each change.
		/// </summary>
		private int _maxPlayer;
		
		public List<DWPokerRazzPlayerView> Players { get; private set; }
		public List<DWPokerRazzSeatView> Seats { get; private set; }
		public Sprite DummySprite { get; private set; }

		// General
		public Transform        m_gameUI;
		public Transform        m_winnerCardRank;
		public Transform        m_dealerButton;
		public Transform        m_actionGroup;
		public Transform        m_action;
		public Transform        m_buyJackpotGroup;
		public Transform        m_buttonChat;
		public Toggle           m_soundSetting;
		public Toggle[]         m_buyJackpot;

		// Prebet Action
		public Transform        		m_prebetAction;
		public Transform           		m_prebetCheck;
		public Transform           		m_prebetCall;
		public Transform           		m_prebetCheckOrFold;
		public Transform           		m_prebetCallAny;
		public ToggleView[]				m_prebetToggle;


        // Top container
        public Text     m_userId;
		public Text		m_balance;
        public Text     m_gameNo;
        public Text     m_roomName;

        // Global Jackpot
        public Text[]   m_globalJackpotPrizes;
        public Text     m_globalJackpot;
        public Transform m_jackPotContainer;

		// Jackpot Winner
		public Text m_jackPotMoney;
		public Text	m_buyJackpotLabel;

		// Action Option
		public Button m_buttonCheckOrCall;
		public Button m_buttonRaise;
		public Button m_buttonFold;
		public Button m_buttonStandup;
		public STChipStack[] Pots;

		// Communicate Card	Infos
		public STCard[] CommunityCards;

		//--------------------------------------
		// Layout
		//--------------------------------------
		public Text m_playerName;
		public DWTransformLayout UILayouts;
		public DWTransformLayout PotLayouts;
		public DWTransformLayout PlayerLayout;          // Seats position
		public DWTransformLayout ChipStackLayout;       // Seats chips position
		public DWTransformLayout DealerButtonLayout;
		public DWTransformLayout DummyCardsLayout;                                   // Deck Pos

		// Dialog
		public DWPokerRazzCashDialogView m_cashDialogView;
		public DWPokerRazzHistoryDialogView m_historyDialogView;
		public DWPokerRazzJackPotWinView m_jackPotWinView;
		public DWRunningTextView m_runnigTextView;
		public DWPokerRazzRaiseOptionView m_raiseOption;
		public DWPokerRazzCardProgressView m_cardRankProgress;
		public DWPokerRazzQuickBuyView m_quickbuy;
		public DWPokerRazzShuffleCardView m_shuffleCardView;
		public DWPokerRazzMenuView m_menuView;
		public DWPokerRazzChatView m_chatView;

		// ========================================
		// === UI Referensi by Dev =====
		public Button m_buttonRed;
		public Button m_buttonGreenOrBlue;
		public Button m_buttonYellow;

		public Text m_buttonRedText;
		public Text m_buttonGreenOrBlueText;
		public Text m_buttonYellowText;

		public Transform m_avatarFrameView;
		public AvatarFrameView AvatarFrameView;

		//  === Signal & Avatar ===
		// ==========================
		public Transform m_signal;
		public Texture2D[] signalIcons;
		public RawImage  signalIcon;

		//    === EMO Chat ===
		// =====================
		public Transform m_buttonEmoticon;
		public DWPokerRazzEmoticonView m_emoticonDialogView;
		
		/// <summary>
		/// Local x positions of the community cards, recorded once in InitTrans and returned by
		/// getCommunicateCardsPosX, so layout code can go back to each card's original column.
		/// </summary>
		private float[] posX;
		/// <summary>
		/// Set by doSetActionLoadingTime and cleared by doStopActionLoading. The ActionTimeout
		/// coroutine reads it when its delay ends, so the loading overlay appears only if the
		/// action is still pending.
		/// </summary>
		private bool _showActionTimeout = false;

		public Transform m_roomInfos;
		public Transform m_jackpotPayoutGroup;
		public STChipStack m_totalPot;

		//  === LOG ===
		// =====================
		public GameLogView LogView;
		public Transform panLogView;

		// Jackpot Activity
		private Transform m_jackPotActGr;

		// Table List
		public TableListInGame TableListView = null;
		public Transform panTableListView;

		#endregion UI

		/// <summary>
		/// The label lookup needs m_prebetCheck to be assigned before this body runs, and InitTrans
		/// is where it gets assigned. Controller is set here, after the base constructor has
		/// returned.
		/// </summary>
		public DWPokerRazzView(DWPokerRazzApplication _controller, Transform _transform) : base(_transform)
		{
			Controller = _controller;
			m_prebetCheck.GetComponentInChildren<Text>().text = DWLocalizationManager.GetString("check").ToUpper();
		}

		public override void InitTrans(Transform _transform)
		{
			base.InitTrans(_transform);

			// Every widget below is looked up by a string key in this container. A renamed key in
			// the scene makes the lookup come back empty, and the failure only shows when the
			// field is first used.
			var container = _transform.GetComponent<ViewSerializableContainer>();

			m_gameUI = container.GetItemComponent<Transform>("m_gameUI");
			m_userId = container.GetItemComponent<Text>("m_userId");
			m_balance = container.GetItemComponent<Text>("m_balance");
			m_gameNo = container.GetItemComponent<Text>("m_gameNo");
			m_roomName = container.GetItemComponent<Text>("m_roomName");
            m_globalJackpotPrizes = container.GetItemsComponent<Text>("m_globalJackpotPrizes");
			m_jackPotContainer = container.GetItemComponent<Transform>("m_jackPotContainer");
            m_globalJackpot = container.GetItemComponent<Text>("m_globalJackpot");
			m_winnerCardRank = container.GetItemComponent<Transform>("m_winnerCardRank");
			m_dealerButton = container.GetItemComponent<Transform>("m_dealerButton");
			m_action = container.GetItemComponent<Transform>("m_action");
			m_actionGroup = container.GetItemComponent<Transform>("m_actionGroup");
			m_buyJackpotGroup = container.GetItemComponent<Transform>("m_buyJackpotGroup");
			m_buttonCheckOrCall = container.GetItemComponent<Button>("m_buttonCheckOrCall");
			m_buttonRaise = container.GetItemComponent<Button>("m_buttonRaise");
			m_buttonFold = container.GetItemComponent<Button>("m_buttonFold");
			m_buttonChat = container.GetItemComponent<Transform>("m_buttonChat");
			m_buttonEmoticon = container.GetItemComponent<Transform>("m_buttonEmoticon");
			m_buttonStandup = container.GetItemComponent<Button>("m_buttonStandup");
			m_soundSetting = container.GetItemComponent<Toggle>("m_soundSetting");
			m_jackPotMoney = container.GetItemComponent<Text>("m_jackPotMoney");
			m_buyJackpotLabel = container.GetItemComponent<Text>("m_buyJackpotLabel");
			m_buyJackpot = container.GetItemsComponent<Toggle>("m_buyJackpot");

			// Prebet Action
			m_prebetAction = container.GetItemComponent<Transform>("m_prebetAction");
			m_prebetToggle =  container.GetItemsComponent<ToggleView>("m_prebetToggle");

			m_prebetCheck = container.GetItemComponent<Transform>("m_prebetCheck");
			m_prebetCall = container.GetItemComponent<Transform>("m_prebetCall");
			m_prebetCheckOrFold = container.GetItemComponent<Transform>("m_prebetCheckOrFold");
			m_prebetCallAny = container.GetItemComponent<Transform>("m_prebetCallAny");

			CommunityCards = container.GetItemsComponent<STCard>("CommunityCards");
			Pots = container.GetItemsComponent<STChipStack>("Pots");

			PlayerLayout = container.GetItemComponent<DWTransformLayout>("PlayerLayout");
			ChipStackLayout = container.GetItemComponent<DWTransformLayout>("ChipStackLayout");
			DealerButtonLayout = container.GetItemComponent<DWTransformLayout>("DealerButtonLayout");
			// Some keys differ from the field names: CardLayout feeds DummyCardsLayout, uiLayouts
			// feeds UILayouts and m_info feeds m_roomInfos.
			DummyCardsLayout = container.GetItemComponent<DWTransformLayout>("CardLayout");
            UILayouts = container.GetItemComponent<DWTransformLayout>("uiLayouts");
            PotLayouts = container.GetItemComponent<DWTransformLayout>("PotLayouts");

			m_roomInfos = container.GetItemComponent<Transform>("m_info");
			m_jackpotPayoutGroup = container.GetItemComponent<Transform>("m_jackpotPayoutGroup");
			m_totalPot = container.GetItemComponent<STChipStack>("m_totalPot");
			panLogView = container.GetItemComponent<Transform>("panLogView");

			m_jackPotActGr = container.GetItemComponent<Transform>("m_jackPotActGr");

			// Table List on Game
			this.panTableListView = container.GetItemComponent<Transform>("panTableListView");

			DummySprite = container.GetItem<Sprite>("dummySprite");
			m_playerName = container.GetItemComponent<Text>("m_playerName");

			// DIALOG
			var cashDialogView = container.GetItemComponent<Transform>("m_cashDialogView");
			var historyDialogView = container.GetItemComponent<Transform>("m_historyDialogView");
			var jackPotWinView = container.GetItemComponent<Transform>("m_jackPotWinView");
			var runnigTextView = container.GetItemComponent<Transform>("m_runnigTextView");
			var raiseOption = container.GetItemComponent<Transform>("m_raiseOption");
			var cardRankProgress = container.GetItemComponent<Transform>("m_cardRankProgress");
			var quickbuy = container.GetItemComponent<Transform>("m_quickbuy");
			var tutorialView = container.GetItemComponent<Transform>("m_tutorialView");
			var shuffleCardView = container.GetItemComponent<Transform>("m_shuffleCardView");
			var menuView = container.GetItemComponent<Transform>("m_menuView");
			var chatView = container.GetItemComponent<Transform>("m_chatView");
			var seats = container.GetItemsComponent<Transform>("Seats");
			var players = container.GetItemsComponent<Transform>("Players");
			var emoticonDialogView = container.GetItemComponent<Transform>("m_emoticonDialogView");

			// Avatar & Frame
			this.m_avatarFrameView = container.GetItemComponent<Transform>("m_avatarFrameView");

			// Each dialog transform is wrapped in its own view object and registered with
			// AddChild. Some wrappers get this view so they can call back into the table.
			m_cashDialogView = new DWPokerRazzCashDialogView(this,cashDialogView);
			m_historyDialogView = new DWPokerRazzHistoryDialogView(historyDialogView);
			m_jackPotWinView = new DWPokerRazzJackPotWinView(jackPotWinView);
			m_runnigTextView = new DWRunningTextView(runnigTextView);
			m_raiseOption = new DWPokerRazzRaiseOptionView(this, raiseOption);
			m_cardRankProgress = new DWPokerRazzCardProgressView(cardRankProgress);
			m_quickbuy = new DWPokerRazzQuickBuyView(this, quickbuy);
			m_shuffleCardView = new DWPokerRazzShuffleCardView(this, shuffleCardView);
			m_menuView = new DWPokerRazzMenuView(menuView);
			m_chatView = new DWPokerRazzChatView(this, chatView);
			m_emoticonDialogView = new DWPokerRazzEmoticonView(emoticonDialogView);

			AddChild(m_cashDialogView); 
			AddChild(m_historyDialogView);
			AddChild(m_jackPotWinView);
			AddChild(m_runnigTextView);
			AddChild(m_raiseOption);
			AddChild(m_cardRankProgress);
			AddChild(m_quickbuy);
			AddChild(m_shuffleCardView);
			AddChild(m_menuView);
			AddChild(m_chatView);
			AddChild(m_emoticonDialogView);
			
			// LOG
			AddChild(LogView = new GameLogView(panLogView, "PokerRazz"));
			AddChild(AvatarFrameView = new AvatarFrameView(m_avatarFrameView, Controller, "PokerRazz"));

			// Placeholder shown until UpdateGameNo writes the real number.
			m_gameNo.text = "Pending";

			// Seats
			Seats = new List<DWPokerRazzSeatView>();
			// Seat views are numbered from 1 in container order, so Seats[k] belongs to seat k +
			// 1. GetSeatView and GetPlayerView rely on this offset.
			for (int i = 0; i < seats.Length; i++)
			{
				var empty = new DWPokerRazzSeatView(seats[i], i + 1);

				Seats.Add(empty);
				AddChild(empty);
			}

			Players = new List<DWPokerRazzPlayerView>();
			// Player views are kept in the same order as the seats, so Players[k] and Seats[k]
			// refer to the same seat.
			for (int j = 0; j < players.Length; j++)
			{
				var empty = new DWPokerRazzPlayerView(this, players[j]);

				Players.Add(empty);
				AddChild(empty);
			}

			m_signal = container.GetItemComponent<Transform>("m_signal");
			var signalContainer = m_signal.GetComponent<ViewSerializableContainer>();
			// SetPing indexes this array from 0 to 3, so the signal container needs at least four
			// textures.
			signalIcons = signalContainer.GetItems<Texture2D>("m_SignalIcons");
			signalIcon = signalContainer.GetItemComponent<RawImage>("m_SignalIcon");

			// posX gets one slot for each community card. If a card is missing, the method logs an
			// error and returns at once, and the steps after this loop are skipped.
			posX = new float[CommunityCards.Length];
			for(var i = 0; i < CommunityCards.Length; i++) {

				var card = CommunityCards[i];
				if(card == null)
				{
					DW.Error("No communicate cards "+i);
					return;
				}
				
				posX[i] = card.transform.localPosition.x;
			}

			// The total pot stack starts hidden.
			if(m_totalPot)
				m_totalPot.gameObject.SetActive (false);

			_showActionTimeout = false;

			//--> Get reference Action button & Texts
			// Button
			m_buttonRed = container.GetItemComponent<Button>("m_buttonFold");
			m_buttonGreenOrBlue = container.GetItemComponent<Button>("m_buttonCheckOrCall");
			m_buttonYellow = container.GetItemComponent<Button>("m_buttonRaise");
			// Text
			m_buttonRedText = m_buttonRed.transform.Find("spButtonTitle").GetComponent<Text>();
			m_buttonGreenOrBlueText = m_buttonGreenOrBlue.transform.Find("spButtonTitle").GetComponent<Text>();
			m_buttonYellowText = m_buttonYellow.transform.Find("spButtonTitle").GetComponent<Text>();

		}

		public override void Start()
		{
			base.Start();
			
			// The in-game table list is built only when its panel exists in the scene, so
			// TableListView can stay null.
			if(panTableListView)
			{
				AddChild ( 
					TableListView = new TableListInGame(panTableListView, this.Controller) 
				);
			}

			if (m_playerName)
				m_playerName.text = DWGlobal.Instance.UserId;

			// Avatar & Frame
			AvatarFrameView.controller = Controller;
		}

		/// <summary>
		/// Picks a signal icon from the round-trip time. Under 50 gives icon 0, under 100 gives
		/// icon 1, under 150 gives icon 2, and anything higher gives icon 3. For example, a ping of
		/// 120 shows icons[2].
		/// </summary>
		public void SetPing(int PingTime)
		{
			if (signalIcons == null)
				return;

			if (PingTime < 50)
				signalIcon.texture = signalIcons[0];
			else if (PingTime < 100)
				signalIcon.texture = signalIcons[1];
			else if (PingTime < 150)
				signalIcon.texture = signalIcons[2];
			else
				signalIcon.texture = signalIcons[3];
		}

		/// <summary>
		/// Every assignment runs OnMaxPlayerChanged, even when the value has not changed, so
		/// layouts and dummy cards are reapplied on each set.
		/// </summary>
		public int MaxPlayer
		{
			get { return _maxPlayer; }
			set
			{
				_maxPlayer = value;
				OnMaxPlayerChanged();
			}
		}

		public bool ActiveDealerButton
		{
			get { return m_dealerButton ? m_dealerButton.gameObject.activeSelf : false; }
			set { if (m_dealerButton) m_dealerButton.gameObject.SetActive(value); }
		}

		/// <summary>
		/// A zero or negative amount clears the label and shows the jackpot activity group. A
		/// positive amount shows the localized Buy_JP label with the amount and leaves the activity
		/// group as it is.
		/// </summary>
		public DWPokerRazzView UpdateBuyJackpot(double amount = 0.00)
		{
			if(amount <= 0.00)
			{
				m_jackPotMoney.text = string.Empty;
				IsActiveJackpotAct = true;
			}
			else
			{
				m_jackPotMoney.text = string.Format("{0}: {1}",  DWLocalizationManager.GetString("Buy_JP"), amount.ConvertToCurrencyWithoutFloating());
			}

			return this;
		}


		/// <summary>
		/// True when any buy toggle is on. The setter turns every non-null toggle on or off
		/// together.
		/// </summary>
		public bool IsBuyJackpot {
			get {
				return BuyJackpotId > 0;
			}
			set {
				for(int i = 0; i < m_buyJackpot.Length; i++) {
					var item = m_buyJackpot [i];
					if (!item) continue;

					item.isOn = value;
				}
			}
		}

		/// <summary>
		/// Returns the 1-based index of the first toggle that is on, or 0 when none is on. With
		/// toggles [off, on, on], for example, the result is 2.
		/// </summary>
		public int BuyJackpotId {
			get {
				for (int i = 0; i < m_buyJackpot.Length; i++) {
					var item = m_buyJackpot [i];
					if (!item) continue;

					if (item.isOn) {
						return i + 1;
					}
				}
				return 0;
			}
		}

		/// <summary>
		/// Applies the controller layouts for the new seat count first, then flips the dummy cards
		/// on the first half of the seats.
		/// </summary>
		protected virtual void OnMaxPlayerChanged()
		{
            this.Controller.ApplyLayouts(_maxPlayer);

			resetPlayerDummyCards();

		}

		#region Helpers
		/// <summary>
		/// A player with 1-based Id is flipped when (half % Id) &lt; half, where half =
		/// floor(MaxPlayer / 2). For Id ≤ half the remainder is less than Id, so the test passes;
		/// for Id &gt; half the remainder equals half, so it fails. With MaxPlayer 6 (half 3), Ids
		/// 1 to 3 are flipped and Ids 4 to 6 are not. With MaxPlayer 1, half is 0 and no player is
		/// flipped.
		/// </summary>
		public void resetPlayerDummyCards()
		{
			for(var idx = 0; idx < Players.Count; idx++)
			{
				var player = Players[idx];
				var Id = idx+1;

				var half = Math.Floor((double)MaxPlayer / 2.00);
				var isActive = (half % Id) < half;

				if(isActive)
					player.DoDummyReverse();
				
			}
		}
		#endregion Helpers

		#region Event Handler
		public DWPokerRazzView SetGameUIActive(bool _active)
		{
			if (m_gameUI)
				m_gameUI.gameObject.SetActive(_active);
			return this;
		}

        public DWPokerRazzView UpdateRoomName(String _roomName)
		{
			if (m_roomName)
                m_roomName.text = _roomName;
			return this;
		}

		public DWPokerRazzView UpdateGameNo(int _gameNo)
		{
            if (m_gameNo)
            {
                m_gameNo.text = "P: " + _gameNo;
            }
			return this;
		}

        public DWPokerRazzView UpdateUserId(String _userId)
        {
            if (m_userId)
            {
                m_userId.text = _userId;
            }
            return this;
        }

		public DWPokerRazzView UpdateBalance(double _balance)
		{
			if (m_balance)
			{
				m_balance.text = _balance.ConvertToCurrencyWithoutFloating();
			}
			return this;
		}

        /// <summary>
        /// Writes only as many entries as both arrays have, and appends a multiplier suffix. For
        /// example, "50" is shown as "50 x".
        /// </summary>
        public DWPokerRazzView UpdateGlobalJackpotPayrate(String[] layout)
        {
            for(int i = 0; i < m_globalJackpotPrizes.Length && i < layout.Length; i++) {
                m_globalJackpotPrizes [i].text = layout [i] + " x";
            }
            return this;
        }

		/// <summary>
		/// When price is null, the labels are left as they are. Toggles beyond the end of price get
		/// an empty label.
		/// </summary>
		public void UpdateBuyJackpotPrice(double[] price)
		{
			for(int i = 0; i < m_buyJackpot.Length; i++) {
				var item = m_buyJackpot [i];
				if (!item) continue;

                var txt = item.GetComponentInChildren<Text>();
                if (txt && price != null)
                {
                    if (i < price.Length)
                    {
                        txt.text = price[i].ConvertToCurrencyWithoutFloating();
                    }
                    else {
                        txt.text = string.Empty;
                    }
                }
                 
			}
		}

        /// <summary>
        /// Each call flips the jackpot info panel between shown and hidden.
        /// </summary>
        public void ShowJackPotInfo()
        {
            m_jackPotContainer.gameObject.SetActive(!m_jackPotContainer.gameObject.activeSelf);
        }

        /// <summary>
        /// A seat count of zero or less is logged and ignored, so MaxPlayer and the layouts keep
        /// their previous state.
        /// </summary>
        public DWPokerRazzView UpdateMaxPlayer(int maxPlayer)
		{
			if (maxPlayer <= 0)
			{
				DW.Warn(string.Format("Can't update the player seat cause by invalid size!"));
				return this;
			}

			MaxPlayer = maxPlayer;
			return this;
		}

		/// <summary>
		/// Animates the dealer button to the world position over 0.3 seconds with linear easing.
		/// ForceUpdateDealerButtonPosition below moves it at once.
		/// </summary>
		public void UpdateDealerButtonPosition(Vector3 _pos)
		{
			if (m_dealerButton)
			{
				m_dealerButton.DOMove(_pos, 0.3f).SetEase(Ease.Linear);
			}
		}

		public void ForceUpdateDealerButtonPosition(Vector3 _pos)
        {
            if (m_dealerButton)
            {
                m_dealerButton.position = _pos;
            }
        }

		/// <summary>
		/// With isSetValue true, the label is reset to zero and no animation runs. Otherwise the
		/// start value is parsed back from the displayed text, so the animation continues from what
		/// the player sees. Parsing uses the current culture with any number style. If the text
		/// cannot be parsed, the label is reset and the animation starts from 0. The value then
		/// moves to amount over 0.3 seconds, and the label is rewritten on each step.
		/// </summary>
		public DWPokerRazzView UpdateGlobalJackpot(double amount, bool isSetValue = false)
		{
            if(isSetValue)
            {
                m_globalJackpot.text = 0.0.ConvertToCurrencyWithoutFloating();
                return this;
            }

			if(m_globalJackpot)
			{
				double jackpot = 0;
                if (!double.TryParse(m_globalJackpot.text, NumberStyles.Any, CultureInfo.CurrentCulture.NumberFormat, out jackpot))
                {
                    m_globalJackpot.text = 0.0.ConvertToCurrencyWithoutFloating();
                }

				jackpot
					.Tween(amount, 0.3f, Ease.Linear,
						value => {
                            m_globalJackpot.text = value.ConvertToCurrencyWithoutFloating();
						},
						() => {}
					);
			}
			return this;
		}

		public bool TurnONOFFSound
		{
			get { return m_soundSetting && m_soundSetting.isOn; }
			set { if (m_soundSetting) m_soundSetting.isOn = value; }
		}

		/// <summary>
		/// Disables both the button's interactability and its ButtonView component, so the button
		/// stops responding and any ButtonView behaviour on it also stops.
		/// </summary>
		public bool ActiveStandUpButton
		{
			set 
			{ 
				if(m_buttonStandup) 
				{
					m_buttonStandup.interactable = value;
                    var view = m_buttonStandup.GetComponent<ButtonView>();
					if (view) view.enabled = value;
				}
			}
		}

		public bool ActiveChatButton
		{
			set 
			{ 
				if (m_buttonChat) m_buttonChat.gameObject.SetActive(value);
			}
		}
		public bool ActiveEmoticonButton
		{
			set 
			{ 
				if (m_buttonEmoticon) m_buttonEmoticon.gameObject.SetActive(value);
			}
		}

		public bool ActivePrebetActionBG
		{
			get { return m_prebetAction && m_prebetAction.gameObject.activeSelf; }
			set { if (m_prebetAction) m_prebetAction.gameObject.SetActive(value);}
		}

		public bool ActiveActionBG
		{
			get { return m_action && m_action.gameObject.activeSelf; }
			set { if (m_action) m_action.gameObject.SetActive(value);}
		}

		public bool ActiveActionGroup
		{
			get { return m_actionGroup && m_actionGroup.gameObject.activeSelf; }
			set { if (m_actionGroup) m_actionGroup.gameObject.SetActive(value);}
		}

		/// <summary>
		/// The group becomes visible only when the controller's model reports the jackpot as
		/// enabled. Setting true while it is disabled still hides the group.
		/// </summary>
		public bool ActiveBuyJackPotGroup
		{
			get { return m_buyJackpotGroup && m_buyJackpotGroup.gameObject.activeSelf; }
			set { 
                bool setActive = this.Controller.Model.isJackpotEnabled && value;
                if (m_buyJackpotGroup) m_buyJackpotGroup.gameObject.SetActive(setActive);
            }
		}

		public void ShowJackPotPayout(bool _isShow)
		{
			
			if(m_jackpotPayoutGroup) {
				m_jackpotPayoutGroup.gameObject.SetActive(_isShow);
			}
		}

		/// <summary>
		/// A null or empty value hides the winning-rank banner. Any other value shows it and writes
		/// the text into its first Text child.
		/// </summary>
		public string CardRankWinValue
		{
			set 
			{ 
				if (m_winnerCardRank == null) return;
				m_winnerCardRank.gameObject.SetActive(!string.IsNullOrEmpty(value));
				var txt = m_winnerCardRank.GetComponentInChildren<Text>();
				if(txt) txt.text = value;
			}
		}

		public bool RaiseOptionActive
		{
			get
			{
				if(m_raiseOption != null)
				{
					return m_raiseOption.gameObject.activeSelf;
				}

				return false;
			} 
			set 
			{
				if(m_raiseOption != null)
				{
					m_raiseOption.gameObject.SetActive(value);
				}
			}
		}

		/// <summary>
		/// seatNo is 1-based. Seat 0, negative numbers and numbers past the last seat return null
		/// instead of throwing. GetPlayerView and GetPot use the same rule.
		/// </summary>
		public DWPokerRazzSeatView GetSeatView(int seatNo)
		{
			var idx = seatNo - 1;
			if (idx >= Seats.Count || idx < 0)
				return null;

			return Seats[idx];
		}

		public DWPokerRazzPlayerView GetPlayerView(int seatNo)
		{
			var idx = seatNo - 1;
			if (idx >= Players.Count || idx < 0)
				return null;

			return Players[idx];
		}

		public STChipStack GetPot(int potId)
		{
			var idx = potId - 1;
			if (idx >= Pots.Length || idx < 0)
				return null;

			return Pots[idx];
		}

		/// <summary>
		/// Resets the check/call button label to the localized CHECK text and does nothing else.
		/// </summary>
		public void CheckOption()
		{
			if (!m_buttonCheckOrCall)
				return;

			var _checkButton = m_buttonCheckOrCall.transform.Find("spButtonTitle");
			if (_checkButton) {
				var checkTxt = _checkButton.GetComponent<Text>();
				if (checkTxt) {
					checkTxt.text = DWLocalizationManager.GetString("check").ToUpper();
				}
			}
		}

		/// <summary>
		/// Hides the three bet buttons, removes their listeners and blanks their labels. Call it
		/// before a new set of UpdateBetOption calls so that buttons from an earlier turn do not
		/// stay visible.
		/// </summary>
		public void ClearBetOption()
		{
			m_buttonRed.gameObject.SetActive(false);
			m_buttonRed.onClick.RemoveAllListeners();
			m_buttonRedText.text = "";

			m_buttonGreenOrBlue.gameObject.SetActive(false);
			m_buttonGreenOrBlue.onClick.RemoveAllListeners();
			m_buttonGreenOrBlueText.text = "";

			m_buttonYellow.gameObject.SetActive(false);
			m_buttonYellow.onClick.RemoveAllListeners();
			m_buttonYellowText.text = "";
		}
		/// <summary>
		/// numBtnIndex must be 0, 1 or 2, which select the red, green/blue or yellow button. The
		/// label is the localized act_name in upper case, followed by the raw chipAmount when it is
		/// above zero. For example, "call" with 200 gives "CALL 200".
		/// </summary>
		public void UpdateBetOption(int numBtnIndex, string act_name, double chipAmount)
		{
			Button BetActionButton = null;
			Text BetActionButtonText = null;

			switch (numBtnIndex)
			{
			case 0:
				{
					BetActionButton = m_buttonRed;
					BetActionButtonText = m_buttonRedText;
				}
				break;
			case 1:
				{
					BetActionButton = m_buttonGreenOrBlue;
					BetActionButtonText = m_buttonGreenOrBlueText;
				}
				break;
			case 2:
				{
					BetActionButton = m_buttonYellow;
					BetActionButtonText = m_buttonYellowText;
				}
				break;
			}

			BetActionButtonText.text =  string.Format("{0}", DWLocalizationManager.GetString(act_name).ToUpper());

			if (chipAmount > 0)
				BetActionButtonText.text += string.Format(" {0}", chipAmount);
				
			BetActionButton.gameObject.SetActive(true);

			// The listener is chosen from the upper-cased action name. A name that matches no case
			// keeps whatever listeners the button already had.
			switch (act_name.ToUpper())
			{
				case "BRING_IN":
					{
						BetActionButton.onClick.RemoveAllListeners();
						BetActionButton.onClick.AddListener(Controller.BRING_IN);
					}
					break;
				case "COMPLETE":
					{
						BetActionButton.onClick.RemoveAllListeners();
						BetActionButton.onClick.AddListener(Controller.COMPLETE);
					}
					break;
				case "FOLD":
					{
						BetActionButton.onClick.RemoveAllListeners();
						BetActionButton.onClick.AddListener(Controller.Fold);
					}
					break;
				case "CHECK":
					{
						BetActionButton.onClick.RemoveAllListeners();
						BetActionButton.onClick.AddListener(Controller.Check);
					}
					break;
				case "CALL":
					{
						BetActionButton.onClick.RemoveAllListeners();
						BetActionButton.onClick.AddListener(Controller.Call);
					}
					break;
				case "BET":
					{
						BetActionButton.onClick.RemoveAllListeners();
						BetActionButton.onClick.AddListener(Controller.Bet);
					}
					break;
				case "RAISE":
					{
						BetActionButton.onClick.RemoveAllListeners();
						BetActionButton.onClick.AddListener(Controller.Raise);
					}
					break;
				case "ALL_IN":
					{
						BetActionButton.onClick.RemoveAllListeners();
						BetActionButton.onClick.AddListener(Controller.AllIn);
					}
					break;
			}



		}

		/// <summary>
		/// Relabels the fold, check/call and raise buttons for the seat status. The raise button
		/// and raise panel are hidden first, and the raise button is shown again only when the
		/// raise options apply. When chips ≤ minRaise, the raise label reads ALL IN and the click
		/// goes to the all-in path instead of opening the raise panel. For example, with chips 500
		/// and minRaise 800 the raise button shows ALL IN.
		/// </summary>
		public void BetOption(DWPokerRazzSeatModel.StatusEnum state, double chips, double callAmount = 0, double minRaise = 0, double maxRaise = 0, double potAmount = 1)
		{
			var _checkButton = m_buttonCheckOrCall.transform.Find("spButtonTitle");
			var _raiseButton = m_buttonRaise.transform.Find("spButtonTitle");
			Text _checkText = null;
			Text _raiseText = null;

			_checkText = _checkButton.GetComponent<Text>();
			_raiseText = _raiseButton.GetComponent<Text>();

			m_buttonRaise.gameObject.SetActive(false);

			this.RaiseOptionActive = false;
			
			// Starts true only when both raise limits are positive. The switch then overrides it:
			// Call and AllIn force false, Bet and Raise force true, and Check keeps the starting
			// value.
			var _isNeedToAdjustRaiseOption = (minRaise > 0 && maxRaise > 0);
			var _isAllInThanLimit = chips <= minRaise;

			var _buttonFold = m_buttonFold.transform.Find("spButtonTitle");
			var _foldText = _buttonFold.GetComponent<Text>();
			_foldText.text = string.Format("{0}", DWLocalizationManager.GetString("fold").ToUpper());

			switch (state)
			{
			case DWPokerRazzSeatModel.StatusEnum.Check:
				{
					_checkText.text = string.Format("{0}", DWLocalizationManager.GetString("check").ToUpper());
					break;
				}
			case DWPokerRazzSeatModel.StatusEnum.Call:
				{
					_checkText.text = string.Format("{0} {1}", DWLocalizationManager.GetString("call").ToUpper(), callAmount.Convert2UnitMoney ());

					_isNeedToAdjustRaiseOption = false;
					break;
				}
			case DWPokerRazzSeatModel.StatusEnum.Bet:
				{
					_raiseText.text = string.Format("{0}", _isAllInThanLimit ? DWLocalizationManager.GetString("all_in").ToUpper() : DWLocalizationManager.GetString("P_BET").ToUpper());
					_isNeedToAdjustRaiseOption = true;

					// A call amount of zero means nothing is owed, so the button offers check.
					// Otherwise it shows call together with the amount.
					if (callAmount == 0)
						_checkText.text = string.Format("{0}", DWLocalizationManager.GetString("check").ToUpper());
					else
						_checkText.text = string.Format("{0} {1}", DWLocalizationManager.GetString("call").ToUpper(), callAmount.Convert2UnitMoney());


					break;
				}
			case DWPokerRazzSeatModel.StatusEnum.Raise:
				{
					_raiseText.text = string.Format("{0}", _isAllInThanLimit ? DWLocalizationManager.GetString("all_in").ToUpper() : DWLocalizationManager.GetString("raise").ToUpper());
					_isNeedToAdjustRaiseOption = true;

					if (callAmount == 0)
						_checkText.text = string.Format("{0}", DWLocalizationManager.GetString("check").ToUpper());
					else
						_checkText.text = string.Format("{0} {1}", DWLocalizationManager.GetString("call").ToUpper(), callAmount.Convert2UnitMoney());


					break;
				}
			case DWPokerRazzSeatModel.StatusEnum.AllIn:
				{
					_checkText.text = string.Format("{0}", DWLocalizationManager.GetString("all_in").ToUpper());
					_isNeedToAdjustRaiseOption = false;
					break;
				}
			}

			// When the raise path applies, the raise button's old listeners are removed, the new
			// one is attached, and the raise panel is given the chips, pot and limits for its
			// slider.
			if (_isNeedToAdjustRaiseOption)
			{
				if (m_buttonRaise)
				{
					m_buttonRaise.gameObject.SetActive(true);
					m_buttonRaise.onClick.RemoveAllListeners();
				}

				if (_isAllInThanLimit)
				{
					m_buttonRaise.onClick.AddListener(() => OnClickedRaiseAllIn(chips));
				}
				else
				{
					m_buttonRaise.onClick.AddListener(OnClickedBetOrRaise);
				}

				if (m_raiseOption != null)
				{
					m_raiseOption.SetOption(chips, potAmount, minRaise, maxRaise);
				}
			}
		}

		void OnClickedRaiseAllIn(double amount)
		{

		}

		/// <summary>
		/// Opens the raise option panel that BetOption set up with the current limits.
		/// </summary>
		void OnClickedBetOrRaise()
		{
			this.RaiseOptionActive = true;
		}
		#endregion

		#region Dealer Dialog
		public void ShowCashDialog(DWPokerRazzCashDialogView.Params _params)
		{
			if (m_cashDialogView == null)
				return;
			m_cashDialogView.Shown(_params);
		}

		public void HideCashDialog()
		{
			if (m_cashDialogView == null)
				return;
			m_cashDialogView.Hide();
		}

		/// <summary>
		/// Showing and hiding go through the dialog's own OnShow and OnHide methods, not through
		/// plain activation.
		/// </summary>
		public bool ActiveHistoryDialog
		{
			set {
				if (m_historyDialogView != null) {
					if (value)
						m_historyDialogView.OnShow ();
					else
						m_historyDialogView.OnHide ();
				}
			}
		}

		/// <summary>
		/// -999 is the default hand type used when no hand is passed. Both values are passed
		/// through to the progress view unchanged.
		/// </summary>
		public void UpdateCardRankProgress(int _handType = -999, STCard.STCardData[] _cards = null)
		{
			if (m_cardRankProgress == null)
				return;
			m_cardRankProgress.UpdateCardRankProgress(_handType, _cards);
		}

		public void CaptureScreenShot()
		{
            if (m_historyDialogView != null)
                m_historyDialogView.CaptureScreenShot();
		}

		public DWPokerRazzCardProgressView.CardRankResult GetCardRank(int _handType, STCard.STCardData[] _cards)
        {
            return this.m_cardRankProgress.GetCardRank(_handType, _cards);
        }
		
		public void ShowEmoticonDialog()
		{
			if (m_emoticonDialogView != null)
				m_emoticonDialogView.Show();
		}

		public void ShowJackPotWinner(string _userName, double _jackPotMoney, string _prizeName)
		{
			if (m_jackPotWinView != null)
				m_jackPotWinView.Show(_userName, _jackPotMoney, _prizeName);
		}

		public void HideJackPotWinner()
		{
			if (m_jackPotWinView != null)
				m_jackPotWinView.Hide();
		}

		public string RunningText {

			set {
				if (m_runnigTextView == null)
					return;
				m_runnigTextView.Value = value;
			}
		}

		public void ShowQuickBuy(DWPokerRazzQuickBuyView.Param _params)
		{
			if (m_quickbuy != null)
				m_quickbuy.Show(_params);
		}

		public void HideQuickBuy()
		{
			if (m_quickbuy != null)
				m_quickbuy.Hide();
		}

		public void ShowTutorial(string _webURL)
		{
			DW.Utils.OpenWebView(_webURL);
		}
		
		/// <summary>
		/// Each active community card whose rank and suit match a card in hankCards turns white.
		/// The other active cards get the default highlight colour, and inactive cards are not
		/// touched. A null hankCards gives every active card the default colour.
		/// </summary>
		public void HighlightCommunityCards(STCard.STCardData[] hankCards)
		{
			List <STCard.STCardData> toHighlight = new List<STCard.STCardData>();
			if(hankCards != null)
				toHighlight.AddRange(hankCards);

			for (int i = 0; i < CommunityCards.Length; i++)
			{
				var card = CommunityCards[i];
				if(!card || !card.gameObject.activeSelf)
					continue;

				STCard.STCardData card_data = null;
				foreach (STCard.STCardData data in toHighlight)
				{
					if(data.rank == card.Rank && data.suit == card.Suit) {
						card_data = data;
						break;
					}
				}

				if(card_data != null)
					card.image.color = Color.white;
				else
					card.image.color = DWGlobal.HIGHLIGHT_COLOR_DEFAULT;
			}
		}

		/// <summary>
		/// Puts every community card back to white, including inactive ones.
		/// </summary>
		public void HighlightCommunityCardsReset()
		{
			for (int i = 0; i < CommunityCards.Length; i++)
			{
				var card = CommunityCards[i];
				if(!card)
					continue;

				card.image.color = Color.white;
			}
		}

        /// <summary>
        /// Raises each active card that is part of the hand by 20 local units. The offset adds up:
        /// calling this twice on the same cards lifts them by 40, so callers must reset the
        /// positions between calls.
        /// </summary>
        public void UpperPlayerCardsUse(STCard[] listCards, STCard.STCardData[] hankCards)
        {
            List<STCard.STCardData> toHighlight = new List<STCard.STCardData>();
            if (hankCards != null)
                toHighlight.AddRange(hankCards);

            for (int i = 0; i < listCards.Length; i++) {
                var card = listCards[i];
                if(!card || !card.gameObject.activeSelf)
                    continue;

                STCard.STCardData card_data = null;
                foreach (STCard.STCardData data in toHighlight)
                {
                    if(data.rank == card.Rank && data.suit == card.Suit) {
                        card_data = data;
                        break;
                    }
                }

				if (card_data != null) {
					var targetPos = new Vector3 (
						card.transform.localPosition.x,
						card.transform.localPosition.y + 20f,
						card.transform.localPosition.z
					);
					card.transform.localPosition = targetPos;
				}


            }
        }

		/// <summary>
		/// Highlight the correspondent card as user used.
		/// </summary>
		/// <param name="listCards">List cards.</param>
		/// <param name="hankCards">Han cards.</param>
		public void HighlightPlayerCard(STCard[] listCards, STCard.STCardData[] hankCards)
		{
			// Uses two passes. The first gives every non-null card the default colour, including
			// inactive ones. The second turns the active cards that match hankCards by rank and
			// suit back to white.
			List <STCard.STCardData> toHighlight = new List<STCard.STCardData>();
			if(hankCards != null)
				toHighlight.AddRange(hankCards);
			
			// First we highlight all the cards
			for (int i = 0; i < listCards.Length; i++) {
				var card = listCards[i];
				if(!card)
					continue;

				card.image.color = DWGlobal.HIGHLIGHT_COLOR_DEFAULT;
			}

			for(int i = 0; i < listCards.Length; i++) {
				var card = listCards[i];
				if(!card || !card.gameObject.activeSelf)
					continue;

				STCard.STCardData card_data = null;
				foreach (STCard.STCardData data in toHighlight)
				{
					if(data.rank == card.Rank && data.suit == card.Suit) {
						card_data = data;
						break;
					}
				}
				if(card_data != null) {
                    card.image.color = Color.white;
				}
			}


		}

		/// <summary>
		/// Each player view resets its own card highlights.
		/// </summary>
		public void UnHighlightPlayerCards()
		{
			for (int i = 0; i < Players.Count; i++)
			{
				var player = Players[i];
				player.resetHighlightCards();
			}
		}

		public bool IsPrebetChecked
        { 
            get {
                for (int i = 0; i < m_prebetToggle.Length; i++) {
                    if (m_prebetToggle [i] && m_prebetToggle [i].IsOn)
                        return true;
                }
                return false;
            }
        }

		public string PrebetAction
		{
            get {
                for (int i = 0; i < m_prebetToggle.Length; i++) {
                    if (m_prebetToggle [i] && m_prebetToggle [i].IsOn)
						return m_prebetToggle [i].notification + "@change";
                }
                return String.Empty;
            }
		}

        /// <summary>
        /// Turns on every toggle whose notification equals action, and does not turn the others
        /// off. A null or empty action changes nothing.
        /// </summary>
        public void PrebetCheckAction(string action)
        {
            for (int i = 0; i < m_prebetToggle.Length; i++)
            {
                if (!string.IsNullOrEmpty(action) && m_prebetToggle[i] && m_prebetToggle[i].notification == action)
                    m_prebetToggle[i].IsOn = true;
            }
        }

        public void PrebetResetAction()
        {
            for (int i = 0; i < m_prebetToggle.Length; i++)
            {
                if (m_prebetToggle[i] && m_prebetToggle[i].IsOn)
                    m_prebetToggle[i].IsOn = false;
            }
        }

		/// <summary>
		/// Update the prebet status
		/// </summary>
		/// <param name="_amount">Call Amount</param>
		/// <param name="_meChips">Me chips.</param>
		/// <param name="isCallAmountChange">If set to <c>true</c> call amount updated = reset call action.</param>
		public void UpdatePrebetAction(double _amount, double _meChips, bool isCallAmountChange = false )
		{
			var _callAmount = _amount;
			var _chips = _meChips;

			if (_callAmount < _chips)
			{
				m_prebetCallAny.GetComponentInChildren<Text>().text = DWLocalizationManager.GetString("callany").ToUpper();
				m_prebetCheckOrFold.GetComponentInChildren<Text>().text = DWLocalizationManager.GetString("checkfold").ToUpper();

				// A call is owed, so check is hidden and turned off, and the fold button replaces
				// check/fold. For example, with call 200 and chips 1000, CALL ANY and FOLD are
				// shown.
				if (_callAmount > 0)
				{

					var checkType = m_prebetCheck.GetComponent<ToggleView>();

					m_prebetCheck.gameObject.SetActive(false);
					m_prebetCall.gameObject.SetActive(false);
					m_prebetCallAny.gameObject.SetActive(true);
					m_prebetCheckOrFold.gameObject.SetActive(true);

					m_prebetCall.GetComponentInChildren<Text>().text = string.Format("{0} {1}", DWLocalizationManager.GetString("call").ToUpper(), _callAmount.Convert2UnitMoney());

					if (_callAmount <= 0)
						m_prebetCall.gameObject.SetActive(false);					

					m_prebetCheckOrFold.GetComponentInChildren<Text>().text = string.Format("{0}", DWLocalizationManager.GetString("fold").ToUpper());

					checkType.IsOn = false;

                    // When the call amount has changed, a call chosen earlier is cleared, so it is
                    // not applied to a different amount.
                    if (isCallAmountChange)
                    {
                        m_prebetCall.GetComponent<ToggleView>().IsOn = false;
                    }

				}
				else
				{
					// Nothing is owed, so check, call any and check/fold are shown with the labels
					// set above. For example, call 0 with chips 1000 lands here.
					m_prebetCheck.gameObject.SetActive(true);
					m_prebetCall.gameObject.SetActive(false);
					m_prebetCallAny.gameObject.SetActive(true);
					m_prebetCheckOrFold.gameObject.SetActive(true);

					DW.Log(string.Format("Prebet Type 1 "));
				}
			} 
			else if (_chips > 0)
			{
				var newCall = Math.Min (_callAmount, _chips);

				m_prebetCheck.gameObject.SetActive(false);
				m_prebetCall.gameObject.SetActive(false);
				m_prebetCallAny.gameObject.SetActive(true);
				m_prebetCheckOrFold.gameObject.SetActive(true);

				// The call meets or exceeds the stack, so call any turns into an all-in for the
				// whole stack. For example, call 800 with chips 500 shows ALL IN with 500.
				m_prebetCallAny.GetComponentInChildren<Text>().text = string.Format("{0} {1}", DWLocalizationManager.GetString("all_in").ToUpper(), _meChips.Convert2UnitMoney());
				m_prebetCheckOrFold.GetComponentInChildren<Text>().text = string.Format("{0}", DWLocalizationManager.GetString("fold").ToUpper());
			}
			else
			{
				m_prebetCheck.gameObject.SetActive(false);
				m_prebetCall.gameObject.SetActive(false);
				m_prebetCallAny.gameObject.SetActive(false);
				m_prebetCheckOrFold.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// idx indexes the same way as CommunityCards. The value is the x position recorded in
		/// InitTrans.
		/// </summary>
		public float getCommunicateCardsPosX(int idx) {
			return posX[idx];
		}

		/// <summary>
		/// Cancels any pending timeout, marks the action as pending, and starts a one-second delay
		/// before the loading overlay appears. Calls made on the first MonoBehaviour found on this
		/// object's transform.
		/// </summary>
		public void doSetActionLoadingTime() {
			transform.GetComponent<MonoBehaviour>().StopCoroutine("ActionTimeout");
			this._showActionTimeout = true;
			transform.GetComponent<MonoBehaviour>().StartCoroutine(ActionTimeout(1f));
		}

		IEnumerator ActionTimeout(float _time = 1f) {
			yield return new WaitForSeconds(_time);
			// Reads the flag only when the delay ends. If doStopActionLoading has run in the
			// meantime, the flag is false and the overlay stays hidden.
			UIManage.IsLoadingModelVisible = _showActionTimeout;
		}

		/// <summary>
		/// The flag is cleared before the overlay is hidden, so a timeout that is still pending
		/// sets the overlay to hidden as well.
		/// </summary>
		public void doStopActionLoading() {
			this._showActionTimeout = false;
			UIManage.IsLoadingModelVisible = false;
			transform.GetComponent<MonoBehaviour>().StopCoroutine("ActionTimeout");
		}

		/// <summary>
		/// Shows or hides the log button and the log view together, and only when the log view and
		/// its button both exist.
		/// </summary>
		public bool ActiveLogButton
		{
			set 
			{  
				if (LogView != null && LogView.btnShow != null) { 
					LogView.btnShow.gameObject.SetActive(value);  
					LogView.gameObject.SetActive(value);
				}
			}
		}

		public bool IsActiveJackpotAct
		{
			get {
				if(m_jackPotActGr)
					return m_jackPotActGr.gameObject.activeSelf;

				return false;
			}

			set
			{

				if(m_jackPotActGr)
					m_jackPotActGr.gameObject.SetActive(value);
			}
		}
		#endregion
	}
}
