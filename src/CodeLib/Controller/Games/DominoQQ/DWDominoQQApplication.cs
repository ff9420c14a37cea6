// Own root of the DW DominoQQ scene: makes the model, view and 2X network, and plays the table (seats and buy-in, deal, bets, pots, showdown, jackpot).
using System;
using System.Collections;
using System.Collections.Generic;
using CodeLib.Controller.Games.DominoQQ.Model;
using CodeLib.Controller.Games.DominoQQ.View;
using Frameworks.Casino;
using Ralnerex.UI;
using SmartFox;
using UnityEngine;
using Valvanix;
using Valvanix.API.Response;
using Valvanix.Games.DominoQQ.Network;
using Valvanix.Manager;
using static Frameworks.Casino.DominoCard;

namespace CodeLib.Controller.Games.DominoQQ
{
    public class DWDominoQQApplication : UnityTransform, IBaseController
    {
        public const string NOTIFY_PREBET_CHECK_OR_FOLD = "preAction.CheckOrFold@change";
        public const string NOTIFY_PREBET_CHECK = "preAction.Check@change";
        public const string NOTIFY_PREBET_CALL_ANY = "preAction.CallAny@change";
        public const string NOTIFY_PREBET_CALL = "preAction.Call@change";
        public const string NOTIFY_SEAT_CLICKED = "seat@click";
        public const string NOTIFY_BUY_JACKPOT_CLICKED = "buyjackpot@change";
        public const string NOTIFY_ACTION_CHECK_OR_CALL_CLICKED = "action.CheckOrCall@click";
        public const string NOTIFY_ACTION_FOLD_CLICKED = "action.Fold@click";
        public const string NOTIFY_ACTION_RAISE_CONFIRMED = "action.RaiseOption@confirmed";
        public const string NOTIFY_ACTION_QUICK_BUY_CONFIRMED = "action.quickBuy@confirmed";
        public const string NOTIFY_MENU_LOBBY_CLICKED = "menu_ExitToLobby@click";
        public const string NOTIFY_MENU_STANDUP_CLICKED = "menu_StandUp@click";
        public const string NOTIFY_MENU_SOUND_TOGGLE = "menu_Sound@change";
        public const string NOTIFY_MENU_HISTORY_CLICKED = "menu_History@click";
        public const string NOTIFY_MENU_CHAT_CONFIRMED = "menu_Chat@confirmed";
        public const string NOTIFY_EMOTICONS_CLICK = "menu_Emoticon@click";
        public const string NOTIFY_JACKPOT_INFO = "jackPotInfo@click";
        public const string NOTIFY_SLIDERCASHDIALOG_DOWN = "cash.sliderhandle@down";
        public const string NOTIFY_EMOTICON_SELECT = "sticker@click";

        public DWDominoQQModel Model { get; private set; }
        public DWDominoQQView View { get; private set; }
        public DWDominoQQShuffleCardView ShuffleCardView { get { return View.m_shuffleCardView; } }
        public DWListTableResponse.DWDominoQQTableInfo TableInfo { get; private set; }
        public DWDominoQQControllerInterface NetworkController { get; private set; }

        public bool IsRequestingSeat { get; private set; }
        public bool IsRequestingQuickBuy { get; private set; }
        public bool IsRequestExitToLobby { get; private set; }
        public bool IsExitToLobbyRunning { get; set; }
        public bool IsGameRunning { get; set; }

        private int _requestTakeSeatId = -1;
        private int _seatNoDealer = -1;
        private bool m_completeDealCard = true;
        private Coroutine m_turnTimeOut;

