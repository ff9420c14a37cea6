// Own root of the BlackJack scene: makes the model, view and network, and plays the table (seats, bets, actions, results).
using System;
using System.Collections;
using System.Collections.Generic;
using CodeLib.Controller.Games.BlackJack.Model;
using CodeLib.Controller.Games.BlackJack.Network;
using CodeLib.Controller.Games.BlackJack.View;
using Ralnerex.UI;
using Sfs2X.Entities.Data;
using SmartFox;
using UnityEngine;
using Valvanix;
using Valvanix.API.Response;
using Valvanix.Manager;
using static Frameworks.Casino.STCard;

namespace CodeLib.Controller.Games.BlackJack
{
    public class DWBlackJackApplication : UnityTransform, IBaseController
    {
        public const string NOTIFY_SEAT_CLICKED = "seat@click";
        public const string NOTIFY_ACTION_HIT = "action.Hit@click";
        public const string NOTIFY_ACTION_STAND = "action.Stand@click";
        public const string NOTIFY_ACTION_DOUBLE = "action.Double@click";
        public const string NOTIFY_ACTION_SPLIT = "action.Split@click";
        public const string NOTIFY_ACTION_INSURANCE = "action.Insurance@click";
        public const string NOTIFY_ACTION_SURRENDER = "action.Surrender@click";
        public const string NOTIFY_MENU_STANDUP_CLICKED = "menu_StandUp@click";
        public const string NOTIFY_MENU_LOBBY_CLICKED = "menu_ExitToLobby@click";
        public const string NOTIFY_MENU_SOUND_TOGGLE = "menu_Sound@change";
        public const string NOTIFY_MENU_CHAT_CONFIRMED = "menu_Chat@confirmed";

        public DWBlackJackModel Model { get; private set; }
        public DWBlackJackView View { get; private set; }
        public DWBlackJackControllerInterface NetworkController { get; private set; }
        public DWListTableResponse.DWBlackJackTableInfo TableInfo { get; private set; }
        public bool IsRequestingSeat { get; private set; }
        public bool m_isBuyIn;

        private bool isGameRunning;
        private double minBet, maxBet;
        private Coroutine timerRoutine;
        private readonly Dictionary<int, List<STCardData>> splitHands = new Dictionary<int, List<STCardData>>();
        private readonly HashSet<int> mainResultShown = new HashSet<int>();
        private readonly Dictionary<int, int> handsDone = new Dictionary<int, int>();

        public bool IsGameRunning
        {
            get { return isGameRunning; }
            set
            {
                isGameRunning = value;
                if (value) View.HideWaitingText();
                UpdateStandUpExitButton();
            }
        }

        // The betting time: the seated players who may bet glow.
        public bool ActiveTurnEffect
        {
            get { return Model.seats.Exists(s => !s.IsEmpty && s.PlayerView.ActiveTurnEffect); }
            set
            {
                foreach (DWBlackJackSeatModel seat in Model.seats)
                {
                    if (!seat.IsEmpty && !Model.IsDealer(seat.SeatNo)) seat.PlayerView.ActiveTurnEffect = value;
                }
                if (value) View.HideWaitingText();
            }
        }

        public override void Awake()
        {
            Model = new DWBlackJackModel(this);
            View = new DWBlackJackView(this, transform);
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
            UIManage.Instance.StoptExtendSession();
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
            TableInfo = DWGlobal.Instance.Table as DWListTableResponse.DWBlackJackTableInfo;

            if (SmartfoxConnector.Instance.ConnectionType == SFSInterface.V2X)
            {
                NetworkController = new DWBlackJackNetworkController2X(this);
            }
            else
            {
                DW.Error("Unsupported connection type!");
                UIManage.ShowMessageDialog("Error", "", UIMessageDialogActionStyle.Ok, delegate (UIMessageDialogAction cb)
                {
                    GoToLobby();
                });
                return;
            }
            UIManage.IsLoadingModelVisible = true;

            View.RunningText = string.Empty;
            View.UpdateUserId(DWGlobal.Instance.UserId);
            View.UpdateUserBalance(DWGlobal.Instance.Balance);
            View.ActiveSound(!DWSoundLoader.GetSoundMuted());
            View.ActiveActions = false;
            View.ShowAutoLastBet = false;
            View.HideCashDialog();
            View.HideJackpotAnim();
            View.tableList.Hide();
            View.ResetLog();
            Model.balance = DWGlobal.Instance.Balance;
            if (TableInfo != null)
            {
                Model.minBuy = TableInfo.MinBuy;
                Model.maxBuy = TableInfo.MaxBuy;
                UpdateRoomName(TableInfo.TableName);
            }
            foreach (DWBlackJackSeatModel seat in Model.seats)
            {
                seat.status = DWBlackJackSeatModel.StatusEnum.Empty;
            }
            ClearHand();
            ClearWinners();
            CheckAvailableSeat();
            UIManage.Instance.StartExtendSession();
        }

