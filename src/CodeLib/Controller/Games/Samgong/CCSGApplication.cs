// Own root of the Samgong scene: makes the model, view and 1X network, and plays the table (seats and dealer, bets, three cards, results).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeLib.Controller.Games.Samgong.Model;
using CodeLib.Controller.Games.Samgong.View;
using Frameworks.Casino;
using Ralnerex.UI;
using SmartFox;
using UnityEngine;
using Valvanix;
using Valvanix.Games.Samgong.Network;
using Valvanix.Manager;
using static Frameworks.Casino.STCard;

namespace CodeLib.Controller.Games.Samgong
{
    public class CCSGApplication : UnityTransform, IBaseController
    {
        public const string NOTIFY_SEAT_CLICKED = "seat@click";
        public const string NOTIFY_CHIP_CLICKED = "chip@click";
        public const string NOTIFY_BET_CLEAR = "bet.clear@click";
        public const string NOTIFY_BET_CONFIRMED = "bet@click";
        public const string NOTIFY_OPEN_CARD = "opencard@click";
        public const string NOTIFY_PROFILE_TOGGLE = "profile@click";
        public const string NOTIFY_MENU_TOGGLE = "menu@click";
        public const string NOTIFY_MENU_STANDUP_CLICKED = "menu_StandUp@click";
        public const string NOTIFY_MENU_LOBBY_CLICKED = "menu_ExitToLobby@click";
        public const string NOTIFY_MENU_SOUND_TOGGLE = "menu_Sound@change";

        public DWSGModel Model { get; private set; }
        public DWSGView View { get; private set; }
        public DWSGControllerInterface NetworkController { get; private set; }
        public bool isMeRequestToLobby;

        private int maxBuy;
        private bool isBetting, isMeOpened, isMenuShown, isProfileShown;
        private readonly HashSet<int> opened = new HashSet<int>();
        private double dealerWin;

        public override void Awake()
        {
            Model = new DWSGModel(this);
            View = new DWSGView(this, transform);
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
            if (SmartfoxConnector.Instance.ConnectionType == SFSInterface.SFS1X)
            {
                NetworkController = new DWSGNetworkController1X(this);
            }
            else
            {
                DW.Error("Unsupported connection type!");
                UIManage.ShowMessageDialog("Error", "", UIMessageDialogActionStyle.Ok, delegate (UIMessageDialogAction cb)
                {
                    ExitToLobbyScene();
                });
                return;
            }
            UIManage.IsLoadingModelVisible = true;
            View.RunningText = string.Empty;
            View.ShowMenu(false);
            View.ShowPlayerProfile(false);
            View.ShowPlayerBetAction(false);
            View.ShowMyCard(false);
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
            DW.Warn("[CCSGApplication] refused: " + reason);
            View.ShowDialog(reason);
        }

