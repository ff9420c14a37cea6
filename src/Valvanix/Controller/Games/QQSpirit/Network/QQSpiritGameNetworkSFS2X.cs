/*
 * Connects a QQSpirit table screen to a SmartFox 2X game server. Player actions are packed into
 * SFSObject requests. Incoming extension responses are routed by command name to handlers that
 * read the payload and drive the game controller and its views. The connection handlers (lost
 * connection, room leave, moderator message) share three pieces of state with the exit and
 * room-change flows: the target scene, a pending disconnect reason key and a room-change flag.
 * Joined, and a successful table join, both request g_getinfo, whose handler clears and rebuilds
 * the whole table, while static helpers at the end turn server card codes into domino card data
 * and point totals modulo 10.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Ralnerex.UI;
using SmartFox;
using SmartFox.V2X;
using Valvanix.Manager;
using Valvanix.Controller.Games.QQSpirit.Controller;
using Valvanix.Controller.Games.QQSpirit.Model;

using DominoData = Frameworks.Casino.DominoCard.DominoCardData;

using DominoRank = Frameworks.Casino.DominoCard.DominoCardRank;
using DominoSuit = Frameworks.Casino.DominoCard.DominoCardSuit;


namespace Valvanix.Controller.Games.QQSpirit.Network
{
    /// <summary>
    /// Implements the game network interface on the shared SmartFox controller base, built for the
    /// V2X interface and subscribed to connector events as soon as it is constructed.
    /// </summary>
    public class QQSpiritGameNetworkSFS2X : SmartFoxController, QQSpiritGameNetworkInterface
    {
        /// <summary>
        /// Owning game controller. Nearly every handler forwards to it, and the Model and View
        /// properties read through it, so it must be set before any event arrives.
        /// </summary>
        public QQSpiritGameController Controller;

        /// <summary>
        /// Seconds, measured on Time.fixedTime, that RequestExitToLobby waits for the room leave to
        /// finish before it forces a return to the lobby.
        /// </summary>
        private const float REQUEST_TIME_OUT = 15f;

        #region Properties
        /// <summary>
        /// Shortcut to the controller's model, read again on each access, so it follows whatever
        /// model the controller holds at that moment.
        /// </summary>
        public Model.QQSpiritGameModel Model
        {
            get { return Controller.Model; }
        }

        /// <summary>
        /// Shortcut to the controller's view, resolved on each access like Model.
        /// </summary>
        public View.QQSpiritGameView View
        {
            get { return Controller.View; }
        }

        /// <summary>
        /// Scene to load once the server confirms this user left the room. BackToScene overwrites
        /// it and OnUserLeaveRoom reads it.
        /// </summary>
        string backScene = "scene_lobby";
        /// <summary>
        /// Localization key for the body of the disconnect dialog. A moderator message replaces it,
        /// and OnConnectionLost resets it after showing the dialog, so a moderator text only
        /// affects the next disconnect.
        /// </summary>
        string disconnectionReason = "messdc";
        /// <summary>
        /// Number of seats in the most recent deal, set in OnDealCards and passed to the jackpot
        /// purchase display. It stays 0 until a deal arrives.
        /// </summary>
        private int totalPlayer = 0;
        #endregion

        #region Frontend - Backend 
        /// <summary>
        /// True while SendChangeRoomById leaves one table to join another. OnUserLeaveRoom checks
        /// it so the leave does not send the user to a scene, and OnJoinRoomByTableId clears it
        /// whether the join worked or not.
        /// </summary>
        public bool isChangeRoomFlag = false;
        #endregion

        /// <summary>
        /// The subscription here pairs with the unsubscribe in OnDestroy; both are skipped by the
        /// IsValid guard inside them.
        /// </summary>
        public QQSpiritGameNetworkSFS2X(QQSpiritGameController controller)
            : base(SFSInterface.V2X)
        {
            Controller = controller;
            //
            SubscribeEvents(Connector);
        }

        /// <summary>
        /// Base teardown runs first, then the handlers are detached from the same Connector they
        /// were attached to.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            //
            UnSubscribeEvents(Connector);
        }

        /// Subscribe any custom smartfox event
        protected override void SubscribeEvents(SmartfoxConnector connector)
        {
            // Attaches the four handlers of this instance. Calling it twice would register each
            // handler twice and run it twice per event.
            if (!IsValid)
                return;

            Connector.On2XExtensionResponse += OnExtensionResponse;
            Connector.OnConnectionLost += OnConnectionLost;
            Connector.OnUserLeaveRoom += OnUserLeaveRoom;
            Connector.OnModeratorMessage += OnModeratorMessage;
        }

        /// Unsubscribe from custom SFS events...
        protected override void UnSubscribeEvents(SmartfoxConnector connector)
        {
            // Must detach the same delegates that SubscribeEvents attached, otherwise the
            // connector keeps calling this instance after it is destroyed.
            if (!IsValid)
                return;

            Connector.On2XExtensionResponse -= OnExtensionResponse;
            Connector.OnConnectionLost -= OnConnectionLost;
            Connector.OnUserLeaveRoom -= OnUserLeaveRoom;
            Connector.OnModeratorMessage -= OnModeratorMessage;
        }

        /// <summary>
        /// Runs on the connector's lost-connection event: it drops the loading overlay and shows a
        /// disconnect dialog whose OK leads back to the lobby.
        /// </summary>
        protected void OnConnectionLost(string reason)
        {
            if (!IsValid)
                return;

            // The loading overlay is cleared first so the modal disconnect dialog is not covered
            // by it.
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();

            DW.Log(string.Format("OnConnectionLost: reason={0}, {1}", reason, disconnectionReason));

            string strNetworkError = "";

            // A second line about the network is added only when the device reports no internet or
            // the reason is "unknown"; otherwise the body is just the localized
            // disconnectionReason.
            if (!DWGlobal.Instance.Internet_Available || reason == "unknown")
                strNetworkError = strNetworkError = string.Format("\n{0}", DWLocalizationManager.GetString("NETWORK_ERROR"));

            UIManage.ShowMessageDialog(DWLocalizationManager.GetString("Disconnect"),
                                       DWLocalizationManager.GetString(disconnectionReason) + strNetworkError,
                                       UIMessageDialogActionStyle.Ok,
                                       delegate (UIMessageDialogAction dialogAction)
                                       {
                                           // Confirming clears the exit flag so a running
                                           // RequestExitToLobby loop stops, then goes to the lobby
                                           // regardless of backScene.
                                           Controller.IsExitToLobbyRunning = false;
                                           Controller.BackToScene("scene_lobby");
                                       });
            // Restored to the default key so a moderator message does not carry over to later
            // disconnects.
            disconnectionReason = "messdc";
        }

        /// <summary>
        /// Connector event for any user leaving a room; isMe tells whether it is this client.
        /// </summary>
        protected void OnUserLeaveRoom(int roomId, string user, bool isMe)
        {
            if (!IsValid)
                return;

            DW.Log(string.Format("OnUserLeaveRoom: cmd={0}, data={1}", user, isMe));
            // Only this client's own leave matters here; other players leaving are logged and
            // ignored.
            if (isMe)
            {
                // Clearing this flag ends the RequestExitToLobby polling loop, which then finishes
                // without forcing the lobby.
                Controller.IsExitToLobbyRunning = false;
                // During a room change the leave is one step of SendChangeRoomById, so staying in
                // the scene lets the following join land on the same screen.
                if (!isChangeRoomFlag)
                {
                    Controller.BackToScene(backScene);
                }
            }
        }

        /// <summary>
        /// Connector event; it runs without the IsValid guard used by the other connection
        /// handlers.
        /// </summary>
        protected void OnModeratorMessage(string message, string user, System.Object data)
        {
            DW.Log(string.Format("OnModeratorMessage: message={0}", message));

            // Stored as a localization key for the next OnConnectionLost dialog and not shown now.
            disconnectionReason = message;
        }

        protected void OnExtensionResponse(string cmd, SFSRoom room, SFSObject data, long packetId)
        {
            // Logs the full payload dump of every response before dispatch.
            Log(string.Format("OnExtensionResponse: cmd={0}, data={1}", cmd, data.GetDump()));

            // Routes by command string; any command not listed is only logged above. Most handlers
            // expect errorCode, errorMessage and a data object in the payload.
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

                // The join reply uses a plain command name instead of the g_ prefix of the game
                // commands, and its handler is public.
                case "joinRoomByTableId": OnJoinRoomByTableId(data); break;

                case "g_dealfirsthole": OnDealFirstHole(data); break;
                case "g_doubleround": OnDoubleRound(data); break;
                case "g_double": OnDouble(data); break;
                case "g_dealsecondhole": OnDealSecondHole(data); break;
                case "g_drawround": OnDrawRound(data); break;
                case "g_dealdrawcards": OnDealDrawCards(data); break;
                case "g_dealdrawhole": OnDealDrawHole(data); break;
                case "g_openround": OnOpenRound(data); break;
                case "g_draw": OnDraw(data); break;
            }
        }

        /// <summary>
        /// Keep-alive that sends nothing while the connector is mid-connect, disconnected or
        /// switching servers, so it can be called on a timer without checking state first.
        /// </summary>
        public void Ping()
        {
            if (!IsValid)
                return;

            if (Connector.IsConnecting || !Connector.IsConnected || Connector.IsChangingServer)
                return;

            // Sent through the connector directly instead of the base Send, and no handler here
            // reacts to a reply.
            Connector.Send(SmartFox2XRequest.Create("keepConnect"));
        }

        public void GoToLobby()
        {
            // Same path as BackToScene, with the lobby as target.
            BackToScene("scene_lobby");
        }

        /// <summary>
        /// Leaves the table and goes to sceneName. The scene is stored first because the actual
        /// switch happens later, in OnUserLeaveRoom, once the server confirms the leave.
        /// </summary>
        public void BackToScene(string sceneName)
        {
            backScene = sceneName;

            // With no connection nothing can confirm a leave, so the scene changes at once.
            if (!Connector.IsConnected)
            {
                Controller.BackToScene(backScene);
                return;
            }

            // A player in a running hand may not leave. The dialog's OK cancels the controller's
            // exit request and the user stays at the table.
            if (Controller.Model.IsMePlaying)
            {
                UIManage.ShowMessageDialog(string.Empty,
                                           DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"),
                                           UIMessageDialogActionStyle.Ok,
                                           (action) => { Controller.CancelRequestExit(); });
            }
            else
            {
                // The timeout watcher starts before the leave request, so a lost or late leave
                // confirmation still ends in the lobby after REQUEST_TIME_OUT seconds.
                DWSceneManager.Instance.StartCoroutine(RequestExitToLobby());
                Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
                UIManage.IsLoadingModelVisible = true;
            }
        }

        /// <summary>
        /// Polls the controller's exit flag once per frame. OnUserLeaveRoom or the disconnect
        /// dialog clear it; if it is still set after 15 seconds, the coroutine clears it itself and
        /// forces the lobby scene, not backScene. If the flag is already false at start, it waits
        /// one frame and ends.
        /// </summary>
        private IEnumerator RequestExitToLobby()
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
        #region Public Methods

        /// <summary>
        /// On Joined Room Handler
        /// </summary>
        public void Joined()
        {
            if (!IsValid)
                return;

            // The g_getinfo reply is handled by OnGetInfo, which clears and rebuilds every seat,
            // so this request also resyncs a table.
            Send(SmartFox2XRequest.Create("g_getinfo"));
        }

        /// <summary>
        /// The seat number is sent as given. The server replies with g_sit, handled by OnTakeSit,
        /// which also reports refusals.
        /// </summary>
        public void SendTakeSeat(int seatNo)
        {
            if (!IsValid)
                return;

            Send(SmartFox2XRequest.Create("g_sit",
                                          new SFSObject()
                                              .Append("seatNo", seatNo)));
        }

        public void SendStandUp()
        {
            if (!IsValid)
                return;

            // Mirrors the check in BackToScene: standing up during a hand you play in is refused
            // locally and no request is sent.
            if (Controller.Model.IsMePlaying)
            {
                UIManage.ShowMessageDialog(string.Empty,
                                           DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"),
                                            UIMessageDialogActionStyle.Ok,
                                            (action) => { Controller.CancelRequestExit(); });
                return;
            }

            Send(SmartFox2XRequest.Create("g_standup",
                                          new SFSObject()));
        }

        /// <summary>
        /// Reveals this client's own cards at once from the local model, then asks the server to
        /// open them. The server's g_opencard broadcast is handled by OnOpenCard for every seat.
        /// </summary>
        public void SendOpenCards()
        {
            if (!IsValid)
                return;

            QQSpiritSeatModel me = Model.Me;
            // The local reveal needs a seated, playing hand with at least one card; the request
            // below is sent even when this check fails.
            if (me != null && me.isPlaying && me.cards != null && me.cards.Count > 0)
            {
                int seatNo = me.seatNo;
                // Point total of the held cards modulo 10, from the list overload of CountPoint.
                int point = CountPoint(me.cards);

                Controller.ShowCards(Model.Me.seatNo, point, me.cards, true);
                Controller.HideCardView();
            }

            Send(SmartFox2XRequest.Create("g_opencard",
                                          new SFSObject()));
        }

        /// <summary>
        /// Unlike most senders this one has no IsValid check. The server answers with g_bet,
        /// handled by OnBet.
        /// </summary>
        public void SendBet(int betAmount)
        {
            Send(SmartFox2XRequest.Create("g_bet",
                                          new SFSObject()
                                              .Append("bet_amount", betAmount)));
        }

        /// <summary>
        /// Chat text is sent as typed; the g_chat broadcast shows it at the sender's seat and in
        /// the chat log.
        /// </summary>
        public void SendChat(string message)
        {
            Send(SmartFox2XRequest.Create("g_chat",
                                          new SFSObject()
                                              .Append("message", message)));
        }

        /// <summary>
        /// The emoticon id must follow the name_index form that OnEmoticon splits when the
        /// broadcast comes back.
        /// </summary>
        public void SendEmoticon(string emo)
        {
            Send(SmartFox2XRequest.Create("g_emoji",
                                          new SFSObject()
                                              .Append("emo", emo)));
        }

        /// <summary>
        /// Buys or declines the jackpot side bet with the given amount. A successful buy comes back
        /// as g_buyjackpotsuccess.
        /// </summary>
        public void SendBuyJackpot(bool isBuy, int buyAmount)
        {
            if (!IsValid)
                return;

            Send(SmartFox2XRequest.Create("g_buyjackpot",
                                          new SFSObject()
                                              .Append("isBuy", isBuy)
                                              .Append("amount", buyAmount)));
        }

        /// <summary>
        /// Answers the double round. The server's g_double reply, handled in OnDouble, places the
        /// extra bet.
        /// </summary>
        public void SendDouble(bool isDouble)
        {
            Send(SmartFox2XRequest.Create("g_double",
                                          new SFSObject()
                                              .Append("isDouble", isDouble)));
        }

        /// <summary>
        /// Same request as Joined but without the IsValid check; used after a successful table
        /// join.
        /// </summary>
        public void SendGetInfo()
        {
            Send(SmartFox2XRequest.Create("g_getinfo"));
        }

        public void SendLeaveRoom()
        {
            // Leaves whichever room the connector reports as active; the resulting leave event
            // goes to OnUserLeaveRoom.
            Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
        }

        public void SendJoinRoomById(int _tableId)
        {
            // Sent through the connector directly. The reply is joinRoomByTableId, handled by
            // OnJoinRoomByTableId.
            Connector.Send(SmartFox2XRequest.Create("joinRoomByTableId",
                                                    new SFSObject()
                                                        .Append("tableId", _tableId)));
        }

        /// <summary>
        /// Switches tables without leaving the scene. The flag must be set before the leave is sent
        /// so OnUserLeaveRoom does not navigate away.
        /// </summary>
        public void SendChangeRoomById(int _tableId)
        {
            UIManage.ShowLoading(false);
            isChangeRoomFlag = true;
            DWSceneManager.Instance.StartCoroutine(IEChangeRoom(_tableId));
        }

        /// <summary>
        /// Leave, wait one second, then join by table id. The loading indicator shown by
        /// SendChangeRoomById stays until the join reply hides it.
        /// </summary>
        private IEnumerator IEChangeRoom(int _tableId)
        {
            SendLeaveRoom();
            yield return new WaitForSeconds(1f);
            SendJoinRoomById(_tableId);
        }

        public void SendRequestListRoom()
        {
            // The reply is g_getroomlist, which fills the table list view.
            Send(SmartFox2XRequest.Create("g_getroomlist",
                                          new SFSObject()));
        }

        public void SendDrawCard(bool isDraw, int index)
        {
            // showIndex is the position of the card the player chooses to show. The g_draw reply
            // hides this client's draw controls.
            Connector.Send(SmartFox2XRequest.Create("g_draw",
                                                    new SFSObject()
                                                        .Append("isDraw", isDraw)
                                                        .Append("showIndex", index)));
        }
        #endregion

        #region Handle Data Event
        /// <summary>
        /// Fills the table picker from the g_getroomlist reply.
        /// </summary>
        void OnGetRoomList(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            // On error the message is used as a localization key and the list view is left as it
            // was.
            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage));
                return;
            }
            ISFSArray lstRoom = data.GetSFSArray("listRoom");

            // The raw SFSArray goes to the view unchanged; its fields for each room are read
            // there.
            View.TableListView.OnLoadResource(lstRoom);
        }

        /// <summary>
        /// Reply to SendJoinRoomById, including the second half of a room change.
        /// </summary>
        public void OnJoinRoomByTableId(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            // Success requests table info so OnGetInfo rebuilds the new table, then closes the
            // table list. Failure shows the localized message and sends the user to the lobby
            // after OK.
            if (errorCode == 0)
            {
                SendGetInfo();
                View.TableListView.Hide();
            }
            else
            {
                UIManage.ShowMessageDialog(string.Empty,
                                           DWLocalizationManager.GetString(errorMessage),
                                           UIMessageDialogActionStyle.Ok,
                                           delegate (UIMessageDialogAction dialogAction)
                                           {
                                               Controller.BackToScene("scene_lobby");
                                           });
            }

            // Runs on both branches, so the room-change state never outlives the join reply.
            isChangeRoomFlag = false;
            UIManage.HideLoading();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Full table resync. Everything is cleared before the error code is read, so a failed
        /// reply leaves an empty table behind the error dialog.
        /// </summary>
        private void OnGetInfo(SFSObject sfsObject)
        {
            Controller.ClearHand();
            Controller.ClearView();
            Controller.ClearAllSeatModels();
            Controller.UpdateSeatVisible();
            Controller.HideTimer();

            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();

                // Unlike several other handlers, the message here is shown raw, not looked up as a
                // localization key.
                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            string now = (string)data.GetUtfString("now");                              // "08-25-2020 11:57:00";
            string tableName = (string)data.GetUtfString("tableName");                  // "SAN007";
            Controller.View.TableListView.SetCurrRoom(tableName);

            double minBuy = (double)data.GetUnstableNumber("minBuy");                   // 50000
            double maxBuy = (double)data.GetUnstableNumber("maxBuy");                   // 1000000

            double minBet = (double)data.GetUnstableNumber("minBet");                   // 5000
            double myBalance = (double)DWGlobal.Instance.CurrencyInfo.Balance;

            int round = data.GetUnstableNumberInt32("round");                           // 1
            int gameNo = data.GetUnstableNumberInt32("gameNo");
            int betTime = data.GetUnstableNumberInt32("betTime");                       // 60
            int maxPlayer = data.GetUnstableNumberInt32("maxPlayer");                   // 7
            int dealerButton = data.GetUnstableNumberInt32("dealerButton");             // -1
            int[] chipList = (int[])data.GetArrayInt32("chipList");                     // [2000, 5000, 10000, 50000, 100000, 500000]

            bool chatEnabled = (bool)data.GetBool("chatEnabled");                       // true
            bool isPlaying = (bool)data.GetBool("isPlaying");                           // false
            bool fixedDealer = (bool)data.GetBool("fixedDealer");

            int remainBetTime = data.GetUnstableNumberInt32("remainBetTime");
            // Stored before any view work, so code reading the model sees the remaining bet time
            // of the current round.
            Model.remainBetTime = remainBetTime;

            double minPlayerBalance = (double)data.GetUnstableNumber("minPlayerBalance");     // 500000 
            double minDealerBalance = (double)data.GetUnstableNumber("minDealerBalance");     // 100000


            //Room Name and min - max bet
            string strFixDealer = fixedDealer ? string.Format("<color=yellow> ({0})</color>", DWLocalizationManager.GetString("fixed"))
                                              : string.Format("<color=yellow> ({0})</color>", DWLocalizationManager.GetString("rotate"));
            // Min bet and max buy-in, both formatted as currency without decimals.
            string minMaxString = string.Format("{0}: {1}/{2}", DWLocalizationManager.GetString("sb_Min_Max"),
                                                                DWUtils.ConvertToCurrencyWithoutFloating(minBet),
                                                                DWUtils.ConvertToCurrencyWithoutFloating(maxBuy));


            string strMinPlayer = string.Format("{0}: {1}", DWLocalizationManager.GetString("sb_MinPlayer"),
                                                            DWUtils.ConvertToCurrencyWithoutFloating(minPlayerBalance));

            string strMinDealer = string.Format("{0}: {1}", DWLocalizationManager.GetString("sb_MinDealer"),
                                                            DWUtils.ConvertToCurrencyWithoutFloating(minDealerBalance));

            // Five parts on four lines: the upper-cased table name directly followed by the yellow
            // dealer-mode tag, then minimum player balance, minimum dealer balance, and the
            // min/max pair. For a table named "san007" the title starts with "SAN007" and the tag.
            string strRoomInfo = string.Format("{0}{1}\n{2}\n{3}\n{4}", tableName.ToUpper(), strFixDealer,
                                                                        strMinPlayer, strMinDealer, minMaxString);

            // Apply param to controller
            Controller.fixedDealer = fixedDealer;   

            // Update seat view
            Controller.ApplyLayouts(maxPlayer);
            // The seat layout depends on maxPlayer, and the view is cleared again afterwards so
            // nothing from the earlier layout remains.
            Controller.ClearView();

            // Update game status
            Controller.UpdateGamePlaying(isPlaying);

            // Update user info
            Controller.UpdateUserInfo(DWGlobal.Instance.UserId, DWGlobal.Instance.Balance);

            // Update table info
            Controller.UpdateRoomInfo(tableName, maxPlayer, minBet, maxBuy);
            // The game number is shown as the period of the table.
            Controller.UpdatePeriod(gameNo);
            Controller.UpdateRoomTitle(strRoomInfo);

            // Update dealer
            Controller.UpdateDealer(dealerButton);

            // Update waiting message
            Controller.UpdateWaitingMessage(DWLocalizationManager.GetString("GAME_WAITING"));

            // Update gamer info            
            ISFSArray players = data.GetSFSArray("players");
            // Rebuilds each occupied seat from the snapshot. The buy-in is passed as both amount
            // arguments of TakeSit.
            for (int i = 0; i < players.Count; i++)
            {
                ISFSObject playerObj = players.GetSFSObject(i);
                string userId = (string)playerObj.GetUtfString("userId");
                string avatar = (string)playerObj.GetUtfString("avatar");               // "default.png";
                string nickName = (string)playerObj.GetUtfString("nickName");
                double buyIn = (double)playerObj.GetUnstableNumber("buyIn");            // 50000
                double buyJackpot = (double)playerObj.GetUnstableNumber("buyJackpot");  // 1000
                int vip = playerObj.GetUnstableNumberInt32("vip");                      // 0
                int state = playerObj.GetUnstableNumberInt32("state");                  // 1
                int seatNo = playerObj.GetUnstableNumberInt32("seatNo");                // 1
                int giftId = playerObj.GetUnstableNumberInt32("giftId");                // 0
                int betAmount = playerObj.GetUnstableNumberInt32("betAmount");          // 0
                bool isPlayingGame = (bool)playerObj.GetBool("isPlaying");
                bool isOpenCard = (bool)playerObj.GetBool("isOpenCard");
                int[] cardCodes = (int[])playerObj.GetArrayInt32("cards");
                // Codes of -1 are dropped by ConvertCardFromCodes, so this list can be shorter
                // than cardCodes.
                List<DominoData> cards = new List<DominoData>(ConvertCardFromCodes(cardCodes));

                bool isDoneDrawCard = (bool)playerObj.GetBool("isDoneDrawCard");
                int showCard = playerObj.GetUnstableNumberInt32("showCard");

                // Update seat info
                Controller.TakeSit(userId, seatNo, avatar, buyIn, buyIn);
                Controller.UpdateCards(seatNo, cards);
                Controller.UpdateUserPlaying(userId, isPlayingGame);

                // Only seats in the running hand get cards dealt. The third argument is true while
                // the hand is still unopened.
                if (isPlayingGame)
                {
                    Controller.DealCardsImmediately(seatNo, cards, !isOpenCard);
                    if (isOpenCard)
                    {
                        QQSpiritSeatModel seatModel = Controller.GetSeatBySeatNo(seatNo);
                        // The point is computed from the raw server codes, not from the converted
                        // list, and is shown only when the seat model exists.
                        int totalPoint = CountPoint(cardCodes);
                        if (seatModel != null)
                        {
                            seatModel.SeatView.ShowTotalPoint(totalPoint);
                        }
                    }

                    // A player who finished drawing and has a shown card, but has not opened yet,
                    // gets that single card dealt again with the flag false. A value of -1 means
                    // no shown card.
                    if (isDoneDrawCard && showCard != -1 && !isOpenCard)
                    {
                        int[] cardShowDummy = new int[] { showCard };
                        Controller.DealCardsImmediately(seatNo, new List<DominoData>(ConvertCardFromCodes(cardShowDummy)), false);
                    }
                }
            }

            ISFSObject jackpotPrizeList = data.GetSFSObject("jackpotPrizeList");
            double prize1 = (double)jackpotPrizeList.GetUnstableNumber("prize1");                           // 15000
            double prize2 = (double)jackpotPrizeList.GetUnstableNumber("prize2");                           // 60000
            double prize3 = (double)jackpotPrizeList.GetUnstableNumber("prize3");                           // 60000
            double[] prizes = new double[] { prize1, prize2, prize3 };

            ISFSObject jackpotPayout = data.GetSFSObject("jackpotPayout");
            double jpPureSmall = (double)jackpotPayout.GetUnstableNumber("jpPureSmall");                     // { "jpSixValvanix":10000, "jpDouble":2000, "jpPureLarge":5000, "jpPureSmall":2000 }
            double jpPureLarge = (double)jackpotPayout.GetUnstableNumber("jpPureLarge");
            double jpDouble = (double)jackpotPayout.GetUnstableNumber("jpDouble");
            double jpSixValvanix = (double)jackpotPayout.GetUnstableNumber("jpSixValvanix");
            // The order handed to the controller differs from the read order: six, double, pure
            // large, pure small. Reordering this array changes which payout each slot of
            // UpdateJackpotPayouts receives.
            double[] payouts = new double[] { jpSixValvanix, jpDouble, jpPureLarge, jpPureSmall };

            Controller.UpdateJackpotPayouts(payouts);

            // The loading overlay from joining or changing rooms closes only after the snapshot is
            // applied.
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();
        }

        /// <summary>
        /// Reply to a buy-in change for a seat.
        /// </summary>
        private void OnUpdateBuyIn(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            // Errors are dropped silently here, with no dialog and no change to loading.
            if (errorCode != 0)
                return;

            string userId = (string)data.GetUtfString("userId");
            int seatNo = data.GetUnstableNumberInt32("seatNo");             // 0
            double amount = (double)data.GetUnstableNumber("buyIn");        // 50000

            // Sets the seat's balance display to the server's buy-in amount, addressed by seat
            // number only.
            Controller.UpdateBalanceBySeatNo(seatNo, amount);
        }

        /// <summary>
        /// Balance update for this client.
        /// </summary>
        private void OnUpdateBalance(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = (string)sfsObject.GetUtfString("errorMessage");
            ISFSObject data = (ISFSObject)sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();

                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            double amount = (double)(data.GetUnstableNumber("balance"));                       // 225000

            // Applies to this client's own user; when it is not seated, the seat number passed is
            // -1.
            Controller.UpdateBalance(DWGlobal.Instance.UserId,
                                     Model.Me != null ? Model.Me.seatNo : -1,
                                     amount);
        }

        /// <summary>
        /// Moves the dealer marker and puts the waiting message back.
        /// </summary>
        private void OnDealerButtonChange(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            // Error replies close any loading overlay and show the server's message; the handler
            // then stops without touching the table.
            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();

                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            int dealer = data.GetUnstableNumberInt32("dealer");                         // 1

            Controller.UpdateDealer(dealer);
            Controller.UpdateWaitingMessage(DWLocalizationManager.GetString("GAME_WAITING"));
        }

        /// <summary>
        /// Opens the betting window.
        /// </summary>
        private void OnStartBet(SFSObject sfsObject)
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

            // Read as a 64-bit number and cast to int; the same value sets the model and the bet
            // view countdown.
            int time = (int)data.GetUnstableNumberInt64("time");                        // 90

            Model.remainBetTime = time;

            Controller.ShowBetView(time);
            Controller.AddStateLog(DWLocalizationManager.GetString("LOG_START_BET"));
        }

        /// <summary>
        /// Moves the table from betting into the hand.
        /// </summary>
        private void OnStartGame(SFSObject sfsObject)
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
            int time = (int)data.GetUnstableNumberInt64("time");                        // 60

            // The bet view closes first because betting ends when the hand starts; the card view
            // then counts down from time.
            Controller.HideBetView();
            Controller.UpdatePeriod(gameNo);
            Controller.ShowCardView(time);
            Controller.UpdateGamePlaying(true);
            Controller.AddStateLog(DWLocalizationManager.GetString("LOG_START_GAME"));
        }

        /// <summary>
        /// Ends the hand for every seat.
        /// </summary>
        private void OnFinishGame(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            // Runs before the error check, so the jackpot winner panel closes even when the finish
            // reply carries an error.
            Controller.HideJackpotWinner();

            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();

                UIManage.ShowMessageDialog(string.Empty, errorMessage, UIMessageDialogActionStyle.Ok);
                return;
            }

            Controller.UpdateGamePlaying(false);
            // Marks every seat in the model as not playing, not only the seats that took part.
            for (int i = 0; i < Model.Seats.Count; i++)
            {
                Controller.UpdateUserPlaying(Model.Seats[i].userId, false);
            }

            // Zeroed so that code reading the model does not treat the finished round's bet window
            // as open.
            Model.remainBetTime = 0;
        }

        /// <summary>
        /// Settles the hand: winners, then losers, then the dealer's net result.
        /// </summary>
        private void OnShowDown(SFSObject sfsObject)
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

            // Status badges and the timer are cleared before the results appear.
            Controller.ClearAllStatusSeatView();
            Controller.HideTimer();
            Controller.AddStateLog(DWLocalizationManager.GetString("LOG_GAME_SHOWDOWN"));

            ISFSArray winners = data.GetSFSArray("winners");
            // Winners: chips move from the dealer, the win is shown with the fee and the winner's
            // cards, and the balance grows by winAmount. For example, a winAmount of 225000 adds
            // 225000 to that seat.
            for (int i = 0; i < winners.Count; i++)
            {
                ISFSObject winner = winners.GetSFSObject(i);
                string userId = (string)winner.GetUtfString("user");
                int seatNo = winner.GetUnstableNumberInt32("seatNo");                           // 0
                double winAmount = (double)winner.GetUnstableNumber("winAmount");               // 225000
                double feeAmount = (double)winner.GetUnstableNumber("feeAmount");               // 225000
                int[] cardCodes = (int[])winner.GetArrayInt32("cards");                         // [100071, 400002]

                Controller.MoveChipFromDealer(seatNo);
                Controller.ShowWinLose(seatNo, winAmount, feeAmount, GetLogCard(cardCodes));
                Controller.AddBalance(userId, seatNo, winAmount);
            }

            ISFSArray losers = data.GetSFSArray("losers");
            // Losers: chips move to the dealer, the amount is shown and applied as a negative
            // number, and no card log is shown.
            for (int i = 0; i < losers.Count; i++)
            {
                ISFSObject loser = losers.GetSFSObject(i);
                string userId = (string)loser.GetUtfString("user");
                int seatNo = loser.GetUnstableNumberInt32("seatNo");                            // 0
                double amount = (double)loser.GetUnstableNumber("loseAmount");                  // 225000
                int[] cardCodes = (int[])loser.GetArrayInt32("cards");                          // [100000 ... 400007]

                Controller.MoveChipToDealer(seatNo);
                Controller.ShowWinLose(seatNo, -amount, 0, "");
                Controller.AddBalance(userId, seatNo, -amount);
            }

            ISFSObject dealerInfo = (ISFSObject)data.GetSFSObject("dealer");
            // The dealer entry is optional. When present, its net winLoseAmount, which may be
            // negative, is applied as given.
            if (dealerInfo != null)
            {
                string userId = (string)dealerInfo.GetUtfString("user");
                int seatNo = dealerInfo.GetUnstableNumberInt32("seatNo");                           // 0
                double winLoseAmount = (double)dealerInfo.GetUnstableNumber("winLoseAmount");       // 225000       
                double feeAmount = (double)dealerInfo.GetUnstableNumber("feeAmount");               // 225000
                int[] cardCodes = (int[])dealerInfo.GetArrayInt32("cards");                         // [100000 ... 400007]

                Controller.ShowWinLose(seatNo, winLoseAmount, feeAmount, GetLogCard(cardCodes));
                Controller.AddBalance(userId, seatNo, winLoseAmount);
            }

            DWSoundLoader.PlaySound("chips_winner");

            Controller.CaptureScreenShot(1f);
            Controller.HideCardView();
        }

        /// <summary>
        /// Builds a rich-text card log: each card appears as its rank and suit numbers, the first
        /// in one color with a trailing comma, the rest in another color, and the whole is wrapped
        /// in parentheses. For example, cards with parts 1:0 and 4:2 give "(1:0,4:2)" inside the
        /// two color tags.
        /// </summary>
        private string GetLogCard(int[] cards)
        {
            DominoData[] cardCodes = ConvertCardFromCodes(cards);
            string log = string.Empty;

            for (int i = 0; i < cardCodes.Length; i++)
            {
                if (i == 0)
                    log += string.Format("<color=#BA42F9FF>{0}:{1},</color>", (int)cardCodes[i].rank, (int)cardCodes[i].suit);
                else
                    log += string.Format("<color=#3A79F6FF>{0}:{1}</color>", (int)cardCodes[i].rank, (int)cardCodes[i].suit);
            }

            // Parentheses are added only when at least one card was written, so an empty hand logs
            // an empty string.
            if (!string.IsNullOrEmpty(log))
                log = string.Format("({0})", log);

            return log;
        }

        /// <summary>
        /// Reply that only clears the hand's cards.
        /// </summary>
        private void OnClearGame(SFSObject sfsObject)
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

            // Only the hand is cleared; seats, balances and timers stay.
            Controller.ClearHand();
        }

        /// <summary>
        /// Face-down deal announcement. It counts seats and cards but does not read card faces.
        /// </summary>
        private void OnDealCards(SFSObject sfsObject)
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

            // cardsLength keeps the card count of the last player read, so every player is assumed
            // to get the same number of cards.
            int cardsLength = 0;
            List<int> seats = new List<int>();
            ISFSArray players = data.GetSFSArray("players");
            for (int i = 0; i < players.Count; i++)
            {
                ISFSObject player = players.GetSFSObject(i);
                string userId = (string)player.GetUtfString("userId");
                int seatNo = player.GetUnstableNumberInt32("seatNo");               // 1
                int[] cardCodes = (int[])player.GetArrayInt32("cards");             // [ 100054, 100075 ]

                Controller.UpdateUserPlaying(userId, true);

                seats.Add(seatNo);
                cardsLength = cardCodes.Length;
            }

            // Saved for OnBuyJackpot. For example, three players with two codes each give
            // totalPlayer 3 and DealCards with their seats and 2. An empty players array gives 0
            // and no seats.
            totalPlayer = seats.Count;
            Controller.DealCards(seats, cardsLength);
        }

        /// <summary>
        /// Card faces for a single seat.
        /// </summary>
        private void OnDealHole(SFSObject sfsObject)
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

            string userId = (string)data.GetUtfString("userId");
            int seatNo = data.GetUnstableNumberInt32("seatNo");                     // 0
            int[] cardCodes = (int[])data.GetArrayInt32("cards");                   // [100054, 100075]
            // Sets the card faces of the one seat named in the reply; codes of -1 are dropped.
            Controller.UpdateCards(seatNo, new List<DominoData>(ConvertCardFromCodes(cardCodes)));
        }

        private void OnUpdateGameNo(SFSObject sfsObject)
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
            // Only the period display changes.
            Controller.UpdatePeriod(gameNo);
        }

        /// <summary>
        /// Any user taking a seat, including refusals of this client's own request.
        /// </summary>
        private void OnTakeSit(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            // Loading is hidden before the error check, so a refused seat request also closes the
            // overlay.
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty,
                                           DWLocalizationManager.GetString(errorMessage),
                                           UIMessageDialogActionStyle.Ok);
                return;
            }

            string userId = (string)data.GetUtfString("userId");
            string nickName = (string)data.GetUtfString("nickName");
            string avatar = (string)data.GetUtfString("avatar");                    // default.png
            int seatNo = data.GetUnstableNumberInt32("seatNo");                     // 5
            int betAmount = data.GetUnstableNumberInt32("betAmount");               // 0
            int giftId = data.GetUnstableNumberInt32("giftId");                     // 0
            int vip = data.GetUnstableNumberInt32("vip");                           // 0
            int state = data.GetUnstableNumberInt32("state");                       // 1

            // The buy-in arrives as a generic number and is truncated to long before being passed
            // as both TakeSit amounts.
            long buyIn = (long)data.GetUnstableNumber("buyIn");                     // 20000
            long buyJackpot = (long)data.GetUnstableNumber("buyJackpot");           // 1000

            int[] cardCodes = (int[])data.GetArrayInt32("cards");                   // [100000 ... 400007]

            // The seat is filled first, then the bet view is updated for that user and seat, then
            // the sit is logged.
            Controller.TakeSit(userId, seatNo, avatar, buyIn, buyIn);
            Controller.UpdateBetView(userId, seatNo);
            Controller.AddLog(Controller.GetColorName(userId) + " " + DWLocalizationManager.GetString("LOG_SIT"));
        }

        /// <summary>
        /// A user leaving a seat.
        /// </summary>
        private void OnStandUp(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();

                UIManage.ShowMessageDialog(string.Empty,
                                           DWLocalizationManager.GetString(errorMessage),
                                           UIMessageDialogActionStyle.Ok);
                return;
            }

            string user = (string)data.GetUtfString("user");
            int seatNo = data.GetUnstableNumberInt32("seatNo");                     // 0

            QQSpiritSeatModel seat = Controller.GetSeatBySeatNo(seatNo);
            if (seat != null)
            {
                // When the dealer stands up, the timer and the bet view are hidden.
                if (seat.IsDealer)
                {
                    Controller.HideTimer();
                    Controller.HideBetView();
                }
            }

            // Logged before the seat is vacated by StandUp.
            Controller.AddLog(Controller.GetColorName(user) + " " + DWLocalizationManager.GetString("LOG_STAND"));
            Controller.StandUp(user, seatNo);

        }

        /// <summary>
        /// Any seat's bet.
        /// </summary>
        private void OnBet(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty,
                                           DWLocalizationManager.GetString(errorMessage),
                                           UIMessageDialogActionStyle.Ok);
                return;
            }

            string user = (string)data.GetUtfString("user");
            int seatNo = data.GetUnstableNumberInt32("seatNo");                     // 0
            // The amount is truncated to int. The same value is bet on the seat, logged and, for
            // this client, remembered as the last bet.
            int amount = (int)data.GetUnstableNumber("amount");                     // 2000

            Controller.Bet(user, seatNo, amount);

            DWSoundLoader.PlaySound("chips_winner");

            // Only this client's own bet closes the bet view and records the last bet; other
            // players' bets only move chips and add a log line.
            bool canBet = user == DWGlobal.Instance.UserId;
            if (canBet)
            {
                Controller.UpdateLastBet(amount);
                Controller.HideBetView();
            }

            Controller.AddLog(Controller.GetColorName(user) + " " + DWLocalizationManager.GetString("LOG_BET") + " " + amount);
        }

        /// <summary>
        /// A seat revealing its hand.
        /// </summary>
        private void OnOpenCard(SFSObject sfsObject)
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

            string userId = (string)data.GetUtfString("userId");
            int seatNo = data.GetUnstableNumberInt32("seatNo");                     // 0
            int showIndex = data.GetUnstableNumberInt32("showIndex");               // 0-2
            int[] cardCodes = (int[])data.GetArrayInt32("cards");                   // [100071, 400002, 300013]

            // The point comes from all server codes, before any reordering.
            int point = CountPoint(cardCodes);
            List<DominoData> cards = new List<DominoData>(ConvertCardFromCodes(cardCodes));

            // Moves the card the player chose to show to the front; -1 keeps the order. For
            // example, cards [A, B, C] with showIndex 2 become [C, A, B]. The index refers to the
            // list after -1 codes are dropped.
            if (showIndex != -1)
            {
                DominoData dCard = cards[showIndex];
                cards.RemoveAt(showIndex);
                cards.Insert(0, dCard);
            }

            Controller.ShowCards(seatNo, point, cards, true);

            bool canHideBtn = userId == DWGlobal.Instance.UserId;

            // Only the player who opened loses the card view.
            if (canHideBtn)
                Controller.HideCardView();

            Controller.AddLog(Controller.GetColorName(userId) + " " + DWLocalizationManager.GetString("LOG_OPEN_CARD"));
        }

        /// <summary>
        /// Emoticon played at a seat.
        /// </summary>
        private void OnEmoticon(SFSObject sfsObject)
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

            int seatNo = data.GetUnstableNumberInt32("seatNo");                     // 0
            string userId = (string)data.GetUtfString("userId");
            string nickName = (string)data.GetUtfString("nickName");
            string emo = (string)data.GetUtfString("emo");                          // emoji_1_1

            // Expects ids in name_index form. For example, "emoji_1_1" gives name "emoji" and
            // index "1"; later parts are ignored. An id without an underscore throws on the second
            // index.
            string animName = emo.Split('_')[0];
            string animIndex = emo.Split('_')[1];

            Controller.ShowEmoticon(seatNo, animName, animIndex);
        }

        private void OnChatMessage(SFSObject sfsObject)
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

            int seatNo = data.GetUnstableNumberInt32("seatNo");                     // 0
            string userId = (string)data.GetUtfString("userId");
            string nickName = (string)data.GetUtfString("nickName");
            string message = (string)data.GetUtfString("message");                 // "testing"

            // Shown both as a bubble at the seat and in the chat log.
            Controller.ShowChatMessage(seatNo, message);
            Controller.AddChat(userId, message);
        }

        private void OnRunningText(SFSObject sfsObject)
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

            string runningText = (string)data.GetUtfString("runningText");
            string sGlobalNews = (string)data.GetUtfString("globalNews");

            // Only runningText is displayed.
            Controller.UpdateRunningText(runningText);
        }

        private void OnWinJackpot(SFSObject sfsObject)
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

            string userId = (string)data.GetUtfString("user");
            string prizeName = (string)data.GetUtfString("prizeName");
            double amount = (double)data.GetUnstableNumber("jackpot");
            int prizeType = data.GetUnstableNumberInt32("prizeType");
            int seatNo = data.GetUnstableNumberInt32("seatNo");

            // Other players' jackpot wins are added to their seat balance here; this handler does
            // not change this client's own balance.
            if (userId != DWGlobal.Instance.UserId)
            {
                Controller.AddBalance(userId, seatNo, amount);
            }
            Controller.ShowJackpotWinner(userId, seatNo, amount, prizeType, prizeName);
            Controller.AddLog(Controller.GetColorName(userId) + " " + DWLocalizationManager.GetString("LOG_WIN_JACKPOT") + " " + amount.ToString());
        }

        private void OnBuyJackpot(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();

                UIManage.ShowMessageDialog(string.Empty,
                                            DWLocalizationManager.GetString(errorMessage),
                                            UIMessageDialogActionStyle.Ok);
                return;
            }

            string userId = (string)data.GetUtfString("userId");
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            int amount = data.GetUnstableNumberInt32("amount");

            // The purchase price is subtracted from the buyer's balance display, and totalPlayer
            // from the last deal goes to the jackpot display.
            Controller.AddBalance(userId, seatNo, -amount);
            Controller.ShowBoughtJackpot(userId, seatNo, amount, totalPlayer);
            Controller.AddLog(Controller.GetColorName(userId) + " " + DWLocalizationManager.GetString("LOG_BUY_JACKPOT") + " " + amount);
        }

        private void OnUpdateGlobalJackPot(SFSObject sfsObject)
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

            // The value goes straight to the controller's global jackpot display.
            double globalJackpot = (double)data.GetUnstableNumber("globalJackpot");
            Controller.UpdateGlobalJackpot(globalJackpot);
        }

        /// <summary>
        /// First hole cards of the double variant for one seat.
        /// </summary>
        private void OnDealFirstHole(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty,
                                           DWLocalizationManager.GetString(errorMessage),
                                           UIMessageDialogActionStyle.Ok);
                return;
            }

            string userId = (string)data.GetUtfString("userId");
            int seatNo = data.GetUnstableNumberInt32("seatNo");                     // 0
            int[] cardCodes = (int[])data.GetArrayInt32("cards");                   // [100054, 100075]
            // Tells the controller whether to offer the double option with this first deal.
            bool canDouble = (bool)data.GetBool("canDouble");

            Controller.DealFirstHole(seatNo, new List<DominoData>(ConvertCardFromCodes(cardCodes)), canDouble);
        }

        /// <summary>
        /// Opens the double decision round.
        /// </summary>
        private void OnDoubleRound(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty,
                                           DWLocalizationManager.GetString(errorMessage),
                                           UIMessageDialogActionStyle.Ok);
                return;
            }

            // Countdown for the double decision.
            int timer = data.GetUnstableNumberInt32("timer");
            Controller.ShowTimer(timer);
        }

        /// <summary>
        /// A seat's answer to the double round, either double or hold.
        /// </summary>
        private void OnDouble(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty,
                                           DWLocalizationManager.GetString(errorMessage),
                                           UIMessageDialogActionStyle.Ok);
                return;
            }

            string userId = (string)data.GetUtfString("userId");
            int seatNo = data.GetUnstableNumberInt32("seatNo");                     // 0
            int betAmount = data.GetUnstableNumberInt32("betAmount");               // 0
            bool isDouble = (bool)data.GetBool("isDouble");
            // The default status text is the localized hold word; doubling replaces it.
            string result = DWLocalizationManager.GetString("P_Hold");

            if (isDouble)
            {
                // betAmount is placed as a bet on the seat, and the status shows half of it using
                // integer division. For example, 4000 shows "(2000)", and 4001 also shows
                // "(2000)".
                Controller.Bet(userId, seatNo, betAmount);
                result = string.Format("{0}\n<color='yellow'>({1})</color>", 
                                       DWLocalizationManager.GetString("P_DOUBLEX"), 
                                       (betAmount / 2));
            }

            QQSpiritSeatModel seat = Controller.GetSeatBySeatNo(seatNo);
            if (seat != null)
            {
                // The card view closes for the player who answered, and on every answer when this
                // client is the dealer.
                bool canHideCard = userId == DWGlobal.Instance.UserId;
                if (Model.Me != null && Model.Me.IsDealer)
                    canHideCard = true;

                if (canHideCard)
                {
                    Controller.HideCardView();
                }
                // Runs only when the seat model exists.
                seat.SeatView.SetPanActionStatus(true, result);
            }
        }

        /// <summary>
        /// Second hole cards for one seat.
        /// </summary>
        private void OnDealSecondHole(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty,
                                           DWLocalizationManager.GetString(errorMessage),
                                           UIMessageDialogActionStyle.Ok);
                return;
            }

            string userId = (string)data.GetUtfString("userId");
            int seatNo = data.GetUnstableNumberInt32("seatNo");                     // 0
            int[] cardCodes = (int[])data.GetArrayInt32("cards");                   // [100054, 100075]

            // The card view countdown is a fixed 10 here, not a server timer.
            Controller.ShowCardView(10);
            Controller.DealSecondtHole(seatNo, new List<DominoData>(ConvertCardFromCodes(cardCodes)), false);
        }

        /// <summary>
        /// Opens the draw round.
        /// </summary>
        private void OnDrawRound(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty,
                                           DWLocalizationManager.GetString(errorMessage),
                                           UIMessageDialogActionStyle.Ok);
                return;
            }

            int timer = data.GetUnstableNumberInt32("timer");

            // The card view and draw button apply only when this client plays the hand; the timer
            // shows for everyone.
            bool isMePlaying = Model.Me != null && Model.Me.isPlaying;

            if (isMePlaying) Controller.ShowCardView(timer);

            Controller.ShowTimer(timer);

            if (isMePlaying)
            {
                int totalPoint = CountPoint(Model.Me.cards);
                // The draw button appears unless the hand already totals 9. For example, card
                // parts summing to 19 give 19 % 10 = 9, so no button; a sum of 14 gives 4 and the
                // button shows.
                View.CardView.ShowDrawCardBtn(totalPoint != 9);
            }


        }

        /// <summary>
        /// Reply to SendDrawCard.
        /// </summary>
        private void OnDraw(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();
            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty,
                                           DWLocalizationManager.GetString(errorMessage),
                                           UIMessageDialogActionStyle.Ok);
                return;
            }

            bool isDraw = (bool)data.GetBool("isDraw");
            string userId = (string)data.GetUtfString("userId");
            // Matches user ids ignoring case. Only this client's own reply hides the draw button
            // and clears the card toggles.
            if (userId.ToUpper() == DWGlobal.Instance.UserId.ToUpper())
            {
                View.CardView.ShowDrawCardBtn(false);
                View.CardView.ClearToggleGroupCards();
            }

        }

        /// <summary>
        /// Shows what each drawing player revealed, then deals them the extra card.
        /// </summary>
        private void OnDealDrawCards(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty,
                                           DWLocalizationManager.GetString(errorMessage),
                                           UIMessageDialogActionStyle.Ok);
                return;
            }

            // This client's card view closes at the start of the draw deal when it plays the hand.
            QQSpiritSeatModel seatModel = Model.Me;
            if (seatModel != null && seatModel.isPlaying)
            {
                Controller.HideCardView();
            }

            List<int> seats = new List<int>();

            ISFSArray players = data.GetSFSArray("players");
            for (int i = 0; i < players.Count; i++)
            {
                ISFSObject player = players.GetSFSObject(i);
                int seatNo = player.GetUnstableNumberInt32("seatNo");       // 1
                bool isDraw = (bool)player.GetBool("isDraw");
                int showCard = player.GetUnstableNumberInt32("showCard");
                int showIndex = player.GetUnstableNumberInt32("showIndex");

                // Drawing players show their chosen card and a blank slot. The point counts only
                // showCard, because ConvertCardFromCodes drops the -1, while the dummy variant
                // keeps a placeholder in the second position.
                if (isDraw)
                {
                    int[] cardShow = new int[] { showCard, -1 };
                    int totalPoint = CountPoint(new List<DominoData>(ConvertCardFromCodes(cardShow)));
                    Controller.ShowCards(seatNo, totalPoint, new List<DominoData>(ConvertCardFromCodesWithDummy(cardShow)), false);

                    seats.Add(seatNo);
                    // The shown index is kept only for this client's own seat, for use by the card
                    // view.
                    if (seatModel != null && seatModel.seatNo == seatNo)
                        View.CardView.indexCardDraw = showIndex;
                }
            }

            // Each drawing seat is dealt with the count 3; seats that did not draw get nothing.
            Controller.DealCards(seats, 3);

        }

        /// <summary>
        /// Each swapping player gets a two-slot row with the dropped card at dropIndex and a
        /// placeholder in the other slot. Those seats are then dealt with the count 2, and a
        /// discard phase label is shown.
        /// </summary>
        private void OnDealSwapCards(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty,
                                           DWLocalizationManager.GetString(errorMessage),
                                           UIMessageDialogActionStyle.Ok);
                return;
            }

            ISFSArray players = data.GetSFSArray("players");
            Controller.HideCardView();
            List<int> seats = new List<int>();

            for (int i = 0; i < players.Count; i++)
            {
                ISFSObject player = players.GetSFSObject(i);
                string userId = (string)player.GetUtfString("userId");
                
                int seatNo = player.GetUnstableNumberInt32("seatNo");   // 1
                bool isSwap = (bool)player.GetBool("isSwap");

                if (isSwap )
                {
                    int indexCardSwap = player.GetUnstableNumberInt32("dropIndex");
                    int cardDropCode = player.GetUnstableNumberInt32("dropCard");

                    // dropIndex must be 0 or 1; any other value throws when written into this
                    // two-element array.
                    int[] cardCodesDummy = { -1, -1 };
                    cardCodesDummy[indexCardSwap] = cardDropCode;

                    Controller.PlayerDropCard(seatNo, new List<DominoData>(ConvertCardFromCodesWithDummy(cardCodesDummy)), 1);
                    seats.Add(seatNo);
                }
            }

            Controller.DealCards(seats, 2);
            Controller.HideCardView();
            Controller.View.RoomView.ActiveStatusPhase(true, "Discard Phase");
        }

        /// <summary>
        /// Replacement cards for one seat after the swap.
        /// </summary>
        private void OnDealDrawHole(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty,
                                           DWLocalizationManager.GetString(errorMessage),
                                           UIMessageDialogActionStyle.Ok);
                return;
            }

            string userId = (string)data.GetUtfString("userId");
            int seatNo = data.GetUnstableNumberInt32("seatNo");                     // 0
            int[] cardCodes = (int[])data.GetArrayInt32("cards");                   // [100054, 100075]

            // Same fixed 10 countdown as the second hole deal. The phase banner is cleared after
            // the swap hole is dealt.
            Controller.ShowCardView(10);

            Controller.DealSwapHole(seatNo, new List<DominoData>(ConvertCardFromCodes(cardCodes)), false);

            Controller.View.RoomView.ActiveStatusPhase(false, string.Empty);
        }

        /// <summary>
        /// Opens the round in which hands are shown.
        /// </summary>
        private void OnOpenRound(SFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty,
                                           DWLocalizationManager.GetString(errorMessage),
                                           UIMessageDialogActionStyle.Ok);
                return;
            }

            int timer = data.GetUnstableNumberInt32("timer");
            Controller.ShowTimer(timer);
            // The card view opens only for a player in the hand; the show button is then enabled
            // and the phase banner cleared.
            if (Model.IsMePlaying) Controller.ShowCardView(timer);

            View.CardView.UpdateShowBtn(true);
            Controller.View.RoomView.ActiveStatusPhase(false, string.Empty);
        }
        #endregion

        #region Convert card code to card data
        /// <summary>
        /// Maps 0 to 5 to named suits; any other value becomes Hidden.
        /// </summary>
        private static DominoSuit ConvertCardSuit(int suit)
        {
            switch (suit)
            {
                case 0: return DominoSuit.Spade;
                case 1: return DominoSuit.Heart;
                case 2: return DominoSuit.Diamond;
                case 3: return DominoSuit.Clubs;

                case 4: return DominoSuit.Star;
                case 5: return DominoSuit.Hexagon;

                default: return DominoSuit.Hidden;
            }
        }

        /// <summary>
        /// Maps 0 to 5 to named ranks; any other value becomes DominoRank.Clubs.
        /// </summary>
        private static DominoRank ConvertCardRank(int rank)
        {
            switch (rank)
            {
                case 0: return DominoRank.Ace;
                case 1: return DominoRank.Two;
                case 2: return DominoRank.Three;
                case 3: return DominoRank.Four;
                case 4: return DominoRank.Five;
                case 5: return DominoRank.Six;
                default: return DominoRank.Clubs;
            }
        }

        /// <summary>
        /// Splits a server code into a rank part (code / 100000) and a suit part (code % 100000),
        /// then casts each directly to the enums instead of going through the mapping switches. For
        /// example, 300002 gives rank part 3 and suit part 2. A code of -1 gives null, so callers
        /// can skip it.
        /// </summary>
        private static DominoData ConvertCardCode(int code)
        {
            if (code == -1) return null;

            // The division is already integer before FloorToInt sees it.
            int rank = Mathf.FloorToInt(code / 100000);
            int suit = Mathf.FloorToInt(code % 100000);

            DominoRank sRank = (DominoRank)rank;
            DominoSuit sSuit = (DominoSuit)suit;

            DominoData data = new DominoData();
            data.suit = sSuit;
            data.rank = sRank;

            return data;
        }

        /// <summary>
        /// Null results are skipped, so the array is shorter than the input when the input held -1
        /// codes, and positions shift.
        /// </summary>
        private static DominoData[] ConvertCardFromCodes(int[] _cardCodes)
        {
            List<DominoData> results = new List<DominoData>();
            for (int i = 0; i < _cardCodes.Length; i++)
            {
                int code = _cardCodes[i];
                DominoData card = ConvertCardCode(code);
                if (card == null) continue;

                results.Add(card);
            }

            return results.ToArray();
        }

        /// <summary>
        /// The value of each card is (rank part + suit part) % 10. For example, 300002 gives (3 +
        /// 2) % 10 = 5, and 600004 gives 10 % 10 = 0.
        /// </summary>
        private static int CardValue(int code)
        {
            if (code == 0) return 0;

            int rank = Mathf.FloorToInt(code / 100000);
            int suit = Mathf.FloorToInt(code % 100000);

            return (rank + suit) % 10;
        }

        /// <summary>
        /// Sum of the card values modulo 10. For example, cards with values 5 and 8 give 13 % 10 =
        /// 3. An empty array gives 0.
        /// </summary>
        private static int CountPoint(int[] cardCodes)
        {
            int totalPoint = 0;
            for (int i = 0; i < cardCodes.Length; i++)
            {
                totalPoint = totalPoint + CardValue(cardCodes[i]);
            }

            return totalPoint % 10;
        }

        /// <summary>
        /// For cards built by ConvertCardCode, the enum values equal the code parts, so summing
        /// before the final modulo gives the same digit as the int[] overload. For example, parts
        /// (3, 2) and (4, 4) give 13 % 10 = 3.
        /// </summary>
        private static int CountPoint(List<DominoData> cards)
        {
            int totalPoint = 0;
            for (int i = 0; i < cards.Count; i++)
            {
                totalPoint = totalPoint + ((int)(cards[i].suit) + (int)cards[i].rank);
            }

            return totalPoint % 10;
        }

        /// <summary>
        /// Like ConvertCardCode, but -1 becomes a placeholder card with both fields set to -1
        /// instead of null, so the card keeps its position in the hand.
        /// </summary>
        private static DominoData ConvertCardCodeWithDummy(int code)
        {
            if (code == -1)
            {
                return new DominoData() { suit = (DominoSuit)(-1), rank = (DominoRank)(-1) };
            }

            int rank = Mathf.FloorToInt(code / 100000);
            int suit = Mathf.FloorToInt(code % 100000);

            DominoRank sRank = (DominoRank)rank;
            DominoSuit sSuit = (DominoSuit)suit;

            DominoData data = new DominoData();
            data.suit = sSuit;
            data.rank = sRank;

            return data;
        }

        /// <summary>
        /// Keeps one entry per input code, placeholders included, so indexes line up with the
        /// server array.
        /// </summary>
        private static DominoData[] ConvertCardFromCodesWithDummy(int[] _cardCodes)
        {
            List<DominoData> results = new List<DominoData>();
            for (int i = 0; i < _cardCodes.Length; i++)
            {
                int code = _cardCodes[i];
                DominoData card = ConvertCardCodeWithDummy(code);
                if (card == null) continue;

                results.Add(card);
            }

            return results.ToArray();
        }
        #endregion
    }
}