        public override void Awake()
        {
            Model = new DWDominoQQModel(this);
            View = new DWDominoQQView(this, transform);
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
            TableInfo = DWGlobal.Instance.Table as DWListTableResponse.DWDominoQQTableInfo;

            if (SmartfoxConnector.Instance.ConnectionType == SFSInterface.SFS2X)
            {
                NetworkController = new DWDominoQQNetworkController2X(this);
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

            Model.ClearPots();
            Model.balance = DWGlobal.Instance.Balance;
            View.RunningText = string.Empty;
            View.UpdateUserId(DWGlobal.Instance.UserId);
            View.UpdateUserName(DWGlobal.Instance.UserId);
            View.UpdateBalance(Model.balance);
            View.ActiveActionBG = false;
            View.ActiveActionGroup = false;
            View.ActiveBuyJackPotGroup = false;
            View.RaiseOptionActive = false;
            View.UpdateGlobalJackpot(0, true);
            View.CardRankWinValue = string.Empty;
            View.HideCashDialog();
            View.HideQuickBuy();
            View.HideJackPotWinner();
            View.UpdateCardRankProgress();
            View.UpdateBuyJackpot(0);
            View.IsBuyJackpot = false;
            View.TurnONOFFSound = DWSoundLoader.GetSoundMuted();

            if (TableInfo != null)
            {
                Model.minBuy = TableInfo.MinBuy;
                Model.maxBuy = TableInfo.MaxBuy;
                Model.anteBlind = TableInfo.Blind;
                UpdateMaxPlayer(TableInfo.MaxPlayerCount);
                UpdateRoomName(TableInfo.TableName.ToUpper());
            }
            ClearSeats();
            UIManage.Instance.StartExtendSession();
        }

        public void OnNotification(string p_event, object p_target, params object[] p_data)
        {
            switch (p_event)
            {
                case NOTIFY_SEAT_CLICKED:
                    OnSeatClicked((int)p_data[0]);
                    break;
                case NOTIFY_MENU_STANDUP_CLICKED:
                    OnStandUpClicked();
                    break;
                case NOTIFY_MENU_LOBBY_CLICKED:
                    RequestExitToLobby();
                    break;
                case NOTIFY_ACTION_CHECK_OR_CALL_CLICKED:
                    CheckOrCall();
                    break;
                case NOTIFY_ACTION_RAISE_CONFIRMED:
                    BetOrRaise(Convert.ToDouble(p_data[0]));
                    break;
                case NOTIFY_ACTION_FOLD_CLICKED:
                    Fold();
                    break;
                case NOTIFY_BUY_JACKPOT_CLICKED:
                    int buyId = View.BuyJackpotId;
                    double price = 0;
                    if (View.IsBuyJackpot && Model.buyJackPotPrice != null && buyId <= Model.buyJackPotPrice.Length)
                        price = Model.buyJackPotPrice[buyId - 1];
                    BuyJackpot(View.IsBuyJackpot, price);
                    break;
                case NOTIFY_MENU_SOUND_TOGGLE:
                    bool soundOn = View.TurnONOFFSound;
                    DWSoundLoader.SetSoundMute(soundOn);
                    DWSettings.Instance.SetConfigureInfo(SettingName.BGM, (!soundOn).ToString());
                    DWSettings.Instance.SaveAllSetting();
                    break;
                case NOTIFY_MENU_HISTORY_CLICKED:
                    View.ActiveHistoryDialog = true;
                    break;
                case NOTIFY_MENU_CHAT_CONFIRMED:
                    SendChat((string)p_data[0]);
                    break;
                case NOTIFY_EMOTICONS_CLICK:
                    View.ShowEmoticonDialog();
                    break;
                case NOTIFY_EMOTICON_SELECT:
                    if (NetworkController != null) NetworkController.SendEmo((string)p_data[0]);
                    break;
                case NOTIFY_ACTION_QUICK_BUY_CONFIRMED:
                    SendQuickBuyIn(Convert.ToDouble(p_data[0]));
                    break;
                case NOTIFY_JACKPOT_INFO:
                    View.ShowJackPotInfo();
                    break;
                case NOTIFY_SLIDERCASHDIALOG_DOWN:
                    View.m_cashDialogView.KeyBoard.reset();
                    View.m_cashDialogView.KeyBoard.gameObject.SetActive(false);
                    break;
            }
            if (View.TableListView != null) View.TableListView.OnNotification(p_event, p_target, p_data);
        }

        #region Seats

        public DWDominoQQSeatModel GetSeatById(int seatNo)
        {
            if (seatNo < 1 || seatNo > Model.seats.Count)
            {
                DW.Error(string.Format("GetSeatById: no seat {0} of {1}", seatNo, Model.seats.Count));
                return null;
            }
            return Model.seats[seatNo - 1];
        }

        void OnSeatClicked(int _seatNo)
        {
            DWSoundLoader.PlaySound("button");
            if (IsRequestingSeat || Model.IsMePlaying) return;
            DWDominoQQSeatModel seat = GetSeatById(_seatNo);
            if (seat == null || !seat.IsEmpty) return;
            IsRequestingSeat = true;
            _requestTakeSeatId = _seatNo;
            NetworkController.SendGetBalance();
        }

        // Shown once the balance is known (g_balance): the buy-in lies in [min, min(max, balance)].
        public void ShowBuyInDialog()
        {
            IsRequestingSeat = false;
            View.ShowCashDialog(new DWDominoQQCashDialogView.Params
            {
                SeatNo = _requestTakeSeatId,
                Balance = Model.balance,
                MinBuy = Model.minBuy,
                MaxBuy = Model.maxBuy,
                Ante = Model.anteBlind,
                BuyAmount = Math.Min(Model.balance, Model.minBuy),
                Time = 0,
                onSubmit = _params =>
                {
                    UIManage.Instance.ShowLoading(1f, true);
                    NetworkController.SendTakeSeat(_params.SeatNo, Math.Round(_params.BuyAmount));
                    CancelSeatRequest();
                },
                OnClose = CancelSeatRequest
            });
        }

        // The server asks a busted player to top up within the given time.
        public void ShowBuyInTopUpDialog(int _topUpTime = 0)
        {
            if (Model.MeChips > 0) return;
            View.ShowCashDialog(new DWDominoQQCashDialogView.Params
            {
                SeatNo = Model.MeSeat,
                Balance = Model.balance,
                MinBuy = Model.minBuy,
                MaxBuy = Model.maxBuy,
                Ante = Model.anteBlind,
                Time = _topUpTime,
                BuyAmount = Math.Min(Model.balance, Model.minBuy),
                onSubmit = _params =>
                {
                    UIManage.IsLoadingModelVisible = true;
                    NetworkController.SendTopUp(Math.Floor(_params.BuyAmount));
                    CancelSeatRequest();
                },
                OnClose = CancelSeatRequest
            });
        }

        public void CancelSeatRequest()
        {
            IsRequestingSeat = false;
            _requestTakeSeatId = -1;
        }

        public void RequestQuickBuyIn()
        {
            if (!Model.IsMePlaying || IsRequestingQuickBuy || Model.MeChips >= Model.maxBuy) return;
            IsRequestingQuickBuy = true;
            View.ShowQuickBuy(new DWDominoQQQuickBuyView.Param
            {
                minBuy = Model.minBuy,
                maxBuy = Model.maxBuy,
                avgBuy = (Model.minBuy + Model.maxBuy) / 2,
                balance = Model.balance,
                chips = Model.MeChips
            });
        }

        public void CancelRequestQuickBuyIn()
        {
            if (!IsRequestingQuickBuy) return;
            IsRequestingQuickBuy = false;
            View.HideQuickBuy();
        }

        public void SendQuickBuyIn(double _amount)
        {
            IsRequestingQuickBuy = false;
            NetworkController.SendQuickBuyIn(_amount);
        }

        public void Sit(int seatId, string userId, string userName, double chips, double callChips, double balance, string avatar = "", DWDominoQQSeatModel.StatusEnum status = DWDominoQQSeatModel.StatusEnum.Waiting)
        {
            DWDominoQQSeatModel seat = GetSeatById(seatId);
            if (seat == null) return;
            seat.userId = userId;
            seat.userName = string.IsNullOrEmpty(userName) ? userId : userName;
            seat.chips = chips;
            seat.callChips = callChips;
            seat.balance = balance;
            seat.avatar = avatar;
            seat.status = status;
            seat.isTurn = false;

            DWDominoQQPlayerView player = seat.PlayerView;
            player.ResetActStatus();
            player.HideWinner();
            player.PlayerChipStack.ChangeAmount(callChips, false);
            player.PlayerName = seat.userName;
            player.SetBuyIn(chips, false);
            player.ActivemBorderMe = seat.IsMe;
            MonoBehaviour.LoadImageWWW(DWGlobal.GetAvatarUrl(userId), player.Avatar, player.DefaultAvatar);
            if (seat.IsMe) UIManage.IsLoadingModelVisible = false;

            CheckAvailableSeat();
            UpdatePlayerMeAction();
            View.LogView.AddUserLog(seatId, seat.userName, DWLocalizationManager.GetString("LOG_SIT"));
        }

        public void Stand(int seatId, string userId, bool isLog = true)
        {
            DWDominoQQSeatModel seat = GetSeatById(seatId);
            if (seat == null || seat.IsEmpty || string.IsNullOrEmpty(userId)) return;
            if (!userId.Equals(seat.userId, StringComparison.CurrentCultureIgnoreCase)) return;

            string userName = seat.userName;
            if (seat.IsMe)
            {
                UIManage.IsLoadingModelVisible = false;
                View.IsBuyJackpot = false;
                CancelRequestQuickBuyIn();
                IsGameRunning = false;
            }
            EmptySeat(seat);
            CheckAvailableSeat();
            UpdatePlayerMeAction();
            if (isLog) View.LogView.AddUserLog(seatId, userName, DWLocalizationManager.GetString("LOG_STAND"));
        }

        void EmptySeat(DWDominoQQSeatModel seat)
        {
            seat.userId = string.Empty;
            seat.userName = string.Empty;
            seat.chips = 0;
            seat.callChips = 0;
            seat.balance = 0;
            seat.isTurn = false;
            seat.status = DWDominoQQSeatModel.StatusEnum.Empty;
            seat.ClearHoles();
            DWDominoQQPlayerView player = seat.PlayerView;
            if (player == null) return;
            player.StopNewTimer();
            player.ActiveTurnEffect = false;
            player.ActiveEnemyTurnEffect = false;
            player.ActivemBorderMe = false;
            player.PlayerChipStack.ChangeAmount(0, false);
            player.HideWinner();
            player.PlayerName = string.Empty;
            player.SetBuyIn(0, false);
            player.Avatar.sprite = player.DefaultAvatar;
        }

        public void ClearSeats()
        {
            foreach (DWDominoQQSeatModel seat in Model.seats) EmptySeat(seat);
            UIManage.IsLoadingModelVisible = false;
            CheckAvailableSeat();
            UpdatePlayerMeAction();
        }

        // Seats are offered only while I am not seated; a seat beyond the table's size stays hidden.
        public void CheckAvailableSeat()
        {
            bool isMePlaying = Model.IsMePlaying;
            int maxPlayer = Model.maxPlayer > 0 ? Model.maxPlayer : Model.seats.Count;
            foreach (DWDominoQQSeatModel seat in Model.seats)
            {
                seat.PlayerViewActive = !seat.IsEmpty;
                seat.SeatViewActive = !isMePlaying && seat.IsEmpty && seat.seatNo <= maxPlayer;
            }
        }

        public void SetPlayerBuyIn(int seatNo, double buyInAmount, bool tween = true)
        {
            DWDominoQQSeatModel seat = GetSeatById(seatNo);
            if (seat == null || seat.PlayerView == null) return;
            seat.chips = Math.Max(0, buyInAmount);
            seat.PlayerView.SetBuyIn(seat.chips, tween);
            if (seat.IsMe)
            {
                UIManage.IsLoadingModelVisible = false;
                CancelRequestQuickBuyIn();
            }
        }

        public void OnStandUpClicked()
        {
            if (IsGameRunning && Model.IsMePlaying && !IsFolded)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok, null);
                return;
            }
            UIManage.IsLoadingModelVisible = true;
            NetworkController.SendStandUp();
        }