        #region Notification handle

        public void OnNotification(string p_event, object p_target, params object[] p_data)
        {
            switch (p_event)
            {
                case NOTIFY_SEAT_CLICKED:
                    OnSeatClicked((int)p_data[0]);
                    break;
                case NOTIFY_ACTION_HIT:
                    if (CanAct(Model.isHit)) NetworkController.SendHit(Model.MeSeatId);
                    break;
                case NOTIFY_ACTION_STAND:
                    if (CanAct(Model.isStand)) NetworkController.SendStand(Model.MeSeatId);
                    break;
                case NOTIFY_ACTION_DOUBLE:
                    if (CanAct(Model.isDouble && Model.CheckBalance(Model.lastBet))) NetworkController.SendDouble(Model.MeSeatId);
                    break;
                case NOTIFY_ACTION_SPLIT:
                    if (CanAct(Model.isSplit)) NetworkController.SendSplit(Model.MeSeatId);
                    break;
                case NOTIFY_ACTION_INSURANCE:
                    if (CanAct(Model.isInsurance)) NetworkController.SendInSurance(Model.MeSeatId);
                    break;
                case NOTIFY_ACTION_SURRENDER:
                    if (CanAct(Model.isSurrender)) NetworkController.SendSurrender(Model.MeSeatId);
                    break;
                case NOTIFY_MENU_STANDUP_CLICKED:
                    OnStandUpClicked();
                    break;
                case NOTIFY_MENU_LOBBY_CLICKED:
                    RequestExitToLobby();
                    break;
                case NOTIFY_MENU_SOUND_TOGGLE:
                    DWSoundLoader.SetSoundMute(!(bool)p_data[0]);
                    break;
                case NOTIFY_MENU_CHAT_CONFIRMED:
                    SendMessage((string)p_data[0]);
                    break;
            }
        }

        // An action button counts only on my turn and when the hand allows it; then the buttons wait for the server.
        private bool CanAct(bool allowed)
        {
            if (!IsGameRunning || !Model.IsMyTurn || !allowed)
            {
                DW.Warn("[DWBlackJackApplication] action refused: not your turn or not allowed for this hand");
                return false;
            }
            View.ActiveActions = false;
            return true;
        }

        void OnSeatClicked(int seatId)
        {
            DWSoundLoader.PlaySound("button");
            var seat = GetSeatById(seatId);
            if (seat == null || !seat.IsEmpty || Model.IsMePlaying || IsRequestingSeat) return;
            double balance = DWGlobal.Instance.Balance;
            if (Model.IsDealer(seatId) && balance < maxBet * 10)
            {
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("no_enough_balance") + " (" + DWLocalizationManager.GetString("DEALER_MIN_CHIP") + " " + DWUtils.ConvertToCurrencyWithoutFloating(maxBet * 10) + ")");
                return;
            }
            IsRequestingSeat = true;
            UIManage.IsLoadingModelVisible = true;
            NetworkController.SendRequestSeat(DWGlobal.Instance.UserId, seatId, balance);
        }

        public void OnStandUpClicked()
        {
            if (!Model.IsMePlaying) return;
            if (IsMeInHand())
            {
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"));
                return;
            }
            UIManage.IsLoadingModelVisible = true;
            NetworkController.SendStandUp(Model.MeSeatId, DWGlobal.Instance.SessionId);
        }

