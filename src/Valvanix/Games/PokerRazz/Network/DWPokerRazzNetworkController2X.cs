/*
 * Connects a Razz poker table client to a SmartFox 2X server extension. Outgoing methods put an
 * SFSObject payload under a command name and send it. OnExtensionResponse routes each incoming
 * command string to a handler. Most handlers read errorCode, errorMessage and data, then push the
 * result into the DWPokerRazzApplication controller, its Model or its View. Connection-level
 * events (connection lost, user left room, moderator message) are subscribed in the constructor.
 * Three fields carry state between calls: disconnectionReason passes a moderator message to the
 * next disconnect dialog, isChangeRoomFlag stops a table change from sending the player to the
 * lobby, and m_timeOutAt is the exit-to-lobby deadline. Server card integers are decoded into
 * STCardData through ConvertCardFromCodes.
 */
using com.kleberswf.lib.core;
using CodeLib.Controller.Games.PokerRazz;
using CodeLib.Controller.Games.PokerRazz.Model;
using CodeLib.Controller.Games.PokerRazz.View;
using System;
using System.Collections;
using Ralnerex.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using SmartFox;
using Valvanix.Manager;
using Valvanix.API.Response;
using SmartFox.V2X;
using static Frameworks.Casino.STCard;
using System.Collections.Generic;
using UnityEngine;

namespace Valvanix.Games.PokerRazz.Network
{
    /// <summary>
    /// Built on the V2X SmartFox interface. It serves as the controller's network side through
    /// DWPokerRazzControllerInterface, and every server reply for the table passes through this
    /// class.
    /// </summary>
    public class DWPokerRazzNetworkController2X : SmartFoxController, DWPokerRazzControllerInterface
    {
        /// <summary>
        /// Seconds that _RequestExitToLobby waits for the room-leave event before it sends the
        /// player to the lobby anyway.
        /// </summary>
        const float RQ_TIME_OUT = 15f; //second
        /// <summary>
        /// Absolute Time.fixedTime deadline set by _RequestExitToLobby; it is set to 0 when the
        /// deadline fires.
        /// </summary>
        float m_timeOutAt;
        public DWPokerRazzApplication Controller { get; private set; }
        public DWListTableResponse.DWPokerRazzTableInfo TableInfo { get; set; }
        /// <summary>
        /// Localization key for the body of the disconnect dialog. OnModeratorMessage overwrites
        /// it, and OnConnectionLost puts the default back after showing the dialog, so a moderator
        /// message affects only the next disconnect.
        /// </summary>
        string disconnectionReason = "messdc";

        /// <summary>
        /// True from SendChangeRoomById until the joinRoomByTableId reply arrives. While it is set,
        /// leaving our own room does not send the player to the lobby.
        /// </summary>
        public bool isChangeRoomFlag = false;

        /// <summary>
        /// The controller passed in is kept for the object's whole life; every handler below
        /// dereferences it.
        /// </summary>
        public DWPokerRazzNetworkController2X(DWPokerRazzApplication controller) : base(SFSInterface.V2X)
        {
            Controller = controller;
            // Handlers are attached only here. If IsValid is false at this point, SubscribeEvents
            // returns early and this instance never receives any server events.
            SubscribeEvents(this.Connector);
        }

        /// <summary>
        /// base.OnDestroy runs first, then the application is asked to exit to the lobby, so
        /// tearing down the network side always takes the table view back to the lobby.
        /// </summary>
        public override void OnDestroy()
        {
            Log("DWPokerNetworkController2X:OnDestroy::::::::::::");
            //Trigger back to lobby when detected not connected
            base.OnDestroy();
            this.Controller.RequestExitToLobby();
        }

        /// <summary>
        /// Requests the full table snapshot after joining; OnGetInfo handles the reply and rebuilds
        /// seats, pots and cards.
        /// </summary>
        public void Joined()
        {
            if (!IsValid)
                return;

            Send(SmartFox2XRequest.Create("g_getinfo"));
        }

        /// <summary>
        /// Attaches the four handlers to Connector. Each += has a matching -= in UnSubscribeEvents;
        /// subscribing twice without unsubscribing would make every handler run twice per event.
        /// </summary>
        protected override void SubscribeEvents(SmartfoxConnector connector)
        {
            if (!IsValid)
                return;
            Log("DWPokerNetworkController2X:SubscribeEvents::::::::::::");

            Connector.On2XExtensionResponse += OnExtensionResponse;
            Connector.OnConnectionLost += OnConnectionLost;
            Connector.OnUserLeaveRoom += OnUserLeaveRoom;
            Connector.OnModeratorMessage += OnModeratorMessage;
        }

        /// <summary>
        /// Detaches exactly the handlers SubscribeEvents attached, under the same IsValid guard.
        /// </summary>
        protected override void UnSubscribeEvents(SmartfoxConnector connector)
        {
            if (!IsValid)
                return;

            Log("DWPokerNetworkController2X:UnSubscribeEvents::::::::::::");
            Connector.On2XExtensionResponse -= OnExtensionResponse;
            Connector.OnConnectionLost -= OnConnectionLost;
            Connector.OnUserLeaveRoom -= OnUserLeaveRoom;
            Connector.OnModeratorMessage -= OnModeratorMessage;

        }

        /// <summary>
        /// Keep-alive request. It is skipped while connecting, while disconnected or while changing
        /// server, so it is sent only on an established connection. It calls Connector.Send
        /// directly instead of this class's Send.
        /// </summary>
        public void Ping()
        {
            if (!IsValid)
                return;

            // Any one of these three states is enough to skip the ping.
            if (Connector.IsConnecting || !Connector.IsConnected || Connector.IsChangingServer)
                return;

            Connector.Send(SmartFox2XRequest.Create("keepConnect"));
        }

        /// <summary>
        /// Looks up the handler by exact, case-sensitive command name. A command not listed is
        /// logged and then ignored. The whole payload is dumped to the log before dispatch.
        /// </summary>
        public void OnExtensionResponse(string cmd, SFSRoom room, SFSObject data, long packetId)
        {
            DW.Log($"OnExtensionResponse: cmd={cmd}, data={data.GetDump()}");

            switch (cmd)
            {
                case "g_getinfo":
                    OnGetInfo(data);
                    break;
                case "g_balance":
                    OnBalanceUpdate(data);
                    break;
                case "g_sit":
                    OnTakeSeat(data);
                    break;
                case "g_standup":
                    OnStandUp(data);
                    break;
                case "g_buyin":
                    OnBuyInUpdate(data);
                    break;
                case "g_act":
                    OnAct(data);
                    break;
                case "g_asktopup":
                    OnBuyBack(data);
                    break;
                case "g_topup":
                    OnBuyBackSuccess(data);
                    break;
                case "g_clear":
                    OnClearHand(data);
                    break;
                case "g_startgame":
                    OnStartHand(data);
                    break;
                case "g_dealtcard":
                    OnDealCards(data);
                    break;          
                case "g_betturn":
                    OnBetTurn(data);
                    break;
                case "g_makepot":
                    OnMakePot(data);
                    break;
                case "g_dealhole":
                    OnDealHole(data);
                    break;
                case "g_betoption":
                    OnBetOption(data);
                    break;
                case "g_showdown":
                    OnShowDown(data);
                    break;
                case "g_buyjackpot":
                    OnBuyJackpot(data);
                    break;
                case "g_buyjackpotsuccess":
                    OnBuyJackpotSuccess(data);
                    break;
                case "g_winjackpot":
                    OnGlobalJackpotWinner(data);
                    break;
                case "g_chat":
                    OnChatMessage(data);
                    break;
                case "g_runningtext":
                    OnRunningText(data);
                    break;
                case "g_updateglobaljackpot":
                    OnGlobalJackpotUpdate(data);
                    break;
                case "g_dealerbuttonchange":
                    OnDealerButtonChanged(data);
                    break;          
                case "g_emoji":
                    OnEmoticon(data);
                    break;
                case "g_finishgame":
                    OnGameFinish(data);
                    break;
                case "g_handvalue":
                    OnHandeValueUpdate(data);
                    break;
                case "g_getroomlist":
                    OnGetRoomList(data);
                    break;
                // This command has no g_ prefix; it matches the request name used by
                // SendJoinRoomById.
                case "joinRoomByTableId":
                    OnJoinRoomByTableId(data);
                    break;
                case "g_askquickbuyin":
                    OnAskQuickBuy(data);
                    break;
                case "g_winodds":
                    OnWinOdds(data);
                    break;
                // The preferences reply carries the avatar frame list, so it goes to the frame
                // loader.
                case "g_preferences":
                    OnAvaFrame(data);
                    break;
                case "g_useframe":
                    OnUseFrame(data);
                    break;
            }

        }