        bool IsFolded
        {
            get { return Model.MeStatus == DWDominoQQSeatModel.StatusEnum.Fold; }
        }

        #endregion

        #region Table info

        public void UpdateGameNo(int _gameNo)
        {
            Model.gameNo = _gameNo;
            View.UpdateGameNo(_gameNo);
        }

        public void UpdateRoomName(string _tableName)
        {
            Model.tableName = _tableName;
            View.UpdateRoomName(_tableName);
        }

        public void UpdateMaxPlayer(int maxPlayer)
        {
            Model.maxPlayer = maxPlayer;
            View.UpdateMaxPlayer(maxPlayer);
            CheckAvailableSeat();
        }

        public void UpdateMinBuy(double _minBuy) { Model.minBuy = _minBuy; }

        public void UpdateMaxBuy(double _maxBuy) { Model.maxBuy = _maxBuy; }

        public void UpdateAnteBlind(double ante) { Model.anteBlind = ante; }

        public void UpdateBetTime(float betTime) { Model.timer = betTime; }

        public void UpdateUserBalance(double balance)
        {
            Model.balance = balance;
            View.UpdateBalance(balance);
        }

        public void UpdateDealerButtonPosition(int seatNo)
        {
            DWDominoQQPlayerView player = View.GetPlayerView(seatNo);
            View.ActiveDealerButton = player != null;
            if (player == null) return;
            _seatNoDealer = seatNo;
            View.UpdateDealerButtonPosition(player.DealerButtonPosition);
        }

