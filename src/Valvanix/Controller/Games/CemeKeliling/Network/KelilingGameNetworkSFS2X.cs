/*
 * Connects a Ceme Keliling domino table on a SmartFoxServer 2X connection to the game controller.
 * It subscribes to connector events when constructed. Each extension response is routed by its
 * command string to a handler, which reads errorCode, errorMessage and data and then pushes the
 * parsed fields into KelilingGameController. Send methods build the outgoing extension requests.
 * Integer card codes are split into a rank and a suit to build DominoCardData, and the same split
 * drives point counting. Leaving the table runs through BackToScene, a polling timeout coroutine
 * and the user-leave event, while a table change sets isChangeRoomFlag so the leave event keeps
 * the client in this scene until the joinRoomByTableId response clears the flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Valvanix.Controller.Games.CemeKeliling.Controller;
using Valvanix.Controller.Games.CemeKeliling.Model;
using Valvanix.Controller.Games.CemeKeliling.View;
using Valvanix.Manager;
using Frameworks.Casino;
using static Frameworks.Casino.DominoCard;
using SmartFox.V2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Ralnerex.UI;
using UnityEngine;

namespace Valvanix.Controller.Games.CemeKeliling.Network
{
    /// <summary>
    /// Implements KelilingGameNetworkInterface on top of the SmartFox controller base. Model and
    /// View only forward to Controller, so Controller must be set before either is read; the
    /// constructor sets it first.
    /// </summary>
    public class KelilingGameNetworkSFS2X : SmartFox.SmartFoxController, KelilingGameNetworkInterface
    {
        public KelilingGameController Controller;

        public KelilingGameModel Model
        {
            get { return Controller.Model; }
        }

        public KelilingGameView View
        {
            get { return Controller.View; }
        }

        /// <summary>
        /// Scene that OnUserLeaveRoom loads once the client's own leave is reported. BackToScene
        /// overwrites it before asking the server to leave, so the later event goes to the scene
        /// that was requested.
        /// </summary>
        string backScene = "scene_lobby";
        /// <summary>
        /// Localization key for the body of the disconnect dialog. A moderator message replaces it,
        /// and OnConnectionLost sets it back to this default after use, so an old moderator reason
        /// does not appear on a later disconnect.
        /// </summary>
        string disconnectionReason = "messdc";
        /// <summary>
        /// Seconds RequestExitToLobby waits for Controller.IsExitToLobbyRunning to clear before it
        /// loads the lobby itself.
        /// </summary>
        private const float REQUEST_TIME_OUT = 15f;
        /// <summary>
        /// Number of seats in the latest g_dealcards response, which is handed to
        /// ShowBoughtJackpot. It stays 0 until the first deal arrives.
        /// </summary>
        private int totalPlayer = 0;

        /// <summary>
        /// Passes SFSInterface.TWO_X to the base so Connector uses the 2X interface, then
        /// subscribes at once. The matching unsubscribe is in OnDestroy, so each instance must be
        /// destroyed through it to detach its handlers.
        /// </summary>
        public KelilingGameNetworkSFS2X (KelilingGameController controller) : base(SmartFox.SFSInterface.TWO_X)
        {
            Controller = controller;
            SubscribeEvents(Connector);
        }

        /// <summary>
        /// Unsubscribes after base teardown so the connector stops calling this object's handlers.
        /// Without it the connector's delegates would keep this instance reachable and still
        /// receiving events.
        /// </summary>
        public override void OnDestroy ()
        {
            base.OnDestroy();
            UnSubscribeEvents(Connector);
        }

        /// <summary>
        /// Both subscribe and unsubscribe use the Connector property rather than the connector
        /// parameter, and both return early when IsValid is false. They stay balanced only if
        /// IsValid has the same value at both calls.
        /// </summary>
        protected override void SubscribeEvents (SmartFox.SmartfoxConnector connector)
        {
            if (!IsValid) return;
            Connector.On2XExtensionResponse += OnExtensionResponse;
            Connector.OnConnectionLost += OnConnectionLost;
            Connector.OnUserLeaveRoom += OnUserLeaveRoom;
            Connector.OnModeratorMessage += OnModeratorMessage;
        }

        protected override void UnSubscribeEvents (SmartFox.SmartfoxConnector connector)
        {
            if (!IsValid) return;
            Connector.On2XExtensionResponse -= OnExtensionResponse;
            Connector.OnConnectionLost -= OnConnectionLost;
            Connector.OnUserLeaveRoom -= OnUserLeaveRoom;
            Connector.OnModeratorMessage -= OnModeratorMessage;
        }

        /// <summary>
        /// Hides any loading overlay first so the dialog can be used. The body is the localized
        /// disconnectionReason, plus a newline and the localized NETWORK_ERROR text when the device
        /// reports no internet or the reason is the literal "unknown". Pressing Ok clears the exit
        /// flag and loads the lobby through the controller, whatever backScene holds.
        /// </summary>
        protected void OnConnectionLost(string reason) {
            if (!IsValid) return;
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();

            DW.Log(string.Format("OnConnectionLost: reason={0}, {1}", reason, disconnectionReason));
            string message = "";
            if (!DWGlobal.Instance.Internet_Available || reason == "unknown")
                message = message = string.Format("\n{0}", DWLocalizationManager.GetString("NETWORK_ERROR"));
            UIManage.ShowMessageDialog(DWLocalizationManager.GetString("Disconnect"), DWLocalizationManager.GetString(disconnectionReason) + message, UIMessageDialogActionStyle.Ok, (UIMessageDialogAction dialogAction) =>
            {
                Controller.IsExitToLobbyRunning = false;
                Controller.BackToScene("scene_lobby");
            });
            // The reset runs right after the dialog is queued. The body text was already built, so
            // this dialog keeps the current reason.
            disconnectionReason = "messdc";
        }

        /// <summary>
        /// Acts only when isMe is true. It clears IsExitToLobbyRunning, which ends the
        /// RequestExitToLobby loop, and loads backScene unless a table change is in progress.
        /// During a change the client stays in this scene and waits for the join response.
        /// </summary>
        protected void OnUserLeaveRoom(int roomId, string user, bool isMe)
        {
            if (!IsValid) return;
            DW.Log(string.Format("OnUserLeaveRoom: cmd={0}, data={1}", user, isMe));
            if (isMe)
            {
                Controller.IsExitToLobbyRunning = false;
                if (!isChangeRoomFlag)
                {
                    Controller.BackToScene(backScene);
                }
            }
        }

        /// <summary>
        /// Has no IsValid check. It only stores the message as the key for the next connection-lost
        /// dialog: a moderator message followed by a disconnect shows that localized text instead
        /// of the default.
        /// </summary>
        protected void OnModeratorMessage(string message, string user, object data)
        {
            DW.Log(string.Format("OnModeratorMessage: message={0}", message));
            disconnectionReason = message;
        }

        /// <summary>
        /// Receives every extension response. Commands not listed fall through the switch and are
        /// only logged. Each handler gets the whole response object and reads errorCode,
        /// errorMessage and data from it itself.
        /// </summary>
        protected void OnExtensionResponse(string cmd, SFSRoom room, SFSObject data, long packetId)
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
                    OnRunningText(data);
                    break;
                case "g_updateglobaljackpot":
                    OnUpdateGlobalJackPot(data);
                    break;
                case "g_getroomlist":
                    OnGetRoomList(data);
                    break;
                case "joinRoomByTableId":
                    OnJoinRoomByTableId(data);
                    break;
            }
        }

        /// <summary>
        /// Sends keepConnect only when the connector is connected and neither connecting nor
        /// changing server. A ping during a reconnect is dropped, not queued.
        /// </summary>
        public void Ping()
        {
            if (!IsValid) return;
            if (Connector.IsConnecting || !Connector.IsConnected || Connector.IsChangingServer) return;
            Connector.Send(SmartFox2XRequest.Create("keepConnect"));
        }

        public void GoToLobby() {
            BackToScene("scene_lobby");
        }

        /// <summary>
        /// Has three outcomes. A disconnected client loads the scene at once. A local player still
        /// in a hand sees the STAND_UP_PLAYING_NOTIFY dialog, and Ok cancels the request through
        /// Controller.CancelRequestExit. Otherwise it starts the timeout coroutine, asks the server
        /// to leave the active room and shows the loading overlay; the scene change then comes from
        /// OnUserLeaveRoom or from the timeout.
        /// </summary>
        public void BackToScene(string sceneName) {
            // Stored before any branch, so the OnUserLeaveRoom that arrives later loads the scene
            // asked for here.
            backScene = sceneName;
            if (!Connector.IsConnected)
            {
                Controller.BackToScene(backScene);
            }
            else if (Controller.Model.IsMePlaying)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok, (UIMessageDialogAction action) =>
                {
                    Controller.CancelRequestExit();
                });
            }
            else
            {
                // The coroutine starts before LeaveRoom so its timeout covers the whole wait for
                // the leave event. If Controller.IsExitToLobbyRunning is already false at this
                // point, the loop ends at once and no timeout applies.
                DWSceneManager.Instance.StartCoroutine(RequestExitToLobby());
                Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
                UIManage.IsLoadingModelVisible = true;
            }
        }

        /// <summary>
        /// Checks once per frame until something clears Controller.IsExitToLobbyRunning. If
        /// Time.fixedTime passes start plus 15 seconds first, it clears the flag itself and loads
        /// the lobby. Example: started at fixedTime 100, it forces the lobby on the first frame
        /// where fixedTime exceeds 115.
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

        /// <summary>
        /// Rebuilds the table from a full snapshot, the reply to g_getinfo. Hands, view and seat
        /// models are cleared and the timer hidden before errorCode is checked, so on an error the
        /// table is left cleared and only the error dialog appears. On success it applies the
        /// layout for maxPlayer, then room info, title, period and dealer. It reseats every listed
        /// player, restores their cards, reads the jackpot payouts and finally hides the loading
        /// overlay.
        /// </summary>
        void OnGetInfo(SFSObject sfsObject)
        {
            Controller.ClearHand();
            Controller.ClearView();
            Controller.ClearAllSeatModels();
            Controller.UpdateSeatVisible();
            Controller.HideTimer();
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }
            var now = sfsData.GetUtfString("now");
            var tableName = sfsData.GetUtfString("tableName");
            // Marks this table as the current one in the table list view so the list matches the
            // room just loaded.
            Controller.View.TableListView.SetCurrRoom(tableName);

            var minBuy = sfsData.GetUnstableNumber("minBuy");
            var maxBuy = sfsData.GetUnstableNumber("maxBuy");
            var minBet = sfsData.GetUnstableNumber("minBet");
            var balance = DWGlobal.Instance.CurrencyInfo.Balance;
            var round = sfsData.GetUnstableNumberInt32("round");
            var gameNo = sfsData.GetUnstableNumberInt32("gameNo");
            var betTime = sfsData.GetUnstableNumberInt32("betTime");
            var maxPlayer = sfsData.GetUnstableNumberInt32("maxPlayer");
            var dealerButton = sfsData.GetUnstableNumberInt32("dealerButton");
            var chipList = sfsData.GetArrayInt32("chipList");
            var chatEnabled = sfsData.GetBool("chatEnabled");
            var isPlaying = sfsData.GetBool("isPlaying");
            // The title is the upper-cased table name, then a yellow rich-text line
            // "minBuy/maxBuy", both formatted as currency without decimals.
            var roomTitle = string.Format("{0}\n<color=yellow>{1}/{2}</color>", tableName.ToUpper(), DW.Utils.ConvertToCurrencyWithoutFloating(minBuy), DW.Utils.ConvertToCurrencyWithoutFloating(maxBuy));
            // The layout depends on maxPlayer and is applied before the player loop seats anyone
            // by seat number. ClearView then runs a second time, after the layout change.
            Controller.ApplyLayouts(maxPlayer);
            Controller.ClearView();
            Controller.UpdateGamePlaying(isPlaying);
            Controller.UpdateUserInfo(DWGlobal.Instance.UserId, DWGlobal.Instance.Balance);
            Controller.UpdateRoomInfo(tableName, maxPlayer, minBuy, maxBuy);
            Controller.UpdatePeriod(gameNo);
            Controller.UpdateRoomTitle(roomTitle);
            Controller.UpdateDealer(dealerButton);
            Controller.UpdateWaitingMessage(DWLocalizationManager.GetString("GAME_WAITING"));
            // For each player, TakeSit gets buyIn as both of its last two arguments and the cards
            // are stored on the seat. Only players marked as playing get their cards dealt at
            // once, face down unless isOpenCard is true. An open hand also shows its point total,
            // computed by CountPoint from the raw codes, when the seat model is found.
            var players = sfsData.GetSFSArray("players");
            for (int i = 0; i < players.Count; i++)
            {
                var player = players.GetSFSObject(i);
                var userId = player.GetUtfString("userId");
                var avatar = player.GetUtfString("avatar");
                var nickame = player.GetUtfString("nickName");
                var buyIn = player.GetUnstableNumber("buyIn");
                var buyJP = player.GetUnstableNumber("buyJackpot");
                var vip = player.GetUnstableNumberInt32("vip");
                var state = player.GetUnstableNumberInt32("state");
                var seatNo = player.GetUnstableNumberInt32("seatNo");
                var giftId = player.GetUnstableNumberInt32("giftId");
                var betAmount = player.GetUnstableNumberInt32("betAmount");
                var isPlaying2 = player.GetBool("isPlaying");
                var isOpenCard = player.GetBool("isOpenCard");
                var cards = player.GetArrayInt32("cards");
                // ConvertCardFromCodes drops codes of -1, so cardList can be shorter than cards.
                List<DominoCardData> cardList = new List<DominoCardData>(ConvertCardFromCodes(cards));
                Controller.TakeSit(userId, seatNo, avatar, buyIn, buyIn);
                Controller.UpdateCards(seatNo, cardList);
                Controller.UpdateUserPlaying(userId, isPlaying2);
                if (isPlaying2)
                {
                    Controller.DealCardsImmediately(seatNo, cardList, !isOpenCard);
                    if (isOpenCard)
                    {
                        KelilingSeatModel seatModel = Controller.GetSeatBySeatNo(seatNo);
                        int point = CountPoint(cards);
                        if (seatModel != null)
                        {
                            seatModel.SeatView.ShowTotalPoint(point);
                        }
                    }
                }
            }
            // The three prizes are read from jackpotPrizeList in prize1, prize2, prize3 order into
            // a local array.
            var jpPrize = sfsData.GetSFSObject("jackpotPrizeList");
            var jpPrizeSmall = jpPrize.GetUnstableNumber("prize1");
            var jpPrizeMiddle = jpPrize.GetUnstableNumber("prize2");
            var jpPrizeLarge = jpPrize.GetUnstableNumber("prize3");
            var jpPrizeValues = new double[] { jpPrizeSmall, jpPrizeMiddle, jpPrizeLarge };

            var jpPayout = sfsData.GetSFSObject("jackpotPayout");
            var jpPayoutSmall = jpPayout.GetUnstableNumber("jpPureSmall");
            var jpPayoutLarge = jpPayout.GetUnstableNumber("jpPureLarge");
            var jpPayoutDouble = jpPayout.GetUnstableNumber("jpDouble");
            var jpPayoutSixValvanix = jpPayout.GetUnstableNumber("jpSixValvanix");
            // The payout array is built in the reverse of the read order: index 0 is
            // jpSixValvanix, 1 jpDouble, 2 jpPureLarge and 3 jpPureSmall. UpdateJackpotPayouts
            // receives it in that order.
            var jpPayouts = new double[] { jpPayoutSixValvanix, jpPayoutDouble, jpPayoutLarge, jpPayoutSmall };
            Controller.UpdateJackpotPayouts(jpPayouts);
            // The loading overlay is hidden only here, after the whole snapshot has been applied.
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();
        }

        /// <summary>
        /// Updates one seat's balance to the buy-in sent by the server. An error response returns
        /// without any dialog and without touching the loading overlay.
        /// </summary>
        void OnUpdateBuyIn(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
               return;
            }
            var userId = sfsData.GetUtfString("userId");
            var seatNo = sfsData.GetUnstableNumberInt32("seatNo");
            var buyIn = sfsData.GetUnstableNumber("buyIn");

            Controller.UpdateBalance(userId, seatNo, buyIn);
        }

        /// <summary>
        /// Balance update for the local user only. The seat number comes from Model.Me when it is
        /// set, and -1 is passed when Model.Me is null.
        /// </summary>
        void OnUpdateBalance(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }
            var balance = sfsData.GetUnstableNumber("balance");

            Controller.UpdateBalance(DWGlobal.Instance.UserId, Model.Me != null ? Model.Me.seatNo : -1, balance);
        }

        /// <summary>
        /// Moves the dealer marker and resets the waiting message at the same time.
        /// </summary>
        void OnDealerButtonChange(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }
            var dealer = sfsData.GetUnstableNumberInt32("dealer");
            Controller.UpdateDealer(dealer);
            Controller.UpdateWaitingMessage(DWLocalizationManager.GetString("GAME_WAITING"));
        }

        /// <summary>
        /// time is read as a 64-bit value and cast to int before it starts the bet countdown. The
        /// state log gets the localized start-bet entry.
        /// </summary>
        void OnStartBet(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }
            var time = (int)sfsData.GetUnstableNumberInt64("time");
            Controller.ShowBetView(time);
            Controller.AddStateLog(DWLocalizationManager.GetString("LOG_START_BET"));
        }

        /// <summary>
        /// Moves the client from the bet phase to the card phase. It hides the bet panel, sets the
        /// period, shows the card panel with its countdown, then marks the game as playing.
        /// </summary>
        void OnStartGame(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }
            var gameNo = (int)sfsData.GetUnstableNumberInt32("gameNo");
            var time = (int)sfsData.GetUnstableNumberInt64("time");

            Controller.HideBetView();
            Controller.UpdatePeriod(gameNo);
            Controller.ShowCardView(time);
            Controller.UpdateGamePlaying(true);
            Controller.AddStateLog(DWLocalizationManager.GetString("LOG_START_GAME"));
        }

        /// <summary>
        /// HideJackpotWinner runs before the error check, so the jackpot banner closes even on an
        /// error response. On success the game is marked as not playing, and then every seat in
        /// Model.Seats is marked not playing through its userId.
        /// </summary>
        void OnFinishGame(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            Controller.HideJackpotWinner();
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }
            Controller.UpdateGamePlaying(false);

            for (int i = 0; i < Model.Seats.Count; i++)
            {
                Controller.UpdateUserPlaying(Model.Seats[i].userId, false);
            }
        }

        /// <summary>
        /// Settles a hand. Each winner's chips move from the dealer and the win label shows the fee
        /// and a colored card log. Each loser's chips move to the dealer and the label shows the
        /// negated lose amount with no card log. Balances change by the same signed amounts. The
        /// dealer entry is optional; when present, its winLoseAmount is applied as given, without
        /// chip movement. Afterwards a sound plays and a screenshot is requested with an argument
        /// of 1.
        /// </summary>
        void OnShowDown(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }
            Controller.HideTimer();
            Controller.AddStateLog(DWLocalizationManager.GetString("LOG_GAME_SHOWDOWN"));
            ISFSArray winners = sfsData.GetSFSArray("winners");
            for (int i = 0; i < winners.Count; i++)
            {
                var winner = winners.GetSFSObject(i);
                var userId = winner.GetUtfString("user");
                var seatNo = winner.GetUnstableNumberInt32("seatNo");
                var winAmount = winner.GetUnstableNumber("winAmount");
                var feeAmount = winner.GetUnstableNumber("feeAmount");
                var cards = winner.GetArrayInt32("cards");
                Controller.MoveChipFromDealer(seatNo);
                Controller.ShowWinLose(seatNo, winAmount, feeAmount, GetLogCard(cards));
                Controller.AddBalance(userId, seatNo, winAmount);
            }
            ISFSArray losers = sfsData.GetSFSArray("losers");
            for (int i = 0; i < losers.Count; i++)
            {
                var lose = losers.GetSFSObject(i);
                var userId = lose.GetUtfString("user");
                var seatNo = lose.GetUnstableNumberInt32("seatNo");
                var loseAmount = lose.GetUnstableNumber("loseAmount");
                var cards = lose.GetArrayInt32("cards");
                Controller.MoveChipToDealer(seatNo);
                // Example: a loseAmount of 500 shows -500 and lowers that seat's balance by 500.
                Controller.ShowWinLose(seatNo, -loseAmount, 0, "");
                Controller.AddBalance(userId, seatNo, -loseAmount);
            }

            var dealer = sfsData.GetSFSObject("dealer");
            if (dealer != null)
            {
                var userId = dealer.GetUtfString("user");
                var seatNo = dealer.GetUnstableNumberInt32("seatNo");
                var winAmount = dealer.GetUnstableNumber("winLoseAmount");
                var feeAmount = dealer.GetUnstableNumber("feeAmount");
                var cards = dealer.GetArrayInt32("cards");
                Controller.ShowWinLose(seatNo, winAmount, feeAmount, GetLogCard(cards));
                Controller.AddBalance(userId, seatNo, winAmount);
            }
            DWSoundLoader.PlaySound("chips_winner");
            Controller.CaptureScreenShot(1f);
        }

        /// <summary>
        /// Builds a rich-text log of rank:suit pairs from the enum integer values. The first card
        /// is purple with a comma inside its color tag, later cards are blue with no separator, and
        /// the whole string is wrapped in parentheses. Example: codes 300002 and 100004 give
        /// "(&lt;color=#BA42F9FF&gt;r:s,&lt;/color&gt;&lt;color=#3A79F6FF&gt;r:s&lt;/color&gt;)"
        /// with the enum numbers of THREE/CLUB and ONE/BLANK. An empty array, or one holding only
        /// -1 codes, gives an empty string with no parentheses.
        /// </summary>
        private string GetLogCard(int[] cards)
        {
            var dominoCards = ConvertCardFromCodes(cards);
            string logCard = string.Empty;
            for (int i = 0; i < dominoCards.Length; i++)
            {
                if (i == 0)
                {
                    logCard += string.Format("<color=#BA42F9FF>{0}:{1},</color>", (int)dominoCards[i].rank, (int)dominoCards[i].suit);
                }
                else
                {
                    logCard += string.Format("<color=#3A79F6FF>{0}:{1}</color>", (int)dominoCards[i].rank, (int)dominoCards[i].suit);
                }
            }
            if (!string.IsNullOrEmpty(logCard))
                logCard = string.Format("({0})", logCard);
            return logCard;
        }

        /// <summary>
        /// g_clear only clears the hands; seat models and the rest of the view stay as they are.
        /// </summary>
        void OnClearGame(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }
            Controller.ClearHand();
        }

        /// <summary>
        /// Marks each listed player as playing and collects their seat numbers in server order for
        /// DealCards. It also records how many were dealt in totalPlayer, which later jackpot
        /// purchases display.
        /// </summary>
        void OnDealCards(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }
            List<int> seatNos = new List<int>();
            ISFSArray players = sfsData.GetSFSArray("players");
            for (int i = 0; i < players.Count; i++)
            {
                var player = players.GetSFSObject(i);
                var userId = player.GetUtfString("userId");
                var seatNo = player.GetUnstableNumberInt32("seatNo");
                Controller.UpdateUserPlaying(userId, true);
                seatNos.Add(seatNo);
            }
            totalPlayer = seatNos.Count;
            Controller.DealCards(seatNos);
        }

        /// <summary>
        /// Stores one seat's cards without dealing or showing them; OnOpenCard is where cards are
        /// shown with their points.
        /// </summary>
        void OnDealHole(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }
            var userId = sfsData.GetUtfString("userId");
            var seatNo = sfsData.GetUnstableNumberInt32("seatNo");
            var cards = sfsData.GetArrayInt32("cards");
            Controller.UpdateCards(seatNo, new List<DominoCardData>(ConvertCardFromCodes(cards)));
        }

        /// <summary>
        /// Updates only the displayed period number.
        /// </summary>
        void OnUpdateGameNo(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }
            var gameNo = sfsData.GetUnstableNumberInt32("gameNo");
            Controller.UpdatePeriod(gameNo);
        }

        /// <summary>
        /// Hides the loading overlay for both outcomes. On error it treats errorMessage as a
        /// localization key. On success buyIn is truncated to long and passed to TakeSit twice, the
        /// bet view is updated for the seat, and a sit entry is logged.
        /// </summary>
        void OnTakeSit(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();
            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
                return;
            }
            var userId = sfsData.GetUtfString("userId");
            var nickName = sfsData.GetUtfString("nickName");
            var avatar = sfsData.GetUtfString("avatar");
            var seatNo = sfsData.GetUnstableNumberInt32("seatNo");
            var betAmount = sfsData.GetUnstableNumberInt32("betAmount");
            var giftId = sfsData.GetUnstableNumberInt32("giftId");
            var vip = sfsData.GetUnstableNumberInt32("vip");
            var state = sfsData.GetUnstableNumberInt32("state");
            var buyIn = (long)sfsData.GetUnstableNumber("buyIn");
            var buyJackpot = (long)sfsData.GetUnstableNumber("buyJackpot");
            var cards = sfsData.GetArrayInt32("cards");

            Controller.TakeSit(userId, seatNo, avatar, buyIn, buyIn);
            Controller.UpdateBetView(userId, seatNo);
            Controller.AddLog(string.Format("{0} {1}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_SIT")));
        }

        /// <summary>
        /// On error, errorMessage is used as a localization key. On success the stand-up line is
        /// logged before Controller.StandUp removes the user from the seat.
        /// </summary>
        void OnStandUp(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
                return;
            }

            var userId = sfsData.GetUtfString("user");
            var seatNo = sfsData.GetUnstableNumberInt32("seatNo");
            Controller.AddLog(string.Format("{0} {1}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_STAND")));
            Controller.StandUp(userId, seatNo);
        }

        /// <summary>
        /// Hides loading for both outcomes. The amount is cast to int before use. When the bettor
        /// is the local user, the last bet is remembered and the bet panel closes, so a bet by
        /// another player leaves the local panel open.
        /// </summary>
        void OnBet(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();
            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
                return;
            }
            var userId = sfsData.GetUtfString("user");
            var seatNo = sfsData.GetUnstableNumberInt32("seatNo");
            var betAmount = (int)sfsData.GetUnstableNumber("amount");
            Controller.Bet(userId, seatNo, betAmount);
            DWSoundLoader.PlaySound("chips_winner");
            if (userId == DWGlobal.Instance.UserId)
            {
                Controller.UpdateLastBet(betAmount);
                Controller.HideBetView();
            }
            Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_BET"), betAmount));
        }

        /// <summary>
        /// Points come from the raw codes. Example: cards 300002 and 100004 give card values 5 and
        /// 5, so (5+5)%10 = 0. When the local user opens their own cards, the card panel is hidden.
        /// </summary>
        void OnOpenCard(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }
            var userId = sfsData.GetUtfString("userId");
            var seatNo = sfsData.GetUnstableNumberInt32("seatNo");
            var cards = sfsData.GetArrayInt32("cards");
            int point = CountPoint(cards);
            Controller.ShowCards(seatNo, point, new List<DominoCardData>(ConvertCardFromCodes(cards)));
            if (userId == DWGlobal.Instance.UserId)
            {
                Controller.HideCardView();
            }
            Controller.AddLog(string.Format("{0} {1}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_OPEN_CARD")));
        }

        /// <summary>
        /// emo is split on '_' into a name and an index, e.g. "smile_3" gives "smile" and "3". The
        /// value needs at least one underscore, since element 1 is read. Only the seat, name and
        /// index reach the controller.
        /// </summary>
        void OnEmoticon(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }
            var seatNo = sfsData.GetUnstableNumberInt32("seatNo");
            var userId = sfsData.GetUtfString("userId");
            var nickName = sfsData.GetUtfString("nickName");
            var emo = sfsData.GetUtfString("emo");
            var emoName = emo.Split('_')[0];
            var emoIndex = emo.Split('_')[1];
            Controller.ShowEmoticon(seatNo, emoName, emoIndex);
        }

        /// <summary>
        /// Shows the message in the seat's bubble and also appends it to the chat log under the
        /// sender's userId.
        /// </summary>
        void OnChatMessage(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }
            var seatNo = sfsData.GetUnstableNumberInt32("seatNo");
            var userId = sfsData.GetUtfString("userId");
            var nickName = sfsData.GetUtfString("nickName");
            var message = sfsData.GetUtfString("message");
            Controller.ShowChatMessage(seatNo, message);
            Controller.AddChat(userId, message);
        }

        /// <summary>
        /// Only runningText is passed to the controller.
        /// </summary>
        void OnRunningText(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            var strRunningText = sfsData.GetUtfString("runningText");
            var globalNews = sfsData.GetUtfString("globalNews");
            Controller.UpdateRunningText(strRunningText);
        }

        /// <summary>
        /// Adds the jackpot to the seat balance only when the winner is another user; the local
        /// user's balance is not changed here. The banner and the log line appear for every winner.
        /// </summary>
        void OnWinJackpot(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }
            var userId = sfsData.GetUtfString("user");
            var prizeName = sfsData.GetUtfString("prizeName");
            var jackpot = sfsData.GetUnstableNumber("jackpot");
            var prizeType = sfsData.GetUnstableNumberInt32("prizeType");
            var seatNo = sfsData.GetUnstableNumberInt32("seatNo");
            if (userId != DWGlobal.Instance.UserId)
            {
                Controller.AddBalance(userId, seatNo, jackpot);
            }
            Controller.ShowJackpotWinner(userId, seatNo, jackpot, prizeType, prizeName);
            Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_WIN_JACKPOT"), jackpot));
        }

        /// <summary>
        /// On error, errorMessage is used as a localization key. On success the bought amount is
        /// deducted from the buyer's seat balance, and the display gets totalPlayer from the most
        /// recent deal.
        /// </summary>
        void OnBuyJackpot(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok);
                return;
            }
            var userId = sfsData.GetUtfString("userId");
            var seatNo = sfsData.GetUnstableNumberInt32("seatNo");
            var amount = sfsData.GetUnstableNumberInt32("amount");
            Controller.AddBalance(userId, seatNo, -amount);
            Controller.ShowBoughtJackpot(userId, seatNo, amount, totalPlayer);
            Controller.AddLog(string.Format("{0} {1} {2}", Controller.GetColorName(userId), DWLocalizationManager.GetString("LOG_BUY_JACKPOT"), amount));
        }

        /// <summary>
        /// Replaces the shared jackpot value shown at the table.
        /// </summary>
        void OnUpdateGlobalJackPot(SFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            var sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }
            var globalJackpot = sfsData.GetUnstableNumber("globalJackpot");
            Controller.UpdateGlobalJackpot(globalJackpot);
        }

        /// <summary>
        /// Called after joining. It requests the table snapshot handled by OnGetInfo and is guarded
        /// by IsValid, unlike SendGetInfo, which sends the same command without the guard.
        /// </summary>
        public void Joined()
        {
            if (!IsValid) return;
            Send(SmartFox2XRequest.Create("g_getinfo"));
        }

        /// <summary>
        /// Only seatNo goes into the request; the buyIn argument is not sent.
        /// </summary>
        public void SendTakeSeat(int seatNo, double buyIn)
        {
            if (!IsValid) return;
            Send(
                SmartFox2XRequest.Create("g_sit",
                    new SFSObject()
                        .Append("seatNo", seatNo)
                )
            );
        }

        /// <summary>
        /// Uses the same playing check as BackToScene: a player in a hand gets the notify dialog
        /// and Ok cancels the exit request; otherwise g_standup is sent with an empty payload.
        /// </summary>
        public void SendStandUp()
        {
            if (!IsValid) return;
            if (Controller.Model.IsMePlaying)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok,
                action =>
                {
                    Controller.CancelRequestExit();
                });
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
        /// The server key is "bet_amount", while the reply in OnBet reads "amount".
        /// </summary>
        public void SendBet(int betAmount)
        {
            Send(
                SmartFox2XRequest.Create("g_bet",
                    new SFSObject()
                        .Append("bet_amount", betAmount)
                )
            );
        }

        public void SendChat(string message)
        {
            Send(
                SmartFox2XRequest.Create("g_chat",
                    new SFSObject()
                        .Append("message", message)
                )
            );
        }

        public void SendEmoticon(string emo)
        {
            Send(
                SmartFox2XRequest.Create("g_emoji",
                    new SFSObject()
                        .Append("emo", emo)
                )
            );
        }

        /// <summary>
        /// Sends the buy flag together with the amount; on success the reply arrives as
        /// g_buyjackpotsuccess.
        /// </summary>
        public void SendBuyJackpot(bool isBuy, int buyAmount)
        {
            if (!IsValid) return;
            Send(
                SmartFox2XRequest.Create("g_buyjackpot",
                    new SFSObject()
                        .Append("isBuy", isBuy)
                        .Append("amount", buyAmount)
                )
            );
        }
        /// <summary>
        /// On error shows the localized message. Otherwise it hands the raw listRoom array to the
        /// table list view, which does its own parsing.
        /// </summary>
        void OnGetRoomList(ISFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfsData = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage));
                return;
            }
            ISFSArray sfsArrayPlayerInRoom = sfsData.GetSFSArray("listRoom");


            Controller.View.TableListView.OnLoadResource(sfsArrayPlayerInRoom);
        }
        /// <summary>
        /// On success it requests a fresh snapshot through SendGetInfo and hides the table list. On
        /// failure Ok returns to the lobby. Both paths clear isChangeRoomFlag and hide the loading
        /// shown by SendChangeRoomById.
        /// </summary>
        public void OnJoinRoomByTableId(ISFSObject sfsObject)
        {
            var errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            var errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfsData = sfsObject.GetSFSObject("data");

            if (errorCode == 0)
            {
                SendGetInfo();
                this.Controller.View.TableListView.Hide();
            }
            else
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok, (UIMessageDialogAction dialogAction) =>
                {
                    Controller.BackToScene("scene_lobby");
                });
            }
            isChangeRoomFlag = false;
            UIManage.HideLoading();
        }
        public void SendGetInfo()
        {
            Send(SmartFox2XRequest.Create("g_getinfo"));
        }
        public void SendLeaveRoom()
        {
            Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
        }
        public void SendJoinRoomById(int _tableId)
        {
            Connector.Send(SmartFox2XRequest.Create("joinRoomByTableId", new SFSObject().Append("tableId", _tableId)));
        }
        /// <summary>
        /// True from SendChangeRoomById until the joinRoomByTableId response. While it is set,
        /// OnUserLeaveRoom does not change scene when the client leaves the old room.
        /// </summary>
        public bool isChangeRoomFlag = false;
        /// <summary>
        /// Shows loading and sets the flag before the coroutine starts, so the leave event it
        /// triggers is already treated as part of a table change.
        /// </summary>
        public void SendChangeRoomById(int _tableId)
        {
            UIManage.ShowLoading(false);
            isChangeRoomFlag = true;
            DWSceneManager.Instance.StartCoroutine(IEChangeRoom(_tableId));
        }
        /// <summary>
        /// Leaves the current room, waits a fixed second, then sends the join by table id. The wait
        /// is not tied to the leave event, and this coroutine does not wait for the join result.
        /// </summary>
        IEnumerator IEChangeRoom(int _tableId)
        {
            SendLeaveRoom();
            yield return new WaitForSeconds(1f);
            SendJoinRoomById(_tableId);

        }
        public void SendRequestListRoom()
        {
            Send(SmartFox2XRequest.Create("g_getroomlist", new SFSObject()));
        }

        /// <summary>
        /// Maps suit numbers 0 to 5 onto the enum; any other value becomes BACK.
        /// </summary>
        private static DominoCardSuit ConvertCardSuit(int suit)
        {
            switch (suit)
            {
                case 0:
                    return DominoCardSuit.SPADE;
                case 1:
                    return DominoCardSuit.HEART;
                case 2:
                    return DominoCardSuit.CLUB;
                case 3:
                    return DominoCardSuit.DIAMOND;
                case 4:
                    return DominoCardSuit.BLANK;
                case 5:
                    return DominoCardSuit.VALVANIX;
                default:
                    return DominoCardSuit.BACK;
            }
        }

        /// <summary>
        /// Maps rank numbers 0 to 5; note that 2 maps to TEN and 3 to THREE. Any other value
        /// becomes BACK.
        /// </summary>
        private static DominoCardRank ConvertCardRank(int rank) {
            switch (rank)
            {
                case 0:
                    return DominoCardRank.BLANK;
                case 1:
                    return DominoCardRank.ONE;
                case 2:
                    return DominoCardRank.TEN;
                case 3:
                    return DominoCardRank.THREE;
                case 4:
                    return DominoCardRank.REPEATING;
                case 5:
                    return DominoCardRank.SIX_VALVANIX;
                default:
                    return DominoCardRank.BACK;
            }
        }

        /// <summary>
        /// A code packs the rank above 100000 and the suit in the remainder. Example: 300002 gives
        /// rank 3 (THREE) and suit 2 (CLUB). The code -1 returns null, which callers skip.
        /// </summary>
        private static DominoCardData ConvertCardCode (int code) {
            if (code == -1) return null;
            int rank = Mathf.FloorToInt(code / 100000);
            int suit = Mathf.FloorToInt(code % 100000);
            var cardRank = ConvertCardRank(rank);
            var cardSuit = ConvertCardSuit(suit);
            return new DominoCardData()
            {
                suit = cardSuit,
                rank = cardRank
            };
        }

        /// <summary>
        /// Skips the nulls produced for -1 codes, so the result has one card per code other than
        /// -1, in input order.
        /// </summary>
        private static DominoCardData[] ConvertCardFromCodes (int[] _cardCodes) {
            List<DominoCardData> convertedCards = new List<DominoCardData>();
            for (int i = 0; i < _cardCodes.Length; i++)
            {
                var convertedCard = ConvertCardCode(_cardCodes[i]);
                if (convertedCard == null) continue;
                convertedCards.Add(convertedCard);
            }
            return convertedCards.ToArray();
        }

        /// <summary>
        /// Card value is (rank + suit) % 10 from the raw code, and code 0 is 0. Example: 300002
        /// gives (3+2)%10 = 5, and 500005 gives 10%10 = 0.
        /// </summary>
        static int CardValue (int code) {
            if (code == 0)
                return 0;
            var rank = Mathf.FloorToInt(code / 100000);
            var suit = Mathf.FloorToInt(code % 100000);
            return (rank + suit) % 10;
        }

        /// <summary>
        /// Sums the card values and keeps the last digit. Example: values 5 and 7 give 12, so 2. An
        /// empty array gives 0.
        /// </summary>
        static int CountPoint (int[] cardCodes) {
            int total = 0;
            for (int i = 0; i < cardCodes.Length; i++) {
                total += CardValue(cardCodes[i]);
            }
            return (total%10);
        }
    }
}
