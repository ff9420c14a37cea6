/*
 * Links a Ceme table to a SmartFox 1X server extension. It sends seat, bet, card, jackpot and exit
 * requests as JSON and turns the extension's JSON replies into calls on the shared
 * CemeGameController, reading Model and View through it. Apart from limitRoom, incoming commands
 * are ignored until a getCondition reply has been handled, because that reply selects the seat
 * mapping every later seat conversion depends on. Server ids are one-based slot numbers, while the
 * controller uses local seat indices; ConvertSeatNo and _GetNetworkSeatId translate between them
 * through SeatNoMapping. Round counters are reset by newCondition and gameStarted and changed by
 * the win handlers.
 */
using Valvanix.Controller.Games.Ceme.Controller;
using Valvanix.Controller.Games.Ceme.Model;
using Valvanix.Controller.Games.Ceme.View;
using Valvanix.Manager;
using DG.Tweening;
using LitJson;
using SmartFox;
using SmartFox.V1X;
using SmartFoxClientAPI;
using SmartFoxClientAPI.Data;
using Ralnerex.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Frameworks.Casino.DominoCard;
using com.kleberswf.lib.core;

namespace Valvanix.Controller.Games.Ceme.Network
{
	public class CemeGameNetworkSFS1X : SmartFoxController, CemeGameNetworkInterface
	{
		public CemeGameController Controller { get; private set;}
		public CemeGameModel Model { get { return Controller.Model; } }
		public CemeGameView View { get { return Controller.View; } }

		/// <summary>
		/// Extension that every extension request built in this class is addressed to.
		/// </summary>
		private const string EXTENSION_NAME = "bandarbet";
		/// <summary>
		/// Seconds RequestExitToLobby waits, measured against Time.fixedTime, before it forces the
		/// lobby scene itself.
		/// </summary>
		private const float REQUEST_TIME_OUT = 15f;

		/// <summary>
		/// Set by the first successful JoinRoom callback; once it is true, any further JoinRoom
		/// callback sends the client back to the lobby.
		/// </summary>
		private bool isGame = false;
		/// <summary>
		/// Gate checked in OnExtensionResponse: false until OnGetInfo completes, and set back to
		/// false by Joined.
		/// </summary>
		private bool isGameStarted = false;
		/// <summary>
		/// Nothing in this class clears this flag, so one instance builds its table from at most
		/// one getCondition reply.
		/// </summary>
		private bool isGotInfoAlready = false;//PENTING! getCondition bisa diterima lebih dari sekali. Pokoknya di kasih supaya ga dilanjutin kalo bukan dari listener
		/// <summary>
		/// True once the server confirms the local user's bet; while it is true, bet countdown
		/// ticks update the timer without reopening the bet view.
		/// </summary>
		private bool isDoneBetting = false;
		/// <summary>
		/// Scene to return to after leaving; BackToScene stores it so OnUserLeaveRoom and
		/// OnLeaverResponse go to the same target.
		/// </summary>
		private string backScene = DWSceneManager.SCENE_LOBBY;
		/// <summary>
		/// Dealer's net result for the round: player wins subtract from it, dealer wins add to it.
		/// It is shown at the dealer seat when totalPlayer drops to 1 or below.
		/// </summary>
		private double dealerWinLoseAmount = 0;
		private double feeRate = 0.05f;
		/// <summary>
		/// Players counted into the round by OnGetInfo or OnGameStart; reduced by one per
		/// settlement. Also used as the multiplier base in OnDealHole.
		/// </summary>
		private int totalPlayer = 0;
		/// <summary>
		/// Active table from local seat index to zero-based server slot. It is null until
		/// SetSeatNoMapping runs from OnGetInfo.
		/// </summary>
		int[] SeatNoMapping;
		/// <summary>
		/// Mappings keyed by table size. With 8 seats, local seat 0 reads server slot 3 and local
		/// seat 3 reads slot 2. With 6 seats, local seat 3 reads slot 5, and slots 0 and 4 have no
		/// local seat.
		/// </summary>
		Dictionary<int, int[]> _SeatNoMapping = new Dictionary<int, int[]>
		{
			{ 8, new int[]{3, 0, 1, 2, 4, 5, 6, 7} },
			{ 6, new int[]{3, 1, 2, 5, 6, 7} },
		};

		/// <summary>
		/// Handlers are attached to the base Connector at construction, before Joined sends any
		/// request.
		/// </summary>
		public CemeGameNetworkSFS1X(CemeGameController controller) : base(SFSInterface.SFS1X)
		{
			this.Controller = controller;
			SubscribeEvents (Connector);
		}

		/// <summary>
		/// Starts the table handshake: sends userExist with the session cookie, then userJoin with
		/// the user id, then asks for the running text.
		/// </summary>
		public void Joined()
		{
			// Closing the gate here means replies are ignored again until the next getCondition is
			// handled; limitRoom still acts.
			isGameStarted = false;
			Connector.Send (SmartFox1XRequest.AsJson (EXTENSION_NAME, "userExist", SmartFoxDataExtension1X.Put(new Hashtable(), "sessionid", DWGlobal.Instance.Cookie)));
			Connector.Send (SmartFox1XRequest.AsJson (EXTENSION_NAME, "userJoin", SmartFoxDataExtension1X.Put(new Hashtable(), "name", DWGlobal.Instance.UserId)));

			RequestRunningText();
		}

		#region Network

		/// <summary>
		/// Both extension events are wired; commands are dispatched from the JSON overload of
		/// OnExtensionResponse.
		/// </summary>
		protected override void SubscribeEvents (SmartfoxConnector connector)
		{
			connector.On1XJSONExtensionResponse += OnExtensionResponse;
			connector.On1XObjectExtensionResponse += OnExtensionResponse;
			connector.OnConnectionLost += OnConnectionLost;
			connector.OnUserLeaveRoom += OnUserLeaveRoom;
			connector.OnPublicMessage += OnPublicMessage;
			connector.OnJoinRoom += JoinRoom;
		}