        public void ApplyLayouts(int maxPlayer)
        {
            string layout = maxPlayer.ToString();
            if (View.PlayerLayout) View.PlayerLayout.ApplyLayout(layout);
            if (View.ChipStackLayout) View.ChipStackLayout.ApplyLayout(layout);
            if (View.DealerButtonLayout) View.DealerButtonLayout.ApplyLayout(layout);
            if (View.CardDummyLayout) View.CardDummyLayout.ApplyLayout(layout);
            if (View.PotLayout) View.PotLayout.ApplyLayout(layout);
            if (View.WinStatusLayouts) View.WinStatusLayouts.ApplyLayout(layout);
            if (View.Players == null) return;
            UpdateDealerButtonPosition(_seatNoDealer);
            foreach (DWDominoQQPlayerView player in View.Players) player.refreshChipStack();
        }

        public void ShowRunningText(string _message)
        {
            if (!string.IsNullOrEmpty(_message)) View.RunningText = _message;
        }

        public void ShowChatMessage(int seatNo, string message)
        {
            DWDominoQQSeatModel seat = GetSeatById(seatNo);
            if (seat == null || seat.IsEmpty) return;
            seat.PlayerView.ShowPublicMsg(message);
            View.LogView.AddChatLog(message, seatNo, seat.userName);
        }

        public void SendChat(string message)
        {
            if (!string.IsNullOrEmpty(message)) NetworkController.SendChat(message);
        }

        public void ShowSticker(int seatNo, string pack = null, string sticker = null)
        {
            DWDominoQQSeatModel seat = GetSeatById(seatNo);
            if (seat == null || seat.IsEmpty) return;
            RuntimeAnimatorController anim = View.m_emoticonDialogView.getAnimByName(sticker);
            if (anim) seat.PlayerView.playSticker(anim);
        }

        #endregion

        #region Jackpot

        public void UpdateBuyJackpotPrice(double[] buyJackpotPrice)
        {
            Model.buyJackPotPrice = buyJackpotPrice ?? new double[0];
            View.UpdateBuyJackpotPrice(Model.buyJackPotPrice);
        }

        // One rate a prize label; labels beyond the rates given stay blank.
        public void UpdateGlobalJackpotPayrate(string[] _jackpotPayrate)
        {
            string[] rates = new string[View.m_globalJackpotPrizes.Length];
            for (int i = 0; i < rates.Length; i++)
                rates[i] = _jackpotPayrate != null && i < _jackpotPayrate.Length ? _jackpotPayrate[i] : string.Empty;
            View.UpdateGlobalJackpotPayrate(rates);
        }

        public void UpdateGlobalJackpot(double amount)
        {
            Model.globalJackpot = amount;
            View.UpdateGlobalJackpot(amount);
        }

        public void BuyJackpot(bool isBuy, double amount)
        {
            if (isBuy) NetworkController.SendBuyJackpot(amount);
            else NetworkController.SendUnBuyJackpot();
        }

        public void OnBuyJackpot(bool isBuy, double amount)
        {
            Model.buyJackpotAmount = isBuy ? amount : 0;
            View.UpdateBuyJackpot(Model.buyJackpotAmount);
        }

        public void ShowJackPotWinner(string _userId, double _jackPotMoney, string _prizeName)
        {
            if (string.IsNullOrEmpty(_userId)) return;
            View.ShowJackPotWinner(_userId, _jackPotMoney, _prizeName);
            View.LogView.AddUserLog(Model.seats.FindIndex(s => _userId.Equals(s.userId, StringComparison.OrdinalIgnoreCase)) + 1, _userId,
                string.Format("{0} {1}", DWLocalizationManager.GetString("LOG_WIN_JACKPOT"), _jackPotMoney));
        }

