// Own root of the DW Capsa scene ("scene_capsa"): makes the model, view and network, and plays the table (seats, bet chooser, 13 cards arranged 3/5/5, side bets, showdown).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeLib.Controller.Games.Capsa.Model;
using CodeLib.Controller.Games.Capsa.Network;
using CodeLib.Controller.Games.Capsa.View;
using Ralnerex.UI;
using SmartFox;
using UnityEngine;
using Valvanix;
using Valvanix.Manager;
using static Frameworks.Casino.STCard;

namespace CodeLib.Controller.Games.Capsa
{
    public class DWCapsaApplication : UnityTransform, IBaseController
    {
        public const string NOTIFY_SEAT_CLICKED = "seat@click";
        public const string NOTIFY_MENU_STANDUP_CLICKED = "menu_StandUp@click";
        public const string NOTIFY_MENU_LOBBY_CLICKED = "menu_ExitToLobby@click";
        public const string NOTIFY_MENU_HISTORY_CLICKED = "menu_History@click";
        public const string NOTIFY_MENU_SOUND_TOGGLE = "menu_Sound@change";
        public const string NOTIFY_MENU_CHAT_CONFIRMED = "menu_Chat@confirmed";

        public DWCapsaModel Model { get; private set; }
        public DWCapsaView View { get; private set; }
        public DWCapsaControllerInterface NetworkController { get; private set; }
        public bool IsRequestingSeat { get; private set; }

        private bool isGameRunning;
        private int turnTime;
        private Coroutine timerRoutine;
        private DWCapsaHandCardView.Param handParam;

        public bool IsGameRunning
        {
            get { return isGameRunning; }
            set
            {
                isGameRunning = value;
                View.ActiveStandupButton = Model.IsMePlaying && !IsMeInHand();
            }
        }

        public override void Awake()
        {
            Model = new DWCapsaModel(this);
            View = new DWCapsaView(this, transform);
            AddChild(View);

            base.Awake();

            OnSceneLoaded();
        }

        public override void Start()
        {
            base.Start();
            if (NetworkController == null) return;
            NetworkController.Joined();
            StartCoroutine(IntervalPing());
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (NetworkController != null) ((SmartFoxController)NetworkController).OnDestroy();
            StopAllCoroutines();
        }

        IEnumerator IntervalPing()
        {
            while (true)
            {
                NetworkController.Ping();
                yield return new WaitForSeconds(60f);
            }
        }

        void OnSceneLoaded()
        {
            if (SmartfoxConnector.Instance.ConnectionType == SFSInterface.SFS2X)
            {
                NetworkController = new DWCapsaNetworkController2X(this);
            }
            else
            {
                DW.Error("Unsupported connection type!");
                UIManage.ShowMessageDialog("Error", "", UIMessageDialogActionStyle.Ok, delegate (UIMessageDialogAction cb) { GoToLobby(); });
                return;
            }
            Model.balance = DWGlobal.Instance.Balance;
            View.RunningText = string.Empty;
            View.UpdateUserId(DWGlobal.Instance.UserId);
            View.UpdateBalance(Model.balance);
            View.ActiveSoundView = !DWSoundLoader.GetSoundMuted();
            View.ActiveChatButton = false;
            View.HideCashDialog();
            View.HideHandCardView();
            View.ActiveHistoryDialog = false;
            ClearSeats();
            ClearHand();
        }

        #region Notification handle

        public void OnNotification(string p_event, object p_target, params object[] p_data)
        {
            switch (p_event)
            {
                case NOTIFY_SEAT_CLICKED:
                    OnSeatClicked(Convert.ToInt32(p_data[0]));
                    break;
                case NOTIFY_MENU_STANDUP_CLICKED:
                    OnStandUpClicked();
                    break;
                case NOTIFY_MENU_LOBBY_CLICKED:
                    RequestExitToLobby();
                    break;
                case NOTIFY_MENU_HISTORY_CLICKED:
                    View.ActiveHistoryDialog = true;
                    break;
                case NOTIFY_MENU_SOUND_TOGGLE:
                    DWSoundLoader.SetSoundMute(!(bool)p_data[0]);
                    break;
                case NOTIFY_MENU_CHAT_CONFIRMED:
                    if (Model.IsMePlaying) NetworkController.SendChat(string.Join(" ", p_data));
                    break;
            }
        }

