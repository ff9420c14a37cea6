// Own root of the Ceme (bandar) scene: makes the model, view and 1X or 2X network, and plays the table (seats and dealer, bets, jackpot, two domino cards, results).
using System;
using System.Collections;
using CodeLib.Controller.Games.Ceme.Model;
using CodeLib.Controller.Games.Ceme.View;
using Frameworks.Casino;
using Ralnerex.UI;
using SmartFox;
using UnityEngine;
using Valvanix;
using Valvanix.Games.Ceme.Network;
using Valvanix.Manager;
using static Frameworks.Casino.DominoCard;

namespace CodeLib.Controller.Games.Ceme
{
    public class CCCemeApplication : UnityTransform, IBaseController
    {
        public const string NOTIFY_SEAT_CLICKED = "seat@click";
        public const string NOTIFY_CHIP_CLICKED = "chip@click";
        public const string NOTIFY_BET_CLEAR = "bet.clear@click";
        public const string NOTIFY_BET_CONFIRMED = "bet@click";
        public const string NOTIFY_OPEN_CARD = "opencard@click";
        public const string NOTIFY_JACKPOT_INFO = "jackpot@click";
        public const string NOTIFY_PROFILE_CLICKED = "profile@click";
        public const string NOTIFY_MENU_TOGGLE = "menu@click";
        public const string NOTIFY_MENU_STANDUP_CLICKED = "menu_StandUp@click";
        public const string NOTIFY_MENU_LOBBY_CLICKED = "menu_ExitToLobby@click";
        public const string NOTIFY_MENU_SOUND_CLICKED = "menu_Sound@click";
        public const string NOTIFY_MENU_HISTORY_CLICKED = "menu_History@click";

        public DWCemeModel Model { get; private set; }
        public DWCemeView View { get; private set; }
        public DWCemeControllerInterface NetworkController { get; private set; }
        public bool isMeRequestToLobby;

        private bool isMeOpened, isMenuShown;
        private double dealerWin;
        private Coroutine captureCoroutine;

        public override void Awake()
        {
            Model = new DWCemeModel(this);
            View = new DWCemeView(this, transform);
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
                NetworkController = new DWCemeNetworkController2X(this);
            }
            else
            {
                NetworkController = new DWCemeNetworkController1X(this);
            }
            UIManage.IsLoadingModelVisible = true;
            View.RunningText = string.Empty;
            View.ActiveHistoryDialog = false;
            View.ShowMenu(false);
            View.ShowPlayerProfile(false);
            View.ShowBuyJackPotOption(false);
            View.ShowLbBuyJackpot(false, 0);
            View.JackPotReward.SetActive(false);
            OnUserInfo(DWGlobal.Instance.UserId, DWGlobal.Instance.Balance);
            OnClearGame();
            for (int i = 0; i < View.Players.Count; i++) View.Players[i].ShowPlayerInfo(false);
            UpdateWaitingDealerSatText();
            CheckAvailableSeat();
        }

        #region Notification handle

        public void OnNotification(string p_event, object p_target, params object[] p_data)
        {
            switch (p_event)
            {
                case NOTIFY_SEAT_CLICKED: OnSeatClicked(Convert.ToInt32(p_data[0])); break;
                case NOTIFY_CHIP_CLICKED: OnChipClicked(Convert.ToInt32(p_data[0])); break;
                case NOTIFY_BET_CLEAR: SetBetting(0); break;
                case NOTIFY_BET_CONFIRMED: OnBetConfirmed(); break;
                case NOTIFY_OPEN_CARD: OnOpenCardClicked(); break;
                case NOTIFY_JACKPOT_INFO: View.ShowJackPotInfo(); break;
                case NOTIFY_PROFILE_CLICKED: OnProfileClicked(Convert.ToInt32(p_data[0])); break;
                case NOTIFY_MENU_TOGGLE:
                    isMenuShown = !isMenuShown;
                    View.ShowMenu(isMenuShown);
                    break;
                case NOTIFY_MENU_STANDUP_CLICKED: OnStandUpClicked(); break;
                case NOTIFY_MENU_LOBBY_CLICKED: RequestExitToLobby(); break;
                case NOTIFY_MENU_SOUND_CLICKED:
                    DWSoundLoader.SetSoundMute(!DWSoundLoader.GetSoundMuted());
                    View.SoundAction();
                    break;
                case NOTIFY_MENU_HISTORY_CLICKED: View.ActiveHistoryDialog = true; break;
            }
        }

