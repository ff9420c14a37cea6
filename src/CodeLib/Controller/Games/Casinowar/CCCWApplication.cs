// Own root of the Casino War scene: makes the model, view and network, and plays the table (seats, bets, war or surrender, results).
using System;
using System.Collections;
using CodeLib.Controller.Games.Casinowar.Model;
using CodeLib.Controller.Games.Casinowar.View;
using Ralnerex.UI;
using SmartFox;
using UnityEngine;
using Valvanix;
using Valvanix.Games.Casinowar.Network;
using Valvanix.Manager;
using static Frameworks.Casino.STCard;

namespace CodeLib.Controller.Games.Casinowar
{
    public class CCCWApplication : UnityTransform, IBaseController
    {
        public const string NOTIFY_SEAT_CLICKED = "seat@click";
        public const string NOTIFY_BET_CHOOSE = "action.Bet@click";
        public const string NOTIFY_TIEBET_CHOOSE = "action.TieBet@click";
        public const string NOTIFY_CHIP_CLICKED = "chip@click";
        public const string NOTIFY_BET_CLEAR = "action.ClearBet@click";
        public const string NOTIFY_BET_CONFIRM = "action.ConfirmBet@click";
        public const string NOTIFY_ACTION_WAR = "action.War@click";
        public const string NOTIFY_ACTION_SURRENDER = "action.Surrender@click";
        public const string NOTIFY_MENU_STANDUP_CLICKED = "menu_StandUp@click";
        public const string NOTIFY_MENU_LOBBY_CLICKED = "menu_ExitToLobby@click";
        public const string NOTIFY_MENU_SOUND_CLICKED = "menu_Sound@click";
        public const string NOTIFY_MENU_HISTORY_CLICKED = "menu_History@click";

        public DWCWModel Model { get; private set; }
        public DWCWView View { get; private set; }
        public DWCWControllerInterface NetworkController { get; private set; }
        public bool isMeRequestToLobby;

        private int turnSeatNo = -1;
        private bool isMeTieTurn;
        private bool isMeInRound;

        public override void Awake()
        {
            // the 1X network reads Model.maxPlayer when it is built
            Model = new DWCWModel(this);
            View = new DWCWView(this, transform);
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
            SFSInterface type = SmartfoxConnector.Instance.ConnectionType;
            if (type == SFSInterface.SFS2X)
            {
                NetworkController = new DWCWNetworkController2X(this);
            }
            else
            {
                NetworkController = new DWCWNetworkController1X(this);
            }
            UIManage.IsLoadingModelVisible = true;

            View.RunningText = string.Empty;
            View.ActiveHistoryDialog = false;
            UpdateUserInfo(DWGlobal.Instance.UserId, DWGlobal.Instance.Balance);
            if (DWGlobal.Instance.Table != null) View.UpdateTableInfo(DWGlobal.Instance.Table.TableName, DWGlobal.Instance.Table.MinBuy, DWGlobal.Instance.Table.MaxBuy, 0);
            OnClearGame();
            for (int i = 0; i < Model.seatsModel.Count; i++) Stand(i + 1);
        }

        #region Notification handle

        public void OnNotification(string p_event, object p_target, params object[] p_data)
        {
            switch (p_event)
            {
                case NOTIFY_SEAT_CLICKED:
                    OnSeatClicked(Convert.ToInt32(p_data[0]));
                    break;
                case NOTIFY_BET_CHOOSE:
                    ChooseBet(DWCWModel.TypeBet.Bet);
                    break;
                case NOTIFY_TIEBET_CHOOSE:
                    ChooseBet(DWCWModel.TypeBet.TieBet);
                    break;
                case NOTIFY_CHIP_CLICKED:
                    AddChip(Convert.ToDouble(p_data[0]));
                    break;
                case NOTIFY_BET_CLEAR:
                    ClearMeBetting();
                    break;
                case NOTIFY_BET_CONFIRM:
                    ConfirmBet();
                    break;
                case NOTIFY_ACTION_WAR:
                    WarOrSurrender("hit");
                    break;
                case NOTIFY_ACTION_SURRENDER:
                    WarOrSurrender("surrender");
                    break;
                case NOTIFY_MENU_STANDUP_CLICKED:
                    OnStandUpClicked();
                    break;
                case NOTIFY_MENU_LOBBY_CLICKED:
                    RequestExitToLobby();
                    break;
                case NOTIFY_MENU_SOUND_CLICKED:
                    DWSoundLoader.SetSoundMute(!DWSoundLoader.GetSoundMuted());
                    View.SoundAction();
                    break;
                case NOTIFY_MENU_HISTORY_CLICKED:
                    View.ActiveHistoryDialog = true;
                    break;
            }
        }

