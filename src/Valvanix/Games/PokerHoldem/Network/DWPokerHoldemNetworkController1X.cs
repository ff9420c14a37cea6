// Own game-server controller of Texas Hold'em on SmartFox 1X (extension "txh_ext", JSON "_cmd" replies), after the Ceme, CK and Casino War 1X controllers.
using System;
using System.Collections;
using System.Collections.Generic;
using CodeLib.Controller.Games.PokerHoldem;
using CodeLib.Controller.Games.PokerHoldem.Model;
using LitJson;
using Ralnerex.UI;
using SmartFox.V1X;
using SmartFoxClientAPI.Data;
using SmartFox;
using Valvanix.API.Response;
using Valvanix.Manager;
using static Frameworks.Casino.STCard;

namespace Valvanix.Games.PokerHoldem.Network
{
    public class DWPokerHoldemNetworkController1X : SmartFoxController, DWPokerHoldemControllerInterface
    {
        public string extensionName = "txh_ext";

        private bool _gotInfo = false;

        public DWPokerHoldemNetworkController1X(DWPokerHoldemApplication controller) : base(SFSInterface.V1X)
        {
            this.Controller = controller;
            SubscribeEvents(Connector);
        }

        public DWPokerHoldemApplication Controller { get; private set; }

        public DWListTableResponse.DWPokerHoldemTableInfo TableInfo { get; set; }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Controller.RequestExitToLobby();
        }

        protected override void SubscribeEvents(SmartfoxConnector connector)
        {
            connector.On1XJSONExtensionResponse += OnExtensionResponse;
            connector.OnConnectionLost += OnConnectionLost;
            connector.OnPublicMessage += OnPublicMessage;
        }

        protected override void UnSubscribeEvents(SmartfoxConnector connector)
        {
            connector.On1XJSONExtensionResponse -= OnExtensionResponse;
            connector.OnConnectionLost -= OnConnectionLost;
            connector.OnPublicMessage -= OnPublicMessage;
        }

