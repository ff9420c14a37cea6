// Own Samgong game network on SmartFox 1X: the protocol of its sibling dealer games (CK, Ceme 1X) with three cards.
using System.Collections;
using System.Collections.Generic;
using CodeLib.Controller.Games.Samgong;
using LitJson;
using Ralnerex.UI;
using SmartFox;
using SmartFox.V1X;
using SmartFoxClientAPI.Data;
using Valvanix.Manager;
using static Frameworks.Casino.STCard;

namespace Valvanix.Games.Samgong.Network
{
    public class DWSGNetworkController1X : SmartFoxController, DWSGControllerInterface
    {
        public CCSGApplication Controller { get; private set; }
        public string extensionName = "samgong";
        private bool _gameStarted = false;
        private bool _isGame;
        // client seat -> server chair - 1 (the dealer sits in client seat 0, server chair 4)
        private readonly int[] SeatNoMapping = new int[] { 3, 0, 1, 2, 4, 5, 6, 7 };
        private static readonly STCardSuit[] Suits = { STCardSuit.Spade, STCardSuit.Heart, STCardSuit.Diamond, STCardSuit.Club };

        public DWSGNetworkController1X(CCSGApplication controller) : base(SFSInterface.SFS1X)
        {
            this.Controller = controller;
            SubscribeEvents(Connector);
        }

        public void Joined()
        {
            _gameStarted = false;
            Connector.Send(SmartFox1XRequest.AsJson(extensionName, "userExist", SmartFoxDataExtension1X.Put(new Hashtable(), "sessionid", DWGlobal.Instance.Cookie)));
            Connector.Send(SmartFox1XRequest.AsJson(extensionName, "userJoin", SmartFoxDataExtension1X.Put(new Hashtable(), "name", DWGlobal.Instance.UserId)));
            Send(SmartFox1XRequest.AsJson(extensionName, "runningText", new Hashtable()));
        }

        public void Ping()
        {
            if (Connector.IsConnecting || !Connector.IsConnected || Connector.IsChangingServer)
                return;
            Connector.Send(SmartFox1XRequest.AsObject(extensionName, "cekUserData", SmartFoxDataExtension1X.Put(new Hashtable(), "_cmd", "cekUserData")));
        }

        protected override void SubscribeEvents(SmartfoxConnector connector)
        {
            connector.On1XJSONExtensionResponse += OnExtensionResponse;
            connector.OnConnectionLost += OnConnectionLost;
            connector.OnJoinRoom += JoinRoom;
        }

        protected override void UnSubscribeEvents(SmartfoxConnector connector)
        {
            connector.On1XJSONExtensionResponse -= OnExtensionResponse;
            connector.OnConnectionLost -= OnConnectionLost;
            connector.OnJoinRoom -= JoinRoom;
        }

        private void OnConnectionLost(string reason)
        {
            if (!IsValid) return;
            Log(string.Format("OnConnectionLost: reason={0}", reason));
            UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("messdc"), UIMessageDialogActionStyle.Ok, delegate (UIMessageDialogAction dialogAction)
            {
                Controller.ExitToLobbyScene();
            });
        }

        private void JoinRoom(bool success, string error, int errorCode, int roomId)
        {
            if (!IsValid) return;
            if (_isGame)
            {
                // the lobby room joined again: the table was left
                Controller.ExitToLobbyScene();
            }
            else if (success)
            {
                _isGame = true;
            }
        }

