/*
 * Links a Ceme table to a SmartFox 2X server extension. Requests go out as SFSObjects, and each
 * reply's command name is the first entry of its p string array. Joined only resets flags; the
 * table snapshot comes from RequestGotInfo, and until its getCondition reply is handled, other
 * commands are ignored apart from limitRoom. Server arrays are read at positions used directly as
 * local seats. One-based ids from the server go through ConvertSeatNo, which swaps positions 0 and
 * 3. Round counters are reset by newCondition and gameStarted and changed by the win handlers.
 */
using Valvanix.Controller.Games.Ceme.Controller;
using Valvanix.Controller.Games.Ceme.Model;
using Valvanix.Controller.Games.Ceme.View;
using Valvanix.Manager;
using Valvanix.Network.Cache;
using Valvanix.Network.Server;
using DG.Tweening;
using static Frameworks.Casino.DominoCard;
using LitJson;
using Sfs2X.Entities.Data;
using SmartFox;
using SmartFoxClientAPI;
using SmartFoxClientAPI.Data;
using Ralnerex.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using SFSObject = Sfs2X.Entities.Data.SFSObject;
using User = Sfs2X.Entities.User;

namespace Valvanix.Controller.Games.Ceme.Network
{
	public class CemeGameNetworkSFS2X : SmartFoxController, CemeGameNetworkInterface
	{
		public CemeGameController Controller { get; private set;}
		public CemeGameModel Model { get { return Controller.Model; } }
		public CemeGameView View { get { return Controller.View; } }

		/// <summary>
		/// Extension that every extension request built in this class is addressed to.
		/// </summary>
		private const string EXTENSION_NAME = "BanCokKiuKiuExtension";
		private const float REQUEST_TIME_OUT = 15f;

		/// <summary>
		/// Joined sets this directly, so after Joined any JoinRoom callback returns the client to
		/// the lobby.
		/// </summary>
		private bool isGame = false;
		/// <summary>
		/// Gate checked in OnExtensionResponse: closed by Joined, opened at the end of OnGetInfo.
		/// </summary>
		private bool isGameStarted = false;
		private bool isGotInfoAlready = false;//PENTING! getCondition bisa diterima lebih dari sekali. Pokoknya di kasih supaya ga dilanjutin kalo bukan dari listener
		/// <summary>
		/// While true, bet countdown ticks leave the bet view closed; cleared per round and when
		/// the local user takes a seat.
		/// </summary>
		private bool isDoneBetting = false;
		/// <summary>
		/// Target scene stored by BackToScene and used when the leave or leaver confirmation
		/// arrives.
		/// </summary>
		private string backScene = DWSceneManager.SCENE_LOBBY;
		/// <summary>
		/// Dealer's net result for the round, shown at the dealer seat when totalPlayer drops to 1
		/// or below.
		/// </summary>
		private double dealerWinLoseAmount = 0;
		private double feeRate = 0.05;
		/// <summary>
		/// Players counted into the round by OnGetInfo or OnGameStart, reduced by one per
		/// settlement.
		/// </summary>
		private int totalPlayer = 0;

		/// <summary>
		/// Passes SFS2X to the base and attaches the handlers at construction.
		/// </summary>
		public CemeGameNetworkSFS2X(CemeGameController controller) : base(SFSInterface.SFS2X)
		{
			this.Controller = controller;
			SubscribeEvents (Connector);
		}

		/// <summary>
		/// Marks the instance as in a game and closes the command gate. The snapshot that reopens
		/// the gate is requested separately through RequestGotInfo.
		/// </summary>
		public void Joined()
		{
			isGame = true;
			isGameStarted = false;
		}

		#region Network

		/// <summary>
		/// A single 2X object extension event carries all game commands; the other events cover
		/// connection, room and chat.
		/// </summary>
		protected override void SubscribeEvents (SmartfoxConnector connector)
		{
			connector.OnSFS2XObjectExtensionResponse += OnExtensionResponse;
			connector.OnConnectionLost += OnConnectionLost;
			connector.OnUserLeaveRoom += OnUserLeaveRoom;
			connector.OnPublicMessage += OnPublicMessage;
			connector.OnJoinRoom += JoinRoom;
		}

