namespace Valvanix.Controller.Games.CemeKeliling.Network
{
#if UNITY_EDITOR || ENABLE_MONO

    using System;
    using System.Collections.Generic;
    using CodeLib;
    using CodeLib.Controller.Games.CK;
    using CodeLib.Controller.Games.CK.Model;
    using CodeLib.Controller.Games.CK.View;
    using static Frameworks.Casino.DominoCard;
    using DG.Tweening;
    using Valvanix.Games.CK.Network;
    using Valvanix.Manager;
    using Sfs2X.Entities;
    using Sfs2X.Entities.Data;
    using Sfs2X.Requests;
    using Ralnerex.UI;
    using UnityEngine;
    using SmartFox;
    using SmartFox.V2X;

    public class DWKelilingGameNetworkSFS2X : SmartFoxController, DWCKControllerInterface
    {
        public CCCKApplication Controller;

        public DWCKModel Model { get { return this.Controller.Model; } }
        public DWCKView View { get { return this.Controller.View; } }

        public DWKelilingGameNetworkSFS2X(CCCKApplication controller) : base(SFSInterface.SFS2X) {
            this.Controller = controller;
            this.SubscribeEvents(this.Connector);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            this.UnSubscribeEvents(this.Connector);
        }

        protected override void SubscribeEvents(SmartfoxConnector connector)
        {
            if (!this.IsValid) return; 
            this.Connector.On2XExtensionResponse += OnExtensionResponse;
            this.Connector.OnConnectionLost += OnConnectionLost;
            this.Connector.OnUserLeaveRoom += OnUserLeaveRoom;
            this.Connector.OnModeratorMessage += OnModeratorMessage;
        }

        protected override void UnSubscribeEvents(SmartfoxConnector connector)
        {
            if (!this.IsValid) return;
            this.Connector.On2XExtensionResponse -= OnExtensionResponse;
            this.Connector.OnConnectionLost -= OnConnectionLost;
            this.Connector.OnUserLeaveRoom -= OnUserLeaveRoom;
            this.Connector.OnModeratorMessage -= OnModeratorMessage;
        }

        protected void OnConnectionLost(string reason) {
            if (!this.IsValid) return;

            DW.Log(string.Format("OnConnectionLost: reason={0}", reason));

            UIManage.HideInlineLoading();
            UIManage.IsLoadingModelVisible = false;
            UIManage.ShowMessageDialog(
                string.Empty,
                DWLocalizationManager.GetString(this.Controller.Model.IsMaintaining ? "game_maintenance" : "messdc"),
                UIMessageDialogActionStyle.Ok,
                (dialogAction) => {
                    this.Controller.ExitToLobbyScene();
                });
        }

        protected void OnUserLeaveRoom(int roomId, string user, bool isMe) {

            if (!this.IsValid) return;

            DW.Log(string.Format("OnUserLeaveRoom: cmd={0}, data={1}", user, isMe));

            if (isMe)
            {
                this.Controller.ExitToLobbyScene();
            }
        }

        protected void OnModeratorMessage(string message, string user, object data)
        {
            if (!this.IsValid) return;

            DW.Log(string.Format("OnModeratorMessage: message={0}", message));

            if (message.Contains("MAINTENANCE"))
            {
                this.Controller.Model.IsMaintaining = true;
            }
        }

        private void OnExtensionResponse(string cmd, SFSRoom room, SFSObject data, long packetId)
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

                case "g_startbet":
                    OnStartBet(data);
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
                    OnBuyJackpotSuccess(data);
                    break;

