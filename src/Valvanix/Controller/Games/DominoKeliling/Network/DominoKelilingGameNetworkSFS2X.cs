/*
 * Connects a Domino Keliling table to a SmartFoxServer 2X extension. Server responses arrive
 * through OnExtensionResponse, which routes each command string to a handler; the handler reads
 * the SFSObject payload and drives the game controller. The public Send methods build the outgoing
 * requests. Most handlers share one shape: read errorCode, errorMessage and data, show an error
 * dialog and stop when errorCode is nonzero, and otherwise update seats, cards, balances and logs.
 * Leaving a table relies on shared state: backScene, the controller's IsExitToLobbyRunning flag
 * and isChangeRoomFlag decide whether a room-leave event changes scene or lets a table switch
 * continue. Card codes from the server are split into rank and suit and scored by the static
 * helpers at the end of the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valvanix.Controller.Games.DominoKeliling.Controller;
using Valvanix.Controller.Games.DominoKeliling.Model;
using Valvanix.Controller.Games.DominoKeliling.View;
using Valvanix.Manager;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using SmartFox;
using SmartFox.V2X;
using Ralnerex.UI;
using UnityEngine;
using static Frameworks.Casino.DominoCard;

namespace Valvanix.Controller.Games.DominoKeliling.Network
{
    /// <summary>
    /// Implements the game's network interface. It subscribes to connector events in the
    /// constructor and removes them in OnDestroy.
    /// </summary>
    public class DominoKelilingGameNetworkSFS2X : SmartFox.SmartFoxController, DominoKelilingGameNetworkInterface
    {
        /// <summary>
        /// Seconds that RequestExitToLobby waits for the room-leave confirmation before it forces a
        /// return to the lobby. It is compared against Time.fixedTime, which is also measured in
        /// seconds.
        /// </summary>
        const float REQUEST_TIME_OUT = 15f;
        /// <summary>
        /// Every handler forwards to this controller, and the Model and View properties read
        /// through it. It must therefore be set before any event arrives, which the constructor
        /// does before subscribing.
        /// </summary>
        public DominoKelilingGameController Controller;

        public DominoKelilingGameModel Model
        {
            get { return Controller.Model; }
        }

        public DominoKelilingGameView View
        {
            get { return Controller.View; }
        }

        /// <summary>
        /// Scene chosen by the last BackToScene call. OnUserLeaveRoom reads it when the leave
        /// confirmation for this user arrives.
        /// </summary>
        string backScene = "scene_lobby";
        /// <summary>
        /// Localization key for the body of the disconnect dialog. OnModeratorMessage overwrites
        /// it, and OnConnectionLost puts the default back after using it.
        /// </summary>
        string disconnectionReason = "messdc";
        /// <summary>
        /// Number of seats dealt in the latest g_dealcards. OnBuyJackpot passes it on, so it stays
        /// zero until the first deal.
        /// </summary>
        int totalPlayer = 0;
        /// <summary>
        /// True while SendChangeRoomById is leaving one table to join another. While set, it stops
        /// OnUserLeaveRoom from leaving the game scene; OnJoinRoomByTableId clears it.
        /// </summary>
        public bool isChangeRoomFlag = false;
        /// <summary>
        /// Subscription happens after Controller is assigned, so no event can reach a handler while
        /// the controller is still null.
        /// </summary>
        public DominoKelilingGameNetworkSFS2X(DominoKelilingGameController controller) : base(SmartFox.SFSInterface.SFS2X)
        {
            Controller = controller;
            SubscribeEvents(Connector);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the same four handlers that SubscribeEvents attached, so the connector stops
            // calling into this object.
            UnSubscribeEvents(Connector);
        }

        protected override void SubscribeEvents(SmartfoxConnector connector)
        {
            // With no valid connector nothing is attached, and the matching guard in
            // UnSubscribeEvents skips removal in the same case.
            if (!IsValid) return;

            Connector.On2XExtensionResponse += OnExtensionResponse;
            Connector.OnConnectionLost += OnConnectionLost;
            Connector.OnUserLeaveRoom += OnUserLeaveRoom;
            Connector.OnModeratorMessage += OnModeratorMessage;
        }

        protected override void UnSubscribeEvents(SmartfoxConnector connector)
        {
            if (!IsValid) return;

            Connector.On2XExtensionResponse -= OnExtensionResponse;
            Connector.OnConnectionLost -= OnConnectionLost;
            Connector.OnUserLeaveRoom -= OnUserLeaveRoom;
            Connector.OnModeratorMessage -= OnModeratorMessage;
        }

        protected void OnConnectionLost(string reason)
        {
            if (!IsValid) return;

            // Both loading indicators are dismissed first so they do not cover the disconnect
            // dialog.
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();

            BELMEZA.Log(string.Format("OnConnectionLost: reason={0}, {1}", reason, disconnectionReason));

            string msg = "";
            // The network-error line is appended only when the device reports no internet or the
            // reason is exactly "unknown". Otherwise msg stays empty and the body is just the
            // localized disconnectionReason.
            if (!DWGlobal.Instance.Internet_Available || reason == "unknown")
                msg = msg = string.Format("\n{0}", DWLocalizationManager.GetString("NETWORK_ERROR"));

            UIManage.ShowMessageDialog(
                DWLocalizationManager.GetString("Disconnect"),
                DWLocalizationManager.GetString(disconnectionReason)+msg,
                UIMessageDialogActionStyle.Ok,
                delegate (UIMessageDialogAction dialogAction)
                {
                    // Confirming the dialog clears the exit flag, which also ends a running
                    // RequestExitToLobby loop. It always returns to the lobby, whatever backScene
                    // holds.
                    Controller.IsExitToLobbyRunning = false;
                    Controller.BackToScene("scene_lobby");
                }
            );
            // The dialog text was already built from the old value, so resetting here makes a
            // moderator message affect only this one disconnect.
            disconnectionReason = "messdc";
        }

        protected void OnUserLeaveRoom(int roomId, string user, bool isMe)
        {
            if (!IsValid) return;

            BELMEZA.Log(string.Format("OnUserLeaveRoom: cmd={0}, data={1}", user, isMe));

            // Leave events for other users are only logged; only this user's own leave can change
            // scene.
            if (isMe)
            {
                // Clearing the flag lets the RequestExitToLobby loop end on its next frame, so its
                // timeout fallback does not fire as well.
                Controller.IsExitToLobbyRunning = false;
                
                // During a table switch, this leave is the first half of IEChangeRoom. The scene
                // stays, and the join that follows takes over.
                if(!isChangeRoomFlag)
                {
                    Controller.BackToScene(backScene);
                }
            }
        }

        protected void OnModeratorMessage(string message, string user, object data)
        {
            BELMEZA.Log(string.Format("OnModeratorMessage: message={0}", message));
            // The message is stored as a localization key and shown only if the connection later
            // drops; no dialog appears now.
            disconnectionReason = message;
        }

        protected void OnExtensionResponse(string cmd, SFSRoom room, SFSObject data, long packetId)
        {
            // Every response is logged with its full dump before dispatch. A command not listed in
            // the switch is logged and otherwise ignored.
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
                case "g_bet":
                    OnBet(data);
                    break;
                case "g_opencard":
                    OnOpenCard(data);
                    break;
                case "g_dealerbuttonchange":
                    OnDealerButtonChange(data);
                    break;
                case "g_startgame":
                    OnStartGame(data);
                    break;
                case "g_finishgame":
                    OnFinishGame(data);
                    break;
                case "g_startbet":
                    OnStartBet(data);
                    break;
                case "g_dealcards":
                    OnDealCards(data);
                    break;
                case "g_dealhole":
                    OnDealHole(data);
                    break;
                case "g_gameno":
                    OnUpdateGameNo(data);
                    break;
                case "g_showdown":
                    OnShowDown(data);
                    break;
                case "g_clear":
                    OnClearGame(data);
                    break;
                case "g_buyjackpotsuccess":
                    OnBuyJackpot(data);
                    break;
                case "g_winjackpot":
                    OnWinJackpot(data);
                    break;
                case "g_runningtext":
                    OnRunningText (data);
                    break;
                case "g_updateglobaljackpot":
                    OnUpdateGlobalJackPot(data);
                    break;
                case "g_getroomlist":
                    OnGetRoomList(data);
                    break;
                // This response uses a command name without the g_ prefix, the same name
                // SendJoinRoomById sends.
                case "joinRoomByTableId":
                    OnJoinRoomByTableId(data);
                    break;
            }
        }

        /// <summary>
        /// Sends a keepConnect request through the connector itself rather than through this
        /// class's Send.
        /// </summary>
        public void Ping()
        {
            if (!IsValid) return;

            // The keep-alive is skipped while a connection is being made, when there is no
            // connection, or while the connector is changing server.
            if (Connector.IsConnecting || !Connector.IsConnected || (Connector.IsConnected && Connector.IsChangingServer))
                return;
            Connector.Send(SmartFox2XRequest.Create("keepConnect"));
        }

        /// <summary>
        /// Runs the same exit checks as BackToScene, with the lobby as the target.
        /// </summary>
        public void GoToLobby()
        {
            BackToScene("scene_lobby");
        }

        /// <summary>
        /// Chooses one of three exits. With no connection, the controller changes scene at once.
        /// While this user is in a hand, a dialog refuses and its OK cancels the exit request.
        /// Otherwise the room is left, and the scene change waits for the leave confirmation.
        /// </summary>
        public void BackToScene(string sceneName)
        {
            // The scene is stored even when the exit is refused, so a later leave event still uses
            // it.
            backScene = sceneName;
            if (!Connector.IsConnected)
            {
                Controller.BackToScene(backScene);
            }
            else if (Controller.Model.IsMePlaying)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok,
                action => { Controller.CancelRequestExit(); });
            }
            else
            {
                // The watchdog starts before LeaveRoom, so a confirmation that never arrives still
                // ends in the lobby after REQUEST_TIME_OUT.
                DWSceneManager.Instance.StartCoroutine(RequestExitToLobby());
                Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
                UIManage.IsLoadingModelVisible = true;
            }
        }

        /// <summary>
        /// Polls once per frame while the controller's exit flag is set. If OnUserLeaveRoom clears
        /// the flag first, the loop ends and waits one more frame. If the time runs out first, the
        /// coroutine clears the flag itself and forces the lobby; for example, started at fixedTime
        /// 10, it gives up on the first frame after 25. If the flag is already false at start, it
        /// waits one frame and ends.
        /// </summary>
        IEnumerator RequestExitToLobby()
        {
            float timeOutAt = Time.fixedTime + REQUEST_TIME_OUT;
            while (Controller.IsExitToLobbyRunning)
            {
                if (Time.fixedTime > timeOutAt)
                {
                    Controller.IsExitToLobbyRunning = false;
                    // The fallback always targets the lobby, not backScene.
                    Controller.BackToScene("scene_lobby");
                    yield break;
                }
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// G_GET_INFO
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnGetInfo(SFSObject sfsObject)
        {
            // The table is wiped before the error check, so an error response leaves an empty
            // table under the error dialog.
            Controller.ClearHand();
            Controller.ClearView();
            Controller.ClearAllSeatModels();
            Controller.UpdateSeatVisible();
            Controller.HideTimer();

            // g_getinfo is the full table snapshot, requested after joining and after a table
            // switch. On error the loading overlay is dismissed here, because the success path
            // only dismisses it at the very end.
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            string now = data.GetUtfString("now");
            
            string tableName = data.GetUtfString("tableName");
            // Marks the current table in the table list, matched by its name.
            Controller.View.TableListView.SetCurrRoom(tableName);
            
            double minBuy = data.GetUnstableNumber("minBuy");
            double maxBuy = data.GetUnstableNumber("maxBuy");
            double minBet = data.GetUnstableNumber("minBet");
            double userBalance = DWGlobal.Instance.CurrencyInfo.Balance;
            int round = data.GetUnstableNumberInt32("round");
            int gameNo = data.GetUnstableNumberInt32("gameNo");
            int activeBetTime = data.GetUnstableNumberInt32("betTime");
            int maxPlayer = data.GetUnstableNumberInt32("maxPlayer");
            int dealerButton = data.GetUnstableNumberInt32("dealerButton");
            int[] chipList = data.GetArrayInt32("chipList");
            bool chatEnabled = data.GetBool("chatEnabled");
            bool isJoinBetting = data.GetBool("isPlaying");
            
            // The title is the upper-cased table name on one line and the buy-in range in yellow
            // rich text on the next. For example, a table "gold" with buy-ins 1000 and 5000 gives
            // "GOLD" above "1000/5000", each number formatted by the currency helper.
            string roomTitle = string.Format("{0}\n<color=yellow>{1}/{2}</color>",
                tableName.ToUpper(), 
                BELMEZA.Utils.ConvertToCurrencyWithoutFloating(minBuy),
                BELMEZA.Utils.ConvertToCurrencyWithoutFloating(maxBuy));

            // The seat layout for maxPlayer seats is applied before the player loop below fills
            // any seat.
            Controller.ApplyLayouts(maxPlayer);
            Controller.ClearView();
            // The table-level isPlaying flag tells the controller whether a hand is already
            // running when the snapshot is taken.
            Controller.UpdateGamePlaying(isJoinBetting);
            
            /// my balance ///
            Controller.UpdateUserInfo(DWGlobal.Instance.UserId, DWGlobal.Instance.Balance);
            
            Controller.UpdateRoomInfo(tableName, maxPlayer, minBuy, maxBuy);
            // The snapshot's game number is shown as the current period; g_startgame and g_gameno
            // update it later.
            Controller.UpdatePeriod(gameNo);
            Controller.UpdateRoomTitle(roomTitle);
            Controller.UpdateDealer(dealerButton);
            Controller.UpdateWaitingMessage(DWLocalizationManager.GetString("GAME_WAITING"));

            // Each entry seats its user and restores that seat's cards. For a player in the
            // current hand, the cards are dealt at once without animation, face down unless that
            // player has already opened them.
            ISFSArray players = data.GetSFSArray("players");
            for (int i = 0; i < players.Count; i++)
            {
                ISFSObject userData = players.GetSFSObject(i);
                string userId = userData.GetUtfString("userId");
                string avatar = userData.GetUtfString("avatar");
                string nickName = userData.GetUtfString("nickName");
                double buyIn = userData.GetUnstableNumber("buyIn");
                double buyJackpot = userData.GetUnstableNumber("buyJackpot");
                int vip = userData.GetUnstableNumberInt32("vip");
                int state = userData.GetUnstableNumberInt32("state");
                int seatNo = userData.GetUnstableNumberInt32("seatNo");
                int giftId = userData.GetUnstableNumberInt32("giftId");
                int betAmount = userData.GetUnstableNumberInt32("betAmount");
                bool isJoinBetting2 = userData.GetBool("isPlaying");
                bool isOpenCard = userData.GetBool("isOpenCard");
                
                int[] cardCodesArray = userData.GetArrayInt32("cards");
                List<DominoCardData> cardCodes = new List<DominoCardData>(ConvertCardFromCodes(cardCodesArray));
                // The buy-in value is passed for both money arguments of TakeSit.
                Controller.TakeSit(userId, seatNo, avatar, buyIn, buyIn);
                Controller.UpdateCards(seatNo, cardCodes);
                Controller.UpdateUserPlaying(userId, isJoinBetting2);
                if(isJoinBetting2)
                {
                    // The last argument is true while the cards are still closed, so unopened
                    // hands stay face down.
                    Controller.DealCardsImmediately(seatNo, cardCodes, !isOpenCard);
                    if(isOpenCard)
                    {
                        DominoKelilingSeatModel seatModel = Controller.GetSeatBySeatNo(seatNo);
                        // Points are computed from the raw codes in pairs. Four codes give two
                        // values, each being the pair's summed card values modulo 10.
                        int[] pointHands = Convert4CardToValueHand(cardCodesArray);
                        // If the seat lookup comes back null, the points are skipped and only the
                        // cards are shown.
                        if(seatModel != null)
                        {
                            seatModel.SeatView.ShowTotalPoint(pointHands);
                        }
                    }
                }
            }

            ISFSObject jackpotPrizeListSFSObject = data.GetSFSObject("jackpotPrizeList");
            double jackpotPrizeList1 = jackpotPrizeListSFSObject.GetUnstableNumber("prize1");
            double jackpotPrizeList2 = jackpotPrizeListSFSObject.GetUnstableNumber("prize2");
            double jackpotPrizeList3 = jackpotPrizeListSFSObject.GetUnstableNumber("prize3");
            double[] jackpotPrizeLists = new[] {jackpotPrizeList1, jackpotPrizeList2, jackpotPrizeList3};
            
            ISFSObject jackpotPayoutSFSObject = data.GetSFSObject("jackpotPayout");
            double jackpotPayout1 = jackpotPayoutSFSObject.GetUnstableNumber("jpPureSmall");
            double jackpotPayout2 = jackpotPayoutSFSObject.GetUnstableNumber("jpPureLarge");
            double jackpotPayout3 = jackpotPayoutSFSObject.GetUnstableNumber("jpDouble");
            double jackpotPayout4 = jackpotPayoutSFSObject.GetUnstableNumber("jpSixValvanix");
            // The array is built in reverse of the read order: jpSixValvanix first, then jpDouble,
            // jpPureLarge and jpPureSmall. UpdateJackpotPayouts receives it in that order.
            double[] jackpotPayouts = new[] {jackpotPayout4, jackpotPayout3, jackpotPayout2, jackpotPayout1};
            Controller.UpdateJackpotPayouts(jackpotPayouts);
            // Loading is dismissed only after the whole snapshot has been applied.
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();
        }

        /// <summary>
        /// G_UPDATE_BUY_IN
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnUpdateBuyIn(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0) 
            {
                
            }
            else
            {
                // The update targets the user and seat named in the payload, so it can change any
                // seat's balance, not only this user's.
                string userId = data.GetUtfString("userId");
                int seatNo = data.GetUnstableNumberInt32("seatNo");
                double buyIn = data.GetUnstableNumber("buyIn");
                Controller.UpdateBalance(userId, seatNo, buyIn);
            }
        }

        /// <summary>
        /// G_UPDATE_BALANCE
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnUpdateBalance(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            double balance = data.GetUnstableNumber("balance");

            // The balance belongs to this user. The seat number passed is -1 when the model holds
            // no seat for this user.
            Controller.UpdateBalance(DWGlobal.Instance.UserId, Model.Me!=null?Model.Me.seatNo:-1, balance);
        }

        /// <summary>
        /// G_DEALER_BUTTON_CHANGE
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnDealerButtonChange(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            int dealer = data.GetUnstableNumberInt32("dealer");

            // Moves the dealer marker to the new seat and resets the waiting message for the next
            // hand.
            Controller.UpdateDealer(dealer);
            Controller.UpdateWaitingMessage(DWLocalizationManager.GetString("GAME_WAITING"));
        }

        /// <summary>
        /// G_START_BET
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnStartBet(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            // The bet countdown arrives as a 64-bit number and is narrowed to int before the bet
            // view shows it.
            int time = (int)data.GetUnstableNumberInt64("time");
            Controller.ShowBetView(time);
            Controller.AddStateLog(DWLocalizationManager.GetString("LOG_START_BET"));
        }

        /// <summary>
        /// G_START_GAME
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnStartGame(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            int gameNo = data.GetUnstableNumberInt32("gameNo");
            int time = (int)data.GetUnstableNumberInt64("time");
            // Betting closes as the hand starts: the bet view hides, the period number updates,
            // and the card view opens with its countdown.
            Controller.HideBetView();
            Controller.UpdatePeriod(gameNo);
            Controller.ShowCardView(time);
            Controller.UpdateGamePlaying(true);
            Controller.AddStateLog(DWLocalizationManager.GetString("LOG_START_GAME"));
        }

        /// <summary>
        /// G_FINISH_GAME
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnFinishGame(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            // This runs before the error check, so the jackpot winner panel is hidden even when
            // the finish response carries an error.
            Controller.HideJackpotWinner();
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }
            Controller.UpdateGamePlaying(false);
            // Each seat in the model is marked as not playing, looked up by the user id stored on
            // that seat.
            for (int i = 0; i < Model.Seats.Count; i++)
            {
                Controller.UpdateUserPlaying(Model.Seats[i].userId, false);
            }
        }

        /// <summary>
        /// G_SHOWDOWN
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnShowDown(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            // The countdown stops, and the result is settled in three groups: winners, losers and
            // an optional dealer entry.
            Controller.HideTimer();
            Controller.AddStateLog(DWLocalizationManager.GetString("LOG_GAME_SHOWDOWN"));

            ISFSArray winners = data.GetSFSArray("winners");
            for (int i = 0; i < winners.Count; i++)
            {
                ISFSObject playerData = winners.GetSFSObject(i);
                string user = playerData.GetUtfString("user");
                int seatNo = playerData.GetUnstableNumberInt32("seatNo");
                double winAmount = playerData.GetUnstableNumber("winAmount");
                double feeAmount = playerData.GetUnstableNumber("feeAmount");
                
                int[] cards = playerData.GetArrayInt32("cards");
                // Winner chips move from the dealer. The win and fee amounts are shown together
                // with the winner's cards as a colored log string, and then the win is added to
                // that seat's balance.
                Controller.MoveChipFromDealer(seatNo);
                Controller.ShowWinLose(seatNo, winAmount, feeAmount, GetLogCard(cards));
                Controller.AddBalance(user, seatNo, winAmount);
            }

            ISFSArray losers = data.GetSFSArray("losers");
            for (int i = 0; i < losers.Count; i++)
            {
                ISFSObject playerData = losers.GetSFSObject(i);
                string user = playerData.GetUtfString("user");
                int seatNo = playerData.GetUnstableNumberInt32("seatNo");
                double loseAmount = playerData.GetUnstableNumber("loseAmount");
                int[] cards = playerData.GetArrayInt32("cards");
                // Loser amounts arrive positive and are negated. A loseAmount of 200 is shown and
                // applied as -200, with no fee and no card text.
                Controller.MoveChipToDealer(seatNo);
                Controller.ShowWinLose(seatNo, -loseAmount, 0, "");
                Controller.AddBalance(user, seatNo, -loseAmount);
            }

            // The dealer entry may be missing. When present, its winLoseAmount is shown and added
            // as sent, with no chip movement.
            ISFSObject dealer = data.GetSFSObject("dealer");
            if(dealer != null)
            {
                string user = dealer.GetUtfString("user");
                int seatNo = dealer.GetUnstableNumberInt32("seatNo");
                double winAmount = dealer.GetUnstableNumber("winLoseAmount");
                double feeAmount = dealer.GetUnstableNumber("feeAmount");
                int[] cards = dealer.GetArrayInt32("cards");
                Controller.ShowWinLose(seatNo, winAmount, feeAmount, GetLogCard(cards));
                Controller.AddBalance(user, seatNo, winAmount);
            }
            
            DWSoundLoader.PlaySound("chips_winner");
            // A screenshot of the result is captured with a 1f argument, after the chip sound
            // starts.
            Controller.CaptureScreenShot(1f);
        }

        /// <summary>
        /// Formats cards as rich text for the result line. The first card is purple and followed by
        /// a comma; every later card is blue. Each card is written as the integer values of its
        /// rank and suit enums, as rank:suit. Two cards give "(" + purple "r:s," + blue "r:s" +
        /// ")". An empty array gives an empty string without parentheses.
        /// </summary>
        string GetLogCard(int[] cards)
        {
            DominoCardData[] cardDatas = ConvertCardFromCodes(cards);
            string log = string.Empty;
            for (int i = 0; i < cardDatas.Length; i++)
            {
                if (i == 0)
                    log += string.Format("<color=#BA42F9FF>{0}:{1},</color>", (int)cardDatas[i].rank, (int)cardDatas[i].suit);
                else
                    log += string.Format("<color=#3A79F6FF>{0}:{1}</color>", (int)cardDatas[i].rank, (int)cardDatas[i].suit);
            }
            if (!string.IsNullOrEmpty(log))
                log = string.Format("({0})", log);
            return log;
        }

        /// <summary>
        /// G_CLEAR
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnClearGame(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            // Only the hands are cleared; seats, balances and the period number stay as they are.
            Controller.ClearHand();
        }

        /// <summary>
        /// G_DEAL_CARDS
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnDealCards(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            // Seat numbers are collected in payload order. Each player is marked as in the hand
            // before the deal animation starts for those seats.
            List<int> listPlayer = new List<int>();
            ISFSArray players = data.GetSFSArray("players");
            for (int i = 0; i < players.Count; i++)
            {
                ISFSObject playerData = players.GetSFSObject(i);
                string userId = playerData.GetUtfString("userId");
                int seatNo = playerData.GetUnstableNumberInt32("seatNo");
                
                Controller.UpdateUserPlaying(userId, true);
                listPlayer.Add(seatNo);
            }

            // Stored for OnBuyJackpot, which passes it on when it shows a jackpot purchase.
            totalPlayer = listPlayer.Count;
            Controller.DealCards(listPlayer);
        }

        /// <summary>
        /// G_DEAL_HOLE
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnDealHole(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            // The seat number selects whose cards are replaced.
            string userId = data.GetUtfString("userId");
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            int[] cardCodes = data.GetArrayInt32("cards");
            // Any code of -1 converts to a card back, so a seat can hold face-down placeholders.
            Controller.UpdateCards(seatNo, new List<DominoCardData>(ConvertCardFromCodes(cardCodes)));
        }

        /// <summary>
        /// G_GAME_NO_CHANGE
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnUpdateGameNo(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            int gameNo = data.GetUnstableNumberInt32("gameNo");
            Controller.UpdatePeriod(gameNo);
        }

        /// <summary>
        /// G_SIT
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnTakeSit(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            // Loading is dismissed before the error check, so a refused seat request also clears
            // it.
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();
            if (errorCode != 0)
            {
                // Here the error message is treated as a localization key, whereas most handlers
                // show it as sent.
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
                return;
            }

            string userId = data.GetUtfString("userId");
            string nickName = data.GetUtfString("nickName");
            string avatar = data.GetUtfString("avatar");
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            int betAmount = data.GetUnstableNumberInt32("betAmount");
            int giftId = data.GetUnstableNumberInt32("giftId");
            int vip = data.GetUnstableNumberInt32("vip");
            int state = data.GetUnstableNumberInt32("state");
            // buyIn is narrowed to long before TakeSit, which drops any fractional part.
            long buyIn = (long)data.GetUnstableNumber("buyIn");
            long buyJackpot = (long)data.GetUnstableNumber("buyJackpot");
            int[] cardCodes = data.GetArrayInt32("cards");
            
            Controller.TakeSit(userId, seatNo, avatar, buyIn, buyIn);
            // Refreshes the bet view for the seat that was just taken.
            Controller.UpdateBetView(userId, seatNo);
            // The log line is the user's colored name followed by the localized sit text.
            Controller.AddLog(string.Format("{0} {1}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_SIT")));
        }

        /// <summary>
        /// G_STAND_UP
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnStandUp(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
                return;
            }

            string user = data.GetUtfString("user");
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            // The log line is written before StandUp vacates the seat.
            Controller.AddLog(string.Format("{0} {1}", Controller.GetColorName(user), DWLocalizationManager.GetString("LOG_STAND")));
            
            Controller.StandUp(user, seatNo);
        }

        /// <summary>
        /// G_BET
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnBet(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();
            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
                return;
            }

            string user = data.GetUtfString("user");
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            // The amount is read as a number and truncated to int for the bet and the log.
            int amount = (int)data.GetUnstableNumber("amount");
            
            Controller.Bet(user, seatNo, amount);
            DWSoundLoader.PlaySound("chips_winner");
            // Only this user's own bet updates the remembered last bet and closes the bet view.
            if (user == DWGlobal.Instance.UserId)
            {
                Controller.UpdateLastBet(amount);
                Controller.HideBetView();
            }
            
            Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName(user), DWLocalizationManager.GetString("LOG_BET"), amount));
        }

        /// <summary>
        /// G_OPEN_CARD
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnOpenCard(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            string userId = data.GetUtfString("userId");
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            int[] cardCodes = data.GetArrayInt32("cards");
            // Points come from the raw codes. For example, codes 300005 and 400006 give (3+5)%10 =
            // 8 and (4+6)%10 = 0, so the pair scores (8+0)%10 = 8.
            int[] pointHands = Convert4CardToValueHand(cardCodes);
            Controller.ShowCards(seatNo, pointHands, new List<DominoCardData>(ConvertCardFromCodes(cardCodes)));
            // The open-card controls close only when the opener is this user.
            if (userId == DWGlobal.Instance.UserId)
            {
                Controller.HideCardView();
            }
            
            Controller.AddLog(string.Format("{0} {1}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_OPEN_CARD")));
        }

        /// <summary>
        /// G_EMOJI
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnEmoticon(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            int seatNo = data.GetUnstableNumberInt32("seatNo");
            string userId = data.GetUtfString("userId");
            string nickName = data.GetUtfString("nickName");
            string emo = data.GetUtfString("emo");
            // The emo string is split on underscores: "a_b" gives type "a" and name "b". Anything
            // after a second underscore is dropped, and a string with no underscore throws when
            // index 1 is read.
            string emoticonType = emo.Split('_')[0];
            string emoticonName = emo.Split('_')[1];
            Controller.ShowEmoticon(seatNo, emoticonType, emoticonName);
        }

        /// <summary>
        /// G_CHAT
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnChatMessage(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            int seatNo = data.GetUnstableNumberInt32("seatNo");
            string userId = data.GetUtfString("userId");
            string nickName = data.GetUtfString("nickName");
            string message = data.GetUtfString("message");

            // The message appears as a bubble at the seat and is also appended to the chat log
            // under the user id.
            Controller.ShowChatMessage(seatNo, message);
            Controller.AddChat(userId, message);
        }

        /// <summary>
        /// G_RUNNING_TEXT
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnRunningText(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            string runningText = data.GetUtfString("runningText");
            string globalNews = data.GetUtfString("globalNews");

            // The runningText field is passed to the ticker.
            Controller.UpdateRunningText(runningText);
        }

        /// <summary>
        /// G_WIN_JACKPOT
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnWinJackpot(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            string userId = data.GetUtfString("user");
            string prizeName = data.GetUtfString("prizeName");
            double jackpot = data.GetUnstableNumber("jackpot");
            int prizeType = data.GetUnstableNumberInt32("prizeType");
            int seatNo = data.GetUnstableNumberInt32("seatNo");

            // Other seats get the jackpot added to their balance before the winner panel is shown;
            // this user's own balance is left unchanged here.
            if (userId != DWGlobal.Instance.UserId)
            {
                Controller.AddBalance(userId, seatNo, jackpot);
            }

            Controller.ShowJackpotWinner(userId, seatNo, jackpot, prizeType, prizeName);
            Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_WIN_JACKPOT"), jackpot));
        }

        /// <summary>
        /// G_BUY_JACKPOT
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnBuyJackpot(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
                return;
            }

            string userId = data.GetUtfString("userId");
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            int amount = data.GetUnstableNumberInt32("amount");

            // The purchase amount is subtracted from the seat's balance. The jackpot display also
            // receives the player count from the last deal.
            Controller.AddBalance(userId, seatNo, -amount);
            Controller.ShowBoughtJackpot(userId, seatNo, amount, totalPlayer);
            Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_BUY_JACKPOT"), amount));
        }

        /// <summary>
        /// G_UPDATE_GLOBAL_JACKPOT
        /// </summary>
        /// <param name="sfsObject"></param>
        void OnUpdateGlobalJackPot(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            double globalJackpot = data.GetUnstableNumber("globalJackpot");
            // Shows the global jackpot value as sent.
            Controller.UpdateGlobalJackpot(globalJackpot);
        }

        /// <summary>
        /// Requests the table snapshot handled by OnGetInfo. SendGetInfo sends the same command
        /// without the IsValid guard.
        /// </summary>
        public void Joined()
        {
            if (!IsValid) return;
            Send(SmartFox2XRequest.Create("g_getinfo"));
        }

        public void SendTakeSeat(int seatNo, double buyIn)
        {
            if (!IsValid) return;
            // The payload carries only the seat number, under the key "seatNo".
            Send(SmartFox2XRequest.Create("g_sit", new SFSObject().Append("seatNo", seatNo)));
        }

        public void SendStandUp()
        {
            if (!IsValid) return;
            // Standing up during a hand is refused with the same dialog BackToScene uses, and the
            // pending exit request is cancelled.
            if (Controller.Model.IsMePlaying)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"),
                    UIMessageDialogActionStyle.Ok,
                    action => { Controller.CancelRequestExit(); });
            }
            else
            {
                Send(SmartFox2XRequest.Create("g_standup", new SFSObject()));
            }
        }

        public void SendOpenCards()
        {
            if (!IsValid) return;
            // The request carries no fields.
            Send(SmartFox2XRequest.Create("g_opencard", new SFSObject()));
        }

        public void SendBet(int betAmount)
        {
            // The outgoing key is bet_amount, while OnBet reads the echoed bet under amount.
            Send(SmartFox2XRequest.Create("g_bet", new SFSObject().Append("bet_amount", betAmount)));
        }

        public void SendChat(string message)
        {
            Send(SmartFox2XRequest.Create("g_chat", new SFSObject().Append("message", message)));
        }

        public void SendEmoticon(string emo)
        {
            // The string is sent as given. OnEmoticon expects the echoed value to hold a type and
            // a name joined by an underscore.
            Send(SmartFox2XRequest.Create("g_emoji", new SFSObject().Append("emo", emo)));
        }

        public void SendBuyJackpot(bool isBuy, int buyAmount)
        {
            if (!IsValid) return;
            // The payload holds the isBuy flag and the amount.
            Send(SmartFox2XRequest.Create("g_buyjackpot", new SFSObject().Append("isBuy", isBuy).Append("amount", buyAmount)));
        }
        
        void OnGetRoomList(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                // The error text is used as a localization key and shown with the dialog's default
                // action style.
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage));
                return;
            }
            ISFSArray listRoom = data.GetSFSArray("listRoom");

            // The listRoom array is handed straight to the table list view, which builds its
            // entries from it.
            Controller.View.TableListView.OnLoadResource(listRoom);
        }

        public void OnJoinRoomByTableId(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            // On success, the new table's snapshot is requested and the table list closes. On
            // failure, the localized error is shown, and confirming it returns to the lobby.
            if (errorCode == 0)
            {
                SendGetInfo();
                
                Controller.View.TableListView.Hide();
            }
            else
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok,
                    delegate (UIMessageDialogAction dialogAction)
                    {
                        Controller.BackToScene("scene_lobby");
                    });
            }
            
            // The flag is cleared on both outcomes, so later leave events can change scene again.
            isChangeRoomFlag = false;
            UIManage.HideLoading();
        }

        public void SendGetInfo()
        {
            Send(SmartFox2XRequest.Create("g_getinfo"));
        }

        public void SendLeaveRoom()
        {
            // Leaves whichever room the connector reports as active.
            Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
        }

        public void SendJoinRoomById(int _tableId)
        {
            // Sent through the connector directly, not through this class's Send.
            Connector.Send(SmartFox2XRequest.Create("joinRoomByTableId", new SFSObject().Append("tableId", _tableId)));
        }

        public void SendChangeRoomById(int _tableId)
        {
            // The loading overlay stays up until OnJoinRoomByTableId hides it.
            UIManage.ShowLoading(false);
            // The flag is set before leaving so the resulting leave event does not send the user
            // to another scene.
            isChangeRoomFlag = true;
            DWSceneManager.Instance.StartCoroutine(IEChangeRoom(_tableId));
        }

        /// <summary>
        /// Leaves the current room, waits one second, then asks to join the table by id.
        /// OnJoinRoomByTableId handles the answer.
        /// </summary>
        IEnumerator IEChangeRoom(int _tableId)
        {
            SendLeaveRoom();
            yield return new WaitForSeconds(1);
            SendJoinRoomById(_tableId);
        }

        /// <summary>
        /// Requests the table list; the g_getroomlist response fills the table list view through
        /// OnGetRoomList.
        /// </summary>
        public void SendRequestListRoom()
        {
            Send(SmartFox2XRequest.Create("g_getroomlist", new SFSObject()));
        }
        #region Util

        /// <summary>
        /// Values 0 to 5 map to Suit0 to Suit5. Every other value, including negatives, maps to
        /// Suit6.
        /// </summary>
        static DominoCardSuit ConvertCardSuit(int suit)
        {
            switch (suit)
            {
                case 0: return DominoCardSuit.Suit0;
                case 1: return DominoCardSuit.Suit1;
                case 2: return DominoCardSuit.Suit2;
                case 3: return DominoCardSuit.Suit3;
                case 4: return DominoCardSuit.Suit4;
                case 5: return DominoCardSuit.Suit5;
                default: return DominoCardSuit.Suit6;
            }
        }
        
        /// <summary>
        /// Values 0 to 5 map to Rank0 to Rank5. Every other value, including negatives, maps to
        /// Rank6.
        /// </summary>
        static DominoCardRank ConvertCardRank(int rank)
        {
            switch (rank)
            {
                case 0: return DominoCardRank.Rank0;
                case 1: return DominoCardRank.Rank1;
                case 2: return DominoCardRank.Rank2;
                case 3: return DominoCardRank.Rank3;
                case 4: return DominoCardRank.Rank4;
                case 5: return DominoCardRank.Rank5;
                default: return DominoCardRank.Rank6;
            }
        }

        /// <summary>
        /// A code of -1 becomes a card back with Back for both rank and suit. Any other code is
        /// split by integer division and remainder, so 300005 gives rank 3 and suit 5. The division
        /// is already integer, so FloorToInt receives a whole number. Parts outside 0 to 5 fall
        /// into the sixth rank or suit.
        /// </summary>
        static DominoCardData ConvertCardCode(int code)
        {
            if(code == -1)
            {
                return new DominoCardData { suit = DominoCardSuit.Back, rank = DominoCardRank.Back };
            }
            int rank = Mathf.FloorToInt(code / 100000);
            int suit = Mathf.FloorToInt(code % 100000);

            DominoCardRank dominoRank = ConvertCardRank(rank);
            DominoCardSuit dominoSuit = ConvertCardSuit(suit);

            return new DominoCardData { suit = dominoSuit, rank = dominoRank };
        }

        /// <summary>
        /// Converts each code in order into card data. An empty array gives an empty result.
        /// </summary>
        public static DominoCardData[] ConvertCardFromCodes(int[] _cardCodes)
        {
            List<DominoCardData> cards = new List<DominoCardData>();
            for (int i = 0; i < _cardCodes.Length; i++)
            {
                var code = _cardCodes[i];
                DominoCardData card = ConvertCardCode(code);
                if (card == null)
                	continue;
                cards.Add(card);
            }

            return cards.ToArray();
        }

        /// <summary>
        /// A card's value is rank plus suit modulo 10, using the same split as ConvertCardCode; for
        /// example, 500006 gives 11 % 10 = 1. A code of 0 scores 0.
        /// </summary>
        static int CardValue(int code)
        {
            if (code == 0)
                return 0;
            int rank = Mathf.FloorToInt(code / 100000);
            int suit = Mathf.FloorToInt(code % 100000);

            return (rank + suit) % 10;
        }

        /// <summary>
        /// Sums the card values and takes modulo 10 again, so cards worth 8 and 5 score 3.
        /// </summary>
        static int CountPoint(int[] cardCodes)
        {
            int sum = 0;
            for (int i = 0; i < cardCodes.Length; i++)
            {
                sum += CardValue(cardCodes[i]);
            }
            return sum % 10;
        }

        /// <summary>
        /// Splits the codes into consecutive pairs and scores each pair with CountPoint; a final
        /// unpaired card is scored alone. Four codes give two scores, three codes give two scores
        /// (the second from the last card alone), and no codes give an empty array.
        /// </summary>
        public static int[] Convert4CardToValueHand(int[] cardCodes)
        {
            List<int> valueHand = new List<int>();
            int spitHand = 0;
            List<int> handCardCodes = new List<int>();
            for (int i = 0; i  < cardCodes.Length; i++)
            {
                handCardCodes.Add(cardCodes[i]);
                spitHand++;
                // The second test closes the group at the last index when it holds a single card.
                // When the last card completes a pair, the first test has already closed the
                // group.
                if(spitHand >= 2 || (spitHand < 2 && i == cardCodes.Length -1))
                {
                    valueHand.Add(CountPoint(handCardCodes.ToArray()));
                    handCardCodes = new List<int>();
                    spitHand = 0;
                }
            }
            return valueHand.ToArray();
        }
        #endregion
    }
}
