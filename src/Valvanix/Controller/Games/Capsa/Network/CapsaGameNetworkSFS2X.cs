/*
 * Connects the Capsa table to a SmartFox 2X server extension. Outgoing methods build SFSObject
 * requests named by "g_" commands. OnExtensionResponse routes each incoming command to a handler
 * that unpacks errorCode, errorMessage and data, then drives the CapsaGameController and its view.
 * Handlers share a small round state (isBetting, isSideBetting, isAllowSideBet, turnTime) that
 * later messages read, so message order matters: g_startgame must set turnTime before g_dealhole
 * starts the card timers. Leaving and switching rooms coordinate through backScene,
 * isChangeRoomFlag and the controller's exit flag with OnUserLeaveRoom, while the util helpers
 * shift seat numbers by one and encode cards as integers at the wire boundary.
 */
using Valvanix.Controller.Games.Capsa.Controller;
using Valvanix.Controller.Games.Capsa.Model;
using Valvanix.Controller.Games.Capsa.View;
using Valvanix.Manager;
using static Frameworks.Casino.STCard;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using SmartFox;
using SmartFox.V2X;
using Ralnerex.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dw = global::DW;

namespace Valvanix.Controller.Games.Capsa.Network {
	/// <summary>
	/// Implements CapsaGameNetworkInterface on top of SmartFoxController, bound to the SFS2X
	/// interface through the base constructor call.
	/// </summary>
	public class CapsaGameNetworkSFS2X : SmartFoxController, CapsaGameNetworkInterface {
		/// <summary>
		/// Owner of the model and view; the Model and View properties read through it, so it must
		/// be set before any handler runs, which the constructor does before subscribing.
		/// </summary>
		public CapsaGameController Controller;
		/// <summary>
		/// Seconds, measured on Time.fixedTime, that RequestExitToLobby waits for the leave-room
		/// event before it forces the lobby scene.
		/// </summary>
		private const float REQUEST_TIME_OUT = 15;

		public CapsaGameModel Model {
			get { return Controller.Model; }
		}

		public CapsaGameView View {
			get { return Controller.View; }
		}

		/// <summary>
		/// Scene loaded when the server reports that the local user left the room; BackToScene
		/// overwrites it with the caller's choice before leaving.
		/// </summary>
		private string backScene = "scene_lobby";
		/// <summary>
		/// Localization key for the body of the disconnect dialog; OnModeratorMessage replaces it
		/// with the server's message, and OnConnectionLost restores this default after showing it.
		/// </summary>
		private string disconnectionReason = "messdc";

		/// <summary>
		/// Set by g_startbet and by a g_getinfo snapshot with bet time left, cleared by
		/// g_startgame, g_startsidebet and g_clear; OnTakeSit reads it to open the bet view for a
		/// local player who sits down while betting is open.
		/// </summary>
		private bool isBetting = false;
		/// <summary>
		/// Set on g_startsidebet and when a g_getinfo snapshot has side-bet time left; cleared on
		/// g_startgame and g_clear.
		/// </summary>
		private bool isSideBetting = false;
		/// <summary>
		/// True once a g_answersidebet reports acceptance; OnStartHand keeps the side-bet view open
		/// only while it is true, and g_clear resets it for the next hand.
		/// </summary>
		private bool isAllowSideBet = false;
		/// <summary>
		/// Turn length in seconds from the last g_startgame, reused by OnDealHole to start both the
		/// card-view and room timers; it stays 0 until the first g_startgame arrives.
		/// </summary>
		private int turnTime = 0;

		/// <summary>
		/// While true, OnUserLeaveRoom does not leave the scene, so IEChangeRoom can go on to join
		/// the new table; OnJoinRoomByTableId clears it on both success and failure.
		/// </summary>
		public bool isChangeRoomFlag = false;

		/// <summary>
		/// Stores the controller before subscribing, so any event that fires can already reach
		/// Model and View.
		/// </summary>
		public CapsaGameNetworkSFS2X(CapsaGameController controller)
			: base(SFSInterface.SFS2X)
			{
			this.Controller = controller;
			SubscribeEvents(Connector);
		}

		/// <summary>
		/// Runs the base cleanup, then detaches the four connector handlers so the destroyed
		/// instance no longer receives server events.
		/// </summary>
		public override void OnDestroy() {
			base.OnDestroy();
			UnSubscribeEvents(Connector);
		}

		/// <summary>
		/// Attaches the four handlers once; UnSubscribeEvents removes exactly the same set, and
		/// both do nothing when IsValid is false.
		/// </summary>
		protected override void SubscribeEvents(SmartfoxConnector connector) {
			if (!IsValid)
				return;
			Connector.On2XExtensionResponse += OnExtensionResponse;
			Connector.OnConnectionLost += OnConnectionLost;
			Connector.OnUserLeaveRoom += OnUserLeaveRoom;
			Connector.OnModeratorMessage += OnModeratorMessage;
		}

		/// <summary>
		/// Must mirror SubscribeEvents handler for handler, or a handler stays attached to the
		/// connector after OnDestroy.
		/// </summary>
		protected override void UnSubscribeEvents(SmartfoxConnector connector) {
			if (!IsValid)
				return;
			Connector.On2XExtensionResponse -= OnExtensionResponse;
			Connector.OnConnectionLost -= OnConnectionLost;
			Connector.OnUserLeaveRoom -= OnUserLeaveRoom;
			Connector.OnModeratorMessage -= OnModeratorMessage;
		}

		/// <summary>
		/// Hides any loading overlay and shows a disconnect dialog whose body is the localized
		/// disconnectionReason. A network-error line is appended when the device reports no
		/// internet or the reason is "unknown". Pressing Ok clears the controller's exit flag and
		/// loads the lobby.
		/// </summary>
		protected void OnConnectionLost(string reason) {
			if (!IsValid)
				return;
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();

			dw.Log(string.Format("OnConnectionLost: reason={0}, {1}", reason, disconnectionReason));
			string networkError = "";
			if (!DWGlobal.Instance.Internet_Available || reason == "unknown")
				networkError = networkError = string.Format("\n{0}", DWLocalizationManager.GetString("NETWORK_ERROR"));
			UIManage.ShowMessageDialog(DWLocalizationManager.GetString("Disconnect"), DWLocalizationManager.GetString(disconnectionReason) + networkError,
				UIMessageDialogActionStyle.Ok, dialogAction => {
					Controller.IsExitToLobbyRunning = false;
					Controller.BackToScene("scene_lobby");
				});
			// Reset after use, so a later disconnect that has no moderator message shows the
			// default text.
			disconnectionReason = "messdc";
		}

