/*
 * Connects a Poker Dice table screen to a SmartFox 2X game extension, with server pushes going in
 * and player actions going out. Connection events and extension responses arrive through the
 * connector. OnExtensionResponse routes each command name to one handler, which reads the
 * errorCode/errorMessage/data envelope and drives the PokerDiceGameController, its model and its
 * view. The outgoing Send methods build small SFSObject payloads, and the server answers each one
 * with a matching push. Leaving and changing tables share backScene, isChangeRoomFlag and the
 * controller's IsExitToLobbyRunning flag, so the order of the leave request, the user-leave event
 * and the join response matters.
 */
using System.Collections;
using System.Collections.Generic;
using Valvanix.Common;
using Valvanix.Controller.Games.PokerDice.Controller;
using Valvanix.Controller.Games.PokerDice.View;
using Valvanix.Manager;
using SmartFox;
using SmartFox.V2X;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using Action = System.Action;
using UnityEngine;
using static Frameworks.Casino.DiceCard;
using Valvanix.Controller.Games.PokerDice.Model;

namespace Valvanix.Controller.Games.PokerDice.Network
{
    /// <summary>
    /// One instance belongs to one table controller. It subscribes to connector events when it is
    /// built and unsubscribes in OnDestroy, so handlers stop firing once the screen is torn down.
    /// </summary>
    public class PokerDiceGameNetworkSFS2X : SmartFoxController, PokerDiceGameNetworkInterface
    {
        /// <summary>
        /// Declared with new, so it hides any Controller member of SmartFoxController; code in this
        /// class reaches the table controller through this field.
        /// </summary>
        public new PokerDiceGameController Controller = null;
        /// <summary>
        /// Model and View read through Controller on every access, so they follow whatever the
        /// controller holds at that moment.
        /// </summary>
        public PokerDiceGameModel Model { get { return Controller.Model; } }
        public PokerDiceGameView View { get { return Controller.View; } }

        /// <summary>
        /// Seconds that RequestExitToLobby waits, measured against Time.fixedTime, before it forces
        /// a return to the lobby.
        /// </summary>
        const float REQUEST_TIME_OUT = 15;
        /// <summary>
        /// Set by BackToScene and read by OnUserLeaveRoom, so the scene picked when exit was
        /// requested is the one loaded once the server confirms the leave.
        /// </summary>
        private string backScene = "scene_lobby";
        /// <summary>
        /// Used as a localization key for the disconnect dialog. A moderator message replaces it,
        /// and OnConnectionLost sets it back to this default after showing the dialog.
        /// </summary>
        private string disconnectionReason = "messdc";
        /// <summary>
        /// Passed to ShowBoughtJackpot. It is private and no line of this class assigns it, so it
        /// keeps its initial 0.
        /// </summary>
        private int totalPlayer = 0;

        /// <summary>
        /// Set while a table change is in progress so that OnUserLeaveRoom does not leave the scene
        /// between the leave and the join. OnJoinRoomByTableId clears it on both success and
        /// failure.
        /// </summary>
        public bool isChangeRoomFlag = false;

        /// <summary>
        /// The base is built for the SFS2X interface before the controller is stored. Handlers are
        /// then attached at once, so responses that arrive right after construction already reach
        /// this object.
        /// </summary>
        public PokerDiceGameNetworkSFS2X(PokerDiceGameController controller) : base(SFSInterface.SFS2X)
        {
            Controller = controller;
            SubscribeEvents(Connector);
        }

        /// <summary>
        /// Runs the base teardown first, then detaches the four handlers attached in
        /// SubscribeEvents.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            UnSubscribeEvents(Connector);
        }

        /// <summary>
        /// Works on the Connector property, not the connector argument. Each += here must be
        /// matched by a -= in UnSubscribeEvents, or a destroyed screen keeps receiving events.
        /// </summary>
        protected override void SubscribeEvents(SmartfoxConnector connector)
        {
            // When the base reports the instance as not valid, nothing is attached, and the
            // matching unsubscribe is skipped for the same reason.
            if (IsValid == false)
                return;

            Connector.On2XExtensionResponse   += OnExtensionResponse;
            Connector.OnConnectionLost        += OnConnectionLost;
            Connector.OnUserLeaveRoom         += OnUserLeaveRoom;
            Connector.OnModeratorMessage      += OnModeratorMessage;
        }

        protected override void UnSubscribeEvents(SmartfoxConnector connector)
        {
            if (IsValid == false)
                return;

            Connector.On2XExtensionResponse   -= OnExtensionResponse;
            Connector.OnConnectionLost        -= OnConnectionLost;
            Connector.OnUserLeaveRoom         -= OnUserLeaveRoom;
            Connector.OnModeratorMessage      -= OnModeratorMessage;
        }

        /// <summary>
        /// Clears any loading overlay, then shows a disconnect dialog whose OK button clears the
        /// exit flag and returns to the lobby.
        /// </summary>
        protected void OnConnectionLost(string reason)
        {
            if (IsValid == false)
                return;

            // Both the loading flag and the loading overlay are cleared so the dialog is not
            // hidden behind a spinner.
            Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
            Ralnerex.UI.UIManage.HideLoading();
            DW.Log(string.Format("OnConnectionLost: reason={0}, {1}", reason, disconnectionReason));
            
            string des = "";
            // A second line holding the localized network error is added when the device reports
            // no internet or the reason is "unknown". For any other reason, des stays empty and
            // only the reason text shows.
            if (!DWGlobal.Instance.Internet_Available || reason == "unknown")
                des = des = string.Format("\n{0}", DWLocalizationManager.GetString("NETWORK_ERROR"));

            // The body is the localized disconnectionReason, so a moderator message received
            // earlier becomes the text of this dialog.
            Ralnerex.UI.UIManage.ShowMessageDialog(
                DWLocalizationManager.GetString("Disconnect"),
              DWLocalizationManager.GetString(disconnectionReason) + des, Ralnerex.UI.UIMessageDialogActionStyle.Ok, (dialogAction) =>
              {
                  Controller.IsExitToLobbyRunning = false;
                  Controller.BackToScene("scene_lobby");
              }, null, "General");

            // Restores the default reason so a later loss does not reuse an old moderator message.
            disconnectionReason = "messdc";
        }