        /// <summary>
        /// Only reacts when the user who left is us. Clearing IsExitToLobbyRunning ends the wait
        /// loop in _RequestExitToLobby.
        /// </summary>
        private void OnUserLeaveRoom(int roomId, string user, bool isMe)
        {
            if (!IsValid)
                return;

            DW.Log($"OnUserLeaveRoom: cmd={user}, data={isMe}");

            if (isMe)
            {
                Controller.IsExitToLobbyRunning = false;
                // During a table change, leaving the old room is expected. OnJoinRoomByTableId
                // handles what follows instead of the lobby.
                if (!isChangeRoomFlag)
                {
                    Controller.GoToLobby();
                }
            }
        }

        /// <summary>
        /// Only records the text. It is shown, as a localization key, the next time the connection
        /// drops.
        /// </summary>
        private void OnModeratorMessage(string message, string user, object data)
        {
            DW.Log($"OnModeratorMessage: message={message}");

            this.disconnectionReason = message;
        }

        /// <summary>
        /// Closes all loading indicators first so the dialog is not hidden behind them. It then
        /// shows a disconnect dialog whose OK button returns to the lobby, and afterwards sets
        /// disconnectionReason back to its default.
        /// </summary>
        private void OnConnectionLost(string reason)
        {
            if (!IsValid)
                return;

            UIManage.IsLoadingModelVisible = false;
            UIManage.HideInlineLoading();
            UIManage.HideLoading();

            DW.Log($"OnConnectionLost: reason={reason}, {this.disconnectionReason}");


            string reConnect = "";

            // Adds a second line with the localized NETWORK_ERROR text when the device reports no
            // internet or the reason is "unknown"; any other reason shows only the stored message.
            if (!DWGlobal.Instance.Internet_Available || reason == "unknown")
                reConnect = reConnect = $"\n{DWLocalizationManager.GetString("NETWORK_ERROR")}";

            // The body is the localized disconnectionReason followed by the optional network line.
            // The callback checks Controller for null before navigating.
            UIManage.ShowMessageDialog(
                DWLocalizationManager.GetString("Disconnect"),
                $"{DWLocalizationManager.GetString(disconnectionReason)}{reConnect}",

                UIMessageDialogActionStyle.Ok,
                dialogAction =>
                {
                    if (Controller != null)
                        Controller.GoToLobby();
                });

            //reset it
            this.disconnectionReason = "messdc";
        }

        /// <summary>
        /// Asks the application to leave the table the same way OnDestroy does.
        /// </summary>
        private void OnApplicationQuit()
        {
            Controller.RequestExitToLobby();
        }

        /// <summary>
        /// Reply to g_handvalue. Decodes handResult into cards and passes them with handType to the
        /// rank progress display. A non-zero errorCode shows the raw server message under the title
        /// "Error" instead.
        /// </summary>
        private void OnHandeValueUpdate(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog("Error", errorMessage,
                        UIMessageDialogActionStyle.Ok);
                return;
            }

            string handName = data.GetUtfString("handName");        // not used
            // Each code is decoded by ConvertCardFromCode; a zero or unknown code becomes a null
            // entry in the array.
            int[] handResult = data.GetIntArray("handResult");      
            int handType = data.GetInt("handType");

            int[] handUsed = data.GetIntArray("handUsed");          // not used            

            Controller.UpdateCardRankProgress(handType, ConvertCardFromCodes(handResult));

        }

        /// <summary>
        /// Hides the loading modal before checking errorCode, so both the error and success paths
        /// release it.
        /// </summary>
        private void OnDealerButtonChanged(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            UIManage.IsLoadingModelVisible = false;
            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(
                    string.Empty,
                    errorMessage,
                    UIMessageDialogActionStyle.Ok);
                return;
            }