		/// <summary>
		/// Only the local user's own leave matters. It ends RequestExitToLobby by clearing the exit
		/// flag, then loads backScene unless a room change is pending, in which case IEChangeRoom
		/// joins the new table instead.
		/// </summary>
		protected void OnUserLeaveRoom(int roomId, string user, bool isMe) {
			if (!IsValid)
				return;
			dw.Log(string.Format("OnUserLeaveRoom: cmd={0}, data={1}", user, isMe));

			if (isMe) {
				Controller.IsExitToLobbyRunning = false;
				if(!isChangeRoomFlag){
					Controller.BackToScene(backScene);
				}
			}
		}

		/// <summary>
		/// Stores the moderator text as the next disconnect key; it appears only if the connection
		/// later drops.
		/// </summary>
		protected void OnModeratorMessage(string message, string user, object data) {
			dw.Log(string.Format("OnModeratorMessage: message={0}", message));
			disconnectionReason = message;
		}

		/// <summary>
		/// Routes a server extension response by command name; a command that has no case here is
		/// logged and otherwise ignored. Each handler receives the whole response object, not just
		/// its data part.
		/// </summary>
		protected void OnExtensionResponse(string cmd, SFSRoom room, SFSObject data, long packetId) {
			Log(string.Format("OnExtensionResponse: cmd={0}, data={1}", cmd, data.GetDump()));
			switch (cmd) {
				case "g_getinfo":
					OnGetInfo(data);
					break;
				case "g_sit":
					OnTakeSit(data);
					break;
				case "g_standup":
					OnStandUp(data);
					break;
				case "g_balance":
					OnUpdateBalance(data);
					break;
				case "g_resetcards":
					OnResetCards(data);
					break;
				case "g_applycards":
					OnApplyCards(data);
					break;
				case "g_ready":
					OnReady(data);
					break;
				case "g_chat":
					OnChatMessage(data);
					break;
				case "g_emoji":
					OnEmoticon(data);
					break;
				case "g_bet":
					OnBet(data);
					break;
				case "g_startgame":
					OnStartHand(data);
					break;
				case "g_finishgame":
					OnFinishHand(data);
					break;
				case "g_startbet":
					OnStartBet(data);
					break;
				case "g_requestsidebet":
					OnRequestSideBet(data);
					break;
				case "g_cancelsidebet":
					OnCancelSideBet(data);
					break;
				case "g_startsidebet":
					OnStartSideBet(data);
					break;
				case "g_dealhole":
					OnDealHole(data);
					break;
				case "g_dealcards":
					OnDealCards(data);
					break;
				case "g_sortcards":
					OnSortCards(data);
					break;
				case "g_startshowdown":
					OnStartShowdown(data);
					break;
				case "g_showdown":
					OnShowDown(data);
					break;
				case "g_runningtext":
					OnRunningText(data);
					break;
				case "g_clear":
					OnClearHand(data);
					break;
				case "g_answersidebet":
					OnAnswerSideBet(data);
					break;
				case "g_asksidebet":
					OnAskSideBet(data);
					break;
				case "g_resultsidebet":
					OnResultSideBet(data);
					break;
				case "g_getroomlist":
					OnGetRoomList(data);
					break;
				case "joinRoomByTableId":
					OnJoinRoomByTableId(data);
					break;
				case "g_preapplycards":
					OnPreApplyCards(data);
					break;
			}
		}

		/// <summary>
		/// Sends a keepConnect request, but skips it while the connector is connecting,
		/// disconnected or changing servers.
		/// </summary>
		public void Ping() {
			if (!IsValid)
				return;
			if (Connector.IsConnecting || !Connector.IsConnected || Connector.IsChangingServer)
				return;
			SmartFox2XRequest request = SmartFox2XRequest.Create("keepConnect");
			Connector.Send(request);
		}

		public void GoToLobby() {
			BackToScene("scene_lobby");
		}

		/// <summary>
		/// Remembers sceneName for OnUserLeaveRoom, then takes one of three paths. With no
		/// connection it loads the scene at once. While the local user is in a hand it shows a
		/// notice and cancels the exit request. Otherwise it starts the timeout watcher, asks the
		/// server to leave the active room and shows the loading overlay, and the scene switch then
		/// waits for the leave event.
		/// </summary>
		public void BackToScene(string sceneName) {
			backScene = sceneName;
			if (!Connector.IsConnected) {
				Controller.BackToScene(backScene);
				return;
			}
			if (Controller.Model.IsMePlaying) {
				UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok,
					action => {
						Controller.CancelRequestExit();
					});
				return;
			}
			// The watcher starts before LeaveRoom, so the timeout is already counting when the
			// request goes out.
			DWSceneManager.Instance.StartCoroutine(RequestExitToLobby());
			Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
			UIManage.IsLoadingModelVisible = true;
		}

		/// <summary>
		/// Polls once per frame while the controller's IsExitToLobbyRunning stays true, and
		/// OnUserLeaveRoom clearing it ends the loop normally. If 15 seconds of fixedTime pass
		/// first, for example a start at 40.0 and still waiting at 55.02, it clears the flag itself
		/// and forces the lobby.
		/// </summary>
		private IEnumerator RequestExitToLobby() {
			float timeOutAt = Time.fixedTime + REQUEST_TIME_OUT;
			while (Controller.IsExitToLobbyRunning) {
				if (Time.fixedTime > timeOutAt) {
					Controller.IsExitToLobbyRunning = false;
					Controller.BackToScene("scene_lobby");
					yield break;
				}
				yield return new WaitForEndOfFrame();
			}
			yield return new WaitForEndOfFrame();
		}