		/// <summary>
		/// Removes exactly the handlers SubscribeEvents added.
		/// </summary>
		protected override void UnSubscribeEvents (SmartfoxConnector connector)
		{
			connector.OnSFS2XObjectExtensionResponse -= OnExtensionResponse;
			connector.OnConnectionLost -= OnConnectionLost;
			connector.OnUserLeaveRoom -= OnUserLeaveRoom;
			connector.OnPublicMessage -= OnPublicMessage;
			connector.OnJoinRoom -= JoinRoom;
		}

		/*#### Delegates ####*/

		private void OnExtensionResponse(SFSObject sfsObject)
		{
			// The command name is the first element of the reply's p string array, not a _cmd
			// field.
			string cmd = sfsObject.GetStringArray ("p") [0];

			DW.Log (string.Format ("OnExtensionResponse : cmd={0}, data=\n{1}", cmd, sfsObject.ToJson ()));

			// A limitRoom reply before the table is set up sends the client to the lobby; the next
			// check then drops it.
			if (!isGameStarted && cmd.Equals ("limitRoom"))
				Controller.BackToScene (DWSceneManager.SCENE_LOBBY);
			
			// Before OnGetInfo has run, everything except getCondition stops here.
			if (!isGameStarted && !cmd.Equals ("getCondition"))
					return;

			switch (cmd)
			{
			case "getCondition":
				OnGetInfo (sfsObject);
				break;
			case "newCondition":
				OnClearGame (sfsObject);
				break;
			case "gameStarted":
				OnGameStart (sfsObject);
				break;
			case "roomCounDount":
				OnBetCountdown (sfsObject);
				break;
			case "piritCounDount":
				OnOpenCardCountdown (sfsObject);
				break;
			case "raise":
				OnBet (sfsObject);
				break;
			case "setFirst3Card":
				OnDealHole (sfsObject);
				break;
			case "showCard":
				OnOpenCard (sfsObject);
				break;
			case "winCondition":
				OnShowAllCard (sfsObject);
				break;
			case "winningPlayer":
				OnPlayerWin (sfsObject);
				break;
			case "winningBandar":
				OnDealerWin (sfsObject);
				break;
			case "setPlayerInGame":
				OnTakeSit (sfsObject);
				break;
			case "setStandUpPlayer":
				OnStandUp (sfsObject);
				break;
			case "leaverResponse":
				OnLeaverResponse (sfsObject);
				break;
			case "chipBandar":
				OnUpdateBalance (sfsObject);
				break;
			case "jackpotWinnerAnimation":
				OnJackPotWinner (sfsObject);
				break;
			case "runningText":
				OnRunningText (sfsObject);
				break;
			case "setLog":
				OnSetLog (sfsObject);
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Does nothing when the base reports this controller as no longer valid; otherwise shows
		/// the disconnect dialog and goes to the lobby on OK.
		/// </summary>
		private void OnConnectionLost (string reason)
		{
			if (!IsValid) return;

			Log (string.Format ("OnConnectionLost: reason={0}", reason));

			UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("messdc"), UIMessageDialogActionStyle.Ok, 
				(action) => 
				{
					// Clearing the exit flag first ends a running RequestExitToLobby loop, so that
					// loop does not also change scene.
					Controller.IsExitToLobbyRunning = false;
					Controller.BackToScene(DWSceneManager.SCENE_LOBBY);
				});
		}

		/// <summary>
		/// Navigation happens only when the local user is the one leaving; the target is backScene.
		/// </summary>
		private void OnUserLeaveRoom (int roomId, string user, bool isMe)
		{
			if (!IsValid)
				return;

			Log (string.Format("OnUserLeaveRoom: cmd={0}, data={1}", user, isMe));

			if (isMe) 	
			{
				Controller.IsExitToLobbyRunning = false;
				Controller.BackToScene(backScene);
			}
		}

		/// <summary>
		/// The first successful join sets isGame, and a failed first join shows the disconnect
		/// dialog. Any join callback after that returns to the lobby.
		/// </summary>
		private void JoinRoom(bool success, string error, int errorCode, int roomId)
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
		/// Asks the server for the getCondition snapshot that OnGetInfo uses to build the table and
		/// open the gate.
		/// </summary>
		public void RequestGotInfo()
		{
			Log ("RequestGotInfo : ");
			Connector.Send (SmartFoxRequest.GetExtensionResponse(EXTENSION_NAME, "getCondition", SmartFoxData.Put(new SFSObject(), "player", DWGlobal.Instance.UserId)));
		}

		/// <summary>
		/// Sends cekGlobalJackpotMoney only while DWGlobal reports a real connection and no server
		/// change is in progress.
		/// </summary>
		public void Ping()
		{
			if (!DWGlobal.Instance.IsReallyConnected () || Connector.IsChangingServer) return;

			Connector.Send(SmartFoxRequest.GetExtensionResponse(EXTENSION_NAME, "cekGlobalJackpotMoney", SmartFoxData.Put(new SFSObject(), "_cmd", "cekGlobalJackpotMoney")));
		}

		/// <summary>
		/// Builds the table from the getCondition snapshot. Each array position is taken as a local
		/// seat without conversion, and the jackpot payout arrays are read from the reply.
		/// </summary>
		void OnGetInfo(SFSObject data)
		{
			if (isGotInfoAlready)
				return;
			isGotInfoAlready = true;

			isDoneBetting = false;

			int minBuyIn 		= SmartFoxData.GetUnstableInt (data, "minBuyIn");
			int maxBuyIn	 	= SmartFoxData.GetUnstableInt (data, "maxBuyIn");
			int maxPlayer	 	= SmartFoxData.GetUnstableInt (data, "maxUser");

			ISFSArray 	playerNames 				= data.GetSFSArray ("playerName");
			ISFSArray 	playerCash 					= data.GetSFSArray ("playerCash");
			ISFSArray 	playerBets 				= data.GetSFSArray ("playerBet");
			ISFSArray 	playerCardsKiu1 			= data.GetSFSArray ("playerKiu1");
			ISFSArray 	playerCardsKiu2 			= data.GetSFSArray ("playerKiu2");
			ISFSArray 	playerCardsCak1 			= data.GetSFSArray ("playerCak1");
			
			// The jackpot arrays are serialized back to JSON text so that LitJson can parse them
			// into double arrays below.
			string JackpotV1strings = data.GetSFSArray ("jackpotV1strings").ToJson ();
			string JackpotV10strings = data.GetSFSArray ("jackpotV10strings").ToJson ();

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

			double [] jp1s = JsonMapper.ToObject<double[]> (JackpotV1strings);
			double [] jp10s = JsonMapper.ToObject<double[]> (JackpotV10strings);

			// Loop length is the size of playerName; the cash, bet and card arrays are read at the
			// same positions.
			for(int i = 0; i < playerNames.Size(); i++)
			{
				int 	index 			= i;
				string 	name 			= playerNames.GetUtfString (i);
				double 	cash 		= playerCash.GetDouble (i);
				int 	bet 			= playerBets.GetInt (i);
				int 	cardKiu1 		= playerCardsKiu1.GetInt (i);
				int 	cardKiu2 		= playerCardsKiu2.GetInt (i);
				int 	cardCak 		= playerCardsCak1.GetInt (i);

				DominoCardData 	card1 		= ConvertCardFromCode (cardKiu1);
				DominoCardData 	card2 		= ConvertCardFromCode (cardKiu2);
				List<DominoCardData> cards = new List<DominoCardData>();

				// Empty slot: nothing is drawn, and the values read above are dropped.
				if(string.IsNullOrEmpty(name)){
					continue;
				}

				if(bet > 0){
					Controller.Bet (name, index, bet);
				}

				// Code 28 gives a null card, so a seat with both codes 28 has an empty list and
				// counts as not playing.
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

			// Opens the gate in OnExtensionResponse for all later commands.
			isGameStarted = true;

			Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
		}

		/// <summary>
		/// Shows the first non-empty winner name with the gift at the same index, then returns.
		/// </summary>
		void OnJackPotWinner(SFSObject theData)
		{
			Debug.LogError ("Data : " + theData.ToJson ());
			ISFSArray winnerJackpotNames = theData.GetSFSArray ("winnerJackpotName");
			ISFSArray jackpotGifts = theData.GetSFSArray ("jackpotGift");

			for (int i = 0; i < winnerJackpotNames.Size(); i++) {
				if (winnerJackpotNames.GetUtfString (i) != "") {
					int jackpotGift = jackpotGifts.GetInt (i);
					string winnerName = winnerJackpotNames.GetUtfString (i);
					Controller.ShowJackpotWinner (winnerName, 0, jackpotGift, 0, string.Empty);
					return;
				}

			}
		}

		/// <summary>
		/// Seats a player. A null reply is ignored; the one-based id is converted with
		/// ConvertSeatNo before seating.
		/// </summary>
		void OnTakeSit(SFSObject data)
		{
			if (data == null)
				return;

			UIManage.IsLoadingModelVisible = false;

			DW.Log ("OnTakeSit data=" + data.ToJson ());

			string name = SmartFoxData.GetString (data, "name");
			int seat = ConvertSeatNo (SmartFoxData.GetInt (data, "id"));
			double cash = SmartFoxData.GetDouble (data, "cash");

			// Keeps isDoneBetting unless the seated seat is the local user's own seat; in that
			// case it is cleared so the next countdown can show the bet view.
			isDoneBetting = Model.MeSeatNo != seat && isDoneBetting;
			Controller.TakeSit (name, seat, DWGlobal.GetAvatarUrl (name), cash, cash);
			Controller.AddLog (string.Format ("{0} {1}", Controller.GetColorName (name), DWLocalizationManager.GetString("LOG_SIT")));
		}

		/// <summary>
		/// A null reply is ignored. The player's name for the log and for StandUp comes from the
		/// controller's seat model, because the message carries only idPlayer.
		/// </summary>
		void OnStandUp(SFSObject data)
		{
			if (data == null)
				return;

			UIManage.IsLoadingModelVisible = false;

			int seat = ConvertSeatNo (SmartFoxData.GetInt (data, "idPlayer"));
			string userId = Controller.GetSeatBySeatNo (seat).userId;

			Controller.AddLog (string.Format ("{0} {1}", Controller.GetColorName (userId), DWLocalizationManager.GetString("LOG_STAND")));

			Controller.StandUp (userId, seat);
		}

		void OnRunningText(SFSObject data)
		{
			string message = SmartFoxData.GetString (data, "txtRunningText");

			// An empty or missing text leaves the current running text on screen.
			if (string.IsNullOrEmpty (message))
				return;

			Controller.UpdateRunningText (message);
		}

		/// <summary>
		/// Resets the round counters and the bet flag before the controller clears the hands.
		/// </summary>
		void OnClearGame(SFSObject data)
		{
			totalPlayer = 0;
			dealerWinLoseAmount = 0;
			isDoneBetting = false;

			Controller.ClearHand ();
		}

		void OnSetLog(SFSObject data)
		{
			int period  = SmartFoxData.GetInt (data, "period");
			Controller.UpdatePeriod (period);

		}

		/// <summary>
		/// Each tick refreshes the timer and, until the local bet is confirmed, shows the bet view
		/// again.
		/// </summary>
		void OnBetCountdown(SFSObject data)
		{
			int timer = SmartFoxData.GetInt (data, "roomTimer");

			if(!isDoneBetting)
			{
				Controller.ShowBetView (timer);
			}
			Controller.UpdateTimer (timer);
		}

		/// <summary>
		/// Each piritCounDount tick updates the timer and marks the game as playing.
		/// </summary>
		void OnOpenCardCountdown(SFSObject data)
		{
			int timer = SmartFoxData.GetInt (data, "piritTimer");

			Controller.UpdateTimer (timer);
			Controller.UpdateGamePlaying (true);
		}

		/// <summary>
		/// Handles a confirmed bet. The arrays are read at idPlayer - 1, and the seat comes from
		/// ConvertSeatNo. Example: idPlayer 1 reads index 0 and maps to seat 3, while idPlayer 4
		/// reads index 3 and maps to seat 0.
		/// </summary>
		void OnBet(SFSObject data)
		{
			if(data == null)
				return;

			UIManage.IsLoadingModelVisible = false;
			
			DW.Log(string.Format("----------OnBet, data={0}", data.ToJson()));

			int idPlayer = SmartFoxData.GetInt (data, "idPlayer");
			ISFSArray betSfs = data.GetSFSArray ("playerBet");
			ISFSArray userArray = data.GetSFSArray ("userInBattle");
			int bet = betSfs.GetInt (idPlayer - 1);
			string userId = userArray.GetUtfString (idPlayer - 1);
			int seatNo = ConvertSeatNo(idPlayer);

			// If that array position has no name, falls back to whoever the controller has in that
			// seat.
			if (string.IsNullOrEmpty (userId)) {
				userId = Controller.GetSeatBySeatNo (seatNo).userId;
			}

			Controller.Bet (userId, seatNo, bet);

			DWSoundLoader.PlaySound("chips_winner");

			// For the local user, closes the bet view and sets isDoneBetting so countdown ticks
			// leave it closed.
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
		/// Positions in userInBattle are used as local seats without conversion. If userInBattle is
		/// null, the deal runs with no seats and totalPlayer stays 0.
		/// </summary>
		void OnGameStart(SFSObject data)
		{
			ISFSArray userArray		= data.GetSFSArray ("userInBattle");
			ISFSArray betArray = data.GetSFSArray ("playerBet");
			List<int> seats 	= new List<int>();
			dealerWinLoseAmount = 0;
			totalPlayer = 0;

			if(userArray!=null){
				for (int i = 0; i < userArray.Size (); i++) {
					string userId = userArray.GetUtfString (i);
					int seat = i;
					int lastBet = betArray.GetInt (i);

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
			}

			Controller.DealCards (seats);
			Controller.HideBetView ();
			Controller.AddStateLog (DWLocalizationManager.GetString("LOG_START_GAME"));
		}

		/// <summary>
		/// Shows the local user's own two cards. All arrays are read at MeSeatNo directly, and the
		/// name found there must equal the user id.
		/// </summary>
		void OnDealHole(SFSObject data)
		{
			DW.Log(string.Format("-----OnDealCard, data={0}", data.ToJson()));

			ISFSArray userArray			= data.GetSFSArray ("userInBattle");
			ISFSArray playerCardsKiu1 	= data.GetSFSArray ("playerKiu1");
			ISFSArray playerCardsKiu2 	= data.GetSFSArray ("playerKiu2");
			ISFSArray playerCardsCak1 	= data.GetSFSArray ("playerCak1");
			ISFSArray successBuyJackpot = data.GetSFSArray ("successBuyJackpot");

			int seat = Controller.Model.MeSeatNo;
			string user = userArray.GetUtfString (seat);
			int jackpotAmount = successBuyJackpot.GetInt (seat);
			bool isBuyJackpot = jackpotAmount > 0;
			if (user == DWGlobal.Instance.UserId)
			{
				int cardCode1 = playerCardsKiu1.GetInt (seat);
				int cardCode2 = playerCardsKiu2.GetInt (seat);
				int cardCode3 = playerCardsCak1.GetInt (seat);

				DominoCardData 	card1 		= ConvertCardFromCode (cardCode1);
				DominoCardData 	card2 		= ConvertCardFromCode (cardCode2);

				// The card view opens first; the cards are set one frame later through a coroutine
				// on the controller's MonoBehaviour.
				Controller.MonoBehaviour.StartCoroutine(ShowCardViewYield (seat, new List<DominoCardData> { card1, card2}));	
				if (isBuyJackpot) {
					// When the local user is the dealer, the shown jackpot is multiplied by
					// totalPlayer - 1. Example: 50 with totalPlayer 3 shows 100.
					if (seat == Model.dealerSeatNo) {
						Controller.ShowBoughtJackpot (user, seat, jackpotAmount * (totalPlayer - 1), totalPlayer);
					} else {
						Controller.ShowBoughtJackpot (user, seat, jackpotAmount, totalPlayer);
					}
				}
			} 
		}

		/// <summary>
		/// Reveals one player's two cards and cak value if the controller marks that seat as
		/// playing, and closes the local card view when the seat is the local user's.
		/// </summary>
		void OnOpenCard(SFSObject data)
		{
			DW.Log (string.Format("-----OnOpenCard, data={0}", data.ToJson()));

			int 				playerNetworkId = SmartFoxData.GetInt (data, "idPlayer");
			int 				seat 			= ConvertSeatNo (playerNetworkId);
			int 				cardCode1 		= SmartFoxData.GetInt (data, "card1");
			int 				cardCode2 		= SmartFoxData.GetInt (data, "card2");
			int 				cak				= SmartFoxData.GetInt (data, "cak");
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
		/// Reveals each playing seat at round end, walking userInBattle positions as local seats.
		/// Whether a seat is revealed depends on the controller's isPlaying flag.
		/// </summary>
		void OnShowAllCard(SFSObject data)
		{
			DW.Log(string.Format("-----OnShowAllCard, data={0}", data.ToJson()));

			ISFSArray userArray			= data.GetSFSArray ("userInBattle");
			ISFSArray playerCardsCak1 	= data.GetSFSArray ("playerCak1");
			ISFSArray playerCardsKiu1 	= data.GetSFSArray ("playerKiu1");
			ISFSArray playerCardsKiu2 	= data.GetSFSArray ("playerKiu2");

			for(int seat = 0; seat < userArray.Size (); seat++)
			{
				string user = userArray.GetUtfString (seat);
				bool isPlaying = !user.Contains ("Empty");
				int cardCode1 = playerCardsKiu1.GetInt (seat);
				int cardCode2 = playerCardsKiu2.GetInt (seat);
				int cak		= playerCardsCak1.GetInt (seat);

				DominoCardData 	card1 		= ConvertCardFromCode (cardCode1);
				DominoCardData 	card2 		= ConvertCardFromCode (cardCode2);

				if (Controller.GetSeatBySeatNo (seat).isPlaying) {
					Controller.ShowCards (seat, cak, new List<DominoCardData> { card1, card2});
					Controller.HideCardView();
					Controller.AddLog (string.Format ("{0} {1}", Controller.GetColorName (Controller.GetSeatBySeatNo (seat).userId), 
						DWLocalizationManager.GetString ("LOG_OPEN_CARD")));
				}
			}

			// Runs after all seats are revealed: calls CaptureScreenShot with 2f, then marks the
			// round finished.
			Controller.CaptureScreenShot (2f);
			Controller.UpdateFinish ();
		}

		/// <summary>
		/// Settles a player who beat the dealer. The award is subtracted from the dealer's total,
		/// and chips move from the dealer to that seat.
		/// </summary>
		void OnPlayerWin(SFSObject data)
		{
			int seatNo = ConvertSeatNo (SmartFoxData.GetInt (data, "idPlayer"));
			double winAmount 	= SmartFoxData.GetDouble (data, "winnerAward");

			totalPlayer--;
			dealerWinLoseAmount -= winAmount;

			Controller.HideTimer ();
			Controller.HideCardView ();
			Controller.ShowWinLose(seatNo, winAmount, 0, "");
			Controller.MoveChipFromDealer (seatNo);

			// Example: totalPlayer 2 and a player wins 400. totalPlayer becomes 1, so the dealer
			// seat shows -400.
			if(totalPlayer <= 1){
				Controller.ShowWinLose (Model.dealerSeatNo, dealerWinLoseAmount, 0, "");
				DWSoundLoader.PlaySound("chips_winner");
			}

		}

		/// <summary>
		/// Settles a player who lost to the dealer. The seat shows minus the award, the award is
		/// added to the dealer's total, and chips move to the dealer.
		/// </summary>
		void OnDealerWin(SFSObject data)
		{
			int seatNo = ConvertSeatNo (SmartFoxData.GetInt (data, "idPlayer"));
			double winAmount = SmartFoxData.GetDouble (data, "winnerAward");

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
		/// The sender is matched by user.Name; chat from a user with no seat is dropped.
		/// </summary>
		void OnPublicMessage (string message, User user, ISFSObject data)
		{
			Log (string.Format ("OnPublicMessage : message={0}, user={1}, data={2}", message, user, data));

			CemeSeatModel seat = Controller.GetSeatByUserId (user.Name);

			if(seat != null){
				int seatNo = seat.seatNo;

				Controller.ShowChatMessage (seatNo, message);
				Controller.AddChat (user.Name, message);
			}
		}

		void OnUpdateBalance(SFSObject data)
		{
		}

		/// <summary>
		/// Finishes an exit started by BackToScene. If the exit flag is still set, it is cleared
		/// and backScene is loaded.
		/// </summary>
		void OnLeaverResponse(SFSObject data)
		{
			DW.Log (string.Format ("OnLeaverResponse, data={0}", data.GetDump ()));

			bool leaver = SmartFoxData.GetBool (data, "leaver");

			if(Controller.IsExitToLobbyRunning)
			{
				Controller.IsExitToLobbyRunning = false;
				Controller.BackToScene(backScene);
			}
		}

		#region Send Request

		public void SendTakeSeat(int seatNo)
		{
			ISFSObject data = new SFSObject ();
			data.PutUtfString ("player", DWGlobal.Instance.UserId);
			data.PutInt ("seat", _GetNetworkSeatId (seatNo));

			Send (SmartFoxRequest.GetExtensionResponse (EXTENSION_NAME, "setCash", data));
		}

		/// <summary>
		/// While the local user is playing, shows a notice and cancels the pending exit instead of
		/// sending a request.
		/// </summary>
		public void SendStandUp ()
		{
			DW.Log(string.Format("SendStandUp"));

			if (Controller.Model.IsMePlaying) {
				UIManage.ShowMessageDialog (string.Empty, DWLocalizationManager.GetString ("STAND_UP_PLAYING_NOTIFY"), 
					UIMessageDialogActionStyle.Ok, 
					(action) => {
						Controller.CancelRequestExit();

					});
				return;
			}

			ISFSObject data = new SFSObject ();
			data.PutInt ("idPlayer", _GetNetworkSeatId(Model.MeSeatNo));
			data.PutUtfString ("sessionid", DWGlobal.Instance.SessionId);

			Send (SmartFoxRequest.GetExtensionResponse (EXTENSION_NAME, "standUpPlayer", data));
		}

		public void SendOpenCards()
		{
			DW.Log(string.Format("SendOpenCards"));	//MOHON UNTUK TIDAK DI EDIT, di riset dulu validitynya jika ada pengubahan
			ISFSObject data = new SFSObject ();
			data.PutInt ("idPlayer", _GetNetworkSeatId (Controller.Model.MeSeatNo));
			data.PutUtfString ("namePlayer", DWGlobal.Instance.UserId);

			Send (SmartFoxRequest.GetExtensionResponse (EXTENSION_NAME, "showCard", data));
		}

		/// <summary>
		/// The request carries a seat id, the session id and the room view's currently selected
		/// jackpot index.
		/// </summary>
		public void SendBuyJackpot(bool isBuy, int amount)
		{
			ISFSObject data = new SFSObject ();

			data.PutInt ("idPlayer", _GetNetworkSeatId (Model.MeSeatNo));
			data.PutUtfString ("sessionid", DWGlobal.Instance.SessionId);
			data.PutInt ("jackpotIndex", View.RoomView.GetCurrentJackpotId());

			Send (SmartFoxRequest.GetExtensionResponse (EXTENSION_NAME, "buyJackpot", data));
		}

		public void SendEmoticon(string emo)
		{
		}

		/// <summary>
		/// The bet is drawn when the server's raise command reaches OnBet, not here.
		/// </summary>
		public void SendBet(int betAmount)
		{
			ISFSObject data = new SFSObject ();

			data.PutInt ("bet", betAmount);
			data.PutUtfString ("player", DWGlobal.Instance.UserId);
			data.PutInt ("seat", _GetNetworkSeatId (Controller.Model.MeSeatNo));

			Send (SmartFoxRequest.GetExtensionResponse (EXTENSION_NAME, "placeTheBet", data));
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
			ISFSObject data = new SFSObject ();

			Send (SmartFoxRequest.GetExtensionResponse (EXTENSION_NAME, "runningText", data));
		}

		#endregion

		public void GoToLobby()
		{
			BackToScene (DWSceneManager.SCENE_LOBBY);
		}

		/// <summary>
		/// Exit path. Goes straight to the target when DWGlobal reports no real connection, and
		/// refuses while the local user is playing. Otherwise it sends leaver, leaves the room and
		/// starts a timed wait.
		/// </summary>
		public void BackToScene(string sceneName)
		{
			backScene = sceneName;

			if (!DWGlobal.Instance.IsReallyConnected ())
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

			ISFSObject data = new SFSObject ();
			data.PutUtfString ("leaverName", DWGlobal.Instance.UserId);

			Send (SmartFoxRequest.GetExtensionResponse (EXTENSION_NAME, "leaver", data));

			Connector.LeaveRoom (Connector.GetCurrentActiveRoomId ());
			DWSceneManager.Instance.StartCoroutine (RequestExitToLobby ());
			Ralnerex.UI.UIManage.IsLoadingModelVisible = true;

		}

		/// <summary>
		/// Polls once per frame while the controller's exit flag is set, and forces the lobby after
		/// 15 seconds of Time.fixedTime. Because this uses break rather than yield break, one more
		/// end-of-frame wait runs after a timeout.
		/// </summary>
		IEnumerator RequestExitToLobby()
		{
			float timeOutAt = Time.fixedTime + REQUEST_TIME_OUT;

			while (Controller.IsExitToLobbyRunning) {

				if (Time.fixedTime > timeOutAt)
				{
					Controller.IsExitToLobbyRunning = false;
					Controller.BackToScene(DWSceneManager.SCENE_LOBBY);
					break;
				}
				yield return new WaitForEndOfFrame();
			}

			yield return new WaitForEndOfFrame ();
		}

		/// <summary>
		/// Opens the card view, then waits for the end of the frame before filling the seat's
		/// cards.
		/// </summary>
		IEnumerator ShowCardViewYield(int seatNo, List<DominoCardData> cards)
		{
			Controller.ShowCardView (0f);

			yield return new WaitForEndOfFrame ();

			Controller.UpdateCards (seatNo, cards);
		}

		#region Conversion Tool

		/// <summary>
		/// Makes the id zero-based and swaps positions 0 and 3; the rest pass through. Examples: id
		/// 1 gives 3, id 4 gives 0, id 6 gives 5.
		/// </summary>
		int ConvertSeatNo (int _seatNo)
		{
			int seatNo = _seatNo - 1;

			switch (seatNo) {
			case 0:
				seatNo = 3;
				break;
			case 3:
				seatNo = 0;
				break;
			}

			return seatNo;
		}


		int _GetNetworkSeatId(int seatNo){
			return 0;
		}

		/// <summary>
		/// Maps a server card code to a domino suit and rank, and returns null for 28. A code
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