        public void RequestExitToLobby()
        {
            if (IsMeInHand())
            {
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"));
                return;
            }
            if (!((SmartFoxController)NetworkController).IsValid)
            {
                GoToLobby();
                return;
            }
            if (Model.IsMePlaying) NetworkController.SendStandUp(Model.MeSeatId, DWGlobal.Instance.SessionId);
            NetworkController.GoToLobby();
            UIManage.IsLoadingModelVisible = true;
        }

        public void SendMessage(string message)
        {
            NetworkController.SendChat(message);
        }

        public void GetListRoom()
        {
            NetworkController.SendDisplayRoomList();
        }

        public void JoinNewRoom(string roomName, int roomId)
        {
            if (IsMeInHand())
            {
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"));
                return;
            }
            StartCoroutine(NetworkController.JoinNewRoom(roomName, roomId));
        }

        public void OnBuyJackpot(int jp)
        {
            if (!Model.IsMePlaying) return;
            NetworkController.SendJackpot(Model.MeSeatId, jp);
        }

        #endregion

        #region Seats

        public DWBlackJackSeatModel GetSeatById(int seatId)
        {
            if (seatId < 1 || seatId > Model.seats.Count)
            {
                if (seatId > Model.seats.Count) DW.Error(string.Format("GetSeatById: no seat {0}", seatId));
                return null;
            }
            return Model.seats[seatId - 1];
        }

        private DWBlackJackSeatModel GetSeatByUser(string userId)
        {
            if (string.IsNullOrEmpty(userId)) return null;
            return Model.seats.Find(s => !s.IsEmpty && s.userId.Equals(userId, StringComparison.OrdinalIgnoreCase));
        }

        // I have a hand this round: my bet is on the table, or I deal.
        private bool IsMeInHand()
        {
            var me = GetSeatById(Model.MeSeatId);
            return IsGameRunning && me != null && (me.callChips > 0 || Model.IsDealer(me.SeatNo));
        }

        public void Sit(int seatId, string userId, double balance, double bet, double insurance, string avatar, DWBlackJackSeatModel.StatusEnum status, bool tween = false)
        {
            var seat = GetSeatById(seatId);
            if (seat == null) return;
            seat.userId = userId;
            seat.userName = userId;
            seat.avatar = avatar;
            seat.balance = balance;
            seat.callChips = bet;
            seat.callInsuranceChips = insurance;
            seat.status = status;
            seat.isTurn = false;
            seat.isDealer = Model.IsDealer(seatId);

            var v = seat.PlayerView;
            v.isPlayerMe = seat.IsMe;
            seat.SeatViewActive = false;
            seat.PlayerViewActive = true;
            v.ResetActStatus();
            v.PlayerName = userId;
            v.SetBuyIn(balance, tween);
            v.PlayerChipStack.ChangeAmount(bet, false);
            v.PlayerInsuranceStack.ChangeAmount(insurance, false);

            if (seat.IsMe)
            {
                IsRequestingSeat = false;
                UIManage.IsLoadingModelVisible = false;
                Model.balance = balance;
                View.UpdateUserBalance(balance);
                View.ShowAutoLastBet = !seat.isDealer;
            }
            CheckAvailableSeat();
            UpdatePlayerMeAction();
            AddLog(seatId, DWLocalizationManager.GetString("LOG_SIT"));
        }

        public void Standup(int seatId)
        {
            var seat = GetSeatById(seatId);
            if (seat == null) return;
            bool wasMe = seat.IsMe;
            if (!seat.IsEmpty) AddLog(seatId, DWLocalizationManager.GetString("LOG_STAND"));

            seat.userId = string.Empty;
            seat.userName = string.Empty;
            seat.balance = 0;
            seat.callChips = 0;
            seat.callInsuranceChips = 0;
            seat.isTurn = false;
            seat.isDealer = false;
            seat.status = DWBlackJackSeatModel.StatusEnum.Empty;
            seat.ClearHoles();
            splitHands.Remove(seatId);
            handsDone.Remove(seatId);

            var v = seat.PlayerView;
            v.HideWinner();
            v.isPlayerMe = false;
            v.PlayerChipStack.ChangeAmount(0, false);
            v.PlayerSplitChipStack.ChangeAmount(0, false);
            v.PlayerInsuranceStack.ChangeAmount(0, false);
            seat.PlayerViewActive = false;

            if (wasMe)
            {
                UIManage.IsLoadingModelVisible = false;
                m_isBuyIn = false;
                View.HideCashDialog();
                View.ShowAutoLastBet = false;
                View.IsAutoLastBet = false;
                View.ResetJpOptions();
            }
            CheckAvailableSeat();
            UpdatePlayerMeAction();
        }