        // A seat button carries the view's seat index (0-5); the networks count seats 1-6.
        void OnSeatClicked(int seatIndex)
        {
            DWCWSeatModel seat = GetSeatModelBySeatNo(seatIndex);
            if (seat == null || !seat.IsEmpty || Model.IsMePlaying)
            {
                Refuse("seat refused: taken, or already seated");
                return;
            }
            if (seat.SeatNo == Model.DealerSeatNo && DWGlobal.Instance.Balance < Model.maxBet * Model.maxPlayer)
            {
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("no_enough_balance"));
                return;
            }
            UIManage.IsLoadingModelVisible = true;
            NetworkController.SendTakeSeat(seatIndex + 1);
        }

        void ChooseBet(DWCWModel.TypeBet type)
        {
            DWCWSeatModel me = MeSeat;
            if (me == null || !Model.IsMeBetting) return;
            me.typeBet = (int)type;
            if (type == DWCWModel.TypeBet.Bet) View.Players[me.SeatNo].ChooseBet();
            else View.Players[me.SeatNo].ChooseTieBet();
            View.OnChipbetAction(type == DWCWModel.TypeBet.Bet ? Model.betting : Model.tieBetting);
        }

        // A chip adds to the chosen bet; each bet stays within the table's maximum, both within the balance.
        void AddChip(double value)
        {
            DWCWSeatModel me = MeSeat;
            if (me == null || !Model.IsMeBetting) return;
            bool isTie = me.typeBet == (int)DWCWModel.TypeBet.TieBet;
            double bet = (isTie ? Model.tieBetting : Model.betting) + value;
            if ((Model.maxBet > 0 && bet > Model.maxBet) || Model.betting + Model.tieBetting + value > Model.balance)
            {
                View.ShowDialog(DWLocalizationManager.GetString("MAX_BET") + " " + DWUtils.ConvertToCurrencyWithoutFloating(Math.Min(Model.maxBet, Model.balance)));
                return;
            }
            if (isTie) Model.tieBetting = bet;
            else Model.betting = bet;
            View.OnChipbetAction(bet);
        }

        void ClearMeBetting()
        {
            Model.betting = 0;
            Model.tieBetting = 0;
            View.OnChipbetAction(0);
        }

        void ConfirmBet()
        {
            if (MeSeat == null || !Model.IsMeBetting) return;
            if (Model.betting < Model.minBet)
            {
                View.ShowDialog(DWLocalizationManager.GetString("MIN_BET") + " " + DWUtils.ConvertToCurrencyWithoutFloating(Model.minBet));
                return;
            }
            Model.IsMeBetting = false;
            View.ShowPlayerBetAction(false);
            NetworkController.SendBetOrTieBet((int)Model.betting, (int)Model.tieBetting);
        }

        void WarOrSurrender(string act)
        {
            if (!isMeTieTurn)
            {
                Refuse("action refused: not your turn");
                return;
            }
            isMeTieTurn = false;
            View.ShowPlayerAction(false);
            NetworkController.SendWarOrSurrender(act);
        }

        public void OnStandUpClicked()
        {
            if (!Model.IsMePlaying) return;
            if (IsMeInRound)
            {
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"));
                return;
            }
            NetworkController.SendStandUp();
        }