		/// <summary>
		/// Rebuilds the whole table from a g_getinfo snapshot, so the controller's hand, view and
		/// seat models are cleared first; without this, seats from an earlier room or hand would
		/// stay on screen.
		/// </summary>
		private void OnGetInfo(ISFSObject sfsObject) {
			Controller.ClearHand();
			Controller.ClearView();
			Controller.ClearAllSeatModels();

			// Every response carries errorCode, errorMessage and data. A non-zero code hides the
			// loading overlay, shows errorMessage used as a localization key, and stops the
			// handler before any state changes; the later handlers follow the same pattern.
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}
			string roomName = data.GetUtfString("roomName");
			// The table list view is told the current room name before the rest of the snapshot is
			// applied.
			View.TableListView.SetCurrRoom(roomName);
			int gameNo = data.GetUnstableNumberInt32("gameNo");
			int maxPlayer = data.GetUnstableNumberInt32("maxPlayer");
			double maxBet = data.GetUnstableNumber("maxBet");
			double minBet = data.GetUnstableNumber("minBet");
			double sideBet = data.GetUnstableNumber("sideBet");
			bool isPlaying = data.GetBool("isPlaying");
			ISFSArray players = data.GetSFSArray("players");
			double minDealerBalance = data.GetUnstableNumber("minDealerBalance");
			double minPlayerBalance = data.GetUnstableNumber("minPlayerBalance");

			// Minimum buy-in lines are added only for positive values, so a room with
			// minDealerBalance 0 shows no dealer line at all.
			string dealerMinBuy = minDealerBalance > 0 ?
				string.Format("\n{0}: {1}", DWLocalizationManager.GetString("DEALER_MIN_BUY"), DWUtils.ConvertToCurrencyWithoutFloating(minDealerBalance)) : string.Empty;
			string playerMinBuy = minPlayerBalance > 0 ?
				string.Format("\n{0}: {1}", DWLocalizationManager.GetString("PLAYER_MIN_BUY"), DWUtils.ConvertToCurrencyWithoutFloating(minPlayerBalance)) : string.Empty;			
			// The title uses rich-text color and bold tags: the room name in upper case, then
			// minBet/maxBet with sideBet in parentheses, followed by any min-buy lines.
			string textRoomInfo = string.Format("<color=yellow><b>{0}</b></color>\n{1}/{2} <color=green>({3})</color> {4} {5}",
				roomName.ToUpperInvariant(), DWUtils.ConvertToCurrencyWithoutFloating(minBet), DWUtils.ConvertToCurrencyWithoutFloating(maxBet), DWUtils.ConvertToCurrencyWithoutFloating(sideBet), dealerMinBuy, playerMinBuy);
			Controller.UpdateRoomTitle(textRoomInfo);
			Controller.UpdateRoomInfo(roomName, maxPlayer, minBet, maxBet, sideBet);
			Controller.UpdateGamePlaying(isPlaying);
			Controller.UpdateUserInfo(DWGlobal.Instance.UserId, DWGlobal.Instance.Balance);
			Controller.UpdatePeriod(gameNo);
			// Seat layouts are applied for maxPlayer before the player loop, so TakeSit below
			// places players into the right number of seats.
			Controller.ApplyLayouts(maxPlayer);

			if (isPlaying)
				Controller.AddStateLog(DWLocalizationManager.GetString("LOG_GAME_ON_PROGRESS"));

			int remainSideBetTime = data.GetUnstableNumberInt32("remainSideBetTime");
			int remainTurnTime = data.GetUnstableNumberInt32("remainTurnTime");
			int remainBetTime = data.GetUnstableNumberInt32("remainBetTime");
			// The header timer shows the longest of the three remaining times; for example bet 0,
			// side bet 8 and turn 20 gives 20.
			Controller.UpdateTimer(Math.Max(Math.Max(remainBetTime, remainSideBetTime), remainTurnTime));

			// Replays each listed player onto the cleared table: seat, ready and playing flags,
			// then the current bet.
			for (int i = 0; i < players.Count; i++) {
				ISFSObject player = players.GetSFSObject(i);
				string userId = player.GetUtfString("userId");
				int seatNo = ConvertServerToClientSeatNo(player.GetUnstableNumberInt32("seatNo"));
				double balance = player.GetUnstableNumber("balance");
				double betAmount = player.GetUnstableNumber("betAmount");
				bool playing = player.GetBool("isPlaying");
				bool ready = player.GetBool("isReady");
				// Missing card, side-bet and rank arrays fall back to empty ones, so a seated
				// player who is not in a hand ends up with an empty card list.
				int[] origCards = player.GetArrayInt32("cards") ?? new int[0];
				string[] ids = player.GetArrayString("sideBetIds") ?? new string[0];
				// Only each rank's name goes into cardRank, which ShowCards displays alongside the
				// cards.
				ISFSArray ranks = player.GetSFSArray("ranks") ?? new SFSArray();
				List<STCardData> cards = new List<STCardData>(ConvertCardFromCodes(origCards));
				List<string> cardRank = new List<string>();
				for (int j = 0; j < ranks.Count; j++) {
					ISFSObject rank = ranks.GetSFSObject(j);
					int type = rank.GetUnstableNumberInt32("type");
					string name = rank.GetUtfString("name");
					int[] codes = rank.GetArrayInt32("cards");
					cardRank.Add(name);
				}

				Controller.TakeSit(userId, seatNo, string.Empty, betAmount, balance);
				Controller.SetReady(seatNo, ready);
				Controller.SetPlaying(seatNo, playing);
				Controller.BetMain(userId, seatNo, betAmount);
				// Players in the hand get their cards placed without a dealing animation. For the
				// local player, ready means the arrangement was already submitted, so it is shown
				// with its ranks; not ready reopens the card view so arranging can continue.
				if (playing) {
					Controller.DealCardsImmediately(userId, seatNo, cards, false);
					if (Controller.IsMe(userId) && ready) {
						Controller.ShowCards(userId, seatNo, cards, cardRank, string.Empty);
					}
					if (Controller.IsMe(userId) && !ready) {
						Controller.ShowCardView(cards);
					}
				}

				// A snapshot taken mid-phase restores the matching timers and flags, so a
				// rejoining player resumes the side-bet, turn or betting phase where the server
				// has it.
				if (remainSideBetTime > 0) {
					View.RoomView.StartTimer(remainSideBetTime);
					isSideBetting = true;
				}

				if (remainTurnTime > 0) {
					View.RoomView.StartTimer(remainTurnTime);
					View.CardView.StartTimer(remainTurnTime);
				}

				if (remainBetTime > 0) {
					View.RoomView.StartTimer(remainBetTime);
					isBetting = true;
				}
			}

