// Own network controller of the DW Capsa game on SmartFox 2X: the g_* commands of the Capsa game server (as CapsaGameNetworkSFS2X speaks them); server seats 1-4 are the model's seats.
using System.Collections.Generic;
using Ralnerex.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using SmartFox;
using SmartFox.V2X;
using Valvanix;
using Valvanix.Manager;
using static Frameworks.Casino.STCard;

namespace CodeLib.Controller.Games.Capsa.Network
{
    public class DWCapsaNetworkController2X : SmartFoxController, DWCapsaControllerInterface
    {
        public DWCapsaApplication Controller { get; private set; }
        private string disconnectionReason = "messdc";

        public DWCapsaNetworkController2X(DWCapsaApplication controller) : base(SFSInterface.SFS2X)
        {
            Controller = controller;
            SubscribeEvents(Connector);
        }

        protected override void SubscribeEvents(SmartfoxConnector connector)
        {
            if (!IsValid) return;
            connector.On2XExtensionResponse += OnExtensionResponse;
            connector.OnConnectionLost += OnConnectionLost;
            connector.OnUserLeaveRoom += OnUserLeaveRoom;
            connector.OnModeratorMessage += OnModeratorMessage;
        }

        protected override void UnSubscribeEvents(SmartfoxConnector connector)
        {
            if (!IsValid) return;
            connector.On2XExtensionResponse -= OnExtensionResponse;
            connector.OnConnectionLost -= OnConnectionLost;
            connector.OnUserLeaveRoom -= OnUserLeaveRoom;
            connector.OnModeratorMessage -= OnModeratorMessage;
        }

        private void OnConnectionLost(string reason)
        {
            UIManage.IsLoadingModelVisible = false;
            UIManage.ShowMessageDialog(DWLocalizationManager.GetString("Disconnect"), DWLocalizationManager.GetString(disconnectionReason),
                UIMessageDialogActionStyle.Ok, action => Controller.GoToLobby());
            disconnectionReason = "messdc";
        }

        private void OnUserLeaveRoom(int roomId, string user, bool isMe)
        {
            if (isMe) Controller.GoToLobby();
        }

        private void OnModeratorMessage(string message, string user, object data)
        {
            disconnectionReason = message;
        }

        private void OnExtensionResponse(string cmd, SFSRoom room, SFSObject sfsObject, long packetId)
        {
            Log(string.Format("OnExtensionResponse: cmd={0}, data={1}", cmd, sfsObject.GetDump()));
            if (sfsObject.GetUnstableNumberInt32("errorCode") != 0)
            {
                UIManage.IsLoadingModelVisible = false;
                Controller.CancelSeatRequest();
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString(sfsObject.GetUtfString("errorMessage")), UIMessageDialogActionStyle.Ok);
                return;
            }
            ISFSObject data = sfsObject.GetSFSObject("data") ?? new SFSObject();
            switch (cmd)
            {
                case "g_getinfo": OnGetInfo(data); break;
                case "g_sit":
                    Controller.Sit(data.GetUnstableNumberInt32("seatNo"), data.GetUtfString("userId"), data.GetUnstableNumber("balance"), 0);
                    break;
                case "g_standup": Controller.Standup(data.GetUnstableNumberInt32("seatNo")); break;
                case "g_balance": Controller.UpdateBalance(data.GetUtfString("userId"), data.GetUnstableNumber("balance")); break;
                case "g_startbet": Controller.StartBet(data.GetUnstableNumberInt32("time")); break;
                case "g_bet": Controller.Bet(data.GetUnstableNumberInt32("seatNo"), data.GetUnstableNumber("amount")); break;
                case "g_requestsidebet": Controller.RequestSideBet(data.GetUtfString("otherId"), data.GetUnstableNumber("sideBetAmount")); break;
                case "g_startsidebet": Controller.UpdateTimer(data.GetUnstableNumberInt32("time")); break;
                case "g_asksidebet": Controller.AskSideBet(data.GetUtfString("askUserId"), data.GetUtfString("answerUserId")); break;
                case "g_answersidebet":
                    Controller.AnswerSideBet(data.GetUtfString("askUserId"), data.GetUtfString("answerUserId"), data.GetBool("accept"));
                    break;
                case "g_cancelsidebet": Controller.CancelSideBet(); break;
                case "g_resultsidebet": OnResultSideBet(data); break;
                case "g_startgame": Controller.StartGame(data.GetUnstableNumberInt32("gameNo"), data.GetUnstableNumberInt32("time")); break;
                case "g_dealcards":
                    ISFSArray players = data.GetSFSArray("players") ?? new SFSArray();
                    for (int i = 0; i < players.Count; i++) Controller.DealCards(players.GetSFSObject(i).GetUnstableNumberInt32("seatNo"));
                    break;
                case "g_dealhole":
                case "g_resetcards":
                    Controller.DealHole(data.GetUnstableNumberInt32("seatNo"), Cards(data.GetArrayInt32("cards")));
                    break;
                case "g_preapplycards": Controller.PreApplyCards(data.GetBool("isMisSet")); break;
                case "g_applycards":
                    Controller.ApplyCards(data.GetUnstableNumberInt32("seatNo"), Cards(data.GetArrayInt32("cards")), Ranks(data), data.GetBool("isMisSet"));
                    break;
                case "g_ready": Controller.SetReady(data.GetUnstableNumberInt32("seatNo"), data.GetBool("isReady")); break;
                case "g_startshowdown": Controller.StartShowdown(); break;
                case "g_showdown": OnShowDown(data); break;
                case "g_finishgame": Controller.FinishGame(); break;
                case "g_clear": Controller.ClearHand(); break;
                case "g_chat": Controller.ShowChatMessage(data.GetUnstableNumberInt32("seatNo"), data.GetUtfString("message")); break;
                case "g_runningtext": Controller.ShowRunningText(data.GetUtfString("runningText")); break;
            }
        }