        /// <summary>
        /// Only reacts when the local user left. Leaves by other users are logged and otherwise
        /// ignored here.
        /// </summary>
        protected void OnUserLeaveRoom(int roomId, string user, bool isMe)
        {
            if (IsValid == false)
                return;

            DW.Log(string.Format("OnUserLeaveRoom: cmd={0}, data={1}", user, isMe));
            // Clearing IsExitToLobbyRunning ends the RequestExitToLobby wait loop on its next
            // frame, so the timeout fallback does not load the lobby a second time.
            if (isMe)
            {
                Controller.IsExitToLobbyRunning = false;
                // During a table change the leave is the first half of IEChangeRoom, so the scene
                // is kept and the join response takes over.
                if(!isChangeRoomFlag)
                {
                    Controller.BackToScene(backScene);
                }
            }
        }

        /// <summary>
        /// Stores the message without showing it. It is used only as the localization key of the
        /// next disconnect dialog.
        /// </summary>
        protected void OnModeratorMessage(string message, string user, object data)
        {
            DW.Log(string.Format("OnModeratorMessage: message={0}", message));
            disconnectionReason = message;
        }

        /// <summary>
        /// Every response is logged with a dump of its payload before dispatch. A command with no
        /// matching case is logged and then dropped.
        /// </summary>
        protected void OnExtensionResponse(string cmd, Sfs2X.Entities.SFSRoom room, SFSObject data, long packetId)
        {
            Log(string.Format("OnExtensionResponse: cmd={0}, data={1}", cmd, data.GetDump()));

            // Each case hands the whole envelope to its handler. Apart from OnUpdateBuyIn,
            // OnGetRoomList and OnJoinRoomByTableId, the handlers show a non-zero errorCode in a
            // dialog and stop.
            switch (cmd)
            {
                case "g_getinfo":           OnGetInfo(data);              break;
                case "g_buyin":             OnUpdateBuyIn(data);          break;
                case "g_balance":           OnUpdateBalance(data);        break;
                case "g_sit":               OnTakeSit(data);              break;
                case "g_standup":           OnStandUp(data);              break;
                case "g_chat":              OnChatMessage(data);          break;
                case "g_emoji":             OnEmoticon(data);             break;
                case "g_bet":               OnBet(data);                  break;
                case "g_gameno":            OnUpdateGameNo(data);         break;
                case "g_showdown":          OnShowDown(data);             break;
                case "g_clear":             OnClearGame(data);            break;
                case "g_startgame":         OnStartGame(data);            break;
                case "g_finishgame":        OnFinishGame(data);           break;
                case "g_runningtext":       OnRunningText(data);          break;
                case "g_updateglobaljackpot": OnUpdateGlobalJackPot(data);break;
                case "g_getroomlist":       OnGetRoomList(data);          break;
                case "joinRoomByTableId":   OnJoinRoomByTableId(data);    break;
                case "g_rolldices": OnRollDices(data); break;
                case "g_rerollround": OnRerollRound(data); break;
                case "g_reroll": OnReroll(data); break;
                case "g_rerolldices": OnRerollDices(data); break;
                case "g_startbet": OnStartBet(data); break;
                case "g_buyjackpotsuccess": OnBuyJackpot(data); break;
                case "g_winjackpot": OnWinJackpot(data); break;
                case "g_dealerbuttonchange": OnDealerButtonChange(data); break;
            }
        }

        /// <summary>
        /// Sends a keepConnect request with no payload when the instance is valid and the
        /// connection is stable.
        /// </summary>
        public void Ping()
        {
            if (IsValid == false)
                return;

            // Skipped while a connection is being made, while disconnected, or while the server is
            // changing, so no request goes out on a link that is not ready.
            if (Connector.IsConnecting || !Connector.IsConnected || Connector.IsChangingServer )
                return;

            // Sent through Connector.Send directly rather than this class's Send helper.
            Connector.Send(
                SmartFox2XRequest.Create(
                    "keepConnect"
                )
            );
        }

        /// <summary>
        /// Same path as BackToScene with the lobby scene.
        /// </summary>
        public void GoToLobby()
        {
            BackToScene("scene_lobby");
        }

