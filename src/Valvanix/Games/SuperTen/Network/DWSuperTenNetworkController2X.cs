// Own game-server controller of Super Ten on SmartFox 2X (extension requests g_*), after the Razz 2X controller.
using System;
using System.Collections;
using System.Collections.Generic;
using CodeLib.Controller.Games.SuperTen;
using CodeLib.Controller.Games.SuperTen.Model;
using com.kleberswf.lib.core;
using Ralnerex.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using SmartFox;
using SmartFox.V2X;
using UnityEngine;
using Valvanix.Manager;
using static Frameworks.Casino.STCard;

namespace Valvanix.Games.SuperTen.Network
{
    public class DWSuperTenNetworkController2X : SmartFoxController, DWSuperTenControllerInterface
    {
        public DWSuperTenApplication Controller { get; private set; }
        bool isChangeRoomFlag = false;

        public DWSuperTenNetworkController2X(DWSuperTenApplication controller) : base(SFSInterface.V2X)
        {
            Controller = controller;
            SubscribeEvents(this.Connector);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Controller.RequestExitToLobby();
        }

        protected override void SubscribeEvents(SmartfoxConnector connector)
        {
            if (!IsValid) return;
            Connector.On2XExtensionResponse += OnExtensionResponse;
            Connector.OnConnectionLost += OnConnectionLost;
            Connector.OnUserLeaveRoom += OnUserLeaveRoom;
        }

        protected override void UnSubscribeEvents(SmartfoxConnector connector)
        {
            if (!IsValid) return;
            Connector.On2XExtensionResponse -= OnExtensionResponse;
            Connector.OnConnectionLost -= OnConnectionLost;
            Connector.OnUserLeaveRoom -= OnUserLeaveRoom;
        }