            int dealer = data.GetUnstableNumberInt32("dealer");
            Controller.UpdateDealerButtonPosition(dealer);
        }

        /// <summary>
        /// Reply to g_topup. errorCode 9 is not shown as an error: it re-runs the seat availability
        /// check and returns. Any other non-zero code shows the localized SP_TOPUP_ERROR text
        /// instead of the server's message. For example, code 9 leads to CheckAvailableSeat, and
        /// code 3 leads to the dialog.
        /// </summary>
        private void OnBuyBackSuccess(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();

            if (errorCode != 0 && errorCode != 9)
            {
                UIManage.ShowMessageDialog(
                    string.Empty,
                    DWLocalizationManager.GetString("SP_TOPUP_ERROR"),
                    UIMessageDialogActionStyle.Ok);
                return;
            }
            else if (errorCode == 9)
            {
                Controller.CheckAvailableSeat();
                return;
            }

            // On success the new buy-in is applied to the seat; the user id is read but only
            // seatNo identifies the seat.
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            string userId = data.GetUtfString("user");
            double buyIn = data.GetUnstableNumber("buyIn");

            Controller.SetPlayerBuyIn(seatNo, buyIn, true);
        }

        /// <summary>
        /// Reply to g_asktopup. topuptime is read from data before errorCode is checked. The top-up
        /// dialog opens only on code 0, and non-zero replies are ignored with no message.
        /// </summary>
        private void OnBuyBack(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            int topUpTime = data.GetUnstableNumberInt32("topuptime");

            if (errorCode == 0)
            {
                Controller.ShowBuyInTopUpDialog(topUpTime);
            }
        }

        /// <summary>
        /// Handles the full table snapshot after a join or room change. It sets table settings, the
        /// room label, jackpot tables and pots, then seats every player, redeals and reveals their
        /// cards, and finally tries an automatic seat. Player odds are cleared first, even when the
        /// reply is an error.
        /// </summary>
        public void OnGetInfo(ISFSObject sfsObject)
        {
            Controller.ClearPlayerOdds();

            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideLoading();
                UIManage.ShowMessageDialog(
                    string.Empty,
                    errorMessage,
                    UIMessageDialogActionStyle.Ok);
                return;
            }

            string tableName = data.GetUtfString("tableName");
            // Marks this table as the current room in the table list view.
            Controller.View.TableListView.SetCurrRoom(tableName);

            int betTime = data.GetUnstableNumberInt32("betTime");
            int maxPlayer = data.GetUnstableNumberInt32("maxPlayer");
            int gameNo = data.GetUnstableNumberInt32("gameNo");
            bool chatEnabled = data.GetBool("chatEnabled");
            bool jackpotEnabled = data.GetBool("jackpotEnabled");
            double minBuy = data.GetUnstableNumber("minBuy");
            double maxBuy = data.GetUnstableNumber("maxBuy");
            double BB = data.GetUnstableNumber("bigBlind");
            double SB = data.GetUnstableNumber("smallBlind");
            double DA = data.GetUnstableNumber("anteBlind");
            double MoneyEnter = data.GetUnstableNumber("bringIn");
            int dealer = data.GetUnstableNumberInt32("dealerBtn");
            ISFSArray players = data.GetSFSArray("players");

            double prize1 = 0;
            double prize2 = 0;
            double prize3 = 0;
            // Both jackpot objects are read without a presence check, so the snapshot must include
            // jackpotPrizeList and jackpotPayout.
            ISFSObject prizeInfos = data.GetSFSObject("jackpotPrizeList");
            ISFSObject payoutInfos = data.GetSFSObject("jackpotPayout");

            prize1 = prizeInfos.GetUnstableNumber("prize1");
            prize2 = prizeInfos.GetUnstableNumber("prize2");
            prize3 = prizeInfos.GetUnstableNumber("prize3");
            double sf = payoutInfos.GetUnstableNumber("straightFlush");
            double fh = payoutInfos.GetUnstableNumber("fullHouse");
            double srf = payoutInfos.GetUnstableNumber("superRoyalFlush");
            double rf = payoutInfos.GetUnstableNumber("royalFlush");
            double ok = payoutInfos.GetUnstableNumber("fourOfKind");


            // Table settings are pushed before the label is built; the label only formats the same
            // values.
            Controller.UpdateDealerButtonPosition(dealer);
            Controller.UpdateMinBuy(minBuy);
            Controller.UpdateMaxBuy(maxBuy);
            Controller.UpdateAnteBlind(DA);
            Controller.UpdateGameNo(gameNo);

            Controller.Model.isChatEnabled = chatEnabled;
            Controller.Model.isJackpotEnabled = jackpotEnabled;
            Controller.View.ShowJackPotPayout(jackpotEnabled);

            // Label layout: uppercase table name in yellow; then min/max buy-in; then
            // bring-in/small blind/big blind, followed by the ante in green brackets. Every amount
            // goes through Convert2UnitMoney with two-decimal K, M and B formats.
            string roomName = string.Format("<color=yellow>{0}</color>\n{1}/{2}\n{3}/{4}/{5}<color=#00FF02FF>({6})</color>",
                                                   tableName.ToUpper(),
                                                   DWUtils.Convert2UnitMoney(minBuy, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                                                   DWUtils.Convert2UnitMoney(maxBuy, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                                                   DWUtils.Convert2UnitMoney(MoneyEnter, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                                                   DWUtils.Convert2UnitMoney(SB, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                                                   DWUtils.Convert2UnitMoney(BB, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                                                   DWUtils.Convert2UnitMoney(DA, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"));

            Controller.UpdateRoomName(roomName);

            // Payout order is super royal flush, royal flush, straight flush, four of a kind, full
            // house. This is the order UpdateGlobalJackpotPayrate receives, not the order the
            // fields were read above. Each value is formatted without decimals.
            string[] globalJackpotRate = new string[] {DWUtils.ConvertToCurrencyWithoutFloating(srf),DWUtils.ConvertToCurrencyWithoutFloating(rf),
                                                    DWUtils.ConvertToCurrencyWithoutFloating(sf),DWUtils.ConvertToCurrencyWithoutFloating(ok),DWUtils.ConvertToCurrencyWithoutFloating(fh)};
            Controller.UpdateGlobalJackpotPayrate(globalJackpotRate);
            // Indices 0 to 2 hold prize1 to prize3, the prices of the three jackpot purchase
            // options.
            double[] buyJackpotNeedCash = new double[3];
            buyJackpotNeedCash[0] = prize1;
            buyJackpotNeedCash[1] = prize2;
            buyJackpotNeedCash[2] = prize3;

            Controller.UpdateBuyJackpotPrice(buyJackpotNeedCash);
            int[] pots = data.GetIntArray("pots");
            // Rebuilds the pots from the snapshot through the same path OnMakePot uses.
            MakeMultiplePot(pots);

            Controller.UpdateMaxPlayer(maxPlayer);
            // The server bet time is shortened by 3 seconds before use; for example, 15 from the
            // server becomes 12 on the client.
            Controller.UpdateBetTime(betTime - 3);
            Dictionary<int, STCardData[]> playerCards = new Dictionary<int, STCardData[]>();
            List<int> playerIn = new List<int>();
            // Ends up as the card count of the last player in the list who holds cards. The one
            // redeal below gives every in-hand seat that many cards. Example: players with 4, 0
            // and 4 cards give betFound 4 and two seats in playerIn.
            int betFound = 0;
            for (int i = 0; i < players.Size(); i++)
            {
                ISFSObject userInfo = players.GetSFSObject(i);
                string userId = userInfo.GetUtfString("userId");
                string username = userInfo.GetUtfString("nickName");
                string avatar = userInfo.GetUtfString("avatar");
                int state = userInfo.GetUnstableNumberInt32("state");
                int seatNo = userInfo.GetUnstableNumberInt32("seatNo");
                double buyIn = userInfo.GetUnstableNumber("buyIn");
                double betAmount = userInfo.GetUnstableNumber("betAmount");
                double buyJackpot = userInfo.GetUnstableNumber("buyJackpot");
                double balance = userInfo.GetUnstableNumber("balance");

                int[] cards = userInfo.GetIntArray("cards");

                // Dictionary.Add throws if two players in the snapshot share a seatNo.
                if (cards != null && cards.Length > 0)
                    playerCards.Add(seatNo, ConvertCardFromCodes(cards));               
                int avatarFrame = userInfo.GetUnstableNumberInt32("avatarFrame");

                // Every listed player is seated as Waiting with a bet of 0, whatever state and
                // betAmount the server reports.
                Controller.Sit(seatNo, userId, username, buyIn, 0, balance, avatar, avatarFrame, DWPokerRazzSeatModel.StatusEnum.Waiting);

                // Only seats that hold cards take part in the redeal animation.
                if (cards != null && cards.Length > 0)
                    playerIn.Add(seatNo);

                if (cards != null && cards.Length > 0) betFound = cards.Length;
            }

            // Clears the table before redealing so the rebuilt hand starts from no cards.
            Controller.ClearCards();
            Controller.DistributeHoleCardsSFS2X(betFound, playerIn.ToArray(), false);

            //pre cal card
            for (int i = 0; i < players.Size(); i++)
            {
                // Second pass: the card faces are shown only after the redeal has placed card
                // slots for every seat. A player whose cards value is null is skipped; an empty
                // array is still passed through.
                ISFSObject userInfo = players.GetSFSObject(i);

                string userId = userInfo.GetUtfString("userId");
                int seatNo = userInfo.GetUnstableNumberInt32("seatNo");

                int[] cards = userInfo.GetIntArray("cards");              
                if (cards != null) Controller.ShowCardsYield(seatNo, ConvertCardFromCodes(cards));
            }

            // Runs after all seats are filled. AutoTakeSit is called last, once seats, blinds and
            // the loading modal have been updated.
            Controller.CheckAvailableSeat();

            Controller.UpdateSmallBlind(SB);
            Controller.UpdateBigBlind(BB);

            UIManage.IsLoadingModelVisible = false;

            Controller.AutoTakeSit();
        }

        /// <summary>
        /// Resets act status and the model's total pot, then rebuilds pots from the last to the
        /// first using 1-based ids. Example: pots [500, 200] gives CollectPostChips(2) and
        /// MakePot(2, 200), then CollectPostChips(1) and MakePot(1, 500). An empty array creates no
        /// pot but still resets acts and clears calls.
        /// </summary>
        private void MakeMultiplePot(int[] pots)
        {
            Controller.ResetActStatus(true);
            Controller.Model.totalPot = 0;
            for (int i = pots.Length; i >= 1; i--)
            {
                // Pot amounts arrive as ints and are widened to double for MakePot.
                double money = pots[i - 1];                

                Controller.CollectPostChips(i);
                Controller.MakePot(i, money);
            }
            
            Controller.ClearPlayersCall();
        }

        /// <summary>
        /// Reply to g_balance. Updates the shown balance. If the cash dialog is open and the user
        /// has no seat (GetUserSeatNo below 0), it reopens the buy-in dialog so it reflects the new
        /// balance.
        /// </summary>
        private void OnBalanceUpdate(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(
                        string.Empty,
                        errorMessage,
                        UIMessageDialogActionStyle.Ok);
                return;
            }

            double dollar = data.GetUnstableNumber("balance");
            Controller.UpdateUserBalance(dollar);

            if (Controller.View.m_cashDialogView.gameObject.activeSelf && Controller.GetUserSeatNo() < 0)
            {
                Controller.ShowBuyInDialog();
            }
        }

        /// <summary>
        /// Reply to g_sit. On error it hides all three loading indicators and shows a message. The
        /// server key SEAT_SAME_TABLE_EXCEPTION is renamed to SIT_SAME_TABLE_EXCEPTION before
        /// lookup.
        /// </summary>
        private void OnTakeSeat(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                if (errorMessage == "SEAT_SAME_TABLE_EXCEPTION")
                    errorMessage = "SIT_SAME_TABLE_EXCEPTION";
                    
                // Uses the localized text when the key resolves to a non-empty string; otherwise
                // it shows the raw server message.
                string error = !string.IsNullOrEmpty(DWLocalizationManager.GetString(errorMessage)) ? DWLocalizationManager.GetString(errorMessage) : errorMessage;

                UIManage.HideLoading();
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideInlineLoading();
                UIManage.ShowMessageDialog(
                        string.Empty,
                        error,
                        UIMessageDialogActionStyle.Ok);
                return;
            }

            // On success the seat is filled as Waiting with bet 0, then seat availability is
            // recomputed.
            string userId = data.GetUtfString("userId");
            string username = data.GetUtfString("nickName");
            string avatar = data.GetUtfString("avatar");
            int state = data.GetUnstableNumberInt32("state");
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            double buyIn = data.GetUnstableNumber("buyIn");
            double betAmount = data.GetUnstableNumber("betAmount");
            double buyJackpot = data.GetUnstableNumber("buyJackpot");
            double balance = data.GetUnstableNumber("balance");
            int avatarFrame = data.GetUnstableNumberInt32("avatarFrame");
            Controller.Sit(seatNo, userId, username, buyIn, 0, balance, avatar, avatarFrame, DWPokerRazzSeatModel.StatusEnum.Waiting);
            Controller.CheckAvailableSeat();
        }

        /// <summary>
        /// Reply to g_standup. The error text is passed through localization with no fallback to
        /// the raw message, unlike OnTakeSeat.
        /// </summary>
        private void OnStandUp(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.HideLoading();
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideInlineLoading();
                UIManage.ShowMessageDialog(
                        string.Empty,
                        DWLocalizationManager.GetString(errorMessage),
                        UIMessageDialogActionStyle.Ok);

                return;
            }

            int seatNo = data.GetUnstableNumberInt32("seatNo");
            string userId = data.GetUtfString("user");
            
            // Empties the seat and then recomputes which seats can be taken.
            Controller.Stand(seatNo, userId);
            Controller.CheckAvailableSeat();
        }

        /// <summary>
        /// Reply to g_buyin. The success path matches a successful top-up: the seat's buy-in is set
        /// with the same trailing true flag.
        /// </summary>
        private void OnBuyInUpdate(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(
                        string.Empty,
                        errorMessage,
                        UIMessageDialogActionStyle.Ok);
                return;
            }

            int seatNo = data.GetUnstableNumberInt32("seatNo");
            string userId = data.GetUtfString("user");
            double buyIn = data.GetUnstableNumber("buyIn");
            Controller.SetPlayerBuyIn(seatNo, buyIn, true);
        }

        /// <summary>
        /// Start of a hand. Replaces the list of playing user ids, updates the game number, clears
        /// cards and act states, and resets the pre-bet controls.
        /// </summary>
        private void OnStartHand(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(
                        string.Empty,
                        errorMessage,
                        UIMessageDialogActionStyle.Ok);
                return;
            }

            int gameNo = data.GetUnstableNumberInt32("gameNo");
            string[] userIds = data.GetArrayString("userIds");

            Controller.Model.playersPlaying = new List<string>(userIds);


            Controller.UpdateGameNo(gameNo);
            Controller.ClearCards();
            Controller.ResetActStatus();
            // IsMePlaying is read after playersPlaying has been replaced, so IsGameRunning is set
            // for this hand's player list.
            Controller.Model.IsGameRunning = Controller.Model.IsMePlaying;
            Controller.View.PrebetResetAction();
            Controller.View.ActivePrebetActionBG = false;
        }

        /// <summary>
        /// Reply to g_clear, handled without reading errorCode. Empties the playing list and clears
        /// cards, hand, winners, the card-use highlight, act states and the shown jackpot purchase.
        /// </summary>
        private void OnClearHand(ISFSObject data)
        {
            UIManage.IsLoadingModelVisible = false;

            Controller.Model.playersPlaying = new List<string>();
            Controller.ClearCards();
            Controller.ClearHand();
            Controller.ClearWinners();
            Controller.ResetUpperCardUse();
            Controller.ResetActStatus();
            Controller.View.UpdateBuyJackpot(0);
        }

        /// <summary>
        /// Clears the table before the next g_getinfo during a room change. Unlike OnClearHand it
        /// also empties every seat, but it leaves cards and the playing list to the snapshot.
        /// </summary>
        private void ClearToChangeRoom()
        {
            Controller.ClearHand();
            Controller.ClearWinners();
            Controller.ResetUpperCardUse();
            Controller.ResetActStatus();
            Controller.View.UpdateBuyJackpot(0);
            Controller.ClearSeats();
        }

        /// <summary>
        /// Reply to g_act. An empty data object is the reply to our own action request: the action
        /// spinner stops, and an error is shown when present. A non-empty data object describes a
        /// player's action to apply at that seat.
        /// </summary>
        private void OnAct(ISFSObject sfsObject)
        {

            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            bool IsDataEmpty = data.GetKeys().Length == 0;
            if (IsDataEmpty)
            {
                Controller.View.doStopActionLoading();
                UIManage.HideLoading();

                // Error text: the server message FAILED maps to the INVALID_TURN key, and any
                // other message is used as a key directly. An empty data object with errorCode 0
                // only stops the loading indicators.
                if (errorCode != 0)
                {
                    if (errorMessage == "FAILED")
                    {
                        UIManage.ShowMessageDialog(
                            string.Empty,
                            DWLocalizationManager.GetString("INVALID_TURN"),
                            UIMessageDialogActionStyle.Ok);
                    }
                    else
                        UIManage.ShowMessageDialog(
                             string.Empty,
                             DWLocalizationManager.GetString(errorMessage),
                             UIMessageDialogActionStyle.Ok);
                        return;
                }
            }
            else
            {
                int actCode = data.GetUnstableNumberInt32("act");
                string actName = data.GetUtfString("actName");
                double amount = data.GetUnstableNumber("amount");
                double buyIn = data.GetUnstableNumber("buyIn");
                bool forceEnd = data.GetBool("forceEnd");
                int seatNo = data.GetUnstableNumberInt32("seatNo");
                string userId = data.GetUtfString("userId");

                // Act codes use GetPlayerStatus's table; an unknown code becomes None.
                DWPokerRazzSeatModel.StatusEnum act = GetPlayerStatus(actCode);

                bool isAbnormal = data.GetBool("abnormal");

                // When the server flags an action as abnormal, the current turn marker and pre-bet
                // controls are kept; the action itself is still applied below.
                if (!isAbnormal)
                {
                    Controller.ClearCurrentTurn();

                    // An ante starts a new betting round, so pending pre-bet choices are reset and
                    // their background hidden.
                    if (act.Equals(DWPokerRazzSeatModel.StatusEnum.Ante))
                    {
                        Controller.View.PrebetResetAction();
                        Controller.View.ActivePrebetActionBG = false;
                    }
                }

                Controller.PlayerAct(act, seatNo, amount);

            }
        }

        /// <summary>
        /// Reply to g_betturn. Removes the previous turn marker before assigning the turn to the
        /// given seat with 0 as the second argument.
        /// </summary>
        private void OnBetTurn(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(
                    string.Empty,
                    errorMessage,
                    UIMessageDialogActionStyle.Ok);
                return;
            }

            int seatNo = data.GetUnstableNumberInt32("seatNo");
            string userId = data.GetUtfString("userId");

            Controller.ClearCurrentTurn();
            Controller.MakeTurn(seatNo, 0);
        }

        /// <summary>
        /// Reply to g_makepot. Rebuilds the pot display from the server's full pot list through
        /// MakeMultiplePot.
        /// </summary>
        private void OnMakePot(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty,
                    errorMessage,
                    UIMessageDialogActionStyle.Ok);
                return;
            }

            int[] pots = data.GetIntArray("pots");
            MakeMultiplePot(pots);
        }

        /// <summary>
        /// Reply to g_dealtcard. Animates the deal to every listed seat and then reveals each
        /// seat's cards. The street name sets how many cards each seat receives.
        /// </summary>
        private void OnDealCards(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(
                    string.Empty,
                    errorMessage,
                    UIMessageDialogActionStyle.Ok);
                return;
            }

            ISFSArray players = data.GetSFSArray("players");
            string state = data.GetUtfString("state");
            
            int count = 0;
            List<int> playersIn = new List<int>();
            for (int i = 0; i < players.Size(); i++)
            {                
                ISFSObject userInfo = players.GetSFSObject(i);
                int seatNo = userInfo.GetUnstableNumberInt32("seatNo");               
                playersIn.Add(seatNo);
            }

            // THIRD_STREET deals 3 cards to each listed seat; any other state, or a missing state,
            // deals 1.
            switch (state)
            {
                case "THIRD_STREET":
                    count = 3;
                    break;
                default:
                    count = 1;
                    break;
            }

            Controller.DistributeHoleCardsSFS2X(count, playersIn.ToArray(), false);

            // After each deal the pre-bet controls are refreshed with the local player's chips.
            Controller.View.UpdatePrebetAction(0, Controller.Model.MeChips, true);

            // Reveal pass after the deal animation. Each player entry must carry a cards array
            // here, because ConvertCardFromCodes reads its Length.
            for (int i = 0; i < players.Size(); i++)
            {
                ISFSObject userInfo = players.GetSFSObject(i);

                string userId = userInfo.GetUtfString("userId");
                int seatNo = userInfo.GetUnstableNumberInt32("seatNo");

                int[] cards = userInfo.GetIntArray("cards");
                Controller.ShowCardsYield(seatNo, ConvertCardFromCodes(cards));
            }
        }

        /// <summary>
        /// Reply to g_dealhole. Shows the decoded hole cards for the local player's seat.
        /// </summary>
        private void OnDealHole(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(
                    string.Empty,
                    errorMessage,
                    UIMessageDialogActionStyle.Ok);
                return;
            }

            int seatNo = data.GetUnstableNumberInt32("seatNo");
            int[] cards = data.GetIntArray("cards");     
            Dictionary<int, STCardData[]> playerCards = new Dictionary<int, STCardData[]>();
            playerCards.Add(seatNo, ConvertCardFromCodes(cards));
            Controller.ShowMeHoleCards(seatNo, ConvertCardFromCodes(cards));

            

        }

        /// <summary>
        /// Reply to g_betoption. Applies the action choices only when the seat exists, is occupied,
        /// belongs to the user in the message (compared ignoring case) and is the local player. Old
        /// options are cleared first.
        /// </summary>
        private void OnBetOption(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(
                    string.Empty,
                    errorMessage,
                    UIMessageDialogActionStyle.Ok);
                return;
            }

            double callAmount = data.GetUnstableNumber("callAmount");
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            string userId = data.GetUtfString("userId");

            DWPokerRazzSeatModel seat = Controller.GetSeatById(seatNo);

            //return if no seat found
            if (seat == null || string.IsNullOrEmpty(userId) || seat.IsEmpty)
            {
                return;
            }

            if (!userId.Equals(seat.userId, StringComparison.CurrentCultureIgnoreCase))
            {
                return;
            }

            if (seat.IsMe)
            {
                Controller.ClearBetOption();
                ISFSArray actions = data.GetSFSArray("actions");

                //Fix in case me is settle and got bet option
                if (Controller.CheckPrebet(callAmount))
                {
                    return;
                }

                // Each server action fills the option slot at its array index, in the order the
                // server sent them.
                for (int i = 0; i < actions.Size(); i++)
                {
                    ISFSObject action = actions.GetSFSObject(i);

                    string act = action.GetUtfString("act");
                    double option = action.GetUnstableNumber("amount");
                    Controller.UpdateBetOption(i, act, option);
                }
            }
        }

        /// <summary>
        /// Reply to g_showdown, covering a single pot given by potId. Each winner is shown either
        /// as a refund, as a win by fold, or as a full showdown with highlighted cards and a log
        /// line. Losers are then revealed, and the game is marked as not running.
        /// </summary>
        public void OnShowDown(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(
                   string.Empty,
                   errorMessage,
                   UIMessageDialogActionStyle.Ok);
                return;
            }

            Controller.ClearPlayerOdds();

            int potId = data.GetUnstableNumberInt32("potId");
            double potAmount = data.GetUnstableNumber("potAmount");
            double betAmount = data.GetUnstableNumber("betAmount");

            ISFSArray winners = data.GetSFSArray("winners");
            ISFSArray losers = data.GetSFSArray("losers");

            Controller.ClearCurrentTurn();

            List<int> playersPot = new List<int>();

            for (int i = 0; i < winners.Count; i++)
            {
                ISFSObject winner = winners.GetSFSObject(i);

                // A winner entry without handType means everyone else folded, so there are no
                // cards to show.
                bool isShowDown = winner.ContainsKey("handType");
                bool isRefund = winner.ContainsKey("isRefunded") && winner.GetBool("isRefunded");

                int seatNo = winner.GetUnstableNumberInt32("seatNo");
                string userId = winner.GetUtfString("user");
                double winAmount = winner.GetUnstableNumber("winAmount");
                double feeAmount = winner.GetUnstableNumber("feeAmount");
                playersPot.Add(seatNo);

                // For a refund the pot is emptied first, then the refunded amount moves back to
                // the seat.
                if (isRefund)
                {
                    Controller.MakePot(potId, 0);
                    Controller.ShowRefundWinner(seatNo, potId, winAmount);
                }
                else if (!isShowDown)//win by fold
                {
                    Controller.ShowDefaultWinner2X(seatNo, winAmount, feeAmount, potId);
                }
                else
                {
                    int[] cards = winner.GetIntArray("cards");
                    int cardType = winner.GetUnstableNumberInt32("handType");
                    string cardName = winner.GetUtfString("handName");
                    int[] cardUsed = winner.GetIntArray("handUsed");
                    // handResult holds the ranked cards; those, not the hole cards, drive the rank
                    // banner, highlights and log text.
                    int[] cardResult = winner.GetIntArray("handResult");

                    Controller.ShowWinner2X(potId, seatNo, potAmount, winAmount, feeAmount, ConvertCardFromCodes(cards));
                    Controller.ShowCardRankWinner(cardType, ConvertCardFromCodes(cardResult));

                    STCardData[] cardResultData = ConvertCardFromCodes(cardResult);
                    Controller.HighlightCommunityCards(cardResultData);
                    Controller.HighlightWinnerCards(seatNo, cardResultData);
                    Controller.UpperPlayerCardsUse(seatNo, cardResultData);

                    // Builds the card text for the log: each handResult card string is followed by
                    // a space, and the whole text is wrapped in brackets, giving "(c1 c2 c3 )".
                    string cards2X = string.Empty;
                    foreach (var card in cardResultData)
                    {
                        cards2X += DW.Utils.ConvertSTCardDataToString(card) + " ";
                    }

                    DWPokerRazzSeatModel seat = Controller.GetSeatById(seatNo);
                    // The hand name comes from the view's rank lookup and is then localized; the
                    // server's handName is not used for the log.
                    DWPokerRazzCardProgressView.CardRankResult rank = Controller.View.GetCardRank(cardType, ConvertCardFromCodes(cardResult));
                    string handName = DWLocalizationManager.GetString(rank.name);

                    // The fee part appears, in color and brackets, only when the fee is greater
                    // than zero.
                    string feeString = feeAmount > 0 ? string.Format("<color=#FBFD43FF>({0})</color>", DWUtils.ConvertToCurrencyWithoutFloating(feeAmount)) : "";

                    if (!string.IsNullOrEmpty(cards2X))
                        cards2X = string.Format("({0})", cards2X);

                    // Log line layout: localized LOG_WIN, the win amount as an unformatted double,
                    // the fee, the hand name and the card text, separated by spaces.
                    Controller.View.LogView.AddUserLog(seatNo, seat.userName, string.Format("{0} {1} {2} {3} {4}",
                        DWLocalizationManager.GetString("LOG_WIN"),
                        winAmount,
                        feeString,
                        handName,
                        cards2X));
                }
            }

            // A seat that already appears among this pot's winners is not shown again as a loser.
            for (int i = 0; i < losers.Count; i++)
            {
                ISFSObject loser = losers.GetSFSObject(i);

                int seatNo = loser.GetUnstableNumberInt32("seatNo");

                if (playersPot.Contains(seatNo))
                    continue;

                string userId = loser.GetUtfString("user");
                int[] cards = loser.GetIntArray("cards");
                int[] cardResult = loser.GetIntArray("handResult");

                STCardData[] cardResultData = ConvertCardFromCodes(cardResult);

                Controller.ShowLoser(seatNo, ConvertCardFromCodes(cards));

                Controller.UpperPlayerCardsUse(seatNo, cardResultData);

            }
            // Showdown ends the hand on the client: pre-bet background off and IsGameRunning
            // false.
            Controller.View.ActivePrebetActionBG = false;

            Controller.Model.IsGameRunning = false;

        }

        /// <summary>
        /// Watchdog for leaving the table. While IsExitToLobbyRunning stays true it checks once per
        /// frame. OnUserLeaveRoom clears the flag when the leave event arrives. If RQ_TIME_OUT
        /// seconds of fixedTime pass first, the watchdog clears the flag itself and sends the
        /// player to the lobby. If the flag is already false at start, the coroutine ends after one
        /// frame.
        /// </summary>
        IEnumerator _RequestExitToLobby()
        {
            m_timeOutAt = Time.fixedTime + RQ_TIME_OUT;

            while (Controller.IsExitToLobbyRunning)
            {
                if (Time.fixedTime > m_timeOutAt)
                {
                    m_timeOutAt = 0;
                    Controller.IsExitToLobbyRunning = false;
                    Controller.GoToLobby();
                    yield break;
                }

                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Without a connection it goes straight to the lobby. Otherwise it starts the watchdog and
        /// leaves the current room, and the leave event or the timeout finishes the move.
        /// </summary>
        public void GoToLobby()
        {
            if (!Connector.IsConnected)
            {
                Controller.GoToLobby();
                return;
            }

            // The coroutine runs on the DWSceneManager singleton rather than on this object.
            Singleton<DWSceneManager>.Instance.StartCoroutine(_RequestExitToLobby());
            Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
            return;
        }

        /// <summary>
        /// The amount is converted with Convert.ToInt32, which rounds to the nearest even on a tie:
        /// 2.5 is sent as 2, 3.5 as 4. A value outside the int range throws OverflowException. The
        /// top-up, seat and quick buy-in sends convert the same way.
        /// </summary>
        public void SendBuyJackpot(double amount)
        {
            ISFSObject data = new SFSObject();
            data.Append("isBuy", true);
            data.Append("amount", Convert.ToInt32(amount));

            Send(SmartFox2XRequest.Create("g_buyjackpot", data));
        }


        /// <summary>
        /// Cancels a jackpot purchase using the same command, with isBuy false and amount 0.
        /// </summary>
        public void SendUnBuyJackpot()
        {
            ISFSObject data = new SFSObject();
            data.Append("isBuy", false);
            data.Append("amount", 0);

            Send(SmartFox2XRequest.Create("g_buyjackpot", data));
        }

        public void SendStandUp()
        {
            Send(SmartFox2XRequest.Create("g_standup"));
        }

        /// <summary>
        /// Each action send below posts g_act with a single act string and no amount. The server's
        /// reply and the action broadcasts return through OnAct.
        /// </summary>
        public void SendCheck()
        {
            ISFSObject data = new SFSObject();
            data.Append("act", "check");
            Send(SmartFox2XRequest.Create("g_act", data));
        }

        public void SendCall()
        {
            ISFSObject data = new SFSObject();
            data.Append("act", "call");
            Send(SmartFox2XRequest.Create("g_act", data));
        }

        public void SendBet()
        {
            ISFSObject data = new SFSObject();
            data.Append("act", "bet");
            Send(SmartFox2XRequest.Create("g_act", data));
        }

        public void SendRaise()
        {
            ISFSObject data = new SFSObject();
            data.Append("act", "raise");
            Send(SmartFox2XRequest.Create("g_act", data));
        }

        public void SendAllIn()
        {
            ISFSObject data = new SFSObject();
            data.Append("act", "allin");
            Send(SmartFox2XRequest.Create("g_act", data));
        }

        public void SendFold()
        {
            ISFSObject data = new SFSObject();
            data.Append("act", "fold");
            Send(SmartFox2XRequest.Create("g_act", data));
        }


        /// <summary>
        /// Razz-specific actions: bring-in and complete use the same g_act command as the others.
        /// </summary>
        public void Send_BRING_IN()
        {
            ISFSObject data = new SFSObject();
            data.Append("act", "bringin");
            Send(SmartFox2XRequest.Create("g_act", data));
        }

        public void Send_COMPLETE()
        {
            ISFSObject data = new SFSObject();
            data.Append("act", "complete");
            Send(SmartFox2XRequest.Create("g_act", data));
        }

        public void SendTopUp(double _money)
        {
            ISFSObject data = new SFSObject();
            data.Append("buyIn", Convert.ToInt32(_money));
            Send(SmartFox2XRequest.Create("g_topup", data));
        }

        /// <summary>
        /// Requests a balance refresh only while the controller is waiting on a seat request.
        /// </summary>
        public void SendCheckBalance()
        {
            if (this.Controller.IsRequestingSeat)
            {
                SendGetBalance();
            }
        }

        private void OnBuyJackpot(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
        }

        /// <summary>
        /// Reply to g_buyjackpotsuccess. On success the purchased amount is applied. On failure it
        /// looks up the price of the selected option to put in the message, using BuyJackpotId as a
        /// 1-based index; for example, id 2 reads buyJackPotPrice[1]. The controller is then told
        /// the purchase failed.
        /// </summary>
        private void OnBuyJackpotSuccess(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode == 0)
            {
                double amount = data.GetUnstableNumber("amount");
                Controller.OnBuyJackpot(true, amount);
            }
            else
            {
                UIManage.IsLoadingModelVisible = false;
                //Failed Infomation
                double feeTofail = 0;
                int currBuy = Controller.View.BuyJackpotId;
                bool canBuy = Controller.View.IsBuyJackpot;
                // The dialog is skipped when no purchase is selected, when the price list is null,
                // or when the id is greater than the list length.
                if (canBuy && Controller.Model.buyJackPotPrice != null && !(currBuy > Controller.Model.buyJackPotPrice.Length))
                {
                    feeTofail = Controller.Model.buyJackPotPrice[currBuy - 1];

                    UIManage.ShowMessageDialog("Infomation",
                       string.Format(DWLocalizationManager.GetString("fail_jp"), feeTofail),
                    UIMessageDialogActionStyle.Ok);

                }
                // Runs on every failure, whether or not a dialog was shown.
                Controller.OnBuyJackpot(false, 0);
            }
        }

        /// <summary>
        /// Reply to g_winjackpot. Announces a jackpot winner with seat -1. A missing user becomes
        /// an empty name because of the concatenation before ToUpper.
        /// </summary>
        private void OnGlobalJackpotWinner(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty,
                    errorMessage,
                    UIMessageDialogActionStyle.Ok);
                return;
            }

            int prizeType = data.GetUnstableNumberInt32("prizeType");
            string prizeName = data.GetUtfString("prizeName");
            string username = (data.GetUtfString("user") + string.Empty).ToUpper();
            double jackpot = data.GetUnstableNumber("jackpot");

            Controller.ShowJackPotWinner(-1, username, jackpot, prizeName);
        }

        /// <summary>
        /// Reply to g_updateglobaljackpot; pushes the new global jackpot total to the controller.
        /// </summary>
        private void OnGlobalJackpotUpdate(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty,
                    errorMessage,
                    UIMessageDialogActionStyle.Ok);
                return;
            }

            double globalJackpot = data.GetUnstableNumber("globalJackpot");
            Controller.UpdateGlobalJackpot(globalJackpot);
        }

        /// <summary>
        /// Reply to g_chat, handled without reading errorCode. Only seatNo and message reach the
        /// view.
        /// </summary>
        public void OnChatMessage(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            int seatNo = data.GetUnstableNumberInt32("seatNo");
            string userId = data.GetUtfString("userId");
            string username = data.GetUtfString("nickName");
            string message = data.GetUtfString("message");

            Controller.ShowChatMessage(seatNo, message);

        }

        /// <summary>
        /// Reply to g_runningtext; shows the scrolling text with no error check.
        /// </summary>
        private void OnRunningText(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            string runningText = data.GetUtfString("runningText");
            Controller.ShowRunningText(runningText);
        }

        /// <summary>
        /// The emoji string is split on underscores into a name and a number. For example, "cat_3"
        /// gives "cat" and "3", and "a_b_c" gives "a" and "b". A string without an underscore
        /// throws IndexOutOfRangeException on the second part.
        /// </summary>
        private void OnEmoticon(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            string emo = data.GetUtfString("emo");
            string emoName = emo.Split('_')[0];
            string emoNo = emo.Split('_')[1];

            int seatNo = data.GetUnstableNumberInt32("seatNo");

            Controller.ShowSticker(seatNo, emoName, emoNo);
        }

        /// <summary>
        /// Reply to g_finishgame. Only triggers a screenshot capture with argument 0; the payload
        /// is not used.
        /// </summary>
        private void OnGameFinish(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            Controller.CaptureScreenShot(0);
        }

        /// <summary>
        /// Reply to g_askquickbuyin; on code 0 the controller starts its quick buy-in flow.
        /// </summary>
        private void OnAskQuickBuy(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            if (errorCode == 0)
            {
                Controller.RequestQuickBuyIn();
            }
        }
        

        /// <summary>
        /// Reply to g_winodds. Sets draw, lose and win odds for each listed seat; seats are found
        /// by seatNo and the user id is not used.
        /// </summary>
        private void OnWinOdds(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            ISFSArray players = data.GetSFSArray("players");

            for (int i = 0; i < players.Size(); i++)
            {
                ISFSObject player = players.GetSFSObject(i);

                string playerId = player.GetUtfString("userId");
                int enterSeatId = player.GetUnstableNumberInt32("seatNo");
                double drawOdds = player.GetUnstableNumber("drawOdds");
                double loseOdds = player.GetUnstableNumber("loseOdds");
                double winOdds = player.GetUnstableNumber("winOdds");
                Controller.SetPlayerWinOdds(enterSeatId, drawOdds, loseOdds, winOdds, true);
            }
        }

        /// <summary>
        /// Reply to g_preferences. The owned frame ids are nested under preferences.frame, while
        /// usedFrameId is read from the top-level data object.
        /// </summary>
        private void OnAvaFrame(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            ISFSObject preferences = data.GetSFSObject("preferences");
            int[] frames = preferences.GetIntArray("frame");
            int usedFrameId = data.GetUnstableNumberInt32("usedFrameId");
            Controller.OnLoadAvaFrame(frames, usedFrameId);
        }

        /// <summary>
        /// Reply to g_useframe. Finds the user's seat by id and changes that seat's avatar frame; a
        /// negative seat number means the user is not seated, and the message is ignored.
        /// </summary>
        private void OnUseFrame(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            string userId = data.GetUtfString("userId");
            int frameId = data.GetUnstableNumberInt32("frameId");
            int seatNo = Controller.GetSeatNoByUserId(userId);
            if (seatNo >= 0)
            {
                DWPokerRazzSeatModel seatModel = Controller.GetSeatById(seatNo);
                seatModel.PlayerView.SetAvatarFrame(frameId);
            }
        }

        #region Network Command
        /// <summary>
        /// Requests the balance with an empty payload; OnBalanceUpdate handles the reply.
        /// </summary>
        public void SendGetBalance()
        {
            Send(SmartFox2XRequest.Create("g_balance", new SFSObject()));
        }

        /// <summary>
        /// Requests the seat with a buy-in rounded to int; OnTakeSeat handles the reply.
        /// </summary>
        public void SendTakeSeat(int seatNo, double buyIn)
        {
            ISFSObject data = new SFSObject();
            data.Append("seatNo", seatNo);
            data.Append("buyIn", Convert.ToInt32(buyIn));

            Send(SmartFox2XRequest.Create("g_sit", data));
        }

        public void SendChat(string message)
        {
            ISFSObject data = new SFSObject();
            data.Append("message", message);

            Send(SmartFox2XRequest.Create("g_chat", data));
        }

        /// <summary>
        /// Sends g_quickbuyin with the buy-in rounded to int.
        /// </summary>
        public void SendQuickBuyIn(double amount)
        {
            ISFSObject data = new SFSObject();
            data.Append("buyIn", Convert.ToInt32(amount));
            Send(SmartFox2XRequest.Create("g_quickbuyin", data));
        }

        /// <summary>
        /// The emoji string is sent unchanged and should match the name_number form that OnEmoticon
        /// splits.
        /// </summary>
        public void SendEmo(string emo)
        {
            ISFSObject data = new SFSObject();
            data.Append("emo", emo);

            Send(SmartFox2XRequest.Create("g_emoji", data));
        }
        #endregion

        #region function

        /// <summary>
        /// Maps act codes from g_act replies: 1 Ante, 2 BRING_IN, 3 COMPLETE, 4 Check, 5 Call, 6
        /// Bet, 7 Raise, 8 AllIn, 9 Fold. Any other value becomes None.
        /// </summary>
        public static DWPokerRazzSeatModel.StatusEnum GetPlayerStatus(int state)
        {
            switch (state)
            {
                case 1:
                    return DWPokerRazzSeatModel.StatusEnum.Ante;
                case 2:
                    return DWPokerRazzSeatModel.StatusEnum.BRING_IN;
                case 3:
                    return DWPokerRazzSeatModel.StatusEnum.COMPLETE;
                case 4:
                    return DWPokerRazzSeatModel.StatusEnum.Check;
                case 5:
                    return DWPokerRazzSeatModel.StatusEnum.Call;
                case 6:
                    return DWPokerRazzSeatModel.StatusEnum.Bet;
                case 7:
                    return DWPokerRazzSeatModel.StatusEnum.Raise;
                case 8:
                    return DWPokerRazzSeatModel.StatusEnum.AllIn;
                case 9:
                    return DWPokerRazzSeatModel.StatusEnum.Fold;
                default:
                    return DWPokerRazzSeatModel.StatusEnum.None;
            }
        }

        /// <summary>
        /// Uses a separate code table from GetPlayerStatus: here 3 means Call, while there it means
        /// COMPLETE. Any unknown code falls back to Check rather than None.
        /// </summary>
        public static DWPokerRazzSeatModel.StatusEnum GetActOption(int state)
        {
            switch (state)
            {
                case 1:
                    return DWPokerRazzSeatModel.StatusEnum.Check;
                case 2:
                    return DWPokerRazzSeatModel.StatusEnum.Bet;
                case 3:
                    return DWPokerRazzSeatModel.StatusEnum.Call;
                case 4:
                    return DWPokerRazzSeatModel.StatusEnum.Raise;
                case 5:
                    return DWPokerRazzSeatModel.StatusEnum.AllIn;
                default:
                    return DWPokerRazzSeatModel.StatusEnum.Check;
            }
        }

        /// <summary>
        /// Decodes a card as suit × 100000 + rank. For example, 300012 gives rank 12 (Queen) and
        /// suit 3 (Heart). Code 0 means no card and returns null. Rank 1 and rank 14 both mean Ace.
        /// Any other rank or suit logs a warning and returns null.
        /// </summary>
        private static STCardData ConvertCardFromCode(int code)
        {
            if (code == 0)
                return null;

            int rankCode = -1;
            int suitCode = -1;

            bool isError = false;

            // The remainder gives the rank part and the integer division the suit part.
            rankCode = code % 100000;
            suitCode = (int)(code / 100000);

            STCardRank rank = STCardRank.Ace;
            STCardSuit suit = STCardSuit.Club;

            switch (rankCode)
            {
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
                    DW.WarnFormat("Failed rankCode {0} of {1}", rankCode, code);
                    isError = true;
                    break;
            }

            switch (suitCode)
            {
                case 1:
                    suit = STCardSuit.Spade;
                    break;
                case 2:
                    suit = STCardSuit.Club;
                    break;
                case 3:
                    suit = STCardSuit.Heart;
                    break;
                case 4:
                    suit = STCardSuit.Diamond;
                    break;
                default:
                    DW.WarnFormat("Failed suit {0} of {1}", suitCode, code);
                    isError = true;
                    break;
            }

            if (isError)
                return null;

            return new STCardData
            {
                rank = rank,
                suit = suit
            };
        }

        /// <summary>
        /// Returns an array of the same length and order as the input, with nulls where a code was
        /// 0 or invalid. A null input array throws when Length is read.
        /// </summary>
        private static STCardData[] ConvertCardFromCodes(int[] code)
        {
            STCardData[] cardList = new STCardData[code.Length];

            for (int i = 0; i < code.Length; i++)
            {
                cardList[i] = ConvertCardFromCode(code[i]);
            }

            return cardList;
        }
        #endregion

        /// <summary>
        /// Reply to g_getroomlist. Passes the room list array to the table list view; errors show
        /// the localized message.
        /// </summary>
        private void OnGetRoomList(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");
            if (errorCode != 0)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage));
                return;
            }

            ISFSArray lstRoom = data.GetSFSArray("listRoom");

            Controller.View.TableListView.OnLoadResource(lstRoom);
        }

        /// <summary>
        /// Reply to joinRoomByTableId after a room change. On success it clears the old table,
        /// requests the new snapshot and hides the table list. On failure it shows the error, and
        /// its OK button returns to the lobby.
        /// </summary>
        public void OnJoinRoomByTableId(ISFSObject sfsObject)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errorMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject data = sfsObject.GetSFSObject("data");

            if (errorCode == 0)
            {
                ClearToChangeRoom();
                SendGetInfo();

                Controller.View.TableListView.Hide();
            }
            else
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok, delegate (UIMessageDialogAction dialogAction)
                {
                    Controller.GoToLobby();
                });
            }
            // Set back in both cases, so a later leave of our own room again leads to the lobby.
            isChangeRoomFlag = false;
            UIManage.HideLoading();

        }

        public void SendGetInfo()
        {
            Send(SmartFox2XRequest.Create("g_getinfo"));
        }
        public void SendLeaveRoom()
        {
            this.Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
        }

        /// <summary>
        /// Joins by table id with an empty password, sending through Connector directly.
        /// </summary>
        public void SendJoinRoomById(int _tableId)
        {
            ISFSObject obj = new SFSObject();
            obj.Append("tableId", _tableId);
            obj.Append("pw", string.Empty);
            this.Connector.Send(SmartFox2XRequest.Create("joinRoomByTableId", obj));
        }


        /// <summary>
        /// Starts a table change: shows loading and sets isChangeRoomFlag before leaving, so the
        /// room-leave event does not send the player to the lobby.
        /// </summary>
        public void SendChangeRoomById(int _tableId)
        {
            UIManage.ShowLoading(false);
            isChangeRoomFlag = true;
            Singleton<DWSceneManager>.Instance.StartCoroutine(IEChangeRoom(_tableId));
        }

        /// <summary>
        /// Leaves the current room and waits one second of scaled time before the join request. The
        /// reply to the join is handled by OnJoinRoomByTableId.
        /// </summary>
        IEnumerator IEChangeRoom(int _tableId)
        {
            SendLeaveRoom();
            yield return new WaitForSeconds(1);
            SendJoinRoomById(_tableId);
        }

        /// <summary>
        /// Requests the table list; OnGetRoomList passes the result to the table list view.
        /// </summary>
        public void SendRequestListRoom()
        {
            ISFSObject sfsObject = new SFSObject();
            Send(SmartFox2XRequest.Create("g_getroomlist", sfsObject));
        }

        /// <summary>
        /// Asks the server to apply a frame; the g_useframe broadcast updates the seat in
        /// OnUseFrame.
        /// </summary>
        public void SendSetAvaFrame(int _frameId)
        {
            ISFSObject sfsObject = new SFSObject();
            sfsObject.Append("frameId", _frameId);
            Send(SmartFox2XRequest.Create("g_useframe", sfsObject));
        }
    }
}