        private void OnExtensionResponse(JsonData data)
        {
            if (!IsValid || data == null) return;
            string cmd = SmartFoxDataExtension1X.GetString(data, "_cmd");
            if ((cmd == "leaverResponse" || cmd == "limitRoom") && !_gameStarted)
                Controller.ExitToLobbyScene();
            if (cmd != "getCondition" && !_gameStarted && cmd != "runningText")
                return;
            switch (cmd)
            {
                case "getCondition": OnGetInfo(data); break;
                case "roomCounDount": OnStartBet(data); break;
                case "raise": OnPlayerBet(data); break;
                case "gameStarted": OnGameStart(data); break;
                case "setFirst3Card": OnGameDrawCards(data); break;
                case "piritCounDount": Controller.SetTimerAction(Int(data, "piritTimer")); break;
                case "showCard": OnShowCard(data); break;
                case "winCondition": Controller.ShowAllCards(); break;
                case "winningPlayer": Controller.OnIsPlayerWin(_GetSeatId(Int(data, "idPlayer")), SmartFoxDataExtension1X.GetUnstableNumber(data, "winnerAward")); break;
                case "winningBandar": Controller.OnIsDealerWin(_GetSeatId(Int(data, "idPlayer")), SmartFoxDataExtension1X.GetUnstableNumber(data, "winnerAward")); break;
                case "chipBandar": OnUpdateBalance(data); break;
                case "newCondition": Controller.OnClearGame(); break;
                case "setPlayerInGame": Controller.Sit(SmartFoxDataExtension1X.GetString(data, "name"), _GetSeatId(Int(data, "id")), SmartFoxDataExtension1X.GetUnstableNumber(data, "cash")); break;
                case "setStandUpPlayer": Controller.Stand(_GetSeatId(Int(data, "idPlayer"))); break;
                case "leaverResponse": if (Controller.isMeRequestToLobby) Controller.ExitToLobbyScene(); break;
                case "notSufficient": Controller.OnNotSufficient(); break;
                case "runningText":
                    string text = SmartFoxDataExtension1X.GetString(data, "txtRunningText");
                    if (!string.IsNullOrEmpty(text)) Controller.ShowRunningText(text);
                    break;
            }
        }

        private void OnGetInfo(JsonData data)
        {
            int maxUser = Int(data, "maxUser");
            string title = DWGlobal.Instance.Table != null ? DWGlobal.Instance.Table.TableName : string.Empty;
            Controller.OnTableInfo(title, Int(data, "minBuyIn"), Int(data, "maxBuyIn"), Int(data, "minBet"), Int(data, "maxBet"), maxUser);
            Controller.OnUserInfo(DWGlobal.Instance.UserId, DWGlobal.Instance.Balance);

            JsonData names = data["playerName"], cash = data["playerCash"], bets = data["playerBet"];
            for (int seatNo = 0; seatNo < SeatNoMapping.Length; seatNo++)
            {
                int idx = SeatNoMapping[seatNo];
                string userId = SmartFoxDataExtension1X.GetString(names, idx);
                if (string.IsNullOrEmpty(userId)) continue;
                Controller.Sit(userId, seatNo, SmartFoxDataExtension1X.GetUnstableNumber(cash, idx));
                Controller.OnBet(seatNo, SmartFoxDataExtension1X.GetUnstableNumberInt32(bets, idx));
            }
            _gameStarted = true;
            UIManage.IsLoadingModelVisible = false;
        }

        private void OnStartBet(JsonData data)
        {
            Controller.OnStartBet(Int(data, "roomTimer"));
        }

        private void OnPlayerBet(JsonData data)
        {
            int chair = Int(data, "idPlayer");
            Controller.OnBet(_GetSeatId(chair), SmartFoxDataExtension1X.GetUnstableNumberInt32(data["playerBet"], chair - 1));
        }

        private void OnGameStart(JsonData data)
        {
            JsonData bets = data["playerBet"];
            for (int seatNo = 0; seatNo < SeatNoMapping.Length; seatNo++)
            {
                int bet = SmartFoxDataExtension1X.GetUnstableNumberInt32(bets, SeatNoMapping[seatNo]);
                if (bet > 0) Controller.OnBet(seatNo, bet);
            }
            Controller.OnStopBet();
        }