        #endregion

        #region Hand

        public void ClearHand()
        {
            Model.ClearPots();
            Model.totalPot = 0;
            Model.raisedChipAmount = 0;
            Model.callChips = 0;
            Model.isCallAmountChanged = false;
            foreach (STChipStack pot in View.Pots)
                if (pot) pot.ChangeAmount(0, false);
            View.UpdateTotalPot(0, false);
            foreach (DWDominoQQSeatModel seat in Model.seats)
            {
                seat.callChips = 0;
                seat.status = seat.IsEmpty ? DWDominoQQSeatModel.StatusEnum.Empty : DWDominoQQSeatModel.StatusEnum.Waiting;
                seat.ClearHoles();
                if (seat.IsEmpty || seat.PlayerView == null) continue;
                seat.PlayerView.PlayerChipStack.ChangeAmount(0, false);
                seat.PlayerView.HideWinner();
                seat.PlayerView.ResetActStatus();
            }
            m_completeDealCard = true;
            View.CardRankWinValue = string.Empty;
            View.UpdateCardRankProgress();
            View.HighlightCommunityCardsReset();
            View.PrebetResetAction();
            View.RaiseOptionActive = false;
            CancelRequestQuickBuyIn();
            UpdatePlayerMeAction();
        }

        public void ClearWinners()
        {
            foreach (DWDominoQQSeatModel seat in Model.seats)
                if (seat.PlayerView != null) seat.PlayerView.HideWinner();
        }

        public void ClearCurrentTurn()
        {
            StopTimeOutAction();
            foreach (DWDominoQQSeatModel seat in Model.seats)
            {
                if (!seat.isTurn) continue;
                seat.isTurn = false;
                seat.PlayerView.StopNewTimer();
                seat.PlayerView.ActiveTurnEffect = false;
                seat.PlayerView.ActiveEnemyTurnEffect = false;
            }
            UpdatePlayerMeAction();
        }

        public void ClearPlayersCall()
        {
            foreach (DWDominoQQSeatModel seat in Model.seats) seat.callChips = 0;
        }

        // A new betting round: who has not folded or gone all-in plays on.
        public void ResetActStatus()
        {
            Model.raisedChipAmount = 0;
            foreach (DWDominoQQSeatModel seat in Model.seats)
            {
                if (seat.IsEmpty) continue;
                switch (seat.status)
                {
                    case DWDominoQQSeatModel.StatusEnum.Fold:
                    case DWDominoQQSeatModel.StatusEnum.AllIn:
                    case DWDominoQQSeatModel.StatusEnum.Waiting:
                        continue;
                }
                seat.status = DWDominoQQSeatModel.StatusEnum.Playing;
                seat.PlayerView.ResetActStatus();
            }
            UpdatePlayerMeAction();
        }

        // g_startgame: the seated players with chips are in the hand; their cards come with g_dealtcard.
        public void DistributeHoleCards()
        {
            foreach (DWDominoQQSeatModel seat in Model.seats)
            {
                if (seat.IsEmpty) continue;
                seat.ClearHoles();
                seat.PlayerView.HideCards();
                if (seat.chips > 0) seat.status = DWDominoQQSeatModel.StatusEnum.Playing;
            }
            IsGameRunning = Model.IsMePlaying && Model.MeStatus == DWDominoQQSeatModel.StatusEnum.Playing;
            DWSoundLoader.PlaySound("shuffle");
            UpdatePlayerMeAction();
        }

        // Face-down cards to the given seats: dealt one by one, or laid at once when joining a running hand.
        public void DistributeHoleCardsSFS2X(int cardCount, int[] seatNos, bool isImmediately)
        {
            Dictionary<int, DominoCardData[]> seatDatas = new Dictionary<int, DominoCardData[]>();
            if (seatNos != null)
            {
                foreach (int seatNo in seatNos)
                {
                    DWDominoQQSeatModel seat = GetSeatById(seatNo);
                    if (seat == null || seat.IsEmpty) continue;
                    seatDatas[seatNo] = new DominoCardData[cardCount];
                    if (seat.status == DWDominoQQSeatModel.StatusEnum.Waiting) seat.status = DWDominoQQSeatModel.StatusEnum.Playing;
                }
            }
            if (cardCount <= 0 || seatDatas.Count == 0)
            {
                m_completeDealCard = true;
                return;
            }
            m_completeDealCard = false;
            if (isImmediately)
            {
                ShuffleCardView.ToDealCardsImmediately(seatDatas, () => m_completeDealCard = true);
            }
            else
            {
                ShuffleCardView.ToDealCards(seatDatas, () => m_completeDealCard = true);
                DWSoundLoader.PlaySound("shuffle");
            }
            UpdatePlayerMeAction();
        }

        // My cards face up once the face-down ones have landed, then their two pair values.
        public void ShowHoleCards2X(int seatNo, DominoCardData[] cards, Action onShown)
        {
            StartCoroutine(IEShowHoleCards(seatNo, cards, onShown));
        }

