/*
 * Drives one table of a four-seat card game in Unity by relaying server events to a seat model and
 * to the views. Awake builds the model, the view and the network layer, and Start then joins the
 * room and pings the server every 60 seconds. Server callbacks such as TakeSit, DealCards, Scoop
 * and the balance methods first update the matching ChineseSeatModel and then its seat view, while
 * the Request methods send the player's own actions back through Network. Coroutines run on a
 * helper behaviour set in InitTrans, and they handle countdowns, delayed jackpot hiding,
 * screenshots and orientation switches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeLib;
using com.kleberswf.lib.core;
using Valvanix.Controller.Games.Chinese.Logic;
using Valvanix.Controller.Games.Chinese.Model;
using Valvanix.Controller.Games.Chinese.Network;
using Valvanix.Controller.Games.Chinese.View;
using Valvanix.Manager;
using Valvanix.View;
using static Frameworks.Casino.STCard;
using SmartFox;
using Ralnerex.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.Chinese.Controller
{
    public class ChineseGameController : UnityTransform, IBaseController
    {
        #region Variables
        #region Public Static
        public const string POOL_NAME = "Chinese";
        public const int MAX_PLAYER = 4;
        #endregion

        #region Public
        public ChineseGameView View;
        public ChineseGameModel Model;
        public ChineseGameNetworkInterface Network;

        /// <summary>
        /// Gives null when Network is some other network type, since it uses an "as" cast.
        /// </summary>
        public ChineseGameNetworkSFS2X NetworkSFS2X
        {
            get
            {
                return Network as ChineseGameNetworkSFS2X;
			}
		}

		/// <summary>
		/// Handle of the running prepare-start countdown, kept so that SetPrepareStartTime can stop
		/// the old one before it starts a new one.
		/// </summary>
		private Coroutine crtCountPrepareStartTime = null;

		/// <summary>
		/// Reset to 0 by both ClearHand and ClearView.
		/// </summary>
		public int TimeoutSwapCard
		{
			get;
			set;
		}

		public bool IsDealing 
		{
			get;
			set;
		}

		public bool IsConnectionLost 
		{
			get;
			set;
		}

		public bool IsRequestExitToLobby
		{
			get;
			set;
		}

		public bool IsExitToLobbyRunning
		{
			get;
			set;
		}

		#endregion
		#endregion Variables

		#region Notification Event
		/// <summary>
		/// Event names matched in OnNotification.
		/// </summary>
		public const string NOTIFY_EMOTICON_DIALOG = "menu_Emoticon@click";
		public const string NOTIFY_LOG_CLICKED = "log@click";
		public const string NOTIFY_EMOTICON_SELECT = "sticker@click";
		public const string NOTIFY_BUY_JACKPOT_CLICKED = "buyjackpot@change";
		public const string NOTIFY_JACKPOT_INFO = "jackPotInfo@click";
		#endregion Notification Event

		#region UnityEngine function

		/// <summary>
		/// OnSceneLoaded runs here, so Model, View and Network already exist when Start calls
		/// Network.Joined.
		/// </summary>
		public override void Awake ()
		{
			base.Awake ();
			OnSceneLoaded ();
		}

		public override void Start ()
		{
			base.Start ();
			// The first ping goes out at once, because IntervalPing sends before it waits, and
			// then one follows every 60 seconds.
			Network.Joined ();
			MonoBehaviour.StartCoroutine (IntervalPing ());
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			// Casts the network layer to SmartFoxController so it can be torn down. The call to
			// StoptExtendSession ends the session extension that OnSceneLoaded started.
			if(Network != null) ((SmartFoxController)Network).OnDestroy();
			UIManage.Instance.StoptExtendSession ();
		}

		#endregion
		#region IBaseController implementation

		public override void InitTrans (Transform transform)
		{
			base.InitTrans (transform);
			// Reuses an EmptyBehaviour already on the object, or adds one if there is none. Every
			// coroutine in this class runs on this behaviour.
			this.MonoBehaviour = this.gameObject.GetComponent<EmptyBehaviour> () ?? gameObject.AddComponent<EmptyBehaviour> ();
		}

		public void OnNotification (string p_event, object p_target, params object[] p_data)
		{
			// Handles the events that act on this controller. Each event, handled here or not, is
			// then also passed on to the table list view.
			switch (p_event) {
			case NOTIFY_LOG_CLICKED:
				View.LogView.Show ();
				break;
			case NOTIFY_EMOTICON_DIALOG:
				// The emoticon dialog opens only while the room's emoticon button is interactable.
				if (View.RoomView.btnEmoticon.interactable)
					View.EmoticonView.Show ();
				break;
			case NOTIFY_EMOTICON_SELECT:
				// The first data item is the emoticon id. Null or empty ids are dropped in
				// RequestSendEmoticon.
				RequestSendEmoticon (Convert.ToString (p_data [0]));
				break;
			case NOTIFY_BUY_JACKPOT_CLICKED:
				RequestBuyJackpot ();
				break;
			case NOTIFY_JACKPOT_INFO:
				View.RoomView.ToggleJackpotContentActive ();
				break;
			}
			View.TableListView.OnNotification (p_event,p_target,p_data);
		}

		public void OnSceneLoaded ()
		{
			Model = new ChineseGameModel (this);
			View = new ChineseGameView (this, transform);
			View.ClearView ();
			AddChild (View);
			View.RoomView.StartPingSignal ();

			UIManage.Instance.StartExtendSession ();

			// A network layer is built only for the SFS2X connection type. For any other type
			// Network stays unset, and the error dialog's Ok button calls RequestExitToLobby.
			if (SmartfoxConnector.Instance.ConnectionType == SFSInterface.SFS2X) {
				Network = new ChineseGameNetworkSFS2X (this);
			} else {
				DW.Error ("Unsupported connection type!");
				UIManage.ShowMessageDialog ("Error", "", UIMessageDialogActionStyle.Ok, (action) => {
					RequestExitToLobby ();
				});
			}
		}
		#endregion

		public void ClearHand ()
		{
			View.ClearHand ();
			Model.ClearHand ();
			TimeoutSwapCard = 0;
		}

		public void ClearView ()
		{
			View.ClearView ();

			TimeoutSwapCard = 0;
		}

		/// <summary>
		/// Fills the seat's model fields and shows the player. When the local user sits, the
		/// jackpot bar, the stand-up button and the emoticon/log buttons are turned on.
		/// </summary>
		public void TakeSit (string userId, int seatNo, string avatar, double betAmount, double balance)
		{
			ChineseSeatModel seat = GetSeatBySeatNo (seatNo);
			if (seat != null) {
				seat.betAmount = betAmount;
				seat.userId = userId;
				seat.balance = balance;
				seat.SeatView.TakeSit (userId, balance, avatar);
				if (userId==DWGlobal.Instance.UserId) {
					View.RoomView.ShowBuyJackpotBar ();
					View.MenuView.btnStandUp.interactable = true;
					View.RoomView.ShowEmoLogBtn ();
				}
			}
			UpdateSeatVisible ();
		}
		/// <summary>
		/// Clears the seat back to empty values. When it is the local user, the controls that
		/// TakeSit turned on are turned off again.
		/// </summary>
		public void StandUp (string userId, int seatNo)
		{
			ChineseSeatModel seat = GetSeatBySeatNo (seatNo);
			if (seat != null) {
				seat.betAmount = 0;
				seat.userId = string.Empty;
				seat.balance = 0;
				seat.SeatView.StandUp ();
				if (userId == DWGlobal.Instance.UserId) {
					View.MenuView.btnStandUp.interactable = false;
					View.RoomView.HideBuyJackpotBar ();
					View.RoomView.HideEmoLogBtn ();
				}
			}
			UpdateSeatVisible ();
		}
		/// <summary>
		/// Updates the model and the view on their own, so a seat missing in one of them does not
		/// stop the other. For the local user the bet panel closes and the amount is stored
		/// truncated to an int, for example 150.75 becomes 150.
		/// </summary>
		public void BetMain (string userId, int seatNo, double betAmount)
		{
			ChineseSeatModel seat = Model.GetSeatBySeatNo (seatNo);
			if (seat != null) {
				
				seat.betAmount = betAmount;
			}
			ChineseSeatView seatView = View.GetSeatBySeatNo (seatNo);
			if (seatView != null) {
				seatView.ShowBet (betAmount);
			}
			if (IsMe (userId)) {
				View.BetView.Hide ();
				View.BetView.UpdateLastBet ((int)betAmount);
			}

		}

		public void BetSide (string userId, int seatNo, string targetId)
		{
			//do nothing
		}

		public void ShowCardView (List<STCardData> cards)
		{
			ChineseSeatModel me = Model.Me;
			if (me != null) {
				View.CardView.Show (cards);
			}
		}

		public void HideCardView ()
		{
			View.CardView.Hide ();
		}

		public void HideStatus (int seatNo)
		{
			ChineseSeatView seatView = View.GetSeatBySeatNo(seatNo);
			if (seatView != null) {
				seatView.HideStatus ();
			}
		}

		/// <summary>
		/// The model flag is set for both values, but the seat view is only changed when isReady is
		/// true, so false leaves any status that is showing.
		/// </summary>
		public void SetReady (int seatNo, bool isReady)
		{
			ChineseSeatModel seatModel = Model.GetSeatBySeatNo (seatNo);
			if (seatModel != null) {
				seatModel.isReady = isReady;
			}

			ChineseSeatView seatView = View.GetSeatBySeatNo (seatNo);
			if (seatView && isReady) {
				seatView.HideStatus ();
				seatView.UpdateStatusReady ();
			}
		}

		public void SetPlaying (int seatNo, bool isPlaying)
		{
			ChineseSeatModel seatModel = Model.GetSeatBySeatNo (seatNo);
			if (seatModel != null) {
				seatModel.isPlaying = isPlaying;
			}
		}

		/// <summary>
		/// Works like SetReady: the mis-set status is shown only when isMisSet is true.
		/// </summary>
		public void SetMisSet (int seatNo, bool isMisSet)
		{
			ChineseSeatModel seatModel = Model.GetSeatBySeatNo (seatNo);
			if (seatModel != null) {
				seatModel.isMisSet = isMisSet;
			}

			ChineseSeatView seatView = View.GetSeatBySeatNo(seatNo);
			if (seatView && isMisSet) {
				seatView.HideStatus ();
				seatView.UpdateStatusMisSet ();
			}
		}

		public void SetHasNatural(string userId, int seatNo, bool hasNatural){
			ChineseSeatModel seatModel = Model.GetSeatBySeatNo (seatNo);
			if (seatModel != null) {
				seatModel.hasNatural = hasNatural;
			}
		}

		public void ApplyCards (string userId, int seatNo, List<STCardData> cards, List<string> rankNames, bool isMisSet)
		{

		}

		/// <summary>
		/// A zero amount counts as a win and goes through ShowWinnner.
		/// </summary>
		public void ShowWinLose (int seatNo, double winLoseAmount, double feeAmount = 0)
		{
			ChineseSeatModel seatModel = GetSeatBySeatNo (seatNo);
			if (seatModel != null) {
				if(winLoseAmount >= 0)
				{
					seatModel.SeatView.ShowWinnner(winLoseAmount,feeAmount);
				}
				else
				{
					seatModel.SeatView.ShowLoser(winLoseAmount,feeAmount);
				}
			}
		}

		/// <summary>
		/// Writes one rank label per entry in rankNames. A specialRank that is not empty and not
		/// "NONE" (in any letter case) replaces every label, so ranks ["Pair","Flush"] with
		/// specialRank "Dragon" show "Dragon" twice.
		/// </summary>
		public void ShowCards (string userId, int seatNo, List<STCardData> cards, List<string> rankNames,string specialRank="")
		{
			ChineseSeatModel seat = Model.GetSeatBySeatNo (seatNo);
			if (seat != null) {
				seat.UpdateCards (cards);
			}
			ChineseSeatView seatView = View.GetSeatBySeatNo (seatNo);
			if (seatView != null) {
				seatView.UpdateCards (cards);

				for (int i = 0 ; i < rankNames.Count ; i++) {
					string rank = rankNames [i];

					if (!string.IsNullOrEmpty (specialRank) && specialRank.ToUpper () != "NONE") {
						rank = specialRank;
					}
					seatView.UpdateRank (i, rank);
				}
			}
	
		}

		/// <summary>
		/// The bet panel opens only for a seated local user who is not the dealer. The room timer
		/// starts in every case.
		/// </summary>
		public void ShowBetView (float time)
		{
			ChineseSeatModel me = Model.Me;
			if (me != null && !(me.IsDealer)) {
				View.BetView.Show ();
				View.BetView.StartTimer (time);
			}
			View.RoomView.StartTimer (time);
		}

		/// <summary>
		/// Reopens the bet panel for the local non-dealer user while the model is in betting. The
		/// panel's timer restarts from the number shown in the room timer text, and empty text
		/// counts as 0.
		/// </summary>
		public void UpdateBetView (string userId, int seatNo)
		{
			if (userId == DWGlobal.Instance.UserId && seatNo != Model.dealerSeatNo) {
				if (Model.IsBetting ()) {
					var timerString = View.RoomView.txtTimer.text;
					var timer = string.IsNullOrEmpty (timerString) ? 0 : Convert.ToInt32(timerString);

					View.BetView.Show ();
					View.BetView.StartTimer (timer);
				}
			}
		}

		public void HideBetView ()
		{
			View.BetView.Hide ();
		}

		public void ShowChatMessage (int seatNo, string message)
		{
			ChineseSeatModel seat = GetSeatBySeatNo (seatNo);
			if (seat != null) {
				seat.SeatView.ShowChat (message);
			}
		}

		public void ShowEmoticon (int seatNo, string pack, string emo)
		{
			ChineseSeatModel seat = GetSeatBySeatNo (seatNo);
			if (seat != null) {
				seat.SeatView.ShowEmoticon (pack, emo);
			}
		}

		public void DealCards (string userId, int seatNo, List<STCardData> cards, bool dummy = false, bool force = false)
		{
			ChineseSeatView seat = View.GetSeatBySeatNo (seatNo);
			if (seat != null) {
				
				seat.ShowAllCards (cards, dummy, force);
			}
		}
		/// <summary>
		/// Does not use the passed cards or showCards. It deals the dummy hand from CreateDummyHand
		/// and marks it as dummy.
		/// </summary>
		public void DealCardsImmediately(string userid, int seatNo, List<STCardData> cards, bool showCards = true, bool force = false)
		{
			DealCards (userid, seatNo,ChineseGameNetworkSFS2X.CreateDummyHand (), true, force);
		}

		public void GetListRoom ()
		{
			if (Network != null) {
				((ChineseGameNetworkSFS2X)Network).SendRequestListRoom ();
			}
		}

		/// <summary>
		/// A player still in a hand gets a notice and is not moved. Otherwise a change-room request
		/// for the table id is sent.
		/// </summary>
		public void ChangeRoom (int _tableId)
		{
			if (Model.IsMePlaying) {
				UIManage.ShowMessageDialog ("", DWLocalizationManager.GetString ("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok);
			} else {
				var networkConnector = ((ChineseGameNetworkSFS2X)Network);
				networkConnector.SendChangeRoomById (_tableId);
			}
		}

		/// <summary>
		/// The status is shown for both values, unlike SetReady and SetMisSet, because
		/// UpdateStatusSwap receives the flag itself.
		/// </summary>
		public void SetSwapCardStatus (string userId, int seatNo, bool isSwapCard)
		{
			ChineseSeatModel seatModel = Model.GetSeatBySeatNo (seatNo);
			if (seatModel != null) {
				seatModel.isSwapCard = isSwapCard;
			}

			ChineseSeatView seatView = View.GetSeatBySeatNo (seatNo);
			if (seatView != null) {
				seatView.HideStatus ();
				seatView.UpdateStatusSwap (isSwapCard);
			}
		}

		/// <summary>
		/// Pairs user ids with swap counts by index and uses only the length of the shorter array.
		/// Each seat first plays a drop animation, then its callback deals that many face-down
		/// cards. userid and cardcount are copied inside the loop so that each callback keeps its
		/// own values.
		/// </summary>
		public void SwapCards (string [] listUserId, int [] listCardSwapCount)
		{
			int len = Math.Min (listUserId.Length, listCardSwapCount.Length);
			if (len > 0) {
				for (int i = 0 ; i < len ; i++) {
					ChineseSeatView seatView = this.View.GetSeatByUserId (listUserId [i]);
					string userid = listUserId [i];
					int cardcount = listCardSwapCount [i];

					seatView.DropCard (cardcount, () => {
						this.DealCards (userid, seatView.seatNo, CreateSwapDummyHand (cardcount), true);
					});
				}
			}
		}

		/// <summary>
		/// Builds cardCount face-down cards. A count of 0 or less gives an empty list.
		/// </summary>
		public List<STCardData> CreateSwapDummyHand (int cardCount)
		{
			List<STCardData> cards = new List<STCardData> ();
			for (int i = 0 ; i < cardCount ; i++) {
				cards.Add (new STCardData () {
					suit = Frameworks.Casino.STCard.STCardSuit.BACK,
					rank = Frameworks.Casino.STCard.STCardRank.BACK
				});
			}
			return cards;
		}



		/// <summary>
		/// Labels show the localized total with a plus sign only above zero, so 2 becomes "…:+2",
		/// -3 becomes "…:-3" and 0 becomes "…:0". The cannon animation plays only when both seats
		/// are found, and the direction comes from GetShootAnimationString.
		/// </summary>
		public void Scoop (string fromUserId, string toUserId, int fromTotalUnit, int toTotalUnit)
		{
			var from = this.View.GetSeatByUserId (fromUserId);
			var to = this.View.GetSeatByUserId (toUserId);

			if (from != null)
				from.SetGainedTotal (string.Format ("{0}:{1}{2}", DWLocalizationManager.GetString ("P_TOTAL"), (fromTotalUnit > 0 ? "+" : ""), fromTotalUnit));
			if (to != null)
				to.SetGainedTotal (string.Format ("{0}:{1}{2}", DWLocalizationManager.GetString ("P_TOTAL"), (toTotalUnit > 0 ? "+" : ""), toTotalUnit));
			if (from != null && to != null) {
				from.CanonView.Shoot (to.transform, View.GetAnimByName (GetShootAnimationString (from, to)));
			}
		}

		public void ShowUnitWinLose (string userId, int seatNo, ChineseGameLogic.ShowdownStage stage, double unitWinLose, double unitTotal)
		{
			var seatView = this.View.GetSeatBySeatNo (seatNo);
			if (seatView != null) {
				seatView.UpdateUnitGained (stage, unitWinLose, unitTotal);
			}
		}

		/// <summary>
		/// Restarts the room timer and the bet panel timer with the same value, so both show the
		/// same countdown.
		/// </summary>
		public void UpdateTimer (float timer)
		{
			View.RoomView.StartTimer (timer);
			View.BetView.StartTimer (timer);
		}

		public void UpdateRoomInfo (string tableName, int maxPlayer, double minBet, double maxBet)
		{
			Model.tableName = tableName;
			Model.maxPlayer = maxPlayer;
			Model.minBet = minBet;
			Model.maxBet = maxBet;
		}

		public void UpdateRoomTitle (string title)
		{
			View.RoomView.txtRoomTitle.text = title;
		}

		/// <summary>
		/// Shows the localized period label in upper case followed by the number, for example
		/// "&lt;label&gt;: 12".
		/// </summary>
		public void UpdatePeriod (int period)
		{
			Model.period = period;
			View.RoomView.txtGameNo.text = DWLocalizationManager.GetString ("P_PER").ToUpperInvariant () + ": " + (period).ToString ();
		}

		public void UpdateDealer (int dealerSeatNo)
		{
			Model.dealerSeatNo = dealerSeatNo;
		}

		public void UpdateGamePlaying (bool isPlaying)
		{
			Model.isPlaying = isPlaying;
		}

		public void UpdateUserPlaying (string userId, bool isPlaying)
		{
			ChineseSeatModel seat = GetSeatByUserId (userId);
			if (seat != null) {
				seat.isPlaying = isPlaying;
			}
		}

		public void UpdateWaitingMessage (string waitingText)
		{
			
		}

		public void UpdateUserInfo (string userId, double balance)
		{
			View.RoomView.txtUserId.text = userId;
			View.RoomView.txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating (balance);
		}

		public void UpdateRunningText (string runningText)
		{
			if (!string.IsNullOrEmpty (runningText)) {
				View.RunnigTextView.Value = runningText;
			}
		}

		/// <summary>
		/// Marks the game and every seat as no longer playing. Cards and balances are not changed.
		/// </summary>
		public void UpdateFinish ()
		{
			Model.isPlaying = false;
			for (int i = 0 ; i < Model.Seats.Count ; i++) {
				Model.Seats [i].isPlaying = false;
			}
		}

		public void UpdateLastBet (int betAmount)
		{
			View.BetView.UpdateLastBet (betAmount);
		}

		/// <summary>
		/// The card view is only updated for the local user's seat. Other seats change in the model
		/// only.
		/// </summary>
		public void UpdateCards (int seatNo, List<STCardData> cards)
		{
			var seat = GetSeatBySeatNo (seatNo);
			if (seat != null) {
				seat.UpdateCards (cards);
				if (seat.IsMe) {
					View.CardView.UpdateCards (cards);
				}
			}
		}

		/// <summary>
		/// hasMe is true when the local user has no seat. In that case the panel of each empty seat
		/// is shown, and once the user is seated every seat's panel is hidden.
		/// </summary>
		public void UpdateSeatVisible ()
		{
			List<ChineseSeatView> seats = View.Seats;

			bool hasMe = Model.Me == null;
			for (int i = 0 ; i < seats.Count ; i++) {
				if (hasMe) {
					seats [i].panSeatView.gameObject.SetActive (seats [i].SeatModel.IsEmpty);
				} else {
					seats [i].panSeatView.gameObject.SetActive (false);
				}
			}
		}

		/// <summary>
		/// The seat view animates from the old balance to the new one. If that seat belongs to the
		/// local user, the global balance and the room's balance display also change.
		/// </summary>
		public void UpdateBalanceBySeatNo (int seatNo, double newBalance)
		{
			ChineseSeatModel seat = GetSeatBySeatNo (seatNo);
			if (seat != null) {
				double oldBalance = seat.balance;
				seat.balance = (newBalance);
				seat.SeatView.UpdateBalance (oldBalance, newBalance, false);
				if (seat.userId == DWGlobal.Instance.UserId) {
					oldBalance = DWGlobal.Instance.Balance;
					DWGlobal.Instance.Balance = (newBalance);

					View.RoomView.UpdateBalance (oldBalance, newBalance, false);
				}
			}
		}

		/// <summary>
		/// The global balance is updated for the local user even when no seat matches the id.
		/// </summary>
		public void UpdateBalanceByUserId (string userId, double newBalance)
		{
			ChineseSeatModel seat = GetSeatByUserId (userId);
			if (seat != null) {
				double oldBalance = seat.balance;
				seat.balance = (newBalance);
				seat.SeatView.UpdateBalance (oldBalance, newBalance, false);
			}

			if (userId == DWGlobal.Instance.UserId) {
				double oldBalance = DWGlobal.Instance.Balance;
				DWGlobal.Instance.Balance = (newBalance);
				View.RoomView.UpdateBalance (oldBalance, newBalance, false);
			}
		}

		/// <summary>
		/// The seat is only changed when it belongs to userId, which keeps a late event from
		/// overwriting another player's seat. The local user's global balance is updated whether or
		/// not the seat matched.
		/// </summary>
		public void UpdateBalance (string userId, int seatNo, double newBalance)
		{
			ChineseSeatModel seat = GetSeatBySeatNo (seatNo);
			if (seat != null && seat.userId == userId) {
				double oldBalance = seat.balance;
				seat.balance = (newBalance);
				seat.SeatView.UpdateBalance (oldBalance, newBalance, false);
			}

			if (userId == DWGlobal.Instance.UserId) {
				double oldBalance = DWGlobal.Instance.Balance;
				DWGlobal.Instance.Balance = (newBalance);

				View.RoomView.UpdateBalance (oldBalance, newBalance, false);
			}
		}

		/// <summary>
		/// Adds to the seat's current balance, so 100 plus 25 calls UpdateBalance with 125. It does
		/// nothing unless the seat belongs to userId.
		/// </summary>
		public void AddBalance (string userId, int seatNo, double addBalance)
		{
			ChineseSeatModel seat = GetSeatBySeatNo (seatNo);
			if (seat != null && seat.userId == userId) {
				UpdateBalance (userId, seatNo, seat.balance + addBalance);
			}
		}
		public void AddBalanceByUserId (string userId, double addBalance)
		{
			ChineseSeatModel seat = GetSeatByUserId (userId);
			if (seat != null) {
				UpdateBalanceByUserId (userId, seat.balance + addBalance);
			}
		}
		public void AddLog (string logMessage)
		{
			View.LogView.AddGameLog (logMessage);
		}

		/// <summary>
		/// The user id is coloured by seat through GetColorName.
		/// </summary>
		public void AddChat (string userId, string chatMessage)
		{
			View.LogView.AddChatLog (string.Format ("{0}: {1}", GetColorName (userId), chatMessage));
		}

		public void AddStateLog (string logMessage)
		{
			View.LogView.AddGameLog (string.Format (" <color=#FFCE00>{0}</color>", logMessage));
		}

		/// <summary>
		/// Resets every seat model and clears both its view and its model state.
		/// </summary>
		public void ClearAllSeatModels ()
		{
			foreach (ChineseSeatModel seat in Model.Seats) {
				if (seat != null) {
					seat.betAmount = 0;
					seat.userId = string.Empty;
					seat.balance = 0;
					seat.SeatView.ClearView ();
					seat.ClearView ();
				}
			}
		}

		#region Jackpot
		public void UpdateGlobalJackpot (double globalJackpot)
		{
			View.RoomView.txtGlobalJackpot.text = DW.Utils.ConvertToCurrencyWithoutFloating (globalJackpot);
		}

		public void UpdateJackpotPayouts (double [] payouts)
		{
			View.RoomView.UpdateJackpotPayouts (new List<double> (payouts));
		}

		/// <summary>
		/// Only the local seated user sees the bought-jackpot text, for example "&lt;Buy_JP
		/// label&gt;: 500".
		/// </summary>
		public void ShowBoughtJackpot (string userId, int seatNo, long amount)
		{
			ChineseSeatModel me = Model.Me;
			if (me != null && me.userId == userId) {
				string boughtText = string.Format ("{0}: {1}", DWLocalizationManager.GetString ("Buy_JP"), Convert.ToString (amount));
				View.RoomView.ShowBoughtJackpot (boughtText);
			}
		}

		public void ShowJackpotWinner (string userid, int seatNo, double amount, int prizeType, string prizeName)
		{
			View.RoomView.ActiveJackpotReward (true,string.Format ("{0}\n<color='#00FFFF'>{1}</color>" ,userid,DWLocalizationManager.GetString(prizeName)),DWUtils.ConvertToCurrencyWithoutFloating(amount));
		}

		public void HideJackpotWinner ()
		{
			View.RoomView.ActiveJackpotReward (false,string.Empty,string.Empty);
		}

		/// <summary>
		/// Hides the winner banner after time seconds. The coroutine is not stored, so it cannot be
		/// cancelled.
		/// </summary>
		public void HideJacpotWinAsTime (float time)
		{
			MonoBehaviour.StartCoroutine (IEHideJacpotWinAsTime (time));
		}

		IEnumerator IEHideJacpotWinAsTime (float time)
		{
			yield return new WaitForSeconds (time);
			HideJackpotWinner ();
		}
		#endregion Jackpot

		#region Prepare start match
		/// <summary>
		/// Stops any earlier countdown first, so only one countdown ever changes
		/// Model.prepareStartTime.
		/// </summary>
		public void SetPrepareStartTime (float time)
		{
			if(crtCountPrepareStartTime != null)
				MonoBehaviour.StopCoroutine(crtCountPrepareStartTime);
			crtCountPrepareStartTime = MonoBehaviour.StartCoroutine(IECountPrepareStartTime(time));
		}

		/// <summary>
		/// Sets the model value and lowers it by 1 every second until the local copy is no longer
		/// above 0. A start of 5 ends at 0 after 5 seconds, and 2.5 ends at -0.5 after 3 seconds.
		/// </summary>
		IEnumerator IECountPrepareStartTime(float time)
		{
			Model.prepareStartTime = time;
			while (time > 0) {
				yield return new WaitForSeconds(1);
				Model.prepareStartTime--;
				time--;
			}
		}

		public float GetPrepareStartTime()
		{
			return Model.prepareStartTime;
		}
		#endregion Prepare start match


		public void ShowHidePayout(){
			GameObject payout = View.RoomView.payoutPanel.gameObject;
			payout.SetActive (!payout.gameObject.activeSelf);
		}
			
		/// <summary>
		/// Loops until the behaviour stops or is destroyed.
		/// </summary>
		IEnumerator IntervalPing()
		{
			while (true) {
				Network.Ping ();
				yield return new WaitForSeconds (60.0f);
			}
		}

		/// <summary>
		/// Popups are hidden before the wait so they are not in the capture. The capture happens
		/// only when the local user has a seat.
		/// </summary>
		IEnumerator CaptureScreenShotCoroutine (float delay = 0.0f)
		{
			//Hide all popup;
			HideAllPoupsOnCapture ();
			yield return new WaitForSeconds (delay);

			if (Model.Me != null) {
				View.HistoryView.CaptureScreenShot ();
			}
		}

		void HideAllPoupsOnCapture ()
		{
			View.HistoryView.OnHide ();
			View.RoomView.payoutPanel.gameObject.SetActive (false);
			View.EmoticonView.ForceHide ();
			View.TableListView.Hide ();
			View.LogView.Hide ();
			Singleton<DWUIWebView>.Instance.Hide ();
		}

		public ChineseSeatModel GetSeatByUserId (string userId)
		{
			return Model.GetSeatByUserId (userId);
		}

		public ChineseSeatModel GetSeatBySeatNo (int seatNo)
		{
			return Model.GetSeatBySeatNo (seatNo);
		}

		public void CaptureScreenShot (float delay = 0.0f)
		{
			MonoBehaviour.StartCoroutine (CaptureScreenShotCoroutine (delay));

		}

		/// <summary>
		/// Wraps the id in a rich-text colour tag chosen by seat number. Seats 0–7 each have a
		/// colour, and other seats or unknown users get "#000". For example, seat 2 and user "A"
		/// give "&lt;color=#0B8DFA&gt;A&lt;/color&gt;".
		/// </summary>
		public string GetColorName (string userId)
		{
			ChineseSeatModel model = GetSeatByUserId (userId);
			string color = "#000";
			if (model != null) {
				switch (model.seatNo) {
				case 0:
					color = "#FA0B0B";
					break;
				case 1:
					color = "#0BFA21";
					break;
				case 2:
					color = "#0B8DFA";
					break;
				case 3:
					color = "#FAF30B";
					break;
				case 4:
					color = "#FA8D0B";
					break;
				case 5:
					color = "#9051F9";
					break;
				case 6:
					color = "#F60BFA";
					break;
				case 7:
					color = "#6CA4B3";
					break;
				}
			}
			return "<color=" + color + ">" + userId + "</color>";
		}

		public bool IsMe (string userId)
		{
			return userId == DWGlobal.Instance.UserId;
		}

		/// <summary>
		/// Picks one of eight directions from the sign of the position difference. When x is equal,
		/// only north or south can come out, so equal positions give "shoot_south". A difference of
		/// (+1, 0) gives "shoot_east".
		/// </summary>
		private string GetShootAnimationString (ChineseSeatView from, ChineseSeatView other)
		{
			Vector3 p1 = from.transform.position;
			Vector3 p2 = other.transform.position;

			Vector3 diff = p2 - p1;

			if (diff.x == 0) {
				if (diff.y > 0) {
					return "shoot_north";
				} else {
					return "shoot_south";
				}
			} else if (diff.x > 0) {
				if (diff.y > 0) {
					return "shoot_north_east";
				} else if (diff.y < 0) {
					return "shoot_south_east";
				} else {
					return "shoot_east";
				}
			} else {
				if (diff.y > 0) {
					return "shoot_north_west";
				} else if (diff.y < 0) {
					return "shoot_south_west";
				} else {
					return "shoot_west";
				}
			}
		}
	

		/// <summary>
		/// Runs once per request and not at all after the connection is lost. Both flags stay set
		/// until CancelRequestExit. With no valid connection the lobby scene loads directly, and
		/// otherwise the server is asked to move the player.
		/// </summary>
		public void RequestExitToLobby ()
		{
			if (IsRequestExitToLobby)
				return;
			if (IsConnectionLost) {
				return;
			}
			IsRequestExitToLobby = true;
			IsExitToLobbyRunning = true;
			var smartFox = (SmartFoxController)Network;
			if (smartFox == null || !smartFox.IsValid) {
				BackToScene ("scene_lobby");
			} else
				Network.GoToLobby ();
		}

		public void CancelRequestExit ()
		{
			IsRequestExitToLobby = false;
			IsExitToLobbyRunning = false;
		}

		/// <summary>
		/// The loading overlay is hidden even when there is no scene manager to load the scene.
		/// </summary>
		public void BackToScene (string nameScene)
		{
			if (Singleton<DWSceneManager>.Instance != null) {
				DWSceneManager.LoadLevel (nameScene);
			}
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading ();
		}
		public void RequestSendChat (string message)
		{
			if (!string.IsNullOrEmpty (message)) {
				Network.SendChat (message);
			}
		}
		public void RequestSendEmoticon (string emo)
		{
			if (!string.IsNullOrEmpty (emo)) {
				Network.SendEmoticon (emo);
			}
		}
		/// <summary>
		/// The first argument marks whether an amount above zero is selected.
		/// </summary>
		public void RequestBuyJackpot ()
		{
			int amount = View.RoomView.GetCurrentJackpotAmount ();
			Network.SendBuyJackpot (amount > 0, amount);
		}

		/// <summary>
		/// Handles of the orientation coroutines, kept so that a second click in the same direction
		/// restarts rather than stacks.
		/// </summary>
		Coroutine coroutineForceVerticle = null;
		Coroutine coroutineForceHorizontal = null;

		/// <summary>
		/// Starts as "landscape". Each Force coroutine sets it before calling ApplyLayouts.
		/// </summary>
		string currentOrientation = "landscape";
		/// <summary>
		/// Last player count given to ApplyLayouts, reused when the orientation changes.
		/// </summary>
		int maxPlayerLayouts;

		/// <summary>
		/// The seat and gun profile is the player count plus "portrait" only in portrait, so 4
		/// players give "4portrait" or "4". The UI profile is always "portrait" or "landscape".
		/// Chip stacks and card positions are then reset for the new seat positions.
		/// </summary>
		public void ApplyLayouts(int maxPlayer)
		{
			// apply seat position
			string forceOrientation = currentOrientation == "portrait" ? "portrait" : string.Empty;
			string seatLayoutProfile = string.Format("{0}{1}",maxPlayer.ToString(), forceOrientation);
			View.seatLayouts.ApplyLayout(seatLayoutProfile);
			View.gunLayouts.ApplyLayout(seatLayoutProfile);

			maxPlayerLayouts = maxPlayer;

			// apply ui position
			forceOrientation = currentOrientation == "portrait" ? "portrait" : "landscape";
			View.uiLayouts.ApplyLayout(forceOrientation);

			foreach (var seat in View.Seats) {
				seat.refreshChipStack();
				seat.ResetCardPos();
			}
		}

		/// <summary>
		/// Switches to the orientation that is not current.
		/// </summary>
		public void OnChangeOrientationClicked()
		{
			if(currentOrientation == "portrait")
			{
				if(coroutineForceHorizontal != null) MonoBehaviour.StopCoroutine(coroutineForceHorizontal);
				coroutineForceHorizontal = MonoBehaviour.StartCoroutine(ForceHorizontal());
			}
			else
			{
				if(coroutineForceVerticle != null) MonoBehaviour.StopCoroutine(coroutineForceVerticle);
				coroutineForceVerticle = MonoBehaviour.StartCoroutine(ForceVerticle());
			}
		}

		/// <summary>
		/// In the Windows editor it switches at once. On other platforms it asks for portrait every
		/// 0.1 seconds until the screen reports it, then waits two end-of-frame steps before the
		/// layouts are applied.
		/// </summary>
		IEnumerator ForceVerticle (){
			if(Application.platform == RuntimePlatform.WindowsEditor)
			{
				currentOrientation = "portrait";
				ApplyLayouts(maxPlayerLayouts);
				yield break;
			}

			while(Screen.orientation != ScreenOrientation.Portrait && Application.platform != RuntimePlatform.WindowsEditor)
			{
				DW.Utils.ForceSceneOrientation (ScreenOrientation.Portrait);
				yield return new WaitForSeconds (0.1f);
			}
			yield return new WaitForEndOfFrame (); 
			yield return new WaitForEndOfFrame ();
	
			currentOrientation = "portrait";
			ApplyLayouts(maxPlayerLayouts);
		}

		/// <summary>
		/// Same as ForceVerticle, but for LandscapeLeft and the landscape layouts.
		/// </summary>
		IEnumerator ForceHorizontal()
		{
			if(Application.platform == RuntimePlatform.WindowsEditor)
			{
				currentOrientation = "landscape";
				ApplyLayouts(maxPlayerLayouts);
				yield break;
			}

			while(Screen.orientation != ScreenOrientation.LandscapeLeft && Application.platform != RuntimePlatform.WindowsEditor)
			{
				DW.Utils.ForceSceneOrientation (ScreenOrientation.LandscapeLeft);
				yield return new WaitForSeconds (0.1f);
			}
			yield return new WaitForEndOfFrame (); 
			yield return new WaitForEndOfFrame ();
	
			currentOrientation = "landscape";
			ApplyLayouts(maxPlayerLayouts);
		}

		/// <summary>
		/// Only in debug builds it draws buttons that call Scoop with fixed user ids, to test each
		/// shoot direction.
		/// </summary>
		public override void OnGUI ()
		{
			base.OnGUI ();

			if (!Debug.isDebugBuild)
				return;

			if (GUILayout.Button ("Shoot 1")) {
				Scoop ("SU10", "SU01",1,1);
			}
			if (GUILayout.Button ("Shoot 2")) {
				Scoop ("SU10", "SU02",1,1);
			}
			if (GUILayout.Button ("Shoot 3")) {
				Scoop ("SU10", "SU03",1,1);
			}
			if (GUILayout.Button ("Shoot 4")) {
				Scoop ("SU01", "SU02",1,1);
			}
			if (GUILayout.Button ("Shoot 5")) {
				Scoop ("SU01", "SU03",1,1);
			}
			if (GUILayout.Button ("Shoot 6")) {
				Scoop ("SU01", "SU10",1,1);
			}
			if (GUILayout.Button ("Shoot 7")) {
				Scoop ("SU02", "SU03",1,1);
			}
			if (GUILayout.Button ("Shoot 8")) {
				Scoop ("SU02", "SU10",1,1);
			}
			if (GUILayout.Button ("Shoot 9")) {
				Scoop ("SU02", "SU01",1,1);
			}
			if (GUILayout.Button ("Shoot 10")) {
				Scoop ("SU03", "SU10",1,1);
			}
			if (GUILayout.Button ("Shoot 11")) {
				Scoop ("SU03", "SU01",1,1);
			}
			if (GUILayout.Button ("Shoot 12")) {
				Scoop ("SU03", "SU02",1,1);
			}
		}

	}

}