        // The free seats show their sit buttons while I am not seated.
        public void CheckAvailableSeat()
        {
            bool isMePlaying = Model.IsMePlaying;
            foreach (DWBlackJackSeatModel seat in Model.seats)
            {
                seat.PlayerViewActive = !seat.IsEmpty;
                seat.SeatViewActive = !isMePlaying && seat.IsEmpty;
            }
        }

        public void ResetPlayerMeSit()
        {
            IsRequestingSeat = false;
            m_isBuyIn = false;
            View.HideCashDialog();
        }

        public void CancelSeatRequest()
        {
            IsRequestingSeat = false;
            UIManage.IsLoadingModelVisible = false;
            var me = GetSeatById(Model.MeSeatId);
            if (me != null && me.callChips <= 0) m_isBuyIn = false;
        }

        public void UpdateBalance(int seatId, double balance)
        {
            var seat = GetSeatById(seatId);
            if (seat == null || seat.IsEmpty) return;
            seat.balance = balance;
            seat.PlayerView.SetBuyIn(balance, true);
            if (seat.IsMe)
            {
                Model.balance = balance;
                View.UpdateUserBalance(balance);
            }
        }

        #endregion

        #region Betting

        // The betting time opens: I bet my last bet again (auto) or choose one in the cash dialog.
        public void OnBuyIn()
        {
            var me = GetSeatById(Model.MeSeatId);
            if (me == null || Model.IsDealer(me.SeatNo) || m_isBuyIn) return;
            if (View.IsAutoLastBet && Model.lastBet > 0)
            {
                m_isBuyIn = true;
                NetworkController.SendBuyIn(me.userId, me.SeatNo, Model.lastBet);
                return;
            }
            View.ShowCashDialog(new DWBlackJackCashDialogView.Params
            {
                SeatNo = me.SeatNo,
                MinBuy = minBet,
                MaxBuy = maxBet,
                Balance = me.balance,
                LastBet = Model.lastBet,
                onSubmit = p =>
                {
                    m_isBuyIn = true;
                    NetworkController.SendBuyIn(me.userId, p.SeatNo, p.BuyAmount);
                },
                OnClose = () => m_isBuyIn = false
            });
        }

        public void CancelBuyIn()
        {
            View.HideCashDialog();
            StopTimer();
        }

        public void SetPlayerBuyIn(int seatId, double bet, bool tween)
        {
            var seat = GetSeatById(seatId);
            if (seat == null || seat.IsEmpty) return;
            seat.callChips = bet;
            seat.status = DWBlackJackSeatModel.StatusEnum.Ante;
            seat.PlayerView.PlayerChipStack.ChangeAmount(bet, tween);
            seat.PlayerView.Raise();
            seat.PlayerView.ActiveTurnEffect = false;
            DWSoundLoader.PlaySound("raise");
            if (seat.IsMe)
            {
                m_isBuyIn = true;
                Model.lastBet = bet;
                View.HideCashDialog();
                UIManage.IsLoadingModelVisible = false;
            }
            AddLog(seatId, DWLocalizationManager.GetString("P_BET") + " " + DWUtils.ConvertToCurrencyWithoutFloating(bet));
        }

        public void SetPlayerBuyInsurance(int seatId, double amount, bool tween)
        {
            var seat = GetSeatById(seatId);
            if (seat == null || seat.IsEmpty) return;
            seat.callInsuranceChips = amount;
            seat.PlayerView.PlayerInsuranceStack.ChangeAmount(amount, tween);
        }

        public void UpdateJackpotOptions(int seatId, int jp)
        {
            var seat = GetSeatById(seatId);
            if (seat == null || seat.IsEmpty) return;
            if (seat.IsMe)
            {
                if (jp > 0) View.BuyJackpotSuccess(jp);
                else View.ResetJpOptions();
            }
            AddLog(seatId, DWLocalizationManager.GetString("LOG_BUY_JACKPOT") + " " + jp);
        }