        private void OnGetInfo(ISFSObject data)
        {
            Controller.ClearHand();
            Controller.ClearSeats();
            Controller.UpdateRoomInfo(data.GetUtfString("roomName"), data.GetUnstableNumberInt32("gameNo"), data.GetUnstableNumberInt32("maxPlayer"),
                data.GetUnstableNumber("minBet"), data.GetUnstableNumber("maxBet"), data.GetUnstableNumber("sideBet"));
            ISFSArray players = data.GetSFSArray("players") ?? new SFSArray();
            for (int i = 0; i < players.Count; i++)
            {
                ISFSObject player = players.GetSFSObject(i);
                int seatNo = player.GetUnstableNumberInt32("seatNo");
                Controller.Sit(seatNo, player.GetUtfString("userId"), player.GetUnstableNumber("balance"), player.GetUnstableNumber("betAmount"));
                if (player.GetBool("isPlaying")) Controller.DealCards(seatNo);
                if (player.GetBool("isReady")) Controller.SetReady(seatNo, true);
            }
            Controller.IsGameRunning = data.GetBool("isPlaying");
            int time = System.Math.Max(data.GetUnstableNumberInt32("remainBetTime"), System.Math.Max(data.GetUnstableNumberInt32("remainSideBetTime"), data.GetUnstableNumberInt32("remainTurnTime")));
            if (time > 0) Controller.UpdateTimer(time);
            UIManage.IsLoadingModelVisible = false;
        }

        private void OnShowDown(ISFSObject data)
        {
            foreach (string key in new[] { "winners", "losers" })
            {
                ISFSArray list = data.GetSFSArray(key) ?? new SFSArray();
                for (int i = 0; i < list.Count; i++)
                {
                    ISFSObject player = list.GetSFSObject(i);
                    double amount = key == "winners" ? player.GetUnstableNumber("winAmount") : -player.GetUnstableNumber("loseAmount");
                    Controller.ShowWinner(player.GetUnstableNumberInt32("seatNo"), amount, player.GetUnstableNumber("feeAmount"),
                        Cards(player.GetArrayInt32("cards")), Ranks(player), player.GetBool("isMisSet"));
                }
            }
            DWSoundLoader.PlaySound("chips_winner");
            Controller.CaptureScreenShot();
        }