        public void RequestExitToLobby()
        {
            if (IsMeInRound)
            {
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"));
                return;
            }
            isMeRequestToLobby = true;
            UIManage.IsLoadingModelVisible = true;
            NetworkController.GoToLobby();
        }

        private static void Refuse(string why)
        {
            DW.Warn("[CCCWApplication] " + why);
        }

        #endregion

        #region Seats

        private DWCWSeatModel MeSeat
        {
            get { return GetSeatModelBySeatNo(Model.MeSeatNo); }
        }

        private bool IsMeInRound
        {
            get { return Model.GameIsPlaying && isMeInRound; }
        }

        // By the model's seat number, 0-5 (0 is the dealer).
        public DWCWSeatModel GetSeatModelBySeatNo(int seatNo)
        {
            if (seatNo < 0 || seatNo >= Model.seatsModel.Count) return null;
            return Model.seatsModel[seatNo];
        }

        // The one place where the networks' seats (1-6) meet the model's and the view's (0-5).
        private DWCWSeatModel Seat(int networkSeatNo)
        {
            DWCWSeatModel seat = GetSeatModelBySeatNo(networkSeatNo - 1);
            if (seat == null) DW.Error(string.Format("[CCCWApplication] no seat {0}", networkSeatNo));
            return seat;
        }

        public void Sit(string userId, int seatNo, double balance)
        {
            DWCWSeatModel seat = Seat(seatNo);
            if (seat == null) return;
            if (string.IsNullOrEmpty(userId) || userId == "-")
            {
                Stand(seatNo);
                return;
            }
            seat.UpdateUserId(userId);
            seat.UpdateBalance(balance);
            DWCWPlayerView player = View.Players[seat.SeatNo];
            player.ShowPlayerInfo(true);
            player.UpdateUserId(userId);
            player.UpdateBalance(balance);
            if (seat.IsMe)
            {
                UIManage.IsLoadingModelVisible = false;
                Model.balance = balance;
                View.OnChangeBalance(balance);
            }
            CheckAvailableSeat();
        }

        public void Stand(int seatNo)
        {
            DWCWSeatModel seat = Seat(seatNo);
            if (seat == null) return;
            bool wasMe = seat.IsMe;
            seat.Stand();
            DWCWPlayerView player = View.Players[seat.SeatNo];
            player.OnStandUp();
            ClearPlayer(seat.SeatNo);
            player.ShowPlayerInfo(false);
            if (wasMe)
            {
                UIManage.IsLoadingModelVisible = false;
                Model.IsMeBetting = false;
                isMeTieTurn = false;
                View.ShowPlayerBetAction(false);
                View.ShowPlayerAction(false);
            }
            CheckAvailableSeat();
        }

        // Free seats show their sit buttons while I am not seated; stand-up only between rounds.
        public void CheckAvailableSeat()
        {
            bool isMePlaying = Model.IsMePlaying;
            for (int i = 0; i < Model.seatsModel.Count; i++)
            {
                View.Seats[i].ShowSeatBtn(!isMePlaying && Model.seatsModel[i].IsEmpty && (Model.maxPlayer <= 0 || i < Model.maxPlayer));
            }
            View.ActiveStandUpButton = isMePlaying && !IsMeInRound;
        }

        private void ClearPlayer(int index)
        {
            DWCWPlayerView player = View.Players[index];
            foreach (var card in player.Cards) card.gameObject.SetActive(false);
            player.ClearBet();
            player.ClearWinner();
            player.DoShowWinTie(false);
            player.DoShowHitAnim(false);
            player.DoShowSurrAnim(false);
            player.ShowTieBetBorder(false);
            View.BetChips[index].ChangeAmount(0, false);
            View.TieBetChips[index].ChangeAmount(0, false);
        }

        #endregion

        #region Table info

        public void UpdateTableInfo(string tableName, int maxPlayer, double minBet, double maxBet, double tieBet)
        {
            Model.UpdateTableInfo(tableName, maxPlayer, minBet, maxBet, tieBet);
            View.UpdateTableInfo(tableName, minBet, maxBet, tieBet);
        }