        void OnSeatClicked(int seatNo)
        {
            DWSoundLoader.PlaySound("button");
            DWCapsaSeatModel seat = GetSeat(seatNo);
            if (seat == null || Model.IsMePlaying || IsRequestingSeat) return;
            if (!seat.IsEmpty)
            {
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("SEAT_TAKEN"));
                return;
            }
            IsRequestingSeat = true;
            UIManage.IsLoadingModelVisible = true;
            NetworkController.SendTakeSeat(seatNo);
        }

        public void CancelSeatRequest()
        {
            IsRequestingSeat = false;
        }

        public void OnStandUpClicked()
        {
            if (!Model.IsMePlaying) return;
            if (IsMeInHand())
            {
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"));
                return;
            }
            NetworkController.SendStandUp();
        }

        public void RequestExitToLobby()
        {
            if (IsMeInHand())
            {
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"));
                return;
            }
            UIManage.IsLoadingModelVisible = true;
            NetworkController.GoToLobby();
        }

        // The bet chooser's confirm: a bet of nothing is not sent.
        void OnBetSubmit(DWCapsaCashDialogView.Params _params)
        {
            if (_params.BuyAmount <= 0 || !Model.IsMePlaying)
            {
                DW.Warn("[DWCapsaApplication] bet refused: no amount chosen");
                return;
            }
            Model.LastBet = _params.BuyAmount;
            NetworkController.SendBet(_params.BuyAmount);
        }

        public void OnSideBetChallengeSubmit(DWCapsaPlayerChallengeView.Param _params)
        {
            if (_params == null || !Model.IsMePlaying) return;
            NetworkController.SendAskSideBet(_params.userId);
        }

        public void OnSideBetReceiveAccept(DWCapsaPlayerBetView.Param _params)
        {
            if (_params == null || !Model.IsMePlaying) return;
            NetworkController.SendAnswerSideBet(_params.userId, true);
        }

        #endregion

        #region Seats

        public DWCapsaSeatModel GetSeat(int seatNo)
        {
            return seatNo >= 1 && seatNo <= Model.seats.Count ? Model.seats[seatNo - 1] : null;
        }

        public DWCapsaSeatModel GetSeat(string userId)
        {
            if (string.IsNullOrEmpty(userId)) return null;
            return Model.seats.Find(s => !s.IsEmpty && s.userId.Equals(userId, StringComparison.OrdinalIgnoreCase));
        }

        private DWCapsaSeatModel Me
        {
            get { return Model.seats.Find(s => s.IsMe); }
        }

        // I have a hand this round: my bet is on the table or my cards are dealt.
        private bool IsMeInHand()
        {
            DWCapsaSeatModel me = Me;
            return me != null && (me.callChips > 0 || me.status == DWCapsaSeatModel.StatusEnum.Playing || me.status == DWCapsaSeatModel.StatusEnum.Ready);
        }

        public void ClearSeats()
        {
            foreach (DWCapsaSeatModel seat in Model.seats) Standup(seat.seatNo);
        }

        public void Sit(int seatNo, string userId, double balance, double bet)
        {
            DWCapsaSeatModel seat = GetSeat(seatNo);
            if (seat == null) return;
            seat.userId = userId;
            seat.userName = userId;
            seat.balance = balance;
            seat.callChips = bet;
            seat.status = DWCapsaSeatModel.StatusEnum.Waiting;
            seat.SeatViewActive = false;
            seat.PlayerViewActive = true;
            DWCapsaPlayerView v = seat.PlayerView;
            v.PlayerName = userId;
            v.SetBuyIn(balance, false);
            v.PlayerChipStack.ChangeAmount(bet, false);
            v.ResetActStatus();
            v.HideWinner();
            if (seat.IsMe)
            {
                IsRequestingSeat = false;
                UIManage.IsLoadingModelVisible = false;
                View.ActiveChatButton = true;
                View.ActiveStandupButton = !IsMeInHand();
            }
        }