        // A free seat takes the whole balance up to the table's maximum buy-in; the minimum must be there.
        void OnSeatClicked(int seatNo)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count || Model.IsMePlaying) return;
            if (!Model.seatsModel[seatNo].IsEmpty)
            {
                Refuse(DWLocalizationManager.GetString("SEAT_TAKEN"));
                return;
            }
            double buyIn = maxBuy > 0 ? Math.Min(Model.balance, maxBuy) : Model.balance;
            if (buyIn < Model.minBuy)
            {
                Refuse(DWLocalizationManager.GetString("no_enough_balance"));
                return;
            }
            UIManage.IsLoadingModelVisible = true;
            NetworkController.SendTakeSeat(seatNo, buyIn);
        }

        private bool CanBet
        {
            get { return isBetting && Model.IsMePlaying && Model.MeSeatNo != Model.SEAT_NO_DEALER && Model.seatsModel[Model.MeSeatNo].bet <= 0; }
        }

        // Chips add up to the bet, which stays within the table's maximum and what I have at the table.
        void OnChipClicked(int chip)
        {
            if (!CanBet) return;
            double limit = Math.Min(Model.maxBet, Model.seatsModel[Model.MeSeatNo].balance);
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
            if (Model.betting < Model.minBet)
            {
                Refuse(string.Format("{0} {1}", DWLocalizationManager.GetString("MIN_BET"), DWUtils.ConvertToCurrencyWithoutFloating(Model.minBet)));
                return;
            }
            NetworkController.SendBet(Model.betting);
        }

        void OnOpenCardClicked()
        {
            if (!Model.IsMePlaying || isMeOpened || Model.seatsModel[Model.MeSeatNo].listCards.Count < 3) return;
            isMeOpened = true;
            NetworkController.SendOpenCard();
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

        #endregion

        #region Table and seats

        public void OnTableInfo(string title, int minBuy, int maxBuy, int minBet, int maxBet, int maxPlayer)
        {
            this.maxBuy = maxBuy;
            Model.tableName = title;
            Model.UpdateTableInfo(minBet, maxBet, minBuy, maxPlayer);
            View.UpdateRoomTitle(string.Format("{0}\n{1}/{2}", title.ToUpper(), DWUtils.ConvertToCurrencyWithoutFloating(minBet), DWUtils.ConvertToCurrencyWithoutFloating(maxBet)));
            View.UpdateLayout(maxPlayer);
            CheckAvailableSeat();
        }

        public void OnUserInfo(string userId, double balance)
        {
            if (!string.IsNullOrEmpty(userId)) Model.UpdateUserId(userId);
            Model.UpdateBalance(balance);
            View.UpdateUserId(userId);
            View.UpdateBalance(balance);
            View.UpdatePlayerProfile(userId, balance);
        }

        public void Sit(string userId, int seatNo, double balance)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count) return;
            DWSGSeatModel seat = Model.seatsModel[seatNo];
            seat.UpdateUserId(userId);
            seat.UpdateBalance(balance);
            DWSGPlayerView player = View.Players[seatNo];
            player.ShowPlayerInfo(true);
            player.UpdateUserId(userId);
            player.UpdateBalance(balance);
            if (seat.IsMe)
            {
                UIManage.IsLoadingModelVisible = false;
                View.UpdatePlayerProfile(userId, balance);
                if (isBetting && seatNo != Model.SEAT_NO_DEALER) View.ShowPlayerBetAction(true);
            }
            CheckAvailableSeat();
        }

        public void Stand(int seatNo)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count) return;
            DWSGSeatModel seat = Model.seatsModel[seatNo];
            if (seat.IsMe)
            {
                View.ShowPlayerBetAction(false);
                View.ShowMyCard(false);
                View.UpdatePlayerProfile(DWGlobal.Instance.UserId, Model.balance);
            }
            seat.Stand();
            View.Players[seatNo].Stand();
            View.Players[seatNo].ShowPlayerInfo(false);
            View.BetChips[seatNo].ChangeAmount(0, false);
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

        public void OnUpdateBalance(int seatNo, double balance)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count) return;
            DWSGSeatModel seat = Model.seatsModel[seatNo];
            seat.UpdateBalance(balance);
            View.Players[seatNo].UpdateBalance(balance);
            if (seat.IsMe) View.UpdatePlayerProfile(seat.userId, balance);
        }

        public void OnNotSufficient()
        {
            UIManage.IsLoadingModelVisible = false;
            Refuse(DWLocalizationManager.GetString("no_enough_balance"));
        }

        #endregion

        #region Round

        public void OnStartBet(int timer)
        {
            isBetting = true;
            Model.timer = timer;
            SetBetting(0);
            SetTimer(timer);
            View.ShowPlayerBetAction(CanBet);
        }

        public void OnBet(int seatNo, int amount)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count || amount <= 0) return;
            DWSGSeatModel seat = Model.seatsModel[seatNo];
            seat.bet = amount;
            View.BetChips[seatNo].ChangeAmount(amount);
            if (seat.IsMe) View.ShowPlayerBetAction(false);
        }

        public void OnStopBet()
        {
            isBetting = false;
            Model.IsGamePlaying = true;
            View.ShowPlayerBetAction(false);
            SetTimer(0);
        }

        public void OnListCards(int seatNo, List<STCardData> cards)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count) return;
            DWSGSeatModel seat = Model.seatsModel[seatNo];
            seat.listCards.Clear();
            seat.listCards.AddRange(cards);
            seat.totalPoint = TotalPoint(cards);
        }

        public void OnDrawCard()
        {
            View.OnDrawCard();
        }

        // My three cards face up under the action timer, with their points.
        public void OnShowMyCard()
        {
            isMeOpened = false;
            if (!Model.IsMePlaying) return;
            DWSGSeatModel me = Model.seatsModel[Model.MeSeatNo];
            if (me.listCards.Count < 3) return;
            for (int i = 0; i < View.MyCard.Count && i < me.listCards.Count; i++)
            {
                STCard card = View.MyCard[i].GetComponent<STCard>();
                if (card == null) continue;
                card.ChangeCard(me.listCards[i].suit, me.listCards[i].rank);
                card.IsDummy = false;
            }
            View.ShowMyCard(true);
            View.Players[me.SeatNo].ShowTotalPoint(true, me.totalPoint);
            DW.Log(string.Format("[Samgong] my cards: {0} = {1} points", CardsText(me.listCards), me.totalPoint));
        }

        public void SetTimerAction(int timer)
        {
            if (Model.IsMePlaying && !isMeOpened) View.SetTimerAction(timer);
        }

        public void OnOpenCard(int seatNo, List<STCardData> cards)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count) return;
            DWSGSeatModel seat = Model.seatsModel[seatNo];
            if (cards.Count > 0) OnListCards(seatNo, cards);
            if (!opened.Add(seatNo)) return;
            DWSGPlayerView player = View.Players[seatNo];
            for (int i = 0; i < player.Cards.Count && i < seat.listCards.Count; i++)
            {
                STCard card = player.Cards[i].GetComponent<STCard>();
                card.ChangeCard(seat.listCards[i].suit, seat.listCards[i].rank);
                card.IsDummy = false;
                player.Cards[i].gameObject.SetActive(true);
            }
            player.ShowTotalPoint(true, seat.totalPoint);
            if (seat.IsMe)
            {
                isMeOpened = true;
                View.ShowMyCard(false);
                View.SetTimerAction(0);
            }
            DW.Log(string.Format("[Samgong] seat {0} {1} opens: {2} = {3} points", seatNo, seat.userId, CardsText(seat.listCards), seat.totalPoint));
        }

        public void ShowAllCards()
        {
            for (int i = 0; i < Model.seatsModel.Count; i++)
            {
                if (!Model.seatsModel[i].IsEmpty && Model.seatsModel[i].listCards.Count > 0) OnOpenCard(i, new List<STCardData>());
            }
            View.ShowMyCard(false);
            View.SetTimerAction(0);
        }

        // A player beats the dealer and wins the amount.
        public void OnIsPlayerWin(int seatNo, double amount)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count) return;
            View.Players[seatNo].ShowObjWinner(true, amount);
            View.BetChips[seatNo].ChangeAmount(0);
            if (amount > 0) DWSoundLoader.PlaySound("chips_winner");
        }

        // The dealer beats the player at this seat and takes the amount.
        public void OnIsDealerWin(int seatNo, double amount)
        {
            if (seatNo >= 0 && seatNo < Model.seatsModel.Count) View.BetChips[seatNo].ChangeAmount(0);
            dealerWin += amount;
            View.Players[Model.SEAT_NO_DEALER].ShowObjWinner(true, dealerWin);
        }

        public void OnClearGame()
        {
            isBetting = false;
            isMeOpened = false;
            dealerWin = 0;
            opened.Clear();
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
            View.SetTimerAction(0);
            SetTimer(0);
        }

        public void SetTimer(int timer)
        {
            View.SetTimer(timer);
        }

        // Samgong points: pictures and tens count 10, an ace 1; the sum's last digit.
        public static int TotalPoint(List<STCardData> cards)
        {
            return cards.Sum(c => Math.Min((int)c.rank, 10)) % 10;
        }

        private static string CardsText(List<STCardData> cards)
        {
            return string.Join(" ", cards.Select(c => "A23456789TJQK"[(int)c.rank - 1] + c.suit.ToString().Substring(0, 1)));
        }

        #endregion

        #region Leave

        public void ShowRunningText(string text)
        {
            View.RunningText = text;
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