        public void UpdateMultipler(int seatId, int multipler, int jp)
        {
            if (Model.IsDealer(seatId)) View.UpdateDealerMultipler(multipler, jp);
        }

        #endregion

        #region Hand

        public void ClearHand()
        {
            foreach (DWBlackJackSeatModel seat in Model.seats)
            {
                seat.callChips = 0;
                seat.callInsuranceChips = 0;
                seat.isTurn = false;
                seat.ClearHoles();
                if (!seat.IsEmpty) seat.status = DWBlackJackSeatModel.StatusEnum.Waiting;
                var v = seat.PlayerView;
                v.HideCards();
                v.ActiveCardResult(false);
                v.ActiveCardResult(false, -1, true);
                v.ResetActStatus();
                v.PlayerChipStack.ChangeAmount(0, false);
                v.PlayerSplitChipStack.ChangeAmount(0, false);
                v.PlayerInsuranceStack.ChangeAmount(0, false);
            }
            splitHands.Clear();
            mainResultShown.Clear();
            handsDone.Clear();
            m_isBuyIn = false;
            ResetActionOptions();
            View.ActiveActions = false;
            View.HideCashDialog();
        }

        public void ClearWinners()
        {
            foreach (DWBlackJackPlayerView v in View.Players)
            {
                v.HideWinner();
            }
        }

        public void ClearCurrentTurn()
        {
            foreach (DWBlackJackSeatModel seat in Model.seats)
            {
                seat.isTurn = false;
                seat.PlayerView.ActiveTurnEffect = false;
                seat.PlayerView.ActiveSplitTurnEffect = false;
                seat.PlayerView.InTurnEffect(false);
            }
            UpdatePlayerMeAction();
        }

        public void MakeTurn(int seatId)
        {
            foreach (DWBlackJackSeatModel s in Model.seats)
            {
                if (s.isTurn && s.SeatNo != seatId)
                {
                    s.isTurn = false;
                    s.PlayerView.ActiveTurnEffect = false;
                    s.PlayerView.ActiveSplitTurnEffect = false;
                    s.PlayerView.InTurnEffect(false);
                }
            }
            var seat = GetSeatById(seatId);
            if (seat == null || seat.IsEmpty)
            {
                ClearCurrentTurn();
                return;
            }
            seat.isTurn = true;
            seat.PlayerView.InTurnEffect(true);
            bool onSplit = splitHands.ContainsKey(seatId) && HandsDone(seatId) >= 1;
            seat.PlayerView.ActiveTurnEffect = !onSplit;
            seat.PlayerView.ActiveSplitTurnEffect = onSplit;
            if (seat.IsMe) UpdateBetOption();
            UpdatePlayerMeAction();
        }

        // The hands of a seat played out this round (a split seat plays two).
        private int HandsDone(int seatId)
        {
            int done;
            return handsDone.TryGetValue(seatId, out done) ? done : 0;
        }

        public void PlayerAct(DWBlackJackSeatModel.StatusEnum act, int seatId)
        {
            var seat = GetSeatById(seatId);
            if (seat == null || seat.IsEmpty) return;
            seat.status = act;
            seat.PlayerView.SetAction(act);
            switch (act)
            {
                case DWBlackJackSeatModel.StatusEnum.Stand:
                case DWBlackJackSeatModel.StatusEnum.Busted:
                case DWBlackJackSeatModel.StatusEnum.Double:
                case DWBlackJackSeatModel.StatusEnum.Surrender:
                case DWBlackJackSeatModel.StatusEnum.BlackJack:
                    handsDone[seatId] = HandsDone(seatId) + 1;
                    break;
            }
            switch (act)
            {
                case DWBlackJackSeatModel.StatusEnum.Double:
                    seat.balance = Math.Max(0, seat.balance - seat.callChips);
                    seat.callChips *= 2;
                    seat.PlayerView.PlayerChipStack.ChangeAmount(seat.callChips, true);
                    seat.PlayerView.SetBuyIn(seat.balance, true);
                    AddLog(seatId, DWLocalizationManager.GetString("P_DOUBLEX"));
                    break;
                case DWBlackJackSeatModel.StatusEnum.Surrender:
                    AddLog(seatId, DWLocalizationManager.GetString("P_SURRENDERX"));
                    break;
                case DWBlackJackSeatModel.StatusEnum.Busted:
                    AddLog(seatId, DWLocalizationManager.GetString("P_BUSTED"));
                    break;
                case DWBlackJackSeatModel.StatusEnum.BlackJack:
                    AddLog(seatId, DWLocalizationManager.GetString("P_BLACKJACK"));
                    break;
            }
            if (seat.IsMe) UpdateBetOption();
        }