        public void Standup(int seatNo)
        {
            DWCapsaSeatModel seat = GetSeat(seatNo);
            if (seat == null) return;
            bool wasMe = seat.IsMe;
            seat.userId = null;
            seat.userName = null;
            seat.balance = seat.callChips = 0;
            seat.status = DWCapsaSeatModel.StatusEnum.Empty;
            seat.ClearHoles();
            seat.ClearSideBetChallenge();
            seat.PlayerView.HideWinner();
            seat.PlayerView.PlayerName = string.Empty;
            seat.PlayerViewActive = false;
            seat.SeatViewActive = true;
            if (wasMe)
            {
                View.HideCashDialog();
                View.ActiveChatButton = false;
                View.ActiveStandupButton = false;
            }
        }

        public void UpdateBalance(string userId, double balance)
        {
            DWCapsaSeatModel seat = GetSeat(userId);
            if (seat != null)
            {
                seat.balance = balance;
                seat.PlayerView.SetBuyIn(balance, false);
            }
            if (seat != null && seat.IsMe || string.Equals(userId, DWGlobal.Instance.UserId, StringComparison.OrdinalIgnoreCase))
            {
                Model.balance = DWGlobal.Instance.Balance = balance;
                View.UpdateBalance(balance);
            }
        }

        public void UpdateRoomInfo(string roomName, int gameNo, int maxPlayer, double minBet, double maxBet, double sideBet)
        {
            Model.tableName = roomName;
            Model.gameNo = gameNo;
            Model.minBuy = minBet;
            Model.maxBuy = maxBet;
            Model.sideBet = sideBet;
            View.UpdateRoomName(roomName).UpdateGameNo(gameNo);
            View.UpdateMaxPlayerSeatBackGround(maxPlayer > 0 ? maxPlayer : Model.seats.Count);
            for (int i = 0; i < Model.seats.Count; i++)
                Model.seats[i].SeatViewActive = Model.seats[i].IsEmpty && (maxPlayer <= 0 || i < maxPlayer);
        }

        #endregion

        #region Round

        public void StartBet(int time)
        {
            UpdateTimer(time);
            DWCapsaSeatModel me = Me;
            if (me == null) return;
            if (Model.IsAutoLastBet && Model.LastBet > 0)
            {
                NetworkController.SendBet(Math.Min(Model.LastBet, Math.Min(me.balance, Model.maxBuy)));
                return;
            }
            View.ShowCashDialog(new DWCapsaCashDialogView.Params()
            {
                SeatNo = me.seatNo,
                MinBuy = Model.minBuy,
                MaxBuy = Model.maxBuy,
                Balance = me.balance,
                LastBet = Model.LastBet,
                onSubmit = OnBetSubmit
            });
        }

        public void Bet(int seatNo, double amount)
        {
            DWCapsaSeatModel seat = GetSeat(seatNo);
            if (seat == null) return;
            seat.callChips = amount;
            seat.PlayerView.PlayerChipStack.ChangeAmount(amount, true);
            if (seat.IsMe)
            {
                Model.LastBet = amount;
                View.HideCashDialog();
                View.ActiveStandupButton = false;
            }
        }

        // The server offers a side bet against another player: my seat shows the challenge.
        public void RequestSideBet(string otherId, double amount)
        {
            DWCapsaSeatModel me = Me, other = GetSeat(otherId);
            if (me == null || other == null) return;
            Model.sideBet = amount;
            if (Model.IsAutoSideBet) NetworkController.SendAskSideBet(otherId);
            else me.PlayerView.ShowSideBetChallenge(other.seatNo, other.userId, amount);
        }

        public void AskSideBet(string askUserId, string answerUserId)
        {
            DWCapsaSeatModel me = Me, asker = GetSeat(askUserId);
            if (me == null || asker == null) return;
            if (me.IsMe && me == GetSeat(answerUserId))
                me.PlayerView.ShowSideBetReceive(asker.seatNo, asker.userId, Model.sideBet, true);
        }