        IEnumerator IEShowHoleCards(int seatNo, DominoCardData[] cards, Action onShown)
        {
            float timeOut = 3f;
            while (!m_completeDealCard && timeOut > 0)
            {
                timeOut -= Time.deltaTime;
                yield return null;
            }
            DWDominoQQSeatModel seat = GetSeatById(seatNo);
            if (seat == null || seat.IsEmpty) yield break;
            seat.ClearHoles();
            foreach (DominoCardData card in cards) seat.AddHole(card);
            seat.PlayerView.ShowCards(seat.PlayerView.HoleCards, cards);
            if (onShown != null) onShown();
        }

        public void ShowHandCardValues(int seatNo, string[] values)
        {
            DWDominoQQSeatModel seat = GetSeatById(seatNo);
            if (seat == null || seat.IsEmpty || values == null || seat.PlayerView.m_handCardValues == null) return;
            // One value a slot (two pairs, two slots); slots beyond the values stay blank.
            string[] slots = new string[seat.PlayerView.m_handCardValues.Length];
            for (int i = 0; i < slots.Length; i++) slots[i] = i < values.Length ? values[i] : string.Empty;
            seat.PlayerView.ShowHandCardValue(slots);
        }

        public void UpdateCardRankProgress(int _handType = -999, DominoCardData[] _cards = null)
        {
            View.UpdateCardRankProgress(_handType, _cards);
        }

        #endregion

        #region Bets

        public void MakeTurn(int seatNo, float timer = 0)
        {
            if (timer <= 0) timer = Model.timer;
            DWDominoQQSeatModel seat = GetSeatById(seatNo);
            if (seat == null || seat.IsEmpty) return;
            seat.isTurn = true;
            seat.PlayerView.ResetActStatus();
            seat.PlayerView.PlayTimerNew(timer);
            if (seat.IsMe)
            {
                seat.PlayerView.ActiveTurnEffect = true;
                m_turnTimeOut = StartCoroutine(TurnTimeOut(timer));
                if (string.Equals(DWSettings.Instance.GetConfigureInfo(SettingName.Vibrate), "True")) Handheld.Vibrate();
            }
            else seat.PlayerView.ActiveEnemyTurnEffect = true;
            UpdatePlayerMeAction();
        }

        IEnumerator TurnTimeOut(float time)
        {
            yield return new WaitForSeconds(time);
            View.ActiveActionBG = false;
            View.RaiseOptionActive = false;
        }

        void StopTimeOutAction()
        {
            if (m_turnTimeOut != null) StopCoroutine(m_turnTimeOut);
            m_turnTimeOut = null;
        }

        // My options for this turn (g_betoption); a pre-chosen action (prebet) is sent at once.
        public void BetOption(DWDominoQQSeatModel.StatusEnum state, double callAmount = 0, double minRaise = 0, double maxRaise = 0)
        {
            Model.callChips = callAmount;
            Model.minRaiseChips = minRaise;
            Model.maxRaiseChips = maxRaise;

            if (View.IsPrebetChecked)
            {
                string prebet = View.PrebetAction;
                View.PrebetResetAction();
                bool noCall = Mathf.FloorToInt((float)callAmount) == 0;
                switch (prebet)
                {
                    case NOTIFY_PREBET_CHECK:
                        if (noCall) { CheckOrCall(); return; }
                        break;
                    case NOTIFY_PREBET_CHECK_OR_FOLD:
                        if (noCall) CheckOrCall(); else Fold();
                        return;
                    case NOTIFY_PREBET_CALL_ANY:
                        CheckOrCall();
                        return;
                    case NOTIFY_PREBET_CALL:
                        if (callAmount == Model.prebetCallAmount) { CheckOrCall(); return; }
                        break;
                }
            }

            UpdatePlayerMeAction();
            View.BetOption(state, Model.MeChips, callAmount, minRaise, maxRaise, Model.totalPot + Model.currentPotAmount);
        }

        public void CheckOrCall()
        {
            View.ActiveActionBG = false;
            View.doSetActionLoadingTime();
            NetworkController.SendCheckOrCall(Model.callChips);
        }

        public void BetOrRaise(double _amount)
        {
            View.ActiveActionBG = false;
            View.RaiseOptionActive = false;
            View.doSetActionLoadingTime();
            NetworkController.SendBetOrRaise(_amount);
        }

        public void Fold()
        {
            View.ActiveActionBG = false;
            View.RaiseOptionActive = false;
            View.doSetActionLoadingTime();
            NetworkController.SendFold();
        }

        // The bet on the table when joining a running hand.
        public void ForcePlayerActOnGetInfo(DWDominoQQSeatModel.StatusEnum act, int seatNo, double amount)
        {
            DWDominoQQSeatModel seat = GetSeatById(seatNo);
            if (seat == null || seat.IsEmpty) return;
            seat.status = act;
            seat.callChips = amount;
            seat.PlayerView.PlayerChipStack.ChangeAmount(amount, false);
            if (Model.raisedChipAmount < amount) Model.raisedChipAmount = amount;
        }