        private void OnGameDrawCards(JsonData data)
        {
            JsonData[] lists = { data["playerCard1"], data["playerCard2"], data["playerCard3"] };
            for (int seatNo = 0; seatNo < SeatNoMapping.Length; seatNo++)
            {
                List<STCardData> cards = new List<STCardData>();
                foreach (JsonData list in lists)
                {
                    STCardData card = ConvertCardFromCode(SmartFoxDataExtension1X.GetUnstableNumberInt32(list, SeatNoMapping[seatNo]));
                    if (card != null) cards.Add(card);
                }
                if (cards.Count > 0) Controller.OnListCards(seatNo, cards);
            }
            Controller.OnDrawCard();
            Controller.OnShowMyCard();
        }

        private void OnShowCard(JsonData data)
        {
            List<STCardData> cards = new List<STCardData>();
            foreach (string key in new[] { "card1", "card2", "card3" })
            {
                STCardData card = ConvertCardFromCode(Int(data, key));
                if (card != null) cards.Add(card);
            }
            Controller.OnOpenCard(_GetSeatId(Int(data, "idPlayer")), cards);
        }

        private void OnUpdateBalance(JsonData data)
        {
            JsonData cash = data["playerCash"];
            for (int seatNo = 0; seatNo < SeatNoMapping.Length; seatNo++)
            {
                double balance = SmartFoxDataExtension1X.GetUnstableNumber(cash, SeatNoMapping[seatNo]);
                if (balance != 0) Controller.OnUpdateBalance(seatNo, balance);
            }
        }

        public void SendTakeSeat(int seatNo, double buyIn)
        {
            var ht = new Hashtable();
            ht.Add("player", DWGlobal.Instance.UserId);
            ht.Add("seat", _GetNetworkSeatId(seatNo));
            ht.Add("cash", buyIn);
            Send(SmartFox1XRequest.AsJson(extensionName, "setCash", ht));
        }

        public void SendStandUp()
        {
            var ht = new Hashtable();
            ht.Add("idPlayer", _GetNetworkSeatId(Controller.Model.MeSeatNo));
            ht.Add("sessionid", DWGlobal.Instance.SessionId);
            Send(SmartFox1XRequest.AsJson(extensionName, "standUpPlayer", ht));
        }

        public void SendBet(int betAmount)
        {
            var ht = new Hashtable();
            ht.Add("bet", betAmount);
            ht.Add("player", DWGlobal.Instance.UserId);
            ht.Add("seat", _GetNetworkSeatId(Controller.Model.MeSeatNo));
            Send(SmartFox1XRequest.AsJson(extensionName, "placeTheBet", ht));
        }

        public void SendOpenCard()
        {
            var ht = new Hashtable();
            ht.Add("idPlayer", _GetNetworkSeatId(Controller.Model.MeSeatNo));
            ht.Add("namePlayer", DWGlobal.Instance.UserId);
            Send(SmartFox1XRequest.AsJson(extensionName, "showCard", ht));
        }

        public void GoToLobby()
        {
            if (!Connector.IsConnected)
            {
                Controller.ExitToLobbyScene();
                return;
            }
            Send(SmartFox1XRequest.AsJson(extensionName, "leaver", SmartFoxDataExtension1X.Put(new Hashtable(), "leaverName", DWGlobal.Instance.UserId)));
        }

        private static int Int(JsonData data, string key)
        {
            return SmartFoxDataExtension1X.GetUnstableNumberInt32(data, key);
        }

        private int _GetSeatId(int chair)
        {
            return System.Array.IndexOf(SeatNoMapping, chair - 1);
        }

        private int _GetNetworkSeatId(int seatNo)
        {
            if (seatNo < 0 || seatNo >= SeatNoMapping.Length) return -1;
            return SeatNoMapping[seatNo] + 1;
        }

        // card code 0-51: rank = code % 13 (Ace..King), suit = code / 13 (Spade, Heart, Diamond, Club); 52 = none
        private static STCardData ConvertCardFromCode(int code)
        {
            if (code < 0 || code >= 52) return null;
            return new STCardData { rank = (STCardRank)(code % 13 + 1), suit = Suits[code / 13] };
        }
    }
}