        #region SmartFoxController
        private void OnConnectionLost(string reason)
        {
            if (!IsValid)
                return;

            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();
            UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("messdc"),
                UIMessageDialogActionStyle.Ok, dialogAction => Controller.GoToLobby(), null, "General");
        }

        private void OnPublicMessage(string message, string user, int roomId, object data)
        {
            int seatNo = Controller.GetSeatNoByUserId(user);
            if (seatNo > 0) Controller.ShowChatMessage(seatNo, message);
        }

        // seats on the wire are 0-based ("id"), the table's are 1-based
        private void OnExtensionResponse(JsonData json)
        {
            if (!IsValid || json == null)
                return;

            string cmd = json.GetString("_cmd");
            Log(string.Format("Json data, cmd: {0}, data: {1} ", cmd, json.ToJson()));
            if (cmd != "getCondition" && cmd != "runningText" && !_gotInfo)
                return;

            switch (cmd)
            {
                case "getCondition": OnGetInfo(json); break;
                case "userData":
                    Controller.UpdateUserBalance(json.GetUnstableNumber("cash"));
                    if (Controller.View.m_cashDialogView.gameObject.activeSelf && Controller.GetUserSeatNo() < 0) Controller.ShowBuyInDialog();
                    break;
                case "setPlayerInGame":
                    UIManage.HideLoading();
                    Controller.Sit(SeatOf(json), json.GetString("name"), json.GetString("name"), json.GetUnstableNumber("cash"), 0, json.GetUnstableNumber("balance"));
                    Controller.CheckAvailableSeat();
                    break;
                case "setStandUpPlayer":
                    int seatNo = SeatOf(json);
                    Controller.Stand(seatNo, Controller.GetSeatById(seatNo).userId);
                    Controller.CheckAvailableSeat();
                    break;
                case "askTopUp": Controller.ShowBuyInTopUpDialog(json.GetUnstableNumberInt32("time")); break;
                case "askQuickBuyIn": Controller.RequestQuickBuyIn(); break;
                case "topUp":
                    UIManage.IsLoadingModelVisible = false;
                    Controller.SetPlayerBuyIn(SeatOf(json), json.GetUnstableNumber("cash"), true);
                    break;
                case "newCondition":
                    Controller.ClearCards(); Controller.ClearHand(); Controller.ClearWinners(); Controller.ResetActStatus();
                    break;
                case "gameStarted": OnGameStart(json); break;
                case "dealerButton": Controller.UpdateDealerButtonPosition(SeatOf(json)); break;
                case "holeCards": Controller.ShowMeHoleCards(SeatOf(json), Cards(json["cards"])); break;
                case "turnPlayer": Controller.ClearCurrentTurn(); Controller.MakeTurn(SeatOf(json), json.GetUnstableNumberInt32("time")); break;
                case "betOption": OnBetOption(json); break;
                case "playerAction": OnPlayerAction(json); break;
                case "flop":
                    var flop = Cards(json["cards"]);
                    if (flop.Length == 3) Controller.ShowFlopCards(flop[0].rank, flop[0].suit, flop[1].rank, flop[1].suit, flop[2].rank, flop[2].suit);
                    break;
                case "turn":
                    var turn = Cards(json["cards"]);
                    if (turn.Length > 0) Controller.ShowTurnCard(turn[0].rank, turn[0].suit);
                    break;
                case "river":
                    var river = Cards(json["cards"]);
                    if (river.Length > 0) Controller.ShowRiverCard(river[0].rank, river[0].suit);
                    break;
                case "makePot": OnMakePot(json); break;
                case "showDown": OnShowDown(json); break;
                case "buyJackpot": Controller.OnBuyJackpot(json.GetUnstableNumberInt32("success") == 1, json.GetUnstableNumber("amount")); break;
                case "updateJackpotAmout": Controller.UpdateGlobalJackpot(json.GetUnstableNumber("jackpotAmoutNow")); break;
                case "jackpotWinnerAnimation":
                    Controller.ShowJackPotWinner(-1, json.GetString("winnerJackpotName"), json.GetUnstableNumber("jackpotGift"), json.GetString("prizeName"));
                    break;
                case "runningText":
                    string text = json.GetString("txtRunningText");
                    if (!string.IsNullOrEmpty(text)) Controller.ShowRunningText(text);
                    break;
                case "notSufficient":
                    UIManage.HideLoading();
                    Controller.View.doStopActionLoading();
                    UIManage.ShowMessageDialog("Message", DWLocalizationManager.GetString("no_enough_balance"), UIMessageDialogActionStyle.Ok, null, null, "General");
                    break;
                case "leaverResponse":
                    Controller.IsExitToLobbyRunning = false;
                    Controller.GoToLobby();
                    break;
            }
        }

        private void OnGetInfo(JsonData json)
        {
            if (_gotInfo)
                return;
            _gotInfo = true;
            TableInfo = DWGlobal.Instance.Table as DWListTableResponse.DWPokerHoldemTableInfo;

            double minBuy = json.GetUnstableNumber("minBuyIn");
            double maxBuy = json.GetUnstableNumber("maxBuyIn");
            double sb = json.GetUnstableNumber("smallBlind");
            double bb = json.GetUnstableNumber("bigBlind");
            int maxPlayer = json.GetUnstableNumberInt32("maxUser");
            string tableName = TableInfo != null ? TableInfo.TableName : string.Empty;

            Controller.ApplyLayouts(maxPlayer);
            Controller.UpdateMinBuy(minBuy);
            Controller.UpdateMaxBuy(maxBuy);
            Controller.UpdateSmallBlind(sb);
            Controller.UpdateBigBlind(bb);
            Controller.UpdateMaxPlayer(maxPlayer);
            Controller.UpdateBetTime(json.GetUnstableNumberInt32("betTime"));
            Controller.UpdateRoomName(string.Format("{0}\n<color=yellow>{1}/{2}</color>", (tableName + string.Empty).ToUpper(),
                DWUtils.Convert2UnitMoney(sb, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                DWUtils.Convert2UnitMoney(bb, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B")));
            Controller.UpdateBuyJackpotPrice(new double[] { 100, 500, 1000 });

            JsonData names = json.ContainsKey("playerName") ? json["playerName"] : null;
            JsonData cash = json.ContainsKey("playerCash") ? json["playerCash"] : null;
            JsonData bets = json.ContainsKey("playerBet") ? json["playerBet"] : null;
            for (int i = 0; names != null && i < names.Count && i < maxPlayer; i++)
            {
                string name = names.GetString(i);
                if (string.IsNullOrEmpty(name))
                    continue;
                Controller.Sit(i + 1, name, name, cash.GetUnstableNumber(i), bets != null ? bets.GetUnstableNumber(i) : 0, 0);
            }
            Controller.UpdateDealerButtonPosition(json.GetUnstableNumberInt32("dealer") + 1);
            Controller.UpdateUserBalance(DWGlobal.Instance.CurrencyInfo.Balance);
            Controller.CheckAvailableSeat();
            UIManage.IsLoadingModelVisible = false;
            Controller.AutoTakeSit();
        }

        private void OnGameStart(JsonData json)
        {
            Controller.UpdateGameNo(json.GetUnstableNumberInt32("period"));
            Controller.ClearCards();
            Controller.ResetActStatus();
            Controller.Model.IsGameRunning = Controller.Model.IsMePlaying;
            Controller.View.PrebetResetAction();
            JsonData players = json.ContainsKey("players") ? json["players"] : null;
            var userIds = new List<string>();
            for (int i = 0; players != null && i < players.Count; i++) userIds.Add(players.GetString(i));
            Controller.DistributeHoleCards(userIds.ToArray());
        }

        private void OnBetOption(JsonData json)
        {
            var seat = Controller.GetSeatById(SeatOf(json));
            if (seat == null || !seat.IsMe)
                return;
            double call = json.GetUnstableNumber("call");
            double maxRaise = json.GetUnstableNumber("maxRaise");
            Controller.BetOption(DWPokerHoldemNetworkController2X.GetBetState(call, seat.chips, maxRaise), seat.chips, call, json.GetUnstableNumber("minRaise"), maxRaise);
        }

        private void OnPlayerAction(JsonData json)
        {
            DWPokerHoldemSeatModel.StatusEnum act;
            switch (json.GetString("act"))
            {
                case "sb": act = DWPokerHoldemSeatModel.StatusEnum.SB; break;
                case "bb": act = DWPokerHoldemSeatModel.StatusEnum.BB; break;
                case "check": act = DWPokerHoldemSeatModel.StatusEnum.Check; break;
                case "call": act = DWPokerHoldemSeatModel.StatusEnum.Call; break;
                case "bet": act = DWPokerHoldemSeatModel.StatusEnum.Bet; break;
                case "raise": act = DWPokerHoldemSeatModel.StatusEnum.Raise; break;
                case "allin": act = DWPokerHoldemSeatModel.StatusEnum.AllIn; break;
                case "fold": act = DWPokerHoldemSeatModel.StatusEnum.Fold; break;
                default: return;
            }
            Controller.ClearCurrentTurn();
            Controller.PlayerAct(act, SeatOf(json), json.GetUnstableNumber("amount"));
        }

        private void OnMakePot(JsonData json)
        {
            JsonData pots = json["pots"];
            Controller.ResetActStatus(true);
            Controller.Model.totalPot = 0;
            for (int i = pots.Count; i >= 1; i--)
            {
                Controller.CollectPostChips(i);
                Controller.MakePot(i, pots.GetUnstableNumber(i - 1));
            }
            Controller.ClearPlayersCall();
        }

        // winners: [{id, win, fee, cards?, handType?}]; without a hand the others folded
        private void OnShowDown(JsonData json)
        {
            Controller.ClearCurrentTurn();
            int potId = json.GetUnstableNumberInt32("potId");
            JsonData winners = json.ContainsKey("winners") ? json["winners"] : null;
            var winnerSeats = new List<int>();
            for (int i = 0; winners != null && i < winners.Count; i++)
            {
                JsonData w = winners[i];
                int seatNo = SeatOf(w);
                winnerSeats.Add(seatNo);
                if (!w.ContainsKey("handType"))
                {
                    Controller.ShowDefaultWinner(seatNo, w.GetUnstableNumber("win"), w.GetUnstableNumber("fee"));
                    continue;
                }
                int handType = w.GetUnstableNumberInt32("handType");
                var hand = Cards(w["hand"]);
                Controller.ShowWinner(potId, seatNo, json.GetUnstableNumber("potAmount"), w.GetUnstableNumber("win"), w.GetUnstableNumber("fee"), Cards(w["cards"]));
                Controller.ShowCardRankWinner(handType, hand);
                Controller.ShowHandCardValue(seatNo, handType, hand);
            }
            JsonData losers = json.ContainsKey("losers") ? json["losers"] : null;
            for (int i = 0; losers != null && i < losers.Count; i++)
            {
                int seatNo = SeatOf(losers[i]);
                if (!winnerSeats.Contains(seatNo)) Controller.ShowLoser(seatNo, Cards(losers[i]["cards"]));
            }
            Controller.Model.IsGameRunning = false;
            Controller.CaptureScreenShot(1f);
        }
        #endregion

        #region Send event methods
        public void Joined()
        {
            TableInfo = DWGlobal.Instance.Table as DWListTableResponse.DWPokerHoldemTableInfo;
            _gotInfo = false;
            Send(SmartFox1XRequest.AsJson(extensionName, "userExist", new Hashtable().Put("sessionid", DWGlobal.Instance.Cookie)));
            Send(SmartFox1XRequest.AsJson(extensionName, "userJoin", new Hashtable().Put("name", DWGlobal.Instance.UserId)));
            Send(SmartFox1XRequest.AsJson(extensionName, "runningText", new Hashtable()));
        }

        public void Ping()
        {
            if (Connector.IsConnecting || !Connector.IsConnected || Connector.IsChangingServer)
                return;
            Connector.Send(SmartFox1XRequest.AsObject(extensionName, "cekUserData", new Hashtable().Put("_cmd", "cekUserData")));
            Connector.Send(SmartFox1XRequest.AsObject(extensionName, "cekGlobalJackpotMoney", new Hashtable().Put("_cmd", "cekGlobalJackpotMoney")));
        }

        public void GoToLobby()
        {
            if (!Connector.IsConnected)
            {
                Controller.GoToLobby();
                return;
            }
            Send(SmartFox1XRequest.AsJson(extensionName, "leaver", new Hashtable().Put("leaverName", DWGlobal.Instance.UserId)));
        }

        public void SendChat(string message)
        {
            Connector.SendPublicMessage(message);
        }

        public void SendTakeSeat(int seatNo, double buyIn)
        {
            Send(SmartFox1XRequest.AsJson(extensionName, "setCash", new Hashtable().Put("player", DWGlobal.Instance.UserId).Put("seat", seatNo - 1).Put("cash", Convert.ToInt32(buyIn))));
        }

        public void SendStandUp()
        {
            Send(SmartFox1XRequest.AsJson(extensionName, "standUpPlayer", new Hashtable().Put("idPlayer", Controller.GetUserSeatNo() - 1).Put("sessionid", DWGlobal.Instance.SessionId)));
        }

        public void SendTopUp(double amount)
        {
            Send(SmartFox1XRequest.AsJson(extensionName, "topUp", new Hashtable().Put("player", DWGlobal.Instance.UserId).Put("cash", Convert.ToInt32(amount))));
        }

        public void SendQuickBuyIn(double amount)
        {
            Send(SmartFox1XRequest.AsJson(extensionName, "quickBuyIn", new Hashtable().Put("player", DWGlobal.Instance.UserId).Put("cash", Convert.ToInt32(amount))));
        }

        public void SendCheckBalance()
        {
            Send(SmartFox1XRequest.AsObject(extensionName, "cekUserData", new Hashtable().Put("_cmd", "cekUserData")));
        }

        public void SendBuyJackpot(double amount)
        {
            Send(SmartFox1XRequest.AsJson(extensionName, "buyJackpot", new Hashtable().Put("isBuy", 1).Put("amount", Convert.ToInt32(amount))));
        }

        public void SendUnBuyJackpot()
        {
            Send(SmartFox1XRequest.AsJson(extensionName, "buyJackpot", new Hashtable().Put("isBuy", 0).Put("amount", 0)));
        }

        public void SendCheckOrCall(int amount = 0)
        {
            SendAction(amount > 0 ? "call" : "check", amount);
        }

        public void SendBetOrRaise(double amount)
        {
            SendAction(amount >= Controller.Model.MeChips + Controller.Model.MeCallChips ? "allin" : "raise", amount);
        }

        public void SendFold()
        {
            SendAction("fold", 0);
        }

        private void SendAction(string act, double amount)
        {
            Send(SmartFox1XRequest.AsJson(extensionName, "action", new Hashtable().Put("act", act).Put("amount", Convert.ToInt32(amount)).Put("seat", Controller.GetUserSeatNo() - 1)));
        }
        #endregion

        #region Support methods
        private static int SeatOf(JsonData json)
        {
            return json.GetUnstableNumberInt32("id") + 1;
        }

        private static STCardData[] Cards(JsonData codes)
        {
            if (codes == null || !codes.IsArray)
                return new STCardData[0];
            var list = new int[codes.Count];
            for (int i = 0; i < codes.Count; i++) list[i] = codes.GetUnstableNumberInt32(i);
            return DWPokerHoldemNetworkController2X.ConvertCardFromCodes(list);
        }
        #endregion
    }
}