        public void PlayerAct(DWDominoQQSeatModel.StatusEnum act, int seatNo, double amount = 0)
        {
            DWDominoQQSeatModel seat = GetSeatById(seatNo);
            if (seat == null || seat.IsEmpty) return;
            DWDominoQQPlayerView player = seat.PlayerView;
            string message = string.Empty;

            seat.status = act;
            seat.callChips += amount;
            seat.chips = Math.Max(0, seat.chips - amount);
            Model.isCallAmountChanged = false;
            if (seat.IsMe) View.doStopActionLoading();

            switch (act)
            {
                case DWDominoQQSeatModel.StatusEnum.BLIND:
                case DWDominoQQSeatModel.StatusEnum.Ante:
                    message = "Ante";
                    player.PostAnte();
                    player.PlayerChipStack.ChangeAmount(seat.callChips, false);
                    Model.isCallAmountChanged = true;
                    break;
                case DWDominoQQSeatModel.StatusEnum.Check:
                case DWDominoQQSeatModel.StatusEnum.OPEN:
                    message = "Check";
                    player.Check();
                    DWSoundLoader.PlaySound("check_fast");
                    break;
                case DWDominoQQSeatModel.StatusEnum.Call:
                    message = "Call";
                    player.Call();
                    player.PlayerChipStack.ChangeAmount(seat.callChips, false);
                    DWSoundLoader.PlaySound("check_fast");
                    break;
                case DWDominoQQSeatModel.StatusEnum.Bet:
                    message = "P_BET";
                    player.Bet();
                    player.PlayerChipStack.ChangeAmount(seat.callChips, false);
                    DWSoundLoader.PlaySound("raise");
                    break;
                case DWDominoQQSeatModel.StatusEnum.Raise:
                    message = "Raise";
                    player.Raise();
                    player.PlayerChipStack.ChangeAmount(seat.callChips, false);
                    DWSoundLoader.PlaySound("raise");
                    break;
                case DWDominoQQSeatModel.StatusEnum.AllIn:
                    message = "AllIn";
                    player.AllIn();
                    player.PlayerChipStack.ChangeAmount(seat.callChips, false);
                    DWSoundLoader.PlaySound("raise");
                    break;
                case DWDominoQQSeatModel.StatusEnum.Fold:
                    message = "Fold";
                    player.Fold();
                    player.FoldCards(seat.IsMe);
                    DWSoundLoader.PlaySound("fold");
                    if (seat.IsMe) IsGameRunning = false;
                    break;
            }
            if (!string.IsNullOrEmpty(message))
            {
                string callAmount = seat.callChips > 0 ? seat.callChips.ToString() : string.Empty;
                View.LogView.AddUserLog(seatNo, seat.userName, string.Format("{0} {1}", DWLocalizationManager.GetString(message), callAmount));
            }
            player.SetBuyIn(seat.chips, true);
            View.UpdateTotalPot(Model.totalPot + Model.currentPotAmount, true);

            if (Model.raisedChipAmount < seat.callChips)
            {
                Model.isCallAmountChanged = true;
                Model.raisedChipAmount = seat.callChips;
            }
            DWDominoQQSeatModel.StatusEnum myStatus = Model.MeStatus;
            if (!Model.IsMePlaying || myStatus == DWDominoQQSeatModel.StatusEnum.Fold || myStatus == DWDominoQQSeatModel.StatusEnum.Waiting) return;
            Model.prebetCallAmount = Math.Max(0, Model.raisedChipAmount - Model.MeCallChips);
            View.UpdatePrebetAction(Model.prebetCallAmount, Model.MeChips, Model.isCallAmountChanged);
        }

        // The players' bets of the round go into the pot.
        public void CollectPostChips(int potId, bool tween = true)
        {
            STChipStack pot = View.GetPot(potId);
            foreach (DWDominoQQPlayerView player in View.Players)
            {
                STChipStack chipStack = player.PlayerChipStack;
                if (!chipStack || chipStack.Chips <= 0) continue;
                double posted = chipStack.Chips;
                chipStack.ChangeAmount(0, tween);
                if (tween && pot) chipStack.MoveChipsAndDespawn(chipStack.transform, pot.transform, posted, chipStack.getChipsCount());
            }
            if (tween) DWSoundLoader.PlaySound("chips_winner");
        }

        public void MakePotSFS2X(int potId, int amount)
        {
            Model.SetPot(potId, amount);
            STChipStack pot = View.GetPot(potId);
            if (pot && pot.Chips != amount) pot.ChangeAmount(amount, false);
            double total = 0;
            foreach (double p in Model.pots) total += p;
            View.UpdateTotalPot(total, total > 0);
        }

        #endregion

        #region Showdown

        public void ShowWinner(int potId, int seatId, double potAmount, double winAmount, double feeAmount, DominoCardData[] holeCards = null)
        {
            DWDominoQQSeatModel seat = GetSeatById(seatId);
            if (seat == null || seat.IsEmpty) return;
            DWDominoQQPlayerView player = seat.PlayerView;
            STChipStack pot = View.GetPot(potId);
            if (pot)
            {
                pot.MoveChipsAndDespawn(pot.transform, player.transform, potAmount, pot.getChipsCount());
                pot.ChangeAmount(Math.Max(0, pot.Chips - potAmount), false);
            }
            Model.UpdatePot(potId, -potAmount);

            seat.chips += winAmount;
            seat.status = DWDominoQQSeatModel.StatusEnum.Win;
            player.SetBuyIn(seat.chips, true);
            player.ShowWinner(winAmount, feeAmount, holeCards);
            DWSoundLoader.PlaySound("chips_winner");

            string logFee = feeAmount > 0 ? string.Format("<color=#FBFD43FF>({0})</color>", feeAmount) : string.Empty;
            View.LogView.AddUserLog(seatId, seat.userName, string.Format("{0} {1} {2}", DWLocalizationManager.GetString("LOG_WIN"), winAmount, logFee));
        }