        public void ShowResult(int seatId, int value, bool isSplit = false)
        {
            var seat = GetSeatById(seatId);
            if (seat == null) return;
            seat.PlayerView.ActiveCardResult(value > 0, value, isSplit);
        }

        public void UpdateHoleCards(int seatId, STCardData[] cards)
        {
            var seat = GetSeatById(seatId);
            if (seat == null) return;
            seat.ClearHoles();
            foreach (var card in cards) seat.AddHole(card);
        }

        public void DistributeHoleCards(Dictionary<int, STCardData[]> cards, Action onComplete)
        {
            DWSoundLoader.PlaySound("shuffle");
            if (cards == null || cards.Count == 0)
            {
                if (onComplete != null) onComplete();
                return;
            }
            View.ShuffleCard.ToDealCards(cards, false, onComplete);
        }

        // A room joined mid-hand: the cards go straight to the hand.
        public void ShowCards(int seatId, STCardData[] cards)
        {
            var seat = GetSeatById(seatId);
            if (seat == null) return;
            UpdateHoleCards(seatId, cards);
            seat.PlayerView.HideCards();
            if (cards.Length > 0) seat.PlayerView.ShowCards(cards);
        }

        public void ShowHitCard(int seatId, STCardData card, bool isSplit = false)
        {
            var seat = GetSeatById(seatId);
            if (seat == null) return;
            if (isSplit && splitHands.ContainsKey(seatId)) splitHands[seatId].Add(card);
            else seat.AddHole(card);
            View.ShuffleCard.ToDealCards(new Dictionary<int, STCardData[]> { { seatId, new[] { card } } }, isSplit, null);
            DWSoundLoader.PlaySound("deal");
        }

        public void SetSplitCard(int seatId)
        {
            var seat = GetSeatById(seatId);
            if (seat == null || seat.dealHoles == null || seat.dealHoles.Count < 2) return;
            var second = seat.dealHoles[seat.dealHoles.Count - 1];
            seat.dealHoles.RemoveAt(seat.dealHoles.Count - 1);
            splitHands[seatId] = new List<STCardData> { second };
            seat.balance = Math.Max(0, seat.balance - seat.callChips);
            seat.PlayerView.PlayerSplitChipStack.ChangeAmount(seat.callChips, true);
            seat.PlayerView.SetBuyIn(seat.balance, true);
            seat.PlayerView.SplitHoleCard();
            if (seat.IsMe) UpdateBetOption();
        }

        // The dealer's face-down card turns over; a card beyond the dealt ones comes as a hit.
        public void ShowDealerCard(STCardData card)
        {
            var dealer = Model.dealerSeat;
            if (card == null) return;
            int hidden = dealer.dealHoles == null ? -1 : dealer.dealHoles.IndexOf(null);
            if (hidden >= 0)
            {
                dealer.dealHoles[hidden] = card;
                dealer.PlayerView.ShowCard(hidden, card);
            }
            else ShowHitCard(dealer.SeatNo, card);
        }

        public void ShowDealerResult(int value)
        {
            var dealer = Model.dealerSeat;
            ShowResult(dealer.SeatNo, value);
            if (dealer.IsEmpty) return;
            if (value > 21) PlayerAct(DWBlackJackSeatModel.StatusEnum.Busted, dealer.SeatNo);
            else if (value == 21 && dealer.dealHoles != null && dealer.dealHoles.Count == 2) PlayerAct(DWBlackJackSeatModel.StatusEnum.BlackJack, dealer.SeatNo);
        }