        public void OnChangeLayout()
        {
            View.UpdateLayout(Model.maxPlayer);
            CheckAvailableSeat();
        }

        public void UpdateUserInfo(string userId, double balance)
        {
            Model.UpdateUserInfo(userId ?? string.Empty, balance);
            View.OnChangeUserId(userId);
            View.OnChangeBalance(balance);
        }

        public void SetTimer(int timer, bool autoRun)
        {
            Model.SetTimer(timer);
            View.SetTimer(timer, autoRun);
        }

        public void ShowRunningText(string text)
        {
            View.RunningText = text;
        }

        #endregion

        #region Round

        public void OnStartGame()
        {
            Model.GameIsPlaying = true;
            turnSeatNo = -1;
            isMeTieTurn = false;
            isMeInRound = Model.IsMeDealer;
            ClearMeBetting();
            for (int i = 0; i < Model.seatsModel.Count; i++) ClearPlayer(i);
            DWCWSeatModel me = MeSeat;
            if (me != null && !Model.IsMeDealer)
            {
                Model.IsMeBetting = true;
                me.typeBet = (int)DWCWModel.TypeBet.Bet;
                View.OnChipbetAction(0);
                View.ShowPlayerBetAction(true);
            }
            CheckAvailableSeat();
        }

        // The seat whose turn it is: before the cards its bet, after them its war card.
        public void OnBetTurn(int seatNo)
        {
            DWCWSeatModel seat = Seat(seatNo);
            if (seat == null) return;
            if (turnSeatNo >= 0) View.Players[turnSeatNo].ClearBet();
            turnSeatNo = seat.SeatNo;
            if (seat.listCard.Count == 0)
            {
                View.Players[seat.SeatNo].ChooseBet();
                if (seat.IsMe && seat.SeatNo != Model.DealerSeatNo && seat.betChips <= 0)
                {
                    Model.IsMeBetting = true;
                    seat.typeBet = (int)DWCWModel.TypeBet.Bet;
                    View.OnChipbetAction(Model.betting);
                    View.ShowPlayerBetAction(true);
                }
            }
            else View.Players[seat.SeatNo].ChooseTieBet();
        }

        public void OnPlayerBet(int seatNo, double betAmount, double tieBetAmount)
        {
            DWCWSeatModel seat = Seat(seatNo);
            if (seat == null) return;
            seat.betChips = betAmount;
            seat.tieBetChips = tieBetAmount;
            View.BetChips[seat.SeatNo].ChangeAmount(betAmount);
            View.TieBetChips[seat.SeatNo].ChangeAmount(tieBetAmount);
            View.Players[seat.SeatNo].ClearBet();
            if (seat.IsMe)
            {
                isMeInRound = true;
                Model.IsMeBetting = false;
                View.ShowPlayerBetAction(false);
                CheckAvailableSeat();
            }
        }

        public void OnDealCards(int seatNo, STCardData[] cards)
        {
            DWCWSeatModel seat = Seat(seatNo);
            if (seat == null) return;
            seat.listCard.Clear();
            foreach (STCardData card in cards)
            {
                if (card != null) seat.listCard.Add(card);
            }
        }

        // The dealt cards fly from the desk to every hand.
        public void OnShuffleCards()
        {
            Model.IsMeBetting = false;
            View.ShowPlayerBetAction(false);
            foreach (DWCWSeatModel seat in Model.seatsModel)
            {
                foreach (var card in View.Players[seat.SeatNo].Cards) card.gameObject.SetActive(false);
                foreach (STCardData card in seat.listCard) View.ShuffleCards.DrawCards(seat.SeatNo, card);
            }
            DWSoundLoader.PlaySound("shuffle");
        }

        public void OnDealCard(int seatNo, STCardData card)
        {
            DWCWSeatModel seat = Seat(seatNo);
            if (seat == null || card == null) return;
            seat.listCard.Add(card);
            View.ShuffleCards.DrawCards(seat.SeatNo, card);
            DWSoundLoader.PlaySound("deal");
        }

