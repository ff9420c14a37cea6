/*
 * Bridges a Chinese-poker table scene to a SmartFox server extension. It subscribes to connector
 * events, routes each extension command string to a handler, and sends requests built from
 * SFSObject payloads. Most incoming handlers follow one pattern: read errorCode, errorMessage and
 * data, show a localized dialog on a nonzero code, and otherwise convert one-based server seats
 * and integer card codes before calling the ChineseGameController and its views. A hand runs
 * through sitting and betting, start, placeholder dealing, the local player's real cards, optional
 * swapping, arranging and applying cards, staged showdown results and finish. Shared fields carry
 * state between handlers: turnTime from g_startgame feeds the g_dealhole timers, backScene and
 * isChangeRoomFlag decide what happens when the local user leaves the room, and
 * disconnectionReason keeps a moderator message until the connection drops.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using UnityEngine;

using SmartFox;
using SmartFox.V2X;

using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;

using Valvanix.Controller.Games.Chinese.Logic;
using Valvanix.Controller.Games.Chinese.Model;
using Valvanix.Controller.Games.Chinese.View;
using Valvanix.Controller.Games.Chinese.Controller;
using Valvanix.Manager;

using Ralnerex.UI;

using static Frameworks.Casino.STCard;


namespace Valvanix.Controller.Games.Chinese.Network {

/// <summary>
/// Network side of the table: owns no game state itself, but reads and writes it through
/// Controller, and uses the inherited Connector for all traffic.
/// </summary>
public class ChineseGameNetworkSFS2X : SmartFoxController, ChineseGameNetworkInterface {
	
	/// <summary>
	/// Every handler depends on this reference; Model and View below are shortcuts that read
	/// through it on each access, so they follow whatever model and view the controller currently
	/// holds.
	/// </summary>
	public ChineseGameController Controller;
	public ChineseGameModel Model { get { return Controller.Model; } }
	public ChineseGameView View { get { return Controller.View; } }

	/// <summary>
	/// Passes SFSInterface.SFS2X to the base so the inherited Connector talks the 2X protocol, then
	/// hooks the four connector events right away; handlers can fire as soon as the constructor
	/// returns.
	/// </summary>
	public ChineseGameNetworkSFS2X (ChineseGameController controller) : base (SFSInterface.SFS2X) {
		this.Controller = controller;
		
		SubscribeEvents (Connector);
	}

	/// <summary>
	/// Scene to load once the server confirms the local user left the room; BackToScene overwrites
	/// it and OnUserLeaveRoom reads it, so the last requested target wins.
	/// </summary>
	private string backScene = "scene_lobby";
	
	/// <summary>
	/// Runs the base teardown first, then detaches the same four handlers that SubscribeEvents
	/// attached, so no connector event reaches this object after destruction.
	/// </summary>
	public override void OnDestroy () {
		base.OnDestroy ();
		UnSubscribeEvents (Connector);
	}
	
	#region override functions
	/// <summary>
	/// Attaches the extension, connection-lost, leave-room and moderator handlers; when IsValid is
	/// false nothing is attached and the object stays silent.
	/// </summary>
	protected override void SubscribeEvents (SmartfoxConnector connector){
		if (!IsValid) return;
		Connector.On2XExtensionResponse += OnExtensionResponse;
		Connector.OnConnectionLost += OnConnectionLost;
		Connector.OnUserLeaveRoom += OnUserLeaveRoom;
		Connector.OnModeratorMessage += OnModeratorMessage;
	}

	/// <summary>
	/// Must mirror SubscribeEvents exactly; a handler added there but not removed here would keep
	/// being called after OnDestroy.
	/// </summary>
	protected override void UnSubscribeEvents (SmartfoxConnector connector){
		if (!IsValid) return;
		Connector.On2XExtensionResponse -= OnExtensionResponse;
		Connector.OnConnectionLost -= OnConnectionLost;
		Connector.OnUserLeaveRoom -= OnUserLeaveRoom;
		Connector.OnModeratorMessage -= OnModeratorMessage;
	}

	#endregion

	/// <summary>
	/// Set true by SendChangeRoomById so that leaving the old room during a table change does not
	/// send the player back to a scene; OnJoinRoomByTableId sets it false again whether the join
	/// worked or not.
	/// </summary>
	public bool isChangeRoomFlag = false;
	/// <summary>
	/// Localization key for the disconnect dialog text; it starts as "messdc", OnModeratorMessage
	/// replaces it with the server's text, and OnConnectionLost resets it after use so one message
	/// is shown only once.
	/// </summary>
	string disconnectionReason = "messdc";

	#region Network Events

	// Connection Lost
	protected void OnConnectionLost (string reason) {
		// Clears any loading overlay first so the disconnect dialog is not hidden behind it.
		if (!IsValid) return;
		UIManage.IsLoadingModelVisible = false;
		UIManage.HideLoading();

		DW.Log ("OnConnectionLost: reason=" + reason + ", " + disconnectionReason);

		string netStatus = "";

		// Adds a second localized line about the network when the device reports no internet or
		// the reason is "unknown"; for any other reason the dialog shows only the stored
		// disconnect text.
		if (!(DWGlobal.Instance.Internet_Available) || reason == "unknown")
			netStatus = netStatus = string.Format ("\n{0}", DWLocalizationManager.GetString ("NETWORK_ERROR"));

		// The dialog's Ok callback clears the exit flag, which also ends a running
		// RequestExitToLobby loop, and always loads the lobby, whatever backScene holds.
		UIManage.ShowMessageDialog (DWLocalizationManager.GetString ("Disconnect"),
			DWLocalizationManager.GetString (disconnectionReason) + netStatus,
			UIMessageDialogActionStyle.Ok , (UIMessageDialogAction dialogAction) => {
			Controller.IsExitToLobbyRunning = false;

			Controller.BackToScene ("scene_lobby");

		}, null , "General");

		// Reset after the dialog is queued, so the callback above does not depend on this field.
		disconnectionReason = "messdc";
	}

	/// <summary>
	/// Only the local user's leave matters here; leaves by other users are logged and ignored.
	/// </summary>
	protected void OnUserLeaveRoom (int roomId , string user , bool isMe) {
		if (!IsValid) return;
		DW.Log ("OnUserLeaveRoom: cmd="+user+", data="+isMe);
		
		if (isMe) {
			// Clearing this flag is what lets RequestExitToLobby stop waiting without hitting its
			// timeout.
			Controller.IsExitToLobbyRunning = false;
			// During a table change the old room is left on purpose and IEChangeRoom joins the
			// next one, so the scene must stay loaded.
			if(!isChangeRoomFlag){
				Controller.BackToScene(backScene);
			}
		}
	}
	
	/// <summary>
	/// Has no IsValid guard, unlike the other event handlers; it only logs and stores the message
	/// for the next OnConnectionLost.
	/// </summary>
	protected void OnModeratorMessage(string message,string user,object data){
		DW.Log ("OnModeratorMessage: message=" + message);

		disconnectionReason = message;
	}

	public void Ping() {
		if (!IsValid) return;
		// Sends only when the connector is fully connected, not still connecting, and not
		// switching servers; in any other state the keep-alive is dropped, not queued.
		if (!(!Connector.IsConnecting && Connector.IsConnected) || Connector.IsChangingServer) return;
		Connector.Send(SmartFox2XRequest.Create("keepConnect"));
	}

	// Command received from server
	protected void OnExtensionResponse (string cmd , SFSRoom room , SFSObject data , long packetId){
	
		// Dumps the whole payload to the log for every command, so large messages such as
		// g_getinfo produce long log lines.
		Log ("OnExtensionResponse: cmd=" + cmd + ", data=" + data.GetDump ());
		
		// Each server command name maps to exactly one handler; a command not listed here is
		// silently ignored, so new server commands need a case added.
		switch (cmd) {
			// Join Room
			case "joinRoomByTableId" 		: OnJoinRoomByTableId (data); 						break;
			// Get Room List
			case "g_getroomlist"			: OnGetRoomList (data); 							break;
			// Get Info
			case "g_getinfo" 				: OnGetInfo (data)								;	break;
			// Stand Up
			case "g_standup" 				: OnStandUp (data)								;	break;
			// Take Sit
			case "g_sit" 					: OnTakeSit (data)								;	break;
			// Chatting
			case "g_chat" 					: OnChatMessage (data)							;	break;
			// Ready
			case "g_ready" 					: OnReady (data)								;	break;
			// Emoticon
			case "g_emoji" 					: OnEmoticon (data)								;	break;
			// New Game Notify
			case "g_newgamenotify"			: OnNewGameNotify (data)						;	break;
			// Reset Cards
			case "g_resetcards" 			: OnResetCards (data)							;	break;
			// PreApply Cards
			case "g_preapplycards"			: OnPreApplyCards (data)						;	break;
			// Apply Cards
			case "g_applycards" 			: OnApplyCards (data)							;	break;
			// Update Balance
			case "g_balance" 				: OnUpdateBalance (data)						;	break;
			// Start Hand
			case "g_startgame" 				: OnStartHand (data)							;	break;
			// Finish Hand
			case "g_finishgame" 			: OnFinishHand (data)							;	break;
			// Auto Fill Cards
			case "g_sortcards" 				: OnSortCards (data)							;	break;
			// Deal ( 13 ) Cards
			case "g_dealcards" 				: OnDealCards (data)							;	break;
			// Start Swap Cards
			case "g_startswapcard"			: OnStartSwapCard (data)						;	break;
			// Request Swap Cards
			case "g_requestswapcard"		: OnRequestSwapCard (data)						;	break;
			// Deal Swap Cards
			case "g_dealswaphole"			: OnDealSwapHole (data)							;	break;
			// End Swap Cards
			case "g_endswapcard"			: OnEndSwapCard (data)							;	break;
			// Start Turn
			case "g_startturn"				: OnStartTurn (data)							;	break;
			// Deal ( 5 ) Cards
			case "g_dealhole" 				: OnDealHole (data)								;	break;
			// Scoop
			case "g_scoop" 					: OnScoop (data)								;	break;
			// Buy Jackpot
			case "g_buyjackpot" 			: OnBuyJackpot (data)							;	break;
			// Win Jackpot
			case "g_winjackpot" 			: OnWinJackpot (data)							;	break;
			// Update Global Jackpot
			case "g_updateglobaljackpot" 	: OnUpdateGlobalJackPot (data)					;	break;
			// Start Showdown
			case "g_startshowdown" 			: OnStartShowdown (data)						;	break;
			// End Showdown
			case "g_endshowdown" 			: OnEndShowdown (data)							;	break;
			// Show Down
			case "g_showdown" 				: OnShowDown (data)								;	break;
			// Running Text
			case "g_runningtext"			: OnRunningText (data)							;	break;
			// Clear
			case "g_clear" 					: OnClearHand (data)							;	break;
		}
	}

	#endregion

	#region Network Requests

	/// <summary>
	/// Same as BackToScene with the lobby as target.
	/// </summary>
	public void GoToLobby() {
		BackToScene("scene_lobby");
	}

	/// <summary>
	/// Three outcomes: with no connection the controller changes scene at once; while the local
	/// player is in a hand a dialog refuses and cancels the exit request; otherwise the room is
	/// left and the scene change waits for OnUserLeaveRoom, with RequestExitToLobby as a fallback.
	/// </summary>
	public void BackToScene(string sceneName) {
		backScene = sceneName;
		if(!(Connector.IsConnected)){
			Controller.BackToScene(backScene);
		}else if (Controller.Model.IsMePlaying) {
			UIManage.ShowMessageDialog (string.Empty,
				DWLocalizationManager.GetString ("STAND_UP_PLAYING_NOTIFY"),
				UIMessageDialogActionStyle.Ok, delegate (UIMessageDialogAction action) {					
					Controller.CancelRequestExit();
				}, null , "General");
		} else{
			// The watchdog coroutine is started before LeaveRoom so it is already counting if the
			// leave confirmation never arrives.
			DWSceneManager.Instance.StartCoroutine(RequestExitToLobby());
			Connector.LeaveRoom (Connector.GetCurrentActiveRoomId());
			// The loading overlay stays up until OnUserLeaveRoom or the timeout moves to another
			// scene.
			UIManage.IsLoadingModelVisible = true;
		}
	}

	/// <summary>
	/// Seconds RequestExitToLobby waits for the leave confirmation before forcing the lobby.
	/// </summary>
	private const float REQUEST_TIME_OUT = 15.0f;

	/// <summary>
	/// Polls once per frame while Controller.IsExitToLobbyRunning stays true; OnUserLeaveRoom or
	/// the disconnect dialog clears it. Example: started at fixedTime 100, the deadline is 115, so
	/// if the flag is still set after that the lobby is loaded anyway. If the flag is already false
	/// at the start, the loop never runs.
	/// </summary>
	IEnumerator RequestExitToLobby() {
		// Uses Time.fixedTime, which only advances in fixed-step units, so the deadline can be
		// passed by up to one fixed step.
		float timeOutAt = Time.fixedTime + REQUEST_TIME_OUT;

		while(this.Controller.IsExitToLobbyRunning) {
			if(Time.fixedTime > timeOutAt) {
				this.Controller.IsExitToLobbyRunning = false;
				Controller.BackToScene ("scene_lobby");
				yield break;
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForEndOfFrame();
	}
	
	#endregion

	#region Receive Handler

	
	/// <summary>
	/// Handles the full table snapshot sent after joining or reconnecting: the hand, view and seat
	/// models are cleared first so the snapshot rebuilds the table from scratch rather than merging
	/// into stale seats.
	/// </summary>
	void OnGetInfo(SFSObject sfsObject){
		Controller.ClearHand ();
		Controller.ClearView ();
		Controller.ClearAllSeatModels ();

		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		// A nonzero errorCode means the data object is not read at all; errorMessage is used as a
		// localization key.
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();

			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
				
		} else {
			// scene info
			string roomName = data.GetUtfString("roomName");

			// Marks the joined room in the table list view by name.
			Controller.View.TableListView.SetCurrRoom(roomName);

			// game info
			int period = data.GetUnstableNumberInt32("gameNo");
			int maxPlayer = data.GetUnstableNumberInt32("maxPlayer");
			double bet = data.GetUnstableNumber("unitAmount");
			double minBalance = data.GetUnstableNumber("minBalance");
			bool isPlaying = data.GetBool("isPlaying");
			bool isShowdown = data.GetBool("isShowdown");
			// Player List
			ISFSArray players = data.GetSFSArray("players");
			// Current Turn Remain Time
			int remainTurnTime = data.GetUnstableNumberInt32("remainTurnTime");
			// Remain Time to choose Cards 
			int remainSwapTime = data.GetUnstableNumberInt32("remainSwapTime");
			// Swap allowed
			string allowSwap = DWLocalizationManager.GetString (data.GetBool ("allowSwap") ? "On" : "Off"); 

			// Room
			string roomTitle = string.Format("<color=yellow><b>{0}</b></color>\n{1}:{2} \n{3}: {4}\n{5}: {6}",
				roomName.ToUpperInvariant(),
				DWLocalizationManager.GetString("unit_amount"), bet,
				DWLocalizationManager.GetString("min_balance"), minBalance,
				DWLocalizationManager.GetString("Swap"), allowSwap);
			Controller.UpdateRoomTitle(roomTitle);
			Controller.UpdatePeriod(period);
			Controller.UpdateGamePlaying(isPlaying);
			Controller.UpdateRoomInfo(roomName, maxPlayer, bet, minBalance);

			// Uses the globally stored user id and balance, not values from this payload.
			Controller.UpdateUserInfo(DWGlobal.Instance.UserId, DWGlobal.Instance.Balance);
			// Layout
			Controller.ApplyLayouts(maxPlayer);
			// Jackpot
			ISFSObject jackpotPayout = data.GetSFSObject("jackpotPayout");
			double jpDragon = jackpotPayout.GetUnstableNumber("jpDragon");
			double jpRoyal = jackpotPayout.GetUnstableNumber("jpRoyal");
			double jpSFlush = jackpotPayout.GetUnstableNumber("jpSFlush");
			// The order dragon, royal, straight flush is the order UpdateJackpotPayouts receives;
			// changing it here changes which payout is shown where.
			double[] jpPaytouts = new double[] { jpDragon, jpRoyal, jpSFlush };

			Controller.UpdateJackpotPayouts(jpPaytouts);

			if (isPlaying) Controller.AddStateLog(DWLocalizationManager.GetString("LOG_GAME_ON_PROGRESS"));

			/// Royalty Payout
			ISFSObject royaltyPayout = data.GetSFSObject("royaltyPayout");
			// Each payout is shown as "+n"; for example a frontThreeOfAKind of 3 becomes "+3".
			string royaltyFrontThreeOfAKind = string.Format("+{0}", royaltyPayout.GetUnstableNumberUInt32("frontThreeOfAKind"));
			string royaltyMiddleFullhouse = string.Format("+{0}", royaltyPayout.GetUnstableNumberUInt32("middleFullhouse"));
			string royaltyMiddleFourOfAKind = string.Format("+{0}", royaltyPayout.GetUnstableNumberUInt32("middleFourOfAKind"));
			string royaltyMiddleStraightFlush = string.Format("+{0}", royaltyPayout.GetUnstableNumberUInt32("middleStraightFlush"));
			string royaltyMiddleRoyalFlush = string.Format("+{0}", royaltyPayout.GetUnstableNumberUInt32("middleRoyalFlush"));
			string royaltyBackFourOfAKind = string.Format("+{0}", royaltyPayout.GetUnstableNumberUInt32("backFourOfAKind"));
			string royaltyBackStraightFlush = string.Format("+{0}", royaltyPayout.GetUnstableNumberUInt32("backStraightFlush"));
			string royaltyBackRoyalFlush = string.Format("+{0}", royaltyPayout.GetUnstableNumberUInt32("backRoyalFlush"));

			/// Natural Payout
			ISFSObject naturalPayout = data.GetSFSObject("naturalPayout");
			string naturalDragon = string.Format("+{0}", naturalPayout.GetUnstableNumberUInt32("dragon"));
			string naturalAllBroadwayCards = string.Format("+{0}", naturalPayout.GetUnstableNumberUInt32("allBroadwayCards"));
			string naturalThreeStraightFlush = string.Format("+{0}", naturalPayout.GetUnstableNumberUInt32("threeStraightFlush"));
			string naturalThreeFourOfAKind = string.Format("+{0}", naturalPayout.GetUnstableNumberUInt32("threeFourOfAKind"));
			string naturalAllHighCards = string.Format("+{0}", naturalPayout.GetUnstableNumberUInt32("allHighCards"));
			string naturalAllLowCards = string.Format("+{0}", naturalPayout.GetUnstableNumberUInt32("allLowCards"));
			string naturalFullColored = string.Format("+{0}", naturalPayout.GetUnstableNumberUInt32("fullColored"));
			string naturalFourThreeOfAKind = string.Format("+{0}", naturalPayout.GetUnstableNumberUInt32("fourThreeOfAKind"));
			string naturalSixPairs = string.Format("+{0}", naturalPayout.GetUnstableNumberUInt32("sixPairs"));
			string naturalThreeStraight = string.Format("+{0}", naturalPayout.GetUnstableNumberUInt32("threeStraight"));
			string naturalThreeFlush = string.Format("+{0}", naturalPayout.GetUnstableNumberUInt32("threeFlush"));
			string naturalNoPictureCards = string.Format("+{0}", naturalPayout.GetUnstableNumberUInt32("noPictureCards"));

			// Scoop Multi
			ISFSObject scoopPayout = data.GetSFSObject("scoopPayout");
            string scoop1X = string.Format("+{0}", scoopPayout.GetUnstableNumberUInt32("scoop1X"));
			string scoop3X = string.Format("+{0}", scoopPayout.GetUnstableNumberUInt32("scoop3X"));
			
			// The royalty strings and the two scoop multipliers go to SetValuePayoutSetting, while
			// the natural-hand strings go to SetValuePayoutRoyalty; argument order must match
			// those view methods.
			View.RoomView.SetValuePayoutSetting(royaltyFrontThreeOfAKind, royaltyMiddleFullhouse, royaltyMiddleFourOfAKind, royaltyMiddleStraightFlush,
												royaltyMiddleRoyalFlush, royaltyBackFourOfAKind, royaltyBackStraightFlush, royaltyBackRoyalFlush,
												scoop1X, scoop3X);
			View.RoomView.SetValuePayoutRoyalty(naturalDragon, naturalAllBroadwayCards, naturalThreeStraightFlush, naturalThreeFourOfAKind,
												naturalAllHighCards, naturalAllLowCards, naturalFullColored, naturalFourThreeOfAKind, naturalSixPairs,
												naturalThreeStraight, naturalThreeFlush, naturalNoPictureCards);

			// One entry per seated player; with an empty players array no seat is filled and none
			// of the timers below start, because they are started inside this loop.
			for (int i = 0; i < players.Count; i++) {
				ISFSObject sfsgame = players.GetSFSObject(i);

				// inner seat status and sit the player
				string userId = sfsgame.GetUtfString("userId");
				// Server seats are one-based and client seats zero-based, so server seat 1 becomes
				// client seat 0.
				int seatNo = ConvertServerToClientSeatNo(sfsgame.GetUnstableNumberInt32("seatNo"));
				double balance = sfsgame.GetUnstableNumber("balance");
				bool userIsPlaying = sfsgame.GetBool("isPlaying");
				bool isReady = sfsgame.GetBool("isReady");
				bool isMisSet = sfsgame.GetBool("isMisSet");
				string specialRank = sfsgame.GetUtfString("specialRank");
				double betAmount = sfsgame.GetUnstableNumber("betAmount");
				/// Cards
				int[] cardCodes = sfsgame.GetArrayInt32("cards") ?? new int[0];
				/// Ranks
				ISFSArray ranks = sfsgame.GetSFSArray("ranks") ?? new SFSArray();

				// converts the ranks to the frontEnd version
				List<STCardData> cards = new List<STCardData>(ConvertCardFromCodes(cardCodes));
				List<string> ranksText = new List<string>();

				// Builds one display label per rank entry. A mis-set overrides every label with
				// the "P_WRONG" key; otherwise a special rank other than "NONE", compared
				// case-insensitively, replaces every label and flags the seat as having a natural.
				// With no rank entries SetHasNatural is not called.
				for (int c = 0; c < ranks.Count; ++c) {
					ISFSObject sObject = ranks.GetSFSObject(c);
					int type = sObject.GetUnstableNumberInt32("type");
					string rankName = sObject.GetUtfString("name");
					int[] cardcodes = sObject.GetArrayInt32("cards");

					if (isMisSet) {
						// overrides the rank if is Mis-set
						rankName = "P_WRONG";
					} else if (!string.IsNullOrEmpty(specialRank) && specialRank.ToUpper() != "NONE") {
						// sets that the user has Natural
						Controller.SetHasNatural(userId, seatNo, true);

						// overrides the rank if has natuarl
						rankName = specialRank;
					}

					ranksText.Add(rankName);
				}

				// Seat, ready, mis-set and playing state are restored before any cards so card
				// calls find a seated, configured seat.
				Controller.TakeSit(userId, seatNo, "", betAmount, balance);
				Controller.SetReady(seatNo, isReady);
				Controller.SetMisSet(seatNo, isMisSet);
				Controller.SetPlaying(seatNo, userIsPlaying);

				Controller.BetMain(userId, seatNo, betAmount);

				if(userIsPlaying){
					// Cards are placed immediately without a deal animation, since this is a
					// snapshot of a hand already in progress.
					Controller.DealCardsImmediately(userId, seatNo, cards, false, true);
					
					// Cards are shown face up for the local player once ready, or for everyone
					// while the table is in showdown.
					if((Controller.IsMe(userId) && isReady) || isShowdown){
						Controller.ShowCards(userId, seatNo, cards, ranksText, "");
					}

					// A local player still arranging cards gets the card view back, including the
					// natural panel when a special rank other than "NONE" applies.
					if (Controller.IsMe (userId) && !isReady) {
						Controller.ShowCardView (cards);

						// has natuaral
						if (!string.IsNullOrEmpty (specialRank) && specialRank.ToUpper () != "NONE") {
							View.CardView.ShowPanNatural (specialRank);
						}
					}
				}
				// Both timers are restarted for each listed player with the same value, so the
				// final state is the same whatever the number of players.
				if(remainTurnTime > 0){
					View.RoomView.StartTimer(remainTurnTime);
					View.CardView.StartTimer(remainTurnTime);
				}

				if(remainSwapTime > 0){
					View.RoomView.StartTimer(remainSwapTime);
				}
			}
			
			// Overlay is cleared only after the whole snapshot has been applied.
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();

		}
	}

	/// <summary>
	/// Balance update for one user, applied by user id rather than by seat.
	/// </summary>
	void OnUpdateBalance(SFSObject sfsObject) {
		
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			string userId = data.GetUtfString("userId");
			double balance = data.GetUnstableNumber("balance");
			
			Controller.UpdateBalanceByUserId(userId, balance);
		}
	}

	/// <summary>
	/// Clears the hand and any jackpot winner shown from the previous round.
	/// </summary>
	void OnClearHand(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			Controller.ClearHand();

			Controller.HideJackpotWinner();
		}
	}

	/// <summary>
	/// Start of a hand: the bet view is hidden, the period and playing state are updated and the
	/// room countdown starts.
	/// </summary>
	void OnStartHand(SFSObject sfsObject) {
		
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			int period = data.GetUnstableNumberInt32("gameNo");
			
			// hides bet view
			Controller.HideBetView();
			
			Controller.UpdatePeriod(period);
			Controller.UpdateGamePlaying(true);
			Controller.AddStateLog(DWLocalizationManager.GetString("LOG_START_GAME"));
			// The server sends this time as a 64-bit number; it is cast to int seconds for the
			// timers.
			int remainTime = (int)data.GetUnstableNumberInt64("time");
			// Kept for OnDealHole, which reuses it for the card-arrangement timers; if g_dealhole
			// arrives without a preceding g_startgame, the last stored value, or the initial 0, is
			// used.
			turnTime = remainTime;
			View.RoomView.StartTimer(remainTime);
			// Resets the prepare time set by OnNewGameNotify, since that countdown has been
			// replaced by the hand.
			Controller.SetPrepareStartTime(0f);
		}
	}

	/// <summary>
	/// Last hand duration received from g_startgame, shared with OnDealHole.
	/// </summary>
	int turnTime = 0;
	
	/// <summary>
	/// End of a hand: a screenshot is captured, all seats are marked not playing and the room timer
	/// starts the wait until the next hand.
	/// </summary>
	void OnFinishHand(SFSObject sfsObject) {
		
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			// capture 
			Controller.CaptureScreenShot(0f);

			Controller.UpdateGamePlaying(false);
			// Iterates the model's seats, including empty ones, passing each seat's userId as it
			// is.
			for(int i=0;i<Model.Seats.Count;i++){
				Controller.UpdateUserPlaying(Model.Seats[i].userId,false);
			}

			// Uses the prepare time from the latest g_newgamenotify, already shortened by two
			// seconds there.
			View.RoomView.StartTimer(Controller.GetPrepareStartTime());
		}
	}
	
	/// <summary>
	/// Marks each listed player as playing and deals them a placeholder hand; the payload carries
	/// no card codes, so the local player's real cards arrive later through g_dealhole or
	/// g_resetcards.
	/// </summary>
	void OnDealCards(SFSObject sfsObject) {
		
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			ISFSArray players = data.GetSFSArray("players");

			for (int i = 0; i < players.Count; i++) {
				ISFSObject sfsgame = players.GetSFSObject(i);
				
				// inner seat status and sit the player
				string userId = sfsgame.GetUtfString("userId");
				int seatNo = ConvertServerToClientSeatNo(sfsgame.GetUnstableNumberInt32("seatNo"));

				Controller.SetPlaying(seatNo, true);

				// CreateDummyHand gives 13 identical cards, a fresh list per player, that stand in
				// for face-down cards.
				Controller.DealCards(userId, seatNo, CreateDummyHand(),true, false);

			}
		}
	}
	
	// 5 more cards dealing
	void OnDealHole(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			int[] cardCodes = data.GetArrayInt32("cards");
			Controller.ShowCardView(ConvertCardFromCodes(cardCodes).ToList());
			View.CardView.StartTimer(turnTime);
			View.RoomView.StartTimer(turnTime);

			string specialRank = data.GetUtfString("specialRank");
			// A special rank other than "NONE", compared case-insensitively, opens the natural
			// panel so the player can claim it.
			if(!string.IsNullOrEmpty(specialRank) && specialRank.ToUpper() != "NONE"){
				View.CardView.ShowPanNatural(specialRank);
			}
		}
	}
	
	/// <summary>
	/// Loading is hidden before the error check, because the sit request shows a loading overlay
	/// whichever way it ends.
	/// </summary>
	void OnTakeSit(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");

		UIManage.IsLoadingModelVisible = false;
		UIManage.HideLoading();
		
		if (errorCode != 0) {
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage), 
				UIMessageDialogActionStyle.Ok, null, null, "General");
		} else {
			string userId = data.GetUtfString("userId");
			string nickName = data.GetUtfString("nickName");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			// The cast to long drops any fraction before the value is stored as double, so 1500.75
			// becomes 1500.
			double balance = (long)data.GetUnstableNumber("balance");
			
			// The seat starts with a bet of zero; OnGetInfo is the path that restores an existing
			// bet.
			Controller.TakeSit(userId, seatNo, "", 0, balance);
			// Opens the bet view only for the local user and only between hands, with the prepare
			// countdown as its time limit.
			if (userId == DWGlobal.Instance.UserId && !Model.isPlaying) Controller.ShowBetView(Controller.GetPrepareStartTime());
			Controller.AddLog(string.Format("{0} {1}", Controller.GetColorName (userId), DWLocalizationManager.GetString("LOG_SIT")));
		}
	}

	/// <summary>
	/// The log line is written before StandUp so the name is still colored by its seat;
	/// getColorName falls back to white once the seat is gone.
	/// </summary>
	void OnStandUp(SFSObject sfsObject) {
		
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage), 
				UIMessageDialogActionStyle.Ok, null, null, "General");
		} else {
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));

			Controller.AddLog(string.Format("{0} {1}", Controller.GetColorName (userId), DWLocalizationManager.GetString("LOG_STAND")));
			Controller.StandUp(userId, seatNo);
		}
	}

	/// <summary>
	/// Reveals every player's arranged cards; the arrangement view is closed and the timer stopped
	/// first so the local player can no longer change cards.
	/// </summary>
	void OnStartShowdown(SFSObject sfsObject) {
		
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			// hide the card view and stop the timer before the users' cards are shown
			View.CardView.Hide();
			View.RoomView.StopTimer();
			
			Controller.AddStateLog(DWLocalizationManager.GetString("LOG_GAME_SHOWDOWN"));
			
			ISFSArray users = data.GetSFSArray("users");
			
			for(int i=0; i< users.Count; i++){
				ISFSObject sfsgame = users.GetSFSObject(i);
				
				// inner seat status and sit the player
				string userId = sfsgame.GetUtfString("userId");
				int seatNo = ConvertServerToClientSeatNo(sfsgame.GetUnstableNumberInt32("seatNo"));
				bool isMisSet = sfsgame.GetBool("isMisSet");
				// Missing cards fall back to 13 zero codes, and ConvertCardFromCode turns each
				// zero into null, so such a player is shown with 13 empty slots.
				int[] cards = sfsgame.GetArrayInt32("cards") ?? new int[13];
				string specialRank = sfsgame.GetUtfString("specialRank");
				/// Ranks
				ISFSArray ranks = sfsgame.GetSFSArray("ranks") ?? new SFSArray();
				
				List<string> ranksText = new List<string>();
				
				// Rank labels come straight from the server unless the player mis-set, in which
				// case every label becomes the "P_WRONG" key.
				for(int c=0;c<ranks.Count;++c){
					ISFSObject sObject = ranks.GetSFSObject(c);
					int type = sObject.GetUnstableNumberInt32("type");
					string rankName = sObject.GetUtfString("name");
					int[] cardcodes = sObject.GetArrayInt32("cards");
					
					if(isMisSet){
						rankName = "P_WRONG";
					}
					
					ranksText.Add(rankName);
				}

				Controller.SetMisSet(seatNo,isMisSet);
				Controller.ShowCards(userId, seatNo, ConvertCardFromCodes(cards).ToList(), ranksText,specialRank);
			}
		}
	}

	/// <summary>
	/// Settles the hand: for each user it shows the win or loss, adds it to the seat balance and
	/// writes a log line with the cards.
	/// </summary>
	void OnEndShowdown(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			
			View.RoomView.SetGameState(string.Empty);
			
			ISFSArray users = data.GetSFSArray("users");
			
			// show win/lose
			for(int i=0;i< users.Count;i++){
				ISFSObject sfsgame = users.GetSFSObject(i);
				
				// inner seat status and sit the player
				string userId = sfsgame.GetUtfString("userId");
				int seatNo = ConvertServerToClientSeatNo(sfsgame.GetUnstableNumberInt32("seatNo"));
				double winLose = sfsgame.GetUnstableNumber("winLose");
				double realWinLose = sfsgame.GetUnstableNumber("realWinLose");
				double fee = sfsgame.GetUnstableNumber("fee");
				int[] cardCodes = sfsgame.GetArrayInt32("cards");
				// realWinLose and fee drive both the display and the balance; winLose is read but
				// not used for either.
				Controller.ShowWinLose(seatNo, realWinLose,fee);
				Controller.AddBalance(userId,seatNo, realWinLose);

				// Zero counts as a win. A win line includes the fee in parentheses; a loss line
				// has no fee.
				if(realWinLose>=0){
					string win = DWLocalizationManager.GetString("LOG_WIN");
					// ConvertCardsToString splits the 13 cards over three lines in groups of 3, 5
					// and 5.
					Controller.AddStateLog(string.Format("{0} {1} {2} ({3}) \n{4}", getColorName(userId) , win , DW.Utils.ConvertToCurrencyWithoutFloating(realWinLose), DW.Utils.ConvertToCurrencyWithoutFloating(fee), ConvertCardsToString(ConvertCardFromCodes(cardCodes))));
				}else{
					string lose = DWLocalizationManager.GetString("LOG_LOSE");
					Controller.AddStateLog(string.Format("{0} {1} {2} \n{3}", getColorName(userId) , lose , DW.Utils.ConvertToCurrencyWithoutFloating(realWinLose), ConvertCardsToString(ConvertCardFromCodes(cardCodes))));
				}
			}

			// end of the game
			DWSoundLoader.PlaySound("chips_winner");

			// The jackpot winner display is hidden after 1.5 seconds.
			Controller.HideJacpotWinAsTime(1.5f);
		}
	}
	
	/// Results
	void OnShowDown(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			// Get Showdown Stage
			ChineseGameLogic.ShowdownStage stage = ChineseGameLogic.convertStageNumberToEnum(data.GetUnstableNumberInt32("stage"));
			ISFSArray stageDatas = data.GetSFSArray("stageData");
			// Handle Stages
			switch(stage){
				case ChineseGameLogic.ShowdownStage.NaturalRoyalty : handleNaturalRoyalty(stage,stageDatas) ; break;
				case ChineseGameLogic.ShowdownStage.MisSet : handleMisSet(stage,stageDatas) ; break;
				case ChineseGameLogic.ShowdownStage.BackSetting : handleSetting(stage,stageDatas) ; break;
				case ChineseGameLogic.ShowdownStage.MiddleSetting : handleSetting(stage,stageDatas) ; break;
				case ChineseGameLogic.ShowdownStage.FrontSetting : handleSetting(stage,stageDatas) ; break;
				case ChineseGameLogic.ShowdownStage.Scooped : handleScoop(stage,stageDatas) ; break;
				case ChineseGameLogic.ShowdownStage.AllScooped : handleScoop(stage,stageDatas) ; break;
			}

			View.RoomView.SetGameState(ChineseGameLogic.getShowdownStageName(stage));

		}
	}


	/// <summary>
	/// For each stage entry it shows the unit gain and running total at the seat, and joins all
	/// gains into one log line. Example with two entries:
	/// "&lt;color=#FA0B0B&gt;A&lt;/color&gt;,&lt;color='white'&gt;(3)&lt;/color&gt;;
	/// &lt;color=#0BFA21&gt;B&lt;/color&gt;,&lt;color='white'&gt;(-3)&lt;/color&gt;", prefixed by
	/// the stage name.
	/// </summary>
	void handleNaturalRoyalty(ChineseGameLogic.ShowdownStage stage,ISFSArray stageDatas){
		string gainStr = string.Empty;

		for(int i=0;i<stageDatas.Count;++i){
			ISFSObject stageData = stageDatas.GetSFSObject(i);
			// inner seat status and sit the player
			string userId = stageData.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(stageData.GetUnstableNumberInt32("seatNo"));
			double winLose = stageData.GetUnstableNumber("winLose");
			double unitGained = stageData.GetUnstableNumber("unitGained");
			double royalty = stageData.GetUnstableNumber("royalty");
			double totalUnit = stageData.GetUnstableNumber("totalUnit");

			Controller.ShowUnitWinLose(userId,seatNo,stage,unitGained,totalUnit);

			// Separator goes before every entry except the first, so the line never starts or ends
			// with "; ".
			if(i>0) gainStr += "; ";
			gainStr += string.Format("{0},<color='white'>({1})</color>",getColorName(userId),unitGained);
		}

		Controller.AddStateLog(string.Format("<color='white'>{0}:</color>{1}", ChineseGameLogic.getShowdownStageName(stage), gainStr));
	}


	/// <summary>
	/// Same display and log as handleNaturalRoyalty; only the fields read from each entry differ.
	/// </summary>
	void handleMisSet(ChineseGameLogic.ShowdownStage stage,ISFSArray stageDatas){
		string gainStr = string.Empty;
		
		for(int i=0;i<stageDatas.Count;++i){
			ISFSObject stageData = stageDatas.GetSFSObject(i);
			// inner seat status and sit the player
			string userId = stageData.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(stageData.GetUnstableNumberInt32("seatNo"));
			double winLose = stageData.GetUnstableNumber("winLose");
			double unitGained = stageData.GetUnstableNumber("unitGained");
			double isMisSet = stageData.GetUnstableNumber("isMisSet");
			double totalUnit = stageData.GetUnstableNumber("totalUnit");
			
			Controller.ShowUnitWinLose(userId,seatNo,stage,unitGained,totalUnit);
			
			if(i>0) gainStr += "; ";
			gainStr += string.Format("{0},<color='white'>({1})</color>",getColorName(userId),unitGained);
		}
		
		Controller.AddStateLog(string.Format("<color='white'>{0}:</color>{1}", ChineseGameLogic.getShowdownStageName(stage), gainStr));
	}

	/// <summary>
	/// Handles the back, middle and front comparisons; the stage argument tells ShowUnitWinLose
	/// which of the three rows is being settled.
	/// </summary>
	void handleSetting(ChineseGameLogic.ShowdownStage stage,ISFSArray stageDatas){
		string gainStr = string.Empty;
		
		for(int i=0;i<stageDatas.Count;++i){
			ISFSObject stageData = stageDatas.GetSFSObject(i);
			// inner seat status and sit the player
			string userId = stageData.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(stageData.GetUnstableNumberInt32("seatNo"));
			double winLose = stageData.GetUnstableNumber("winLose");
			double unitGained = stageData.GetUnstableNumber("unitGained");
			double handRank = stageData.GetUnstableNumber("handRank");
			double royalty = stageData.GetUnstableNumber("royalty");
			double totalUnit = stageData.GetUnstableNumber("totalUnit");
			
			Controller.ShowUnitWinLose(userId,seatNo,stage,unitGained,totalUnit);
			
			if(i>0) gainStr += "; ";
			gainStr += string.Format("{0},<color='white'>({1})</color>",getColorName(userId),unitGained);
		}
		
		Controller.AddStateLog(string.Format("<color='white'>{0}:</color>{1}", ChineseGameLogic.getShowdownStageName(stage), gainStr));
	}

	/// <summary>
	/// Handles single and all-player scoops with the same unit display and log format as the other
	/// stage handlers.
	/// </summary>
	void handleScoop(ChineseGameLogic.ShowdownStage stage,ISFSArray stageDatas){
		string gainStr = string.Empty;
		
		for(int i=0;i<stageDatas.Count;++i){
			ISFSObject stageData = stageDatas.GetSFSObject(i);
			// inner seat status and sit the player
			string userId = stageData.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(stageData.GetUnstableNumberInt32("seatNo"));
			double winLose = stageData.GetUnstableNumber("winLose");
			double unitGained = stageData.GetUnstableNumber("unitGained");
			double isScooped = stageData.GetUnstableNumber("isScooped");
			double totalUnit = stageData.GetUnstableNumber("totalUnit");
			
			Controller.ShowUnitWinLose(userId,seatNo,stage,unitGained,totalUnit);
			
			if(i>0) gainStr += "; ";
			gainStr += string.Format("{0},<color='white'>({1})</color>",getColorName(userId),unitGained);
		}
		
		Controller.AddStateLog(string.Format("<color='white'>{0}:</color>{1}", ChineseGameLogic.getShowdownStageName(stage), gainStr));
	}
	
	/// <summary>
	/// Response to SendAutoFill: the server's arrangement is pushed into the card view with
	/// AutoFillCards; the seat and user are read but only the cards are used.
	/// </summary>
	void OnSortCards(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			int[] cardCodes = data.GetArrayInt32("cards");

			View.CardView.AutoFillCards(ConvertCardFromCodes(cardCodes).ToList());
		}
	}
	
	/// <summary>
	/// Clears any status shown at the seat before applying the ready flag, so the seat ends up
	/// showing only the new state.
	/// </summary>
	void OnReady(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			bool isReady = data.GetBool("isReady");

			Controller.HideStatus(seatNo);
			Controller.SetReady(seatNo, isReady);
		}
	}
	
	/// <summary>
	/// Confirms a player's submitted arrangement: the card view is closed, the seat is marked ready
	/// and mis-set, the cards are shown with rank labels and a shuffle sound plays.
	/// </summary>
	void OnApplyCards(SFSObject sfsObject) {
		
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			bool isMisSet = data.GetBool("isMisSet");
			int[] cardCodes = data.GetArrayInt32("cards");
			string specialRank = data.GetUtfString("specialRank");
			ISFSArray ranks = data.GetSFSArray("ranks");
			List<string> ranksText = new List<string>();
			
			// The ranks array is expected here; unlike OnGetInfo there is no empty fallback.
			for(int i=0;i<ranks.Count;++i){
				ISFSObject sObject = ranks.GetSFSObject(i);
				int type = sObject.GetUnstableNumberInt32("type");
				string rankName = sObject.GetUtfString("name");
				int[] cardcodes = sObject.GetArrayInt32("cards");
				
				if(isMisSet){
					rankName = "P_WRONG";
				}
				
				ranksText.Add(rankName);
			}
			
			// hide card view			
			Controller.HideCardView();
			Controller.SetReady(seatNo,true);
			Controller.SetMisSet(seatNo,isMisSet);
			Controller.ShowCards(userId, seatNo, ConvertCardFromCodes(cardCodes).ToList(), ranksText,specialRank);

			DWSoundLoader.PlaySound("shuffle");
		}
	}
	
	/// <summary>
	/// Resends a hand to the card view, for example after the local player resets their
	/// arrangement; only the cards are used.
	/// </summary>
	void OnResetCards(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			string userId = data.GetUtfString("user");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			int[] cardCodes = data.GetArrayInt32("cards");

			Controller.ShowCardView(ConvertCardFromCodes(cardCodes).ToList());
		}
	}

	/// <summary>
	/// Emoticon codes have the form type_index, so "x_3" gives type "x" and index "3"; a code with
	/// no underscore makes index 1 out of range and throws.
	/// </summary>
	void OnEmoticon(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			string userId = data.GetUtfString("userId");
			string nickName = data.GetUtfString("nickName");
			string emo = data.GetUtfString("emo");				
			string emotionType = emo.Split('_')[0];
			string emotionIndex = emo.Split('_')[1];
			
			Controller.ShowEmoticon(seatNo, emotionType, emotionIndex);
		}
	}

	/// <summary>
	/// Shows the message as a bubble at the seat and also appends it to the chat log by user id.
	/// </summary>
	void OnChatMessage(SFSObject sfsObject) {

		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			string userId = data.GetUtfString("userId");
			string nickName = data.GetUtfString("nickName");
			string message = data.GetUtfString("message");				
			Controller.ShowChatMessage(seatNo, message);
			Controller.AddChat(userId, message);
		}
	}

	/// <summary>
	/// Only runningText is passed on to the controller.
	/// </summary>
	void OnRunningText(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			string roomName = data.GetUtfString("runningText");
			string message = data.GetUtfString("globalNews");
			Controller.UpdateRunningText(roomName);
		}
	}

	#endregion

	#region Send Request Functions

	// Join Room Completed
	public void Joined () {
		if (!IsValid) return;
		Send(SmartFox2XRequest.Create ("g_getinfo"));
	}

	// Request Take Sit
	public void SendTakeSeat (int seatNo) {
		if (!IsValid) return;
		// Client seats are zero-based, so clicking seat 0 requests server seat 1.
		Send(SmartFox2XRequest.Create ("g_sit", new SFSObject().Append ("seatNo", ConvertClientToServerSeatNo (seatNo))));
	}

	/// <summary>
	/// Refuses to stand while the local player is in a hand, showing the same notice as BackToScene
	/// and cancelling the exit request.
	/// </summary>
	public void SendStandUp () {
		if (!IsValid) return;
		if (Controller.Model.IsMePlaying) {
			UIManage.ShowMessageDialog (string.Empty,
				DWLocalizationManager.GetString ("STAND_UP_PLAYING_NOTIFY"),
				UIMessageDialogActionStyle.Ok, delegate (UIMessageDialogAction action) {					
					Controller.CancelRequestExit();
				}, null, "General");
		} else{
			Send (SmartFox2XRequest.Create ("g_standup", new SFSObject()));
		}
	}

	public void SendBet (int betAmount) {
		// Bet amount goes out as an int.
		Send (SmartFox2XRequest.Create ("g_bet", new SFSObject().Append("betAmount",betAmount))); 
	}

	// Send Chat Message
	public void SendChat (string message) {
		Send (SmartFox2XRequest.Create ("g_chat", new SFSObject().Append ("message", message)));
	}

	/// Send Emoticon 
	public void SendEmoticon (string emo) {
		Send (SmartFox2XRequest.Create ("g_emoji", new SFSObject().Append ("emo", emo)));
	}

	// Send Apply Cards
	public void SendApplyCards(List<STCardData> datas, bool isNatural) {
		// Cards are sent as server codes in list order; the natural flag tells the server whether
		// the player claims the special hand.
		Send (SmartFox2XRequest.Create ("g_applycards", new SFSObject().Append ("cards", ConvertCodeFromCards(datas)).Append ("natural", isNatural)));
	}

	/// <summary>
	/// Sends a draft arrangement; OnPreApplyCards answers with whether it would be a mis-set.
	/// </summary>
	public void SendPreApplyCards(List<STCardData> datas) {
		Send (SmartFox2XRequest.Create ("g_preapplycards", new SFSObject().Append ("cards", ConvertCodeFromCards(datas))));
	}

	// Request Fill Cards
	public void SendAutoFill() {
		Send (SmartFox2XRequest.Create ("g_sortcards", new SFSObject()));
	}

	// Room List received
	void OnGetRoomList(ISFSObject sfsObject){

		int errorCode = sfsObject.GetUnstableNumberInt32 ("errorCode");
		string errorMessage = sfsObject.GetUtfString ("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject ("data");

		ISFSArray listRoom = data.GetSFSArray ("listRoom");

		this.Controller.View.TableListView.OnLoadResource (listRoom);
	}

	// Join Room By Table Id
	public void OnJoinRoomByTableId(ISFSObject sfsObject){
		
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");

		if (errorCode == 0) {
			SendGetInfo ();

			this.Controller.View.TableListView.Hide ();
		} else {
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok, (UIMessageDialogAction dialogAction) => {
				Controller.BackToScene ("scene_lobby");
			}, null , "General");
		}

		isChangeRoomFlag = false;
		UIManage.HideLoading ();
	}

	// Send GetInfo
	public void SendGetInfo(){
		Send(SmartFox2XRequest.Create ("g_getinfo"));
	}
	// Send Leave Room
	public void SendLeaveRoom(){
		// Leaves whatever room the connector currently reports as active.
		Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
	}
	// Send Join By Room Id
	public void SendJoinRoomById(int _tableId){
		Connector.Send (SmartFox2XRequest.Create ("joinRoomByTableId", new SFSObject().Append ("tableId", _tableId)));
	} 
	// Send Change Room By Room Id
	public void SendChangeRoomById(int _tableId){
		UIManage.ShowLoading (false);
		isChangeRoomFlag = true;
		DWSceneManager.Instance.StartCoroutine (IEChangeRoom(_tableId));
	}

	/// <summary>
	/// Leaves, waits one second, then joins the new table; the pause gives the leave time to be
	/// handled before the join request is sent.
	/// </summary>
	IEnumerator IEChangeRoom(int _tableId){
		SendLeaveRoom ();
		yield return new WaitForSeconds (1f);
		SendJoinRoomById (_tableId);
	}

	// Request Room List
	public void SendRequestListRoom(){
		Send (SmartFox2XRequest.Create ("g_getroomlist", new SFSObject ()));
	}

	/// <summary>
	/// Starts the swap countdown on both the room timer and the swap view.
	/// </summary>
	void OnStartSwapCard(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			// start Swap timer
			int remainTime = (int)data.GetUnstableNumberInt64("time");
			View.RoomView.StartTimer(remainTime);
			View.SwapView.StartTimer(remainTime);
		}
	}

	/// <summary>
	/// Records each player's swap choice at their seat; only the local player's swap view is
	/// closed.
	/// </summary>
	void OnRequestSwapCard(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			bool isSwapCard = data.GetBool("isSwapCard");

			// set the status of the swap
			Controller.SetSwapCardStatus(userId, seatNo, isSwapCard);

			// if it's me
			if(Controller.IsMe(userId)){
				// hide the swapping view
				View.SwapView.Hide();
			}
		}
	}

	/// <summary>
	/// Opens the swap view with the cards offered to the local player.
	/// </summary>
	void OnDealSwapHole(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			int[] cardCodes = data.GetArrayInt32("cards");

			// show swaps view
			Controller.View.SwapView.Show(ConvertCardFromCodes(cardCodes).ToList());
		}
	}

	/// <summary>
	/// Closes the swap phase; the timers stop whether or not a swap happened.
	/// </summary>
	void OnEndSwapCard(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			bool hasSwapPhrase = data.GetBool("hasSwapPhrase");
			ISFSArray swapCandidates = data.GetSFSArray("swapCandidates");

			// capture swap cards
			List<string> candidatesByUser = new List<string>();
			List<int> candidatesBySwapCount = new List<int>();

			// Builds two parallel arrays in which the same index refers to the same candidate, one
			// for user ids and one for swap counts, and hands them to SwapCards. Example: entries
			// (A,1) and (B,2) give users [A,B] and counts [1,2].
			if(hasSwapPhrase){
				for(int i=0;i<swapCandidates.Count;++i){
					ISFSObject sfsobj = swapCandidates.GetSFSObject(i);

					string userId = sfsobj.GetUtfString("userId");
					int seatNo = ConvertServerToClientSeatNo(sfsobj.GetUnstableNumberInt32("seatNo"));
					
					candidatesByUser.Add(userId);
					
					int swapCount = sfsobj.GetUnstableNumberInt32("swapCount");
					candidatesBySwapCount.Add(swapCount);
				}

				// swap cards
				Controller.SwapCards(candidatesByUser.ToArray(),candidatesBySwapCount.ToArray());
			}

			// end Swap timer
			View.RoomView.StopTimer();
			View.SwapView.StopTimer();
		}
	}

	/// <summary>
	/// Starts the arrangement countdown and clears the status shown on every seat view.
	/// </summary>
	void OnStartTurn(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			// start 5 cards dealing timer
			int remainTime = data.GetUnstableNumberInt32("time");
			View.RoomView.StartTimer(remainTime);

			foreach(ChineseSeatView seatView in View.Seats){
				seatView.HideStatus();
			}
		}
	}

	/// <summary>
	/// Passes the scooping and scooped users with their unit totals to the controller; the
	/// converted seat numbers are not used.
	/// </summary>
	void OnScoop(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			string fromUserId = data.GetUtfString("fromUserId");
			int fromSeatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("fromSeatNo"));
			string toUserId = data.GetUtfString("toUserId");
			int toSeatNo= ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("toSeatNo"));
			int fromTotalUnit = data.GetUnstableNumberInt32("fromTotalUnit");
			int toTotalUnit = data.GetUnstableNumberInt32("toTotalUnit");

			Controller.Scoop(fromUserId,toUserId,fromTotalUnit,toTotalUnit);
		}
	}

	public void RequestSwapCards(bool isSwapCard, List<STCardData> cards) {
		// Sends the swap decision together with the chosen cards as server codes.
		Connector.Send (SmartFox2XRequest.Create ("g_requestswapcard", new SFSObject().Append ("isSwapCard", isSwapCard).Append("cards", ConvertCodeFromCards(cards))));
	}

	/// <summary>
	/// Balance is added here only for other users; the local user's balance is not changed by this
	/// handler. The winner display and a log line with the prize are shown for everyone.
	/// </summary>
	void OnWinJackpot(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			string userId = data.GetUtfString("user");
			string hand = data.GetUtfString("prizeName");
			double prize = data.GetUnstableNumber("jackpot");
			int type = data.GetUnstableNumberInt32("prizeType");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));

			if(userId != DWGlobal.Instance.UserId){
				Controller.AddBalance(userId,seatNo,prize);
			}

			Controller.ShowJackpotWinner(userId,seatNo,prize,type,hand);
			Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName (userId), DWLocalizationManager.GetString("LOG_WIN_JACKPOT"), prize));
		}
	}

	/// <summary>
	/// Deducts the jackpot purchase from the buyer's seat balance, then shows the purchase and logs
	/// it.
	/// </summary>
	void OnBuyJackpot(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			string userId = data.GetUtfString("userId");
			int seatNo = ConvertServerToClientSeatNo(data.GetUnstableNumberInt32("seatNo"));
			int amount = data.GetUnstableNumberInt32("amount");

			Controller.AddBalance(userId,seatNo,-amount);
			Controller.ShowBoughtJackpot(userId,seatNo,amount);
			Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName (userId), DWLocalizationManager.GetString("LOG_BUY_JACKPOT"), amount));
		}
	}

	/// <summary>
	/// Updates the shared jackpot total.
	/// </summary>
	void OnUpdateGlobalJackPot(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			double globalJackpot = data.GetUnstableNumber("globalJackpot");

			Controller.UpdateGlobalJackpot(globalJackpot);
		}
	}

	/// <summary>
	/// isBuy and amount go out together; amount is an int.
	/// </summary>
	public void SendBuyJackpot (bool isBuy,int buyAmount) {
		if (!IsValid) return;
		Send (SmartFox2XRequest.Create ("g_buyjackpot", new SFSObject().Append("isBuy",isBuy).Append("amount",buyAmount))); 
	}

	/// <summary>
	/// Stores how long until the next hand, minus two seconds: a remainNewHandTime of 10 becomes 8.
	/// OnTakeSit and OnFinishHand read this value for their countdowns, and OnStartHand resets it
	/// to 0.
	/// </summary>
	void OnNewGameNotify(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			float remainTime = data.GetUnstableNumberFloat("remainNewHandTime");

			Controller.SetPrepareStartTime(remainTime - 2);
		}
	}

	/// <summary>
	/// Feedback on a draft arrangement: a mis-set shows the localized "P_WRONG" status with false,
	/// otherwise the status is cleared with true.
	/// </summary>
	void OnPreApplyCards(SFSObject sfsObject) {
		int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
		string errorMessage = sfsObject.GetUtfString("errorMessage");
		ISFSObject data = sfsObject.GetSFSObject("data");
		
		if (errorCode != 0) {
			UIManage.IsLoadingModelVisible = false;
			UIManage.HideLoading();
			
			UIManage.ShowMessageDialog(string.Empty, 
				DWLocalizationManager.GetString(errorMessage),
				UIMessageDialogActionStyle.Ok,null,null,"General");
		} else {
			bool isMisSet = data.GetBool("isMisSet");

			if(isMisSet)
				View.CardView.SetStatus(DWLocalizationManager.GetString("P_WRONG"), false);
			else 
				View.CardView.SetStatus (string.Empty, true);
		}
	}

	#endregion



	#region Converter

	/// <summary>
	/// Decodes a server card code: the part below 100000 is the rank and the quotient by 100000 is
	/// the suit. Example: 300014 gives rank 14, an ace, and suit 3, spades. Code 0 means no card
	/// and returns null, and any rank outside 1 to 14 or suit outside 1 to 4 logs a warning and
	/// also returns null.
	/// </summary>
	static STCardData ConvertCardFromCode(int code) {
		if (code == 0)
			return null;

		bool err = false;


		int rankCode = code % 100000;
		// code/100000 is already integer division, so FloorToInt only converts the result;
		// negative codes give a suit that fails the switch below.
		int suitCode = Mathf.FloorToInt(code/100000);
		STCardRank rankData = STCardRank.ACE;
		STCardSuit suitData = STCardSuit.HEARTS;

		switch(rankCode){
			case 1 : 
			// Both 1 and 14 decode to ace, so either form from the server is accepted.
			case 14 : rankData = STCardRank.ACE; break;
			case 2 : rankData = STCardRank.TWO; break;
			case 3 : rankData = STCardRank.THREE; break;
			case 4 : rankData = STCardRank.FOUR; break;
			case 5 : rankData = STCardRank.FIVE; break;
			case 6 : rankData = STCardRank.SIX; break;
			case 7 : rankData = STCardRank.SEVEN; break;
			case 8 : rankData = STCardRank.EIGHT; break;
			case 9 : rankData = STCardRank.NINE; break;
			case 10 : rankData = STCardRank.TEN; break;
			case 11 : rankData = STCardRank.JACK; break;
			case 12 : rankData = STCardRank.QUEEN; break;
			case 13 : rankData = STCardRank.KING; break;
			default : 
				DW.WarnFormat("Failed rankCode {0} of {1}", rankCode, code);
				err = true;
				break;
		}

			
		switch(suitCode){
			case 1 : suitData = STCardSuit.DIAMONDS; break;
			case 2 : suitData = STCardSuit.HEARTS; break;
			case 3 : suitData = STCardSuit.SPADES; break;
			case 4 : suitData = STCardSuit.CLUBS; break;
			default : 
				DW.WarnFormat("Failed suit {0} of {1}", suitCode, code);
				err = true;
				break;
		}

		if (err)
			return null;

		return new STCardData() {
			rank = rankData,
			suit = suitData
		};
	}
	
	/// <summary>
	/// Keeps positions: every code maps to the card at the same index, with null where a code is 0
	/// or invalid.
	/// </summary>
	static STCardData[] ConvertCardFromCodes(int[] codes) {
		
		STCardData[] cards = new STCardData[codes.Length];
		for (int i = 0; i < codes.Length; i++) {
			cards[i] = ConvertCardFromCode(codes[i]);
		}
		return cards;
	}
	
	/// <summary>
	/// Encodes a card as suit digit, then "000", then a two-digit rank. Example: spades with a rank
	/// value of 7 gives "3"+"000"+"07", that is 300007, which ConvertCardFromCode reads back as
	/// rank 7, suit 3. Diamonds, spades and clubs are mapped to 1, 3 and 4; any other suit uses the
	/// enum's own value.
	/// </summary>
	static int ConvertCodeFromCard(STCardData card) {
		
		int s = card.suit == STCardSuit.DIAMONDS ? 1 : card.suit == STCardSuit.SPADES ? 3 : card.suit == STCardSuit.CLUBS ? 4 : (int)card.suit;
		int c = (int)card.rank;
		// A rank value of 1 is sent as 14, the high-ace form; it still decodes to ace.
		if (c == 1) c = 14;
		string strS = s.ToString();
		string zero = "000";
		// Padding to two digits keeps the rank in the last two places, so the quotient by 100000
		// still yields only the suit.
		string strC = (c >= 10) ? c.ToString() : "0" + c.ToString();
		return Convert.ToInt32(strS + zero + strC);
	}

	/// <summary>
	/// Encodes in list order; a null card in the list makes ConvertCodeFromCard throw when it reads
	/// the suit.
	/// </summary>
	public static int[] ConvertCodeFromCards(List<STCardData> cards) {
		
		int[] cardCodes = new int[cards.Count];
		for (int i = 0; i < cards.Count; ++i) {
			cardCodes[i] = ConvertCodeFromCard(cards[i]);
		}
		return cardCodes;
	}
	
	/// <summary>
	/// 13 identical cards used as face-down placeholders by OnDealCards; the values are never shown
	/// as real cards.
	/// </summary>
	public static List<STCardData> CreateDummyHand() {
		List<STCardData> cards = new List<STCardData>();
		
		for (int i = 0; i < 13; ++i) {
			STCardData card = new STCardData();
			card.suit = STCardSuit.SPADES;
			card.rank = STCardRank.ACE;
			cards.Add(card);
		}
		return cards;
	}

	/// <summary>
	/// Server seats start at 1 and client seats at 0.
	/// </summary>
	int ConvertServerToClientSeatNo(int seatNo){
		return seatNo - 1;
	}

	int ConvertClientToServerSeatNo(int seatNo){
		return seatNo + 1;
	}
	/// <summary>
	/// Wraps the user id in a rich-text color tag chosen by client seat 0 to 7; a user with no
	/// seat, or with any other seat number, gets white.
	/// </summary>
	public String getColorName (string userId) {
		ChineseSeatModel seat = Model.GetSeatByUserId(userId);
		string color = "#FFFFFF";

		if (seat != null) {
			switch (seat.seatNo) {
			case 0: color = "#FA0B0B"; break;
			case 1: color = "#0BFA21"; break;
			case 2: color = "#0B8DFA"; break;
			case 3: color = "#FAF30B"; break;
			case 4: color = "#FA8D0B"; break;
			case 5: color = "#9051F9"; break;
			case 6: color = "#F60BFA"; break;
			case 7: color = "#6CA4B3"; break;
			}
		}

		return "<color=" + color + ">" + userId + "</color>";
	}

	/// <summary>
	/// Joins the cards' text forms, each followed by a space, and inserts a line break before the
	/// 4th and 9th card, so 13 cards come out as lines of 3, 5 and 5. A null array gives an empty
	/// string.
	/// </summary>
	public string ConvertCardsToString(STCardData[] cards){
		if(cards==null || cards.Length<0){
			return string.Empty;
		}

		string cardsStr = string.Empty;
		int row = 0;
		foreach(STCardData card in cards){
			if(row==3 || row == 8) cardsStr+="\n";
			cardsStr += DW.Utils.ConvertSTCardDataToString(card) + " ";
			++row;
		}
		return cardsStr;
	}

	#endregion
}

}