        public void UpdateBetOption()
        {
            var me = GetSeatById(Model.MeSeatId);
            ResetActionOptions();
            if (me != null && IsGameRunning && me.callChips > 0 && !Model.IsDealer(me.SeatNo))
            {
                var status = me.status;
                bool splitted = splitHands.ContainsKey(me.SeatNo);
                bool done = HandsDone(me.SeatNo) >= (splitted ? 2 : 1);
                int count = me.dealHoles == null ? 0 : me.dealHoles.Count;
                bool firstTwo = count == 2 && !splitted && status != DWBlackJackSeatModel.StatusEnum.Hit;
                Model.isHit = !done;
                Model.isStand = !done;
                Model.isDouble = !done && firstTwo;
                Model.isSurrender = !done && firstTwo;
                Model.isSplit = !done && firstTwo && me.dealHoles[0] != null && me.dealHoles[1] != null
                    && me.dealHoles[0].rank == me.dealHoles[1].rank && Model.CheckBalance(me.callChips);
                var up = Model.dealerSeat.dealHoles;
                Model.isInsurance = !done && firstTwo && me.callInsuranceChips <= 0 && up != null && up.Count > 0 && up[0] != null && up[0].rank == STCardRank.Ace;
            }
            View.BetOption();
        }

        private void ResetActionOptions()
        {
            Model.isHit = Model.isStand = Model.isDouble = Model.isSplit = Model.isInsurance = Model.isSurrender = false;
        }

        public void UpdatePlayerMeAction()
        {
            bool isPlaying = Model.IsMePlaying;
            View.ActiveActions = isPlaying && IsGameRunning && Model.IsMyTurn;
            View.ActiveChatButton = isPlaying;
            if (!isPlaying) View.ShowAutoLastBet = false;
            UpdateStandUpExitButton();
        }

        public void UpdateStandUpExitButton()
        {
            bool inHand = IsMeInHand();
            View.ActiveStandUpButton = Model.IsMePlaying && !inHand;
            View.ActiveLeaveRoomButton = !inHand;
        }

        #endregion

        #region Results

        // A player's hand result (the second one of a split player is the split hand); the dealer's results add up.
        public void ShowWinner(int seatId, double amount, bool isPlayer, double fee)
        {
            var seat = GetSeatById(seatId);
            if (seat == null || seat.IsEmpty) return;
            var v = seat.PlayerView;
            if (!isPlayer)
            {
                v.Counting(amount, fee);
            }
            else if (splitHands.ContainsKey(seatId) && mainResultShown.Contains(seatId))
            {
                if (amount > 0) v.ShowChipWinnerSplit(amount, fee);
                else v.ChipLoserSplit = -amount;
                v.PlayerSplitChipStack.ChangeAmount(0, true);
            }
            else
            {
                mainResultShown.Add(seatId);
                if (amount > 0) v.ShowChipWinner(amount, fee);
                else v.ChipLoser = -amount;
                v.PlayerChipStack.ChangeAmount(0, true);
                if (isPlayer) seat.status = amount > 0 ? DWBlackJackSeatModel.StatusEnum.Win : DWBlackJackSeatModel.StatusEnum.Lose;
            }
            if (amount > 0) DWSoundLoader.PlaySound("chips_winner");
            AddLog(seatId, ResultLog(amount, fee));
        }

        public void ShowWinnerInsurance(int seatId, double amount, bool isPlayer, double fee)
        {
            var seat = GetSeatById(seatId);
            if (seat == null || seat.IsEmpty) return;
            if (amount > 0) seat.PlayerView.InsuranceWinChip = amount;
            else seat.PlayerView.InsuranceLoseChip = -amount;
            seat.callInsuranceChips = 0;
            seat.PlayerView.PlayerInsuranceStack.ChangeAmount(0, true);
            AddLog(seatId, DWLocalizationManager.GetString("P_INSURANCEX") + ": " + ResultLog(amount, fee));
        }