        // A tie: the seat goes to war or surrenders.
        public void OnBetOption(int seatNo)
        {
            DWCWSeatModel seat = Seat(seatNo);
            if (seat == null) return;
            View.Players[seat.SeatNo].ShowTieBetBorder(true);
            if (seat.IsMe)
            {
                isMeTieTurn = true;
                View.ShowPlayerAction(true);
            }
        }

        public void OnAct(int seatNo, int act)
        {
            DWCWSeatModel seat = Seat(seatNo);
            if (seat == null) return;
            DWCWPlayerView player = View.Players[seat.SeatNo];
            player.ShowTieBetBorder(false);
            player.ClearBet();
            player.DoShowSurrAnim(act == (int)DWCWModel.ActionType.Surrender);
            player.DoShowHitAnim(act == (int)DWCWModel.ActionType.War);
            if (act == (int)DWCWModel.ActionType.War)
            {
                // going to war raises the bet by as much again
                seat.betChips *= 2;
                View.BetChips[seat.SeatNo].ChangeAmount(seat.betChips);
            }
            if (seat.IsMe)
            {
                isMeTieTurn = false;
                View.ShowPlayerAction(false);
            }
        }

        public void OnWinTieBet(string userId, int seatNo, int amount)
        {
            DWCWSeatModel seat = Seat(seatNo);
            if (seat == null) return;
            View.Players[seat.SeatNo].UpdateWinTieBet(amount);
            View.Players[seat.SeatNo].DoShowWinTie(true);
            View.TieBetChips[seat.SeatNo].ChangeAmount(0);
        }

        public void UpdateOutCome(int seatNo, double amount, int outCome)
        {
            DWCWSeatModel seat = Seat(seatNo);
            if (seat == null || seat.IsEmpty) return;
            DWCWPlayerView player = View.Players[seat.SeatNo];
            player.ClearBet();
            if (outCome == (int)DWCWModel.OutCome.Win)
            {
                player.DoShowWinLose(amount);
                DWSoundLoader.PlaySound("chips_winner");
            }
            View.BetChips[seat.SeatNo].ChangeAmount(0);
        }

        // The balance after the round.
        public void OnShowDown(int seatNo, double balance)
        {
            DWCWSeatModel seat = Seat(seatNo);
            if (seat == null || seat.IsEmpty) return;
            seat.UpdateBalance(balance);
            View.Players[seat.SeatNo].UpdateBalance(balance);
            if (seat.IsMe)
            {
                Model.balance = balance;
                DWGlobal.Instance.Balance = balance;
                View.OnChangeBalance(balance);
            }
        }

        public void OnFinished()
        {
            EndRound(true);
        }

        private void EndRound(bool capture)
        {
            Model.GameIsPlaying = false;
            Model.IsMeBetting = false;
            isMeTieTurn = false;
            View.ShowPlayerBetAction(false);
            View.ShowPlayerAction(false);
            View.SetTimer(0);
            if (turnSeatNo >= 0) View.Players[turnSeatNo].ClearBet();
            turnSeatNo = -1;
            if (capture) CaptureScreenShot(0f, null);
            isMeInRound = false;
            CheckAvailableSeat();
        }

        public void OnClearGame()
        {
            EndRound(false);
            ClearMeBetting();
            foreach (DWCWSeatModel seat in Model.seatsModel)
            {
                seat.listCard.Clear();
                seat.betChips = 0;
                seat.tieBetChips = 0;
                ClearPlayer(seat.SeatNo);
            }
            View.ShowPlayerBetAction(false);
            View.ShowPlayerAction(false);
            CheckAvailableSeat();
        }

        // The table as the round ended goes to the history, when I played it.
        public void CaptureScreenShot(float delay, Action callback)
        {
            if (!isMeInRound)
            {
                if (callback != null) callback();
                return;
            }
            StartCoroutine(CaptureYield(delay, callback));
        }

        IEnumerator CaptureYield(float delay, Action callback)
        {
            if (delay > 0) yield return new WaitForSeconds(delay);
            View.CaptureScreenShot(callback);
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