                case "g_dealerbuyjackpotsuccess":
                    OnDealerBuyJackpotSuccess(data);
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
            }
        }

        #region on exention response event

        private void OnGetInfo(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                string nowTime = sfodata.GetUtfString("now");
                string tableName = sfodata.GetUtfString("tableName");
                int minBuy = (int)sfodata.GetUnstableNumber("minBuy");
                int maxBuy = (int)sfodata.GetUnstableNumber("maxBuy");
                int minBet = (int)sfodata.GetUnstableNumber("minBet");
                int balance = (int)DWGlobal.Instance.CurrencyInfo.Balance;
                int round = sfodata.GetUnstableNumberInt32("round");
                int gameNo = sfodata.GetUnstableNumberInt32("gameNo");
                int timeLeftForBet = sfodata.GetUnstableNumberInt32("betTime");
                int maxPlayer = sfodata.GetUnstableNumberInt32("maxPlayer");
                int dealer = sfodata.GetUnstableNumberInt32("dealer");
                int[] arrChipList = sfodata.GetArrayInt32("chipList");
                bool isChatEnabled = sfodata.GetBool("chatEnabled");

                var tableInfo = string.Format("{0}\n<color=yellow>{1}/{2}</color>", tableName.ToUpper(),
                    DWUtils.Convert2UnitMoney(minBuy, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                    DWUtils.Convert2UnitMoney(maxBuy, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"));
                
                // update info user
                this.Controller.OnUserInfo(DWGlobal.Instance.UserId, DWGlobal.Instance.CurrencyInfo.Balance);
                // update info table
                this.Controller.OnTableInfo(tableInfo, minBet, balance, minBuy, maxBuy, maxPlayer);
                this.Controller.SetLogReriode(string.Format("P:{0}", gameNo));
                // update dealer
                this.Controller.OnDealerInfo(dealer);
                // Init chip list change layout
                this.Controller.OnChangeLayout();
                // ============ update player list ==============
                ISFSArray arrayPlayer = sfodata.GetSFSArray("players");
                for (int i = 0; i < arrayPlayer.Count; i++)
                {
                    ISFSObject playerData = arrayPlayer.GetSFSObject(i);
                    string id = playerData.GetUtfString("userId");
                    string avatar = playerData.GetUtfString("avatar");
                    string nickName = playerData.GetUtfString("nickName");
                    double buyIn = playerData.GetUnstableNumber("buyIn");
                    double Jp = playerData.GetUnstableNumber("buyJackpot");
                    int vip = playerData.GetUnstableNumberInt32("vip");
                    int state = playerData.GetUnstableNumberInt32("state");
                    int seatNo = playerData.GetUnstableNumberInt32("seatNo");
                    int giftId = playerData.GetUnstableNumberInt32("giftId");
                    int betAmount = playerData.GetUnstableNumberInt32("betAmount");
                    // state player (state bet)
                    int[] arrayCards = playerData.GetArrayInt32("cards");

                    this.Controller.Sit(id, seatNo, buyIn);
                }
                // ================================================
                // ================ update jackpot pay info =======

                ISFSObject jpPrize = sfodata.GetSFSObject("jackpotPrizeList");
                double jpPrize1 = jpPrize.GetUnstableNumber("prize1");
                double jpPrize2 = jpPrize.GetUnstableNumber("prize2");
                double jpPrize3 = jpPrize.GetUnstableNumber("prize3");
                double[] arrJpPrize = { jpPrize1, jpPrize2, jpPrize3 };
                ISFSObject jpPayout = sfodata.GetSFSObject("jackpotPayout");
                int jp1 = (int)jpPayout.GetUnstableNumber("jpPureSmall");
                int jp2 = (int)jpPayout.GetUnstableNumber("jpPureLarge");
                int jp3 = (int)jpPayout.GetUnstableNumber("jpDouble");
                int jp4 = (int)jpPayout.GetUnstableNumber("jpSixValvanix");
                int[] arrJpPayout = { jp4, jp3, jp2, jp1 };
                this.Controller.View.UpdateJackPotInfo(arrJpPayout);
                this.Controller.UpdateBuyJackpotPrice(arrJpPrize);
                Controller.CheckedDrawCards();
                // ================================================
                UIManage.IsLoadingModelVisible = false;
            }
        }

        private void OnUpdateBuyIn(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                string userId = sfodata.GetUtfString("user");
                int seatNo = sfodata.GetUnstableNumberInt32("seatNo");
                double buyIn = sfodata.GetUnstableNumber("buyIn");
            }
        }

        private void OnUpdateBalance(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                double balance = sfodata.GetUnstableNumber("balance");

                this.Controller.View.UpdateBalance(balance);
                this.Controller.Model.UpdateBalance(balance);

                var meSeatNo = this.Controller.Model.MeSeatNo;

                if (meSeatNo != -1)
                {
                    var seatModel = this.Controller.Model.seatsModel[meSeatNo];
                    var playerView = this.Controller.View.Players[meSeatNo];

                    seatModel.UpdateBalance(balance);
                    playerView.UpdateBalance(balance);
                }
            }
        }

        private void OnDealerButtonChange(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                int dealer = sfodata.GetUnstableNumberInt32("dealer");
                this.Controller.OnDealerInfo(dealer);
            }
        }

        private void OnStartBet(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                int time = (int)sfodata.GetUnstableNumberInt64("time"); // timer
                // start timer
                this.Controller.SetTimer(time, true);
                // show button bet
                this.Controller.OnStartBet();
            }
        }

        private void OnStartGame(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                int gameNo = sfodata.GetUnstableNumberInt32("gameNo");
                int time = (int)sfodata.GetUnstableNumberInt64("time"); // timer
                // hide button bet
                this.Controller.OnStopBet();
                this.Controller.OnDrawCard();
                this.Controller.SetTimer(time, true);
                this.Controller.ClearCaptureCoroutine();
                this.Controller.SetLogReriode(string.Format("P:{0}", gameNo));
            }
        }

        private void OnShowDown(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                this.Controller.View.ShowMyCard(false);

                ISFSArray winners = sfodata.GetSFSArray("winners");
                for (int i = 0; i < winners.Count; i++)
                {
                    ISFSObject win = winners.GetSFSObject(i);

                    string userId = win.GetUtfString("user");
                    int seatNo = win.GetUnstableNumberInt32("seatNo");
                    double winAmount = win.GetUnstableNumber("winAmount");
                    int[] cards = win.GetArrayInt32("cards");


                    int pointCard = 0;
                    this.Controller.OnClearListCards(seatNo); // clear list
                    for (int j = 0; j < cards.Length; j++)
                    {
                        var cardInfo = ConvertCardCode(cards[j]);
                        this.Controller.OnListCards(seatNo, cardInfo);
                        pointCard = (pointCard + CardValue(cards[j])) % 10;
                    }
                    this.Controller.OnOpenCard(seatNo, pointCard);

                    // update balance seat
                    var playerView = View.Players[seatNo];
                    var playerSeat = Model.seatsModel[seatNo];
                    var tempBalance = playerSeat.balance + winAmount;
                    playerSeat.UpdateBalance(tempBalance);
                    playerView.UpdateBalance(tempBalance);
                    // check my seat no
                    if (playerSeat.IsMe) // update bal me
                    {
                        Model.UpdateBalance(tempBalance);
                        View.UpdateBalance(tempBalance);
                    }
                }

                ISFSArray losers = sfodata.GetSFSArray("losers");
                for (int i = 0; i < losers.Count; i++)
                {
                    ISFSObject loser = losers.GetSFSObject(i);

                    string userId = loser.GetUtfString("user");
                    int seatNo = loser.GetUnstableNumberInt32("seatNo");
                    double loseAmount = loser.GetUnstableNumber("loseAmount");
                    int[] cards = loser.GetArrayInt32("cards");

                    int pointCard = 0;
                    this.Controller.OnClearListCards(seatNo); // clear list
                    for (int j = 0; j < cards.Length; j++)
                    {
                        var cardInfo = ConvertCardCode(cards[j]);
                        this.Controller.OnListCards(seatNo, cardInfo);
                        pointCard = (pointCard + CardValue(cards[j])) % 10;
                    }
                    this.Controller.OnOpenCard(seatNo, pointCard);

                    // update balance seat
                    var playerView = View.Players[seatNo];
                    var playerSeat = Model.seatsModel[seatNo];
                    var tempBalance = playerSeat.balance + loseAmount;
                    playerSeat.UpdateBalance(tempBalance);
                    playerView.UpdateBalance(tempBalance);
                    // check my seat no
                    if (playerSeat.IsMe) // update bal me
                    {
                        Model.UpdateBalance(tempBalance);
                        View.UpdateBalance(tempBalance);
                    }
                }

                ISFSObject dealerInfo = sfodata.GetSFSObject("dealer");
                if(dealerInfo != null)
                {
                    string userId = dealerInfo.GetUtfString("user");
                    int seatNo = dealerInfo.GetUnstableNumberInt32("seatNo");
                    double winLoseAmount = dealerInfo.GetUnstableNumber("winLoseAmount");
                    int[] cards = dealerInfo.GetArrayInt32("cards");

                    int pointCard = 0;
                    this.Controller.OnClearListCards(seatNo); // clear list
                    for (int j = 0; j < cards.Length; j++)
                    {
                        var cardInfo = ConvertCardCode(cards[j]);
                        this.Controller.OnListCards(seatNo, cardInfo);
                        pointCard = (pointCard + CardValue(cards[j])) % 10;
                    }
                    this.Controller.OnOpenCard(seatNo, pointCard);

                    // update balance seat
                    var playerView = View.Players[seatNo];
                    var playerSeat = Model.seatsModel[seatNo];
                    var tempBalance = playerSeat.balance + winLoseAmount;
                    playerSeat.UpdateBalance(tempBalance);
                    playerView.UpdateBalance(tempBalance);
                    // check my seat no
                    if (playerSeat.IsMe) // update bal me
                    {
                        Model.UpdateBalance(tempBalance);
                        View.UpdateBalance(tempBalance);
                    }
                }
            }
        }

        private void OnClearGame(SFSObject sfsObject) {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                this.Controller.OnClearGame();
            }
        }

        private void OnDealHole(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                // draw cards 
                ISFSArray players = sfodata.GetSFSArray("players");
                for (int i = 0; i < players.Count; i++)
                {
                    ISFSObject playerData = players.GetSFSObject(i);
                    int seatNo = playerData.GetUnstableNumberInt32("seatNo");
                    string userId = playerData.GetUtfString("userId");
                    int[] arrCard = playerData.GetArrayInt32("cards");
                    foreach (int card in arrCard)
                    {
                        this.Controller.OnListCards(seatNo, ConvertCardCode(card));
                    }
                }
                this.Controller.OnShowMyCard();
            }
        }

        private void OnUpdateGameNo(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                int gameNo = sfodata.GetUnstableNumberInt32("gameNo");
                this.Controller.SetLogReriode(string.Format("P:{0}", gameNo));
            }
        }

        private void OnTakeSit(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty,
                    DWLocalizationManager.GetString(errMessage),
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                string userId = sfodata.GetUtfString("userId");
                string nickName = sfodata.GetUtfString("nickName");
                string avatar = sfodata.GetUtfString("avatar");
                int seatNo = sfodata.GetUnstableNumberInt32("seatNo");
                int betAmount = sfodata.GetUnstableNumberInt32("betAmount");
                int giftId = sfodata.GetUnstableNumberInt32("giftId");
                int vip = sfodata.GetUnstableNumberInt32("vip");
                int state = sfodata.GetUnstableNumberInt32("state");
                double buyIn = sfodata.GetUnstableNumber("buyIn");
                double Jp = sfodata.GetUnstableNumber("buyJackpot");
                int[] arrCards = sfodata.GetArrayInt32("cards");
                this.Controller.Sit(userId, seatNo, buyIn);
            }
        }

        private void OnStandUp(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                string userId = sfodata.GetUtfString("user");
                int seatNo = sfodata.GetUnstableNumberInt32("seatNo");
                this.Controller.Stand(seatNo);
            }
        }

        private void OnBet(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                string userId = sfodata.GetUtfString("user");
                int seatNo = sfodata.GetUnstableNumberInt32("seatNo");
                int betAmount = (int)sfodata.GetUnstableNumber("amount");

                this.Controller.OnBet(userId, betAmount);
                this.Controller.OnCloseBetAction(userId);
            }
        }

        private void OnOpenCard(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                string userId = sfodata.GetUtfString("userId");
                int seatNo = sfodata.GetUnstableNumberInt32("seatNo");

                int[] cards = sfodata.GetArrayInt32("cards");

                int pointIdx = 0;
                this.Controller.OnClearListCards(seatNo); // clear list
                for (int i = 0; i < cards.Length; i++)
                {
                    var cardInfo = ConvertCardCode(cards[i]);
                    this.Controller.OnListCards(seatNo, cardInfo);
                    pointIdx += CardValue(cards[i]);
                }
                pointIdx = pointIdx % 10;
                this.Controller.OnOpenCard(seatNo, pointIdx);
            }
        }

        private void OnEmoticon(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                int seatNo = sfodata.GetUnstableNumberInt32("seatNo");
                string userId = sfodata.GetUtfString("userId");
                string nick = sfodata.GetUtfString("nickName");
                string emo = sfodata.GetUtfString("emo");
            }
        }

        private void OnChatMessage(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                int seatNo = sfodata.GetUnstableNumberInt32("seatNo");
                string userId = sfodata.GetUtfString("userId");
                string nick = sfodata.GetUtfString("nickName");
                string message = sfodata.GetUtfString("message");
                Controller.ShowChatMessage(Controller.GetSeatNoByUserId(userId), message);
            }
        }

        //==================== kemeling ==================== 

        private void OnRunningText(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                string tickerContent = sfodata.GetUtfString("runningText");
                string globalNews = sfodata.GetUtfString("globalNews");

                if (!string.IsNullOrEmpty(tickerContent))
                {
                    this.Controller.ShowRunningText(tickerContent);
                }
            }
        }

        private void OnWinJackpot(SFSObject sfsObject)
        {
            var errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                string userId = sfodata.GetUtfString("user");
                string prizeName = sfodata.GetUtfString("prizeName");
                double prize = sfodata.GetUnstableNumber("jackpot");
                int prizeType = sfodata.GetUnstableNumberInt32("prizeType");
                this.Controller.ShowJackPotWinner(userId, prize);
            }
        }

        private void OnBuyJackpotSuccess(SFSObject sfsObject)
        {
            var errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                var amount = sfodata.GetUnstableNumberInt32("amount");
                bool isBuy = amount != 0;
                // info text label
                this.Controller.View.ShowLbBuyJackpot(isBuy, amount);
            }
        }

        private void OnDealerBuyJackpotSuccess(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                string userId = sfodata.GetUtfString("userId");
                int amount = sfodata.GetUnstableNumberInt32("amount");
                int seatNo = sfodata.GetUnstableNumberInt32("seatNo");
                
                var seatModel = this.Controller.Model.seatsModel[seatNo];
                var playerView = this.Controller.View.Players[seatNo];
                
                double tempBal = seatModel.balance;
                double newBal = tempBal - amount;
                
                seatModel.UpdateBalance(newBal);
                playerView.UpdateBalance(newBal);
                
                if (seatModel.IsMe)
                {
                    this.Controller.Model.UpdateBalance(newBal);
                    this.Controller.View.UpdateBalance(newBal);
                }
            }
        }

        private void OnUpdateGlobalJackPot(SFSObject sfsObject)
        {
            int errCode = sfsObject.GetUnstableNumberInt32("errorCode");
            string errMessage = sfsObject.GetUtfString("errorMessage");
            ISFSObject sfodata = sfsObject.GetSFSObject("data");
            if (errCode != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, errMessage,
                    UIMessageDialogActionStyle.Ok);
            }
            else
            {
                double newGlobalJackpot = sfodata.GetUnstableNumber("globalJackpot");
            }
        }

        #endregion on exention response event

        #region send command to server
        public void Joined()
        {
            if (!this.IsValid) return;
            // Request g_getinfo
            this.Send(SmartFox2XRequest.Create("g_getinfo"));
        }

        public void SendTakeSeat(int seatNo, double buyIn)
        {
            if (!this.IsValid) return;
            SFSObject sfsObject = new SFSObject();
            sfsObject.Append("seatNo", seatNo);
            sfsObject.Append("buyIn", buyIn);
            // take sit
            this.Send(SmartFox2XRequest.Create("g_sit", sfsObject));
        }

        public void SendStandUp()
        {
            if (!this.IsValid) return;
            SFSObject sfsObject = new SFSObject();
            this.Send(SmartFox2XRequest.Create("g_standup", sfsObject));
        }

        public void SendOpenCard()
        {
            if (!this.IsValid) return;
            this.Send(SmartFox2XRequest.Create("g_opencard", new SFSObject()));
        }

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
            SFSObject sfsObject = new SFSObject();
            sfsObject.Append("emo", emo);
            this.Send(SmartFox2XRequest.Create("g_emoji", sfsObject));
        }

        public void SendBuyJackPot(int potIdx, int seatNo)
        {
            if (!this.IsValid) return;
            // refresh buy jp
            bool isBuy = potIdx != 0;
            double price = isBuy ? this.Controller.Model.buyJackPotPrice[potIdx - 1] : 0;
            SFSObject sfsObject = new SFSObject();
            sfsObject.Append("isBuy", isBuy);
            sfsObject.Append("amount", Convert.ToInt32(price));
            this.Send(SmartFox2XRequest.Create("g_buyjackpot", sfsObject));
        }

        public void SendBuyJackPot(bool isBuy, int buyAmount)
        {
            if (!this.IsValid) return;
            // refresh buy jp
            SFSObject sfsObject = new SFSObject();
            sfsObject.Append("isBuy", isBuy);
            sfsObject.Append("amount", buyAmount);
            // send
            this.Send(SmartFox2XRequest.Create("g_buyjackpot", sfsObject));
        }

        public void GoToLobby()
        {
            if (!Connector.IsConnected)
            {
                this.Controller.ExitToLobbyScene();
            }
            else
            {
                this.Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
            }
        }

        public void Ping() {
            if (!this.IsValid) return;
            if (Connector.IsConnecting || !Connector.IsConnected || Connector.IsChangingServer)
                return;
            Connector.Send(SmartFox2XRequest.Create("keepConnect"));
        }

        #endregion

        private static DominoCardSuit ConvertCardSuit(int suit)
        {
            switch (suit)
            {
                case 0:
                    return DominoCardSuit.DICE_0;
                case 1:
                    return DominoCardSuit.DICE_1;
                case 2:
                    return DominoCardSuit.DICE_2;
                case 3:
                    return DominoCardSuit.DICE_3;
                case 4:
                    return DominoCardSuit.DICE_4;
                case 5:
                    return DominoCardSuit.DICE_5;
                default:
                    return DominoCardSuit.DICE_6;
            }
        }

        private static DominoCardRank ConvertCardRank(int rank)
        {
            switch (rank)
            {
                case 0:
                    return DominoCardRank.RANK_0;
                case 1:
                    return DominoCardRank.RANK_1;
                case 2:
                    return DominoCardRank.RANK_2;
                case 3:
                    return DominoCardRank.RANK_3;
                case 4:
                    return DominoCardRank.RANK_4;
                case 5:
                    return DominoCardRank.RANK_5;
                default:
                    return DominoCardRank.RANK_6;
            }
        }

        private static DominoCardData ConvertCardCode(int code)
        {
            if (code == -1)
            {
                return null;
            }

            var rank = Mathf.FloorToInt(code / 100000);
            var suit = Mathf.FloorToInt(code % 100000);
            DW.LogFormat("MAKE CARD SUIT : {0} - RANK {1}", rank, suit);

            var dominoCardRank = ConvertCardRank(rank);
            var dominoCardSuit = ConvertCardSuit(suit);

            return new DominoCardData { suit = dominoCardSuit, rank = dominoCardRank };
        }

        private static DominoCardData[] ConvertCardFromCodes(int[] _cardCodes)
        {
            var cardsList = new List<DominoCardData>();
            for (int i = 0; i < _cardCodes.Length; i++)
            {
                var cardCode = _cardCodes[i];
                var cardInfo = ConvertCardCode(cardCode);
                if (cardInfo == null)
                    continue;
                cardsList.Add(cardInfo);
            }
            return cardsList.ToArray();
        }

        private static int CardValue(int code)
        {
            if (code == 0)
                return 0;
      
            var rank = Mathf.FloorToInt(code / 100000);
            var suit = Mathf.FloorToInt(code % 100000);
            return (rank + suit) % 10;
        }

        private static int CountPoint(int[] cardCodes) {
            int point = 0;
            for (int i = 0; i < cardCodes.Length; ++i) {
                point += CardValue(cardCodes[i]);
            }
            return point % 10;
        }
    }

#else
    public class DWKelilingGameNetworkSFS2X
    {
        public DWKelilingGameNetworkSFS2X(int _roomId)
        {
        }

        public void OnDestroy()
        {
        }
    }
#endif
}
