// Own game-server controller of Poker NiuNiu on SmartFox 2X (extension requests g_*), after the NiuNiu network and the Super Ten 2X controller, with the banker and multiplier steps.
using System;
using System.Collections.Generic;
using CodeLib.Controller.Games.PokerNiuNiu;
using Ralnerex.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using SmartFox;
using SmartFox.V2X;
using Valvanix.Manager;
using static Frameworks.Casino.STCard;

namespace Valvanix.Games.PokerNiuNiu.Network
{
    public class DWPokerNiuNiuNetworkController2X : SmartFoxController, DWPokerNiuNiuControllerInterface
    {
        public DWPokerNiuNiuApplication Controller { get; private set; }

        public DWPokerNiuNiuNetworkController2X(DWPokerNiuNiuApplication controller) : base(SFSInterface.V2X)
        {
            Controller = controller;
            SubscribeEvents(Connector);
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
                UIManage.HideLoading();
                UIManage.IsLoadingModelVisible = false;
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(sfsObject.GetUtfString("errorMessage")), UIMessageDialogActionStyle.Ok);
                return;
            }
            switch (cmd)
            {
                case "g_getinfo": OnGetInfo(data); break;
                case "g_balance": Controller.UpdateBalance(data.GetUnstableNumber("balance")); break;
                case "g_sit": OnSit(data); break;
                case "g_standup": Controller.Stand(data.GetUnstableNumberInt32("seatNo"), data.GetUtfString("userId")); break;
                case "g_clear": Controller.ClearHand(); break;
                case "g_startgame": Controller.StartGame(data.GetUnstableNumberInt32("gameNo"), data.GetIntArray("seats")); break;
                case "g_dealerbuttonchange": Controller.ChooseDealer(data.GetUnstableNumberInt32("seatNo")); break;
                case "g_askmultiplier": Controller.AskMultiplier(data.GetIntArray("multipliers"), data.GetUnstableNumberInt32("time")); break;
                case "g_multiplier": Controller.SetMultiplier(data.GetUnstableNumberInt32("seatNo"), data.GetUnstableNumberInt32("multiplier")); break;
                case "g_startbet": Controller.StartBet(data.GetUnstableNumberInt32("time")); break;
                case "g_bet": Controller.PlayerBet(data.GetUnstableNumberInt32("seatNo"), data.GetUnstableNumber("amount"), data.GetUnstableNumber("buyIn")); break;
                case "g_dealhole": Controller.DealCards(data.GetUnstableNumberInt32("seatNo"), ConvertCardFromCodes(data.GetIntArray("cards")), data.GetUnstableNumberInt32("time")); break;
                case "g_arrange": Controller.PlayerArranged(data.GetUnstableNumberInt32("seatNo")); break;
                case "g_showdown": OnShowDown(data); break;
                case "g_finishgame": Controller.IsGameRunning = false; if (Controller.Model.IsMePlaying) Controller.View.CaptureScreenShot(); break;
                case "g_buyjackpotsuccess": Controller.OnBuyJackpot(data.GetBool("isBuy"), data.GetUnstableNumber("amount")); break;
                case "g_updateglobaljackpot": Controller.View.UpdateGlobalJackpot(data.GetUnstableNumber("amount")); break;
                case "g_winjackpot": Controller.View.ShowJackPotWinner(data.GetUtfString("userId"), data.GetUnstableNumber("amount")); break;
                case "g_chat": Controller.ShowChatMessage(data.GetUnstableNumberInt32("seatNo"), data.GetUtfString("message")); break;
                case "g_emoji": Controller.ShowSticker(data.GetUnstableNumberInt32("seatNo"), data.GetUtfString("emo")); break;
                case "g_runningtext": Controller.View.RunningText = data.GetUtfString("message"); break;
            }
        }

        void OnGetInfo(ISFSObject data)
        {
            Controller.Model.ante = data.GetUnstableNumber("ante");
            Controller.Model.UpdateTableInfo(data.GetUnstableNumberInt32("minBuy"), data.GetUnstableNumberInt32("maxBuy"), data.GetUnstableNumberInt32("maxPlayer"));
            Controller.View.UpdateMaxPlayer(data.GetUnstableNumberInt32("maxPlayer"));
            Controller.View.UpdateGameNo(data.GetUnstableNumberInt32("gameNo"));
            Controller.View.UpdateRoomName(string.Format("{0}\n{1}", data.GetUtfString("tableName").ToUpper(), DWUtils.ConvertToCurrencyWithoutFloating(Controller.Model.ante)));
            ISFSArray players = data.GetSFSArray("players");
            for (int i = 0; players != null && i < players.Size(); i++) OnSit(players.GetSFSObject(i));
            if (data.ContainsKey("dealerSeatNo")) Controller.ChooseDealer(data.GetUnstableNumberInt32("dealerSeatNo"));
            UIManage.IsLoadingModelVisible = false;
        }

        void OnSit(ISFSObject p)
        {
            Controller.Sit(p.GetUnstableNumberInt32("seatNo"), p.GetUtfString("userId"), p.GetUtfString("nickName"), p.GetUnstableNumber("buyIn"), p.GetUnstableNumber("balance"));
        }

        // results: [{seatNo, cards (3 picked then 2), handType, handName, winAmount, feeAmount}]
        void OnShowDown(ISFSObject data)
        {
            ISFSArray results = data.GetSFSArray("results");
            for (int i = 0; results != null && i < results.Size(); i++)
            {
                ISFSObject r = results.GetSFSObject(i);
                Controller.ShowResult(r.GetUnstableNumberInt32("seatNo"), ConvertCardFromCodes(r.GetIntArray("cards")), r.GetUnstableNumberInt32("handType"),
                    r.GetUtfString("handName"), r.GetUnstableNumber("winAmount"), r.GetUnstableNumber("feeAmount"), r.GetUnstableNumber("buyIn"));
            }
            Controller.IsGameRunning = false;
        }

        private void OnUserLeaveRoom(int roomId, string user, bool isMe)
        {
            if (isMe) Controller.GoToLobby();
        }

        private void OnConnectionLost(string reason)
        {
            UIManage.IsLoadingModelVisible = false;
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

        public void SendChat(string message) { Send(SmartFox2XRequest.Create("g_chat", new SFSObject().Append("message", message))); }
        public void SendEmo(string emo) { Send(SmartFox2XRequest.Create("g_emoji", new SFSObject().Append("emo", emo))); }
        public void SendTakeSeat(int seatNo, double buyIn) { Send(SmartFox2XRequest.Create("g_sit", new SFSObject().Append("seatNo", seatNo).Append("buyIn", Convert.ToInt32(buyIn)))); }
        public void SendStandUp() { Send(SmartFox2XRequest.Create("g_standup")); }
        public void SendMultiplier(int multiplier) { Send(SmartFox2XRequest.Create("g_multiplier", new SFSObject().Append("multiplier", multiplier))); }
        public void SendBet(double amount) { Send(SmartFox2XRequest.Create("g_bet", new SFSObject().Append("amount", Convert.ToInt32(amount)))); }
        public void SendBuyJackpot(double amount) { Send(SmartFox2XRequest.Create("g_buyjackpot", new SFSObject().Append("isBuy", true).Append("amount", Convert.ToInt32(amount)))); }
        public void SendUnBuyJackpot() { Send(SmartFox2XRequest.Create("g_buyjackpot", new SFSObject().Append("isBuy", false).Append("amount", 0))); }

        // the three picked cards first, then the other two
        public void SendArrange(List<STCardData> cards)
        {
            var codes = new int[cards.Count];
            for (int i = 0; i < cards.Count; i++) codes[i] = (Array.IndexOf(Suits, cards[i].suit) + 1) * 100000 + (int)cards[i].rank;
            Send(SmartFox2XRequest.Create("g_arrange", new SFSObject().Append("cards", codes)));
        }

        // card code: suit * 100000 + rank (1 or 14 ace .. 13 king); suits 1 spade, 2 club, 3 heart, 4 diamond
        static readonly STCardSuit[] Suits = { STCardSuit.Spade, STCardSuit.Club, STCardSuit.Heart, STCardSuit.Diamond };

        static STCardData[] ConvertCardFromCodes(int[] codes)
        {
            if (codes == null) return new STCardData[0];
            var cards = new List<STCardData>();
            foreach (int code in codes)
            {
                int rank = code % 100000, suit = code / 100000;
                if (rank == 14) rank = 1;
                if (rank < 1 || rank > 13 || suit < 1 || suit > 4) { DW.WarnFormat("Failed card code {0}", code); continue; }
                cards.Add(new STCardData { rank = (STCardRank)rank, suit = Suits[suit - 1] });
            }
            return cards.ToArray();
        }
    }
}