		/// <summary>
		/// Removes exactly the handlers SubscribeEvents added, so this instance stops receiving
		/// connector events.
		/// </summary>
		protected override void UnSubscribeEvents (SmartfoxConnector connector)
		{
			connector.On1XJSONExtensionResponse -= OnExtensionResponse;
			connector.On1XObjectExtensionResponse -= OnExtensionResponse;
			connector.OnConnectionLost -= OnConnectionLost;
			connector.OnUserLeaveRoom -= OnUserLeaveRoom;
			connector.OnPublicMessage -= OnPublicMessage;
			connector.OnJoinRoom -= JoinRoom;
		}

		private void OnExtensionResponse(SFSObject sfsObject)
		{
		}

		/// <summary>
		/// Reads the _cmd field from the reply and routes the reply to the matching handler.
		/// </summary>
		private void OnExtensionResponse(JsonData jsonData)
		{
			if (jsonData == null)
				return;

			DW.Log (string.Format ("OnExtensionResponse, cmd: {0}, data: \n{1} ", SmartFoxDataExtension1X.GetString (jsonData, "_cmd"), jsonData.ToJson ()));

			string cmd  = SmartFoxDataExtension1X.GetString (jsonData, "_cmd");

			// A limitRoom reply before the table is set up sends the client to the lobby; the next
			// check then drops it.
			if (!isGameStarted && cmd.Equals ("limitRoom"))
				Controller.BackToScene (DWSceneManager.SCENE_LOBBY);

			// Before OnGetInfo has run, everything except getCondition stops here. Most handlers
			// index SeatNoMapping, which is still null at that point.
			if (!isGameStarted && !cmd.Equals ("getCondition"))
				return;

			switch (cmd)
			{
			case "getCondition":
				OnGetInfo (jsonData);
				break;
			case "newCondition":
				OnClearGame (jsonData);
				break;
			case "gameStarted":
				OnGameStart (jsonData);
				break;
			// Case labels must match the server's command strings character for character,
			// including their spelling.
			case "roomCounDount":
				OnBetCountdown (jsonData);
				break;
			case "piritCounDount":
				OnOpenCardCountdown (jsonData);
				break;
			case "raise":
				OnBet (jsonData);
				break;
			case "setFirst3Card":
				OnDealHole (jsonData);
				break;
			case "showCard":
				OnOpenCard (jsonData);
				break;
			case "winCondition":
				OnShowAllCard (jsonData);
				break;
			case "winningPlayer":
				OnPlayerWin (jsonData);
				break;
			case "winningBandar":
				OnDealerWin (jsonData);
				break;
			case "setPlayerInGame":
				OnTakeSit (jsonData);
				break;
			case "setStandUpPlayer":
				OnStandUp (jsonData);
				break;
			case "leaverResponse":
				OnLeaverResponse (jsonData);
				break;
			case "chipBandar":
				OnUpdateBalance (jsonData);
				break;
			case "jackpotWinnerAnimation":
				OnJackPotWinner (jsonData);
				break;
			case "updateJackpotAmout":
				OnUpdateGlobalJackpot (jsonData);
				break;
			case "notSufficient":
				OnNotSufficient (jsonData);
				break;
			case "runningText":
				OnRunningText (jsonData);
				break;
			case "setLog":
				OnSetLog (jsonData);
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Does nothing when the base reports this controller as no longer valid. Otherwise it
		/// shows the localized disconnect dialog and leaves for the lobby when OK is pressed.
		/// </summary>
		private void OnConnectionLost (string reason)
		{
			if (!IsValid) return;
			Log (string.Format ("OnConnectionLost: reason={0}", reason));
			UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("messdc"), UIMessageDialogActionStyle.Ok, 
				(action) => 
				{
					// Clearing the exit flag first ends any running RequestExitToLobby loop, so
					// that loop does not force a second scene change.
					Controller.IsExitToLobbyRunning = false;
					Controller.BackToScene(DWSceneManager.SCENE_LOBBY);
				});
		}

		/// <summary>
		/// Navigation happens only when the local user is the one leaving; the target is backScene,
		/// as last set by BackToScene.
		/// </summary>
		private void OnUserLeaveRoom (int roomId, string user, bool isMe)
		{
			if (!IsValid)
				return;

			DW.Log (string.Format("OnUserLeaveRoom: cmd={0}, data={1}", user, isMe));
			if (isMe) 	
			{
				Controller.IsExitToLobbyRunning = false;
				Controller.BackToScene(backScene);
			}
		}

		/// <summary>
		/// The first successful join marks the instance as in a game, and a failed first join shows
		/// the disconnect dialog. Any join callback after that returns to the lobby.
		/// </summary>
		void JoinRoom(bool success, string error, int errorCode, int roomId)
		{
			if (!IsValid)
				return;

			if (!isGame) 
			{
				if (success) 
				{
					isGame = true;
				} 
				else 
				{
					UIManage.ShowMessageDialog (string.Empty, DWLocalizationManager.GetString ("messdc"), 
						UIMessageDialogActionStyle.Ok, 
						(action) => 
						{
							Controller.BackToScene(DWSceneManager.SCENE_LOBBY);
						});
				}
			} 
			else 
			{
				Controller.BackToScene(DWSceneManager.SCENE_LOBBY);
			}

		}
		#endregion

		/// <summary>
		/// Skipped while the connector is connecting, disconnected or changing server. Otherwise
		/// sends cekUserData and cekGlobalJackpotMoney, each with its command name repeated as
		/// _cmd.
		/// </summary>
		public void Ping()
		{
			if (Connector.IsConnecting || !Connector.IsConnected || Connector.IsChangingServer) return;

			Connector.Send (SmartFox1XRequest.AsObject(EXTENSION_NAME, "cekUserData", SmartFoxDataExtension1X.Put(new Hashtable(), "_cmd", "cekUserData")));
			Connector.Send (SmartFox1XRequest.AsObject(EXTENSION_NAME, "cekGlobalJackpotMoney", SmartFoxDataExtension1X.Put(new Hashtable(), "_cmd", "cekGlobalJackpotMoney")));
		}

		/// <summary>
		/// Rebuilds the whole table from a getCondition snapshot. It sets the seat mapping and
		/// resets the view and room info. It then walks each local seat, reading that player's
		/// name, cash, bet and card codes from the server slot the mapping gives.
		/// </summary>
		void OnGetInfo(JsonData jsonData)
		{
			if (isGotInfoAlready)
				return;
			isGotInfoAlready = true;

			isDoneBetting = false;

			int minBuyIn 		= SmartFoxDataExtension1X.GetUnstableNumberInt32 (jsonData, "minBuyIn");
			int maxBuyIn	 	= SmartFoxDataExtension1X.GetUnstableNumberInt32 (jsonData, "maxBuyIn");
			int maxPlayer	 	= SmartFoxDataExtension1X.GetUnstableNumberInt32 (jsonData, "maxUser");

			// Must run before the seat loop below, and before any later handler, since all of them
			// index SeatNoMapping.
			SetSeatNoMapping(maxPlayer);

			JsonData 	playerNames 				= jsonData ["playerName"];
			JsonData 	playerCash 				= jsonData ["playerCash"];
			JsonData 	playerBets 				= jsonData ["playerBet"];
			JsonData 	playerCardsKiu1 		= jsonData ["playerKiu1"];
			JsonData 	playerCardsKiu2 		= jsonData ["playerKiu2"];
			JsonData 	playerCardsCak1 		= jsonData ["playerCak1"];

			string roomName = DWGlobal.Instance.Table.TableName;
			// Title is the upper-cased table name, with the minimum and maximum buy-in on a yellow
			// second line.
			string roomTitle = string.Format ("{0}\n<color=yellow>{1}/{2}</color>", roomName.ToUpper(), DWUtils.ConvertToCurrencyWithoutFloating(minBuyIn), DW.Utils.ConvertToCurrencyWithoutFloating(maxBuyIn));

			Controller.ApplyLayouts (maxPlayer);
			Controller.ClearView ();
			Controller.UpdateRoomTitle (roomTitle);
			Controller.UpdateRoomInfo (roomName, maxPlayer, minBuyIn, maxBuyIn);
			Controller.UpdateUserInfo (DWGlobal.Instance.UserId, DWGlobal.Instance.CurrencyInfo.Balance);
			Controller.UpdateDealer (0);

			View.RoomView.btnEmoticon.interactable = false;

			// Jackpot payout values are fixed here, not read from the reply.
			double [] jp1s = new double[]{6666, 200, 50, 50};
			double [] jp10s = new double[]{100, 500, 1000};

			// Example with 6 seats: i = 1 reads slot 1, while i = 3 reads slot 5, so the view
			// index and the server slot can differ.
			for(int i = 0; i < SeatNoMapping.Length; i++)
			{
				int 	serverSeat 		= SeatNoMapping [i];
				int 	index 			= i;
				string 	name 			= SmartFoxDataExtension1X.GetString (playerNames, serverSeat);
				double 	cash 		= SmartFoxDataExtension1X.GetUnstableNumber (playerCash, serverSeat);
				int 	bet 			= SmartFoxDataExtension1X.GetUnstableNumberInt32 (playerBets, serverSeat);
				int 	cardKiu1 		= SmartFoxDataExtension1X.GetUnstableNumberInt32 (playerCardsKiu1, serverSeat);
				int 	cardKiu2 		= SmartFoxDataExtension1X.GetUnstableNumberInt32 (playerCardsKiu2, serverSeat);
				int 	cardCak 		= SmartFoxDataExtension1X.GetUnstableNumberInt32 (playerCardsCak1, serverSeat);

				DominoCardData 	card1 		= ConvertCardFromCode (cardKiu1);
				DominoCardData 	card2 		= ConvertCardFromCode (cardKiu2);
				List<DominoCardData> cards = new List<DominoCardData>();

				// Empty slot: nothing is drawn, and the bet and card codes read above are dropped.
				if(string.IsNullOrEmpty(name)){
					continue;
				}

				if(bet > 0){
					Controller.Bet (name, index, bet);
				}

				// ConvertCardFromCode returns null for code 28. A seat whose two codes are both 28
				// gets an empty list and counts as not playing.
				if (card1 != null)
					cards.Add (card1);
				if (card2 != null)
					cards.Add (card2);
				bool isPlaying = cards.Count > 0;

				Controller.UpdateCards (index, cards);
				Controller.UpdateUserPlaying (name, isPlaying);
				Controller.TakeSit (name, index, DWGlobal.GetAvatarUrl (name), cash, cash);

				// Only seats holding at least one card add to totalPlayer and get their cards and
				// cak value shown.
				if (isPlaying) {
					totalPlayer++;
					Controller.ShowCards (index, cardCak, cards);
				}
			}

			Controller.UpdateJackpotPayouts (jp1s);

			// Opens the gate in OnExtensionResponse; from here on all recognised commands are
			// dispatched.
			isGameStarted = true;

			Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
		}

		/// <summary>
		/// Hides both loading indicators, then shows the localized no_enough_balance text in an OK
		/// dialog.
		/// </summary>
		void OnNotSufficient(JsonData jsonData)
		{
			UIManage.HideInlineLoading ();
			UIManage.HideLoading ();

			string message = "Not enough balance.";
			message = DWLocalizationManager.GetString ("no_enough_balance");

			UIManage.ShowMessageDialog ("Message", message, UIMessageDialogActionStyle.Ok, null);
		}

		/// <summary>
		/// Shows the first non-empty winner name with the gift at the same index, then returns. Any
		/// later names in the array are not shown.
		/// </summary>
		void OnJackPotWinner(JsonData jsonData)
		{
			JsonData winnerJackpotNames = jsonData ["winnerJackpotName"];
			JsonData jackpotGifts 		= jsonData ["jackpotGift"];

			for (int i = 0; i < winnerJackpotNames.Count; i++) {
				if (SmartFoxDataExtension1X.GetString (winnerJackpotNames, i) != "") {
					// The gift is read as a 32-bit integer and widened to double for
					// ShowJackpotWinner.
					double jackpotGift = SmartFoxDataExtension1X.GetUnstableNumberInt32 (jackpotGifts, i);
					string winnerName = SmartFoxDataExtension1X.GetString (winnerJackpotNames, i);
					Controller.ShowJackpotWinner (winnerName, 0, jackpotGift, 0, string.Empty);
					return;
				}

			}
		}

		void OnUpdateGlobalJackpot(JsonData jsonData)
		{
			// The key spelling jackpotAmoutNow must match the server's field name.
			int globalJackpot = SmartFoxDataExtension1X.GetUnstableNumberInt32 (jsonData, "jackpotAmoutNow");
			Controller.UpdateGlobalJackpot (globalJackpot);
		}

		/// <summary>
		/// Seats a player. The server's one-based id is converted to a local seat before the seat
		/// is filled and logged.
		/// </summary>
		void OnTakeSit(JsonData jsonData)
		{
			UIManage.IsLoadingModelVisible = false;

			string name = SmartFoxDataExtension1X.GetString (jsonData, "name");
			int seat = ConvertSeatNo (SmartFoxDataExtension1X.GetUnstableNumberInt32 (jsonData, "id"));
			double cash = SmartFoxDataExtension1X.GetUnstableNumber (jsonData, "cash");

			// Keeps isDoneBetting unless the seated seat is the local user's own seat; in that
			// case it is cleared so the next countdown can open the bet view. Example: with
			// MeSeatNo 2, seat 2 gives false, while seat 4 keeps the old value.
			isDoneBetting = Model.MeSeatNo != seat && isDoneBetting;
			Controller.TakeSit (name, seat, DWGlobal.GetAvatarUrl (name), cash, cash);
			Controller.AddLog (string.Format ("{0} {1}", Controller.GetColorName (name), DWLocalizationManager.GetString("LOG_SIT")));
		}

		/// <summary>
		/// The message carries only the seat id, so the player's name for the log and for StandUp
		/// is taken from the controller's seat model.
		/// </summary>
		void OnStandUp(JsonData jsonData)
		{
			UIManage.IsLoadingModelVisible = false;

			int seat = ConvertSeatNo (SmartFoxDataExtension1X.GetUnstableNumberInt32 (jsonData, "idPlayer"));
			string userId = Controller.GetSeatBySeatNo (seat).userId;

			Controller.AddLog (string.Format ("{0} {1}", Controller.GetColorName (userId), DWLocalizationManager.GetString("LOG_STAND")));

			Controller.StandUp (userId, seat);
		}

		void OnRunningText(JsonData jsonData)
		{
			string message = SmartFoxDataExtension1X.GetString (jsonData, "txtRunningText");

			// An empty or missing text leaves the current running text on screen.
			if (string.IsNullOrEmpty (message))
				return;

			Controller.UpdateRunningText (message);
		}

		/// <summary>
		/// Resets the round counters and the bet flag before the controller clears the hands, so
		/// the next round counts from zero.
		/// </summary>
		void OnClearGame(JsonData jsonData)
		{
			totalPlayer = 0;
			dealerWinLoseAmount = 0;
			isDoneBetting = false;

			Controller.ClearHand ();
		}

		void OnSetLog(JsonData jsonData)
		{
			// The period value from setLog is passed to the controller unchanged.
			int period  = SmartFoxDataExtension1X.GetUnstableNumberInt32 (jsonData, "period");
			Controller.UpdatePeriod (period);

		}

		/// <summary>
		/// Each tick refreshes the timer. Until the local user's bet is confirmed, each tick also
		/// shows the bet view again.
		/// </summary>
		void OnBetCountdown(JsonData jsonData)
		{
			int timer = SmartFoxDataExtension1X.GetUnstableNumberInt32 (jsonData, "roomTimer");

			if(!isDoneBetting)
			{
				Controller.ShowBetView (timer);
			}
			Controller.UpdateTimer (timer);
		}

		/// <summary>
		/// Each piritCounDount tick updates the timer and marks the game as playing.
		/// </summary>
		void OnOpenCardCountdown(JsonData jsonData)
		{
			int timer = SmartFoxDataExtension1X.GetUnstableNumberInt32 (jsonData, "piritTimer");

			Controller.UpdateTimer (timer);
			Controller.UpdateGamePlaying (true);
		}

		/// <summary>
		/// Handles a confirmed bet. idPlayer is one-based, so the bet and user are read at idPlayer
		/// - 1, and the local seat comes from ConvertSeatNo. Example with 8 seats: idPlayer 4 reads
		/// index 3 and maps to local seat 0.
		/// </summary>
		void OnBet(JsonData jsonData)
		{
			UIManage.IsLoadingModelVisible = false;
			
			int idPlayer 		= SmartFoxDataExtension1X.GetUnstableNumberInt32 (jsonData, "idPlayer");
			JsonData betJsonArray = jsonData["playerBet"];
			JsonData userArray   = jsonData ["userInBattle"];
			int bet = SmartFoxDataExtension1X.GetUnstableNumberInt32(betJsonArray, idPlayer - 1);
			string userId = SmartFoxDataExtension1X.GetString(userArray, idPlayer - 1);
			int seatNo = ConvertSeatNo(idPlayer);

			// If the server slot has no name, falls back to whoever the controller has in that
			// seat.
			if (string.IsNullOrEmpty (userId)) {
				userId = Controller.GetSeatBySeatNo (seatNo).userId;
			}

			Controller.Bet (userId, seatNo, bet);

			DWSoundLoader.PlaySound("chips_winner");

			// For the local user, closes the bet view and sets isDoneBetting so later countdown
			// ticks leave it closed.
			if (userId == DWGlobal.Instance.UserId)
			{
				isDoneBetting = true;
				Controller.UpdateLastBet (bet);
				Controller.HideBetView ();
			}

			Controller.AddLog (string.Format ("{0} {1} {2}", Controller.GetColorName (userId), 
				DWLocalizationManager.GetString ("LOG_BET"), bet));

		}

		/// <summary>
		/// Recounts totalPlayer from scratch. Each named server slot is marked as playing, its
		/// local seat is collected for the deal, and any bet already placed is replayed.
		/// </summary>
		void OnGameStart(JsonData jsonData)
		{
			JsonData userArray   = jsonData ["userInBattle"];
			JsonData betJsonArray = jsonData["playerBet"];
			List<int> seats 	= new List<int>();

			dealerWinLoseAmount = 0;
			totalPlayer = 0;

			for (int i = 0; i < SeatNoMapping.Length; i++) {
				int serverId = SeatNoMapping[i];
				int seat = i;
				string userId = SmartFoxDataExtension1X.GetString(userArray, serverId);
				int lastBet = SmartFoxDataExtension1X.GetUnstableNumberInt32(betJsonArray, serverId);

				if(string.IsNullOrEmpty(userId)){
					continue;
				}
				totalPlayer++;
				Controller.UpdateUserPlaying (userId, true);
				seats.Add (seat);

				if (lastBet > 0) {
					Controller.Bet (userId, seat, lastBet);
				}
			}

			// DealCards receives local seat indices in mapping order.
			Controller.DealCards (seats);
			Controller.HideBetView ();
			Controller.AddStateLog (DWLocalizationManager.GetString("LOG_START_GAME"));
		}

		/// <summary>
		/// Shows only the local user's own two cards. It returns when the user has no seat, and
		/// otherwise checks the name in the mapped server slot against the user id.
		/// </summary>
		void OnDealHole(JsonData jsonData)
		{
			JsonData userArray			= jsonData ["userInBattle"];
			JsonData playerCardsKiu1 	= jsonData ["playerKiu1"];
			JsonData playerCardsKiu2 	= jsonData ["playerKiu2"];
			JsonData playerCardsCak1 	= jsonData ["playerCak1"];
			JsonData successBuyJackpot = jsonData ["successBuyJackpot"];

			int seat = Controller.Model.MeSeatNo;
			if (seat < 0)
				return;
			int serverId = SeatNoMapping [seat];
			string user = SmartFoxDataExtension1X.GetString (userArray, serverId);
			int jackpotAmount = SmartFoxDataExtension1X.GetUnstableNumberInt32 (successBuyJackpot, serverId);
			bool isBuyJackpot = jackpotAmount > 0;

			if (user == DWGlobal.Instance.UserId)
			{
				int cardCode1 = SmartFoxDataExtension1X.GetUnstableNumberInt32 (playerCardsKiu1, serverId);
				int cardCode2 = SmartFoxDataExtension1X.GetUnstableNumberInt32 (playerCardsKiu2, serverId);
				int cardCode3 = SmartFoxDataExtension1X.GetUnstableNumberInt32 (playerCardsCak1, serverId);

				DominoCardData 	card1 		= ConvertCardFromCode (cardCode1);
				DominoCardData 	card2 		= ConvertCardFromCode (cardCode2);

				// The card view is opened first and the cards are set one frame later, through a
				// coroutine on the controller's MonoBehaviour.
				Controller.MonoBehaviour.StartCoroutine(ShowCardViewYield (seat, new List<DominoCardData> { card1, card2}));	
				if(isBuyJackpot)
				{
					// When the local user is the dealer, the shown jackpot is multiplied by
					// totalPlayer - 1. Example: amount 100 with totalPlayer 4 shows 300.
					// totalPlayer comes from the preceding gameStarted.
					if (seat == Model.dealerSeatNo) {
						Controller.ShowBoughtJackpot (user, seat, jackpotAmount * (totalPlayer - 1), totalPlayer);
					} else {
						Controller.ShowBoughtJackpot (user, seat, jackpotAmount, totalPlayer);
					}
				}
			} 
		}

		/// <summary>
		/// Reveals one player's two cards and cak value, but only if the controller marks that seat
		/// as playing. If the seat is the local user's own, the local card view is closed.
		/// </summary>
		void OnOpenCard(JsonData jsonData)
		{
			int 				playerNetworkId = SmartFoxDataExtension1X.GetUnstableNumberInt32 (jsonData, "idPlayer");
			int 				seat 			= ConvertSeatNo (playerNetworkId);
			int 				cardCode1 		= SmartFoxDataExtension1X.GetUnstableNumberInt32 (jsonData, "card1");
			int 				cardCode2 		= SmartFoxDataExtension1X.GetUnstableNumberInt32 (jsonData, "card2");
			int 				cak				= SmartFoxDataExtension1X.GetUnstableNumberInt32 (jsonData, "cak");
			DominoCardData 	card1 		= ConvertCardFromCode (cardCode1);
			DominoCardData 	card2 		= ConvertCardFromCode (cardCode2);

			if (Controller.GetSeatBySeatNo (seat).isPlaying) 
			{
				Controller.ShowCards (seat, cak, new List<DominoCardData> {card1, card2});

				if (seat == Model.MeSeatNo) 
				{
					Controller.HideCardView();
				}

				Controller.AddLog (string.Format ("{0} {1}", Controller.GetColorName (Controller.GetSeatBySeatNo (seat).userId), 
					DWLocalizationManager.GetString ("LOG_OPEN_CARD")));
			}
		}

		/// <summary>
		/// Reveals each playing seat at round end from its mapped server slot, then calls
		/// CaptureScreenShot with 2f and marks the round finished.
		/// </summary>
		void OnShowAllCard(JsonData jsonData)
		{
			JsonData playerCardsCak1 	= jsonData ["playerCak1"];
			JsonData playerCardsKiu1 	= jsonData ["playerKiu1"];
			JsonData playerCardsKiu2 	= jsonData ["playerKiu2"];

			for(int i = 0; i < SeatNoMapping.Length; i++)
			{
				int serverId = SeatNoMapping [i];
				int seat = i;
				int cardCode1 = SmartFoxDataExtension1X.GetUnstableNumberInt32 (playerCardsKiu1, serverId);
				int cardCode2 = SmartFoxDataExtension1X.GetUnstableNumberInt32 (playerCardsKiu2, serverId);
				int cak		= SmartFoxDataExtension1X.GetUnstableNumberInt32 (playerCardsCak1, serverId);

				DominoCardData 	card1 		= ConvertCardFromCode (cardCode1);
				DominoCardData 	card2 		= ConvertCardFromCode (cardCode2);

				if (Controller.GetSeatBySeatNo (seat).isPlaying) {
					Controller.ShowCards (seat, cak, new List<DominoCardData> { card1, card2});
					Controller.HideCardView();
					Controller.AddLog (string.Format ("{0} {1}", Controller.GetColorName (Controller.GetSeatBySeatNo (seat).userId), 
						DWLocalizationManager.GetString ("LOG_OPEN_CARD")));
				}
			}

			Controller.CaptureScreenShot (2f);
			Controller.UpdateFinish ();
		}

		/// <summary>
		/// Settles a player who beat the dealer. The award is subtracted from the dealer's running
		/// total, and chips move from the dealer to that seat.
		/// </summary>
		void OnPlayerWin(JsonData jsonData)
		{
			int seatNo = ConvertSeatNo (SmartFoxDataExtension1X.GetUnstableNumberInt32 (jsonData, "idPlayer"));
			double winAmount 	= SmartFoxDataExtension1X.GetUnstableNumber (jsonData, "winnerAward");

			totalPlayer--;
			dealerWinLoseAmount -= winAmount;

			Controller.HideTimer ();
			Controller.HideCardView ();
			Controller.ShowWinLose(seatNo, winAmount, 0, "");
			Controller.MoveChipFromDealer (seatNo);

			// Example: totalPlayer 3, one player wins 500, then another loses 200. After both
			// settlements totalPlayer is 1, and the dealer seat shows -300.
			if(totalPlayer <= 1){
				Controller.ShowWinLose (Model.dealerSeatNo, dealerWinLoseAmount, 0, "");
				DWSoundLoader.PlaySound("chips_winner");
			}

		}

		/// <summary>
		/// Settles a player who lost to the dealer. The seat shows minus the award, the award is
		/// added to the dealer's total, and chips move to the dealer.
		/// </summary>
		void OnDealerWin(JsonData jsonData)
		{
			int seatNo = ConvertSeatNo (SmartFoxDataExtension1X.GetUnstableNumberInt32 (jsonData, "idPlayer"));
			double winAmount = SmartFoxDataExtension1X.GetUnstableNumber (jsonData, "winnerAward");

			totalPlayer--;
			dealerWinLoseAmount += winAmount;

			Controller.HideTimer ();
			Controller.HideCardView ();
			Controller.ShowWinLose(seatNo, -winAmount, 0, "");
			Controller.MoveChipToDealer (seatNo);

			if(totalPlayer <= 1){
				Controller.ShowWinLose (Model.dealerSeatNo, dealerWinLoseAmount, 0, "");
				DWSoundLoader.PlaySound("chips_winner");
			}
		}

		/// <summary>
		/// Chat from a user with no seat is dropped. Seated users get a bubble at their seat and a
		/// chat log entry.
		/// </summary>
		void OnPublicMessage (string message, string user, int roomId, object data)
		{
			CemeSeatModel seat = Controller.GetSeatByUserId (user);

			if(seat != null){
				int seatNo = seat.seatNo;

				Controller.ShowChatMessage (seatNo, message);
				Controller.AddChat (user, message);
			}
		}

		/// <summary>
		/// Applies per-seat balances from the cashBandar keys. A reply without cashBandar4 is
		/// ignored entirely.
		/// </summary>
		void OnUpdateBalance(JsonData jsonData)
		{
			DW.Log (string.Format ("OnUpdateBalance : {0}", jsonData.ToJson ()));

			if(!jsonData.Contains("cashBandar4"))
				return;
			
			int maxPlayer = Controller.Model.maxPlayer;

			double dealerBalance 	= SmartFoxDataExtension1X.GetUnstableNumber (jsonData, "cashBandar4");

			// Every value is read whether or not its key is present; the Contains checks below
			// decide which ones are applied.
			double bottomBalance 	= SmartFoxDataExtension1X.GetUnstableNumber (jsonData, "cashBandar1");
			double lbBalance		= SmartFoxDataExtension1X.GetUnstableNumber (jsonData, "cashBandar2");
			double ltBalance		= SmartFoxDataExtension1X.GetUnstableNumber (jsonData, "cashBandar3");

			double rbBalance 		= SmartFoxDataExtension1X.GetUnstableNumber (jsonData, "cashBandar5");
			double rtBalance 		= SmartFoxDataExtension1X.GetUnstableNumber (jsonData, "cashBandar6");
			double peBalance 		= SmartFoxDataExtension1X.GetUnstableNumber (jsonData, "cashBandar7");
			double roBalance		= SmartFoxDataExtension1X.GetUnstableNumber (jsonData, "cashBandar8");

			// Each key number is the server slot plus one, so local seats follow SeatNoMapping.
			// For 8 seats, cashBandar4 is slot 3 and goes to local seat 0, and cashBandar5 is slot
			// 4 and goes to local seat 4.
			if(maxPlayer == 8)
			{
				if (jsonData.Contains ("cashBandar4")) Controller.UpdateBalanceBySeatNo (0, dealerBalance);

				if (jsonData.Contains ("cashBandar1")) Controller.UpdateBalanceBySeatNo (1, bottomBalance);
				if (jsonData.Contains ("cashBandar2")) Controller.UpdateBalanceBySeatNo (2, lbBalance);
				if (jsonData.Contains ("cashBandar3")) Controller.UpdateBalanceBySeatNo (3, ltBalance);

				if (jsonData.Contains ("cashBandar5")) Controller.UpdateBalanceBySeatNo (4, rbBalance);
				if (jsonData.Contains ("cashBandar6")) Controller.UpdateBalanceBySeatNo (5, rtBalance);
				if (jsonData.Contains ("cashBandar7")) Controller.UpdateBalanceBySeatNo (6, peBalance);
				if (jsonData.Contains ("cashBandar8")) Controller.UpdateBalanceBySeatNo (7, roBalance);
			} 
			// With 6 seats, cashBandar1 and cashBandar5 belong to unmapped slots and are not
			// applied.
			if(maxPlayer == 6)
			{
				if (jsonData.Contains ("cashBandar4"))	Controller.UpdateBalanceBySeatNo (0, dealerBalance);
				if (jsonData.Contains ("cashBandar2"))	Controller.UpdateBalanceBySeatNo (1, lbBalance);
				if (jsonData.Contains ("cashBandar3"))	Controller.UpdateBalanceBySeatNo (2, ltBalance);

				if (jsonData.Contains ("cashBandar6"))	Controller.UpdateBalanceBySeatNo (3, rtBalance);
				if (jsonData.Contains ("cashBandar7"))	Controller.UpdateBalanceBySeatNo (4, peBalance);
				if (jsonData.Contains ("cashBandar8"))	Controller.UpdateBalanceBySeatNo (5, roBalance);
			}
			if(maxPlayer == 4)
			{
				
			}
		}

		/// <summary>
		/// Finishes an exit started by BackToScene. If the exit flag is still set, it is cleared,
		/// which ends RequestExitToLobby's wait, and backScene is loaded.
		/// </summary>
		void OnLeaverResponse(JsonData jsonData)
		{
			if(Controller.IsExitToLobbyRunning)
			{
				Controller.IsExitToLobbyRunning = false;
				Controller.BackToScene(backScene);
			}
		}

		#region Send Request

		/// <summary>
		/// Sends the one-based server id of the chosen local seat. Example with 8 seats: local seat
		/// 0 is sent as 4. A seat outside the mapping is sent as -1.
		/// </summary>
		public void SendTakeSeat(int seatNo)
		{
			Hashtable data = new Hashtable ();
			data.Add ("player", DWGlobal.Instance.UserId);
			data.Add ("seat", _GetNetworkSeatId (seatNo));

			Send (SmartFox1XRequest.AsJson (EXTENSION_NAME, "setCash", data));
		}

		/// <summary>
		/// While the local user is playing, shows a notice and cancels the pending exit instead of
		/// sending a request.
		/// </summary>
		public void SendStandUp ()
		{
			if (Controller.Model.IsMePlaying) {
				UIManage.ShowMessageDialog (string.Empty, DWLocalizationManager.GetString ("STAND_UP_PLAYING_NOTIFY"), 
					UIMessageDialogActionStyle.Ok, 
					(action) => {
						Controller.CancelRequestExit();

					});
				return;
			}

			Hashtable data = new Hashtable ();
			data.Add ("idPlayer", _GetNetworkSeatId(Model.MeSeatNo));
			data.Add ("sessionid", DWGlobal.Instance.SessionId);

			Send (SmartFox1XRequest.AsJson (EXTENSION_NAME, "standUpPlayer", data));
		}

		/// <summary>
		/// Identifies the local player to the server by one-based seat id and by user id.
		/// </summary>
		public void SendOpenCards()
		{
			Hashtable data = new Hashtable ();
			data.Add ("idPlayer", _GetNetworkSeatId (Controller.Model.MeSeatNo));
			data.Add ("namePlayer", DWGlobal.Instance.UserId);

			Send (SmartFox1XRequest.AsJson (EXTENSION_NAME, "showCard", data));
		}

		/// <summary>
		/// The request carries the seat id, the session id and the room view's currently selected
		/// jackpot index.
		/// </summary>
		public void SendBuyJackpot(bool isBuy, int amount)
		{
			Hashtable data = new Hashtable ();

			data.Add ("idPlayer", _GetNetworkSeatId (Model.MeSeatNo));
			data.Add ("sessionid", DWGlobal.Instance.SessionId);
			data.Add("jackpotIndex", View.RoomView.GetCurrentJackpotId());

			Send (SmartFox1XRequest.AsJson (EXTENSION_NAME, "buyJackpot", data));
		}

		public void SendEmoticon(string emo)
		{
		}

		/// <summary>
		/// The bet is not drawn here; it is drawn when a raise command reaches OnBet.
		/// </summary>
		public void SendBet(int betAmount)
		{
			Hashtable data = new Hashtable ();

			data.Add ("bet", betAmount);
			data.Add ("player", DWGlobal.Instance.UserId);
			data.Add ("seat", _GetNetworkSeatId (Controller.Model.MeSeatNo));

			Send (SmartFox1XRequest.AsJson (EXTENSION_NAME, "placeTheBet", data));
		}

		public void SendChat(string message)
		{
			Connector.SendPublicMessage (message);
		}

		/// <summary>
		/// Sends a runningText request with no fields; a runningText reply is routed to
		/// OnRunningText.
		/// </summary>
		public void RequestRunningText()
		{
			Hashtable data = new Hashtable ();

			Send (SmartFox1XRequest.AsJson (EXTENSION_NAME, "runningText", data));
		}

		#endregion

		public void GoToLobby()
		{
			BackToScene (DWSceneManager.SCENE_LOBBY);
		}
		/// <summary>
		/// Exit path. Stores the target scene and goes straight there when disconnected. It refuses
		/// while the local user is playing. Otherwise it sends leaver, leaves the current room and
		/// starts a timed wait.
		/// </summary>
		public void BackToScene(string sceneName)
		{
			backScene = sceneName;

			if (!Connector.IsConnected)
			{
				Controller.BackToScene(backScene);
				return;
			}

			if(Controller.Model.IsMePlaying){
				UIManage.ShowMessageDialog (string.Empty, DWLocalizationManager.GetString ("STAND_UP_PLAYING_NOTIFY"), 
					UIMessageDialogActionStyle.Ok, 
					(action) => {
						Controller.CancelRequestExit();

					});
				return;
			}

			Hashtable data = new Hashtable();
			data.Add("leaverName", DWGlobal.Instance.UserId);

			Send(SmartFox1XRequest.AsJson(EXTENSION_NAME, "leaver", data));

			Connector.LeaveRoom (Connector.GetCurrentActiveRoomId ());
			// The wait runs as a coroutine on DWSceneManager.Instance while the loading overlay is
			// shown.
			DWSceneManager.Instance.StartCoroutine (RequestExitToLobby ());
			Ralnerex.UI.UIManage.IsLoadingModelVisible = true;

		}

		/// <summary>
		/// Polls once per frame while the controller's exit flag is set. Once Time.fixedTime passes
		/// the start time plus 15 seconds, it clears the flag and forces the lobby. If the flag is
		/// cleared elsewhere, the loop ends without a scene change from here.
		/// </summary>
		IEnumerator RequestExitToLobby()
		{
			float timeOutAt = Time.fixedTime + REQUEST_TIME_OUT;

			while (Controller.IsExitToLobbyRunning) {

				if (Time.fixedTime > timeOutAt)
				{
					Controller.IsExitToLobbyRunning = false;
					Controller.BackToScene(DWSceneManager.SCENE_LOBBY);
					yield break;
				}
				yield return new WaitForEndOfFrame();
			}

			yield return new WaitForEndOfFrame ();
		}

		/// <summary>
		/// Opens the card view with 0f, then waits for the end of the frame before filling the
		/// seat's cards.
		/// </summary>
		IEnumerator ShowCardViewYield(int seatNo, List<DominoCardData> cards)
		{
			Controller.ShowCardView (0f);

			yield return new WaitForEndOfFrame ();

			Controller.UpdateCards (seatNo, cards);
		}



		#region Conversion Tool

		/// <summary>
		/// Picks the mapping for the table size and falls back to the 8-seat mapping for any other
		/// size; for example, maxPlayer 4 uses the 8-seat array.
		/// </summary>
		void SetSeatNoMapping(int maxPlayer)
		{
			if (_SeatNoMapping != null && _SeatNoMapping.ContainsKey (maxPlayer)) {

				SeatNoMapping = _SeatNoMapping [maxPlayer];
			} else {
				SeatNoMapping = _SeatNoMapping [8];
			}
		}

		/// <summary>
		/// Turns a one-based server id into a local seat by subtracting one and finding that slot
		/// in the mapping. With 6 seats, id 6 is slot 5 and gives seat 3; id 1 is slot 0, which is
		/// not mapped, and gives -1.
		/// </summary>
		int ConvertSeatNo(int _seatNo){
			return IndexOf(SeatNoMapping, _seatNo - 1);
		}

		/// <summary>
		/// Inverse of ConvertSeatNo. Seats outside the mapping, such as -1, give -1. Example with 8
		/// seats: seat 3 is slot 2 and is sent as 3.
		/// </summary>
		int _GetNetworkSeatId(int seatId){
			if (seatId < 0 || seatId >= SeatNoMapping.Length)
				return -1;
			return SeatNoMapping [seatId] + 1;
		}

		/// <summary>
		/// Linear search that returns the first position holding key, or -1 when the key is absent
		/// or the array is null.
		/// </summary>
		int IndexOf(int[] array, int key) {		

			if(array == null)
				return -1;
			
			int i = 0;
			foreach(int s in array){
				if (s.Equals (key))
					return i;
				i++;
			}

			return -1;
		}

		/// <summary>
		/// Maps a server card code to a domino suit and rank, and returns null for 28. Codes run
		/// through the suits with ranks descending: 7 is Red Five and 27 is Yello Zero. A code
		/// outside 0 to 28 matches no case and keeps the Black Six defaults, the same result as
		/// code 0.
		/// </summary>
		DominoCardData ConvertCardFromCode(int code)
		{
			if(code == 28){
				return null;
			} else {
				DominoCardSuit suit = DominoCardSuit.Black;
				DominoCardRank rank = DominoCardRank.Six;

				switch (code) 
				{
				case 0:
					suit = DominoCardSuit.Black;
					rank = DominoCardRank.Six;
					break;
				case 1:
					suit = DominoCardSuit.Black;
					rank = DominoCardRank.Five;
					break;
				case 2:
					suit = DominoCardSuit.Black;
					rank = DominoCardRank.Four;
					break;
				case 3:
					suit = DominoCardSuit.Black;
					rank = DominoCardRank.Three;
					break;
				case 4:
					suit = DominoCardSuit.Black;
					rank = DominoCardRank.Two;
					break;
				case 5:
					suit = DominoCardSuit.Black;
					rank = DominoCardRank.One;
					break;
				case 6:
					suit = DominoCardSuit.Black;
					rank = DominoCardRank.Zero;
					break;
				case 7:
					suit = DominoCardSuit.Red;
					rank = DominoCardRank.Five;
					break;
				case 8:
					suit = DominoCardSuit.Red;
					rank = DominoCardRank.Four;
					break;
				case 9:
					suit = DominoCardSuit.Red;
					rank = DominoCardRank.Three;
					break;
				case 10:
					suit = DominoCardSuit.Red;
					rank = DominoCardRank.Two;
					break;
				case 11:
					suit = DominoCardSuit.Red;
					rank = DominoCardRank.One;
					break;
				case 12:
					suit = DominoCardSuit.Red;
					rank = DominoCardRank.Zero;
					break;
				case 13:
					suit = DominoCardSuit.Green;
					rank = DominoCardRank.Four;
					break;
				case 14:
					suit = DominoCardSuit.Green;
					rank = DominoCardRank.Three;
					break;
				case 15:
					suit = DominoCardSuit.Green;
					rank = DominoCardRank.Two;
					break;
				case 16:
					suit = DominoCardSuit.Green;
					rank = DominoCardRank.One;
					break;
				case 17:
					suit = DominoCardSuit.Green;
					rank = DominoCardRank.Zero;
					break;
				case 18:
					suit = DominoCardSuit.White;
					rank = DominoCardRank.Three;
					break;
				case 19:
					suit = DominoCardSuit.White;
					rank = DominoCardRank.Two;
					break;
				case 20:
					suit = DominoCardSuit.White;
					rank = DominoCardRank.One;
					break;
				case 21:
					suit = DominoCardSuit.White;
					rank = DominoCardRank.Zero;
					break;
				case 22:
					suit = DominoCardSuit.Blue;
					rank = DominoCardRank.Two;
					break;
				case 23:
					suit = DominoCardSuit.Blue;
					rank = DominoCardRank.One;
					break;
				case 24:
					suit = DominoCardSuit.Blue;
					rank = DominoCardRank.Zero;
					break;
				case 25:
					suit = DominoCardSuit.Brown;
					rank = DominoCardRank.One;
					break;
				case 26:
					suit = DominoCardSuit.Brown;
					rank = DominoCardRank.Zero;
					break;
				case 27:
					suit = DominoCardSuit.Yello;
					rank = DominoCardRank.Zero;
					break;
				}

				return new DominoCardData {	suit = suit, rank = rank	};
			}
		}

		#endregion
	}
}