        private static string ResultLog(double amount, double fee)
        {
            if (amount > 0)
            {
                string logFee = fee > 0 ? string.Format(" <color=#FBFD43FF>({0})</color>", DWUtils.ConvertToCurrencyWithoutFloating(fee)) : "";
                return DWLocalizationManager.GetString("LOG_WIN") + " " + DWUtils.ConvertToCurrencyWithoutFloating(amount) + logFee;
            }
            if (amount < 0) return DWLocalizationManager.GetString("LOG_LOSE") + " " + DWUtils.ConvertToCurrencyWithoutFloating(-amount);
            return DWLocalizationManager.GetString("LOG_PUSH");
        }

        public void EndGame()
        {
            var me = GetSeatById(Model.MeSeatId);
            bool played = me != null && (me.callChips > 0 || Model.IsDealer(me.SeatNo));
            IsGameRunning = false;
            StopTimer();
            ClearCurrentTurn();
            ResetActionOptions();
            View.ActiveActions = false;
            View.JackpotLock = false;
            UpdateWaitingMessage(DWLocalizationManager.GetString("GAME_WAITING"));
            if (played) View.HistoryView.CaptureScreenShot();
        }

        #endregion

        #region Table info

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

        public void UpdateWaitingMessage(string message)
        {
            if (IsGameRunning) View.HideWaitingText();
            else View.ShowWaitingText(message);
        }

        public void UpdateGameNo(int gameNo)
        {
            Model.gameNo = gameNo;
            View.UpdateGameNo(gameNo);
        }

        public void UpdateMinBet(double value)
        {
            minBet = value;
            View.UpdateMinBet(value);
        }

        public void UpdateMaxBet(double value)
        {
            maxBet = value;
            View.UpdateMaxBet(value);
        }

        public void UpdateRoomName(string roomName)
        {
            Model.tableName = roomName;
            View.UpdateRoomName(roomName);
        }

        public void UpdateRoomList(ISFSArray rooms, string host, int port, string zone)
        {
            var list = new List<DWBlackJackView.TableInfo>();
            for (int i = 0; rooms != null && i < rooms.Size(); i++)
            {
                ISFSObject room = rooms.GetSFSObject(i);
                list.Add(new DWBlackJackView.TableInfo
                {
                    curId = i,
                    tableId = room.GetUnstableNumberInt32("table_id"),
                    tableName = room.GetUtfString("room_name") ?? string.Empty,
                    maxPlayerCount = room.GetUnstableNumberInt32("max_players"),
                    playingPlayerCount = room.GetUnstableNumberInt32("players"),
                    minBuy = room.GetUnstableNumberInt32("min_buy"),
                    minDealer = room.GetUnstableNumberInt32("min_dealer"),
                    host = host,
                    port = port,
                    zone = zone,
                    version = SFSInterface.V2X
                });
            }
            View.tableList.OnRetrieveTableList(list);
        }

        #endregion

        #region Chat, log

        public void AddLog(int seatId, string log)
        {
            var seat = GetSeatById(seatId);
            if (seat == null || seat.IsEmpty) return;
            View.AddGameLog(seat.userName, log, seatId);
        }

        public void ShowChatMessage(string user, string message)
        {
            var seat = GetSeatByUser(user);
            if (seat != null) seat.PlayerView.ShowPublicMsg(message);
            View.AddChatLog(user, message, seat != null ? seat.SeatNo : 1);
        }

        public void ShowRunningText(string text)
        {
            View.RunningText = text;
        }

        public void OnUserSendEmoticon(string user, string emo)
        {
            var seat = GetSeatByUser(user);
            int idx;
            if (seat == null || !int.TryParse(emo, out idx) || idx < 0 || idx >= View.emoAnimators.Count) return;
            seat.PlayerView.ShowPublicEmo(View.emoAnimators[idx]);
        }

        #endregion

        #region Leave

        public void GoToLobby()
        {
            if (Model.IsMePlaying) DWGlobal.Instance.Balance = Model.MeChips;
            if (DWSceneManager.Instance != null)
                DWSceneManager.LoadLevel("scene_lobby");
            UIManage.IsLoadingModelVisible = false;
        }

        public void ForceGoToLobby()
        {
            UIManage.HideLoading();
            UIManage.HideInlineLoading();
            GoToLobby();
        }

        public void KickToLobby()
        {
            ForceGoToLobby();
        }

        #endregion
    }
}
