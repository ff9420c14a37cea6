/*
 * Connects the NiuNiu table screen to a SmartFox server extension. The constructor subscribes to
 * connector events, and OnExtensionResponse routes each incoming command by name to a handler.
 * Each handler first checks the error code, then reads the payload and pushes state into the
 * controller, model and views. Outgoing Request methods build extension requests, and most of them
 * show a loading overlay that the matching response handler hides. Seat numbers are 1-based on the
 * server and 0-based on the client, and cards travel as integer codes. The fields
 * isChangeRoomFlag, backScene and disconnectionReason carry state between the leave-room,
 * table-switch and disconnect paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartFox;
using SmartFox.V2X;
using Valvanix.Controller.Games.NiuNiu.Controller;
using Valvanix.Controller.Games.NiuNiu.Logic;
using Valvanix.Controller.Games.NiuNiu.Model;
using Valvanix.Controller.Games.NiuNiu.View;
using Valvanix.Manager;
using static Frameworks.Casino.STCard;
using Sfs2X.Entities.Data;
using Ralnerex.UI;
using UnityEngine;
using com.kleberswf.lib.core;

namespace Valvanix.Controller.Games.NiuNiu.Network
{
	/// <summary>
	/// Works on the SmartFox connector supplied to the base class. Its handlers are only meaningful
	/// while the owning controller and its views are alive.
	/// </summary>
	public class NiuNiuGameNetwork : SmartFoxController
    {
		/// <summary>
		/// Seconds the exit-to-lobby coroutine waits, measured on Time.fixedTime, before it forces
		/// a return to the lobby.
		/// </summary>
		private const float REQUEST_TIME_OUT = 15f;
		
		#region Variables
		
		/// <summary>
		/// Model and View are read through Controller on each access, so Controller must be set
		/// before any handler runs; the constructor sets it.
		/// </summary>
		public NiuNiuGameModel Model { get { return Controller.Model; } }
		public NiuNiuGameView View { get { return Controller.View; } }
		public NiuNiuGameController Controller = null;
		
		/// <summary>
		///	เช็คสถานะการเปลี่ยนห้อง ,ตารางวน จะใช้ในการ ไม่เข้า ลิ้ยงเมื่อ ภยอมรห้อง
		/// </summary>
		public bool isChangeRoomFlag = false;
		/// <summary>
		/// Scene that OnUserLeaveRoom loads once the server confirms this user left the room.
		/// BackToScene overwrites it before leaving.
		/// </summary>
		private string backScene = "scene_lobby";
		/// <summary>
		/// เหตุผลในการตัดขาด
		/// </summary>
		private string disconnectionReason = "messdc";
		
		#endregion
		
		/// <summary>
		/// Subscribes as soon as it is built, so the controller passed in must already have its
		/// Model and View ready when the first response arrives.
		/// </summary>
		public NiuNiuGameNetwork(NiuNiuGameController controller) : base(SFSInterface.SmartFox)
        {
			Controller = controller;
			SubscribeEvents(Connector);
		}


		/// <summary>
		/// Detaches every handler that SubscribeEvents attached, so a destroyed table no longer
		/// receives server events.
		/// </summary>
		public override void OnDestroy()
        {
			base.OnDestroy();
			UnSubscribeEvents(Connector);
		}

		#region Override

		/// <summary>
		/// Attaches the same four handlers that UnSubscribeEvents detaches. Keep the two lists in
		/// step, or a handler will outlive the table.
		/// </summary>
		protected override void SubscribeEvents(SmartfoxConnector connector)
        {
			// When IsValid is false nothing is attached, and the matching UnSubscribeEvents skips
			// detaching too.
			if (! IsValid) return;
			
			Connector.On2XExtensionResponse += OnExtensionResponse;
			Connector.OnConnectionLost += OnConnectionLost;
			Connector.OnUserLeaveRoom += OnUserLeaveRoom;
			Connector.OnModeratorMessage += OnModeratorMessage;
		}

		protected override void UnSubscribeEvents(SmartfoxConnector connector)
        {
			if (! IsValid) return;
			
			Connector.On2XExtensionResponse -= OnExtensionResponse;
			Connector.OnConnectionLost -= OnConnectionLost;
			Connector.OnUserLeaveRoom -= OnUserLeaveRoom;
			Connector.OnModeratorMessage -= OnModeratorMessage;
		}
		
		// เมื่อผู้เล่นหลุด
		protected void OnConnectionLost(string reason)
        {
			if (!IsValid) return;

			// Clears the loading overlay first so the disconnect dialog is not hidden behind it.
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			DW.Log($"OnConnectionLost: reason={reason}, {disconnectionReason}");
			
			// Adds a localized network-error line when the device reports no internet or the
			// reason is "unknown". For example, reason "unknown" yields the reason text followed
			// by a newline and NETWORK_ERROR.
			string __network_error = "";
			if (!DWGlobal.Instance.Internet_Available || reason == "unknown")
				__network_error = __network_error = $"\n{DWLocalizationManager.GetString("NETWORK_ERROR")}";
			
			// disconnectionReason is used as a localization key. It holds the default key unless
			// OnModeratorMessage replaced it. Pressing OK clears the exit flag, which also ends a
			// running RequestExitToLobby loop, and returns to the lobby.
			UIManage.ShowMessageDialog(DWLocalizationManager.GetString("Disconnect"),
				DWLocalizationManager.GetString(disconnectionReason) + __network_error, UIMessageDialogActionStyle.Ok, 
				(UIMessageDialogAction dialogAction) => {
					Controller.IsExitToLobbyRunning = false;
					Controller.BackToScene("scene_lobby");
				});

			// Resets to the default key so a moderator message only shapes the next disconnect
			// dialog, not later ones.
			disconnectionReason = "messdc";
		}
		
		// เมื่อผู้เล่น ออกจากตาราง
		protected void OnUserLeaveRoom(int roomId, string user, bool isMe)
        {
			if (!IsValid) return;

			DW.Log($"OnUserLeaveRoom: cmd={user}, data={isMe}");
			
			// call from SmartFox
			if (isMe) {
				Controller.IsExitToLobbyRunning = false;
				// isChangeRoomFlag is set by RequestChangeRoomById and cleared in
				// OnJoinRoomByTableId. While it is set, leaving the old table during a table
				// switch does not send the player out to backScene.
				if (!isChangeRoomFlag) {
					Controller.BackToScene(backScene);
				}
			}
		}

		// เมื่อ:: ได้รับการบัญชาการจาก Staff ในห้อง
		protected void OnModeratorMessage(string message, string user, object data)
        {
			DW.Log($"OnModeratorMessage: message={message}");
			
            // Stores only the message, which OnConnectionLost later looks up as a localization key
            // for the disconnect dialog.
            disconnectionReason = message;
        }

		// s2c ผลตอบรับคำสั่ง
		protected void OnExtensionResponse(string cmd, Sfs2X.Entities.SFSRoom room, SFSObject data, long packetId)
        {
			Log($"OnExtensionResponse: cmd={cmd}, data={data.GetDump()}");
			
			// Commands that match no case are logged above and otherwise ignored. Most cases pass
			// the whole payload to a handler that checks errorCode itself.
			switch (cmd) {
				// Room Manager
				case "joinRoomByTableId":
					OnJoinRoomByTableId(data);
					break;

				// Game From SFS
				case "g_getroomlist":
					OnGetRoomList(data);
					break;
				case "g_getinfo":
					OnGetInfo(data);
					break;
				case "g_standup":
					OnStandUp(data);
					break;
				case "g_balance":
					OnUpdateBalance(data);
					break;
				case "g_applycards":
					OnApplyCards(data);
					break;
				case "g_sit":
					OnTakeSit(data);
					break;
				case "g_bet":
					OnBet(data);
					break;
				case "g_hint":
					OnHint(data);
					break;
				case "g_chat":
					OnChat(data);
					break;
				case "g_emoji":
					OnEmoticon(data);
					break;
				case "g_showdown":
					OnShowdown(data);
					break;
				case "g_startbet":
					OnStartBet(data);
					break;
				case "g_dealhole":
					OnDealHoles(data);
					break;
				case "g_dealcards":
					OnDealCards(data);
					break;
				case "g_startgame":
					OnStartHand(data);
					break;
				case "g_finishgame":
					OnFinishHand(data);
					break;
				case "g_startshowdown":
					OnStartShowdown(data);
					break;
				case "g_dealerbuttonchange":
					OnDealerButtonChanged(data);
					break;
				
				// Jackpot
				case "g_buyjackpot":
					OnBuyJackpot(data);
					break;
				case "g_winjackpot":
					OnWinJackpot(data);
					break;
				case "g_updateglobaljackpot":
					OnUpdateGlobalJackpot(data);
					break;

				// Global
				case "g_runningtext":
					OnRunningText(data);
					break;

				// Clears the finished hand and ends the betting phase on the client.
				case "g_clear":
					OnClearHand(data);
					break;
			}
		}
		
		#endregion

		#region Resquest

		/// <summary>
		/// Called once the room is entered, to fetch the full table snapshot that OnGetInfo
		/// applies.
		/// </summary>
		public void Joined()
		{
			if (!IsValid) return;
			
			RequestGetInfo();
		}

		public void Ping()
        {
			if (!IsValid) return;
			
			// The keep-alive is sent only on a settled, live connection. It is skipped while
			// connecting or switching servers, when a send could not reach the current room.
			if (!Connector.IsConnecting && Connector.IsConnected && !Connector.IsChangingServer) {
				Connector.Send(SmartFox2XRequest.Create("keepConnect"));
			}
		}

		public void GoToLobby()
        {
			BackToScene("scene_lobby");
		}

		/// <summary>
		/// Records the target scene first, because the final scene change happens later in
		/// OnUserLeaveRoom and reads backScene there.
		/// </summary>
		public void BackToScene(string sceneName)
        {
			backScene = sceneName;

			// When already disconnected, no leave-room event will ever arrive, so the scene is
			// changed directly.
			if (!Connector.IsConnected) {
				Controller.BackToScene(backScene);
				return;
			}
			
			// A player in a running hand may not leave. The dialog's OK only cancels the exit
			// request, and the room is not left.
			if (Controller.Model.IsMePlaying) {
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"),
					UIMessageDialogActionStyle.Ok, (UIMessageDialogAction action) => {
						Controller.CancelRequestExit();
					});
				
				return;
			}

			// The timeout watchdog runs on the scene manager singleton before the leave is sent,
			// so it is already counting when the leave goes out.
			Singleton<DWSceneManager>.Instance.StartCoroutine(RequestExitToLobby());
			
			// Leaving the current room makes the server raise OnUserLeaveRoom with isMe true, and
			// that event performs the scene change.
			Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
			UIManage.IsLoadingModelVisible = true;
		}

		/// <summary>
		/// Watchdog for the exit path. It loops frame by frame while the controller's exit flag
		/// stays set, and if that lasts more than REQUEST_TIME_OUT seconds it clears the flag and
		/// forces the lobby.
		/// </summary>
		private IEnumerator RequestExitToLobby()
        {
			// Time.fixedTime is a deadline in game seconds. For example, a start at 30 s gives
			// timeOutAt 45 s, and the forced exit fires on the first frame after 45 s.
			float timeOutAt = Time.fixedTime + REQUEST_TIME_OUT;
			
			while (Controller.IsExitToLobbyRunning) {
				if(Time.fixedTime > timeOutAt) {
					Controller.IsExitToLobbyRunning = false;
					Controller.BackToScene("scene_lobby");
					yield break;
				}
				yield return new WaitForEndOfFrame();
			}
			
			// Reached only when the flag was cleared elsewhere, such as in OnUserLeaveRoom or
			// OnConnectionLost. It just waits one more frame.
			yield return new WaitForEndOfFrame();
		}
		
		public void OnJoinRoomByTableId(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			ISFSObject data = sfsObject.GetSFSObject("data");

			// On success the snapshot is requested before the view is cleared. RequestGetInfo
			// shows loading, and OnGetInfo repopulates the cleared view.
			if (errorCode == 0) {
				RequestGetInfo();
				Controller.ClearView();
			} else {
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok,
					(UIMessageDialogAction dialogAction) => {
						Controller.BackToScene("scene_lobby");
					});
			}
			
			// Cleared on both outcomes, so a failed join does not keep suppressing the leave-room
			// scene change.
			isChangeRoomFlag = false;
			UIManage.HideLoading();
		}
		
		public void OnRunningText(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			// Every handler below follows the same pattern: a non-zero errorCode hides loading,
			// shows the localized errorMessage and stops, so no payload field is read.
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}

			ISFSObject data = sfsObject.GetSFSObject("data");
			string runningText = data.GetUtfString("runningText");
			string globalNews = data.GetUtfString("globalNews");

			// An empty or missing running text keeps the banner's previous value instead of
			// blanking it.
			if (!string.IsNullOrEmpty(runningText))
            {
				View.RunnigTextView.Value = runningText;
			}
		}
		
		public void OnGetRoomList(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}

			ISFSObject data = sfsObject.GetSFSObject("data");
			ISFSArray listRoom = data.GetSFSArray("listRoom");

			// Hands the raw room array to the table list view, which does its own parsing.
			Controller.View.TableListView.OnLoadResource(listRoom);
		}

		public void OnGetInfo(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}

			// Betting is first reset to false, and is set to true again near the end only if the
			// snapshot still has bet time left.
			Model.isBetting = false;
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			string roomName = data.GetUtfString("roomName");
			double minBet = data.GetUnstableNumber("minBet");
			double maxBet = data.GetUnstableNumber("maxBet");
			int gameNo = data.GetUnstableNumberInt32("gameNo");
			int betTime = data.GetUnstableNumberInt32("betTime");
			int maxPlayer = data.GetUnstableNumberInt32("maxPlayer");
			double minPlayerBalance = data.GetUnstableNumber("minPlayerBalance");
			double minDealerBalance = data.GetUnstableNumber("minDealerBalance");
			int remainBetTime = data.GetUnstableNumberInt32("remainBetTime");
			int remainTurnTime = data.GetUnstableNumberInt32("remainTurnTime");
			// Every server seat goes through ConvertServerToClientSeatNo. For example, server
			// dealer seat 1 becomes client seat 0.
			int dealerSeatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("dealerSeatNo"));
			bool isPlaying = data.GetBool("isPlaying");

			View.TableListView.SetCurrRoom(roomName);
			// The layout for maxPlayer is applied before any seat data, so TakeSit below targets
			// seats that exist in that layout.
			Controller.ApplyLayout(maxPlayer);
			Controller.UpdateRoomInfo(roomName, minBet, maxBet, minPlayerBalance, minDealerBalance);
			Controller.UpdateGamePlaying(isPlaying);
			Controller.UpdateDealerSeatNo(dealerSeatNo);
			Controller.UpdateMaxPlayer(maxPlayer);
			Controller.UpdateBetTime(betTime);
			Controller.UpdateGameNo(gameNo);

			ISFSArray players = (ISFSArray)data.GetSFSArray("players");

			// Rebuilds each listed player: seat and balance first, then current bet, then the
			// playing flag, and then cards if the player is in the hand.
			for (int i = 0; i < players.Size(); ++i) {
				ISFSObject player = players.GetSFSObject(i);
				string userId = player.GetUtfString("userId");
				int seatNo = ConvertServerToClientSeatNo(player.GetUnstableNumberInt32("seatNo"));
				double balance = player.GetUnstableNumber("balance");
				double betAmount = player.GetUnstableNumber("betAmount");
				bool playing = player.GetBool("isPlaying");
				bool isReady = player.GetBool("isReady");
				int handType = player.GetUnstableNumberInt32("handType");
				string handName = player.GetUtfString("handName");
				int[] cardCodes = player.GetArrayInt32("cards");

				Controller.TakeSit(userId, seatNo, balance);
				Controller.ShowBet(userId, seatNo, betAmount);
				Controller.UpdatePlayerPlaying(seatNo, playing);

				// A ready player shows real cards with the hand name. A playing player who is not
				// ready gets five face-down cards dealt at once.
				if (playing) {
					if (isReady) {
						Controller.ApplyCards(userId, seatNo, handName, ConvertCardFromCodes(cardCodes));
					} else {
						Controller.DealCardsImmediately(userId, seatNo, CreateDummyHand(), false);

						// For this user only, while turn time remains, the real card codes open
						// the action view so the hand can still be arranged.
						if (Controller.IsMe(userId) && remainTurnTime > 0) {
							Controller.ShowActionView(ConvertCardFromCodes(cardCodes));
						}
					}
				}
			}
			
			/// jackpot prizes
			ISFSObject jackpotPrizeList = data.GetSFSObject("jackpotPrizeList");
			int prize1 = jackpotPrizeList.GetUnstableNumberInt32("prize1");
			int prize2 = jackpotPrizeList.GetUnstableNumberInt32("prize2");
			int prize3 = jackpotPrizeList.GetUnstableNumberInt32("prize3");

			// Prizes are passed in fixed order, prize1 through prize3, and the room view reads the
			// list by position.
			View.RoomView.UpdateJackpotPrizeList(new List<int>{prize1, prize2, prize3});
			
			/// jackpot payouts
			ISFSObject jackpotPayout = data.GetSFSObject("jackpotPayout");
			int royalFlush = jackpotPayout.GetUnstableNumberInt32("royalFlush");
			int straightFlush = jackpotPayout.GetUnstableNumberInt32("straightFlush");
			int bullBullFlush = jackpotPayout.GetUnstableNumberInt32("bullBullFlush");
			int fourOfAKind = jackpotPayout.GetUnstableNumberInt32("fourOfAKind");
			int fullHouse = jackpotPayout.GetUnstableNumberInt32("fullHouse");
			int twoBullBull = jackpotPayout.GetUnstableNumberInt32("twoBullBull");
			
			// The payout list order is royal flush, straight flush, bull-bull flush, four of a
			// kind, full house, two bull-bull. It must match the order the room view expects.
			View.RoomView.UpdateGlobalJackpotPayouts(new List<int>{royalFlush, straightFlush, bullBullFlush
				, fourOfAKind, fullHouse, twoBullBull});

			// Both timer checks can pass. The bet timer call comes second, and only it marks the
			// client as betting.
			if (remainTurnTime > 0) {
				View.RoomView.StartTimer(remainTurnTime, null);
			}
			
			if (remainBetTime > 0) {
				View.RoomView.StartTimer(remainBetTime, null);
				Model.isBetting = true;
			}

			UIManage.HideLoading();
		}
		
		public void OnBuyJackpot(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			double amount = data.GetUnstableNumber("amount");

			// Only the buyer's own view shows the bought-jackpot notice, always with a count of 1,
			// while every client logs the purchase.
			if (Controller.IsMe(userId)) {
				View.RoomView.ShowBoughtJackpot(amount, 1);
			}
			
			View.LogView.AddGameLog($"{GetColorName(userId)} {DWLocalizationManager.GetString("LOG_BUY_JACKPOT")} {DWUtils.ConvertToCurrencyWithoutFloating(amount)}");
		}
		
		public void OnWinJackpot(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			// This payload carries the winner under "user", not "userId" as in the other handlers.
			string userId = data.GetUtfString("user");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			string prizeName = data.GetUtfString("prizeName");
			int prizeType = data.GetUnstableNumberInt32("prizeType");
			double jackpot = data.GetUnstableNumber("jackpot");
			
			if (Controller.IsMe(userId)) {
				View.RoomView.ShowJackpotWinner(prizeName, jackpot);
			}
			
			View.LogView.AddGameLog($"{GetColorName(userId)} {DWLocalizationManager.GetString("LOG_WIN_JACKPOT")} {DWUtils.ConvertToCurrencyWithoutFloating(jackpot)} ({NiuNiuGameLogic.GetJackpotPrizeName(prizeName)})");
		}
		
		public void OnUpdateGlobalJackpot(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			// The jackpot is floored before display, so 1234.9 is shown as 1234.
			double globalJackpot = Math.Floor(data.GetUnstableNumber("globalJackpot"));
			
			View.RoomView.UpdateGlobalJackpotAmount(globalJackpot);
		}
		
		// เมื่อ:: Ro : ได้รับการแจ้ง "ยอดคงเหลือ" เมื่อผู้เล่น "จ่าย/ได้รับ" เงินก้อน
		public void OnUpdateBalance(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			string userId = data.GetUtfString("userId");
			double balance = data.GetUnstableNumber("balance");

			Controller.UpdateBalance(userId, balance);
		}
		
		public void OnClearHand(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			// The payload is not used. The server message alone triggers clearing the hand and
			// leaving the betting phase.
			Controller.ClearHand();
			Model.isBetting = false;
		}
		
		public void OnDealerButtonChanged(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			// The dealer seat arrives under "dealer" here but under "dealerSeatNo" in g_getinfo,
			// and both are shifted to 0-based.
			int dealerSeatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("dealer"));
			
			Controller.UpdateDealerSeatNo(dealerSeatNo);
		}
		
		public void OnStartHand(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			int time = data.GetUnstableNumberInt32("time");
			int gameNo = data.GetUnstableNumberInt32("gameNo");
			ISFSArray players = data.GetSFSArray("players");

			// Marks each listed seat as playing. Seats not in the list keep whatever playing state
			// they had.
			for (int i = 0; i < players.Count; ++i) {
				ISFSObject player = players.GetSFSObject(i);
				string userId = player.GetUtfString("userId");
				int seatNo = ConvertServerToClientSeatNo(player.GetUnstableNumberInt32("seatNo"));
				
				Controller.UpdatePlayerPlaying(seatNo, true);
			}
			
			Controller.UpdateGameNo(gameNo);
			Controller.UpdateGamePlaying(true);
			
			View.RoomView.StartTimer(time, null);
			// A new hand closes the bet panel and clears isBetting below, so OnTakeSit will not
			// reopen the panel until the next g_startbet.
			View.BetView.Hide();
			
			//Say Start
			View.LogView.AddGameLog($"<color=#FFCE00>{DWLocalizationManager.GetString("LOG_START_GAME")}</color>");

			Model.isBetting = false;
		}
		
		// เงื่อนไข เวลา = กำลังเริ่มแทง
		public void OnStartBet(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			int time = data.GetUnstableNumberInt32("time");
			
			// Only a seated player who is not the dealer gets the bet panel, because the dealer
			// does not place a bet.
			if (Model.IsMeSit && !Model.IsMeDealer) {
				View.BetView.Show();
				View.BetView.StartTimer(time);
				
				// auto bet
				if (View.RoomView.togAutoLastBet.isOn) {
					// With auto-bet on, the last bet is picked and then confirmed, in that order,
					// so the confirm sends the amount just selected.
					View.BetView.OnLastBetClicked();
					View.BetView.OnConfirmBetClicked();
				}
			}
			
			// Set for every client, seated or not. OnTakeSit reads it to open the bet panel for
			// someone who sits down during betting.
			Model.isBetting = true;
			View.RoomView.StartTimer(time, null);
			
			//Say Start
			View.LogView.AddGameLog($"<color=#FFCE00>{DWLocalizationManager.GetString("LOG_START_BET")}</color>");
		}
		
		public void OnStartShowdown(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}

			ISFSObject data = sfsObject.GetSFSObject("data");
		}
		
		public void OnFinishHand(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
		}

		public void OnShowdown(ISFSObject sfsObject)
		{
			// Runs as a coroutine on the controller's MonoBehaviour so the winner and loser
			// payouts can be paced with waits.
			Controller.MonoBehaviour.StartCoroutine(IEOnShowdown(sfsObject));
		}
		private IEnumerator IEOnShowdown(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				yield break;
			}
			
			//Say Finish
			View.LogView.AddGameLog($"<color=#FFCE00>{DWLocalizationManager.GetString("LOG_GAME_SHOWDOWN")}</color>");
			
			View.ActionView.Hide();
			View.RoomView.StopTimer();
            
			ISFSObject data = sfsObject.GetSFSObject("data");
			ISFSArray winners = data.GetSFSArray("winners");
            ISFSArray losers = data.GetSFSArray("losers");
            ISFSObject dealer = data.GetSFSObject("dealer");
            
			// The dealer object may be absent. dealerId is then null and the dealer branches below
			// are skipped.
			string dealerId = dealer?.GetUtfString("userId");
			
			bool hasWinners = winners.Count > 0;
			bool hasLosers = losers.Count > 0;
			
			// The 2-second pause between winner and loser payouts only happens when both groups
			// exist. Otherwise losers are settled without a wait.
			int loserDelay = hasWinners && hasLosers ? 2 : 0;
			double dealerLoseAmount = 0;
			
			for (int i = 0; i < winners.Count; ++i) {
				ISFSObject player = winners.GetSFSObject(i);
				string userId = player.GetUtfString("userId");
				int seatNo = ConvertServerToClientSeatNo(player.GetUnstableNumberInt32("seatNo"));
				double winAmount = player.GetUnstableNumber("winAmount");
				double feeAmount = player.GetUnstableNumber("feeAmount");
                int[] cards = player.GetArrayInt32("cards");

				// Each winner is credited and shown, and a chip animation runs from the dealer to
				// the winner.
				Controller.AddBalance(userId, winAmount);
				Controller.ShowWinLose(userId, seatNo, winAmount, feeAmount);
				Controller.MoveChip(dealerId, userId);
				
				View.LogView.AddGameLog($"{GetColorName(userId)} {DWLocalizationManager.GetString("LOG_WIN")} {DWUtils.ConvertToCurrencyWithoutFloating(winAmount)}{(feeAmount > 0 ? "(" + DWUtils.ConvertToCurrencyWithoutFloating(feeAmount) + ")": "")}, {ConvertCardsToString(ConvertCardFromCodes(cards))}");

				// Sums what winners took, fees included, so the dealer's interim loss can be
				// shown. For example, wins of 100 (fee 5) and 200 (fee 10) give 315.
				dealerLoseAmount += winAmount + feeAmount;
			}
			
			// The dealer is first debited the interim total, so the winners' chips appear to come
			// out of the dealer's balance.
			if (dealer != null) {
				string userId = dealer.GetUtfString("userId");
				int seatNo = ConvertServerToClientSeatNo(dealer.GetUnstableNumberInt32("seatNo"));

				Controller.SubBalance(userId, dealerLoseAmount);
				Controller.ShowWinLose(userId, seatNo, -dealerLoseAmount, 0);
			}
			
			if (hasWinners) {
				DWSoundLoader.PlaySound("chips_winner");
			}
			
			// Losers are settled after the optional pause, each debited and animated from their
			// seat to the dealer.
			yield return new WaitForSeconds(loserDelay);
			for (int i = 0; i < losers.Count; ++i) {
				ISFSObject player = losers.GetSFSObject(i);
				string userId = player.GetUtfString("userId");
				int seatNo = ConvertServerToClientSeatNo(player.GetUnstableNumberInt32("seatNo"));
				double loseAmount = player.GetUnstableNumber("loseAmount");
                int[] cards = player.GetArrayInt32("cards");

				Controller.SubBalance(userId, loseAmount);
				Controller.ShowWinLose(userId, seatNo, -loseAmount, 0);
				Controller.MoveChip(userId, dealerId);
				
				View.LogView.AddGameLog($"{GetColorName(userId)} {DWLocalizationManager.GetString("LOG_LOSE")} {DWUtils.ConvertToCurrencyWithoutFloating(loseAmount)}, {ConvertCardsToString(ConvertCardFromCodes(cards))}");
			}
			
			if (hasLosers) {
				DWSoundLoader.PlaySound("chips_winner");
			}
			
			if (dealer != null) {
				string userId = dealer.GetUtfString("userId");
				int seatNo = ConvertServerToClientSeatNo(dealer.GetUnstableNumberInt32("seatNo"));
				double winLose = dealer.GetUnstableNumber("winLoseAmount");
				double feeAmount = dealer.GetUnstableNumber("feeAmount");
				int[] cards = dealer.GetArrayInt32("cards");

				// Adding winLose plus dealerLoseAmount undoes the interim debit and applies the
				// server's net result. For example, with a 315 debit and winLose -115, the credit
				// is 200, for a net change of -115.
				Controller.AddBalance(userId, winLose + dealerLoseAmount);
				Controller.ShowWinLose(userId, seatNo, winLose, feeAmount);
				
				if (winLose >= 0) {
					View.LogView.AddGameLog($"{GetColorName(userId)} {DWLocalizationManager.GetString("LOG_WIN")} {DWUtils.ConvertToCurrencyWithoutFloating(winLose)}{(feeAmount>0 ? "(" + DWUtils.ConvertToCurrencyWithoutFloating(feeAmount) + ")" : "")}, {ConvertCardsToString(ConvertCardFromCodes(cards))}");
				}
				else {
					View.LogView.AddGameLog($"{GetColorName(userId)} {DWLocalizationManager.GetString("LOG_LOSE")} {DWUtils.ConvertToCurrencyWithoutFloating(-winLose)}{(feeAmount > 0 ? "(" + DWUtils.ConvertToCurrencyWithoutFloating(feeAmount) + ")" : "")}, {ConvertCardsToString(ConvertCardFromCodes(cards))}");
				}
			}
			
			// The screenshot is taken one second after settlement, and only when this user took
			// part in the hand.
			yield return new WaitForSeconds(1f);
			if (Model.IsMePlaying) {
				Controller.CaptureScreenShot(0f);
			}
		}
		
		public void OnDealHoles(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			// userId and seatNo are read but not used. The cards go straight to ShowActionView.
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			int[] cardCodes = data.GetArrayInt32("cards");

			Controller.ShowActionView(ConvertCardFromCodes(cardCodes));
		}
		
		public void OnDealCards(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			ISFSArray players = data.GetSFSArray("players");

			for (int i = 0; i < players.Count; ++i) {
				ISFSObject player = players.GetSFSObject(i);
				string userId = player.GetUtfString("userId");
				int seatNo = ConvertServerToClientSeatNo(player.GetUnstableNumberInt32("seatNo"));
				
				Controller.UpdatePlayerPlaying(seatNo, true);
				// The cards dealt here are face-down placeholders from CreateDummyHand. Real card
				// values come separately through g_dealhole or g_applycards.
				Controller.DealCards(userId, seatNo, CreateDummyHand(), false);
			}

			// The shuffle sound plays once per deal message, after all seats are dealt, not once
			// per player.
			DWSoundLoader.PlaySound("shuffle");
		}
		
		public void OnApplyCards(ISFSObject sfsObject)
        {
			// Loading is hidden at the top, so the overlay from RequestApplyCards is cleared on
			// both the success and error paths.
			UIManage.HideLoading();
			
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			int handType = data.GetUnstableNumberInt32("handType");
			string handName = data.GetUtfString("handName");
			int[] cardCodes = data.GetArrayInt32("cards");

			Controller.ApplyCards(userId, seatNo, handName, ConvertCardFromCodes(cardCodes));
		}
		
		public void OnBet(ISFSObject sfsObject)
        {
			UIManage.HideLoading();
			
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			// The bet amount is read as an integer here, although RequestBet sends a double.
			int amount = data.GetUnstableNumberInt32("amount");
			Controller.ShowBet(userId, seatNo, amount);
			
			DWSoundLoader.PlaySound("chips_winner");
			View.LogView.AddGameLog($"{GetColorName(userId)} {DWLocalizationManager.GetString("LOG_BET")} {DWUtils.ConvertToCurrencyWithoutFloating(amount)}");
		}
		
		public void OnHint(ISFSObject sfsObject)
        {
			UIManage.HideLoading();
			
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			int handType = data.GetUnstableNumberInt32("handType");
			string handName = data.GetUtfString("handName");
			int[] cardCodes = data.GetArrayInt32("cards");

			Controller.ShowHint(handType, handName, ConvertCardFromCodes(cardCodes));
		}
		
		// เงื่อนจัด : ใครก็ได้ ใน ตาราง
		public void OnChat(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			string message = data.GetUtfString("message");
			
			NiuNiuSeatView seatView = View.GetSeatBySeatNo(seatNo);

			if (seatView != null) {
				seatView.ShowChat(message);
			}
		}
		
		// เงื่อนจัด : ใครก็ได้ ใน ตาราง
		public void OnEmoticon(ISFSObject sfsObject)
        {
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			string emo = data.GetUtfString("emo");

			// The emo string must contain an underscore, or indexing [1] throws. For example,
			// "emo_smile" gives group "emo" and name "smile".
			string group = emo.Split('_')[0]; // ['emo']
			string name = emo.Split('_')[1]; // nameEmoticon 
			NiuNiuSeatView seatView = View.GetSeatBySeatNo(seatNo);

			if (seatView != null) {
				seatView.ShowEmoticon(name);
			}
		}
		
		public void OnTakeSit(ISFSObject sfsObject)
        {
			UIManage.HideLoading();
			
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			double balance = data.GetUnstableNumber("balance");
			Controller.TakeSit(userId, seatNo, balance);
			
			// Someone who sits down during the betting phase and is not the dealer gets the bet
			// panel at once. Its timer continues from the room timer's remaining time.
			if (!Model.IsMeDealer && Controller.IsMe(userId) && Model.isBetting) {
				View.BetView.Show();
				View.BetView.StartTimer(View.RoomView.GetTime());
			}
			
			// Logged after TakeSit, so GetColorName can already find the user's seat and colour
			// the name.
			View.LogView.AddGameLog($"{GetColorName(userId)} {DWLocalizationManager.GetString("LOG_SIT")}");
		}
		
		public void OnStandUp(ISFSObject sfsObject)
        {
			UIManage.HideLoading();
			
			int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
			string errorMessage = sfsObject.GetUtfString("errorMessage");
			
			if (errorCode != 0) {
				UIManage.IsLoadingModelVisible = false;
				UIManage.HideLoading();
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
				return;
			}
			
			ISFSObject data = sfsObject.GetSFSObject("data");
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			
			// GetColorName takes the colour from the seat the user holds in the model, so the log
			// line is written before Controller.StandUp updates that seat.
			View.LogView.AddGameLog($"{GetColorName(userId)} {DWLocalizationManager.GetString("LOG_STAND")}");
			Controller.StandUp(userId, seatNo);
		}

		public void RequestGetInfo()
        {
			// Shows loading without blocking on the response. OnGetInfo hides it on success, and
			// its error path hides it too.
			UIManage.ShowLoading(false);
			
			Send(SmartFox2XRequest.Create("g_getinfo"));
		}
		
		public void RequestBet(double betAmount)
        {
			UIManage.ShowLoading(false);
			
			Send(SmartFox2XRequest.Create("g_bet",
				new SFSObject().Append("betAmount", betAmount)
				)
			);
		}
		
		public void RequestTakeSeat(int seatNo)
        {
			UIManage.ShowLoading(false);
			
			// The client seat is 0-based and the server's is 1-based, so client seat 0 is sent as
			// server seat 1.
			Send(SmartFox2XRequest.Create("g_sit",
				new SFSObject().Append("seatNo", ConvertClientToServerSeatNo(seatNo))
				)
			);
		}
		
		public void RequestStandUp()
        {
			// Same guard as BackToScene: no stand-up request is sent while this user is in a hand.
			if (Controller.Model.IsMePlaying) {
				UIManage.ShowMessageDialog(string.Empty,
					DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"),
					UIMessageDialogActionStyle.Ok, (UIMessageDialogAction action) => {
						Controller.CancelRequestExit();
					});
				
				return;
			}

			UIManage.ShowLoading(false);
			Send(SmartFox2XRequest.Create("g_standup", new SFSObject()));
		}
		
		public void RequestApplyCards(List<STCardData> cards)
        {
			UIManage.ShowLoading(false);
			
			// Cards are encoded with ConvertCodeFromCard before sending. OnApplyCards decodes the
			// server's reply with ConvertCardFromCode.
			Send(SmartFox2XRequest.Create("g_applycards",
				new SFSObject().Append("cards", ConvertCodeFromCards(cards))));
		}
		
		// เมื่อ: กดปุ่ม hint ในไพ่ 
		public void RequestHint()
        {
			UIManage.ShowLoading(false);
			
			Send(SmartFox2XRequest.Create("g_hint"));
		}

		// เมื่อ: แชท
		public void RequestChat(string message)
        {
			Send(SmartFox2XRequest.Create("g_chat",
				new SFSObject().Append("message", message)));
		}
		
		// เมื่อ: ส่ง อิโมจิ
		public void RequestEmoticon(string emo)
        {
			Send(SmartFox2XRequest.Create("g_emoji",
				new SFSObject().Append("emo", emo)));
		}
		
		// เมื่อ: ซื้อ JACKPOT
		public void RequestBuyJackpot(bool isBuy, int amount)
        {
			// Sent without a loading overlay. The result arrives through OnBuyJackpot and is
			// broadcast to the table.
			Send(SmartFox2XRequest.Create(
				"g_buyjackpot", new SFSObject().Append("isBuy", isBuy).Append("amount", amount)));
		}

		/// <summary>
		/// Get over all room list
		/// </summary>
		public void RequestGetRoomList()
        {
			Send(SmartFox2XRequest.Create("g_getroomlist"));
		}

		/// <summary>
		/// Change Table to Suggest Here
		/// </summary>
		/// <param name="_tableId"></param>
		public void RequestChangeRoomById(int _tableId)
        {
			UIManage.ShowLoading(false);
			// The flag stops OnUserLeaveRoom from sending the player to backScene when the old
			// table is left. OnJoinRoomByTableId clears it.
			isChangeRoomFlag = true;
			Singleton<DWSceneManager>.Instance.StartCoroutine(IEChangeRoom(_tableId));
		}

		/// <summary>
		/// Enter net room
		/// </summary>
		/// <param name="tableId"></param>
		public void RequestJoinRoomById(int tableId)
        {
			Connector.Send(SmartFox2XRequest.Create("joinRoomByTableId",
				new SFSObject().Append("tableId", tableId)
				)
			);
		}

		/// <summary>
		///  play leave room sfs 
		/// </summary>
		public void RequestLeaveRoom()
        {
			Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
		}
		
		private IEnumerator IEChangeRoom(int tableId)
        {
			RequestLeaveRoom();

			// One second separates the leave from the join. The join response arrives as
			// joinRoomByTableId and is handled by OnJoinRoomByTableId.
			yield return new WaitForSeconds(1f);
			
			RequestJoinRoomById(tableId);
		}
		#endregion

		#region Util
		/// <summary>
		/// Decodes a server card code, where the suit is the 100000s part and the rank the
		/// remainder. Code 0, or an unknown rank or suit, yields null.
		/// </summary>
		public static STCardData ConvertCardFromCode(int code)
        {
			if (code == 0) return null;

			bool isFailed = false;
			
			// Example: code 400012 gives rankCode 12, which is Queen, and suitCode 4, which is
			// Diamond.
			int rankCode = code % 100000;
			// Both operands are ints, so the division already truncates before FloorToInt. For
			// example, 100013 / 100000 is 1.
			int suitCode = Mathf.FloorToInt(code / 100000);

			STCardRank rank = STCardRank.Ace;
			STCardSuit suit = STCardSuit.Heart;

			switch (rankCode) {
				// Both 1 and 14 decode to Ace, so either Ace convention from the server is
				// accepted.
				case 1: case 14:
					rank = STCardRank.Ace; break;
				case 2:
					rank = STCardRank.Two; break;
				case 3:
					rank = STCardRank.Three; break;
				case 4:
					rank = STCardRank.Four; break;
				case 5:
					rank = STCardRank.Five; break;
				case 6:
					rank = STCardRank.Six; break;
				case 7:
					rank = STCardRank.Seven; break;
				case 8:
					rank = STCardRank.Eight; break;
				case 9:
					rank = STCardRank.Nine; break;
				case 10:
					rank = STCardRank.Ten; break;
				case 11:
					rank = STCardRank.Jack; break;
				case 12:
					rank = STCardRank.Queen; break;
				case 13:
					rank = STCardRank.King; break;
				default:
					DW.WarnFormat("Failed rankCode {0} of {1}", rankCode, code);
					isFailed = true;
					break;
			}
			
			switch (suitCode) {
				case 1:
					suit = STCardSuit.Spade; break;
				case 2:
					suit = STCardSuit.Heart; break;
				case 3:
					suit = STCardSuit.Club; break;
				case 4:
					suit = STCardSuit.Diamond; break;
				default:
					DW.WarnFormat("Failed suit {0} of {1}", suitCode, code);
					isFailed = true;
					break;
			}
			
			// Any failed part discards the whole card. A warning has already been logged with the
			// offending code.
			if (isFailed)
				return null;
			
			return new STCardData {rank = rank, suit = suit};
		}
		
		public static List<STCardData> ConvertCardFromCodes(int[] codes)
        {
			var results = new List<STCardData>();
			
			// Nulls from ConvertCardFromCode are kept, so the list length always equals
			// codes.Length and positions stay aligned.
			for (int i = 0; i < codes.Length; ++i) {
				results.Add(ConvertCardFromCode(codes[i]));
			}
			
			return results;
		}
		
		/// <summary>
		/// Builds the code as text: suit digits, then "000", then a two-digit rank, which gives
		/// suit × 100000 + rank for ranks below 100.
		/// </summary>
		public static int ConvertCodeFromCard(STCardData card)
        {
			int suit = (int)card.suit;
			int rank = (int)card.rank;
			
			// A rank of integer value 14 is sent as 1, one of the two values the decoder reads as
			// Ace.
			if (rank == 14) rank = 1;

			String value1 = suit.ToString();
			String value2 = "000";
			String value3;

			// Ranks below 10 are zero-padded to two digits. For example, suit 1 and rank 5 build
			// "1" + "000" + "05", which is 100005.
			if (rank >= 10)
				value3 = rank.ToString();
			else
				value3 = "0" + rank;
				
			// Convert.ToInt32 parses the joined text. For suit 3 and rank 13 this gives 300013.
			return Convert.ToInt32(value1 + value2 + value3);
		}
		
		public static int[] ConvertCodeFromCards(List<STCardData> cards)
        {
			// The array keeps the list's order, so position i in the request is cards[i].
			int[] codes = new int[cards.Count];

			for (int i = 0; i < cards.Count; ++i) {
				codes[i] = ConvertCodeFromCard(cards[i]);
			}

			return codes;
		}

		/// <summary>
		/// Returns five identical Ace of Clubs cards. They are dealt where a hand is shown face
		/// down without card codes, as in OnDealCards and OnGetInfo.
		/// </summary>
		public static List<STCardData> CreateDummyHand()
        {
			List<STCardData> cards = new List<STCardData>();
			
			for (int i = 0; i < 5; ++i) {
				STCardData card = new STCardData();
				card.suit = STCardSuit.Club;
				card.rank = STCardRank.Ace;
				
				cards.Add(card);
			}

			return cards;
		}
		
		/// <summary>
		/// Server seats start at 1 and client seats at 0, so server seat 3 becomes client seat 2.
		/// ConvertClientToServerSeatNo is its inverse.
		/// </summary>
		public int ConvertServerToClientSeatNo(int seatNo)
        {
			return seatNo - 1;
		}
		
		public int ConvertClientToServerSeatNo(int seatNo)
        {
			return seatNo + 1;
		}
		
		/// <summary>
		/// A null or empty list gives "[]". Otherwise cards are joined with " , ", so Ace of Spades
		/// and Ten of Hearts give "[As , 10h]".
		/// </summary>
		public string ConvertCardsToString(List<STCardData> cards)
        {
			if (cards == null || cards.Count == 0) {
				return "[]";
			}

			// Each card is passed straight to ConvertCardToString, which reads card.rank, so a
			// null card in the list is not handled here.
			string cardsText = ConvertCardToString(cards[0]);
			
			for (int i = 1; i < cards.Count; ++i) {
				cardsText += " , " + ConvertCardToString(cards[i]);
			}

			return $"[{cardsText}]";
		}

		/// <summary>
		/// Builds the rank text, then the suit letter. An enum value matched by neither switch adds
		/// nothing, leaving a shorter or empty string.
		/// </summary>
		public string ConvertCardToString(STCardData card)
        {
			string text  = string.Empty;
			
			switch (card.rank) {
				case STCardRank.Ace:
					text += "A";
					break;
				case STCardRank.Two:
					text += "2";
					break;
				case STCardRank.Three:
					text += "3";
					break;
				case STCardRank.Four:
					text += "4";
					break;
				case STCardRank.Five:
					text += "5";
					break;
				case STCardRank.Six:
					text += "6";
					break;
				case STCardRank.Seven:
					text += "7";
					break;
				case STCardRank.Eight:
					text += "8";
					break;
				case STCardRank.Nine:
					text += "9";
					break;
				case STCardRank.Ten:
					text += "10";
					break;
				case STCardRank.Jack:
					text += "J";
					break;
				case STCardRank.Queen:
					text += "Q";
					break;
				case STCardRank.King:
					text += "K";
					break;
			}
			
			switch (card.suit) {
				case STCardSuit.Spade:
					text += "s";
					break;
				case STCardSuit.Heart:
					text += "h";
					break;
				case STCardSuit.Club:
					text += "c";
					break;
				case STCardSuit.Diamond:
					text += "d";
					break;
			}
			
			return text;
		}

		/// <summary>
		/// Looks up the user's seat in the model. Client seats 0 to 7 get their own colour, and a
		/// user with no seat or a higher seat number stays white.
		/// </summary>
		public string GetColorName(string userId)
        {
			NiuNiuSeatModel seatModel = Model.GetSeatByUserId(userId);
			string colorValue = "#FFFFFF"; //default white

			if (seatModel != null) {
				switch (seatModel.seatNo) {
					case 0:
						colorValue = "#FA0B0B"; //red
						break;
					case 1:
						colorValue = "#0BFA21"; //green
						break;
					case 2:
						colorValue = "#0B8DFA"; // blue
						break;
					case 3:
						colorValue = "#FAF30B"; //yellow
						break;
					case 4:
						colorValue = "#FA8D0B"; //orange
						break;
					case 5:
						colorValue = "#9051F9"; // purple
						break;
					case 6:
						colorValue = "#F60BFA"; // pink
						break;
					case 7:
						colorValue = "#6CA4B3";//gray
						break;
				}
			}
			
			// Wraps the id in a rich-text colour tag for the game log. For example, a user in seat
			// 2 gives "<color=#0B8DFA>id</color>".
			return $"<color={colorValue}>" + userId + "</color>";
        }
		
		#endregion
    }
}