        public void OnExtensionResponse(string cmd, SFSRoom room, SFSObject sfsObject, long packetId)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            ISFSObject data = sfsObject.ContainsKey("data") ? sfsObject.GetSFSObject("data") : new SFSObject();
            if (errorCode != 0)
            {
                Controller.View.doStopActionLoading();
                UIManage.HideLoading();
                UIManage.IsLoadingModelVisible = false;
                if (cmd == "g_sit") Controller.CancelSeatRequest();
                string message = sfsObject.GetUtfString("errorMessage");
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(message == "FAILED" ? "INVALID_TURN" : message), UIMessageDialogActionStyle.Ok,
                cmd == "joinRoomByTableId" ? dialogAction => Controller.GoToLobby() : (Action<UIMessageDialogAction>)null);
                return;
            }
            switch (cmd)
            {
                case "g_getinfo": OnGetInfo(data); break;
                case "g_balance":
                    Controller.UpdateUserBalance(data.GetUnstableNumber("balance"));
                    // the buy-in dialog opened before the balance came: show it again with it
                    if (Controller.View.m_cashDialogView.gameObject.activeSelf && Controller.GetUserSeatNo() < 0) Controller.ShowBuyInDialog();
                    break;
                case "g_sit": OnSit(data); Controller.CheckAvailableSeat(); break;
                case "g_standup": Controller.Stand(data.GetUnstableNumberInt32("seatNo"), data.GetUtfString("userId")); break;
                case "g_buyin":
                case "g_topup": Controller.SetPlayerBuyIn(data.GetUnstableNumberInt32("seatNo"), data.GetUnstableNumber("buyIn")); break;
                case "g_asktopup": Controller.ShowBuyInTopUpDialog(data.GetUnstableNumberInt32("time")); break;
                case "g_askquickbuyin": Controller.RequestQuickBuyIn(); break;
                case "g_clear": Controller.ClearCards(); Controller.ClearHand(); Controller.ClearWinners(); Controller.ResetActStatus(); break;
                case "g_startgame": OnStartGame(data); break;
                case "g_dealerbuttonchange": Controller.UpdateDealerButtonPosition(data.GetUnstableNumberInt32("seatNo")); break;
                case "g_act": OnAct(data); break;
                case "g_dealhole": OnDealHole(data); break;
                case "g_betturn": Controller.ClearCurrentTurn(); Controller.MakeTurn(data.GetUnstableNumberInt32("seatNo"), 0); break;
                case "g_betoption": OnBetOption(data); break;
                case "g_makepot": MakePots(data.GetIntArray("pots")); break;
                case "g_showdown": OnShowDown(data); break;
                case "g_buyjackpotsuccess": Controller.OnBuyJackpot(data.GetBool("isBuy"), data.GetUnstableNumber("amount")); break;
                case "g_updateglobaljackpot": Controller.UpdateGlobalJackpot(data.GetUnstableNumber("amount")); break;
                case "g_winjackpot": Controller.ShowJackPotWinner(data.GetUnstableNumberInt32("seatNo"), data.GetUtfString("userId"), data.GetUnstableNumber("amount")); break;
                case "g_chat": Controller.ShowChatMessage(data.GetUnstableNumberInt32("seatNo"), data.GetUtfString("message")); break;
                case "g_emoji": Controller.ShowSticker(data.GetUnstableNumberInt32("seatNo"), null, data.GetUtfString("emo")); break;
                case "g_runningtext": Controller.ShowRunningText(data.GetUtfString("message")); break;
                case "g_finishgame": Controller.Model.IsGameRunning = false; Controller.CaptureScreenShot(0); break;
                case "g_getroomlist": Controller.View.TableListView.OnLoadResource(data.GetSFSArray("listRoom")); break;
                case "joinRoomByTableId":
                    if (isChangeRoomFlag) { Controller.ClearHand(); Controller.ClearSeats(); Joined(); Controller.View.TableListView.Hide(); }
                    isChangeRoomFlag = false;
                    UIManage.HideLoading();
                    break;
            }
        }

        void OnGetInfo(ISFSObject data)
        {
            string tableName = data.GetUtfString("tableName");
            double ante = data.GetUnstableNumber("anteBlind");
            Controller.View.TableListView.SetCurrRoom(tableName);
            Controller.UpdateMinBuy(data.GetUnstableNumber("minBuy"));
            Controller.UpdateMaxBuy(data.GetUnstableNumber("maxBuy"));
            Controller.UpdateAnteBlind(ante);
            Controller.UpdateGameNo(data.GetUnstableNumberInt32("gameNo"));
            Controller.Model.isChatEnabled = data.GetBool("chatEnabled");
            Controller.Model.isJackpotEnabled = data.GetBool("jackpotEnabled");
            Controller.UpdateRoomName(string.Format("<color=yellow>{0}</color>\n{1}/{2}\n({3})", tableName.ToUpper(),
                DWUtils.Convert2UnitMoney(data.GetUnstableNumber("minBuy"), "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                DWUtils.Convert2UnitMoney(data.GetUnstableNumber("maxBuy"), "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                DWUtils.Convert2UnitMoney(ante, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B")));
            Controller.UpdateMaxPlayer(data.GetUnstableNumberInt32("maxPlayer"));
            Controller.UpdateBetTime(data.GetUnstableNumberInt32("betTime") - 3);
            Controller.UpdateDealerButtonPosition(data.GetUnstableNumberInt32("dealerBtn"));
            if (data.ContainsKey("pots")) MakePots(data.GetIntArray("pots"));

            ISFSArray players = data.GetSFSArray("players");
            for (int i = 0; players != null && i < players.Size(); i++) OnSit(players.GetSFSObject(i));
            Controller.CheckAvailableSeat();
            UIManage.IsLoadingModelVisible = false;
            Controller.AutoTakeSit();
        }

        void OnSit(ISFSObject p)
        {
            Controller.Sit(p.GetUnstableNumberInt32("seatNo"), p.GetUtfString("userId"), p.GetUtfString("nickName"),
                p.GetUnstableNumber("buyIn"), p.GetUnstableNumber("betAmount"), p.GetUnstableNumber("balance"), p.GetUtfString("avatar"));
        }

        void OnStartGame(ISFSObject data)
        {
            Controller.UpdateGameNo(data.GetUnstableNumberInt32("gameNo"));
            Controller.ClearCards();
            Controller.ResetActStatus();
            Controller.Model.IsGameRunning = Controller.Model.IsMePlaying;
            Controller.View.PrebetResetAction();
            Controller.View.ActivePrebetActionBG = false;
            string[] userIds = data.GetUtfStringArray("userIds");
            if (userIds != null) Controller.DistributeHoleCards(userIds);
        }

        void OnAct(ISFSObject data)
        {
            Controller.View.doStopActionLoading();
            var act = GetPlayerStatus(data.GetUnstableNumberInt32("act"));
            Controller.ClearCurrentTurn();
            Controller.PlayerAct(act, data.GetUnstableNumberInt32("seatNo"), data.GetUnstableNumber("amount"));
        }

        // my three hole cards; the hand value follows the client rules
        void OnDealHole(ISFSObject data)
        {
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            var cards = ConvertCardFromCodes(data.GetIntArray("cards"));
            Controller.ShowMeHoleCards(seatNo, cards);
            Controller.UpdateCardRankProgress(cards);
            Controller.ShowHandCardValue(seatNo, cards);
        }

        // actions: [{act: 1 check, 2 bet, 3 call, 4 raise, 5 all-in, amount, min, max}]
        void OnBetOption(ISFSObject data)
        {
            var seat = Controller.GetSeatById(data.GetUnstableNumberInt32("seatNo"));
            if (seat == null || !seat.IsMe) return;
            double call = data.GetUnstableNumber("callAmount");
            var state = DWSuperTenSeatModel.StatusEnum.Check;
            double min = 0, max = 0;
            ISFSArray actions = data.GetSFSArray("actions");
            for (int i = 0; actions != null && i < actions.Size(); i++)
            {
                ISFSObject a = actions.GetSFSObject(i);
                var option = GetActOption(a.GetUnstableNumberInt32("act"));
                if (option == DWSuperTenSeatModel.StatusEnum.Bet || option == DWSuperTenSeatModel.StatusEnum.Raise)
                {
                    min = a.GetUnstableNumber("min");
                    max = a.GetUnstableNumber("max");
                }
                if (option > state) state = option;
            }
            Controller.BetOption(state, seat.chips, call, min, max);
        }

        void OnShowDown(ISFSObject data)
        {
            int potId = data.GetUnstableNumberInt32("potId");
            double potAmount = data.GetUnstableNumber("potAmount");
            Controller.ClearCurrentTurn();
            var winnerSeats = new List<int>();
            ISFSArray winners = data.GetSFSArray("winners");
            for (int i = 0; winners != null && i < winners.Size(); i++)
            {
                ISFSObject w = winners.GetSFSObject(i);
                int seatNo = w.GetUnstableNumberInt32("seatNo");
                double win = w.GetUnstableNumber("winAmount"), fee = w.GetUnstableNumber("feeAmount");
                winnerSeats.Add(seatNo);
                if (w.ContainsKey("isRefunded") && w.GetBool("isRefunded")) Controller.ShowRefundWinner(seatNo, potId, win);
                else if (!w.ContainsKey("cards")) Controller.ShowDefaultWinner(seatNo, win, fee);
                else
                {
                    var cards = ConvertCardFromCodes(w.GetIntArray("cards"));
                    Controller.ShowWinner(potId, seatNo, potAmount, win, fee, cards);
                    Controller.ShowCardRankWinner(cards);
                    Controller.ShowHandCardValue(seatNo, cards);
                }
            }
            ISFSArray losers = data.GetSFSArray("losers");
            for (int i = 0; losers != null && i < losers.Size(); i++)
            {
                ISFSObject l = losers.GetSFSObject(i);
                int seatNo = l.GetUnstableNumberInt32("seatNo");
                if (winnerSeats.Contains(seatNo)) continue;
                var cards = ConvertCardFromCodes(l.GetIntArray("cards"));
                Controller.ShowLoser(seatNo, cards);
                Controller.ShowHandCardValue(seatNo, cards);
            }
            Controller.View.ActivePrebetActionBG = false;
            Controller.Model.IsGameRunning = false;
        }

        void MakePots(int[] pots)
        {
            if (pots == null) return;
            Controller.ResetActStatus(true);
            Controller.Model.totalPot = 0;
            for (int i = pots.Length; i >= 1; i--)
            {
                Controller.CollectPostChips(i);
                Controller.MakePot(i, pots[i - 1]);
            }
            Controller.ClearPlayersCall();
        }

        private void OnUserLeaveRoom(int roomId, string user, bool isMe)
        {
            if (!isMe) return;
            Controller.IsExitToLobbyRunning = false;
            if (!isChangeRoomFlag) Controller.GoToLobby();
        }

        private void OnConnectionLost(string reason)
        {
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();
            UIManage.ShowMessageDialog(DWLocalizationManager.GetString("Disconnect"), DWLocalizationManager.GetString("messdc"),
                UIMessageDialogActionStyle.Ok, dialogAction => Controller.GoToLobby());
        }

        public void Joined() { Send(SmartFox2XRequest.Create("g_getinfo")); }

        public void Ping()
        {
            if (!IsValid || Connector.IsConnecting || !Connector.IsConnected || Connector.IsChangingServer) return;
            Connector.Send(SmartFox2XRequest.Create("keepConnect"));
        }

        public void GoToLobby()
        {
            if (!Connector.IsConnected) { Controller.GoToLobby(); return; }
            Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
        }

        void Act(string act, double amount = -1)
        {
            var data = new SFSObject().Append("act", act);
            if (amount >= 0) data.Append("amount", Convert.ToInt32(amount));
            Send(SmartFox2XRequest.Create("g_act", data));
        }

        public void SendCheckOrCall(int amount = 0) { Act(amount > 0 ? "call" : "check"); }
        public void SendBetOrRaise(double amount) { Act("raise", amount); }
        public void SendFold() { Act("fold"); }
        public void SendStandUp() { Send(SmartFox2XRequest.Create("g_standup")); }
        public void SendCheckBalance() { Send(SmartFox2XRequest.Create("g_balance", new SFSObject())); }
        public void SendTakeSeat(int seatNo, double buyIn) { Send(SmartFox2XRequest.Create("g_sit", new SFSObject().Append("seatNo", seatNo).Append("buyIn", Convert.ToInt32(buyIn)))); }
        public void SendTopUp(double amount) { Send(SmartFox2XRequest.Create("g_topup", new SFSObject().Append("buyIn", Convert.ToInt32(amount)))); }
        public void SendQuickBuyIn(double amount) { Send(SmartFox2XRequest.Create("g_quickbuyin", new SFSObject().Append("buyIn", Convert.ToInt32(amount)))); }
        public void SendBuyJackpot(double amount) { Send(SmartFox2XRequest.Create("g_buyjackpot", new SFSObject().Append("isBuy", true).Append("amount", Convert.ToInt32(amount)))); }
        public void SendUnBuyJackpot() { Send(SmartFox2XRequest.Create("g_buyjackpot", new SFSObject().Append("isBuy", false).Append("amount", 0))); }
        public void SendChat(string message) { Send(SmartFox2XRequest.Create("g_chat", new SFSObject().Append("message", message))); }
        public void SendEmo(string emo) { Send(SmartFox2XRequest.Create("g_emoji", new SFSObject().Append("emo", emo))); }
        public void SendRequestListRoom() { Send(SmartFox2XRequest.Create("g_getroomlist", new SFSObject())); }

        public void SendChangeRoomById(int tableId)
        {
            UIManage.ShowLoading(false);
            isChangeRoomFlag = true;
            Singleton<DWSceneManager>.Instance.StartCoroutine(IEChangeRoom(tableId));
        }

        IEnumerator IEChangeRoom(int tableId)
        {
            Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
            yield return new WaitForSeconds(1);
            Connector.Send(SmartFox2XRequest.Create("joinRoomByTableId", new SFSObject().Append("tableId", tableId).Append("pw", string.Empty)));
        }

        // act codes of g_act: 1 ante, 4 check, 5 call, 6 bet, 7 raise, 8 all-in, 9 fold
        static DWSuperTenSeatModel.StatusEnum GetPlayerStatus(int state)
        {
            switch (state)
            {
                case 1: return DWSuperTenSeatModel.StatusEnum.Ante;
                case 4: return DWSuperTenSeatModel.StatusEnum.Check;
                case 5: return DWSuperTenSeatModel.StatusEnum.Call;
                case 6: return DWSuperTenSeatModel.StatusEnum.Bet;
                case 7: return DWSuperTenSeatModel.StatusEnum.Raise;
                case 8: return DWSuperTenSeatModel.StatusEnum.AllIn;
                case 9: return DWSuperTenSeatModel.StatusEnum.Fold;
                default: return DWSuperTenSeatModel.StatusEnum.None;
            }
        }

        static DWSuperTenSeatModel.StatusEnum GetActOption(int option)
        {
            switch (option)
            {
                case 2: return DWSuperTenSeatModel.StatusEnum.Bet;
                case 3: return DWSuperTenSeatModel.StatusEnum.Call;
                case 4: return DWSuperTenSeatModel.StatusEnum.Raise;
                case 5: return DWSuperTenSeatModel.StatusEnum.AllIn;
                default: return DWSuperTenSeatModel.StatusEnum.Check;
            }
        }

        // card code: suit * 100000 + rank (1 or 14 ace .. 13 king); suits 1 spade, 2 club, 3 heart, 4 diamond
        static STCardData[] ConvertCardFromCodes(int[] codes)
        {
            if (codes == null) return new STCardData[0];
            var cards = new STCardData[codes.Length];
            for (int i = 0; i < codes.Length; i++)
            {
                int rank = codes[i] % 100000, suit = codes[i] / 100000;
                if (rank == 14) rank = 1;
                if (rank < 1 || rank > 13 || suit < 1 || suit > 4) { DW.WarnFormat("Failed card code {0}", codes[i]); continue; }
                var suits = new[] { STCardSuit.Spade, STCardSuit.Club, STCardSuit.Heart, STCardSuit.Diamond };
                cards[i] = new STCardData { rank = (STCardRank)rank, suit = suits[suit - 1] };
            }
            return cards;
        }
    }
}
