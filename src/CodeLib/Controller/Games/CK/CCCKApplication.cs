// Own root of the Ceme Keliling scene: makes the model, view and 1X or 2X network, and plays the table (dealer, buy-in, bets, two dominoes, open, results, jackpot).
using System;
using System.Collections;
using System.Linq;
using CodeLib.Controller.Games.CK.Model;
using CodeLib.Controller.Games.CK.View;
using Frameworks.Casino;
using Ralnerex.UI;
using SmartFox;
using UnityEngine;
using Valvanix;
using Valvanix.Controller.Games.CemeKeliling.Network;
using Valvanix.Games.CK.Network;
using Valvanix.Manager;
using static Frameworks.Casino.DominoCard;

namespace CodeLib.Controller.Games.CK
{
    public class CCCKApplication : UnityTransform, IBaseController
    {
        public const string NOTIFY_SEAT_CLICKED = "seat@click";
        public const string NOTIFY_CHIP_CLICKED = "chip@click";
        public const string NOTIFY_BET_CLEAR = "bet.clear@click";
        public const string NOTIFY_BET_CONFIRMED = "bet@click";
        public const string NOTIFY_OPEN_CARD = "opencard@click";
        public const string NOTIFY_JACKPOT_CHANGE = "jackpot@change";
        public const string NOTIFY_JACKPOT_INFO = "jackpotinfo@click";
        public const string NOTIFY_HISTORY = "history@click";
        public const string NOTIFY_PROFILE_TOGGLE = "profile@click";
        public const string NOTIFY_MENU_TOGGLE = "menu@click";
        public const string NOTIFY_MENU_STANDUP_CLICKED = "menu_StandUp@click";
        public const string NOTIFY_MENU_LOBBY_CLICKED = "menu_ExitToLobby@click";
        public const string NOTIFY_MENU_SOUND_TOGGLE = "menu_Sound@change";

        public DWCKModel Model { get; private set; }
        public DWCKView View { get; private set; }
        public DWCKControllerInterface NetworkController { get; private set; }
        public bool isMeRequestToLobby;

        private bool isBetting, isMeOpened, isMenuShown, isProfileShown;
        private double dealerWin;
        private Coroutine captureCoroutine;

        public override void Awake()
        {
            Model = new DWCKModel(this);
            View = new DWCKView(this, transform);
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

        // 1X tables speak the "keliling" extension; 2X tables the g_* protocol, whose full network is built where the
        // engine runs on Mono (elsewhere that file is a stub and the older DWCKNetworkController2X serves).
        void OnSceneLoaded()
        {
            if (SmartfoxConnector.Instance.ConnectionType == SFSInterface.SFS1X)
            {
                NetworkController = new DWCKNetworkController1X(this);
            }
            else
            {
#if UNITY_EDITOR || ENABLE_MONO
                NetworkController = new DWKelilingGameNetworkSFS2X(this);
#else
                NetworkController = new DWCKNetworkController2X(this);
#endif
            }
            UIManage.IsLoadingModelVisible = true;
            View.RunningText = string.Empty;
            View.ShowMenu(false);
            View.ShowPlayerProfile(false);
            View.ShowPlayerBetAction(false);
            View.ShowBuyJackPotOption(false);
            View.ShowLbBuyJackpot(false, 0);
            View.ShowMyCard(false);
            View.ShowDealerIcon(false);
            View.SetTimer(0);
            OnUserInfo(DWGlobal.Instance.UserId, DWGlobal.Instance.Balance);
            for (int i = 0; i < View.Players.Count; i++) View.Players[i].ShowPlayerInfo(false);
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
                case NOTIFY_JACKPOT_CHANGE: OnJackpotChanged(); break;
                case NOTIFY_JACKPOT_INFO: View.ShowJackPotInfo(); break;
                case NOTIFY_HISTORY: View.ActiveHistoryDialog = true; break;
                case NOTIFY_PROFILE_TOGGLE:
                    isProfileShown = !isProfileShown;
                    View.ShowPlayerProfile(isProfileShown);
                    break;
                case NOTIFY_MENU_TOGGLE:
                    isMenuShown = !isMenuShown;
                    View.ShowMenu(isMenuShown);
                    break;
                case NOTIFY_MENU_STANDUP_CLICKED: OnStandUpClicked(); break;
                case NOTIFY_MENU_LOBBY_CLICKED: RequestExitToLobby(); break;
                case NOTIFY_MENU_SOUND_TOGGLE:
                    DWSoundLoader.SetSoundMute(!DWSoundLoader.GetSoundMuted());
                    View.SoundAction();
                    break;
            }
        }