        public void AnswerSideBet(string askUserId, string answerUserId, bool accept)
        {
            DWCapsaSeatModel asker = GetSeat(askUserId), answerer = GetSeat(answerUserId);
            if (asker == null || answerer == null) return;
            if (!accept)
            {
                if (asker.IsMe) asker.PlayerView.m_sideBetChallengeView.Hide(answerer.seatNo, answerer.userId);
                return;
            }
            asker.AddSideBetChallenge(answerer.seatNo, Model.sideBet);
            answerer.AddSideBetChallenge(asker.seatNo, Model.sideBet);
            if (asker.IsMe) asker.PlayerView.ShowSideBetInfo(answerer.seatNo, answerer.userId, Model.sideBet);
            if (answerer.IsMe) answerer.PlayerView.ShowSideBetInfo(asker.seatNo, asker.userId, Model.sideBet);
        }

        public void CancelSideBet()
        {
            foreach (DWCapsaSeatModel seat in Model.seats)
            {
                seat.ClearSideBetChallenge();
                seat.PlayerView.HideSideBet();
            }
        }

        public void SideBetResult(string userId, string targetId, double amount)
        {
            DWCapsaSeatModel seat = GetSeat(userId);
            if (seat == null) return;
            DW.Log(string.Format("[DWCapsaApplication] side bet {0} vs {1}: {2}", userId, targetId, amount));
            UpdateBalance(userId, seat.balance + amount);
        }

        public void StartGame(int gameNo, int time)
        {
            View.HideCashDialog();
            Model.gameNo = gameNo;
            View.UpdateGameNo(gameNo);
            turnTime = time;
            IsGameRunning = true;
            UpdateTimer(time);
        }

        // 13 cards face down for a player of this round.
        public void DealCards(int seatNo)
        {
            DWCapsaSeatModel seat = GetSeat(seatNo);
            if (seat == null || seat.IsEmpty) return;
            seat.status = DWCapsaSeatModel.StatusEnum.Playing;
            seat.PlayerView.ShowCards(null);
        }

        // My 13 cards: the hand view arranges them into the front 3, middle 5 and back 5.
        public void DealHole(int seatNo, STCardData[] cards)
        {
            DWCapsaSeatModel seat = GetSeat(seatNo);
            if (seat == null || !seat.IsMe) return;
            seat.ClearHoles();
            foreach (STCardData card in cards) seat.AddHole(card);
            seat.status = DWCapsaSeatModel.StatusEnum.Playing;
            handParam = new DWCapsaHandCardView.Param()
            {
                cardDatas = cards,
                time = turnTime,
                onCardSelect = p => NetworkController.SendPreApplyCards(Lines(p)),
                onSubmit = OnHandSubmit
            };
            View.ShowHandCardView(handParam);
        }

        private void OnHandSubmit()
        {
            if (handParam == null || Lines(handParam).Count != 13 || Lines(handParam).Any(c => c == null))
            {
                DW.Warn("[DWCapsaApplication] cards refused: the three lines are not complete");
                return;
            }
            NetworkController.SendApplyCards(Lines(handParam));
        }

        private static List<STCardData> Lines(DWCapsaHandCardView.Param p)
        {
            List<STCardData> cards = new List<STCardData>();
            if (p.cardLineFirst != null) cards.AddRange(p.cardLineFirst);
            if (p.cardLineSecond != null) cards.AddRange(p.cardLineSecond);
            if (p.cardLineThird != null) cards.AddRange(p.cardLineThird);
            return cards;
        }

        public void PreApplyCards(bool isMisSet)
        {
            DWCapsaSeatModel me = Me;
            if (me == null) return;
            if (isMisSet) me.PlayerView.PlayerAction = "<color=red>" + DWLocalizationManager.GetString("P_WRONG") + "</color>";
            else me.PlayerView.ResetActStatus();
        }

        public void ApplyCards(int seatNo, STCardData[] cards, string[] ranks, bool isMisSet)
        {
            DWCapsaSeatModel seat = GetSeat(seatNo);
            if (seat == null) return;
            if (seat.IsMe) View.HideHandCardView();
            SetReady(seatNo, true);
            if (seat.IsMe) seat.PlayerView.ShowCards(CardParam(cards, ranks, isMisSet));
        }