			// On success the overlay is hidden only here, after the snapshot is applied; the error
			// branch hides it earlier.
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
		}

		/// <summary>
		/// Applies a g_balance update to whichever user id it names, which need not be the local
		/// user.
		/// </summary>
		private void OnUpdateBalance(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}

			string userId = data.GetUtfString("userId");
			double balance = data.GetUnstableNumber("balance");

			Controller.UpdateBalanceByUserId(userId, balance);
		}

		/// <summary>
		/// Opens the betting phase. A seated non-dealer gets the bet view with the server's time,
		/// and if the auto-last-bet toggle is on, the last bet is placed at once. isBetting is set
		/// even for spectators, so someone who sits down later still gets the bet view.
		/// </summary>
		private void OnStartBet(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}

			// time arrives as a 64-bit number and is narrowed to int for the timers.
			int time = (int)data.GetUnstableNumberInt64("time");

			if (Model.IsMeSit && !Model.IsMeDealer) {
				Controller.ShowBetView(time);
				if (View.RoomView.togAutoLastBet.isOn) {
					View.BetView.OnLastBetClicked();
				}
			}

			isBetting = true;
			Controller.AddStateLog(DWLocalizationManager.GetString("LOG_START_BET"));
		}

		/// <summary>
		/// Begins a hand: betting and side betting close, the bet view hides, the game number and
		/// playing state update, and turnTime is saved for OnDealHole.
		/// </summary>
		private void OnStartHand(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}

			int gameNo = data.GetUnstableNumberInt32("gameNo");
			int time = (int)data.GetUnstableNumberInt64("time");
			turnTime = time;
			isSideBetting = false;
			Controller.HideBetView();
			Controller.UpdatePeriod(gameNo);
			Controller.UpdateGamePlaying(true);
			View.RoomView.StartTimer(time);

			// The side-bet view survives into the hand only after an accepted side bet.
			if (!isAllowSideBet) {
				Controller.HideSideBetView();
			}
			Controller.AddStateLog(DWLocalizationManager.GetString("LOG_START_GAME"));
			isBetting = false;
		}

		/// <summary>
		/// Marks the hand as over and clears the playing flag for the user of every seat in the
		/// model.
		/// </summary>
		private void OnFinishHand(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}
			Controller.UpdateGamePlaying(false);

			for (int i = 0; i < Model.Seats.Count; i++) {
				Controller.UpdateUserPlaying(Model.Seats[i].userId, false);
			}
		}

		/// <summary>
		/// Settles a hand. Winners and losers go through the same steps, with each loser's amount
		/// negated; for example, loseAmount 200 is shown and added to the balance as -200.
		/// </summary>
		private void OnShowDown(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}
			Controller.AddStateLog(DWLocalizationManager.GetString("LOG_GAME_SHOWDOWN"));

			ISFSArray winners;
			ISFSArray losers;

			winners = data.GetSFSArray("winners");
			for (int i = 0; i < winners.Count; i++) {
				ISFSObject winner = winners.GetSFSObject(i);
				string userId = winner.GetUtfString("userId");
				int seatNo = ConvertServerToClientSeatNo(winner.GetUnstableNumberInt32("seatNo"));
				double winAmount = winner.GetUnstableNumber("winAmount");
				double feeAmount = winner.GetUnstableNumber("feeAmount");
				bool isMisSet = winner.GetBool("isMisSet");
				// A winner without a card list gets 13 zero codes, which ConvertCardFromCode turns
				// into 13 null entries instead of failing.
				int[] origCards = winner.GetArrayInt32("cards") ?? new int[13];
				string specialRank = winner.GetUtfString("specialRank");
				ISFSArray ranks = winner.GetSFSArray("ranks") ?? new SFSArray();
				List<string> cardRank = new List<string>();
				for (int j = 0; j < ranks.Count; j++) {
					ISFSObject rank = ranks.GetSFSObject(j);
					int type = rank.GetUnstableNumberInt32("type");
					string name = rank.GetUtfString("name");
					int[] codes = rank.GetArrayInt32("cards");
					cardRank.Add(name);
				}

				Controller.ShowWinLose(seatNo, winAmount, feeAmount);
				Controller.AddBalance(userId, seatNo, winAmount);
				Controller.SetMisSet(seatNo, isMisSet);
				Controller.ShowCards(userId, seatNo,
					new List<STCardData>(ConvertCardFromCodes(origCards)), cardRank, specialRank);
			}

			losers = data.GetSFSArray("losers");
			for (int i = 0; i < losers.Count; i++) {
				ISFSObject loser = losers.GetSFSObject(i);
				string userId = loser.GetUtfString("userId");
				int seatNo = ConvertServerToClientSeatNo(loser.GetUnstableNumberInt32("seatNo"));
				double loseAmount = loser.GetUnstableNumber("loseAmount");
				double feeAmount = loser.GetUnstableNumber("feeAmount");
				bool isMisSet = loser.GetBool("isMisSet");
				// Losers use the same fallback of 13 zero codes when no cards are sent.
				int[] origCards = loser.GetArrayInt32("cards") ?? new int[13];
				string specialRank = loser.GetUtfString("specialRank");
				ISFSArray ranks = loser.GetSFSArray("ranks") ?? new SFSArray();
				List<string> cardRank = new List<string>();
				for (int j = 0; j < ranks.Count; j++) {
					ISFSObject rank = ranks.GetSFSObject(j);
					int type = rank.GetUnstableNumberInt32("type");
					string name = rank.GetUtfString("name");
					int[] codes = rank.GetArrayInt32("cards");
					cardRank.Add(name);
				}

				Controller.ShowWinLose(seatNo, -loseAmount, feeAmount);
				Controller.AddBalance(userId, seatNo, -loseAmount);
				Controller.SetMisSet(seatNo, isMisSet);
				Controller.ShowCards(userId, seatNo,
					new List<STCardData>(ConvertCardFromCodes(origCards)), cardRank, specialRank);
			}

			// The chip sound plays once after both lists, then the controller is asked to capture
			// a screenshot with 1f.
			DWSoundLoader.PlaySound("chips_winner");

			Controller.CaptureScreenShot(1f);
		}

		/// <summary>
		/// Ends the round on the client: clears the hand, hides the side-bet view and resets all
		/// three round flags so the next hand starts from a clean state.
		/// </summary>
		private void OnClearHand(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage),
					UIMessageDialogActionStyle.Ok);
				return;
			}
			Controller.ClearHand();
			Controller.HideSideBetView();
			isBetting = false;
			isSideBetting = false; 
			isAllowSideBet = false;
		}

		/// <summary>
		/// Marks each listed seat as playing and deals it, with animation, a 13-card placeholder
		/// hand; this message carries no card values, and the local player's real cards arrive
		/// through g_dealhole.
		/// </summary>
		private void OnDealCards(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage),
					UIMessageDialogActionStyle.Ok);
				return;
			}

			ISFSArray players = data.GetSFSArray("players");

			for (int i = 0; i < players.Count; i++) {
				ISFSObject player = players.GetSFSObject(i);
				string userId = player.GetUtfString("userId");
				int seatNo = ConvertServerToClientSeatNo(player.GetUnstableNumberInt32("seatNo"));
				Controller.SetPlaying(seatNo, true);
				Controller.DealCards(userId, seatNo, CreateDummyHand(), true);
			}
		}

		/// <summary>
		/// Opens the local arrangement view with the dealt cards, then starts the card-view and
		/// room timers with turnTime from the latest g_startgame.
		/// </summary>
		private void OnDealHole(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage),
					UIMessageDialogActionStyle.Ok);
				return;
			}
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			int[] codes = data.GetArrayInt32("cards");

			Controller.ShowCardView(new List<STCardData>(ConvertCardFromCodes(codes)));
			View.CardView.StartTimer(turnTime);
			View.RoomView.StartTimer(turnTime);
		}

		/// <summary>
		/// Here the overlay is hidden before the error check, so a failed sit request clears it
		/// too.
		/// </summary>
		private void OnTakeSit(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();

			if (errorCode != 0) {
				UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage),
					UIMessageDialogActionStyle.Ok);
				return;
			}

			string userId = data.GetUtfString("userId");
			string nickName = data.GetUtfString("nickName");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			// The balance is truncated through long, so 1234.9 becomes 1234.
			double balance = (long)data.GetUnstableNumber("balance");

			Controller.TakeSit(userId, seatNo, string.Empty, 0, balance);

			// A local non-dealer who sits during betting gets the bet view, with the seconds left
			// read from the room timer text; empty text gives 0.
			if (!Model.IsMeDealer && Controller.IsMe(userId) && isBetting) {
				string txtTimer = View.RoomView.txtTimer.text;
				int time = string.IsNullOrEmpty(txtTimer) ? 0 : Convert.ToInt32(txtTimer);
				View.BetView.Show();
				View.BetView.StartTimer(time);
			}

			// The auto-bet toggles apply only to non-dealers, so for a dealer they are switched
			// off and hidden.
			if (Controller.IsMe(userId)) {
				if (Model.IsMeDealer) {
					View.RoomView.togAutoLastBet.isOn = false;
					View.RoomView.togAutoLastBet.gameObject.SetActive(false);
					View.RoomView.togAutoSideBet.isOn = false;
					View.RoomView.togAutoSideBet.gameObject.SetActive(false);
				} else {
					View.RoomView.togAutoLastBet.gameObject.SetActive(true);
					View.RoomView.togAutoSideBet.gameObject.SetActive(true);
				}
			}

			Controller.AddLog(string.Format("{0} {1}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_SIT")));
		}

		private void OnStandUp(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));

			// The stand-up is logged before StandUp removes the user from the seat.
			Controller.AddLog(string.Format("{0} {1}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_STAND")));
			Controller.StandUp(userId, seatNo);
		}

		/// <summary>
		/// As with g_sit, the overlay is cleared before the error check. The amount is truncated to
		/// int, for example 50.7 becomes 50, before it is bet, played with the chip sound and
		/// logged.
		/// </summary>
		private void OnBet(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();

			if (errorCode != 0) {
				UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage),
					UIMessageDialogActionStyle.Ok);
				return;
			}

			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			int betAmount = (int)data.GetUnstableNumber("amount");

			Controller.BetMain(userId, seatNo, betAmount);
			DWSoundLoader.PlaySound("chips_winner");

			Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_BET"), betAmount));
		}

		/// <summary>
		/// For each player, every result entry shows its amount and fee on that player's seat when
		/// the seat view exists, and adds the amount to that player's balance, so several results
		/// for one player add up.
		/// </summary>
		private void OnResultSideBet(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}
			ISFSArray players = data.GetSFSArray("players");

			for (int i = 0; i < players.Count; i++) {
				ISFSObject player = players.GetSFSObject(i);
				string userId = player.GetUtfString("userId");
				int seatNo = ConvertServerToClientSeatNo(player.GetUnstableNumberInt32("seatNo"));
				CapsaSeatView seatView = View.GetSeatBySeatNo(seatNo);
				ISFSArray results = player.GetSFSArray("results");

				for (int j = 0; j < results.Count; j++) {
					ISFSObject result = results.GetSFSObject(j);
					string target = result.GetUtfString("userId");
					double amount = result.GetUnstableNumber("amount");
					double feeAmount = result.GetUnstableNumber("feeAmount");
					if (seatView != null)
						seatView.sideBetView.ShowWinLose(amount, feeAmount);
					Controller.AddBalanceByUserId(userId, amount);
				}
			}
		}

		/// <summary>
		/// Records whether the side bet was accepted, which later decides in OnStartHand whether
		/// the side-bet view stays open, and shows the answer on the local seat's side-bet view.
		/// </summary>
		private void OnAnswerSideBet(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}
			string askId = data.GetUtfString("askUserId");
			string answerId = data.GetUtfString("answerUserId");
			bool accept = data.GetBool("accept");
			isAllowSideBet = accept;

			CapsaSeatView seatView = View.GetSeatBySeatNo(Model.MeSeatNo);
			CapsaSideBetView sideBetView = seatView.sideBetView;
			if (sideBetView != null) {
				sideBetView.ShowAnswer(accept);
			}
		}

		/// <summary>
		/// The local seat's side-bet view shows a pending state when the local user was the asker,
		/// and otherwise shows the prompt to answer.
		/// </summary>
		private void OnAskSideBet(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}
			string askId = data.GetUtfString("askUserId");
			string answerId = data.GetUtfString("answerUserId");

			CapsaSeatView seatView = View.GetSeatBySeatNo(Model.MeSeatNo);
			if(Controller.IsMe(askId)){
				seatView.sideBetView.ShowPending();
			}else{
				seatView.sideBetView.ShowAnswerView();
			}
		}

		/// <summary>
		/// Hides the side-bet view after a cancelled side bet.
		/// </summary>
		private void OnCancelSideBet(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}
			string otherId = data.GetUtfString("otherId");
			Controller.HideSideBetView();
		}

		/// <summary>
		/// Offers a side bet against otherId for the given amount; with the auto-side-bet toggle
		/// on, the ask is sent immediately without any user action.
		/// </summary>
		private void OnRequestSideBet(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}
			string otherId = data.GetUtfString("otherId");
			int sideBetAmount = data.GetUnstableNumberInt32("sideBetAmount");
			Controller.ShowSideBetView(otherId, sideBetAmount);
			if(View.RoomView.togAutoSideBet.isOn){
				SendAskSideBet(otherId);
			}
		}

		/// <summary>
		/// Closes the arrangement phase by hiding the card view and stopping the room timer.
		/// </summary>
		private void OnStartShowdown(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}
			View.CardView.Hide();
			View.RoomView.StopTimer();
		}

		/// <summary>
		/// Server reply to SendAutoFill: the returned cards fill the card view's arrangement.
		/// </summary>
		private void OnSortCards(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return; 
			}
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			int[] codes = data.GetArrayInt32("cards");

			View.CardView.AutoFillCards(new List<STCardData>(ConvertCardFromCodes(codes)));
		}

		/// <summary>
		/// Switches from betting to side betting and restarts the room timer with the side-bet
		/// time.
		/// </summary>
		private void OnStartSideBet(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}
			int time = data.GetUnstableNumberInt32("time");
			isBetting = false;
			isSideBetting = true;

			View.RoomView.StartTimer(time);
		}

		/// <summary>
		/// The seat's status display is cleared before the new ready flag is applied.
		/// </summary>
		private void OnReady(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			bool isReady = data.GetBool("isReady");

			Controller.HideStatus(seatNo);
			Controller.SetReady(seatNo, isReady);
		}

		/// <summary>
		/// Shows an arrangement a player submitted. The card view closes on every g_applycards
		/// whatever seat it names, the seat turns ready and is marked mis-set if the server says
		/// so, and the cards are shown with their rank names and any special rank.
		/// </summary>
		private void OnApplyCards(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			bool isMisSet = data.GetBool("isMisSet");
			int[] codes = data.GetArrayInt32("cards");
			string specialRank = data.GetUtfString("specialRank");
			ISFSArray ranks = data.GetSFSArray("ranks");
			List<string> cardRank = new List<string>();
			for (int j = 0; j < ranks.Count; j++) {
				ISFSObject rank = ranks.GetSFSObject(j);
				int type = rank.GetUnstableNumberInt32("type");
				string name = rank.GetUtfString("name");
				int[] codesRank = rank.GetArrayInt32("cards");
				cardRank.Add(name);
			}
			Controller.HideCardView();
			Controller.SetReady(seatNo, true);
			Controller.SetMisSet(seatNo, isMisSet);
			Controller.ShowCards(userId, seatNo, 
				new List<STCardData>(ConvertCardFromCodes(codes)), cardRank, specialRank);
		}

		/// <summary>
		/// Feedback on a tentative arrangement: a mis-set shows the P_WRONG status in the card
		/// view, and anything else clears the status.
		/// </summary>
		private void OnPreApplyCards(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}
			bool isMisSet = data.GetBool("isMisSet");

			if(isMisSet){
				View.CardView.SetStatus(DWLocalizationManager.GetString("P_WRONG"), false);
			}else{
				View.CardView.SetStatus(string.Empty);
			}
		}

		/// <summary>
		/// Reopens the card view with the card list the server sends back.
		/// </summary>
		private void OnResetCards(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}
			string userId = data.GetUtfString("user");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			int[] codes = data.GetArrayInt32("cards");

			Controller.ShowCardView(new List<STCardData>(ConvertCardFromCodes(codes)));
		}

		/// <summary>
		/// Shows an emoticon bubble on the sender's seat.
		/// </summary>
		private void OnEmoticon(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}

			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			string userId = data.GetUtfString("userId");
			string nickName = data.GetUtfString("nickName");
			string emoCode = data.GetUtfString("emo");
			// emo must contain an underscore; the part before the first one is the group and the
			// part after it is the name, so "a_b" gives group "a" and name "b".
			string emoGroup = emoCode.Split('_')[0];
			string emoName = emoCode.Split('_')[1];

			Controller.ShowEmoticon(seatNo, emoGroup, emoName);
		}

		/// <summary>
		/// Shows the message as a bubble at the sender's seat and also adds it to the chat log
		/// under the user id.
		/// </summary>
		private void OnChatMessage(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}

			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			string userId = data.GetUtfString("userId");
			string nickName = data.GetUtfString("nickName");
			string message = data.GetUtfString("message");

			Controller.ShowChatMessage(seatNo, message);
			Controller.AddChat(userId, message);
		}

		/// <summary>
		/// Updates the scrolling text from the runningText field.
		/// </summary>
		private void OnRunningText(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();

				UIManage.ShowMessageDialog(string.Empty,
				                           DWLocalizationManager.GetString(errorMessage),
				                           UIMessageDialogActionStyle.Ok);
				return;
			}

			string txMessage = data.GetUtfString("runningText");
			string siteMessage = data.GetUtfString("globalNews");

			Controller.UpdateRunningText(txMessage);
		}

		#region client's method 

		/// <summary>
		/// Requests the full table snapshot that OnGetInfo applies.
		/// </summary>
		public void Joined() {
			if (!IsValid)
				return;
			SmartFox2XRequest request = SmartFox2XRequest.Create("g_getinfo");
			Send(request);
		}

		/// <summary>
		/// Converts the client seat index to the server's numbering, so client seat 0 is sent as 1.
		/// </summary>
		public void SendTakeSeat(int seatNo) {
			if (!IsValid)
				return;
			ISFSObject data = new SFSObject();
			data.PutInt("seatNo", ConvertClientToServerSeatNo(seatNo));
			SmartFox2XRequest request = SmartFox2XRequest.Create("g_sit", data);
			Send(request);
		}

		/// <summary>
		/// Refuses to stand up while the local user is in a hand; it shows a notice and cancels any
		/// exit request instead.
		/// </summary>
		public void SendStandUp() {
			if (!IsValid)
				return;
			if (Controller.Model.IsMePlaying) {
				UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok,
					action => {
						Controller.CancelRequestExit();
					});
				return;
			}			
			ISFSObject data = new SFSObject();
			SmartFox2XRequest request = SmartFox2XRequest.Create("g_standup", data);
			Send(request);
		}

		/// <summary>
		/// Sends the bet amount; the seat's stake changes only when the g_bet response reaches
		/// OnBet.
		/// </summary>
		public void SendBet(int betAmount) {
			ISFSObject data = new SFSObject();
			data.PutInt("betAmount", betAmount);
			SmartFox2XRequest request = SmartFox2XRequest.Create("g_bet", data);
			Send(request);
		}

		public void SendChat(string message) {
			ISFSObject data = new SFSObject();
			data.PutUtfString("message", message);
			SmartFox2XRequest request = SmartFox2XRequest.Create("g_chat", data);
			Send(request);
		}

		public void SendEmoticon(string emo) {
			ISFSObject data = new SFSObject();
			data.PutUtfString("emo", emo);
			SmartFox2XRequest request = SmartFox2XRequest.Create("g_emoji", data);
			Send(request);
		}

		/// <summary>
		/// Encodes the arrangement as card codes in list order and submits it with g_applycards.
		/// </summary>
		public void SendApplyCards(List<STCardData> datas) {
			ISFSObject data = new SFSObject();
			data.PutIntArray("cards", ConvertCodeFromCards(datas));
			SmartFox2XRequest request = SmartFox2XRequest.Create("g_applycards", data);
			Send(request);
		}

		/// <summary>
		/// Sends the same encoding as a g_preapplycards check, answered by OnPreApplyCards.
		/// </summary>
		public void SendPreApplyCards(List<STCardData> datas) {
			ISFSObject data = new SFSObject();
			data.PutIntArray("cards", ConvertCodeFromCards(datas));
			SmartFox2XRequest request = SmartFox2XRequest.Create("g_preapplycards", data);
			Send(request);
		}

		/// <summary>
		/// The challenger is sent as the asker and the local user as the answerer.
		/// </summary>
		public void SendAnswerSideBet(string challengerId, bool accept) {
			ISFSObject data = new SFSObject();
			data.PutUtfString("askUserId", challengerId);
			data.PutUtfString("answerUserId", DWGlobal.Instance.UserId);
			data.PutBool("accept", accept);
			SmartFox2XRequest request = SmartFox2XRequest.Create("g_answersidebet", data);
			Send(request);
		}

		/// <summary>
		/// Mirrors SendAnswerSideBet: the local user is the asker and challengerId the answerer,
		/// and the reply comes back as g_asksidebet.
		/// </summary>
		public void SendAskSideBet(string challengerId) {
			ISFSObject data = new SFSObject();
			data.PutUtfString("askUserId", DWGlobal.Instance.UserId);
			data.PutUtfString("answerUserId", challengerId);
			SmartFox2XRequest request = SmartFox2XRequest.Create("g_asksidebet", data);
			Send(request);
		}

		/// <summary>
		/// Asks the server to arrange the hand; the result arrives as g_sortcards.
		/// </summary>
		public void SendAutoFill() {
			ISFSObject data = new SFSObject();
			SmartFox2XRequest request = SmartFox2XRequest.Create("g_sortcards", data);
			Send(request);
		}

		/// <summary>
		/// Passes the room list to the table list view; on error it only shows a dialog and leaves
		/// the loading overlay as it is.
		/// </summary>
		private void OnGetRoomList(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");
			if (errorCode != 0) {
				UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage));
				return;
			}

			ISFSArray listRoom = data.GetSFSArray("listRoom");

			Controller.View.TableListView.OnLoadResource(listRoom);
		}

		/// <summary>
		/// Second half of a room change. On success it requests the new room's snapshot and closes
		/// the table list; on failure a dialog leads back to the lobby. In both cases the change
		/// flag and the loading overlay are cleared.
		/// </summary>
		public void OnJoinRoomByTableId(ISFSObject sfsObject) {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			if (errorCode == 0) {
				SendGetInfo();
				Controller.View.TableListView.Hide();
			} else {
				UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage),
					UIMessageDialogActionStyle.Ok, dialogAction => {
						Controller.BackToScene("scene_lobby");
					});
			}
			isChangeRoomFlag = false;
			UIManage.HideLoading();
		}

		public void SendGetInfo() {
			Send(SmartFox2XRequest.Create("g_getinfo"));
		}

		/// <summary>
		/// Leaves whichever room the connector reports as currently active.
		/// </summary>
		public void SendLeaveRoom() {
			Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
		}

		/// <summary>
		/// Sent straight through the connector; the response is handled by OnJoinRoomByTableId.
		/// </summary>
		public void SendJoinRoomById(int _tableId) {
			ISFSObject req = new SFSObject();
			req.PutInt("tableId", _tableId);
			SmartFox2XRequest request = SmartFox2XRequest.Create("joinRoomByTableId", req);
			Connector.Send(request);
		}

		/// <summary>
		/// Starts a table switch: shows loading, sets isChangeRoomFlag so the coming leave does not
		/// exit the scene, and runs IEChangeRoom on DWSceneManager.
		/// </summary>
		public void SendChangeRoomById(int _tableId) {
			UIManage.ShowLoading(false);
			isChangeRoomFlag = true;
			DWSceneManager.Instance.StartCoroutine(IEChangeRoom(_tableId));
		}

		/// <summary>
		/// Leaves the current room, waits one second, then asks to join the new table.
		/// </summary>
		private IEnumerator IEChangeRoom(int _tableId) {
			SendLeaveRoom();
			yield return new WaitForSeconds(1);
			SendJoinRoomById(_tableId);
		}

		public void SendRequestListRoom() {
			SmartFox2XRequest request = SmartFox2XRequest.Create("g_getroomlist", new SFSObject());
			Send(request);
		}
	
		#endregion

		#region util

		/// <summary>
		/// Decodes a card code as suit times 100000 plus rank. For example, 200013 gives seq 2,
		/// which is Heart, and number 13, which is King; both 1 and 14 map to Ace. A code of 0
		/// returns null, and an unknown rank or suit is logged and also returns null.
		/// </summary>
		private static STCardData ConvertCardFromCode(int code) {
			if (code == 0)
				return null;
			bool success = true;
			int number = code % 100000;
			int seq = Mathf.FloorToInt(code / 100000);
			var rank = STCardRank.Nil;
			switch (number) {
				case 1:
				case 14:
					rank = STCardRank.Ace;
					break;
				case 2:
					rank = STCardRank.Two;
					break;
				case 3:
					rank = STCardRank.Three;
					break;
				case 4:
					rank = STCardRank.Four;
					break;
				case 5:
					rank = STCardRank.Five;
					break;
				case 6:
					rank = STCardRank.Six;
					break;
				case 7:
					rank = STCardRank.Seven;
					break;
				case 8:
					rank = STCardRank.Eight;
					break;
				case 9:
					rank = STCardRank.Nine;
					break;
				case 10:
					rank = STCardRank.Ten;
					break;
				case 11:
					rank = STCardRank.Jack;
					break;
				case 12:
					rank = STCardRank.Queen;
					break;
				case 13:
					rank = STCardRank.King;
					break;
				default:
					dw.WarnFormat("Failed rankCode {0} of {1}", number, code);
					success = false;
					break;
			}

			var suit = STCardSuit.Nil;
			switch (seq) {
				case 1:
					suit = STCardSuit.Spade;
					break;
				case 2:
					suit = STCardSuit.Heart;
					break;
				case 3:
					suit = STCardSuit.Club;
					break;
				case 4:
					suit = STCardSuit.Diamond;
					break;
				default:
					dw.WarnFormat("Failed suit {0} of {1}", seq, code);
					success = false;
					break;
			}
			if (!success)
				return null;
			return new STCardData {
				rank = rank,
				suit = suit
			};
		}

		/// <summary>
		/// Keeps positions: each code becomes a card or a null at the same index, so a 0 leaves a
		/// null slot in the array.
		/// </summary>
		private static STCardData[] ConvertCardFromCodes(int[] codes) {
			STCardData[] cards = new STCardData[codes.Length];
			for (int i = 0; i < codes.Length; i++) {
				cards[i] = ConvertCardFromCode(codes[i]);
			}
			return cards;
		}

		/// <summary>
		/// Code = suit, then "000", then the two-digit rank (Ace as 14).
		/// </summary>
		/// <param name="card">Card.</param>
		private static int ConvertCodeFromCard(STCardData card) {
			// Ace, stored as rank 1, is sent as 14, and a rank below 10 gets a leading zero; a
			// suit value of 3 with rank 5 gives "3" + "000" + "05" = 300005. The suit is the
			// enum's integer value, so it decodes to the same suit only where that value matches
			// the 1 to 4 numbering in ConvertCardFromCode.
			int suit = (int)card.suit;
			int rank = (int)card.rank;
			if (rank == 1)
				rank = 14;

			string suitText = suit.ToString();
			string separator = "000";
			string rankText = rank >= 10 ? rank.ToString() : "0" + rank.ToString();
			return Convert.ToInt32(suitText + separator + rankText);
		}

		/// <summary>
		/// Encodes the cards in list order, one code per card.
		/// </summary>
		public static int[] ConvertCodeFromCards(List<STCardData> cards) {
			int[] codes = new int[cards.Count];
			for (int i = 0; i < cards.Count; i++) {
				codes[i] = ConvertCodeFromCard(cards[i]);
			}
			return codes;
		}

		/// <summary>
		/// Placeholder hand of thirteen Club Aces, used by OnDealCards where the real card values
		/// are not sent.
		/// </summary>
		public static List<STCardData> CreateDummyHand() {
			List<STCardData> cards = new List<STCardData>();
			for (int i = 0; i < 13; i++) {
				STCardData card = new STCardData();
				card.suit = STCardSuit.Club;
				card.rank = STCardRank.Ace;
				cards.Add(card);
			}
			return cards;
		}

		/// <summary>
		/// Convert server's seatNo to client's seatNo.
		/// </summary>
		/// <returns>The client seat no.</returns>
		/// <param name="seatNo">Seat no.</param>
		private int ConvertServerToClientSeatNo(int seatNo) {
			// Server seat numbers are one higher than client indices, so server seat 3 becomes
			// client seat 2.
			return seatNo - 1;
		}

		/// <summary>
		/// Convert client's seatNo to server's seatNo.
		/// </summary>
		/// <returns>The server seat no.</returns>
		/// <param name="seatNo">Seat no.</param>
		private int ConvertClientToServerSeatNo(int seatNo) {
			// Inverse of ConvertServerToClientSeatNo: client seat 2 is sent back as 3.
			return seatNo + 1;
		}

		#endregion
	}
}
