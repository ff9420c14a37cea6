// Own game-server controller of All-In poker on SmartFox 2X (extension requests g_*): the Hold'em 2X protocol without raise amounts, with the play-or-leave question.
using System;
using System.Collections;
using System.Collections.Generic;
using CodeLib.Controller.Games.PokerAllIn;
using CodeLib.Controller.Games.PokerAllIn.Model;
using com.kleberswf.lib.core;
using Ralnerex.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using SmartFox;
using SmartFox.V2X;
using UnityEngine;
using Valvanix.Manager;
using static Frameworks.Casino.STCard;

namespace Valvanix.Games.PokerAllIn.Network
{
    public class DWPokerAllInNetworkController2X : SmartFoxController, DWPokerAllInControllerInterface
    {
        public DWPokerAllInApplication Controller { get; private set; }
        string disconnectionReason = "messdc";

        public DWPokerAllInNetworkController2X(DWPokerAllInApplication controller) : base(SFSInterface.V2X)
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

        public void OnExtensionResponse(string cmd, SFSRoom room, SFSObject sfsObject, long packetId)
        {
            int errorCode = sfsObject.GetUnstableNumberInt32("errorCode");
            ISFSObject data = sfsObject.ContainsKey("data") ? sfsObject.GetSFSObject("data") : new SFSObject();
            if (errorCode != 0)
            {
                OnError(cmd, errorCode, sfsObject.GetUtfString("errorMessage"));
                return;
            }
            switch (cmd)
            {
                case "g_getinfo": OnGetInfo(data); break;
                case "g_balance":
                    Controller.UpdateUserBalance(data.GetUnstableNumber("balance"));
                    // the buy-in dialog opened before the balance came: show it again with it
                    if (Controller.View.m_cashDialogView.gameObject.activeSelf && Controller.IsRequestingSeat) Controller.ShowBuyInDialog();
                    break;
                case "g_sit": OnSit(data); break;
                case "g_standup": Controller.Stand(data.GetUnstableNumberInt32("seatNo"), data.GetUtfString("userId")); break;
                case "g_buyin":
                case "g_topup":
                case "g_quickbuyin":
                    UIManage.IsLoadingModelVisible = false;
                    if (data.ContainsKey("seatNo")) Controller.SetPlayerBuyIn(data.GetUnstableNumberInt32("seatNo"), data.GetUnstableNumber("buyIn"), true);
                    break;
                case "g_asktopup": Controller.ShowBuyInTopUpDialog(data.GetUnstableNumberInt32("topuptime")); break;
                case "g_askplay": Controller.AskPlayOrLeave(data.GetUnstableNumberInt32("time")); break;
                case "g_clear":
                    UIManage.IsLoadingModelVisible = false;
                    Controller.ClearHand(); Controller.ClearWinners(); Controller.ResetActStatus();
                    break;
                case "g_startgame":
                    Controller.StartGame(data.GetUnstableNumberInt32("gameNo"), data.GetUtfStringArray("userIds") ?? new string[0]);
                    break;
                case "g_dealerbuttonchange": Controller.UpdateDealerButtonPosition(data.GetUnstableNumberInt32("dealer")); break;
                case "g_act": OnAct(data); break;
                case "g_dealhole": Controller.ShowMeHoleCards(data.GetUnstableNumberInt32("seatNo"), ConvertCardFromCodes(data.GetIntArray("cards"))); break;
                case "g_dealtcard": OnDealCommunity(data); break;
                case "g_handvalue": OnHandValue(data); break;
                case "g_betturn": Controller.MakeTurn(data.GetUnstableNumberInt32("seatNo"), 0); break;
                case "g_betoption": OnBetOption(data); break;
                case "g_makepot": MakePots(data.GetIntArray("pots")); break;
                case "g_showdown": OnShowDown(data); break;
                case "g_buyjackpotsuccess": Controller.OnBuyJackpot(true, data.GetUnstableNumber("amount")); break;
                case "g_updateglobaljackpot": Controller.UpdateGlobalJackpot(data.GetUnstableNumber("globalJackpot")); break;
                case "g_winjackpot": Controller.ShowJackPotWinner((data.GetUtfString("user") + string.Empty).ToUpper(), data.GetUnstableNumber("jackpot")); break;
                case "g_chat": Controller.ShowChatMessage(data.GetUnstableNumberInt32("seatNo"), data.GetUtfString("message")); break;
                case "g_runningtext": Controller.ShowRunningText(data.GetUtfString("runningText")); break;
                case "g_finishgame": Controller.IsGameRunning = false; Controller.UpdatePlayerMeAction(); Controller.CaptureScreenShot(0); break;
            }
        }