        public void SetReady(int seatNo, bool ready)
        {
            DWCapsaSeatModel seat = GetSeat(seatNo);
            if (seat == null || seat.IsEmpty || !ready) return;
            seat.status = DWCapsaSeatModel.StatusEnum.Ready;
            seat.PlayerView.SetAction(seat.status);
        }

        public void StartShowdown()
        {
            View.HideHandCardView();
            StopTimer();
        }

        public void ShowWinner(int seatNo, double amount, double fee, STCardData[] cards, string[] ranks, bool isMisSet)
        {
            DWCapsaSeatModel seat = GetSeat(seatNo);
            if (seat == null || seat.IsEmpty) return;
            seat.status = amount >= 0 ? DWCapsaSeatModel.StatusEnum.Win : DWCapsaSeatModel.StatusEnum.Lose;
            DWCapsaPlayerView v = seat.PlayerView;
            v.ShowCards(CardParam(cards, ranks, isMisSet));
            v.SetAction(seat.status);
            v.WinnerChips = amount;
            v.PlayerChipStack.ChangeAmount(0, false);
            UpdateBalance(seat.userId, seat.balance + amount);
        }

        private static DWCapsaPlayerCardView.Param CardParam(STCardData[] cards, string[] ranks, bool isMisSet)
        {
            cards = cards ?? new STCardData[0];
            string wrong = isMisSet ? DWLocalizationManager.GetString("P_WRONG") : null;
            return new DWCapsaPlayerCardView.Param()
            {
                cardLineDataFirst = cards.Length == 13 ? cards.Take(3).ToArray() : null,
                cardLineDataSecond = cards.Length == 13 ? cards.Skip(3).Take(5).ToArray() : null,
                cardLineDataThird = cards.Length == 13 ? cards.Skip(8).ToArray() : null,
                cardLineStatusFirst = wrong ?? ranks[0],
                cardLineStatusSecond = wrong ?? ranks[1],
                cardLineStatusThird = wrong ?? ranks[2]
            };
        }

        public void FinishGame()
        {
            IsGameRunning = false;
            StopTimer();
        }

        public void ClearHand()
        {
            handParam = null;
            View.HideHandCardView();
            View.HideCashDialog();
            foreach (DWCapsaSeatModel seat in Model.seats)
            {
                seat.callChips = 0;
                seat.ClearHoles();
                seat.ClearSideBetChallenge();
                if (!seat.IsEmpty) seat.status = DWCapsaSeatModel.StatusEnum.Waiting;
                seat.PlayerView.HideWinner();
                seat.PlayerView.ResetActStatus();
                seat.PlayerView.PlayerChipStack.ChangeAmount(0, false);
            }
            IsGameRunning = false;
        }

        public void CaptureScreenShot()
        {
            View.CaptureScreenShot();
        }

        #endregion

        #region Table

        public void UpdateTimer(int seconds)
        {
            StopTimer();
            timerRoutine = StartCoroutine(CountDown(seconds));
        }

        private void StopTimer()
        {
            if (timerRoutine != null) StopCoroutine(timerRoutine);
            timerRoutine = null;
            View.ResetTimer();
        }

        IEnumerator CountDown(int seconds)
        {
            for (int t = seconds; t >= 0; t--)
            {
                View.SetTimer(t);
                yield return new WaitForSeconds(1f);
            }
            timerRoutine = null;
        }

        public void ShowChatMessage(int seatNo, string message)
        {
            DWCapsaSeatModel seat = GetSeat(seatNo);
            if (seat != null && !seat.IsEmpty) seat.PlayerView.ShowPublicMsg(message);
        }

        public void ShowRunningText(string text)
        {
            View.RunningText = text;
        }

        public void GoToLobby()
        {
            if (DWSceneManager.Instance != null)
                DWSceneManager.LoadLevel("scene_lobby");
            UIManage.IsLoadingModelVisible = false;
        }

        #endregion
    }
}