        /// <summary>
        /// Handles three cases. With no connection it switches scene at once. While the local user
        /// is playing it only shows a notice and cancels the exit request. Otherwise it leaves the
        /// room and lets OnUserLeaveRoom switch scene.
        /// </summary>
        public void BackToScene(string sceneName)
        {
            // Stored first so OnUserLeaveRoom, or a direct switch below, uses this target.
            backScene = sceneName;

            // With no connection there is nothing to leave, so the controller switches scene right
            // away.
            if (!Connector.IsConnected)
            {
                Controller.BackToScene(backScene);
            }
            else if (Controller.Model.IsMePlaying)
            {
                // Leaving mid-game is refused here. The dialog's OK calls CancelRequestExit, and
                // no leave request is sent.
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), Ralnerex.UI.UIMessageDialogActionStyle.Ok, (action) =>
                {
                    Controller.CancelRequestExit();
                }, null, "General");
            }
            else
            {
                // The timeout watcher starts before the leave request. If the server never
                // confirms the leave, the coroutine still sends the user to the lobby after
                // REQUEST_TIME_OUT seconds.
                DWSceneManager.Instance.StartCoroutine(RequestExitToLobby());

                // Leaves the current active room. The confirming user-leave event calls
                // Controller.BackToScene(backScene), unless a table change is in progress.
                Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
                Ralnerex.UI.UIManage.IsLoadingModelVisible = true;
            }
        }

        /// <summary>
        /// Waits frame by frame for IsExitToLobbyRunning to drop. For example, if fixedTime is 10
        /// when it starts, the deadline is 25, and a flag still set after that forces the lobby
        /// scene. It runs on the scene manager, not on this object.
        /// </summary>
        private IEnumerator RequestExitToLobby()
        {
            // Time.fixedTime advances in fixed-step units, so the deadline follows game time and
            // does not move forward while time is paused.
            float timeOutAt = Time.fixedTime + REQUEST_TIME_OUT;

            while (Controller.IsExitToLobbyRunning)
            {
                // Clearing the flag before switching keeps any other reader from treating the exit
                // as still pending.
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

        /// <summary>
        /// Rebuilds the whole table from a g_getinfo snapshot. It clears hands, seats, timer, card
        /// panel and pot first, then applies layout, room details, every seated player and jackpot
        /// payouts. It finishes by hiding the loader and restarting the timer.
        /// </summary>
        private void OnGetInfo(ISFSObject sfsObject)
        {
            // The reset runs before the error check, so a failed snapshot leaves an empty table
            // with the error dialog over it.
            Controller.ClearHand();
            Controller.ClearView();
            Controller.ClearAllSeatModels();
            Controller.UpdateSeatVisible();
            Controller.HideTimer();
            Controller.View.CardView.Hide();
            Controller.ShowTotalPot(false);
            View.RevertSeatPos();

            // Every handler reads the same envelope: a numeric errorCode, a text errorMessage and
            // a data object with the command's fields.
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            //Get info room
            string tableServerTime = data.GetUtfString("now");
            string tableName = data.GetUtfString("tableName");
            // The table list is told which table is current so it can reflect it when reopened.
            Controller.View.TableListView.SetCurrRoom(tableName);

            double minBuyIn = data.GetUnstableNumber("minBuy");
            double maxBuyIn = data.GetUnstableNumber("maxBuy");
            double minBet = data.GetUnstableNumber("minBet");
            double balance = DWGlobal.Instance.CurrencyInfo.Balance;
            int ante = data.GetUnstableNumberInt32("ante");
            int round = data.GetUnstableNumberInt32("round");
            int gameNo = data.GetUnstableNumberInt32("gameNo");
            int timer = data.GetUnstableNumberInt32("betTime");
            int player = data.GetUnstableNumberInt32("maxPlayer");
            int dealerButton = data.GetUnstableNumberInt32("dealerButton");
            int[] chips = data.GetArrayInt32("chipList");
            bool allowChat = data.GetBool("chatEnabled");
            bool isPlaying = data.GetBool("isPlaying");
            int totalBetAmount = data.GetUnstableNumberInt32("totalBetAnount");
            int minPlayerBalance = data.GetUnstableNumberInt32("minPlayerBalance");

            // The title's first line is the upper-cased table name. Two yellow-tagged lines
            // follow, with the minimum balance and the ante, each formatted by
            // ConvertToCurrencyWithoutFloating and labelled with localized text.
            string title = string.Format("{0}\n<color=yellow>{1}: {2}\n{3}: {4}</color>",
                tableName.ToUpper(), DWLocalizationManager.GetString("min_balance"), DW.Utils.ConvertToCurrencyWithoutFloating(minPlayerBalance), DWLocalizationManager.GetString("TOUR_ANTE"), DW.Utils.ConvertToCurrencyWithoutFloating(ante));

            // The layout is applied from maxPlayer before seats are filled, so TakeSit below works
            // on seats that match the table size.
            Controller.ApplyLayouts(player);

            Controller.ClearView();
            Controller.UpdateGamePlaying(isPlaying);
            Controller.UpdateUserInfo(DWGlobal.Instance.UserId, DWGlobal.Instance.Balance);
            Controller.UpdateRoomInfo(tableName, player, minBuyIn, maxBuyIn);
            Controller.UpdatePeriod(gameNo);
            Controller.UpdateRoomTitle(title);
            Controller.UpdateDealer(dealerButton);
            Controller.UpdateWaitingMessage(DWLocalizationManager.GetString("GAME_WAITING"));
            Controller.View.CardView.SetRerollPrice(ante);

            // Each entry seats one player and loads their dice. Dice are dealt only for players
            // marked as playing, face down unless isOpenCard is set.
            ISFSArray players = data.GetSFSArray("players");
            for (int i = 0; i < players.Count; i++)
            {
                ISFSObject obj = players.GetSFSObject(i);
                string userId = obj.GetUtfString("userId");
                string avatar = obj.GetUtfString("avatar");
                string nickname = obj.GetUtfString("nickName");
                double buyIn = obj.GetUnstableNumber("buyIn");
                double buyJackpot = obj.GetUnstableNumber("buyJackpot");
                int vipLevel = obj.GetUnstableNumberInt32("vip");
                int stateType = obj.GetUnstableNumberInt32("state");
                int seatNo = obj.GetUnstableNumberInt32("seatNo");
                int giftId = obj.GetUnstableNumberInt32("giftId");
                int betAmount = obj.GetUnstableNumberInt32("betAmount");
                bool playing = obj.GetBool("isPlaying");
                bool isOpenCard = obj.GetBool("isOpenCard");
                int handType = obj.GetUnstableNumberInt32("handType");
                int[] cards = obj.GetArrayInt32("cards");
                // The dice codes are turned into rank objects through ConvertCardFromCodes, and
                // the same list feeds both the card view and the dealt hand.
                List<DiceCardData> listCards = new List<DiceCardData>(ConvertCardFromCodes(cards));

                // buyIn is passed for both amount parameters of TakeSit.
                Controller.TakeSit(userId, seatNo, avatar, buyIn, buyIn);
                Controller.UpdateCardView(seatNo, listCards);
                Controller.UpdateUserPlaying(userId, playing);

                // A seated player who is not in the current round gets a seat and a card view but
                // no dealt dice.
                if (playing)
                {
                    Controller.DealCardsImmediately(seatNo, listCards, !isOpenCard);
                    // With open dice, the seat also shows a total point. It is looked up by seat
                    // number and skipped if no seat model exists.
                    if (isOpenCard)
                    {
                        PokerDiceSeatModel seat = Controller.GetSeatBySeatNo(seatNo);
                        // CountPoint passes handType through unchanged, so the number shown is the
                        // server's hand type.
                        int handPoint = CountPoint(handType);
                        if (seat != null)
                        {
                            seat.SeatView.ShowTotalPoint(handPoint);
                        }
                    }
                }
            }

            ISFSObject jackpotPrizeList = data.GetSFSObject("jackpotPrizeList");
            double jpPrize1 = jackpotPrizeList.GetUnstableNumber("prize1");
            double jpPrize2 = jackpotPrizeList.GetUnstableNumber("prize2");
            double jpPrize3 = jackpotPrizeList.GetUnstableNumber("prize3");
            double[] jackpotList = new double[3] { jpPrize1, jpPrize2, jpPrize3 };

            ISFSObject jackpotPayout = data.GetSFSObject("jackpotPayout");
            double jpPureSmall = jackpotPayout.GetUnstableNumber("jpPureSmall");
            double jpPureLarge = jackpotPayout.GetUnstableNumber("jpPureLarge");
            double jpDouble = jackpotPayout.GetUnstableNumber("jpDouble");
            double jpSixValvanix = jackpotPayout.GetUnstableNumber("jpSixValvanix");
            // The payout array is in the reverse of the read order: six, double, pure large, pure
            // small. UpdateJackpotPayouts receives it in that order.
            double[] jackpotPayoutList = new double[4] { jpSixValvanix, jpDouble, jpPureLarge, jpPureSmall };

            Controller.UpdateJackpotPayouts(jackpotPayoutList);

            Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
            Ralnerex.UI.UIManage.HideLoading();
            // The server's running total replaces the local pot. The pot display stays hidden from
            // the reset above unless the total is positive.
            Model.totalPot = totalBetAmount;
            if (totalBetAmount > 0)
            {
                Controller.ShowTotalPot(true);
            }
            // Restarts the round timer from betTime with no expiry callback.
            Controller.ShowTimer(timer, null);
        }

        /// <summary>
        /// Updates one seat's displayed amount after a buy-in. An error response is ignored without
        /// any dialog or loader change.
        /// </summary>
        private void OnUpdateBuyIn(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                return;
            }

            //Get info room
            string userId = data.GetUtfString("userId");
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            double balance = data.GetUnstableNumber("buyIn");

            // The seat is found by number, so the userId in the payload is read but not used.
            Controller.UpdateBalanceBySeatNo(seatNo, balance);
        }

        /// <summary>
        /// Refreshes the local user's balance. If the local user has no seat in the model, -1 is
        /// passed as the seat number.
        /// </summary>
        private void OnUpdateBalance(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            //Get info room
            double balance = data.GetUnstableNumber("balance");

            Controller.UpdateBalance(DWGlobal.Instance.UserId, Model.Me != null? Model.Me.seatNo : -1, balance);
        }

        /// <summary>
        /// Moves the dealer marker to the seat given by the server and resets the waiting message
        /// to the localized GAME_WAITING text.
        /// </summary>
        private void OnDealerButtonChange(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            //Get info room
            int dealer = data.GetUnstableNumberInt32("dealer");

            Controller.UpdateDealer(dealer);
            Controller.UpdateWaitingMessage(DWLocalizationManager.GetString("GAME_WAITING"));
        }

        /// <summary>
        /// Only adds a localized start-of-betting line to the state log. The time field is read but
        /// nothing uses it.
        /// </summary>
        private void OnStartBet(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            //Get info room
            int time = (int)data.GetUnstableNumberInt64("time");

            Controller.AddStateLog(DWLocalizationManager.GetString("LOG_START_BET"));
        }

        /// <summary>
        /// Marks a new round: stores the game number shown as the period, sets the table to playing
        /// and logs the start.
        /// </summary>
        private void OnStartGame(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            //Get info room
            int gameNo = data.GetUnstableNumberInt32("gameNo");
            int time = (int)data.GetUnstableNumberInt64("time");
            
            Controller.UpdatePeriod(gameNo);
            Controller.UpdateGamePlaying(true);
            Controller.AddStateLog(DWLocalizationManager.GetString("LOG_START_GAME"));
        }

        /// <summary>
        /// Ends the round on the client. Every seat in the model is marked not playing and the pot
        /// display is hidden.
        /// </summary>
        private void OnFinishGame(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            // The jackpot winner banner is hidden before the error check, so it closes even when
            // the response carries an error.
            Controller.HideJackpotWinner();

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            Controller.UpdateGamePlaying(false);
            // The loop walks Model.Seats and uses each seat's userId, so seats with no user are
            // passed through as they are.
            for (int i = 0; i < Model.Seats.Count; i++)
            {
                Controller.UpdateUserPlaying(Model.Seats[i].userId, false);
            }
            Controller.ShowTotalPot(false);
        }

        /// <summary>
        /// Settles a round. The timer and card panel are closed, each winner's pot share is moved
        /// and credited, each loser's stake is debited and their chip stack cleared, then a sound
        /// plays and a screenshot is captured.
        /// </summary>
        private void OnShowDown(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }
             
            // The timer and card panel close first so no reroll choice can be made once results
            // are shown.
            Controller.HideTimer();
            Controller.View.CardView.Hide();
            Controller.AddStateLog(DWLocalizationManager.GetString("LOG_GAME_SHOWDOWN"));

            ISFSArray winners = data.GetSFSArray("winners");
            for (int i = 0; i < winners.Count; i++)
            {
                ISFSObject obj = winners.GetSFSObject(i);
                string userId = obj.GetUtfString("user");
                int seatNo = obj.GetUnstableNumberInt32("seatNo");
                double winAmount = obj.GetUnstableNumber("winAmount");
                double feeAmount = obj.GetUnstableNumber("feeAmount");
                int[] cards = obj.GetArrayInt32("cards");

                // The chips moved include the fee, but only winAmount is credited. For example,
                // winAmount 900 and feeAmount 100 animate 1000 toward the seat, the balance rises
                // by 900, and the fee is passed to ShowWinLose.
                Controller.MoveChipToPlayer(seatNo, winAmount + feeAmount);
                Controller.ShowWinLose(seatNo, winAmount, feeAmount, GetLogCard(cards));
                // The balance change is applied here on the client, one winner at a time.
                Controller.AddBalance(userId, seatNo, winAmount);
            }

            // Each loser is shown and debited by loseAmount as a negative value. Their dice are
            // read but no dice text is passed to ShowWinLose.
            ISFSArray losers = data.GetSFSArray("losers");
            for (int i = 0; i < losers.Count; i++)
            {
                ISFSObject obj = losers.GetSFSObject(i);
                string userId = obj.GetUtfString("user");
                int seatNo = obj.GetUnstableNumberInt32("seatNo");
                double loseAmount = obj.GetUnstableNumber("loseAmount");
                int[] cards = obj.GetArrayInt32("cards");

                Controller.ShowWinLose(seatNo, -loseAmount, 0, "");
                Controller.AddBalance(userId, seatNo, -loseAmount);
                // The chip stack and cached bet amount are cleared only when a seat model exists
                // for that number.
                PokerDiceSeatModel seat = Controller.GetSeatBySeatNo(seatNo);
           
                if (seat != null)
                {
                    seat.SeatView.chipStack.ChangeAmount(0);
                    seat.SeatView._refreshBetAmount = 0;
                }
            }

            // One sound and one screenshot per showdown, after all winners and losers are
            // processed.
            DWSoundLoader.PlaySound("chips_winner");
            Controller.CaptureScreenShot();
        }

        /// <summary>
        /// Builds rich-text dice text for the win line. Each entry is the integer value of the
        /// converted rank enum, not the raw server code. The first entry has its own color tag and
        /// a trailing comma, the rest share a second color, and the result is wrapped in
        /// parentheses.
        /// </summary>
        private string GetLogCard(int[] cards)
        {
            DiceCardData[] listCards = ConvertCardFromCodes(cards);
            string detail = string.Empty;

            // For three dice the shape is "(first,secondthird)": only the first value carries a
            // comma.
            for (int i = 0; i < listCards.Length; i++)
            {
                switch (i)
                {
                    case 0:
                        detail += string.Format("<color=#BA42F9FF>{0},</color>", (int)listCards[i].rank);
                        break;
                    default:
                        detail += string.Format("<color=#3A79F6FF>{0}</color>", (int)listCards[i].rank);
                        break;
                }
            }

            // An empty dice array gives an empty string with no parentheses.
            if (!string.IsNullOrEmpty(detail))
                detail = string.Format("({0})", detail);

            return detail;
        }

        /// <summary>
        /// Clears the dealt dice through Controller.ClearHand once a round is cleared.
        /// </summary>
        private void OnClearGame(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            Controller.ClearHand();
        }

        /// <summary>
        /// Shows the first roll for every player in the payload. Each seat's cup shakes, and the
        /// local user's card panel opens and fills only when that shake finishes.
        /// </summary>
        private void OnRollDices(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            //Get info room
            ISFSArray players = data.GetSFSArray("players");
            for (int i = 0; i < players.Count; i++)
            {
                ISFSObject obj = players.GetSFSObject(i);

                string userId = obj.GetUtfString("userId");
                int seatNo = obj.GetUnstableNumberInt32("seatNo");
                string handName = obj.GetUtfString("handName");
                int handType = obj.GetUnstableNumberInt32("handType");
                int[] dices = obj.GetArrayInt32("dices");
                int point = CountPoint(handType);

                int totalBet = obj.GetUnstableNumberInt32("totalBetAnount");
                // The seat lookup can return null. The shake and card panel are then skipped, but
                // the dice are still shown below.
                PokerDiceSeatModel seat = Controller.GetSeatBySeatNo(seatNo);

                if (seat != null)
                {
                    // The callback captures this iteration's userId, seatNo and dices, so each
                    // shake fills the panel with its own player's dice even though it runs later.
                    seat.SeatView.ShakeCup(() =>
                    {
                        if (userId == DWGlobal.Instance.UserId)
                        {
                            Controller.ShowCardView();
                            Controller.UpdateCardView(seatNo, new List<DiceCardData>(ConvertCardFromCodes(dices)));
                        }
                    });
                }

             
                // Runs at once, not after the shake, with the point taken unchanged from handType.
                Controller.ShowDiceCards(seatNo, point, new List<DiceCardData>(ConvertCardFromCodes(dices)));
            }
        }

        /// <summary>
        /// Opens the reroll window. Reroll is switched on, and when the timer expires it is
        /// switched off and the card panel hidden.
        /// </summary>
        private void OnRerollRound(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            //Get info room
            int timer = data.GetUnstableNumberInt32("timer");

            // Enabled before the timer starts so the player can choose dice for the whole
            // countdown.
            Controller.View.CardView.ActiveReroll = true;
            // The expiry callback is the only path here that closes the reroll window. A confirmed
            // reroll by the local user closes it earlier in OnReroll.
            Controller.ShowTimer(timer, () =>
            {
                Controller.View.CardView.ActiveReroll = false;
                Controller.View.CardView.Hide();
            });            
            Controller.AddStateLog(DWLocalizationManager.GetString("LOG_Reroll_Round"));
        }

        /// <summary>
        /// Applies one player's reroll choice. Nothing happens when isReroll is false; otherwise
        /// the reroll stake is added to the pot and bet from the seat.
        /// </summary>
        private void OnReroll(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            //Get info room
            string userId = data.GetUtfString("userId");
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            bool isReroll = data.GetBool("isReroll");
            int betAmount = data.GetUnstableNumberInt32("betAmount");
            int[] rerollIndexes = data.GetArrayInt32("rerollIndexes");

            // The rerollIndexes field is read but the dice are not changed here. New dice arrive
            // later through g_rerolldices.
            if (isReroll)
            {
                // The pot is raised locally rather than replaced by a server total. For example, a
                // pot of 500 with a reroll bet of 100 becomes 600.
                Model.totalPot += betAmount;
                Controller.Bet(userId, seatNo, betAmount);
                DWSoundLoader.PlaySound("chips_winner");
                Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_Reroll"), betAmount));

                // Once the local user commits a reroll, the panel is disabled, its selection reset
                // and hidden so a second choice cannot be sent.
                if (userId == DWGlobal.Instance.UserId)
                {
                    Controller.View.CardView.ActiveReroll = false;
                    Controller.View.CardView.RefreshChose();
                    Controller.View.CardView.Hide();
                }
            }
        }

        /// <summary>
        /// Shows the rerolled dice. Players whose isReroll is false are skipped, so their dice on
        /// screen stay as they were.
        /// </summary>
        private void OnRerollDices(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            //Get info room
            ISFSArray players = data.GetSFSArray("players");
            for (int i = 0; i < players.Count; i++)
            {
                ISFSObject obj = players.GetSFSObject(i);

                bool isReroll = obj.GetBool("isReroll");
                string userId = obj.GetUtfString("userId");
                int seatNo = obj.GetUnstableNumberInt32("seatNo");
                int betAmount = obj.GetUnstableNumberInt32("betAmount");
                string handName = obj.GetUtfString("handName");
                int handType = obj.GetUnstableNumberInt32("handType");
                int[] oldDices = obj.GetArrayInt32("oldDices");
                int[] newDices = obj.GetArrayInt32("newDices");
                int point = CountPoint(handType);

                // Only players who paid for a reroll get a shake and updated dice. The point is
                // still read from handType for every entry.
                if (isReroll)
                {
                    PokerDiceSeatModel seat = Controller.GetSeatBySeatNo(seatNo);

                    if (seat != null)
                    {
                        // Only the local user's card panel is refreshed, with newDices, when the
                        // shake ends. Other players' dice change only on their seats.
                        seat.SeatView.ShakeCup(() =>
                        {
                            if (userId == DWGlobal.Instance.UserId)
                            {
                                Controller.UpdateCardView(seatNo, new List<DiceCardData>(ConvertCardFromCodes(newDices)));
                            }
                        });
                    }

                    // Seat dice update at once with the new point and do not wait for the shake.
                    Controller.ShowDiceCards(seatNo, point, new List<DiceCardData>(ConvertCardFromCodes(newDices)));
                }
            }
        }

        /// <summary>
        /// Updates the shown game number without touching play state.
        /// </summary>
        private void OnUpdateGameNo(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            //Get info room
            int gameNo = data.GetUnstableNumberInt32("gameNo");

            Controller.UpdatePeriod(gameNo);
        }

        /// <summary>
        /// Seats a player. The loader is hidden before the error check, so it closes on both paths.
        /// </summary>
        private void OnTakeSit(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
            Ralnerex.UI.UIManage.HideLoading();

            if (errorCode != 0)
            {
                // Here errorMessage is passed through the localization lookup, as in OnStandUp,
                // OnBet, OnBuyJackpot and the table handlers, while most other handlers show it as
                // received.
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty,
                    DWLocalizationManager.GetString(errorMessage), Ralnerex.UI.UIMessageDialogActionStyle.Ok,
                    null, null, "General");
                return;
            }

            //Get info room
            string userId = data.GetUtfString("userId");
            string nickname = data.GetUtfString("nickName");
            string avatar = data.GetUtfString("avatar");
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            int betAmount = data.GetUnstableNumberInt32("betAmount");
            int giftId = data.GetUnstableNumberInt32("giftId");
            int vipLevel = data.GetUnstableNumberInt32("vip");
            int stateType = data.GetUnstableNumberInt32("state");
            // buyIn and buyJackpot are cast from double to long, which drops any fraction before
            // TakeSit receives them.
            long buyIn = (long)data.GetUnstableNumber("buyIn");
            long buyJackpot = (long)data.GetUnstableNumber("buyJackpot");
            int[] dices = data.GetArrayInt32("dices");

            // buyIn fills both amount parameters, as in OnGetInfo. The join line is logged with
            // the player's colored name.
            Controller.TakeSit(userId, seatNo, avatar, buyIn, buyIn);
            Controller.AddLog(string.Format("{0} {1}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_SIT")));
        }

        /// <summary>
        /// Removes a player from their seat. The log line is added before StandUp, while the
        /// controller can still give the player's colored name.
        /// </summary>
        private void OnStandUp(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty,
                    DWLocalizationManager.GetString(errorMessage), Ralnerex.UI.UIMessageDialogActionStyle.Ok,
                    null, null, "General");
                return;
            }

            //Get info room
            string userId = data.GetUtfString("user");
            int seatNo = data.GetUnstableNumberInt32("seatNo");

            Controller.AddLog(string.Format("{0} {1}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_STAND")));
            Controller.StandUp(userId, seatNo);
        }

        /// <summary>
        /// Applies one or more bets. The pot is replaced by the server's total and each listed
        /// player is debited, marked playing and logged.
        /// </summary>
        private void OnBet(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            // The loader is hidden before the error check because a bet request may have shown it
            // and both outcomes must close it.
            Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
            Ralnerex.UI.UIManage.HideLoading();

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            //Get info room
            int totalBetAmount = data.GetUnstableNumberInt32("totalBetAnount");
            // Unlike OnReroll, this overwrites the local pot, so earlier local additions are
            // corrected by the server total.
            Model.totalPot = totalBetAmount;

            Controller.ShowTotalPot(true);

            ISFSArray players = data.GetSFSArray("players");
            // One chip sound and one log line are produced per player in the list.
            for (int i = 0; i < players.Count; i++)
            {
                ISFSObject obj = players.GetSFSObject(i);

                string userId = obj.GetUtfString("userId");
                int seatNo = obj.GetUnstableNumberInt32("seatNo");
                int betAmount = obj.GetUnstableNumberInt32("betAmount");

                Controller.Bet(userId, seatNo, betAmount);
                Controller.UpdateUserPlaying(userId, true);
                DWSoundLoader.PlaySound("chips_winner");

                Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_BET"), betAmount));
            }
        }

        /// <summary>
        /// Shows an emoticon above a seat. The emo text is split on underscores: "a_7" gives flag
        /// "a" and id "7", and "a_7_x" still gives id "7".
        /// </summary>
        private void OnEmoticon(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            //Get info room
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            string userId = data.GetUtfString("userId");
            string nickname = data.GetUtfString("nickName");
            string emo = data.GetUtfString("emo");
            // The format requires at least one underscore, because both the first and second parts
            // are read.
            string emoFlag = emo.Split('_')[0];
            string emoId = emo.Split('_')[1];

            Controller.ShowEmoticon(seatNo, emoFlag, emoId);
        }

        /// <summary>
        /// Puts the message in a bubble on the seat and adds it to the chat log under the sender's
        /// id.
        /// </summary>
        private void OnChatMessage(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            //Get info room
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            string userId = data.GetUtfString("userId");
            string nickname = data.GetUtfString("nickName");
            string message = data.GetUtfString("message");

            // The bubble is placed by seat number and the chat log entry by user id, so a sender
            // without a seat still reaches the log.
            Controller.ShowChatMessage(seatNo, message);
            Controller.AddChat(userId, message);
        }

        /// <summary>
        /// Passes the runningText value to the controller. The globalNews field is read but not
        /// used.
        /// </summary>
        private void OnRunningText(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            string runningText = data.GetUtfString("runningText");
            string globalNews = data.GetUtfString("globalNews");

            Controller.UpdateRunningText(runningText);
        }

        /// <summary>
        /// Shows a jackpot win and logs it with the amount.
        /// </summary>
        private void OnWinJackpot(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            string userId = data.GetUtfString("user");
            string prizeName = data.GetUtfString("prizeName");
            double winAmount = data.GetUnstableNumber("jackpot");
            int prizeType = data.GetUnstableNumberInt32("prizeType");
            int seatNo = data.GetUnstableNumberInt32("seatNo");

            // The balance is raised only for other players. For the local user, the balance
            // display is left unchanged here.
            if (userId != DWGlobal.Instance.UserId)
            {
                Controller.AddBalance(userId, seatNo, winAmount);
            }

            Controller.ShowJackpotWinner(userId, seatNo, winAmount, prizeType, prizeName);
            Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_WIN_JACKPOT"), winAmount));
        }

        /// <summary>
        /// Confirms a jackpot purchase. The amount is taken from the buyer's displayed balance, a
        /// marker is shown on their seat and the purchase is logged.
        /// </summary>
        private void OnBuyJackpot(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            string userId = data.GetUtfString("userId");
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            int amount = data.GetUnstableNumberInt32("amount");

            // The cost is subtracted on the client from the amount given by the server.
            Controller.AddBalance(userId, seatNo, -amount);
            // The last argument is totalPlayer, which this class does not update.
            Controller.ShowBoughtJackpot(userId, seatNo, amount, totalPlayer);
            Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_BUY_JACKPOT"), amount));
        }

        /// <summary>
        /// Pushes the server's global jackpot amount to the controller.
        /// </summary>
        private void OnUpdateGlobalJackPot(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
                Ralnerex.UI.UIManage.HideLoading();
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, errorMessage, Ralnerex.UI.UIMessageDialogActionStyle.Ok, null, null, "General");
                return;
            }

            double globalJackpot = data.GetUnstableNumber("globalJackpot");

            Controller.UpdateGlobalJackpot(globalJackpot);
        }

        /// <summary>
        /// Requests a full table snapshot, which returns as g_getinfo and rebuilds the screen in
        /// OnGetInfo.
        /// </summary>
        public void Joined()
        {
            if (IsValid == false)
                return;

            Send(SmartFox2XRequest.Create("g_getinfo"));
        }


        /// <summary>
        /// Asks to sit at the given seat number. The server's g_sit reply is handled by OnTakeSit
        /// for every client, the requester included.
        /// </summary>
        public void SendTakeSeat(int seatNo)
        {
            if (IsValid == false)
                return;

            Send(SmartFox2XRequest.Create("g_sit", new SFSObject().Append("seatNo", seatNo)));
        }

        /// <summary>
        /// Mirrors the guard in BackToScene. While the local user is playing, a notice is shown and
        /// the request is cancelled rather than sent.
        /// </summary>
        public void SendStandUp()
        {
            if (IsValid == false)
                return;

            // IsMePlaying is read from the model updated by OnBet, OnGetInfo and OnFinishGame, so
            // it reflects the last round state the server pushed.
            if (Controller.Model.IsMePlaying)
            {
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), Ralnerex.UI.UIMessageDialogActionStyle.Ok, (action) =>
                {
                    Controller.CancelRequestExit();
                }, null, "General");
            }
            else
            {
                Send(SmartFox2XRequest.Create("g_standup", new SFSObject()));
            }
        }

        /// <summary>
        /// Sends the reroll choice: whether to reroll and which dice positions. The answer arrives
        /// as g_reroll and is handled in OnReroll.
        /// </summary>
        public void SendRerollDiceCards(int[] rerollIndexes, bool isReroll)
        {
            if (IsValid == false)
                return;

            Send(SmartFox2XRequest.Create("g_reroll", new SFSObject().Append("isReroll", isReroll).Append("rerollIndexes", rerollIndexes)));
        }      

        /// <summary>
        /// Payload key is bet_amount. The result comes back as g_bet to OnBet, which updates the
        /// pot and balances.
        /// </summary>
        public void SendBet(int betAmount)
        {
            Send(SmartFox2XRequest.Create("g_bet", new SFSObject().Append("bet_amount", betAmount)));
        }

        /// <summary>
        /// The sender's own message appears only when the server echoes it back as g_chat.
        /// </summary>
        public void SendChat(string message)
        {
            Send(SmartFox2XRequest.Create("g_chat", new SFSObject().Append("message", message)));
        }

        /// <summary>
        /// The emo text must keep the flag_id shape that OnEmoticon splits on.
        /// </summary>
        public void SendEmoticon(string emo)
        {
            Send(SmartFox2XRequest.Create("g_emoji", new SFSObject().Append("emo", emo)));
        }

        /// <summary>
        /// Sends whether to buy and the amount. Success comes back as g_buyjackpotsuccess and is
        /// handled in OnBuyJackpot.
        /// </summary>
        public void SendBuyJackpot(bool isBuy, int buyAmount)
        {
            if (IsValid == false)
                return;

            Send(SmartFox2XRequest.Create("g_buyjackpot", new SFSObject().Append("isBuy", isBuy).Append("amount", buyAmount)));
        }

        /// <summary>
        /// Passes the raw room array to the table list view, which builds its own entries from it.
        /// </summary>
        private void OnGetRoomList(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                // Uses the two-argument dialog overload with the localized error text.
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage));
                return;
            }
            ISFSArray listRoom = data.GetSFSArray("listRoom");
            Controller.View.TableListView.OnLoadResource(listRoom);
        }

        /// <summary>
        /// Finishes a table change. On success a fresh snapshot is requested and the list closes;
        /// on failure the dialog's OK returns to the lobby.
        /// </summary>
        public void OnJoinRoomByTableId(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            // SendGetInfo makes the server answer with g_getinfo, and OnGetInfo then rebuilds the
            // new table on the same screen.
            if (errorCode == 0)
            {
                SendGetInfo();
                Controller.View.TableListView.Hide();
            }
            else
            {
                Ralnerex.UI.UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), Ralnerex.UI.UIMessageDialogActionStyle.Ok, (dialogAction) =>
                {
                    Controller.BackToScene("scene_lobby");
                }, null, "General");
            }

            // Cleared on both branches so the next leave event behaves normally again. The loader
            // shown by SendChangeRoomById is hidden here.
            isChangeRoomFlag = false;
            Ralnerex.UI.UIManage.HideLoading();
        }

        /// <summary>
        /// Same request as Joined but without the validity check.
        /// </summary>
        public void SendGetInfo()
        {
            Send(SmartFox2XRequest.Create("g_getinfo"));
        }

        /// <summary>
        /// Leaves whichever room is currently active on the connector.
        /// </summary>
        public void SendLeaveRoom()
        {
            Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
        }

        /// <summary>
        /// Goes through Connector.Send directly, and the reply returns as joinRoomByTableId to
        /// OnJoinRoomByTableId.
        /// </summary>
        public void SendJoinRoomById(int _tableId)
        {
            Connector.Send(SmartFox2XRequest.Create("joinRoomByTableId", new SFSObject().Append("tableId", _tableId)));
        }

        /// <summary>
        /// Starts a table change: the loader is shown, the flag set, then the leave-and-join
        /// coroutine starts on the scene manager.
        /// </summary>
        public void SendChangeRoomById(int _tableId)
        {
            Ralnerex.UI.UIManage.ShowLoading(false);
            // Must be set before the coroutine sends the leave, or the user-leave event would take
            // the scene back to backScene.
            isChangeRoomFlag = true;
            DWSceneManager.Instance.StartCoroutine(IEChangeRoom(_tableId));
        }

        /// <summary>
        /// Leaves, waits one second of scaled time, then asks to join the new table. The join
        /// reply, not this coroutine, completes the change.
        /// </summary>
        IEnumerator IEChangeRoom(int _tableId)
        {
            SendLeaveRoom();
            // The pause keeps the join request from going out in the same step as the leave.
            yield return new WaitForSeconds(1);
            SendJoinRoomById(_tableId);
        }

        /// <summary>
        /// The reply comes back as g_getroomlist and fills the table list through OnGetRoomList.
        /// </summary>
        public void SendRequestListRoom()
        {
            Send(SmartFox2XRequest.Create("g_getroomlist", new SFSObject()));
        }

        /// <summary>
        /// Maps server dice codes 0 to 6 to rank values in this order: SixDice, SixBlackRed,
        /// FiveDices, FourDices, ThreeDice, TwoDices, AceDice.
        /// </summary>
        public static DiceCardRank ConvertCardRank(int rank)
        {
            switch(rank)
            {
                case 0:
                    return DiceCardRank.SixDice;
                case 1:
                    return DiceCardRank.SixBlackRed;
                case 2:
                    return DiceCardRank.FiveDices;
                case 3:
                    return DiceCardRank.FourDices;
                case 4:
                    return DiceCardRank.ThreeDice;
                case 5:
                    return DiceCardRank.TwoDices;
                case 6:
                    return DiceCardRank.AceDice;
                // Any code outside 0 to 6, including negatives, maps to SixDice, the same as 0.
                default:
                    return DiceCardRank.SixDice;
            }
        }

        /// <summary>
        /// Wraps the mapped rank in a new DiceCardData with only rank set.
        /// </summary>
        static DiceCardData ConvertCardCode(int code)
        {
            DiceCardRank rank = ConvertCardRank(code);
            return new DiceCardData() { rank = rank };
        }

        /// <summary>
        /// Converts each code in order and keeps the result in the same order, so dice positions
        /// match the server array. An empty array gives an empty result.
        /// </summary>
        static DiceCardData[] ConvertCardFromCodes(int[] _cardCodes)
        {
            List<DiceCardData> cards = new List<DiceCardData>();
            for (int i = 0; i < _cardCodes.Length; i++)
            {
                int cardCode = _cardCodes[i];
                DiceCardData card = ConvertCardCode(cardCode);

                if (card == null)
                    continue;

                cards.Add(card);
            }

            return cards.ToArray();
        }

        /// <summary>
        /// Splits a code into its part above 100000 and the remainder and sums them modulo 10. For
        /// 123456 that is 1 and 23456, and 23457 % 10 gives 7. A code of 0 returns 0 directly.
        /// </summary>
        static int CardValue(int code)
        {
            if (code == 0) return 0;

            // Both operands are ints, so the division truncates before FloorToInt. Negative codes
            // give a negative remainder; for example, -5 returns -5.
            int a = Mathf.FloorToInt(code / 100000);
            int b = Mathf.FloorToInt(code % 100000);

            return (a+b) % 10;
        }

        /// <summary>
        /// Returns handType unchanged, so every caller shows the server's hand type as the point
        /// value.
        /// </summary>
        static int CountPoint(int handType)
        {
            int val = handType;

            return val;
        }
    }
}