        private void OnResultSideBet(ISFSObject data)
        {
            ISFSArray players = data.GetSFSArray("players") ?? new SFSArray();
            for (int i = 0; i < players.Count; i++)
            {
                ISFSObject player = players.GetSFSObject(i);
                ISFSArray results = player.GetSFSArray("results") ?? new SFSArray();
                for (int j = 0; j < results.Count; j++)
                {
                    ISFSObject result = results.GetSFSObject(j);
                    Controller.SideBetResult(player.GetUtfString("userId"), result.GetUtfString("userId"), result.GetUnstableNumber("amount"));
                }
            }
        }

        // The names of the three lines (front, middle, back); a special hand names all three.
        private static string[] Ranks(ISFSObject data)
        {
            ISFSArray ranks = data.GetSFSArray("ranks") ?? new SFSArray();
            string special = data.GetUtfString("specialRank");
            string[] names = new string[3];
            for (int i = 0; i < names.Length && i < ranks.Count; i++)
                names[i] = string.IsNullOrEmpty(special) ? ranks.GetSFSObject(i).GetUtfString("name") : special;
            return names;
        }

        // Card code = suit * 100000 + rank (Spade 1, Heart 2, Club 3, Diamond 4; Ace as 14); 0 or unknown = no card.
        private static STCardData[] Cards(int[] codes)
        {
            codes = codes ?? new int[0];
            STCardData[] cards = new STCardData[codes.Length];
            for (int i = 0; i < codes.Length; i++)
            {
                int suit = codes[i] / 100000, rank = codes[i] % 100000;
                if (rank == 14) rank = 1;
                if (suit >= 1 && suit <= 4 && rank >= 1 && rank <= 13)
                    cards[i] = new STCardData() { suit = (STCardSuit)suit, rank = (STCardRank)rank };
            }
            return cards;
        }

        private static int[] Codes(List<STCardData> cards)
        {
            int[] codes = new int[cards.Count];
            for (int i = 0; i < codes.Length; i++)
                codes[i] = cards[i] == null ? 0 : (int)cards[i].suit * 100000 + ((int)cards[i].rank == 1 ? 14 : (int)cards[i].rank);
            return codes;
        }

        #region Requests

        public void Joined()
        {
            UIManage.IsLoadingModelVisible = true;
            Send(SmartFox2XRequest.Create("g_getinfo"));
        }

        public void Ping()
        {
            if (!IsValid || Connector.IsConnecting || !Connector.IsConnected || Connector.IsChangingServer) return;
            Connector.Send(SmartFox2XRequest.Create("keepConnect"));
        }

        public void GoToLobby()
        {
            if (!IsValid || !Connector.IsConnected)
            {
                Controller.GoToLobby();
                return;
            }
            Connector.LeaveRoom(Connector.GetCurrentActiveRoomId());
        }

        public void SendTakeSeat(int seatNo)
        {
            Send(SmartFox2XRequest.Create("g_sit", new SFSObject().Append("seatNo", seatNo)));
        }

        public void SendStandUp()
        {
            Send(SmartFox2XRequest.Create("g_standup", new SFSObject()));
        }

        public void SendBet(double amount)
        {
            Send(SmartFox2XRequest.Create("g_bet", new SFSObject().Append("betAmount", (int)amount)));
        }

        public void SendAskSideBet(string answerUserId)
        {
            Send(SmartFox2XRequest.Create("g_asksidebet", new SFSObject().Append("askUserId", DWGlobal.Instance.UserId).Append("answerUserId", answerUserId)));
        }

        public void SendAnswerSideBet(string askUserId, bool accept)
        {
            Send(SmartFox2XRequest.Create("g_answersidebet", new SFSObject().Append("askUserId", askUserId)
                .Append("answerUserId", DWGlobal.Instance.UserId).Append("accept", accept)));
        }

        public void SendPreApplyCards(List<STCardData> cards)
        {
            ISFSObject data = new SFSObject();
            data.PutIntArray("cards", Codes(cards));
            Send(SmartFox2XRequest.Create("g_preapplycards", data));
        }

        public void SendApplyCards(List<STCardData> cards)
        {
            ISFSObject data = new SFSObject();
            data.PutIntArray("cards", Codes(cards));
            Send(SmartFox2XRequest.Create("g_applycards", data));
        }

        public void SendChat(string message)
        {
            Send(SmartFox2XRequest.Create("g_chat", new SFSObject().Append("message", message)));
        }

        #endregion
    }
}
