/*
 * Connects the Ceme table screen to a SmartFox 2X server extension: it sends the player's table
 * actions as named extension requests and turns the server's replies and pushes back into calls on
 * the CemeGameController. Every extension response arrives through OnExtensionResponse, which
 * dispatches on the command string to one handler per message. Most handlers first check an
 * errorCode, show the error and stop, and otherwise read the "data" object and update seats,
 * cards, balances and logs. Leaving the table, changing tables and losing the connection share the
 * backScene, isChangeRoomFlag and disconnectionReason fields, so the order of those calls matters.
 * Card codes from the server are decoded into DominoCardData values, and hand points are worked
 * out on the client.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.kleberswf.lib.core;
using static Frameworks.Casino.DominoCard;
using Ralnerex.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using SmartFox;
using SmartFox.V2X;
using UnityEngine;
using Valvanix.Controller.Games.Ceme.Controller;
using Valvanix.Controller.Games.Ceme.Model;
using Valvanix.Manager;

namespace Valvanix.Controller.Games.Ceme.Network
{
    /// <summary>
    /// Network side of the Ceme table; the controller passed to the constructor owns the model and
    /// view, and this class only forwards server state into it.
    /// </summary>
    public class CemeGameNetworkSFS2X : SmartFoxController, CemeGameNetworkInterface
    {
        /// <summary>
        /// Set once in the constructor; Model and View below both read through it, so it must be
        /// set before any response is handled.
        /// </summary>
        public CemeGameController Controller;

        public CemeGameModel Model { get { return Controller.Model; } }
        public Valvanix.Controller.Games.Ceme.View.CemeGameView View { get { return Controller.View; } }

        /// <summary>
        /// Seconds of Time.fixedTime that RequestExitToLobby waits for the server to confirm
        /// leaving the room before it forces a return to the lobby.
        /// </summary>
        private const float REQUEST_TIME_OUT = 15f;

        /// <summary>
        /// Scene that OnUserLeaveRoom loads once the server confirms this user left; BackToScene
        /// overwrites it before asking to leave.
        /// </summary>
        private string backScene = "scene_lobby";
        /// <summary>
        /// Localization key for the disconnect dialog; OnModeratorMessage replaces it with the
        /// moderator's text, and OnConnectionLost resets it to the default after use.
        /// </summary>
        private string disconnectionReason = "messdc";
        /// <summary>
        /// Number of seats dealt in the last g_dealcards push, passed on to ShowBoughtJackpot when
        /// a jackpot purchase is shown.
        /// </summary>
        private int totalPlayer = 0;
        /// <summary>
        /// True while a table change is in progress, so the room-leave event does not send the
        /// player back to a scene; OnJoinRoomByTableId clears it on success or failure.
        /// </summary>
        public bool isChangeRoomFlag = false;

        /// <summary>
        /// Binds to the SFS2X connector through the base constructor, then subscribes to its events
        /// at once, so callbacks can fire as soon as the object exists.
        /// </summary>
        public CemeGameNetworkSFS2X(CemeGameController controller) : base(SFSInterface.SFS2X)
        {
            Controller = controller;
            SubscribeEvents(Connector);
        }

        /// <summary>
        /// Removes the four connector handlers after base cleanup, so the connector keeps no
        /// references to this table once it is destroyed.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            UnSubscribeEvents(Connector);
        }



        #region SubscribeEvent

        /// <summary>
        /// Hooks extension responses, connection loss, room leave and moderator messages; does
        /// nothing when IsValid is false, and it must be balanced by UnSubscribeEvents so no
        /// handler is added twice.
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
        /// Mirrors SubscribeEvents handler by handler; an invalid controller skips the removal just
        /// as it skipped the subscription.
        /// </summary>
        protected override void UnSubscribeEvents(SmartfoxConnector connector)
        {
            if (!IsValid) return;
            Connector.On2XExtensionResponse -= OnExtensionResponse;
            Connector.OnConnectionLost -= OnConnectionLost;
            Connector.OnUserLeaveRoom -= OnUserLeaveRoom;
            Connector.OnModeratorMessage -= OnModeratorMessage;
        }

        #endregion

        #region Callback

        /// <summary>
        /// Closes any loading overlay and shows a disconnect dialog whose body is the localized
        /// disconnectionReason; pressing OK clears the exit-in-progress flag and loads the lobby.
        /// </summary>
        protected void OnConnectionLost(string reason)
        {
            if (!IsValid) return;
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();
            DW.Log(string.Format("OnConnectionLost: reason={0}, {1}", reason, disconnectionReason));
            var networkErrorMessage = "";
            // A second line asking the user to check the network is added only when the global
            // flag reports no internet or the reason string is exactly "unknown".
            if (!DWGlobal.Instance.Internet_Available || reason == "unknown") networkErrorMessage = networkErrorMessage = string.Format("\n{0}", DWLocalizationManager.GetString("NETWORK_ERROR"));
            UIManage.ShowMessageDialog(DWLocalizationManager.GetString("Disconnect"), DWLocalizationManager.GetString(disconnectionReason) + networkErrorMessage, UIMessageDialogActionStyle.Ok, (UIMessageDialogAction dialogAction) =>
            {
                Controller.IsExitToLobbyRunning = false;
                Controller.BackToScene("scene_lobby");
            });
            // Resets the key right after the dialog is built, so a moderator message only affects
            // the next disconnect.
            disconnectionReason = "messdc";
        }

        /// <summary>
        /// Reacts only when the user leaving is this client; other players leaving are just logged
        /// here.
        /// </summary>
        protected void OnUserLeaveRoom(int roomId, string user, bool isMe)
        {
            if (!IsValid) return;
            DW.Log(string.Format("OnUserLeaveRoom: cmd={0}, data={1}", user, isMe));
            if (isMe)
            {
                // Clearing this flag ends the RequestExitToLobby polling loop, because the server
                // has confirmed the leave.
                Controller.IsExitToLobbyRunning = false;
                // During a table change the leave is expected and the player stays in the scene;
                // otherwise the scene saved in backScene is loaded.
                if (!isChangeRoomFlag)
                {
                    Controller.BackToScene(backScene);
                }
            }
        }

        /// <summary>
        /// Keeps the moderator's text so that a disconnection that follows shows it, by using it as
        /// the localization key in OnConnectionLost.
        /// </summary>
        protected void OnModeratorMessage(string message, string user, object data)
        {
            DW.Log(string.Format("OnModeratorMessage: message={0}", message));
            disconnectionReason = message;
        }

        /// <summary>
        /// Single entry point for all extension replies; the command name picks the handler, and
        /// any command not listed is logged and ignored.
        /// </summary>
        protected void OnExtensionResponse(string cmd, SFSRoom room, SFSObject data, long packetId)
        {
            Log(string.Format("OnExtensionResponse: cmd={0}, data={1}", cmd, data.GetDump()));
            switch (cmd)
            {
                case "g_getinfo": OnGetInfo(data); break;
                case "g_buyin": OnUpdateBuyIn(data); break;
                case "g_balance": OnUpdateBalance(data); break;
                case "g_sit": OnTakeSit(data); break;
                case "g_standup": OnStandUp(data); break;
                case "g_chat": OnChatMessage(data); break;
                case "g_emoji": OnEmoticon(data); break;
                case "g_bet": OnBet(data); break;
                case "g_opencard": OnOpenCard(data); break;
                case "g_dealerbuttonchange": OnDealerButtonChange(data); break;
                case "g_startgame": OnStartGame(data); break;
                case "g_finishgame": OnFinishGame(data); break;
                case "g_startbet": OnStartBet(data); break;
                case "g_dealcards": OnDealCards(data); break;
                case "g_dealhole": OnDealHole(data); break;
                case "g_gameno": OnUpdateGameNo(data); break;
                case "g_showdown": OnShowDown(data); break;
                case "g_clear": OnClearGame(data); break;
                case "g_buyjackpotsuccess": OnBuyJackpot(data); break;
                case "g_winjackpot": OnWinJackpot(data); break;
                case "g_runningtext": OnRunningText(data); break;
                case "g_updateglobaljackpot": OnUpdateGlobalJackPot(data); break;

                case "g_getroomlist": OnGetRoomList(data); break;

                case "joinRoomByTableId": OnJoinRoomByTableId(data); break;


            }
        }

        #endregion

        #region Request

        /// <summary>
        /// Sends a keepConnect request only when the connector is connected, not still connecting
        /// and not changing server; otherwise the ping is skipped without error.
        /// </summary>
        public void Ping()
        {
            if (!IsValid) return;
            if (Connector.IsConnecting || !Connector.IsConnected) return;
            if (Connector.IsChangingServer) return;
            this.Connector.Send(SmartFox2XRequest.Create("keepConnect"));
        }

        public void GoToLobby()
        {
             BackToScene("scene_lobby");
        }

        /// <summary>
        /// Saves the target scene, then picks one of three paths: go at once when offline, refuse
        /// with a dialog while this user is still in a hand, or ask the server to leave and wait
        /// for OnUserLeaveRoom.
        /// </summary>
        public void BackToScene(string sceneName)
        {
            backScene = sceneName;
            if (!Connector.IsConnected)
            {
                Controller.BackToScene(backScene);
            }
            else if (Controller.Model.IsMePlaying)
            {
                // While playing, the user cannot leave; dismissing the notice cancels the pending
                // exit on the controller.
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok, action =>
                {
                     Controller.CancelRequestExit();
                });
            }
            else
            {
                // The timeout watcher is started before the leave request so it is already running
                // when the reply comes; the loading overlay then stays up until a scene change or
                // a dialog hides it.
                Singleton<DWSceneManager>.Instance.StartCoroutine(RequestExitToLobby());
                Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
                UIManage.IsLoadingModelVisible = true;
            }
        }

        /// <summary>
        /// Polls once per frame while the controller's exit flag stays set. For example, starting
        /// at fixedTime 10 the deadline is 25; if OnUserLeaveRoom has not cleared the flag by then,
        /// the flag is cleared here and the lobby is loaded instead of backScene.
        /// </summary>
        private IEnumerator RequestExitToLobby()
        {
            var timeOutAt = Time.fixedTime + REQUEST_TIME_OUT;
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

        #endregion

        #region Response

        /// <summary>
        /// Full table snapshot, requested after joining or after a table change: the table is wiped
        /// first, then layout, room data, every seated player and the jackpot payouts are rebuilt
        /// from the reply.
        /// </summary>
        private void OnGetInfo(SFSObject sfsObject)
        {
            // Clearing happens before the error check, so a failed reply leaves an empty table
            // with an error dialog.
            Controller.ClearHand();
            Controller.ClearView();
            Controller.ClearAllSeatModels();
            Controller.UpdateSeatVisible();
            Controller.HideTimer();

            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }

            var now = data.GetUtfString("now");
            var name = data.GetUtfString("tableName");

            Controller.View.TableListView.SetCurrRoom(name);
            var minBuy = data.GetUnstableNumber("minBuy");
            var maxBuy = data.GetUnstableNumber("maxBuy");
            var minBet = data.GetUnstableNumber("minBet");
            var balance = DWGlobal.Instance.CurrencyInfo.Balance;
            var round = data.GetUnstableNumberInt32("round");
            var gameNo = data.GetUnstableNumberInt32("gameNo");
            var betTime = data.GetUnstableNumberInt32("betTime");
            var maxPlayer = data.GetUnstableNumberInt32("maxPlayer");
            var dealerButton = data.GetUnstableNumberInt32("dealerButton");
            var chipList = data.GetArrayInt32("chipList");
            var isChatting = data.GetBool("chatEnabled");
            var isPlaying = data.GetBool("isPlaying");

            // Title is the upper-cased table name, then on a new yellow line the min and max
            // buy-in formatted by the currency helper, separated by a slash.
            var title = string.Format("{0}\n<color=yellow>{1}/{2}</color>", name.ToUpper(), DW.Utils.ConvertToCurrencyWithoutFloating(minBuy), DW.Utils.ConvertToCurrencyWithoutFloating(maxBuy));

            // The seat layout is set up from maxPlayer before any seat is filled, because TakeSit
            // below places players by seat number.
            Controller.ApplyLayouts(maxPlayer);

            Controller.ClearView();
            Controller.UpdateGamePlaying(isPlaying);
            Controller.UpdateUserInfo(DWGlobal.Instance.UserId, DWGlobal.Instance.Balance);
            Controller.UpdateRoomInfo(name, maxPlayer, minBuy, maxBuy);
            Controller.UpdatePeriod(gameNo);
            Controller.UpdateRoomTitle(title);
            Controller.UpdateDealer(dealerButton);
            Controller.UpdateWaitingMessage(DWLocalizationManager.GetString("GAME_WAITING"));

            //Update seat status
            var players = data.GetSFSArray("players");
            // Each player entry seats the user, stores their cards, and, if they are in the
            // current hand, places the cards without animation: face down until opened, face up
            // with the point total once opened.
            for (var i = 0; i < players.Count; i++)
            {
                var player = players.GetSFSObject(i);
                var userId = player.GetUtfString("userId");
                var avatar = player.GetUtfString("avatar");
                var nickName = player.GetUtfString("nickName");
                var buyIn = player.GetUnstableNumber("buyIn");
                var buyJackpot = player.GetUnstableNumber("buyJackpot");
                var vip = player.GetUnstableNumberInt32("vip");
                var state = player.GetUnstableNumberInt32("state");
                var seatNo = player.GetUnstableNumberInt32("seatNo");
                var giftId = player.GetUnstableNumberInt32("giftId");
                var betAmount = player.GetUnstableNumberInt32("betAmount");
                var playing = player.GetBool("isPlaying");
                var isOpenCard = player.GetBool("isOpenCard");
                var cards = player.GetArrayInt32("cards");

                // Codes of -1 are dropped during decoding, so seatCards can hold fewer cards than
                // the raw array.
                var seatCards = new List<DominoCardData>(ConvertCardFromCodes(cards));

                // The buy-in value is passed for both money arguments of TakeSit.
                Controller.TakeSit(userId, seatNo, avatar, buyIn, buyIn);
                Controller.UpdateCards(seatNo, seatCards);
                Controller.UpdateUserPlaying(userId, playing);
                if (playing)
                {
                    Controller.DealCardsImmediately(seatNo, seatCards, !isOpenCard);
                    if (isOpenCard)
                    {
                        var seat = Controller.GetSeatBySeatNo(seatNo);
                        // Points come from the raw codes, not the decoded cards; for codes 300002
                        // and 500004 the card values are 5 and 9, and the total is 14 % 10 = 4.
                        var point = CountPoint(cards);
                        if (seat != null)
                        {
                            seat.SeatView.ShowTotalPoint(point);
                        }
                    }
                }
            }

            //Update jackpot
            var jackpotPrizeList = data.GetSFSObject("jackpotPrizeList");
            double prize1 = jackpotPrizeList.GetUnstableNumber("prize1");
            double prize2 = jackpotPrizeList.GetUnstableNumber("prize2");
            double prize3 = jackpotPrizeList.GetUnstableNumber("prize3");
            double[] prizes = { prize1, prize2, prize3 };

            var jackpotPayout = data.GetSFSObject("jackpotPayout");
            double jpPureSmall = jackpotPayout.GetUnstableNumber("jpPureSmall");
            double jpPureLarge = jackpotPayout.GetUnstableNumber("jpPureLarge");
            double jpDouble = jackpotPayout.GetUnstableNumber("jpDouble");
            double jpSixValvanix = jackpotPayout.GetUnstableNumber("jpSixValvanix");
            // Payouts are read smallest-first but passed in the reverse order: six, double, pure
            // large, then pure small.
            double[] payouts = { jpSixValvanix, jpDouble, jpPureLarge, jpPureSmall };

            Controller.UpdateJackpotPayouts(payouts);

            // The loading overlay is only closed after the whole snapshot is applied.
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();
        }

        /// <summary>
        /// Updates a seat's displayed money after a buy-in; unlike most handlers, an error reply is
        /// dropped with no dialog and no change to the loading overlay.
        /// </summary>
        private void OnUpdateBuyIn(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                return;
            }

            var userId = data.GetUtfString("userId");
            var seatNo = data.GetUnstableNumberInt32("seatNo");
            var buyIn = data.GetUnstableNumber("buyIn");

            Controller.UpdateBalanceBySeatNo(seatNo, buyIn);
        }

        /// <summary>
        /// Sets this user's balance; the seat number is -1 when the user is not seated, so the
        /// controller gets no seat to update.
        /// </summary>
        private void OnUpdateBalance(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }

            var balance = data.GetUnstableNumber("balance");
            Controller.UpdateBalance(DWGlobal.Instance.UserId, Model.Me != null ? Model.Me.seatNo : -1, balance);
        }

        /// <summary>
        /// Moves the dealer marker to the given seat and puts the waiting message back.
        /// </summary>
        private void OnDealerButtonChange(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }

            int dealerSeatNo = data.GetUnstableNumberInt32("dealer");

            Controller.UpdateDealer(dealerSeatNo);
            Controller.UpdateWaitingMessage(DWLocalizationManager.GetString("GAME_WAITING"));
        }

        /// <summary>
        /// Opens the betting view with the server's countdown; the time arrives as a 64-bit number
        /// and is cast to int.
        /// </summary>
        private void OnStartBet(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }

            var time = (int)data.GetUnstableNumberInt64("time");

            //Update Views
            Controller.ShowBetView(time);
            Controller.AddStateLog(DWLocalizationManager.GetString("LOG_START_BET"));
        }

        /// <summary>
        /// Moves the table from betting to card play: the bet view closes, the game number and card
        /// view with its countdown are shown, and the table is marked as playing.
        /// </summary>
        private void OnStartGame(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }

            int gameNo = data.GetUnstableNumberInt32("gameNo");
            var time = (int)data.GetUnstableNumberInt64("time");

            //Update Views
            Controller.HideBetView();
            Controller.UpdatePeriod(gameNo);
            Controller.ShowCardView(time);
            Controller.UpdateGamePlaying(true);
            Controller.AddStateLog(DWLocalizationManager.GetString("LOG_START_GAME"));
        }

        /// <summary>
        /// Ends the hand: the jackpot winner banner is hidden even when the reply carries an error,
        /// then the table and every seat in the model are marked as not playing.
        /// </summary>
        private void OnFinishGame(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            Controller.HideJackpotWinner();
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }

            Controller.UpdateGamePlaying(false);
            for (var i = 0; i < Model.Seats.Count; i++)
            {
                Controller.UpdateUserPlaying(Model.Seats[i].userId, false);
            }
        }

        /// <summary>
        /// Settles the hand in three passes: winners take chips from the dealer, losers send chips
        /// to the dealer, and the optional dealer entry gets its net result.
        /// </summary>
        private void OnShowDown(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }

            Controller.HideTimer();
            Controller.AddStateLog(DWLocalizationManager.GetString("LOG_GAME_SHOWDOWN"));

            var winners = data.GetSFSArray("winners");
            // Each winner's amount and fee are shown with a colored card list, and the win is
            // added to their balance.
            for (var i = 0; i < winners.Count; i++)
            {
                var player = winners.GetSFSObject(i);
                var userId = player.GetUtfString("user");
                var seatNo = player.GetUnstableNumberInt32("seatNo");
                var winAmount = player.GetUnstableNumber("winAmount");
                var feeAmount = player.GetUnstableNumber("feeAmount");
                var cards = player.GetArrayInt32("cards");

                Controller.MoveChipFromDealer(seatNo);
                Controller.ShowWinLose(seatNo, winAmount, feeAmount, GetLogCard(cards));
                Controller.AddBalance(userId, seatNo, winAmount);
            }

            var losers = data.GetSFSArray("losers");
            // Losers' amounts are negated before display and balance update; a loseAmount of 500
            // shows -500 and subtracts 500. Their cards are not listed.
            for (var i = 0; i < losers.Count; i++)
            {
                var player = losers.GetSFSObject(i);
                var userId = player.GetUtfString("user");
                var seatNo = player.GetUnstableNumberInt32("seatNo");
                var loseAmount = player.GetUnstableNumber("loseAmount");
                var cards = player.GetArrayInt32("cards");

                Controller.MoveChipToDealer(seatNo);
                Controller.ShowWinLose(seatNo, -loseAmount, 0, "");
                Controller.AddBalance(userId, seatNo, -loseAmount);
            }

            // The dealer entry may be absent; when present, winLoseAmount is already signed and is
            // applied as it is.
            var dealer = data.GetSFSObject("dealer");
            if (dealer != null)
            {
                var userId = dealer.GetUtfString("user");
                var seatNo = dealer.GetUnstableNumberInt32("seatNo");
                var winLoseAmount = dealer.GetUnstableNumber("winLoseAmount");
                var feeAmount = dealer.GetUnstableNumber("feeAmount");
                var cards = dealer.GetArrayInt32("cards");

                Controller.ShowWinLose(seatNo, winLoseAmount, feeAmount, GetLogCard(cards));
                Controller.AddBalance(userId, seatNo, winLoseAmount);
            }

            // The sound and a screenshot delayed by 1 run once after all three passes, whatever
            // the number of winners or losers.
            DWSoundLoader.PlaySound("chips_winner");
            Controller.CaptureScreenShot(1f);
        }

        /// <summary>
        /// Builds the rich-text card list used in the win/lose display. Each card is written as its
        /// rank and suit enum values joined by a colon; the first card has its own color and a
        /// trailing comma, and the rest share a second color. An empty or all -1 array gives an
        /// empty string without parentheses.
        /// </summary>
        private string GetLogCard(int[] cards)
        {
            var _cards = ConvertCardFromCodes(cards);
            var log = string.Empty;

            for (int i = 0; i < _cards.Length; i++)
            {
                if (i != 0)
                {
                    log += string.Format("<color=#3A79F6FF>{0}:{1}</color>", (int) _cards[i].rank, (int)_cards[i].suit);
                }
                else
                {
                    log += string.Format("<color=#BA42F9FF>{0}:{1},</color>", (int)_cards[i].rank, (int)_cards[i].suit);
                }
            }
            if (!string.IsNullOrEmpty(log)) log = string.Format("({0})", log);
            return log;
        }

        /// <summary>
        /// Clears the hands on the table between rounds; nothing else in the model is reset here.
        /// </summary>
        private void OnClearGame(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }

            Controller.ClearHand();
        }

        /// <summary>
        /// Marks each listed player as playing and deals to their seats in the order the server
        /// lists them; the number of seats is kept in totalPlayer for later jackpot display.
        /// </summary>
        private void OnDealCards(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }

            var dealSeats = new List<int>();
            var players = data.GetSFSArray("players");
            for (var i = 0; i < players.Count; i++)
            {
                var player = players.GetSFSObject(i);
                var userId = player.GetUtfString("userId");
                var seatNo = player.GetUnstableNumberInt32("seatNo");

                Controller.UpdateUserPlaying(userId, true);
                dealSeats.Add(seatNo);
            }
            totalPlayer = dealSeats.Count;
            Controller.DealCards(dealSeats);
        }

        /// <summary>
        /// Fills in the real cards for one seat after the deal, usually this client's own hand; no
        /// deal animation is started here.
        /// </summary>
        private void OnDealHole(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }
            var userId = data.GetUtfString("userId");
            var seatNo = data.GetUnstableNumberInt32("seatNo");
            var cards = data.GetArrayInt32("cards");

            Controller.UpdateCards(seatNo, new List<DominoCardData>(ConvertCardFromCodes(cards)));
        }

        private void OnUpdateGameNo(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }

            var gameNo = data.GetUnstableNumberInt32("gameNo");
            Controller.UpdatePeriod(gameNo);
        }

        /// <summary>
        /// Seats a player who sat down; the loading overlay is closed before the error check so it
        /// closes on both paths, and the error text is used as a localization key.
        /// </summary>
        private void OnTakeSit(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();
            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage));
                return;
            }

            var userId = data.GetUtfString("userId");
            var nickName = data.GetUtfString("nickName");
            var avatar = data.GetUtfString("avatar");
            var seatNo = data.GetUnstableNumberInt32("seatNo");
            var betAmount = data.GetUnstableNumberInt32("betAmount");
            var giftId = data.GetUnstableNumberInt32("giftId");
            var vip = data.GetUnstableNumberInt32("vip");
            var state = data.GetUnstableNumberInt32("state");
            // Buy-in values are cast to long, which drops any fraction the server sends.
            var buyIn = (long)data.GetUnstableNumber("buyIn");
            var buyJackpot = (long)data.GetUnstableNumber("buyJackpot");
            var cards = data.GetArrayInt32("cards");

            Controller.TakeSit(userId, seatNo, avatar, buyIn, buyIn);
            Controller.UpdateBetView(userId, seatNo);

            Controller.AddLog(string.Format("{0} {1}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_SIT")));
        }

        /// <summary>
        /// Removes a player from their seat; the log line naming the user is written before StandUp
        /// is called.
        /// </summary>
        private void OnStandUp(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage));
                return;
            }

            var userId = data.GetUtfString("user");
            var seatNo = data.GetUnstableNumberInt32("seatNo");

            Controller.AddLog(string.Format("{0} {1}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_STAND")));
            Controller.StandUp(userId, seatNo);
        }

        /// <summary>
        /// Applies a bet from any player; the loading overlay is closed on both paths, and the
        /// amount is cast to int.
        /// </summary>
        private void OnBet(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();
            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage));
                return;
            }

            var userId = data.GetUtfString("user");
            var seatNo = data.GetUnstableNumberInt32("seatNo");
            var betAmount = (int)data.GetUnstableNumber("amount");

            //Update Views
            Controller.Bet(userId, seatNo, betAmount);
            DWSoundLoader.PlaySound("chips_winner");
            // Only for this client's own bet is the amount saved as the last bet and the bet view
            // closed.
            if (userId == DWGlobal.Instance.UserId)
            {
                //Record last player bet
                Controller.UpdateLastBet(betAmount);

                //Hide BetView
                Controller.HideBetView();
            }

            Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_BET"), betAmount));
        }

        /// <summary>
        /// Reveals a player's cards with their point total; if the opener is this client, the card
        /// view is closed as well.
        /// </summary>
        private void OnOpenCard(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }

            var userId = data.GetUtfString("userId");
            var seatNo = data.GetUnstableNumberInt32("seatNo");
            var cards = data.GetArrayInt32("cards");

            // The point total is computed from the raw codes with the same % 10 rule used in
            // OnGetInfo.
            var point = CountPoint(cards);
            Controller.ShowCards(seatNo, point, new List<DominoCardData>(ConvertCardFromCodes(cards)));
            if (userId == DWGlobal.Instance.UserId)
            {
                Controller.HideCardView();
            }

            Controller.AddLog(string.Format("{0} {1}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_OPEN_CARD")));
        }

        /// <summary>
        /// Shows an emoticon bubble on a seat; the emo string is split on underscores, with the
        /// first part as the type and the second as the emotion, so "a_b_c" gives "a" and "b".
        /// </summary>
        private void OnEmoticon(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }

            var seatNo = data.GetUnstableNumberInt32("seatNo");
            var userId = data.GetUtfString("userId");
            var nickName = data.GetUtfString("nickName");
            var emoji = data.GetUtfString("emo");
            var type = emoji.Split('_')[0];
            var emotion = emoji.Split('_')[1];

            Controller.ShowEmoticon(seatNo, type, emotion);
        }

        /// <summary>
        /// Shows a chat bubble on the sender's seat and also adds the line to the chat log.
        /// </summary>
        private void OnChatMessage(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }

            var seatNo = data.GetUnstableNumberInt32("seatNo");
            var userId = data.GetUtfString("userId");
            var nickName = data.GetUtfString("nickName");
            var message = data.GetUtfString("message");

            Controller.ShowChatMessage(seatNo, message);
            Controller.AddChat(userId, message);
        }

        /// <summary>
        /// Updates the scrolling ticker text; only runningText is used for the display.
        /// </summary>
        private void OnRunningText(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }

            var runningText = data.GetUtfString("runningText");
            var anouncement = data.GetUtfString("globalNews");

            Controller.UpdateRunningText(runningText);
        }

        /// <summary>
        /// Shows a jackpot win; other players' balances are increased here, while this client's own
        /// balance is left to other messages.
        /// </summary>
        private void OnWinJackpot(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }

            var userId = data.GetUtfString("user");
            var prizeName = data.GetUtfString("prizeName");
            var jackpot = data.GetUnstableNumber("jackpot");
            var prizeType = data.GetUnstableNumberInt32("prizeType");
            var seatNo = data.GetUnstableNumberInt32("seatNo");

            if (userId != DWGlobal.Instance.UserId)
            {
                Controller.AddBalance(userId, seatNo, jackpot);
            }

            Controller.ShowJackpotWinner(userId, seatNo, jackpot, prizeType, prizeName);
            Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_WIN_JACKPOT"), jackpot));
        }

        /// <summary>
        /// A jackpot purchase takes the amount from the buyer's balance, then shows the purchase
        /// with the player count from the last deal.
        /// </summary>
        private void OnBuyJackpot(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage));
                return;
            }

            var userId = data.GetUtfString("userId");
            var seatNo = data.GetUnstableNumberInt32("seatNo");
            var amount = data.GetUnstableNumberInt32("amount");

            Controller.AddBalance(userId, seatNo, -amount);
            Controller.ShowBoughtJackpot(userId, seatNo, amount, totalPlayer);
            Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_BUY_JACKPOT"), amount));
        }

        /// <summary>
        /// Replaces the displayed global jackpot total with the server value.
        /// </summary>
        private void OnUpdateGlobalJackPot(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }

            var globalJackpot = data.GetUnstableNumber("globalJackpot");
            Controller.UpdateGlobalJackpot(globalJackpot);
        }

        /// <summary>
        /// Sent after entering the room; the reply is handled by OnGetInfo, which builds the whole
        /// table.
        /// </summary>
        public void Joined()
        {
            if (!IsValid) return;
            this.Send(SmartFox2XRequest.Create("g_getinfo"));

        }

        /// <summary>
        /// Asks for a seat; the result arrives as a g_sit push handled by OnTakeSit.
        /// </summary>
        public void SendTakeSeat(int seatNo)
        {
            if (!IsValid) return;
            this.Send(SmartFox2XRequest.Create("g_sit", new SFSObject().Append("seatNo", seatNo)));
        }

        /// <summary>
        /// Blocks standing up during a hand with the same notice that BackToScene uses; otherwise
        /// sends g_standup and waits for OnStandUp.
        /// </summary>
        public void SendStandUp()
        {
            if (!IsValid) return;

            if (Controller.Model.IsMePlaying)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok, action =>
                {
                    Controller.CancelRequestExit();
                });
            }
            else
            {
                this.Send(SmartFox2XRequest.Create("g_standup", new SFSObject()));
            }
        }

        /// <summary>
        /// Shows this client's cards and closes the card view at once when it holds a hand, then
        /// always sends the request; the server's g_opencard reply shows the cards again through
        /// OnOpenCard.
        /// </summary>
        public void SendOpenCards()
        {
            if (!IsValid) return;

            var me = Model.Me;
            if (me != null && me.isPlaying && me.cards != null && me.cards.Count > 0)
            {
                var seatNo = me.seatNo;
                // This overload adds the integer values of each card's suit and rank enums, then
                // takes the total % 10.
                var point = CountPoint(me.cards);
                Controller.ShowCards(Model.Me.seatNo, point, me.cards);
                Controller.HideCardView();
            }
            this.Send(SmartFox2XRequest.Create("g_opencard", new SFSObject()));
        }

        /// <summary>
        /// The amount is sent under "bet_amount"; the reply comes back as g_bet with an "amount"
        /// field.
        /// </summary>
        public void SendBet(int betAmount)
        {
            this.Send(SmartFox2XRequest.Create("g_bet", new SFSObject().Append("bet_amount", betAmount)));
        }

        public void SendChat(string message)
        {
            this.Send(SmartFox2XRequest.Create("g_chat", new SFSObject().Append("message", message)));
        }

        public void SendEmoticon(string emo)
        {
            this.Send(SmartFox2XRequest.Create("g_emoji", new SFSObject().Append("emo", emo)));
        }

        /// <summary>
        /// The server answers a successful purchase with g_buyjackpotsuccess, which OnBuyJackpot
        /// handles.
        /// </summary>
        public void SendBuyJackpot(bool isBuy, int buyAmount)
        {
            if (!IsValid) return;
            this.Send(SmartFox2XRequest.Create("g_buyjackpot", new SFSObject().Append("isBuy", isBuy).Append("amount", buyAmount)));
        }


        /// <summary>
        /// Passes the server's room list to the table list view; an error shows a dialog but leaves
        /// the loading overlay unchanged.
        /// </summary>
        private void OnGetRoomList(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty, errorMessage);
                return;
            }

            var listRoom = data.GetSFSArray("listRoom");
            this.Controller.View.TableListView.OnLoadResource(listRoom);
        }

        /// <summary>
        /// Final step of a table change: on success the new table's snapshot is requested and the
        /// list is hidden; on failure a localized error is shown and OK goes back to the lobby. The
        /// change flag is cleared and the loading overlay hidden in both cases.
        /// </summary>
        public void OnJoinRoomByTableId(ISFSObject sfsObject)
        {

            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var data = sfsObject.GetSFSObject("data");

            if (errorCode == 0)
            {
                this.SendGetInfo();
                this.Controller.View.TableListView.Hide();
            }
            else
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok, action =>
                {
                    Controller.BackToScene("scene_lobby");
                });
            }
            this.isChangeRoomFlag = false;
            UIManage.HideLoading();
        }

        public void SendGetInfo()
        {
            this.Send(SmartFox2XRequest.Create("g_getinfo"));
        }

        public void SendLeaveRoom()
        {
            Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
        }

        /// <summary>
        /// Goes through Connector.Send directly instead of this class's Send, with the table id
        /// under "tableId".
        /// </summary>
        public void SendJoinRoomById(int _tableId)
        {
            Connector.Send(SmartFox2XRequest.Create("joinRoomByTableId",new SFSObject().Append("tableId",_tableId)));
        }

        /// <summary>
        /// Shows loading and sets isChangeRoomFlag before leaving, so OnUserLeaveRoom does not load
        /// a scene while the player is moving tables.
        /// </summary>
        public void SendChangeRoomById(int _tableId)
        {
            UIManage.ShowLoading(false);
            isChangeRoomFlag = true;
            Singleton<DWSceneManager>.Instance.StartCoroutine(IEChangeRoom(_tableId));
        }

        /// <summary>
        /// Leaves the current room, waits one second of scaled time, then asks to join the new
        /// table; the join reply is handled by OnJoinRoomByTableId.
        /// </summary>
        IEnumerator IEChangeRoom(int _tableId)
        {
            this.SendLeaveRoom();
            yield return new WaitForSeconds(1f);
            this.SendJoinRoomById(_tableId);
        }

        public void SendRequestListRoom()
        {
            this.Send(SmartFox2XRequest.Create("g_getroomlist", new SFSObject()));
        }
        #endregion

        /// <summary>
        /// Maps the suit part of a card code, 0 to 5, to a suit; any other value becomes UNKNOWN
        /// instead of failing.
        /// </summary>
        private static DominoCardSuit ConvertCardSuit(int suit)
        {
            switch (suit)
            {
                case 0: return DominoCardSuit.CEME;
                case 1: return DominoCardSuit.TEKO;
                case 2: return DominoCardSuit.WAJIK;
                case 3: return DominoCardSuit.BUNDER;

                case 4: return DominoCardSuit.MERAH1;
                case 5: return DominoCardSuit.MERAH2;
                default: return DominoCardSuit.UNKNOWN;
            }
        }

        /// <summary>
        /// Maps the rank part of a card code, 0 to 5, to a rank; values outside that range become
        /// UNKNOWN.
        /// </summary>
        private static DominoCardRank ConvertCardRank(int rank)
        {
            switch (rank)
            {
                case 0: return DominoCardRank.G;
                case 1: return DominoCardRank.L;
                case 2: return DominoCardRank.MB;
                case 3: return DominoCardRank.MA;
                case 4: return DominoCardRank.PB;
                case 5: return DominoCardRank.PA;
                default: return DominoCardRank.UNKNOWN;
            }
        }

        /// <summary>
        /// A code packs the rank as code / 100000 and the suit as the remainder; 300002 decodes to
        /// rank 3 (MA) and suit 2 (WAJIK). A code of -1 gives null.
        /// </summary>
        private static DominoCardData ConvertCardCode(int code)
        {
            if (code == -1) return null;
            
            var rankValue = Mathf.FloorToInt(code / 100000);
            var suitValue = Mathf.FloorToInt(code % 100000);
            var rank = ConvertCardRank(rankValue);
            var suit = ConvertCardSuit(suitValue);

            return new DominoCardData { suit = suit, rank = rank };
        }

        /// <summary>
        /// Decodes a code array in order and skips null results, so -1 entries leave no gap and the
        /// result may be shorter than the input.
        /// </summary>
        private static DominoCardData[] ConvertCardFromCodes(int[] _cardCodes)
        {
            var results = new List<DominoCardData>();
            for (var i = 0; i < _cardCodes.Length; i++)
            {
                var card = ConvertCardCode(_cardCodes[i]);
                if (card == null)
                    continue;
                results.Add(card);
            }

            return results.ToArray();
        }

        #region Point
        /// <summary>
        /// A card's value is (rank + suit) % 10 from the same code layout; 500004 gives (5 + 4) %
        /// 10 = 9, and a code of 0 is given 0 directly.
        /// </summary>
        private static int CardValue(int code)
        {
            if (code == 0) return 0;
            var rankValue = Mathf.FloorToInt(code / 100000);
            var suitValue = Mathf.FloorToInt(code % 100000);
            return (rankValue + suitValue) % 10;
        }

        /// <summary>
        /// Adds the card values and keeps the last digit; with values 5 and 9 the result is 14 % 10
        /// = 4, and an empty array gives 0.
        /// </summary>
        private static int CountPoint(int[] cardCodes)
        {
            var value = 0;
            for (int i = 0; i < cardCodes.Length; i++)
            {
                value += CardValue(cardCodes[i]);
            }
            return value % 10;
        }

        private static int CountPoint(List<DominoCardData> cards)
        {
            var value = 0;
            for (int i = 0; i < cards.Count; i++)
            {
                value += (int)cards[i].suit + (int)cards[i].rank;
            }
            return value % 10;
        }
        #endregion

    }
}