        private void Refuse(string reason)
        {
            DW.Warn("[CCCKApplication] refused: " + reason);
            View.ShowDialog(reason);
        }

        // A free seat opens the buy-in dialog: from the table's minimum up to its maximum or my balance.
        void OnSeatClicked(int seatNo)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count || Model.IsMePlaying) return;
            if (!Model.seatsModel[seatNo].IsEmpty)
            {
                Refuse(DWLocalizationManager.GetString("SEAT_TAKEN"));
                return;
            }
            if (Model.balance < Model.minBuy)
            {
                Refuse(DWLocalizationManager.GetString("no_enough_balance"));
                return;
            }
            View.ShowCashDialog(new DWCKBuyInDialog.Params
            {
                SeatNo = seatNo,
                MinBuy = Model.minBuy,
                MaxBuy = Model.maxBuy,
                Balance = Model.balance,
                OnSubmit = p =>
                {
                    UIManage.IsLoadingModelVisible = true;
                    NetworkController.SendTakeSeat(p.SeatNo, p.BuyAmount);
                }
            });
        }

        private bool CanBet
        {
            get { return isBetting && Model.IsMePlaying && Model.MeSeatNo != Model.SEAT_NO_DEALER && Model.seatsModel[Model.MeSeatNo].bet <= 0; }
        }

        // Chips add up to the bet, which stays within the table's maximum (if any) and what I have at the table.
        void OnChipClicked(int chip)
        {
            if (!CanBet) return;
            double limit = Model.seatsModel[Model.MeSeatNo].balance;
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
            if (Model.betting < Model.minBet || Model.betting <= 0)
            {
                Refuse(string.Format("{0} {1}", DWLocalizationManager.GetString("MIN_BET"), DWUtils.ConvertToCurrencyWithoutFloating(Model.minBet)));
                return;
            }
            NetworkController.SendBet(Model.betting);
        }

        void OnOpenCardClicked()
        {
            if (!Model.IsMePlaying || isMeOpened || Model.seatsModel[Model.MeSeatNo].listCards.Count < 2) return;
            isMeOpened = true;
            View.FlipCardOnClickedAnim();
            NetworkController.SendOpenCard();
        }

        // 1X buys the chosen jackpot when the cards are dealt (buyJackPot); 2X asks at once.
        void OnJackpotChanged()
        {
            if (!Model.IsMePlaying || NetworkController is DWCKNetworkController1X) return;
            NetworkController.SendBuyJackPot(View.BuyJackpotId, Model.MeSeatNo);
        }

        public void buyJackPot()
        {
            if (View.IsBuyJackpot) NetworkController.SendBuyJackPot(View.BuyJackpotId, Model.MeSeatNo);
        }

        private bool IsMeInHand
        {
            get { return Model.IsGamePlaying && Model.IsMePlaying && (Model.MeSeatNo == Model.SEAT_NO_DEALER || Model.seatsModel[Model.MeSeatNo].bet > 0); }
        }

        public void OnStandUpClicked()
        {
            if (!Model.IsMePlaying) return;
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

        #endregion

        #region Table and seats

        // One order for every network: title, minimum bet, balance, minimum and maximum buy-in, seats.
        public void OnTableInfo(string title, int minBet, int balance, int minBuy, int maxBuy, int maxPlayer)
        {
            Model.tableName = title;
            Model.UpdateTableInfo(minBet, minBuy, Model.maxBet, maxBuy, maxPlayer);
            Model.UpdateBalance(balance);
            View.UpdateRoomTitle(title);
        }

        public void OnChangeLayout()
        {
            View.UpdateLayout(Model.maxPlayer);
            CheckAvailableSeat();
        }

        public void UpdateWaitingDealerSatText()
        {
            bool noDealer = Model.SEAT_NO_DEALER < 0 || Model.seatsModel[Model.SEAT_NO_DEALER].IsEmpty;
            View.UpdateWaitingDealerSatText(noDealer ? DWLocalizationManager.GetString("WAITING_DEALER") : string.Empty);
            View.DealerHasSeat(noDealer);
        }

        public void OnUserInfo(string userId, double balance)
        {
            if (!string.IsNullOrEmpty(userId)) Model.UpdateUserId(userId);
            Model.UpdateBalance(balance);
            View.UpdateUserId(userId);
            View.UpdateBalance(balance);
            View.UpdatePlayerProfile(userId, balance, true);
        }

        // The dealer (bandar) sits at this seat; -1: no dealer yet.
        public void OnDealerInfo(int seatNo)
        {
            Model.SEAT_NO_DEALER = seatNo >= 0 && seatNo < Model.seatsModel.Count ? seatNo : -1;
            if (Model.SEAT_NO_DEALER >= 0) View.UpdateDealerIcon(seatNo);
            else View.ShowDealerIcon(false);
            UpdateWaitingDealerSatText();
        }

        public void Sit(string userId, int seatNo, double balance)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count || string.IsNullOrEmpty(userId)) return;
            DWCKSeatModel seat = Model.seatsModel[seatNo];
            seat.UpdateUserId(userId);
            seat.UpdateBalance(balance);
            DWCKPlayerView player = View.Players[seatNo];
            player.ShowPlayerInfo(true);
            player.UpdateUserId(userId);
            player.UpdateBalance(balance);
            if (seat.IsMe)
            {
                UIManage.IsLoadingModelVisible = false;
                View.UpdatePlayerProfile(userId, balance, true);
                View.ShowBuyJackPotOption(seatNo != Model.SEAT_NO_DEALER);
                if (isBetting) View.ShowPlayerBetAction(CanBet);
            }
            CheckAvailableSeat();
            UpdateWaitingDealerSatText();
        }

        public void Stand(int seatNo)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count) return;
            DWCKSeatModel seat = Model.seatsModel[seatNo];
            if (seat.IsMe)
            {
                View.ShowPlayerBetAction(false);
                View.ShowMyCard(false);
                View.ShowBuyJackPotOption(false);
                View.UpdatePlayerProfile(DWGlobal.Instance.UserId, Model.balance, true);
            }
            seat.Stand();
            View.Players[seatNo].Stand();
            View.Players[seatNo].ShowPlayerInfo(false);
            View.BetChips[seatNo].ChangeAmount(0, false);
            if (seatNo == Model.SEAT_NO_DEALER) OnDealerInfo(-1);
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

        public int GetSeatNoByUserId(string userId)
        {
            if (string.IsNullOrEmpty(userId)) return -1;
            DWCKSeatModel seat = Model.seatsModel.FirstOrDefault(s => !s.IsEmpty && s.userId.Equals(userId, StringComparison.CurrentCultureIgnoreCase));
            return seat == null ? -1 : seat.SeatNo;
        }

        public void OnUpdateBalance(int seatNo, double balance)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count) return;
            DWCKSeatModel seat = Model.seatsModel[seatNo];
            seat.UpdateBalance(balance);
            View.Players[seatNo].UpdateBalance(balance);
            if (seat.IsMe) View.UpdatePlayerProfile(seat.userId, balance, true);
        }

        public void ShowChatMessage(int seatNo, string message)
        {
            if (seatNo >= 0 && seatNo < View.Players.Count) View.Players[seatNo].ShowMessage(message);
        }

        #endregion

        #region Round

        public void OnStartBet()
        {
            isBetting = true;
            SetBetting(0);
            View.ShowPlayerBetAction(CanBet);
        }

        public void OnBet(string userId, int amount)
        {
            int seatNo = GetSeatNoByUserId(userId);
            if (seatNo < 0 || amount <= 0) return;
            Model.seatsModel[seatNo].bet = amount;
            View.BetChips[seatNo].ChangeAmount(amount);
        }

        public void OnCloseBetAction(string userId)
        {
            int seatNo = GetSeatNoByUserId(userId);
            if (seatNo >= 0 && Model.seatsModel[seatNo].IsMe) View.ShowPlayerBetAction(false);
        }

        public void OnStopBet()
        {
            isBetting = false;
            Model.IsGamePlaying = true;
            View.ShowPlayerBetAction(false);
            View.ShowBuyJackPotOption(false);
            SetTimer(0, false);
        }

        // Cards arrive one by one; a third card starts the hand's list over (a full re-send).
        public void OnListCards(int seatNo, DominoCardData card)
        {
            if (card == null || seatNo < 0 || seatNo >= Model.seatsModel.Count) return;
            DWCKSeatModel seat = Model.seatsModel[seatNo];
            if (seat.listCards.Count >= 2) seat.listCards.Clear();
            seat.listCards.Add(card);
            seat.totalPoint = TotalPoint(seat);
        }

        public void OnClearListCards(int seatNo)
        {
            if (seatNo >= 0 && seatNo < Model.seatsModel.Count) Model.seatsModel[seatNo].listCards.Clear();
        }

        public void SetTotalPointCard(int seatNo, int point)
        {
            if (seatNo >= 0 && seatNo < Model.seatsModel.Count) Model.seatsModel[seatNo].totalPoint = point;
        }

        // On joining a hand under way: the seats holding cards show them face down.
        public void CheckedDrawCards()
        {
            for (int i = 0; i < Model.seatsModel.Count; i++)
            {
                bool hasCards = !Model.seatsModel[i].IsEmpty && Model.seatsModel[i].listCards.Count > 0;
                if (hasCards) Model.IsGamePlaying = true;
                View.Players[i].ShowAllDummyCard(hasCards);
            }
            OnShowMyCard();
        }

        public void OnDrawCard()
        {
            Model.IsGamePlaying = true;
            View.OnDrawCard();
        }

        // My two dominoes, face up in my card panel, with their point.
        public void OnShowMyCard()
        {
            if (!Model.IsMePlaying || isMeOpened) return;
            DWCKSeatModel me = Model.seatsModel[Model.MeSeatNo];
            if (me.listCards.Count < 2) return;
            View.ShowMyCard(true);
            DW.Log(string.Format("[CK] my cards: {0} = {1} points", CardsText(me), me.totalPoint));
        }

        public void HideMyCard()
        {
            View.ShowMyCard(false);
        }

        public void OnOpenCard(int seatNo, int point)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count) return;
            DWCKSeatModel seat = Model.seatsModel[seatNo];
            seat.totalPoint = point;
            DWCKPlayerView player = View.Players[seatNo];
            for (int i = 0; i < player.Cards.Count && i < seat.listCards.Count; i++)
            {
                DominoCard card = player.Cards[i].GetComponent<DominoCard>();
                card.ChangeCard(seat.listCards[i].suit, seat.listCards[i].rank);
                card.IsDummy = false;
                player.Cards[i].gameObject.SetActive(true);
            }
            player.ShowTotalPoint(true, point);
            if (seat.IsMe)
            {
                isMeOpened = true;
                View.ShowMyCard(false);
            }
            DW.Log(string.Format("[CK] seat {0} {1} opens: {2} = {3} points", seatNo, seat.userId, CardsText(seat), point));
        }

        public void ShowAllCards()
        {
            for (int i = 0; i < Model.seatsModel.Count; i++)
            {
                DWCKSeatModel seat = Model.seatsModel[i];
                if (!seat.IsEmpty && seat.listCards.Count > 0) OnOpenCard(i, seat.totalPoint);
            }
        }

        public void SetTimer(int timer, bool autoRun)
        {
            Model.timer = timer;
            View.SetTimer(timer, autoRun);
        }

        // A player beats the dealer and wins the amount.
        public void OnIsPlayerWin(int seatNo, double amount)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count) return;
            Model.seatsModel[seatNo].winReward = amount;
            View.Players[seatNo].ShowObjWinner(true, amount);
            View.BetChips[seatNo].ChangeAmount(0);
            if (amount > 0) DWSoundLoader.PlaySound("chips_winner");
        }

        // The dealer beats the player at this seat and takes the amount.
        public void OnIsDealerWin(int seatNo, double amount)
        {
            if (seatNo >= 0 && seatNo < Model.seatsModel.Count) View.BetChips[seatNo].ChangeAmount(0);
            dealerWin += amount;
            if (Model.SEAT_NO_DEALER >= 0) View.Players[Model.SEAT_NO_DEALER].ShowObjWinner(true, dealerWin);
        }

        // 2X end of hand: a player's result ("win"/"lose"/...), amount won or lost, new balance and point.
        public void OnEndGameIsPlayer(int seatNo, double money, string result, double amount, int point)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count) return;
            OnOpenCard(seatNo, point);
            OnUpdateBalance(seatNo, money);
            if (amount > 0) OnIsPlayerWin(seatNo, amount);
            else OnIsDealerWin(seatNo, -amount);
            DW.Log(string.Format("[CK] seat {0}: {1} {2}", seatNo, result, amount));
        }

        public void OnEndGameIsDealer(double money, int point)
        {
            if (Model.SEAT_NO_DEALER < 0) return;
            OnOpenCard(Model.SEAT_NO_DEALER, point);
            OnUpdateBalance(Model.SEAT_NO_DEALER, money);
        }

        public void OnEndGame()
        {
            HideMyCard();
            CaptureScreenShot(2);
        }

        public void OnCancelGame()
        {
            OnClearGame();
        }

        public void OnClearGame()
        {
            isBetting = false;
            isMeOpened = false;
            dealerWin = 0;
            Model.IsGamePlaying = false;
            SetBetting(0);
            for (int i = 0; i < Model.seatsModel.Count; i++)
            {
                Model.seatsModel[i].Clear();
                View.Players[i].CLear();
                View.BetChips[i].ChangeAmount(0, false);
            }
            View.ShowMyCard(false);
            View.ShowPlayerBetAction(false);
            View.ShowLbBuyJackpot(false, 0);
            View.ShowBuyJackPotOption(Model.IsMePlaying && Model.MeSeatNo != Model.SEAT_NO_DEALER);
            View.IsBuyJackpot = false;
            SetTimer(0, false);
        }

        // The hand's result goes to the history after the given delay (seconds).
        public void CaptureScreenShot(float delay)
        {
            ClearCaptureCoroutine();
            captureCoroutine = StartCoroutine(CaptureAfter(delay));
        }

        IEnumerator CaptureAfter(float delay)
        {
            yield return new WaitForSeconds(delay);
            captureCoroutine = null;
            View.CaptureScreenShot();
        }

        public void ClearCaptureCoroutine()
        {
            if (captureCoroutine != null) StopCoroutine(captureCoroutine);
            captureCoroutine = null;
        }

        // Point of two dominoes: all their pips, last digit.
        private static int TotalPoint(DWCKSeatModel seat)
        {
            return seat.listCards.Sum(c => (int)c.suit + (int)c.rank) % 10;
        }

        private static string CardsText(DWCKSeatModel seat)
        {
            return string.Join(" ", seat.listCards.Select(c => string.Format("[{0}|{1}]", (int)c.suit, (int)c.rank)));
        }

        #endregion

        #region Jackpot, texts, leave

        public void UpdateBuyJackpotPrice(double[] price)
        {
            Model.buyJackPotPrice = price;
            View.UpdateBuyJackpotPrice(price);
        }

        public void UpdateGlobalJackpot(int amount)
        {
            View.UpdateGlobalJackpot(amount);
        }

        public void ShowJackPotWinner(string userId, double prize)
        {
            View.JackPotRewardValue.text = string.Format("{0} {1}", userId, DWUtils.ConvertToCurrencyWithoutFloating(prize));
            View.JackPotReward.SetActive(true);
        }

        public void ShowRunningText(string text)
        {
            View.RunningText = text;
        }

        public void SetLogReriode(string period)
        {
            View.UpdateReriode(period);
        }

        public void ExitToLobbyScene()
        {
            if (Model.IsMePlaying) DWGlobal.Instance.Balance = Model.seatsModel[Model.MeSeatNo].balance;
            UIManage.IsLoadingModelVisible = false;
            if (DWSceneManager.Instance != null)
                DWSceneManager.LoadLevel("scene_lobby");
        }

        #endregion
    }
}