        void OnError(string cmd, int errorCode, string errorMessage)
        {
            UIManage.HideLoading();
            UIManage.HideInlineLoading();
            UIManage.IsLoadingModelVisible = false;
            switch (cmd)
            {
                case "g_buyjackpotsuccess":
                    Controller.OnBuyJackpot(false, 0);
                    return;
                case "g_asktopup":
                case "g_askplay":
                    return;
                case "g_topup":
                    errorMessage = "SP_TOPUP_ERROR";
                    break;
                case "g_sit":
                    Controller.CancelSeatRequest();
                    if (errorMessage == "SEAT_SAME_TABLE_EXCEPTION") errorMessage = "SIT_SAME_TABLE_EXCEPTION";
                    break;
                case "g_act":
                    if (errorMessage == "FAILED") errorMessage = "INVALID_TURN";
                    Controller.UpdatePlayerMeAction();
                    break;
            }
            string text = DWLocalizationManager.GetString(errorMessage);
            UIManage.ShowMessageDialog(string.Empty, string.IsNullOrEmpty(text) ? errorMessage : text, UIMessageDialogActionStyle.Ok);
        }

        void OnGetInfo(ISFSObject data)
        {
            string tableName = data.GetUtfString("tableName") + string.Empty;
            double minBuy = data.GetUnstableNumber("minBuy"), maxBuy = data.GetUnstableNumber("maxBuy");
            double sb = data.GetUnstableNumber("smallBlind"), bb = data.GetUnstableNumber("bigBlind");

            Controller.UpdateTableRule(minBuy, maxBuy, data.GetUnstableNumber("anteBlind"), data.GetUnstableNumberInt32("betTime") - 3);
            Controller.UpdateGameNo(data.GetUnstableNumberInt32("gameNo"));
            Controller.UpdateRoomName(string.Format("<color=yellow>{0}</color>\n{1}/{2}\n{3}/{4}", tableName.ToUpper(),
                DWUtils.Convert2UnitMoney(minBuy, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                DWUtils.Convert2UnitMoney(maxBuy, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                DWUtils.Convert2UnitMoney(sb, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                DWUtils.Convert2UnitMoney(bb, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B")));

            ISFSObject prizes = data.GetSFSObject("jackpotPrizeList");
            if (prizes != null)
                Controller.UpdateBuyJackpotPrice(new[] { prizes.GetUnstableNumber("prize1"), prizes.GetUnstableNumber("prize2"), prizes.GetUnstableNumber("prize3") });
            // the jackpot pays, by hand: one line each
            ISFSObject payout = data.GetSFSObject("jackpotPayout");
            if (payout != null)
            {
                var keys = new[] { "royalFlush", "straightFlush", "fourOfKind", "fullHouse" };
                var lines = new List<string>();
                foreach (var key in keys)
                    if (payout.ContainsKey(key)) lines.Add(key + ": " + DWUtils.ConvertToCurrencyWithoutFloating(payout.GetUnstableNumber(key)));
                Controller.UpdateGlobalJackpotPayrate(string.Join("\n", lines));
            }
            if (data.ContainsKey("globalJackpot")) Controller.UpdateGlobalJackpot(data.GetUnstableNumber("globalJackpot"));

            Controller.UpdateMaxPlayer(data.GetUnstableNumberInt32("maxPlayer"));
            Controller.UpdateDealerButtonPosition(data.GetUnstableNumberInt32("dealerBtn"));
            if (data.ContainsKey("pots")) MakePots(data.GetIntArray("pots"));

            ISFSArray players = data.GetSFSArray("players");
            for (int i = 0; players != null && i < players.Size(); i++) OnSit(players.GetSFSObject(i));
            Controller.ShowCommunityCards(ConvertCardFromCodes(data.GetIntArray("communityCards")));

            Controller.CheckAvailableSeat();
            UIManage.IsLoadingModelVisible = false;
        }

        void OnSit(ISFSObject p)
        {
            UIManage.HideLoading();
            Controller.Sit(p.GetUnstableNumberInt32("seatNo"), p.GetUtfString("userId"), p.GetUtfString("nickName"),
                p.GetUnstableNumber("buyIn"), p.GetUnstableNumber("betAmount"), p.GetUnstableNumber("balance"), p.GetUtfString("avatar"));
        }

        // act codes of g_act: 1 small blind, 2 big blind, 4 check, 5 call, 8 all-in, 9 fold (no bet or raise here)
        void OnAct(ISFSObject data)
        {
            if (!data.GetBool("abnormal")) Controller.ClearCurrentTurn();
            Controller.PlayerAct(GetPlayerStatus(data.GetUnstableNumberInt32("act")), data.GetUnstableNumberInt32("seatNo"), data.GetUnstableNumber("amount"));
        }

        // community cards: state FLOP (3 cards), TURN or RIVER (1 card)
        void OnDealCommunity(ISFSObject data)
        {
            STCardData[] cards = ConvertCardFromCodes(data.GetIntArray("cards"));
            switch (data.GetUtfString("state"))
            {
                case "FLOP": Controller.ShowCommunityCards(cards, 0); break;
                case "TURN": Controller.ShowCommunityCards(cards, 3); break;
                case "RIVER": Controller.ShowCommunityCards(cards, 4); break;
            }
        }

        void OnHandValue(ISFSObject data)
        {
            int handType = data.GetUnstableNumberInt32("handType");
            STCardData[] cards = ConvertCardFromCodes(data.GetIntArray("handResult"));
            Controller.UpdateCardRankProgress(handType, cards);
            int seatNo = Controller.GetUserSeatNo();
            if (seatNo > 0) Controller.ShowHandCardValue(seatNo, handType, cards);
        }

        // only the call amount: check when it is 0, all-in when it takes every chip, else call
        void OnBetOption(ISFSObject data)
        {
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            if (seatNo < 1 || seatNo > Controller.Model.seats.Count) return;
            var seat = Controller.GetSeatById(seatNo);
            string userId = data.GetUtfString("userId");
            if (seat.IsEmpty || !seat.IsMe || (!string.IsNullOrEmpty(userId) && !userId.Equals(seat.userId, StringComparison.CurrentCultureIgnoreCase))) return;
            double call = data.GetUnstableNumber("callAmount");
            Controller.BetOption(GetBetState(call, seat.chips), seat.chips, call);
        }

        void OnShowDown(ISFSObject data)
        {
            Controller.ClearCurrentTurn();
            int potId = Math.Max(1, data.GetUnstableNumberInt32("potId"));
            double potAmount = data.GetUnstableNumber("potAmount");
            var winnerSeats = new List<int>();
            ISFSArray winners = data.GetSFSArray("winners");
            for (int i = 0; winners != null && i < winners.Size(); i++)
            {
                ISFSObject w = winners.GetSFSObject(i);
                int seatNo = w.GetUnstableNumberInt32("seatNo");
                double win = w.GetUnstableNumber("winAmount"), fee = w.GetUnstableNumber("feeAmount");
                winnerSeats.Add(seatNo);
                if (!w.ContainsKey("handType")) Controller.ShowDefaultWinner(seatNo, win, fee);
                else
                {
                    int handType = w.GetUnstableNumberInt32("handType");
                    STCardData[] result = ConvertCardFromCodes(w.GetIntArray("handResult"));
                    Controller.ShowWinner(potId, seatNo, potAmount, win, fee, ConvertCardFromCodes(w.GetIntArray("cards")));
                    Controller.ShowCardRankWinner(handType, result);
                    Controller.ShowHandCardValue(seatNo, handType, result);
                    Controller.HighlightWinnerCards(seatNo, result);
                }
            }
            ISFSArray losers = data.GetSFSArray("losers");
            for (int i = 0; losers != null && i < losers.Size(); i++)
            {
                ISFSObject l = losers.GetSFSObject(i);
                int seatNo = l.GetUnstableNumberInt32("seatNo");
                if (winnerSeats.Contains(seatNo)) continue;
                Controller.ShowLoser(seatNo, ConvertCardFromCodes(l.GetIntArray("cards")));
                if (l.ContainsKey("handType"))
                    Controller.ShowHandCardValue(seatNo, l.GetUnstableNumberInt32("handType"), ConvertCardFromCodes(l.GetIntArray("handResult")));
            }
            Controller.IsGameRunning = false;
            Controller.UpdatePlayerMeAction();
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
            if (!IsValid || !isMe) return;
            Controller.IsExitToLobbyRunning = false;
            Controller.GoToLobby();
        }

        private void OnModeratorMessage(string message, string user, object data)
        {
            disconnectionReason = message;
        }

        private void OnConnectionLost(string reason)
        {
            if (!IsValid) return;
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideInlineLoading();
            UIManage.HideLoading();
            string reConnect = !DWGlobal.Instance.Internet_Available || reason == "unknown" ? $"\n{DWLocalizationManager.GetString("NETWORK_ERROR")}" : "";
            UIManage.ShowMessageDialog(DWLocalizationManager.GetString("Disconnect"), $"{DWLocalizationManager.GetString(disconnectionReason)}{reConnect}",
                UIMessageDialogActionStyle.Ok, dialogAction => { if (Controller != null) Controller.GoToLobby(); });
            disconnectionReason = "messdc";
        }

        #region Network Command
        public void Joined()
        {
            if (!IsValid) return;
            Send(SmartFox2XRequest.Create("g_getinfo"));
        }

        public void Ping()
        {
            if (!IsValid || Connector.IsConnecting || !Connector.IsConnected || Connector.IsChangingServer) return;
            Connector.Send(SmartFox2XRequest.Create("keepConnect"));
        }

        // leave the room; OnUserLeaveRoom goes to the lobby, or the time-out after 15 s
        public void GoToLobby()
        {
            if (!Connector.IsConnected) { Controller.GoToLobby(); return; }
            Singleton<DWSceneManager>.Instance.StartCoroutine(_RequestExitToLobby());
            Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
        }

        IEnumerator _RequestExitToLobby()
        {
            float timeOutAt = Time.fixedTime + 15f;
            while (Controller.IsExitToLobbyRunning)
            {
                if (Time.fixedTime > timeOutAt)
                {
                    Controller.IsExitToLobbyRunning = false;
                    Controller.GoToLobby();
                    yield break;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        void Act(string act, double amount = -1)
        {
            var data = new SFSObject().Append("act", act);
            if (amount >= 0) data.Append("amount", Convert.ToInt32(amount));
            Send(SmartFox2XRequest.Create("g_act", data));
        }

        public void SendCheckOrCall(int amount = 0)
        {
            if (amount > 0) Act("call", amount);
            else Act("check");
        }

        public void SendAllIn() { Act("allin"); }
        public void SendFold() { Act("fold"); }
        public void SendPlay() { Send(SmartFox2XRequest.Create("g_play", new SFSObject())); }
        public void SendStandUp() { Send(SmartFox2XRequest.Create("g_standup")); }
        public void SendCheckBalance() { Send(SmartFox2XRequest.Create("g_balance", new SFSObject())); }
        public void SendTakeSeat(int seatNo, double buyIn) { Send(SmartFox2XRequest.Create("g_sit", new SFSObject().Append("seatNo", seatNo).Append("buyIn", Convert.ToInt32(buyIn)))); }
        public void SendTopUp(double amount) { Send(SmartFox2XRequest.Create("g_topup", new SFSObject().Append("buyIn", Convert.ToInt32(amount)))); }
        public void SendQuickBuyIn(double amount) { Send(SmartFox2XRequest.Create("g_quickbuyin", new SFSObject().Append("buyIn", Convert.ToInt32(amount)))); }
        public void SendBuyJackpot(double amount) { Send(SmartFox2XRequest.Create("g_buyjackpot", new SFSObject().Append("isBuy", true).Append("amount", Convert.ToInt32(amount)))); }
        public void SendUnBuyJackpot() { Send(SmartFox2XRequest.Create("g_buyjackpot", new SFSObject().Append("isBuy", false).Append("amount", 0))); }
        public void SendChat(string message) { Send(SmartFox2XRequest.Create("g_chat", new SFSObject().Append("message", message))); }
        #endregion

        // the one action button: check, call, or all-in when the call takes every chip
        public static DWPokerAllInSeatModel.StatusEnum GetBetState(double call, double chips)
        {
            if (call > 0 && call >= chips) return DWPokerAllInSeatModel.StatusEnum.AllIn;
            return call > 0 ? DWPokerAllInSeatModel.StatusEnum.Call : DWPokerAllInSeatModel.StatusEnum.Check;
        }

        static DWPokerAllInSeatModel.StatusEnum GetPlayerStatus(int state)
        {
            switch (state)
            {
                case 1: return DWPokerAllInSeatModel.StatusEnum.SB;
                case 2: return DWPokerAllInSeatModel.StatusEnum.BB;
                case 3: return DWPokerAllInSeatModel.StatusEnum.Ante;
                case 4: return DWPokerAllInSeatModel.StatusEnum.Check;
                case 5: return DWPokerAllInSeatModel.StatusEnum.Call;
                case 6: return DWPokerAllInSeatModel.StatusEnum.Bet;
                case 7: return DWPokerAllInSeatModel.StatusEnum.Raise;
                case 8: return DWPokerAllInSeatModel.StatusEnum.AllIn;
                case 9: return DWPokerAllInSeatModel.StatusEnum.Fold;
                default: return DWPokerAllInSeatModel.StatusEnum.None;
            }
        }

        // card code: suit * 100000 + rank (1 or 14 ace .. 13 king); suits 1 spade, 2 club, 3 heart, 4 diamond
        public static STCardData[] ConvertCardFromCodes(int[] codes)
        {
            if (codes == null) return new STCardData[0];
            var suits = new[] { STCardSuit.Spade, STCardSuit.Club, STCardSuit.Heart, STCardSuit.Diamond };
            var cards = new STCardData[codes.Length];
            for (int i = 0; i < codes.Length; i++)
            {
                int rank = codes[i] % 100000, suit = codes[i] / 100000;
                if (rank == 14) rank = 1;
                if (rank < 1 || rank > 13 || suit < 1 || suit > 4) { DW.WarnFormat("Failed card code {0}", codes[i]); continue; }
                cards[i] = new STCardData { rank = (STCardRank)rank, suit = suits[suit - 1] };
            }
            return cards;
        }
    }
}