        // Everyone else folded: the bets go to the pot and the pot to the last player, cards unseen.
        public void ShowDefaultWinner(int seatId, double winAmount, double feeAmount)
        {
            StartCoroutine(IEShowDefaultWinner(seatId, winAmount, feeAmount));
        }

        IEnumerator IEShowDefaultWinner(int seatId, double winAmount, double feeAmount)
        {
            CollectPostChips(1);
            yield return new WaitForSeconds(1f);
            double pot = 0;
            if (Model.pots != null) foreach (double p in Model.pots) pot += p;
            ShowWinner(1, seatId, Math.Max(pot, winAmount), winAmount, feeAmount);
            View.UpdateTotalPot(0, false);
            IsGameRunning = false;
        }

        public void ShowRefundWinnerSFS2X(int seatId, int potId, double amount)
        {
            DWDominoQQSeatModel seat = GetSeatById(seatId);
            if (seat == null || seat.IsEmpty) return;
            STChipStack pot = View.GetPot(potId);
            if (pot)
            {
                pot.MoveChipsAndDespawn(pot.transform, seat.PlayerView.transform, amount, pot.getChipsCount());
                pot.ChangeAmount(Math.Max(0, pot.Chips - amount), false);
            }
            Model.UpdatePot(potId, -amount);
            seat.chips += amount;
            seat.PlayerView.SetBuyIn(seat.chips, true);
        }

        public void ShowLoser(int seatId, DominoCardData[] holeCards)
        {
            DWDominoQQSeatModel seat = GetSeatById(seatId);
            if (seat == null || seat.IsEmpty) return;
            seat.status = DWDominoQQSeatModel.StatusEnum.Lose;
            seat.ClearHoles();
            foreach (DominoCardData card in holeCards) seat.AddHole(card);
            seat.PlayerView.ShowCards(seat.PlayerView.HoleCards, holeCards, true);
        }

        public void CaptureScreenShot(float _delayTime = 0)
        {
            StartCoroutine(IECaptureScreenShot(_delayTime));
        }

        IEnumerator IECaptureScreenShot(float _delayTime)
        {
            yield return new WaitForSeconds(_delayTime);
            View.ActiveHistoryDialog = false;
            View.m_emoticonDialogView.ForceHide();
            if (Model.IsMePlaying) View.CaptureScreenShot();
        }

        #endregion

        #region Me

        // What I may use depends on whether I sit, whose turn it is and whether I still play the hand.
        public void UpdatePlayerMeAction()
        {
            bool isMePlaying = Model.IsMePlaying;
            bool isMyTurn = Model.IsMyTurn;
            DWDominoQQSeatModel.StatusEnum status = Model.MeStatus;
            bool isHandPlaying = isMePlaying && status != DWDominoQQSeatModel.StatusEnum.Fold && status != DWDominoQQSeatModel.StatusEnum.Waiting;
            bool isAllIn = status == DWDominoQQSeatModel.StatusEnum.AllIn;

            if (!isMePlaying) View.UpdateBuyJackpot(0);
            View.ActiveStickerButton = isMePlaying;
            View.ActiveChatButton = isMePlaying;
            View.ActiveLogButton = isMePlaying;
            View.ActiveStandUpButton = isMePlaying;
            View.ActiveActionGroup = isMePlaying;
            View.ActiveBuyJackPotGroup = isMePlaying && !IsGameRunning;
            View.ActivePrebetActionBG = !isMyTurn && isHandPlaying && !isAllIn && IsGameRunning;
            View.ActiveActionBG = isMyTurn;
            View.RaiseOptionActive = View.RaiseOptionActive && isMyTurn && isHandPlaying;
        }

        #endregion

        #region Lobby and tables

        public void RequestExitToLobby()
        {
            if (IsGameRunning && Model.IsMePlaying && !IsFolded)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok, null);
                return;
            }
            if (IsRequestExitToLobby) return;
            IsRequestExitToLobby = true;
            IsExitToLobbyRunning = true;
            SmartFoxController network = NetworkController as SmartFoxController;
            if (network == null || !network.IsValid)
            {
                GoToLobby();
                return;
            }
            if (Model.IsMePlaying) NetworkController.SendStandUp();
            NetworkController.GoToLobby();
            UIManage.IsLoadingModelVisible = true;
        }

        public void GoToLobby()
        {
            DWGlobal.Instance.Balance = Model.balance + Model.MeChips;
            if (DWSceneManager.Instance != null) DWSceneManager.LoadLevel("scene_lobby");
            UIManage.IsLoadingModelVisible = false;
        }

        public void ForceGoToLobby()
        {
            IsExitToLobbyRunning = false;
            GoToLobby();
        }

        public void GetListRoom()
        {
            if (NetworkController != null) NetworkController.SendRequestListRoom();
        }

        public void ChangeRoom(int _tableId)
        {
            if (IsGameRunning && Model.IsMePlaying && !IsFolded)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok, null);
                return;
            }
            NetworkController.SendChangeRoomById(_tableId);
        }

        #endregion
    }
}
