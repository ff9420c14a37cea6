/*
 * Runs a Capsa card table scene: it builds the game model, view and SmartFox network interface
 * when the scene wakes, then turns server events into model updates and view changes through its
 * public Show, Update, Set and Balance methods. User requests such as chat, emoticons, room
 * changes and leaving go back out through the network object. Seats are found through the model by
 * seat number or user id, and many methods check whether the seat is the local user's before
 * touching the menu, the bet panel or the global balance. Orientation changes and the keep-alive
 * ping run as coroutines on an EmptyBehaviour host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeLib;
using Valvanix.View;
using DG.Tweening;
using static Frameworks.Casino.STCard;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SmartFoxClientAPI.Data;
using SmartFox;
using com.kleberswf.lib.core;
using Ralnerex.UI;
using Valvanix.Controller.Games.Capsa.Model;
using Valvanix.Controller.Games.Capsa.View;
using Valvanix.Controller.Games.Capsa.Network;
using Valvanix.Manager;

namespace Valvanix.Controller.Games.Capsa.Controller
{
	/// <summary>
	/// Capsa Game Controller
	/// </summary>
	public class CapsaGameController : UnityTransform, IBaseController
	{
		#region Methods
		public const string POOL_NAME = "Capsa";
		public const int MAX_PLAYER = 3;
		/// <summary>
		/// Event names that OnNotification matches against to open the log and emoticon panels or
		/// send a sticker.
		/// </summary>
		public const string NOTIFY_EMOTICON_DIALOG	= "menu_Emoticon@click";
		public const string NOTIFY_LOG_CLICKED		= "log@click";
		public const string NOTIFY_EMOTICON_SELECT	= "sticker@click";
		public CapsaGameView View;
		public CapsaGameModel Model;
		public CapsaGameNetworkInterface Network;

		/// <summary>
		/// Only "portrait" is ever checked, so any other value is treated as landscape; it changes
		/// only after a forced rotation finishes.
		/// </summary>
		private string currentOrientation = "landscape";
		/// <summary>
		/// Player count from the last ApplyLayouts call, reused when the orientation coroutines
		/// rebuild the layout.
		/// </summary>
		private int maxPlayerLayouts;
		/// <summary>
		/// Handles to the running orientation coroutines, kept so a repeated click can stop the
		/// previous loop before starting another.
		/// </summary>
		private Coroutine coroutineForceVerticle = null, coroutineForceHorizontal = null;

		/// <summary>
		/// Typed view of Network; returns null when the connection is not the SFS2X kind, so
		/// callers must check before use.
		/// </summary>
		public CapsaGameNetworkSFS2X NetworkSFS2X
		{
			get
			{
				if (Network is CapsaGameNetworkSFS2X) {
					return (CapsaGameNetworkSFS2X)Network;
				}
				return null;
			}
		}
        public bool IsDealing { get; set; }
        public bool IsConnectionLost { get; set; }
        public bool IsRequestExitToLobby { get; set; }
        public bool IsExitToLobbyRunning { get; set; }

		public override void Awake()
		{
			base.Awake();
			// Model, View and Network are built here so they exist before Start uses Network.
			OnSceneLoaded();
		}

		public override void Start()
		{
			base.Start();
            // Network is created in OnSceneLoaded during Awake, which runs before Start.
            Network.Joined();
			// The ping loop is hosted on the behaviour set up in InitTrans and runs for as long as
			// that host does.
			MonoBehaviour.StartCoroutine(IntervalPing());
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			if (Network != null) ((SmartFoxController)Network).OnDestroy();
			// Stops the session extension started in OnSceneLoaded.
			UIManage.Instance.StoptExtendSession ();
		}

		public override void InitTrans(Transform transform)
		{
			base.InitTrans(transform);
			// Reuses an existing EmptyBehaviour if the object has one, so repeated init does not
			// stack components; it hosts all coroutines started here.
			MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
		}

		#endregion

		public void OnNotification(string p_event, object p_target, params object[] p_data)
		{
			switch (p_event)
			{
				case NOTIFY_LOG_CLICKED:
					View.LogView.Show();
					break;

				case NOTIFY_EMOTICON_DIALOG:
					if (View.RoomView.btnEmoticon.interactable)
						View.EmoticonView.Show();
					break;

				case NOTIFY_EMOTICON_SELECT:
					RequestSendEmoticon(Convert.ToString(p_data[0]));
					break;
			}

			// Every event, including the ones handled above, is also forwarded to the table list
			// view.
			View.TableListView.OnNotification(p_event, p_target, p_data);
		}

		public void OnSceneLoaded()
		{
			Model = new CapsaGameModel(this);
			View = new CapsaGameView(this, this.transform);
			// The view is cleared before it is attached and before the seats are filled by network
			// events.
			View.ClearView();
			AddChild(View);
			View.RoomView.StartPingSignal();
			UIManage.Instance.StartExtendSession ();

			// Only the SFS2X connection type gets a network object; any other type logs an error
			// and offers a dialog whose Ok sends the user back to the lobby.
			if (Singleton<SmartfoxConnector>.Instance.ConnectionType == SFSInterface.SFS2X)
			{
				Network = new CapsaGameNetworkSFS2X(this);
			}
			else
			{
				DW.Error("Unsupported connection type!");
				UIManage.ShowMessageDialog("Error", "", UIMessageDialogActionStyle.Ok, (UIMessageDialogAction cb) => {
					RequestExitToLobby();
				}, null, "General");
			}
		}

		public void ClearHand()
		{
			View.ClearHand();
		}

		public void ClearView()
		{
			View.ClearView();
		}

		/// <summary>
		/// Fills the seat model and view for a player who sat down; when it is the local user the
		/// stand-up button and the emoticon and log buttons are enabled. Seat visibility is
		/// refreshed even if the seat number was not found.
		/// </summary>
		public void TakeSit(string userId, int seatNo, string avatar, double betAmount, double balance)
		{
			CapsaSeatModel seatModel = GetSeatBySeatNo(seatNo);
			if (seatModel != null)
			{
				seatModel.betAmount = betAmount;
				seatModel.userId = userId;
				seatModel.balance = balance;
				seatModel.SeatView.TakeSit(userId, balance, avatar);
				if (userId == DWGlobal.Instance.UserId)
				{
					View.MenuView.btnStandUp.interactable = true;
					View.RoomView.ShowEmoLogBtn();
				}
			}
			UpdateSeatVisible();
		}

		/// <summary>
		/// Mirror of TakeSit: clears the seat's user, bet and balance, and for the local user
		/// disables stand-up and hides the emoticon and log buttons.
		/// </summary>
		public void StandUp(string userId, int seatNo)
		{
			CapsaSeatModel seatModel = GetSeatBySeatNo(seatNo);
			if (seatModel != null)
			{
				seatModel.betAmount = 0;
				seatModel.userId = string.Empty;
				seatModel.balance = 0;
				seatModel.SeatView.StandUp();
				if (userId == DWGlobal.Instance.UserId)
				{
					View.MenuView.btnStandUp.interactable = false;
					View.RoomView.HideEmoLogBtn();
				}
			}
			UpdateSeatVisible();
		}

		/// <summary>
		/// When the local user is seated and is not the dealer, the side bet markers on their own
		/// seat are reset and one is shown for every other occupied seat, using the table's side
		/// bet from the model. For example, with the user at seat 1 and seats 0 and 2 occupied,
		/// ShowSideBet runs twice. Otherwise all seats hide their side bets.
		/// </summary>
		public void UpdateSideBetView()
		{
			var mySeat = Model.Me;
			double sideBetAmount = Model.sideBet;

			if (mySeat != null && mySeat.seatNo != Model.dealerSeatNo)
			{
				var mySeatView = View.GetSeatBySeatNo(mySeat.seatNo);

				var allSeats = Model.Seats;
				mySeatView.HideSideBet();
				for (int i = 0; i < allSeats.Count; i++) {
					CapsaSeatModel other = allSeats[i];

					// Only the own seat and empty seats are skipped; the dealer's seat, if
					// occupied, still gets a marker.
					if (mySeatView.seatNo == other.seatNo) {
						continue;
					} else if (other.IsEmpty) {
						continue;
					} else {
						mySeatView.ShowSideBet(other.userId, sideBetAmount);
					}
				}
			}
			else 
			{
				foreach (CapsaSeatView view in View.Seats) {
					view.HideSideBet();
				}
			}
		}

		/// <summary>
		/// Model and view are updated separately, each only if found. For the local user the bet
		/// panel closes and the last bet is kept as an int, truncated, so 150.75 is stored as 150.
		/// </summary>
		public void BetMain(string userId, int seatNo, double betAmount)
		{
			CapsaSeatModel seatModel = Model.GetSeatBySeatNo(seatNo);
			if (seatModel != null)
			{
				seatModel.betAmount = betAmount;
			}

			CapsaSeatView seatView = View.GetSeatBySeatNo(seatNo);
			if (seatView != null)
			{
				seatView.ShowBet(betAmount);
			}

            if (IsMe(userId))
            {
                View.BetView.Hide();
                View.BetView.UpdateLastBet((int)betAmount);
            }
		}

		public void BetSide(string userId, int seatNo, string targetId)
		{
		}

		public void ShowCardView(List<STCardData> cards)
		{
            CapsaSeatModel mySeat = Model.Me;
            if (mySeat != null)
            {
                View.CardView.Show(cards);
            }
		}

		public void HideCardView()
		{
			View.CardView.Hide();
		}

		public void HideStatus(int seatNo)
		{
            CapsaSeatView seatView = View.GetSeatBySeatNo(seatNo);
            if (seatView != null)
			{
                seatView.HideStatus();
            }
		}

		/// <summary>
		/// The model flag is always written, but the seat status changes only when the flag is
		/// true; clearing it is left to HideStatus.
		/// </summary>
		public void SetReady(int seatNo, bool isReady)
		{
			CapsaSeatModel seatModel = Model.GetSeatBySeatNo(seatNo);
			if (seatModel != null)
			{
				seatModel.isReady = isReady;
			}

			CapsaSeatView seatView = View.GetSeatBySeatNo(seatNo);
			if (seatView != null && isReady)
			{
				seatView.HideStatus ();
				seatView.UpdateStatusReady ();
			}
		}

		public void SetPlaying(int seatNo, bool isPlaying)
		{
			CapsaSeatModel seatModel = Model.GetSeatBySeatNo(seatNo);
			if (seatModel != null)
			{
				seatModel.isPlaying = isPlaying;
			}
		}

		/// <summary>
		/// Same pattern as SetReady: a false value updates the model only.
		/// </summary>
		public void SetMisSet(int seatNo, bool isMisSet)
		{
			CapsaSeatModel seatModel = Model.GetSeatBySeatNo(seatNo);
			if (seatModel != null)
			{
				seatModel.isMisSet = isMisSet;
			}

			CapsaSeatView seatView = View.GetSeatBySeatNo(seatNo);
			if (seatView != null && isMisSet)
			{
				seatView.HideStatus ();
				seatView.UpdateStatusMisSet ();
			}
		}

		public void ApplyCards(string userId, int seatNo, List<STCardData> cards, List<string> rankNames, bool isMisSet)
		{
		}

		/// <summary>
		/// A zero or positive amount counts as a win and is logged with the fee in a colored suffix
		/// when the fee is above zero. A negative amount is logged negated, so -50 appears as 50
		/// after the lose text.
		/// </summary>
		public void ShowWinLose(int seatNo, double winLoseAmount, double feeAmount = 0)
		{
			CapsaSeatModel seatModel = GetSeatBySeatNo(seatNo);
			if (seatModel != null)
			{
				if (winLoseAmount >= 0)
				{
					seatModel.SeatView.ShowWinnner(winLoseAmount, feeAmount);
					string strFee = feeAmount > 0 ? string.Format("<color=#FBFD43FF>({0})</color>", DW.Utils.ConvertToCurrencyWithoutFloating(feeAmount)) : "";
					AddLog(string.Format("{0} {1} {2} {3}", GetColorName(seatModel.userId), DWLocalizationManager.GetString("LOG_WIN"), DW.Utils.ConvertToCurrencyWithoutFloating(winLoseAmount), strFee));
				}
				else
				{
					seatModel.SeatView.ShowLoser(winLoseAmount, feeAmount);
					AddLog(string.Format("{0} {1} {2}", GetColorName(seatModel.userId), DWLocalizationManager.GetString("LOG_LOSE"), DW.Utils.ConvertToCurrencyWithoutFloating(-winLoseAmount)));
				}
			}
		}

		public void ShowCards(string userId, int seatNo, List<STCardData> cards, List<string> rankNames, string specialRank = "")
		{
            // Any special rank other than "DRAGON" is dropped, so only that one replaces the
            // per-row rank names.
            if (specialRank != "DRAGON") specialRank = string.Empty;

			CapsaSeatModel seatModel = Model.GetSeatBySeatNo(seatNo);
			if (seatModel != null)
			{
				seatModel.UpdateCards(cards);
			}
			CapsaSeatView seatView = View.GetSeatBySeatNo(seatNo);
			if (seatView != null)
			{
				seatView.UpdateCards(cards);
				// One rank label is set per entry in rankNames; with "DRAGON" every label shows it
				// instead of its own name.
				for (int i = 0; i < rankNames.Count; i++) 
				{
					if (string.IsNullOrEmpty(specialRank)) 
					{
						seatView.UpdateRank(i, rankNames[i]);
					}
					else 
					{
						seatView.UpdateRank (i, specialRank);
					}
				}
			}
		}

		/// <summary>
		/// The bet panel opens only for a seated user who is not dealer, but the room timer starts
		/// for everyone.
		/// </summary>
		public void ShowBetView(float time)
		{
            CapsaSeatModel mySeat = Model.Me;
            if (mySeat != null && !mySeat.IsDealer)
            {
				View.BetView.Show();
				View.BetView.StartTimer(time);
			}

			View.RoomView.StartTimer(time, null);
		}

		/// <summary>
		/// Reopens the bet panel for the local user while betting is still running and they are not
		/// the dealer, starting its timer from the seconds shown on the room timer (0 when that
		/// text is empty).
		/// </summary>
		public void UpdateBetView(string userId, int seatNo)
		{
			if (userId == DWGlobal.Instance.UserId) {
				if (seatNo != Model.dealerSeatNo && Model.IsBetting()) {
					string timeText = View.RoomView.txtTimer.text;
					int time = string.IsNullOrEmpty(timeText) ? 0 : Convert.ToInt32(timeText);

					View.BetView.Show ();
					View.BetView.StartTimer (time);
				}
			}
		}

		public void HideBetView()
		{
			View.BetView.Hide();
		}

		public void ShowSideBetView(string otherId, int sideBetAmount)
		{
			CapsaSeatView mySeatView = View.GetSeatBySeatNo(Model.MeSeatNo);
			if (mySeatView != null)
			{
				mySeatView.ShowSideBet(otherId, sideBetAmount);
			}
		}

		public void HideSideBetView()
		{
			foreach (CapsaSeatView view in View.Seats) {
				view.HideSideBet();
			}
		}

		public void ShowChatMessage(int seatNo, string message)
		{
			CapsaSeatModel seatModel = GetSeatBySeatNo(seatNo);
			if (seatModel != null)
			{
				seatModel.SeatView.ShowChat(message);
			}
		}

		public void ShowEmoticon(int seatNo, string pack, string emo)
		{
			CapsaSeatModel seatModel = GetSeatBySeatNo(seatNo);
			if (seatModel != null)
			{
				seatModel.SeatView.ShowEmoticon(pack, emo);
			}
		}

		/// <summary>
		/// Cards are shown only if the seat view exists; dummy is passed through to the seat view.
		/// </summary>
		public void DealCards(string userId, int seatNo, List<STCardData> cards, bool dummy = false)
		{
			CapsaSeatView seatView = View.GetSeatBySeatNo(seatNo);
			if (seatView != null)
			{
                seatView.ShowAllCards(cards, dummy);
			}
		}
		public void DealCardsImmediately(string userid, int seatNo, List<STCardData> cards, bool showCards = true)
		{
			// Deals a hand built by CreateDummyHand, with the dummy flag set.
			DealCards(userid, seatNo, CapsaGameNetworkSFS2X.CreateDummyHand(), true);
		}

		// REQUEST

		public void GetListRoom()
		{
			if (Network != null)
			{
				((CapsaGameNetworkSFS2X)Network).SendRequestListRoom();
			}
		}

		public void ChangeRoom(int _tableId)
		{
			// A player still in a hand is shown a notice and no change request is sent.
			if (Model.IsMePlaying) {
				UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else {
				CapsaGameNetworkSFS2X network = (CapsaGameNetworkSFS2X)Network;
				network.SendChangeRoomById (_tableId);
			}
		}

		// UPDATE

		public void UpdateTimer(float timer)
		{
			View.RoomView.StartTimer(timer, null);
			View.BetView.StartTimer(timer);
		}

		/// <summary>
		/// Stores the table settings in the model only; nothing on screen is refreshed here.
		/// </summary>
		public void UpdateRoomInfo(string tableName, int maxPlayer, double minBet, double maxBet, double sideBet)
		{
			Model.tableName = tableName;
			Model.maxPlayer = maxPlayer;
			Model.minBet = minBet;
			Model.maxBet = maxBet;
			Model.sideBet = sideBet;
		}

		public void UpdateRoomTitle(string title)
		{
			View.RoomView.txtRoomTitle.text = title;
		}

		public void UpdatePeriod(int period)
		{
			Model.period = period;
			// For period 12 this shows the upper-cased localized "CAP_PER" text followed by ":
			// 12".
			View.RoomView.txtGameNo.text = DWLocalizationManager.GetString ("CAP_PER").ToUpperInvariant () + ": " + period;
		}

		public void UpdateDealer(int dealerSeatNo)
		{
			Model.dealerSeatNo = dealerSeatNo;
		}

		public void UpdateGamePlaying(bool isPlaying)
		{
			Model.isPlaying = isPlaying;
		}

		public void UpdateUserPlaying(string userId, bool isPlaying)
		{
			CapsaSeatModel seatModel = GetSeatByUserId(userId);
			if (seatModel != null)
			{
				seatModel.isPlaying = isPlaying;
			}
		}

		public void UpdateWaitingMessage(string waitingText)
		{
		}

		public void UpdateUserInfo(string userId, double balance)
		{
			View.RoomView.txtUserId.text = userId;
			View.RoomView.txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(balance);
		}

		public void UpdateRunningText(string runningText)
		{
			if (!string.IsNullOrEmpty(runningText))
			{
				View.RunnigTextView.Value = runningText;
			}
		}

		/// <summary>
		/// Marks the game and every seat as not playing at the end of a round.
		/// </summary>
		public void UpdateFinish()
		{
			Model.isPlaying = false;

			for (int i = 0; i < Model.Seats.Count; i++)
			{
				Model.Seats[i].isPlaying = false;
			}
		}

		public void UpdateLastBet(int betAmount)
		{
			View.BetView.UpdateLastBet(betAmount);
		}

        public void UpdateCards(int seatNo, List<STCardData> cards)
        {
            CapsaSeatModel seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                seatModel.UpdateCards(cards);
                if (seatModel.IsMe)
                {
                    // Only the local user's hand is pushed to the card panel.
                    View.CardView.UpdateCards(cards);
                }
            }
        }

		/// <summary>
		/// While the local user has no seat, only empty seats show their seat panel; once they are
		/// seated every seat panel is hidden.
		/// </summary>
		public void UpdateSeatVisible()
		{
			List<CapsaSeatView> allSeats = View.Seats;
			bool isEmptyMe = Model.Me == null;

			for (int i = 0; i < allSeats.Count; i++) 
			{
				if (isEmptyMe) 
				{
					allSeats[i].panSeatView.gameObject.SetActive (allSeats[i].SeatModel.IsEmpty);
				} 
				else 
				{
					allSeats [i].panSeatView.gameObject.SetActive (false);
				}
			}
		}

		/// <summary>
		/// Updates a seat's balance and passes the old and new values to its view; the global
		/// balance and the room display change only if that seat belongs to the local user.
		/// </summary>
		public void UpdateBalanceBySeatNo(int seatNo, double newBalance)
		{
			CapsaSeatModel seatModel = GetSeatBySeatNo(seatNo);
			if (seatModel != null)
			{
				double oldBalance = seatModel.balance;
				seatModel.balance = newBalance;
				seatModel.SeatView.UpdateBalance(oldBalance, newBalance, false);

				if (seatModel.userId == DWGlobal.Instance.UserId)
				{
					oldBalance = DWGlobal.Instance.Balance;
					DWGlobal.Instance.Balance = newBalance;
					View.RoomView.UpdateBalance(oldBalance, newBalance, false);
				}
			}
		}

		/// <summary>
		/// Unlike the seat-number variant, the global balance is updated for the local user even
		/// when they have no seat.
		/// </summary>
		public void UpdateBalanceByUserId(string userId, double newBalance)
		{
			CapsaSeatModel seatModel = GetSeatByUserId(userId);
			double oldBalance;

			if (seatModel != null)
			{
				oldBalance = seatModel.balance;
                seatModel.balance = newBalance;
                seatModel.SeatView.UpdateBalance(oldBalance, newBalance, false);
			}

			if (userId == DWGlobal.Instance.UserId)
			{
				oldBalance = DWGlobal.Instance.Balance;
				DWGlobal.Instance.Balance = newBalance;
				View.RoomView.UpdateBalance(oldBalance, newBalance, false);
			}
		}

		/// <summary>
		/// The seat is updated only if it is held by the given user, while the global balance
		/// follows the local user regardless of the seat.
		/// </summary>
		public void UpdateBalance(string userId, int seatNo, double newBalance)
		{
			CapsaSeatModel seatModel = GetSeatBySeatNo(seatNo);
			double oldBalance;

			if (seatModel != null && seatModel.userId == userId)
			{
				oldBalance = seatModel.balance;
				seatModel.balance = newBalance;
				seatModel.SeatView.UpdateBalance(oldBalance, newBalance, false);
			}

			if (userId == DWGlobal.Instance.UserId)
			{
				oldBalance = DWGlobal.Instance.Balance;
				DWGlobal.Instance.Balance = newBalance;
				View.RoomView.UpdateBalance(oldBalance, newBalance, false);
			}
		}

		/// <summary>
		/// Adds to the seat's current balance, e.g. 100 plus 25 sends 125 to UpdateBalance; nothing
		/// happens if the seat is held by someone else.
		/// </summary>
		public void AddBalance(string userId, int seatNo, double addBalance)
		{
			CapsaSeatModel seatModel = GetSeatBySeatNo(seatNo);
			if (seatModel != null && seatModel.userId == userId)
			{
				UpdateBalance(userId, seatNo, seatModel.balance + addBalance);
			}
		}

		/// <summary>
		/// Only seated users get the addition, since the new value is built from the seat model's
		/// balance.
		/// </summary>
		public void AddBalanceByUserId(string userId, double addBalance)
		{
			CapsaSeatModel seatModel = GetSeatByUserId(userId);
			if (seatModel != null)
			{
				UpdateBalanceByUserId(userId, seatModel.balance + addBalance);
			}
		}

		public void AddLog(string logMessage)
		{
			View.LogView.AddGameLog(logMessage);
		}

		public void AddChat(string userId, string chatMessage)
		{
			View.LogView.AddChatLog(string.Format("{0}: {1}", GetColorName(userId), chatMessage));
		}

		public void AddStateLog(string logMessage)
		{
			// Wraps the state text in a color tag with a leading space.
			View.LogView.AddGameLog(string.Format(" <color=#FFCE00>{0}</color>", logMessage));
		}

		/// <summary>
		/// Resets each seat like StandUp but leaves the menu buttons and seat visibility untouched;
		/// null entries are skipped.
		/// </summary>
		public void ClearAllSeatModels()
		{
			foreach (CapsaSeatModel seatModel in Model.Seats)
			{
				if (seatModel != null)
				{
					seatModel.betAmount = 0;
					seatModel.userId = string.Empty;
					seatModel.balance = 0;
					seatModel.SeatView.ClearView();
				}
			}
		}

        #region UTILS

        /// <summary>
        /// The seat key joins the player count with "portrait" or nothing, e.g. 4 gives "4portrait"
        /// in portrait and "4" in landscape; the overall UI layout uses "portrait" or "landscape".
        /// </summary>
        public void ApplyLayouts(int maxPlayer)
        {
            // SEAT LAYOUT
            string rotationKey = currentOrientation == "portrait" ? "portrait" : string.Empty;
            string strSeatContainerKey = string.Format("{0}{1}", maxPlayer.ToString(), rotationKey);
            View.seatLayout.ApplyLayout(strSeatContainerKey);
            View.sideBetLayout.ApplyLayout (strSeatContainerKey);
            maxPlayerLayouts = maxPlayer;

            // LAYOUT
            rotationKey = currentOrientation == "portrait" ? "portrait" : "landscape";
            View.UILayout.ApplyLayout(rotationKey);

            // Chip stacks are refreshed after the seats move to their new layout.
            foreach (CapsaSeatView seat in View.Seats) {
                seat.refreshChipStack ();
            }
        }

        public void OnChangeOrientationClicked()
        {
            // Any earlier coroutine of the same kind is stopped first so two loops never request
            // the rotation at once.
            if (currentOrientation == "portrait")
            {
                if (coroutineForceHorizontal != null) MonoBehaviour.StopCoroutine(coroutineForceHorizontal);
                coroutineForceHorizontal = MonoBehaviour.StartCoroutine(ForceHorizontal());
            }
            else
            {
                if (coroutineForceVerticle != null) MonoBehaviour.StopCoroutine(coroutineForceVerticle);
                coroutineForceVerticle = MonoBehaviour.StartCoroutine(ForceVerticle());
            }
        }

        private IEnumerator ForceVerticle()
        {
            // In the Windows editor the rotation is skipped and only the layout switches.
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                // NOT SUPPORTED IN EDITOR
                currentOrientation = "portrait";
                ApplyLayouts(maxPlayerLayouts);
                yield break;
            }

            // Requests portrait every 0.1 seconds until the screen reports it.
            while (Screen.orientation != ScreenOrientation.Portrait)
            {
                // FORCING VERTICAL
                DW.Utils.ForceSceneOrientation(ScreenOrientation.Portrait);
                yield return new WaitForSeconds(0.1f);
            }

            // Two end-of-frame waits pass before currentOrientation changes, so the layouts are
            // rebuilt after the rotated screen has had two frames.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            currentOrientation = "portrait";
            ApplyLayouts(maxPlayerLayouts);
        }

        /// <summary>
        /// Same steps as ForceVerticle, targeting LandscapeLeft and the landscape layouts.
        /// </summary>
        private IEnumerator ForceHorizontal()
        {
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                // NOT SUPPORTED IN EDITOR
                currentOrientation = "landscape";
                ApplyLayouts(maxPlayerLayouts);
                yield break;
            }

            while (Screen.orientation != ScreenOrientation.LandscapeLeft)
            {
                // FORCING HORIZONTAL
                DW.Utils.ForceSceneOrientation(ScreenOrientation.LandscapeLeft);
                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            currentOrientation = "landscape";
            ApplyLayouts(maxPlayerLayouts);
        }

		/// <summary>
		/// Coroutine intervals ping every 60 seconds
		/// </summary>
		/// <returns>IEnumerator</returns>
		private IEnumerator IntervalPing()
		{
			// Pings at once and then every 60 seconds; the loop never exits by itself.
			while (true)
			{
				Network.Ping();
				yield return new WaitForSeconds(60f);
			}
		}

		/// <summary>
		/// Coroutine capture screen shot with delay
		/// </summary>
		/// <param name="delay">Delay time</param>
		/// <returns>IEnumerator wait for seconds</returns>
		private IEnumerator CaptureScreenShotCoroutine(float delay = 0.0f)
		{
			yield return new WaitForSeconds(delay);
			// Popups are hidden after the delay even when the screenshot is then skipped because
			// the user has no seat.
			HideAllPoupsOnCapture();
			if (Model.Me != null)
				View.HistoryView.CaptureScreenShot();
		}

		/// <summary>
		/// Call to force hide all poups on capture
		/// </summary>
		private void HideAllPoupsOnCapture()
		{
			View.HistoryView.OnHide();
			View.EmoticonView.ForceHide();
            View.TableListView.Hide();
            View.LogView.Hide();
			Singleton<DWUIWebView>.Instance.Hide();
		}

		//-------------------------
		// UTIL 
		//-------------------------

		/// <summary>
		/// Get user model by user id
		/// </summary>
		/// <param name="userId">User id on model</param>
		/// <returns>Instance CapsaSeatModel</returns>
		public CapsaSeatModel GetSeatByUserId(string userId)
		{
			return Model.GetSeatByUserId(userId);
		}

		/// <summary>
		/// Gets the seat model by seat number.
		/// </summary>
		/// <returns>The seat by seat no.</returns>
		/// <param name="seatNo">Seat no.</param>
		public CapsaSeatModel GetSeatBySeatNo(int seatNo)
		{
			return Model.GetSeatBySeatNo(seatNo);
		}

		/// <summary>
		/// Capture screen shot after a delay.
		/// </summary>
		public void CaptureScreenShot(float delay = 0f)
		{
			MonoBehaviour.StartCoroutine(CaptureScreenShotCoroutine(delay));
		}

		/// <summary>
		/// Gets the color name.
		/// </summary>
		/// <returns>The color name.</returns>
		/// <param name="userId">User identifier.</param>
		public string GetColorName(string userId)
		{
			CapsaSeatModel seatModel = GetSeatByUserId(userId);
			string colorName = "#000";
			if (seatModel != null) {
				switch (seatModel.seatNo) {
				case 0:
					colorName = "#FA0B0B";
					break;
				case 1:
					colorName = "#0BFA21";
					break;
				case 2:
					colorName = "#0B8DFA";
					break;
				case 3:
					colorName = "#FAF30B";
					break;
				case 4:
					colorName = "#FA8D0B";
					break;
				case 5:
					colorName = "#9051F9";
					break;
				case 6:
					colorName = "#F60BFA";
					break;
				case 7:
					colorName = "#6CA4B3";
					break;
				}
			}
			return "<color="+colorName+">"+userId+"</color>";
		}

        public bool IsMe(string userId)
        {
			return userId == DWGlobal.Instance.UserId;
        }
		/// <summary>
		/// Call to request exit to lobby
		/// </summary>
		public void RequestExitToLobby()
		{
		    // Repeat requests are ignored, and so are requests after the connection is lost.
		    if (IsRequestExitToLobby) return;
            if (IsConnectionLost) return;

			IsRequestExitToLobby = true;
	        IsExitToLobbyRunning = true;

			SmartFoxController controller = (SmartFoxController)Network;
			// Without a valid connection the lobby scene is loaded directly; otherwise the server
			// is asked through GoToLobby.
			if (controller == null || controller.IsValid == false) {
				BackToScene("scene_lobby");
			} else
	        Network.GoToLobby();
		}

        /// <summary>
        /// Clears both exit flags so a later RequestExitToLobby can run again.
        /// </summary>
        public void CancelRequestExit()
        {
			IsRequestExitToLobby = false;
            IsExitToLobbyRunning = false;
        }

		/// <summary>
		/// Back to scene use scene name
		/// </summary>
		/// <param name="nameScene">Name of scene</param>
		public void BackToScene(string nameScene)
		{
			// The scene loads only when the scene manager singleton exists, but the loading
			// overlay is hidden either way.
			if (Singleton<DWSceneManager>.Instance != null)
			{
				DWSceneManager.LoadLevel(nameScene);
			}
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
		}

		/// <summary>
		/// Send chat 
		/// </summary>
		/// <param name="message">Text chat</param>
		public void RequestSendChat(string message)
		{
			// Empty or null messages are not sent.
			if (!string.IsNullOrEmpty(message))
			{
				Network.SendChat(message);
			}
		}

		/// <summary>
		/// Send emo
		/// </summary>
		/// <param name="emo">emo</param>
		public void RequestSendEmoticon(string emo)
		{
			// Empty or null emoticon ids are not sent.
			if (!string.IsNullOrEmpty(emo))
			{
				Network.SendEmoticon(emo);
			}
		}

        #endregion
    }
}
