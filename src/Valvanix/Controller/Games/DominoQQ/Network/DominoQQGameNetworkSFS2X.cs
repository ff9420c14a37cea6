/*
 * Connects a DominoQQ table client to a SmartFox 2X server. It subscribes to the connector's
 * extension, connection-lost, user-leave and moderator events. It routes each incoming extension
 * command by name to a handler that checks the server's error code and then turns the payload into
 * calls on the controller, which owns the model and view. Outgoing actions such as table info,
 * sitting, standing, betting, chat, emoticons and jackpot buys are wrapped as named requests.
 * Leaving runs through BackToScene, which switches scene at once when disconnected, or leaves the
 * room and arms a coroutine that falls back to the lobby after a timeout.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Ralnerex.UI;

using static Frameworks.Casino.DominoCard;
using Valvanix.Controller.Games.DominoQQ.Controller;
using Valvanix.Controller.Games.DominoQQ.Model;
using Valvanix.Controller.Games.DominoQQ.View;

using Sfs2X.Entities.Data;
using SmartFox;
using SmartFox.V2X;
using com.kleberswf.lib.core;
using Valvanix.Manager;

namespace Valvanix.Controller.Games.DominoQQ.Network
{
	/// <summary>
	/// Construction subscribes to connector events and OnDestroy unsubscribes them, so an instance
	/// keeps receiving callbacks until OnDestroy runs.
	/// </summary>
	public class DominoQQGameNetworkSFS2X : SmartFoxController, DominoQQGameNetworkInterface
	{

		#region Public Proporties
		/// <summary>
		/// Model and View both read through this field, so they throw a NullReferenceException if
		/// Controller is null.
		/// </summary>
		public DominoQQGameController Controller;

		public DominoQQGameModel Model { get { return Controller.Model; } }
		public DominoQQGameView View { get { return Controller.View; } }
		#endregion Public Proporties

		#region Private Fields

		/// <summary>
		/// How many seconds RequestExitToLobby waits on Controller.IsExitToLobbyRunning, measured
		/// against Time.fixedTime, before it forces a return to the lobby.
		/// </summary>
		private const float REQUEST_TIME_OUT = 15; // sec

		/// <summary>
		/// Target scene for the local user's room-leave callback; BackToScene overwrites it before
		/// leaving so OnUserLeaveRoom switches to the requested scene instead of the default.
		/// </summary>
		private string backScene = "scene_lobby";
		/// <summary>
		/// Localization key for the body of the disconnect dialog; this class only reads it, so it
		/// keeps its initial key.
		/// </summary>
		private string disconnectReason = "DISCONNECT_REASON_UNKNOWN";
		/// <summary>
		/// Number of seats dealt in by the latest OnDealCards, passed on by OnBuyJackpot; it stays
		/// 0 until the first deal arrives.
		/// </summary>
		private int totalPlayer = 0;
		#endregion Private Fields

		#region Constructor and Destructor
		/// <summary>
		/// The controller is stored before subscribing, so any handler that fires afterwards can
		/// reach it.
		/// </summary>
		public DominoQQGameNetworkSFS2X(DominoQQGameController controller) : base(SFSInterface.SFSINTERFACE_2X)
		{
			Controller = controller;

			// SubscribeEvents returns early when IsValid is false, in which case no handlers are
			// ever attached for this instance.
			SubscribeEvents(Connector);
		}

		/// <summary>
		/// Base teardown runs first, then the handlers are detached; the detach is gated on IsValid
		/// just like the attach.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();

			UnSubscribeEvents(Connector);
		}
		#endregion Constructor and Destructor

		#region Private Methods

		/// <summary>
		/// Each += here must have a matching -= in UnSubscribeEvents, or the handler stays attached
		/// to the connector after this object is destroyed.
		/// </summary>
		protected override void SubscribeEvents(SmartfoxConnector connector)
		{
			if (!IsValid) return;

			Connector.On2XExtensionResponse += OnExtensionResponse;
			Connector.OnConnectionLost += OnConnectionLost;
			Connector.OnUserLeaveRoom += OnUserLeaveRoom;
			Connector.OnModeratorMessage += OnModeratorMessage;

		}

		/// <summary>
		/// Removes exactly the four handlers that SubscribeEvents attached.
		/// </summary>
		protected override void UnSubscribeEvents(SmartfoxConnector connector)
		{
			if (!IsValid) return;

			Connector.On2XExtensionResponse -= OnExtensionResponse;
			Connector.OnConnectionLost -= OnConnectionLost;
			Connector.OnUserLeaveRoom -= OnUserLeaveRoom;
			Connector.OnModeratorMessage -= OnModeratorMessage;
		}
		#endregion Private Methods

		#region System Callback

		/// <summary>
		/// The loading overlay is hidden first so it does not cover the disconnect dialog.
		/// Confirming the dialog always leads to the lobby, whatever backScene holds.
		/// </summary>
		protected void OnConnectionLost(string reason)
		{
			if (!IsValid) return;

			UIManage.IsLoadingModelVisible = false;

			DW.Log(string.Format("OnConnectionLost: reason={0}", reason));

			UIManage.ShowMessageDialog(
					DWLocalizationManager.GetString("Disconnect"),
					DWLocalizationManager.GetString(disconnectReason),
					UIMessageDialogActionStyle.Ok,
					delegate (UIMessageDialogAction dialogAction)
					{
						// Clearing the flag first ends any running RequestExitToLobby loop, so its
						// timeout branch cannot trigger a second scene change.
						Controller.IsExitToLobbyRunning = false;
						Controller.BackToScene("scene_lobby");
					}, null, "General");
		}

		/// <summary>
		/// Only the local user's own leave ends the exit and loads backScene, which is either the
		/// scene BackToScene recorded or the lobby default. Other users leaving are only logged.
		/// </summary>
		protected void OnUserLeaveRoom(int roomId, string user, bool isMe)
		{
			if (!IsValid) return;

			DW.Log(string.Format("OnUserLeaveRoom: cmd={0}, data={1}", user, isMe));

			if (isMe)
			{
				Controller.IsExitToLobbyRunning = false;
				Controller.BackToScene(backScene);
			}
		}

		/// <summary>
		/// Moderator messages are accepted but have no effect beyond the validity check.
		/// </summary>
		protected void OnModeratorMessage(string message, string user, object data)
		{
			if (!IsValid) return;
		}

		/// <summary>
		/// Dispatches by command name. The payload dump is logged before dispatch, and a command
		/// with no matching case is ignored silently.
		/// </summary>
		protected void OnExtensionResponse(string cmd, Sfs2X.Entities.SFSRoom room, SFSObject data, long packetId)
		{
			Log(string.Format("OnExtensionResponse: cmd={0}, data={1}", cmd, data.GetDump()));

			switch (cmd)
			{
				case "g_getinfo":
					OnGetInfo(data);
					break;

				case "g_buyin":
					OnUpdateBuyIn(data);
					break;

				case "g_balance":
					OnUpdateBalance(data);
					break;

				case "g_sit":
					OnTakeSit(data);
					break;

				case "g_standup":
					OnStandUp(data);
					break;

				case "g_chat":
					OnChatMessage(data);
					break;

				case "g_emoji":
					OnEmoticon(data);
					break;

				case "g_dealerbuttonchange":
					OnDealerButtonChange(data);
					break;

				case "g_newgame":
					OnNewGame(data);
					break;

				case "g_startgame":
					OnStartGame(data);
					break;

				case "g_finishgame":
					OnFinishGame(data);
					break;

				case "g_dealcards":
					OnDealCards(data);
					break;

				case "g_dealhole":
					OnDealHole(data);
					break;

                // The last hole deal shares OnDealHole, so it updates the cards and the point
                // display the same way a normal hole deal does.
                case "g_deallasthole":
                    OnDealHole(data);
                    break;

                case "g_makepot":
					OnMakePot(data);
					break;

				case "g_showdown":
					OnShowDown(data);
					break;

				case "g_clear":
					OnClearGame(data);
					break;

				case "g_act":
					OnAct(data);
					break;

				case "g_betturn":
					OnBetTurn(data);
					break;

				case "g_betoption":
					OnBetOption(data);
					break;

                case "g_prebetoption":
                    OnPrebetOption(data);
                    break;

                case "g_buyjackpot":
					OnBuyJackpot(data);
					break;

				case "g_winjackpot":
					OnWinJackpot(data);
					break;

				case "g_runningtext":
					OnRunningText(data);
					break;

				case "g_updateglobaljackpot":
					OnUpdateGlobalJackPot(data);
					break;
			}
		}
		/// <summary>
		/// The keep-alive is sent only while the connection is up and not connecting or changing
		/// server. In any other state this call does nothing.
		/// </summary>
		public void Ping()
		{
			if (!IsValid) return;


			if (!Connector.IsConnecting && Connector.IsConnected && !Connector.IsChangingServer)
			{
				
				Connector.Send(SmartFox2XRequest.Create("keepConnect"));
			}
		}
		#endregion System Callback

		/// <summary>
		/// Same path as BackToScene, with the lobby as the target.
		/// </summary>
		public void GoToLobby()
		{
			BackToScene("scene_lobby");
		}

		/// <summary>
		/// Records the target first. When disconnected it switches immediately. When connected and
		/// the local player is in a hand, it shows a notice and cancels the exit through
		/// CancelRequestExit. Otherwise it arms the timeout coroutine, asks to leave the room and
		/// shows the loading overlay, and the actual switch then comes from OnUserLeaveRoom or from
		/// the timeout.
		/// </summary>
		public void BackToScene(string sceneName)
		{
			backScene = sceneName;

			if (!Connector.IsConnected)
			{
				Controller.BackToScene(backScene);
			}
			else
			{
				if (Controller.Model.IsMePlaying)
				{
					UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"),
						UIMessageDialogActionStyle.Ok,
						delegate (UIMessageDialogAction action)
						{
							Controller.CancelRequestExit();
						}, null, "General"
					);
				}
				else
				{
					// The coroutine is started before LeaveRoom, so the fallback is already armed
					// when the leave request goes out. It only waits while
					// Controller.IsExitToLobbyRunning is true; if that flag is false at start, it
					// ends after one frame without acting.
					Singleton<DWSceneManager>.Instance.StartCoroutine(RequestExitToLobby());
					Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
					UIManage.IsLoadingModelVisible = true;
				}
			}
		}

		/// <summary>
		/// Polls once per end of frame until the flag clears. For example, started at fixedTime
		/// 42.0 the deadline is 57.0; if the flag is still set after that, it clears the flag and
		/// loads the lobby itself. A flag cleared earlier by OnUserLeaveRoom or the disconnect
		/// dialog ends the loop with one more frame of waiting.
		/// </summary>
		IEnumerator RequestExitToLobby()
		{
			float timeOutAt = Time.fixedTime + REQUEST_TIME_OUT;
			
			while (Controller.IsExitToLobbyRunning)
			{
				if (Time.fixedTime > timeOutAt)
				{
					Controller.IsExitToLobbyRunning = false;
					Controller.BackToScene("scene_lobby");
					yield break;
				}

				yield return new WaitForEndOfFrame();
			}

			yield return new WaitForEndOfFrame();
		}

		#region Recived Event

		/// <summary>
		/// Handles the reply to Joined. On error it hides the loader and shows errorMessage as raw
		/// text. On success it rebuilds the whole table from the snapshot: layout for maxPlayer, a
		/// cleared view, then room, user, period, title and dealer state, then every seated player,
		/// and finally the jackpot payouts before hiding the loader.
		/// </summary>
		private void OnGetInfo(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{
				// extends response data
				string now = data.GetUtfString("now");
				string tableName = data.GetUtfString("tableName");
				double minBuy = data.GetUnstableNumber("minBuy");
				double maxBuy = data.GetUnstableNumber("maxBuy");
                double blind = data.GetUnstableNumber("blind");
                int gameNo = data.GetUnstableNumberInt32("gameNo");
				int betTime = data.GetUnstableNumberInt32("betTime");
				int maxPlayer = data.GetUnstableNumberInt32("maxPlayer");
				int dealerBtn = data.GetUnstableNumberInt32("dealerBtn");                
				int[] pots = data.GetArrayInt32("pots");
				bool chatEnabled = data.GetBool("chatEnabled");
				bool isPlaying = data.GetBool("isPlaying");


                // Builds a three-line title with the upper-cased table name on the first line and,
                // inside a yellow rich-text colour tag, the blind on the second line and "min/max"
                // buy-ins on the third, each formatted by
                // DW.Utils.ConvertToCurrencyWithoutFloating.
                string roomTitle = string.Format("{0}\n<color=yellow>{1}\n{2}/{3}</color>",
                        tableName.ToUpper(),
                        DW.Utils.ConvertToCurrencyWithoutFloating(blind),
                        DW.Utils.ConvertToCurrencyWithoutFloating(minBuy),
                        DW.Utils.ConvertToCurrencyWithoutFloating(maxBuy)
                        );

                ISFSArray players = data.GetSFSArray("players");


				// The layout for maxPlayer is applied and the view cleared before any seat is
				// filled, so players from this snapshot are placed on a fresh table.
				Controller.ApplyLayouts(maxPlayer);
				Controller.ClearView();

				Controller.UpdateGamePlaying(isPlaying);
				Controller.UpdateUserInfo(DWGlobal.Instance.UserId, DWGlobal.Instance.Balance);
				Controller.UpdateRoomInfo(tableName, maxPlayer, minBuy, maxBuy);
				Controller.UpdatePeriod(gameNo);
                Controller.UpdateRoomTitle(roomTitle);
                Controller.UpdateDealer(dealerBtn);
				Controller.UpdateWaitingMessage(DWLocalizationManager.GetString("GAME_WAITING"));

				for (int i = 0; i < players.Count; i++)
				{
					ISFSObject playerSfsObject = players.GetSFSObject(i);

					string userId = playerSfsObject.GetUtfString("userId");
                    string avatar = playerSfsObject.GetUtfString("avatar");
                    string nickName = playerSfsObject.GetUtfString("nickName");
					double buyIn = playerSfsObject.GetUnstableNumber("buyIn");
					double buyJackpot = playerSfsObject.GetUnstableNumber("buyJackpot");
					int vip = playerSfsObject.GetUnstableNumberInt32("vip");
					int state = playerSfsObject.GetUnstableNumberInt32("state");
					int seatNo = playerSfsObject.GetUnstableNumberInt32("seatNo");
					int giftId = playerSfsObject.GetUnstableNumberInt32("giftId");
					int betAmount = playerSfsObject.GetUnstableNumberInt32("betAmount");

					bool isUserPlaying = playerSfsObject.GetBool("isPlaying");
					int[] codes = playerSfsObject.GetArrayInt32("cards");
					// Codes of -1 are dropped by ConvertCardFromCodes, so this list can be shorter
					// than the codes array when cards are hidden.
					List<DominoCardData> cards = new List<DominoCardData>(ConvertCardFromCodes(codes));

					// TakeSit receives buyIn for both of its amount arguments.
					Controller.TakeSit(userId, seatNo, avatar, buyIn, buyIn);
					Controller.UpdateCards(seatNo, cards);
					Controller.UpdateUserPlaying(userId, isUserPlaying);

					// Only players already in the running hand get their cards placed through
					// DealCardsImmediately; waiting players only get UpdateCards.
					if (isUserPlaying)
					{
						Controller.DealCardsImmediately(seatNo, cards, false);
					}
				}

				ISFSObject jackpotPrizeListObject = data.GetSFSObject("jackpotPrizeList");
				double jackpot1 = jackpotPrizeListObject.GetUnstableNumber("prize1");
				double jackpot2 = jackpotPrizeListObject.GetUnstableNumber("prize2");
				double jackpot3 = jackpotPrizeListObject.GetUnstableNumber("prize3");
				double[] jackpotPrizes = { jackpot1, jackpot2, jackpot3 };

				ISFSObject jackpotPayoutsObject = data.GetSFSObject("jackpotPayout");
				double jp6Valvanix = jackpotPayoutsObject.GetUnstableNumber("jpPureSmall");
				double jp6Color = jackpotPayoutsObject.GetUnstableNumber("jpPureLarge");
				double jpDouble = jackpotPayoutsObject.GetUnstableNumber("jpDouble");
				double jpSmall = jackpotPayoutsObject.GetUnstableNumber("jpSixValvanix");
				// The four payouts go to the controller in the reverse of the order their keys are
				// read above: index 0 holds the fourth key read and index 3 holds the first.
				double[] jackpotPayouts = { jpSmall, jpDouble, jp6Color, jp6Valvanix };

				Controller.UpdateJackpotPayouts(jackpotPayouts);

				UIManage.IsLoadingModelVisible = false;
			}
		}

		private void OnUpdateBuyIn(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{

				string user = data.GetUtfString("user");
				int seatNo = data.GetUnstableNumberInt32("seatNo");
				double buyIn = data.GetUnstableNumber("buyIn");



			}
		}

		/// <summary>
		/// Updates the local user's balance. The seat is passed as -1 when Model.Me is null, that
		/// is, when the local user has no seat.
		/// </summary>
		private void OnUpdateBalance(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{

				double balance = data.GetUnstableNumber("balance");

				Controller.UpdateBalance(DWGlobal.Instance.UserId, Model.Me != null ? Model.Me.seatNo : -1, balance);
			}
		}

		/// <summary>
		/// Moves the dealer marker and resets the waiting message for the next hand.
		/// </summary>
		private void OnDealerButtonChange(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{
				int dealer = data.GetUnstableNumberInt32("dealer");

				Controller.UpdateDealer(dealer);
				Controller.UpdateWaitingMessage(DWLocalizationManager.GetString("GAME_WAITING"));
			}
		}

		/// <summary>
		/// Marks the game running and flags each listed user as playing. Users missing from the
		/// list keep their previous flag until OnFinishGame clears all seats.
		/// </summary>
		private void OnNewGame(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{

				int gameNo = data.GetUnstableNumberInt32("gameNo");
				string[] userIds = data.GetUtfStringArray("userIds");

				Controller.UpdatePeriod(gameNo);
				Controller.UpdateGamePlaying(true);

				for (int i = 0; i < userIds.Length; i++)
				{
					Controller.UpdateUserPlaying(userIds[i], true);
				}

				Controller.AddStateLog(DWLocalizationManager.GetString("LOG_START_GAME"));
			}
		}

		/// <summary>
		/// Only error replies have a visible effect here.
		/// </summary>
		private void OnStartGame(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
		}

		/// <summary>
		/// Stops the game and clears the playing flag for each entry in Model.Seats, undoing the
		/// flags set by OnGetInfo, OnNewGame and OnDealCards.
		/// </summary>
		private void OnFinishGame(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{

				Controller.UpdateGamePlaying(false);

				for (int i = 0; i < Model.Seats.Count; i++)
				{
					Controller.UpdateUserPlaying(Model.Seats[i].userId, false);
				}
			}
		}

		/// <summary>
		/// Stops the turn timer and settles the hand. Winners get chips moved from the dealer and a
		/// positive amount; losers get chips moved to the dealer and the negated amount. For
		/// example, loseAmount 5000 becomes ShowWinLose(seat, -5000) and AddBalance(user, seat,
		/// -5000).
		/// </summary>
		private void OnShowDown(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{

				Controller.HideTimer();

				Controller.AddStateLog(DWLocalizationManager.GetString("LOG_GAME_SHOWDOWN"));

				ISFSArray winnerObjects = data.GetSFSArray("winners");
				for (int i = 0; i < winnerObjects.Count; i++)
				{
					ISFSObject winnerObject = winnerObjects.GetSFSObject(i);
					string user = winnerObject.GetUtfString("user");
					int seatNo = winnerObject.GetUnstableNumberInt32("seatNo");
					double winAmount = winnerObject.GetUnstableNumber("winAmount");
					int[] codes = winnerObject.GetArrayInt32("cards");

					Controller.MoveChipFromDealer(seatNo);
					Controller.ShowWinLose(seatNo, winAmount);
					Controller.AddBalance(user, seatNo, winAmount);
				}

				ISFSArray loserObjects = data.GetSFSArray("losers");
				for (int i = 0; i < loserObjects.Count; i++)
				{
					ISFSObject lost = loserObjects.GetSFSObject(i);
					string user = lost.GetUtfString("user");
					int seatNo = lost.GetUnstableNumberInt32("seatNo");
					double loseAmount = lost.GetUnstableNumber("loseAmount");
					int[] codes = lost.GetArrayInt32("cards");

					Controller.MoveChipToDealer(seatNo);
					Controller.ShowWinLose(seatNo, -loseAmount);
					Controller.AddBalance(user, seatNo, -loseAmount);
				}

				ISFSObject dealerObject = data.GetSFSObject("dealer");
				// The null check lets payloads without a dealer entry skip this step. When the
				// entry is present, the dealer's signed amount is shown and applied without any
				// chip movement.
				if (dealerObject != null)
				{
					string user = dealerObject.GetUtfString("user");
					int seatNo = dealerObject.GetUnstableNumberInt32("seatNo");
					double winLoseAmount = dealerObject.GetUnstableNumber("winLoseAmount");
					int[] codes = dealerObject.GetArrayInt32("cards");

					Controller.ShowWinLose(seatNo, winLoseAmount);
					Controller.AddBalance(user, seatNo, winLoseAmount);
				}

				DWSoundLoader.PlaySound("chips_winner");

				// The sound plays and the screenshot is requested only after every balance has
				// been applied.
				Controller.CaptureScreenShot(1.0f);
			}
		}

		/// <summary>
		/// Clears all hands, then refreshes the bet view for the local seat only when the local
		/// user is seated.
		/// </summary>
		private void OnClearGame(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{
				Controller.ClearHand();
				if (Model.Me != null) Controller.UpdateBetView(Model.Me.userId, Model.Me.seatNo);
			}
		}

		/// <summary>
		/// Collects seats in payload order and flags each player as playing. stateName then chooses
		/// the DealCards arguments: PRE_FLOP passes 0 and 3, FLOP passes 3 and 1, and any other
		/// name, including a missing one, passes 0 and 4. For example, three players at PRE_FLOP
		/// give DealCards(three seats, 0, 3) and totalPlayer 3.
		/// </summary>
		private void OnDealCards(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{
				List<int> seats = new List<int>();
                int stateOrdinal = data.GetUnstableNumberInt32("stateOrdinal");
				string stateName = data.GetUtfString("stateName");
				ISFSArray players = data.GetSFSArray("players");
				for (int i = 0; i < players.Count; i++)
				{
					ISFSObject player = players.GetSFSObject(i);

					string userId = player.GetUtfString("userId");
					int seatNo = player.GetUnstableNumberInt32("seatNo");

					Controller.UpdateUserPlaying(userId, true);
					seats.Add(seatNo);
				}

				switch (stateName)
				{
					case "PRE_FLOP":
						Controller.DealCards(seats, 0, 3);
						break;

					case "FLOP":
						Controller.DealCards(seats, 3, 1);
						break;

					default:
						Controller.DealCards(seats, 0, 4);
						break;
				}

				// Stored after dealing so OnBuyJackpot can pass the size of the current hand.
				totalPlayer = seats.Count;
			}
		}

		/// <summary>
		/// Here data is read only on success. Cards are converted twice, so UpdateCards and
		/// ShowCards each receive their own list, and the point is computed from the raw codes
		/// rather than the converted cards.
		/// </summary>
		private void OnDealHole(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{
				ISFSObject data = sfsObject.GetSFSObject("data");
				string userId = data.GetUtfString("userId");
				int seatNo = data.GetUnstableNumberInt32("seatNo");
				int[] codes = data.GetArrayInt32("cards");
				Controller.UpdateCards(seatNo, new List<DominoCardData>(ConvertCardFromCodes(codes)));
				Controller.ShowCards(seatNo, CountPoint(codes), new List<DominoCardData>(ConvertCardFromCodes(codes)));
				// The card view is opened only when the revealed hand belongs to the local user.
				if (userId == DWGlobal.Instance.UserId) Controller.ShowCardView(0);
			}
		}

		private void OnMakePot(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{
				ISFSObject data = sfsObject.GetSFSObject("data");

			}
		}

        /// <summary>
        /// Hides the loader whether or not there is an error. errorMessage is treated as a
        /// localization key here, while handlers such as OnGetInfo show it as raw text.
        /// </summary>
        private void OnPrebetOption(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            Ralnerex.UI.UIManage.IsLoadingModelVisible = false;

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");                
            }
        }

        /// <summary>
        /// Same pattern as OnPrebetOption: the loader is always hidden and errorMessage is
        /// localized before it is shown.
        /// </summary>
        private void OnBetOption(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			Ralnerex.UI.UIManage.IsLoadingModelVisible = false;

			if (errorCode != 0)
			{
				Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
			}
		}
        	
		/// <summary>
		/// Same pattern as OnBetOption; on success nothing further happens beyond hiding the
		/// loader.
		/// </summary>
		private void OnBetTurn(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			Ralnerex.UI.UIManage.IsLoadingModelVisible = false;

			if (errorCode != 0)
			{
				Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
			}
		}

		/// <summary>
		/// The loader is always hidden. On success, buyIn is read as an Int32 and passed to
		/// Controller.Act as the player's balance, together with the action name and amount.
		/// </summary>
		private void OnAct(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");

			Ralnerex.UI.UIManage.IsLoadingModelVisible = false;

			if (errorCode != 0)
			{
				Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{
				ISFSObject data = sfsObject.GetSFSObject("data");
				string userId = data.GetUtfString("userId");
				string actName = data.GetUtfString("actName");
				int seatNo = data.GetUnstableNumberInt32("seatNo");
				int amount = data.GetUnstableNumberInt32("amount");
				int balance = data.GetUnstableNumberInt32("buyIn");
				int betOption = data.GetUnstableNumberInt32("act");
				Controller.Act(userId, seatNo, actName, amount, balance);
			}
		}

		/// <summary>
		/// The loader is always hidden. buyIn is cast from double to long, which truncates toward
		/// zero, so 25000.75 becomes 25000. The player is then seated, their bet view refreshed and
		/// a sit line logged.
		/// </summary>
		private void OnTakeSit(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			Ralnerex.UI.UIManage.IsLoadingModelVisible = false;

			if (errorCode != 0)
			{
				Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{
				string userId = data.GetUtfString("userId");
				string nickName = data.GetUtfString("nickName");
                string avatar = data.GetUtfString("avatar");
				int seatNo = data.GetUnstableNumberInt32("seatNo");
				int betAmount = data.GetUnstableNumberInt32("betAmount");
				int giftId = data.GetUnstableNumberInt32("giftId");
				int vip = data.GetUnstableNumberInt32("vip");
				int state = data.GetUnstableNumberInt32("state");
				long buyIn = (long)data.GetUnstableNumber("buyIn");
				long buyJackpot = (long)data.GetUnstableNumber("buyJackpot");
				int[] codes = data.GetArrayInt32("cards");

				Controller.TakeSit(userId, seatNo, avatar, buyIn, buyIn);
                Controller.UpdateBetView(userId, seatNo);
                Controller.AddLog(string.Format("{0} {1}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_SIT")));
			}
		}

		/// <summary>
		/// The loader is hidden only on error. The log line, including GetColorName for the user,
		/// is built before Controller.StandUp runs.
		/// </summary>
		private void OnStandUp(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{
				string user = data.GetUtfString("user");
				int seatNo = data.GetUnstableNumberInt32("seatNo");
				Controller.AddLog(string.Format("{0} {1}", Controller.GetColorName(user), DWLocalizationManager.GetString("LOG_STAND")));
				Controller.StandUp(user, seatNo);
			}
		}

		/// <summary>
		/// Requires the emo string to contain an underscore, because Split('_')[1] needs a second
		/// part. "2_5" gives group "2" and index "5", and in "a_b_c" the trailing "c" is ignored.
		/// </summary>
		private void OnEmoticon(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{
				int seatNo = data.GetUnstableNumberInt32("seatNo");
				string userId = data.GetUtfString("userId");
				string nickName = data.GetUtfString("nickName");
				string emo = data.GetUtfString("emo");
				string group = emo.Split('_')[0];
				string index = emo.Split('_')[1];

				Controller.ShowEmoticon(seatNo, group, index);
			}
		}

		/// <summary>
		/// Shows the message as a bubble at the seat and also appends it to the chat log under the
		/// sender's userId.
		/// </summary>
		private void OnChatMessage(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{

				int seatNo = data.GetUnstableNumberInt32("seatNo");
				string userId = data.GetUtfString("userId");
				string nickName = data.GetUtfString("nickName");
				string message = data.GetUtfString("message");

				Controller.ShowChatMessage(seatNo, message);
				Controller.AddChat(userId, message);
			}
		}

		private void OnRunningText(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{
				string runningText = data.GetUtfString("runningText");
				string globalNews = data.GetUtfString("globalNews");

				Controller.UpdateRunningText(runningText);
			}
		}

		/// <summary>
		/// Credits the jackpot amount to the winner's balance first, then shows the winner display
		/// and logs the name with the amount.
		/// </summary>
		private void OnWinJackpot(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{
				string user = data.GetUtfString("user");
				string prizeName = data.GetUtfString("prizeName");
				double amount = data.GetUnstableNumber("jackpot");
				int prizeType = data.GetUnstableNumberInt32("prizeType");
				int seatNo = data.GetUnstableNumberInt32("seatNo");

				Controller.AddBalance(user, seatNo, amount);
				Controller.ShowJackpotWinner(user, seatNo, amount, prizeType, prizeName);
				Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName(user), DWLocalizationManager.GetString("LOG_WIN_JACKPOT"), amount));
			}
		}

		/// <summary>
		/// Deducts the bought amount from the buyer's balance, for example 1000 becomes
		/// AddBalance(user, seat, -1000). The display receives totalPlayer from the latest
		/// OnDealCards, or 0 if no deal has arrived yet.
		/// </summary>
		private void OnBuyJackpot(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{
				string userId = data.GetUtfString("userId");
				int seatNo = data.GetUnstableNumberInt32("seatNo");
				int amount = data.GetUnstableNumberInt32("amount");

				Controller.AddBalance(userId, seatNo, -amount);
				Controller.ShowBoughtJackpot(userId, seatNo, amount, totalPlayer);
				Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_BUY_JACKPOT"), amount));
			}
		}

		/// <summary>
		/// Pushes the new global jackpot value to the controller.
		/// </summary>
		private void OnUpdateGlobalJackPot(SFSObject sfsObject)
		{
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0)
			{
				UIManage.IsLoadingModelVisible = false;
				UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
			else
			{
				double jackpot = data.GetUnstableNumber("globalJackpot");

				Controller.UpdateGlobalJackpot(jackpot);
			}
		}
		#endregion Recived Event


		#region Send Event

		/// <summary>
		/// Requests the table snapshot; the reply arrives as g_getinfo and OnGetInfo rebuilds the
		/// table from it.
		/// </summary>
		public void Joined()
		{
			if (!IsValid) return;

			Send(SmartFox2XRequest.Create("g_getinfo"));
		}

		/// <summary>
		/// Sends the chosen seat and buy-in; the server's g_sit reply is applied by OnTakeSit.
		/// </summary>
		public void SendTakeSeat(int seatNo, double buyIn)
		{
			if (!IsValid) return;

			Send(SmartFox2XRequest.Create("g_sit", new SFSObject().Append("seatNo", seatNo).Append("buyIn", buyIn)));
		}

		/// <summary>
		/// Standing up is refused while the local player is in a hand, using the same notice and
		/// CancelRequestExit as BackToScene; otherwise it sends an empty g_standup request.
		/// </summary>
		public void SendStandUp()
		{
			if (!IsValid) return;

			if (Controller.Model.IsMePlaying)
			{
				UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"),
					UIMessageDialogActionStyle.Ok,
					delegate (UIMessageDialogAction action)
					{
						Controller.CancelRequestExit();
					}, null, "General"
				);
			}
			else
			{
				Send(SmartFox2XRequest.Create("g_standup", new SFSObject()));
			}
		}

		public void SendOpenCards()
		{
			if (!IsValid) return;

			Send(SmartFox2XRequest.Create("g_opencard", new SFSObject()));
		}

		/// <summary>
		/// The amount is sent under the key "bet_amount".
		/// </summary>
		public void SendBet(int betAmount)
		{
			Send(SmartFox2XRequest.Create("g_bet", new SFSObject().Append("bet_amount", betAmount)));
		}

		public void SendChat(string message)
		{
			Send(SmartFox2XRequest.Create("g_chat", new SFSObject().Append("message", message)));
		}

		public void SendEmoticon(string emo)
		{
			Send(SmartFox2XRequest.Create("g_emoji", new SFSObject().Append("emo", emo)));
		}

		/// <summary>
		/// Sends the buy flag and amount. The local balance is only reduced later, when the
		/// g_buyjackpot reply reaches OnBuyJackpot.
		/// </summary>
		public void SendBuyJackpot(bool isBuy, int buyAmount)
		{
			if (!IsValid) return;

			Send(SmartFox2XRequest.Create("g_buyjackpot", new SFSObject().Append("isBuy", isBuy).Append("amount", buyAmount)));
		}
		#endregion Send Event

		#region Utility Classes
		/// <summary>
		/// Maps suit codes 0 to 5 onto suits; any other value yields DominoCardSuitUnDEFINED.
		/// </summary>
		private static DominoCardSuit ConvertCardSuit(int suit)
		{
			switch (suit)
			{
				case 0:
					return DominoCardSuit.DominoCardSuitSPADES;

				case 1:
					return DominoCardSuit.DominoCardSuitCLUBS;

				case 2:
					return DominoCardSuit.DominoCardSuitDIAMONDS;

				case 3:
					return DominoCardSuit.DominoCardSuitHEARTS;
				case 4:
					return DominoCardSuit.DominoCardSuitMIX;
				case 5:
					return DominoCardSuit.DominoCardSuitRED;

			}

			return DominoCardSuit.DominoCardSuitUnDEFINED;
		}

		/// <summary>
		/// Maps rank codes 0 to 5 onto ranks; any other value yields DominoCardRankUnDEFINED.
		/// </summary>
		private static DominoCardRank ConvertCardRank(int rank)
		{
			switch (rank)
			{
				case 0:
					return DominoCardRank.DominoCardRankBESAR;

				case 1:
					return DominoCardRank.DominoCardRankKECIL;

				case 2:
					return DominoCardRank.DominoCardRankTunggal;

				case 3:
					return DominoCardRank.DominoCardRankGEL;
				case 4:
					return DominoCardRank.DominoCardRankSELALU;
				case 5:
					return DominoCardRank.DominoCardRankDOUBLE;

			}

			return DominoCardRank.DominoCardRankUnDEFINED;
		}

		/// <summary>
		/// A code of -1 yields null, which ConvertCardFromCodes skips. Otherwise the quotient by
		/// 100000 gives the rank code and the remainder gives the suit code: 300002 gives rank 3
		/// (GEL) with suit 2 (DIAMONDS), and 100007 gives rank KECIL with an undefined suit.
		/// </summary>
		private static DominoCardData ConvertCardCode(int code)
		{
			if (code == -1) return null;

			// code / 100000 is integer division, so FloorToInt receives an already truncated
			// value; for non-negative codes this matches flooring.
			int rankCode = Mathf.FloorToInt(code / 100000);
			int suitCode = code % 100000;
			DominoCardRank rank = ConvertCardRank(rankCode);
			DominoCardSuit suit = ConvertCardSuit(suitCode);

			DominoCardData cardData = new DominoCardData()
			{
				suit = suit,
				rank = rank
			};

			return cardData;
		}

		/// <summary>
		/// Keeps the input order and leaves out only null results, so the returned array can be
		/// shorter than the codes.
		/// </summary>
		private static DominoCardData[] ConvertCardFromCodes(int[] _cardCodes)
		{
			List<DominoCardData> cards = new List<DominoCardData>();
			for (int i = 0; i < _cardCodes.Length; i++)
			{
				int cardCode = _cardCodes[i];
				DominoCardData cardData = ConvertCardCode(cardCode);
				if (cardData == null) continue;

				cards.Add(cardData);
			}

			return cards.ToArray();
		}

		/// <summary>
		/// A code of 0 scores 0. Otherwise it sums the quotient by 100000 and the remainder and
		/// keeps the last digit: 300002 gives 3 + 2 = 5, and 500009 gives 5 + 9 = 14, which becomes
		/// 4.
		/// </summary>
		private static int CardValue(int code)
		{
			if (code == 0) return 0;

			int suitCode = Mathf.FloorToInt(code / 100000);
			int rankCode = code % 100000;
			int mod = (suitCode + rankCode) % 10;
			return mod;
		}

		/// <summary>
		/// Sums the per-card values and keeps the last digit of the total. For example, {400006,
		/// 200002} gives 0 + 4 = 4, and an empty array gives 0.
		/// </summary>
		private static int CountPoint(int[] cardCodes)
		{
			int point = 0;

			for (int i = 0; i < cardCodes.Length; i++)
			{
				point += CardValue(cardCodes[i]);
			}

			return point % 10;
		}
		#endregion Utility Classes

	}
}