        private void Refuse(string reason)
        {
            DW.Warn("[CCCemeApplication] refused: " + reason);
            View.ShowDialog(reason);
        }

        // Seat 0 is the dealer's (bandar); a taken seat, or a second seat, is refused here before the server is asked.
        void OnSeatClicked(int seatNo)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count) return;
            if (Model.IsMePlaying || !Model.seatsModel[seatNo].IsEmpty)
            {
                Refuse(DWLocalizationManager.GetString(Model.IsMePlaying ? "SIT_SAME_TABLE_EXCEPTION" : "SIT_TAKEN_EXCEPTION"));
                return;
            }
            UIManage.IsLoadingModelVisible = true;
            NetworkController.SendTakeSeat(seatNo);
        }

        private DWCemeSeatModel MeSeat
        {
            get { return Model.IsMePlaying ? Model.seatsModel[Model.MeSeatNo] : null; }
        }

        private bool CanBet
        {
            get { return Model.gameState == DWCemeModel.GameState.START_BET && MeSeat != null && MeSeat.SeatNo != Model.SEAT_NO_DEALER && MeSeat.bet <= 0; }
        }

        // Chips add up to the bet, which stays within the table's maximum and what I have at the table.
        void OnChipClicked(int chip)
        {
            if (!CanBet) return;
            double limit = MeSeat.balance;
            if (Model.maxBet > 0) limit = Math.Min(limit, Model.maxBet);
            if (Model.betting + chip > limit)
            {
                Refuse(string.Format("{0} {1}", DWLocalizationManager.GetString("MAX_BET"), DWUtils.ConvertToCurrencyWithoutFloating(limit)));
                return;
            }
            SetBetting(Model.betting + chip);
        }

        void SetBetting(int value)
        {
            Model.betting = value;
            View.OnChipbetAction(value);
        }

        void OnBetConfirmed()
        {
            if (!CanBet) return;
            if (Model.betting <= 0 || Model.betting < Model.minBet)
            {
                Refuse(string.Format("{0} {1}", DWLocalizationManager.GetString("MIN_BET"), DWUtils.ConvertToCurrencyWithoutFloating(Model.minBet)));
                return;
            }
            NetworkController.SendBet(Model.betting);
        }

        // My cards face down before me: a click flips them and opens them to the table.
        void OnOpenCardClicked()
        {
            if (MeSeat == null || isMeOpened || MeSeat.listCards.Count < 2) return;
            isMeOpened = true;
            View.FlipCardOnClickedAnim();
            NetworkController.SendOpenCard();
        }

        void OnProfileClicked(int seatNo)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count || Model.seatsModel[seatNo].IsEmpty)
            {
                View.ShowPlayerProfile(false);
                return;
            }
            DWCemeSeatModel seat = Model.seatsModel[seatNo];
            View.UpdatePlayerProfile(seat.userId, seat.balance, seat.IsMe);
            View.ShowPlayerProfile(true);
        }

        private bool IsMeInHand
        {
            get { return Model.IsGamePlaying && MeSeat != null && (MeSeat.SeatNo == Model.SEAT_NO_DEALER || MeSeat.bet > 0); }
        }

        public void OnStandUpClicked()
        {
            if (MeSeat == null) return;
            if (IsMeInHand)
            {
                Refuse(DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"));
                return;
            }
            NetworkController.SendStandUp();
        }

        public void RequestExitToLobby()
        {
            if (IsMeInHand)
            {
                Refuse(DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"));
                return;
            }
            isMeRequestToLobby = true;
            UIManage.IsLoadingModelVisible = true;
            NetworkController.GoToLobby();
        }

        public void OnSendChat(string message)
        {
            NetworkController.SendChat(message);
        }

        // The jackpot option I ticked (0: none) for this round.
        public void buyJackPot()
        {
            if (MeSeat == null || MeSeat.SeatNo == Model.SEAT_NO_DEALER) return;
            View.ShowBuyJackPotOption(false);
            NetworkController.SendBuyJackPot(View.BuyJackpotId, MeSeat.SeatNo);
        }

        #endregion

        #region Table and seats

        // The bets run from the table's minimum bet up to its maximum buy-in.
        public void OnTableInfo(string title, int minBuy, int maxBuy, int maxPlayer)
        {
            var table = DWGlobal.Instance.Table as Valvanix.API.Response.DWListTableResponse.DWCemeTableInfo;
            int minBet = table != null && table.MinBet > 0 ? (int)table.MinBet : minBuy;
            Model.tableName = title;
            Model.UpdateTableInfo(minBet, maxBuy, maxPlayer);
            View.UpdateRoomTitle(title);
        }

        public void OnChangeLayout()
        {
            View.UpdateLayout(Model.maxPlayer);
            CheckAvailableSeat();
        }

        public void OnUserInfo(string userId, double balance)
        {
            if (!string.IsNullOrEmpty(userId)) Model.UpdateUserId(userId);
            View.UpdateUserId(userId);
            View.UpdateBalance(balance);
            Model.UpdateBalance(balance);
        }

        public int GetSeatNoByUserId(string userId)
        {
            if (string.IsNullOrEmpty(userId)) return -1;
            for (int i = 0; i < Model.seatsModel.Count; i++)
            {
                if (!Model.seatsModel[i].IsEmpty && Model.seatsModel[i].userId.Equals(userId, StringComparison.CurrentCultureIgnoreCase)) return i;
            }
            return -1;
        }

        private bool IsSeat(int seatNo)
        {
            return seatNo >= 0 && seatNo < Model.seatsModel.Count;
        }

        public void Sit(string userId, int seatNo, double balance)
        {
            if (!IsSeat(seatNo) || string.IsNullOrEmpty(userId)) return;
            DWCemeSeatModel seat = Model.seatsModel[seatNo];
            seat.UpdateUserId(userId);
            seat.UpdateBalance(balance);
            DWCemePlayerView player = View.Players[seatNo];
            player.ShowPlayerInfo(true);
            player.UpdateUserId(seat.userId);
            player.UpdateBalance(balance);
            if (seat.IsMe)
            {
                UIManage.IsLoadingModelVisible = false;
                if (CanBet) View.ShowPlayerBetAction(true);
            }
            UpdateWaitingDealerSatText();
            CheckAvailableSeat();
        }

        public void Stand(int seatNo)
        {
            if (!IsSeat(seatNo)) return;
            DWCemeSeatModel seat = Model.seatsModel[seatNo];
            if (seat.IsMe)
            {
                View.ShowPlayerBetAction(false);
                View.ShowBuyJackPotOption(false);
                View.ShowMyCard(false);
                View.ShowPlayerProfile(false);
            }
            seat.Stand();
            View.Players[seatNo].Stand();
            View.Players[seatNo].ShowPlayerInfo(false);
            View.BetChips[seatNo].ChangeAmount(0, false);
            UpdateWaitingDealerSatText();
            CheckAvailableSeat();
        }

        // While I am not seated, the free seats of the table show their sit buttons.
        public void CheckAvailableSeat()
        {
            bool isMePlaying = Model.IsMePlaying;
            int max = Model.maxPlayer > 0 ? Model.maxPlayer : Model.seatsModel.Count;
            for (int i = 0; i < View.Seats.Count; i++)
            {
                View.Seats[i].ShowSeatButton(!isMePlaying && i < max && Model.seatsModel[i].IsEmpty);
            }
        }

        // No round runs without a dealer: the table says so while the dealer's seat is free.
        public void UpdateWaitingDealerSatText()
        {
            bool noDealer = Model.seatsModel[Model.SEAT_NO_DEALER].IsEmpty;
            View.UpdateWaitingDealerSatText(noDealer ? DWLocalizationManager.GetString("WAITING_FOR_DEALER") : string.Empty);
            View.DealerHasSeat(noDealer);
        }

        public void OnUpdateBalance(int seatNo, double balance)
        {
            if (!IsSeat(seatNo) || Model.seatsModel[seatNo].IsEmpty) return;
            DWCemeSeatModel seat = Model.seatsModel[seatNo];
            seat.UpdateBalance(balance);
            View.Players[seatNo].UpdateBalance(balance);
        }

        public void ShowChatMessage(int seatNo, string message)
        {
            if (IsSeat(seatNo)) View.Players[seatNo].ShowMessage(message);
        }

        public void ShowRunningText(string text)
        {
            View.RunningText = text;
        }

        #endregion

        #region Jackpot

        public void UpdateBuyJackpotPrice(double[] price)
        {
            Model.buyJackPotPrice = price;
            View.UpdateBuyJackpotPrice(price);
        }

        public void UpdateGlobalJackpot(int jackpot)
        {
            View.UpdateGlobalJackpot(jackpot);
        }

        public void ShowJackPotWinner(string userId, double amount)
        {
            View.JackPotRewardValue.text = string.Format("{0}\n{1}", userId, DWUtils.ConvertToCurrencyWithoutFloating(amount));
            View.JackPotReward.SetActive(true);
            DWSoundLoader.PlaySound("chips_winner");
        }

        #endregion

        #region Round

        public void SetTimer(int timer, bool autoRun)
        {
            Model.timer = timer;
            View.SetTimer(timer, autoRun);
        }

        public void OnStartBet()
        {
            Model.gameState = DWCemeModel.GameState.START_BET;
            SetBetting(0);
            View.IsBuyJackpot = false;
            View.ShowPlayerBetAction(CanBet);
            View.ShowBuyJackPotOption(CanBet);
        }

        // 2X: a seat's bet, by its user.
        public void OnBet(string userId, int amount)
        {
            UpdateBetBySeatNo(GetSeatNoByUserId(userId), amount);
        }

        public void UpdateBetBySeatNo(int seatNo, int amount)
        {
            if (!IsSeat(seatNo) || amount <= 0) return;
            Model.seatsModel[seatNo].bet = amount;
            View.BetChips[seatNo].ChangeAmount(amount);
        }

        // 2X: my bet is in; the jackpot I ticked goes with it.
        public void OnCloseBetAction(string userId)
        {
            int seatNo = GetSeatNoByUserId(userId);
            if (!IsSeat(seatNo) || !Model.seatsModel[seatNo].IsMe) return;
            View.ShowPlayerBetAction(false);
            buyJackPot();
        }

        public void UpdateCloseBetAction(int seatNo)
        {
            if (IsSeat(seatNo) && Model.seatsModel[seatNo].IsMe) View.ShowPlayerBetAction(false);
        }

        public void OnStopBet()
        {
            Model.gameState = DWCemeModel.GameState.START_GAME;
            Model.IsGamePlaying = true;
            View.ShowPlayerBetAction(false);
            View.ShowBuyJackPotOption(false);
        }

        public void OnClearListCards(int seatNo)
        {
            if (IsSeat(seatNo)) Model.seatsModel[seatNo].listCards.Clear();
        }

        public void OnListCards(int seatNo, DominoCardData card)
        {
            if (!IsSeat(seatNo) || card == null) return;
            DWCemeSeatModel seat = Model.seatsModel[seatNo];
            if (seat.listCards.Count >= 2) seat.listCards.Clear();
            seat.listCards.Add(card);
            seat.totalPoint = TotalPoint(seat);
        }

        public void SetTotalPointCard(int seatNo, int totalPoint)
        {
            if (IsSeat(seatNo)) Model.seatsModel[seatNo].totalPoint = totalPoint;
        }

        // Joined mid-round: the hands already dealt lie face down.
        public void CheckedDrawCards()
        {
            for (int i = 0; i < Model.seatsModel.Count; i++)
            {
                if (Model.seatsModel[i].listCards.Count > 0) View.Players[i].ShowAllDummyCard(true);
            }
            if (MeSeat != null && MeSeat.listCards.Count > 0) OnShowMyCard();
        }

        public void OnDrawCard()
        {
            Model.gameState = DWCemeModel.GameState.START_GAME;
            Model.IsGamePlaying = true;
            isMeOpened = false;
            View.OnDrawCard();
        }

        // My two cards wait face down before me, with their points on my seat.
        public void OnShowMyCard()
        {
            if (MeSeat == null || MeSeat.listCards.Count < 2 || isMeOpened) return;
            View.ShowMyCard(true);
            View.Players[MeSeat.SeatNo].ShowTotalPoint(true, MeSeat.totalPoint);
            DW.Log(string.Format("[Ceme] my cards: {0} = {1} points", CardsText(MeSeat), MeSeat.totalPoint));
        }

        public void HideMyCard()
        {
            View.ShowMyCard(false);
        }

        public void OnOpenCard(int seatNo, int totalPoint)
        {
            if (!IsSeat(seatNo)) return;
            DWCemeSeatModel seat = Model.seatsModel[seatNo];
            seat.totalPoint = totalPoint;
            DWCemePlayerView player = View.Players[seatNo];
            for (int i = 0; i < player.Cards.Count && i < seat.listCards.Count; i++)
            {
                DominoCard card = player.Cards[i].GetComponent<DominoCard>();
                card.ChangeCard(seat.listCards[i].suit, seat.listCards[i].rank);
                card.IsDummy = false;
                player.Cards[i].gameObject.SetActive(true);
            }
            player.ShowTotalPoint(true, totalPoint);
            if (seat.IsMe)
            {
                isMeOpened = true;
                View.ShowMyCard(false);
            }
            DW.Log(string.Format("[Ceme] seat {0} {1} opens: {2} = {3} points", seatNo, seat.userId, CardsText(seat), totalPoint));
        }

        public void ShowAllCards()
        {
            for (int i = 0; i < Model.seatsModel.Count; i++)
            {
                DWCemeSeatModel seat = Model.seatsModel[i];
                if (!seat.IsEmpty && seat.listCards.Count > 0) OnOpenCard(i, seat.totalPoint);
            }
        }

        // A player beats the dealer and wins the amount.
        public void OnIsPlayerWin(int seatNo, double amount)
        {
            if (!IsSeat(seatNo)) return;
            Model.seatsModel[seatNo].winReward = amount;
            View.Players[seatNo].ShowObjWinner(true, amount);
            View.BetChips[seatNo].ChangeAmount(0);
            if (amount > 0) DWSoundLoader.PlaySound("chips_winner");
        }

        // The dealer beats the player at this seat and takes the amount; the dealer shows the round's takings.
        public void OnIsDealerWin(int seatNo, double amount)
        {
            if (IsSeat(seatNo)) View.BetChips[seatNo].ChangeAmount(0);
            dealerWin += amount;
            Model.seatsModel[Model.SEAT_NO_DEALER].winReward = dealerWin;
            View.Players[Model.SEAT_NO_DEALER].ShowObjWinner(true, dealerWin);
        }

        // 2X gives the dealer's total for the round: the dealer shows that total.
        public void OnIsDealerWinWithTotalAmount(int seatNo, double amount)
        {
            dealerWin = 0;
            OnIsDealerWin(seatNo, amount);
        }

        public void OnEndGame()
        {
            Model.gameState = DWCemeModel.GameState.SHOWDOWN;
            Model.IsGamePlaying = false;
            View.ShowPlayerBetAction(false);
            View.ShowMyCard(false);
            View.SetTimer(0);
        }

        public void OnClearGame()
        {
            Model.gameState = DWCemeModel.GameState.NONE;
            Model.IsGamePlaying = false;
            isMeOpened = false;
            dealerWin = 0;
            SetBetting(0);
            for (int i = 0; i < Model.seatsModel.Count; i++)
            {
                Model.seatsModel[i].Clear();
                View.Players[i].CLear();
                View.BetChips[i].ChangeAmount(0, false);
            }
            View.ShowMyCard(false);
            View.ShowPlayerBetAction(false);
            View.ShowBuyJackPotOption(false);
            View.ShowLbBuyJackpot(false, 0);
            View.JackPotReward.SetActive(false);
            View.SetTimer(0);
        }

        // The table as the round ended goes to the hand history, when I played it.
        public void CaptureScreenShot(float delay)
        {
            if (MeSeat == null) return;
            ClearCaptureCoroutine();
            captureCoroutine = StartCoroutine(CaptureYield(delay));
        }

        IEnumerator CaptureYield(float delay)
        {
            if (delay > 0) yield return new WaitForSeconds(delay);
            captureCoroutine = null;
            View.CaptureScreenShot();
        }

        public void ClearCaptureCoroutine()
        {
            if (captureCoroutine != null) StopCoroutine(captureCoroutine);
            captureCoroutine = null;
        }

        // Ceme points: the pips of both halves of both cards, the sum's last digit.
        public static int TotalPoint(DWCemeSeatModel seat)
        {
            int total = 0;
            foreach (DominoCardData card in seat.listCards) total += (int)card.suit + (int)card.rank;
            return total % 10;
        }

        private static string CardsText(DWCemeSeatModel seat)
        {
            string text = string.Empty;
            foreach (DominoCardData card in seat.listCards) text += string.Format("[{0}|{1}]", (int)card.suit, (int)card.rank);
            return text;
        }

        #endregion

        #region Leave

        public void ExitToLobbyScene()
        {
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideInlineLoading();
            if (DWSceneManager.Instance != null)
                DWSceneManager.LoadLevel("scene_lobby");
        }

        #endregion
    }
}
