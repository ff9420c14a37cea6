// Own game-server controller of the tournament poker table on SmartFox 2X: the Hold'em 2X protocol (after Omaha's) with the tournament's levels, breaks, rank, sit-out and table moves.
using System;
using System.Collections;
using System.Collections.Generic;
using CodeLib.Controller.Lobby.Model;
using CodeLib.Controller.Lobby.Model.Model;
using com.kleberswf.lib.core;
using Ralnerex.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using SmartFox;
using SmartFox.V2X;
using UnityEngine;
using Valvanix.Manager;
using static Frameworks.Casino.STCard;

namespace Valvanix.Games.PokerTournament.Network
{
    public class DWPokerTournamentNetworkController2X : SmartFoxController, DWPokerTournamentControllerInterface
    {
        public DWPokerTournamentApplication Controller { get; private set; }
        bool isChangeRoomFlag = false;
        string disconnectionReason = "messdc";

        public DWPokerTournamentNetworkController2X(DWPokerTournamentApplication controller) : base(SFSInterface.V2X)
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
                    if (Controller.View.m_cashDialogView.gameObject.activeSelf && Controller.GetUserSeatNo() < 0) Controller.ShowBuyInDialog();
                    break;
                case "g_sit": OnSit(data); Controller.CheckAvailableSeat(); break;
                case "g_standup": Controller.Stand(data.GetUnstableNumberInt32("seatNo"), data.GetUtfString("userId")); Controller.CheckAvailableSeat(); break;
                case "g_buyin":
                case "g_topup":
                    UIManage.IsLoadingModelVisible = false;
                    Controller.SetPlayerBuyIn(data.GetUnstableNumberInt32("seatNo"), data.GetUnstableNumber("buyIn"), true);
                    break;
                case "g_asktopup": Controller.ShowBuyInTopUpDialog(data.GetUnstableNumberInt32("topuptime")); break;
                case "g_clear":
                    UIManage.IsLoadingModelVisible = false;
                    Controller.ClearCards(); Controller.ClearHand(); Controller.ClearWinners(); Controller.ResetActStatus();
                    break;
                case "g_startgame": OnStartGame(data); break;
                case "g_dealerbuttonchange": Controller.UpdateDealerButtonPosition(data.GetUnstableNumberInt32("dealer")); break;
                case "g_act": OnAct(data); break;
                case "g_dealhole": OnDealHole(data); break;
                case "g_dealtcard": OnDealCommunity(data); break;
                case "g_handvalue": OnHandValue(data); break;
                case "g_betturn": Controller.ClearCurrentTurn(); Controller.MakeTurn(data.GetUnstableNumberInt32("seatNo"), 0); break;
                case "g_betoption": OnBetOption(data); break;
                case "g_makepot": MakePots(data.GetIntArray("pots")); break;
                case "g_showdown": OnShowDown(data); break;
                case "g_buyjackpotsuccess": Controller.OnBuyJackpot(true, data.GetUnstableNumber("amount")); break;
                case "g_updateglobaljackpot": Controller.UpdateGlobalJackpot(data.GetUnstableNumber("globalJackpot")); break;
                case "g_levelinfo": OnLevelInfo(data); break;
                case "g_break": Controller.UpdateBreak(data.GetUnstableNumberInt32("breakTime")); break;
                case "g_opendelay": Controller.UpdateBreak(data.GetUnstableNumberInt32("openDelayTime"), true); break;
                case "g_rank": Controller.UpdateRank(data.GetUnstableNumberInt32("rank"), data.GetUnstableNumberInt32("remain"), data.GetUnstableNumberInt32("total")); break;
                case "g_sitout": Controller.SitOut(data.GetUnstableNumberInt32("seatNo"), data.GetBool("sitOut")); break;
                case "g_changeroom": Controller.ChangeRoom(data.GetUnstableNumberInt32("tableId")); break;
                case "g_chat": Controller.ShowChatMessage(data.GetUnstableNumberInt32("seatNo"), data.GetUtfString("message")); break;
                case "g_emoji": OnEmoticon(data); break;
                case "g_finishgame": Controller.IsGameRunning = false; Controller.CaptureScreenShot(0); break;
                case "joinRoomByTableId":
                    if (isChangeRoomFlag) { Controller.ClearHand(); Controller.ClearWinners(); Controller.ResetActStatus(); Controller.ClearSeats(); Joined(); }
                    isChangeRoomFlag = false;
                    UIManage.HideLoading();
                    break;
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
                    return;
                case "g_topup":
                    if (errorCode == 9) { Controller.CheckAvailableSeat(); return; }
                    errorMessage = "SP_TOPUP_ERROR";
                    break;
                case "g_sit":
                    Controller.CancelSeatRequest();
                    if (errorMessage == "SEAT_SAME_TABLE_EXCEPTION") errorMessage = "SIT_SAME_TABLE_EXCEPTION";
                    break;
                case "g_act":
                    if (errorMessage == "FAILED") errorMessage = "INVALID_TURN";
                    break;
            }
            string text = DWLocalizationManager.GetString(errorMessage);
            UIManage.ShowMessageDialog(string.Empty, string.IsNullOrEmpty(text) ? errorMessage : text, UIMessageDialogActionStyle.Ok,
                cmd == "joinRoomByTableId" ? dialogAction => Controller.GoToLobby() : (Action<UIMessageDialogAction>)null);
        }

        void OnGetInfo(ISFSObject data)
        {
            string tableName = data.GetUtfString("tableName") + string.Empty;
            double minBuy = data.GetUnstableNumber("minBuy");
            double maxBuy = data.GetUnstableNumber("maxBuy");
            double sb = data.GetUnstableNumber("smallBlind");
            double bb = data.GetUnstableNumber("bigBlind");
            double ante = data.GetUnstableNumber("anteBlind");
            int maxPlayer = data.GetUnstableNumberInt32("maxPlayer");

            Controller.UpdateMinBuy(minBuy);
            Controller.UpdateMaxBuy(maxBuy);
            Controller.UpdateAnteBlind(ante);
            Controller.UpdateSmallBlind(sb);
            Controller.UpdateBigBlind(bb);
            Controller.UpdateGameNo(data.GetUnstableNumberInt32("gameNo"));
            Controller.UpdateRoomName(string.Format("<color=yellow>{0}</color>\n{1}/{2}\n{3}/{4}", tableName.ToUpper(),
                DWUtils.Convert2UnitMoney(minBuy, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                DWUtils.Convert2UnitMoney(maxBuy, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                DWUtils.Convert2UnitMoney(sb, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                DWUtils.Convert2UnitMoney(bb, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B")));

            ISFSObject prizes = data.GetSFSObject("jackpotPrizeList");
            if (prizes != null)
                Controller.UpdateBuyJackpotPrice(new[] { prizes.GetUnstableNumber("prize1"), prizes.GetUnstableNumber("prize2"), prizes.GetUnstableNumber("prize3") });

            Controller.UpdateMaxPlayer(maxPlayer);
            Controller.UpdateBetTime(data.GetUnstableNumberInt32("betTime") - 3);
            Controller.UpdateDealerButtonPosition(data.GetUnstableNumberInt32("dealerBtn"));
            if (data.ContainsKey("pots")) MakePots(data.GetIntArray("pots"));

            // players at the table; those in the hand get their cards (face down if unknown)
            var seatCards = new Dictionary<int, STCardData[]>();
            var seatsIn = new List<int>();
            ISFSArray players = data.GetSFSArray("players");
            for (int i = 0; players != null && i < players.Size(); i++)
            {
                ISFSObject p = players.GetSFSObject(i);
                OnSit(p);
                int[] cards = p.GetIntArray("cards");
                if (cards == null || cards.Length == 0) continue;
                int seatNo = p.GetUnstableNumberInt32("seatNo");
                seatsIn.Add(seatNo);
                if (Array.TrueForAll(cards, c => c != 0)) seatCards.Add(seatNo, ConvertCardFromCodes(cards));
                else seatCards.Add(seatNo, new STCardData[cards.Length]);
            }
            Controller.ClearCards();
            Controller.DistributeHoleCards(seatCards, seatsIn);
            Controller.ShowCommunityCard(ConvertCardFromCodes(data.GetIntArray("communityCards")));

            Controller.CheckAvailableSeat();
            UIManage.IsLoadingModelVisible = false;
            Controller.AutoTakeSit();
        }

        void OnLevelInfo(ISFSObject data)
        {
            Controller.UpdateLevel(data.GetUnstableNumberInt32("level"), data.GetUnstableNumberInt32("maxLevel"), data.GetUnstableNumber("smallBlind"),
                data.GetUnstableNumber("bigBlind"), data.GetUnstableNumber("ante"), data.GetUnstableNumberInt32("nextLevelTime"));
        }

        void OnSit(ISFSObject p)
        {
            UIManage.HideLoading();
            Controller.Sit(p.GetUnstableNumberInt32("seatNo"), p.GetUtfString("userId"), p.GetUtfString("nickName"),
                p.GetUnstableNumber("buyIn"), p.GetUnstableNumber("betAmount"), p.GetUnstableNumber("balance"), p.GetUtfString("avatar"));
        }

        void OnStartGame(ISFSObject data)
        {
            string[] userIds = data.GetUtfStringArray("userIds") ?? new string[0];
            Controller.UpdateGameNo(data.GetUnstableNumberInt32("gameNo"));
            Controller.ClearCards();
            Controller.ResetActStatus();
            Controller.IsGameRunning = Controller.Model.IsMePlaying;
            Controller.View.PrebetResetAction();
            Controller.View.ActivePrebetActionBG = false;
            Controller.DistributeHoleCards(userIds);
        }

        // act codes of g_act: 1 small blind, 2 big blind, 3 ante, 4 check, 5 call, 6 bet, 7 raise, 8 all-in, 9 fold
        void OnAct(ISFSObject data)
        {
            var act = GetPlayerStatus(data.GetUnstableNumberInt32("act"));
            if (!data.GetBool("abnormal"))
            {
                Controller.ClearCurrentTurn();
                if (act == DWPokerTournamentSeatModel.StatusEnum.SB || act == DWPokerTournamentSeatModel.StatusEnum.BB)
                    Controller.View.ActivePrebetActionBG = Controller.Model.IsMePlaying;
            }
            Controller.PlayerAct(act, data.GetUnstableNumberInt32("seatNo"), data.GetUnstableNumber("amount"));
        }

        void OnDealHole(ISFSObject data)
        {
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            Controller.ShowMeHoleCards(seatNo, ConvertCardFromCodes(data.GetIntArray("cards")));
            Controller.View.UpdatePrebetAction(0, Controller.Model.MeChips, true);
        }

        // community cards: state FLOP (3 cards), TURN or RIVER (1 card)
        void OnDealCommunity(ISFSObject data)
        {
            STCardData[] cards = ConvertCardFromCodes(data.GetIntArray("cards"));
            switch (data.GetUtfString("state"))
            {
                case "FLOP":
                    if (cards.Length < 3) return;
                    Controller.ShowFlopCards(cards[0].rank, cards[0].suit, cards[1].rank, cards[1].suit, cards[2].rank, cards[2].suit);
                    break;
                case "TURN":
                    if (cards.Length > 0) Controller.ShowTurnCard(cards[0].rank, cards[0].suit);
                    break;
                case "RIVER":
                    if (cards.Length > 0) Controller.ShowRiverCard(cards[0].rank, cards[0].suit);
                    break;
            }
            Controller.View.UpdatePrebetAction(0, Controller.Model.MeChips, true);
        }

        void OnHandValue(ISFSObject data)
        {
            int handType = data.GetUnstableNumberInt32("handType");
            STCardData[] cards = ConvertCardFromCodes(data.GetIntArray("handResult"));
            Controller.UpdateCardRankProgress(handType, cards);
            int seatNo = Controller.GetUserSeatNo();
            if (seatNo > 0) Controller.ShowHandCardValue(seatNo, handType, cards);
        }

        // no-limit: callAmount, minRaise, maxRaise (the raise slider; 0 when no raise is allowed)
        void OnBetOption(ISFSObject data)
        {
            int seatNo = data.GetUnstableNumberInt32("seatNo");
            if (seatNo < 1 || seatNo > Controller.Model.seats.Count) return;
            var seat = Controller.GetSeatById(seatNo);
            string userId = data.GetUtfString("userId");
            if (seat.IsEmpty || !seat.IsMe || (!string.IsNullOrEmpty(userId) && !userId.Equals(seat.userId, StringComparison.CurrentCultureIgnoreCase))) return;
            double call = data.GetUnstableNumber("callAmount");
            double minRaise = data.GetUnstableNumber("minRaise"), maxRaise = data.GetUnstableNumber("maxRaise");
            Controller.BetOption(GetBetState(call, seat.chips, maxRaise), seat.chips, call, minRaise, maxRaise);
        }

        void OnShowDown(ISFSObject data)
        {
            Controller.ClearCurrentTurn();
            int potId = data.GetUnstableNumberInt32("potId");
            double potAmount = data.GetUnstableNumber("potAmount");
            var winnerSeats = new List<int>();
            ISFSArray winners = data.GetSFSArray("winners");
            for (int i = 0; winners != null && i < winners.Size(); i++)
            {
                ISFSObject w = winners.GetSFSObject(i);
                int seatNo = w.GetUnstableNumberInt32("seatNo");
                double win = w.GetUnstableNumber("winAmount"), fee = w.GetUnstableNumber("feeAmount");
                winnerSeats.Add(seatNo);
                if (w.ContainsKey("isRefunded") && w.GetBool("isRefunded"))
                {
                    Controller.MakePot(potId, 0);
                    Controller.ShowRefundWinner(seatNo, potId, win);
                }
                else if (!w.ContainsKey("handType")) Controller.ShowDefaultWinner(seatNo, win, fee);
                else
                {
                    int handType = w.GetUnstableNumberInt32("handType");
                    STCardData[] result = ConvertCardFromCodes(w.GetIntArray("handResult"));
                    Controller.ShowWinner(potId, seatNo, potAmount, win, fee, ConvertCardFromCodes(w.GetIntArray("cards")));
                    Controller.ShowCardRankWinner(handType, result);
                    Controller.ShowHandCardValue(seatNo, handType, result);
                    Controller.HighlightCommunityCards(result);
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
            Controller.View.ActivePrebetActionBG = false;
            Controller.IsGameRunning = false;
        }

        void OnEmoticon(ISFSObject data)
        {
            string[] emo = (data.GetUtfString("emo") + "_").Split('_');
            Controller.ShowSticker(data.GetUnstableNumberInt32("seatNo"), emo[0], emo[1]);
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
            if (!isChangeRoomFlag) Controller.GoToLobby();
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
        // once logged in to the tournament's server: the table of this tournament
        public void Joined()
        {
            if (!IsValid) return;
            Singleton<DWSceneManager>.Instance.StartCoroutine(_Joined());
        }

        IEnumerator _Joined()
        {
            float timeOutAt = Time.fixedTime + 15f;
            while (!Connector.IsLoggedIn && Time.fixedTime < timeOutAt)
                yield return null;
            var tour = DWGlobal.Instance.RoomTourInfo;
            Send(SmartFox2XRequest.Create("g_getinfo", tour == null ? new SFSObject() : new SFSObject().Append("tid", tour.TableId)));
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

        // no-limit: a raise of all the chips left is an all-in
        public void SendBetOrRaise(double amount)
        {
            if (amount >= Controller.Model.MeChips + Controller.Model.MeCallChips) Act("allin");
            else Act("raise", amount);
        }

        public void SendFold() { Act("fold"); }
        public void SendSitOut(bool sitOut) { Send(SmartFox2XRequest.Create("g_sitout", new SFSObject().Append("sitOut", sitOut))); }
        public void SendStandUp() { Send(SmartFox2XRequest.Create("g_standup")); }
        public void SendCheckBalance() { Send(SmartFox2XRequest.Create("g_balance", new SFSObject())); }
        public void SendTakeSeat(int seatNo, double buyIn) { Send(SmartFox2XRequest.Create("g_sit", new SFSObject().Append("seatNo", seatNo).Append("buyIn", Convert.ToInt32(buyIn)))); }
        public void SendTopUp(double amount) { Send(SmartFox2XRequest.Create("g_topup", new SFSObject().Append("buyIn", Convert.ToInt32(amount)))); }
        public void SendBuyJackpot(double amount) { Send(SmartFox2XRequest.Create("g_buyjackpot", new SFSObject().Append("isBuy", true).Append("amount", Convert.ToInt32(amount)))); }
        public void SendUnBuyJackpot() { Send(SmartFox2XRequest.Create("g_buyjackpot", new SFSObject().Append("isBuy", false).Append("amount", 0))); }
        public void SendChat(string message) { Send(SmartFox2XRequest.Create("g_chat", new SFSObject().Append("message", message))); }
        public void SendEmo(string emo) { Send(SmartFox2XRequest.Create("g_emoji", new SFSObject().Append("emo", emo))); }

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
        #endregion

        // the buttons the view shows: check or call, with bet or raise when a raise is allowed; all-in when the call takes every chip
        public static DWPokerTournamentSeatModel.StatusEnum GetBetState(double call, double chips, double maxRaise)
        {
            if (call > 0 && call >= chips) return DWPokerTournamentSeatModel.StatusEnum.AllIn;
            if (maxRaise > 0) return call > 0 ? DWPokerTournamentSeatModel.StatusEnum.Raise : DWPokerTournamentSeatModel.StatusEnum.Bet;
            return call > 0 ? DWPokerTournamentSeatModel.StatusEnum.Call : DWPokerTournamentSeatModel.StatusEnum.Check;
        }

        static DWPokerTournamentSeatModel.StatusEnum GetPlayerStatus(int state)
        {
            switch (state)
            {
                case 1: return DWPokerTournamentSeatModel.StatusEnum.SB;
                case 2: return DWPokerTournamentSeatModel.StatusEnum.BB;
                case 3: return DWPokerTournamentSeatModel.StatusEnum.Ante;
                case 4: return DWPokerTournamentSeatModel.StatusEnum.Check;
                case 5: return DWPokerTournamentSeatModel.StatusEnum.Call;
                case 6: return DWPokerTournamentSeatModel.StatusEnum.Bet;
                case 7: return DWPokerTournamentSeatModel.StatusEnum.Raise;
                case 8: return DWPokerTournamentSeatModel.StatusEnum.AllIn;
                case 9: return DWPokerTournamentSeatModel.StatusEnum.Fold;
                default: return DWPokerTournamentSeatModel.StatusEnum.None;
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
