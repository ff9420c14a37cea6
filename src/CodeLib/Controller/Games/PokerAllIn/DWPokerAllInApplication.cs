// Own scene root of the All-In poker table (scene_poker_allin): model, view and 2X game-server controller; a reduced Hold'em (no raise), with a play-or-leave panel.
using System;
using System.Collections;
using System.Collections.Generic;
using CodeLib.Controller.Games.PokerAllIn.Model;
using CodeLib.Controller.Games.PokerAllIn.View;
using Valvanix;
using Valvanix.API.Response;
using Valvanix.Games.PokerAllIn.Network;
using Valvanix.Manager;
using Valvanix.View;
using Frameworks.Casino;
using Ralnerex.UI;
using UnityEngine;

namespace CodeLib.Controller.Games.PokerAllIn
{
    public class DWPokerAllInApplication : UnityTransform, IBaseController
    {
        public const string NOTIFY_PREBET_CHECK_OR_FOLD = "preAction.CheckOrFold@change";
        public const string NOTIFY_PREBET_CHECK = "preAction.Check@change";
        public const string NOTIFY_PREBET_CALL_ANY = "preAction.CallAny@change";
        public const string NOTIFY_SEAT_CLICKED = "seat@click";
        public const string NOTIFY_BUY_JACKPOT_CLICKED = "buyjackpot@change";
        public const string NOTIFY_ACTION_CHECK_OR_CALL_CLICKED = "action.CheckOrCall@click";
        public const string NOTIFY_ACTION_FOLD_CLICKED = "action.Fold@click";
        public const string NOTIFY_ACTION_PLAY_CLICKED = "action.Play@click";
        public const string NOTIFY_ACTION_LEAVE_CLICKED = "action.Leave@click";
        public const string NOTIFY_MENU_LOBBY_CLICKED = "menu_ExitToLobby@click";
        public const string NOTIFY_MENU_STANDUP_CLICKED = "menu_StandUp@click";
        public const string NOTIFY_MENU_SOUND_TOGGLE = "menu_Sound@change";
        public const string NOTIFY_MENU_HISTORY_CLICKED = "menu_History@click";
        public const string NOTIFY_MENU_CHAT_CONFIRMED = "menu_Chat@confirmed";
        public const string NOTIFY_TUTORIAL_CLICK = "menu_Tutorial@click";
        public const string NOTIFY_SLIDERCASHDIALOG_DOWN = "cash.sliderhandle@down";

        public const string POOL_NAME = "PokerAllIn";

        private bool m_completeDealCard = false;
        private int _requestTakeSeatId = -1;
        private Coroutine coroutShowMeHoleCard = null;
        private Coroutine coroutPlayOrLeave = null;

        public DWPokerAllInModel Model { get; private set; }
        public DWPokerAllInView View { get; private set; }
        public DWListTableResponse.DWPokerAllInTableInfo TableInfo { get; private set; }
        public DWPokerAllInControllerInterface NetworkController { get; private set; }
        public bool IsRequestingSeat { get; private set; }
        public bool IsGameRunning { get; set; }
        public bool IsRequestExitToLobby { get; private set; }
        public bool IsExitToLobbyRunning { get; set; }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            MonoBehaviour = _transform.GetComponent<EmptyBehaviour>();
            if (MonoBehaviour == null)
                MonoBehaviour = _transform.gameObject.AddComponent<EmptyBehaviour>();
        }

        public override void Awake()
        {
            Model = new DWPokerAllInModel(this);
            View = new DWPokerAllInView(this, transform);
            AddChild(View);
            base.Awake();
            OnSceneLoaded();
        }

        public override void Start()
        {
            base.Start();
            if (NetworkController == null) return;
            NetworkController.Joined();
            MonoBehaviour.StartCoroutine(IntervalPing());
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (NetworkController != null) ((SmartFox.SmartFoxController)NetworkController).OnDestroy();
            MonoBehaviour.StopAllCoroutines();
            UIManage.Instance.StoptExtendSession();
        }

        private IEnumerator IntervalPing()
        {
            while (true)
            {
                NetworkController.Ping();
                yield return new WaitForSeconds(60f);
            }
        }

        public DWPokerAllInSeatModel GetSeatById(int seatNo)
        {
            if (seatNo < 1 || seatNo > Model.seats.Count)
            {
                DW.Error(string.Format("GetSeatById crash : Model.seats.Count:{0},{1}", Model.seats.Count, seatNo - 1));
                return null;
            }
            return Model.seats[seatNo - 1];
        }

        private void OnSceneLoaded()
        {
            TableInfo = DWGlobal.Instance.Table as DWListTableResponse.DWPokerAllInTableInfo;

            if (com.kleberswf.lib.core.Singleton<SmartFox.SmartfoxConnector>.Instance.ConnectionType == SmartFox.SFSInterface.V2X)
            {
                NetworkController = new DWPokerAllInNetworkController2X(this);
            }
            else
            {
                DW.Error("Unsupported connection type!");
                UIManage.ShowMessageDialog("Error", "", UIMessageDialogActionStyle.Ok, (cb) => { GoToLobby(); }, null, "General");
                return;
            }

            UIManage.IsLoadingModelVisible = true;
            View.RunningText = string.Empty;
            CheckAvailableSeat();

            ClearHand();
            ClearWinners();
            ClearCurrentTurn();

            View.ActiveActionBG = false;
            View.ActiveActionGroup = false;
            View.ActiveBuyJackPotGroup = false;
            View.PlayOrLeaveActive = false;
            View.ActiveTimmer = false;
            View.UpdateGlobalJackpot(0, true);
            View.UpdateGlobalJackpotPayrate(string.Empty);
            View.CardRankWinValue = "";
            View.HideCashDialog();
            View.ActiveHistoryDialog = false;
            View.UpdateCardRankProgress();
            View.ActiveStandUpButton = false;
            View.ActiveChatButton = false;
            View.HideJackPotWinner();
            View.UpdateBuyJackpot(0f);
            View.IsBuyJackpot = false;
            View.TurnONOFFSound = DWSoundLoader.GetSoundMuted();
            View.UpdateUserId(DWGlobal.Instance.UserId);

            IsRequestExitToLobby = false;
            IsGameRunning = false;

            if (TableInfo != null)
            {
                Model.minBuy = TableInfo.MinBuy;
                Model.maxBuy = TableInfo.MaxBuy;
                Model.anteBlind = TableInfo.Ante;
                Model.tableName = TableInfo.TableName;
                UpdateMaxPlayer(TableInfo.MaxPlayerCount);
                UpdateRoomName(string.Format("{0} \n<color=yellow>{1}/{2}</color>\n({3}/{4})", (TableInfo.TableName + string.Empty).ToUpper(),
                    TableInfo.SmallBlind.Convert2UnitMoney("{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                    TableInfo.BigBlind.Convert2UnitMoney("{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                    TableInfo.MinBuy.Convert2UnitMoney("{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                    TableInfo.MaxBuy.Convert2UnitMoney("{0:0.00}K", "{0:0.00}M", "{0:0.00}B")));
            }

            foreach (var player in Model.seats)
            {
                player.SeatViewActive = false;
                player.PlayerViewActive = false;
            }

            UIManage.Instance.StartExtendSession();
        }

        public void OnNotification(String p_event, object p_target, params object[] p_data)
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
                case NOTIFY_ACTION_FOLD_CLICKED:
                    Fold();
                    break;
                case NOTIFY_ACTION_PLAY_CLICKED:
                    PlayOrLeave(true);
                    break;
                case NOTIFY_ACTION_LEAVE_CLICKED:
                    PlayOrLeave(false);
                    break;
                case NOTIFY_BUY_JACKPOT_CLICKED:
                    var buyId = View.BuyJackpotId;
                    var buyPrice = 0d;
                    if (View.IsBuyJackpot && Model.buyJackPotPrice != null && buyId <= Model.buyJackPotPrice.Length)
                        buyPrice = Model.buyJackPotPrice[buyId - 1];
                    BuyJackpot(View.IsBuyJackpot, buyPrice);
                    break;
                case NOTIFY_MENU_SOUND_TOGGLE:
                    var isSoundOn = View.TurnONOFFSound;
                    DWSoundLoader.SetSoundMute(isSoundOn);
                    DWSettings.Instance.SetConfigureInfo(SettingName.BGM, (!isSoundOn).ToString());
                    DWSettings.Instance.SaveAllSetting();
                    break;
                case NOTIFY_MENU_HISTORY_CLICKED:
                    View.ActiveHistoryDialog = true;
                    break;
                case NOTIFY_MENU_CHAT_CONFIRMED:
                    SendChat((String)p_data[0]);
                    break;
                case NOTIFY_TUTORIAL_CLICK:
                    var lcode = DWLocalizationManager.GetCurrentLanguageCode();
                    lcode = lcode == "ko" ? "kr" : lcode;
                    View.ShowTutorial($"{DWGlobal.Instance.ApplicationInfo.TutorialLink}?lang={lcode}&t={Time.timeSinceLevelLoad}#poker");
                    break;
                case NOTIFY_SLIDERCASHDIALOG_DOWN:
                    View.m_cashDialogView.KeyBoard.reset();
                    View.m_cashDialogView.KeyBoard.gameObject.SetActive(false);
                    break;
            }
        }

        public void SendChat(string message)
        {
            if (string.IsNullOrEmpty(message)) return;
            NetworkController.SendChat(message);
        }

        public void SendQuickBuyIn(double _amount)
        {
            NetworkController.SendQuickBuyIn(_amount);
        }

        #region Play or leave

        // the server asks whether the player plays the next hand: the panel counts down its seconds, then closes
        public void AskPlayOrLeave(int seconds)
        {
            if (!Model.IsMePlaying) return;
            StopPlayOrLeave();
            View.PlayOrLeaveActive = true;
            coroutPlayOrLeave = MonoBehaviour.StartCoroutine(_PlayOrLeaveTimer(seconds));
        }

        private IEnumerator _PlayOrLeaveTimer(int seconds)
        {
            for (var second = seconds; second > 0; second--)
            {
                View.UpdateTimmer(second);
                yield return new WaitForSeconds(1f);
            }
            StopPlayOrLeave();
        }

        public void StopPlayOrLeave()
        {
            if (coroutPlayOrLeave != null) MonoBehaviour.StopCoroutine(coroutPlayOrLeave);
            coroutPlayOrLeave = null;
            View.UpdateTimmer(0);
            View.PlayOrLeaveActive = false;
        }

        private void PlayOrLeave(bool isPlay)
        {
            if (!View.PlayOrLeaveActive) return;
            StopPlayOrLeave();
            if (isPlay) NetworkController.SendPlay();
            else OnStandUpClicked();
        }

        #endregion

        public void RequestExitToLobby()
        {
            if (IsGameRunning && Model.IsMePlaying)
            {
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok);
                return;
            }
            if (IsRequestExitToLobby) return;
            IsRequestExitToLobby = true;
            IsExitToLobbyRunning = true;

            var connector = (SmartFox.SmartFoxController)NetworkController;
            if (connector == null || !connector.IsValid)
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
            if (com.kleberswf.lib.core.Singleton<DWSceneManager>.Instance != null) DWSceneManager.LoadLevel("scene_lobby");
            UIManage.IsLoadingModelVisible = false;
        }

        #region Table info

        public void UpdateGameNo(int _gameNo)
        {
            Model.gameNo = _gameNo;
            View.UpdateGameNo(_gameNo);
        }

        public void UpdateRoomName(string _tableName)
        {
            View.UpdateRoomName(_tableName);
        }

        public void UpdateDealerButtonPosition(int seatNo)
        {
            var player = View.GetPlayerView(seatNo);
            View.ActiveDealerButton = player != null;
            if (player != null) View.UpdateDealerButtonPosition(player.DealerButtonPosition);
        }

        public void UpdateBuyJackpotPrice(double[] buyJackpotPrice = null)
        {
            Model.buyJackPotPrice = buyJackpotPrice ?? new double[0];
            View.UpdateBuyJackpotPrice(Model.buyJackPotPrice);
        }

        public void UpdateGlobalJackpotPayrate(string prizeReward)
        {
            View.UpdateGlobalJackpotPayrate(prizeReward);
        }

        public void UpdateMaxPlayer(int maxPlayer)
        {
            Model.maxPlayer = maxPlayer;
            View.UpdateMaxPlayer(maxPlayer);
        }

        public void UpdateTableRule(double minBuy, double maxBuy, double ante, float betTime)
        {
            Model.minBuy = minBuy;
            Model.maxBuy = maxBuy;
            Model.anteBlind = ante;
            Model.timer = betTime;
        }

        public void UpdateUserBalance(double balance)
        {
            Model.balance = balance;
            View.UpdateBalance(balance);
        }

        public void UpdateGlobalJackpot(double amount)
        {
            Model.globalJackpot = amount;
            View.UpdateGlobalJackpot(amount);
        }

        public void UpdateCardRankProgress(int _handType = -999, STCard.STCardData[] _cards = null)
        {
            View.UpdateCardRankProgress(_handType, _cards);
        }

        #endregion

        #region Seats

        public void CheckAvailableSeat()
        {
            var meIsPlaying = Model.IsMePlaying;
            foreach (var model in Model.seats)
            {
                model.PlayerViewActive = !model.IsEmpty && model.seatNo <= Math.Max(Model.maxPlayer, 1);
                model.SeatViewActive = !meIsPlaying && model.IsEmpty && model.seatNo <= Model.maxPlayer;
            }
        }

        private void OnSeatClicked(int _seatNo)
        {
            DWSoundLoader.PlaySound("button");
            var seat = GetSeatById(_seatNo);
            if (seat == null || IsRequestingSeat) return;
            if (!seat.IsEmpty || Model.IsMePlaying)
            {
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("SEAT_TAKEN"), UIMessageDialogActionStyle.Ok);
                return;
            }
            IsRequestingSeat = true;
            _requestTakeSeatId = _seatNo;
            NetworkController.SendCheckBalance();
            ShowBuyInDialog();
        }

        public void ShowBuyInDialog()
        {
            View.ShowCashDialog(new DWPokerAllInCashDialogView.Params()
            {
                SeatNo = _requestTakeSeatId,
                Balance = Model.balance,
                MinBuy = Model.minBuy,
                MaxBuy = Model.maxBuy,
                Ante = Model.anteBlind,
                BuyAmount = Math.Min(Model.balance, Model.minBuy),
                Time = 0,
                onSubmit = (_params) =>
                {
                    UIManage.Instance.ShowLoading(1f, true);
                    NetworkController.SendTakeSeat(_params.SeatNo, Math.Round(_params.BuyAmount));
                    CancelSeatRequest();
                },
                OnClose = CancelSeatRequest
            });
        }

        public void ShowBuyInTopUpDialog(int _topUpTime = 0)
        {
            if (Model.MeChips > 0) return;
            View.ShowCashDialog(new DWPokerAllInCashDialogView.Params()
            {
                SeatNo = GetUserSeatNo(),
                Balance = Model.balance,
                MinBuy = Model.minBuy,
                MaxBuy = Model.maxBuy,
                Ante = Model.anteBlind,
                Time = _topUpTime,
                BuyAmount = Math.Min(Model.balance, Model.minBuy),
                onSubmit = (_params) =>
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

        public void Sit(int seatId, string userId, string userName, double chips, double callChips, double balance, string avatar = "",
            DWPokerAllInSeatModel.StatusEnum status = DWPokerAllInSeatModel.StatusEnum.Waiting)
        {
            var model = GetSeatById(seatId);
            if (model == null) return;
            model.userId = userId;
            model.userName = string.IsNullOrEmpty(userName) ? userId : userName;
            model.chips = chips;
            model.callChips = callChips;
            model.balance = balance;
            model.avatar = avatar;
            model.status = status;
            model.SeatViewActive = false;
            model.PlayerViewActive = true;

            var playerView = model.PlayerView;
            playerView.ResetActStatus();
            playerView.PlayerChipStack.ChangeAmount(callChips, true);
            playerView.HideWinner();
            playerView.AddPlayerInfo(userId, string.Empty);
            playerView.SetBuyIn(chips, false);
            MonoBehaviour.LoadImageWWW(DWGlobal.GetAvatarUrl(userId), playerView.Avatar, playerView.DefaultAvatar);

            if (model.IsMe)
            {
                UIManage.IsLoadingModelVisible = false;
                Model.balance = balance;
                View.UpdateBalance(balance);
            }
            CheckAvailableSeat();
            UpdatePlayerMeAction();
        }

        public void SetPlayerBuyIn(int seatNo, double buyInAmount, bool tween = true)
        {
            var model = GetSeatById(seatNo);
            if (model == null || model.IsEmpty) return;
            model.chips = Math.Max(0, buyInAmount);
            model.PlayerView.SetBuyIn(model.chips, tween);
        }

        public void Stand(int seatId, string userId)
        {
            var model = GetSeatById(seatId);
            if (model == null || String.IsNullOrEmpty(userId) || model.IsEmpty) return;
            if (!userId.Equals(model.userId, StringComparison.CurrentCultureIgnoreCase)) return;

            if (model.IsMe)
            {
                UIManage.IsLoadingModelVisible = false;
                View.IsBuyJackpot = false;
                StopPlayOrLeave();
                Model.balance += model.chips;
                View.UpdateBalance(Model.balance);
            }
            model.PlayerView.HideCards();
            model.PlayerView.StopTimer();
            model.PlayerView.ActiveTurnEffect = false;
            model.userId = string.Empty;
            model.userName = string.Empty;
            model.chips = 0;
            model.callChips = 0;
            model.balance = 0;
            model.isTurn = false;
            model.status = DWPokerAllInSeatModel.StatusEnum.Empty;
            model.PlayerViewActive = false;

            CheckAvailableSeat();
            UpdatePlayerMeAction();
        }

        public void OnStandUpClicked()
        {
            UIManage.IsLoadingModelVisible = true;
            NetworkController.SendStandUp();
        }

        public int GetUserSeatNo()
        {
            foreach (var seat in Model.seats)
            {
                if (seat.IsMe) return seat.seatNo;
            }
            return -1;
        }

        #endregion

        #region Hand

        public void ClearHand()
        {
            ClearCurrentTurn();
            StopCoroutShowMeHoleCard();
            Model.ClearPots();
            Model.totalPot = 0;
            Model.currentPotAmount = 0;
            foreach (var pot in View.Pots)
            {
                pot.ChangeAmount(0);
                pot.updateEndOffSet(Vector3.zero);
            }
            foreach (var model in Model.seats)
            {
                model.callChips = 0;
                model.status = model.IsEmpty ? DWPokerAllInSeatModel.StatusEnum.Empty : DWPokerAllInSeatModel.StatusEnum.Waiting;
                model.ClearHoles();
                if (model.IsEmpty) continue;
                var playerView = model.PlayerView;
                if (playerView.PlayerChipStack) playerView.PlayerChipStack.ChangeAmount(0f, true);
                playerView.HideCards();
                playerView.ResetActStatus();
            }
            foreach (var card in View.CommunityCards)
            {
                card.IsDummy = true;
                card.gameObject.SetActive(false);
            }
            m_completeDealCard = false;
            View.CardRankWinValue = "";
            View.UpdateCardRankProgress();
            View.HighlightCommunityCardsReset();
            View.PrebetResetAction();
        }

        public void ClearWinners()
        {
            foreach (var m in Model.seats)
            {
                if (m.PlayerView != null) m.PlayerView.HideWinner();
            }
        }

        public void ResetActStatus(bool resetInHandPlaying = false)
        {
            foreach (var player in Model.seats)
            {
                if (player.status == DWPokerAllInSeatModel.StatusEnum.Empty) continue;
                if (resetInHandPlaying && (player.status == DWPokerAllInSeatModel.StatusEnum.Waiting
                    || player.status == DWPokerAllInSeatModel.StatusEnum.Fold || player.status == DWPokerAllInSeatModel.StatusEnum.AllIn)) continue;
                player.status = DWPokerAllInSeatModel.StatusEnum.Playing;
                player.PlayerView.ResetActStatus();
            }
        }

        public void StartGame(int gameNo, string[] userIds)
        {
            StopPlayOrLeave();
            UpdateGameNo(gameNo);
            ClearHand();
            ClearWinners();
            foreach (var seat in Model.seats)
            {
                if (!seat.IsEmpty && Array.IndexOf(userIds, seat.userId) >= 0) seat.status = DWPokerAllInSeatModel.StatusEnum.Playing;
            }
            IsGameRunning = Model.IsMePlaying && Model.MeStatus == DWPokerAllInSeatModel.StatusEnum.Playing;
            DistributeHoleCards(userIds);
        }

        // two face-down cards to every player of the hand; the player's own come with ShowMeHoleCards
        public void DistributeHoleCards(string[] userIds)
        {
            var seatDatas = new Dictionary<int, STCard.STCardData[]>();
            foreach (var player in Model.seats)
            {
                if (player.PlayerViewActive && Array.IndexOf(userIds, player.userId) >= 0)
                    seatDatas.Add(player.seatNo, new STCard.STCardData[2]);
            }
            m_completeDealCard = false;
            View.m_shuffleCardView.ToDealCards(seatDatas, () => { m_completeDealCard = true; });
            DWSoundLoader.PlaySound("shuffle");
        }

        public void ShowMeHoleCards(int seatId, STCard.STCardData[] holeCards)
        {
            StopCoroutShowMeHoleCard();
            coroutShowMeHoleCard = MonoBehaviour.StartCoroutine(_ShowMeHoleCards(seatId, holeCards));
        }

        public void StopCoroutShowMeHoleCard()
        {
            if (coroutShowMeHoleCard != null) MonoBehaviour.StopCoroutine(coroutShowMeHoleCard);
            coroutShowMeHoleCard = null;
        }

        private IEnumerator _ShowMeHoleCards(int seatId, STCard.STCardData[] holeCards)
        {
            while (!m_completeDealCard)
                yield return null;
            yield return new WaitForSeconds(0.3f);
            ShowPlayerHoleCards(seatId, holeCards, false);
        }

        public void ShowPlayerHoleCards(int seatId, STCard.STCardData[] holeCards, bool isTransparency)
        {
            var model = GetSeatById(seatId);
            if (model == null || model.IsEmpty || holeCards == null) return;
            model.ClearHoles();
            foreach (var card in holeCards) model.AddHole(card);
            model.PlayerView.ShowCards(model.PlayerView.HoleCards, holeCards, isTransparency);
        }

        public void ShowCommunityCards(STCard.STCardData[] _cards, int startIndex = 0)
        {
            for (var i = 0; _cards != null && i < _cards.Length; i++)
            {
                var index = startIndex + i;
                if (index >= View.CommunityCards.Length || _cards[i] == null) return;
                var card = View.CommunityCards[index];
                card.gameObject.SetActive(true);
                card.ChangeCard(_cards[i].suit, _cards[i].rank);
                card.ShowOriginalCard();
                card.IsDummy = false;
            }
            DWSoundLoader.PlaySound("flip_card");
        }

        public void ShowHandCardValue(int seatId, int _handType, STCard.STCardData[] _cards = null)
        {
            var model = GetSeatById(seatId);
            if (model == null || model.IsEmpty) return;
            model.PlayerView.ShowHandCardValue(DWLocalizationManager.GetString(View.GetCardRank(_handType, _cards).name));
        }

        public void ShowCardRankWinner(int _handType, STCard.STCardData[] _cards)
        {
            View.CardRankWinValue = DWLocalizationManager.GetString(View.GetCardRank(_handType, _cards).name);
        }

        public void HighlightWinnerCards(int seatNo, STCard.STCardData[] cards)
        {
            var model = GetSeatById(seatNo);
            if (model == null || model.IsEmpty) return;
            View.HighlightCommunityCards(cards);
            View.HighlightPlayerCard(model.PlayerView.HoleCards, cards);
        }

        #endregion

        #region Turn and bet

        public void ClearCurrentTurn()
        {
            foreach (var seat in Model.seats)
            {
                if (!seat.isTurn) continue;
                seat.isTurn = false;
                seat.PlayerView.StopTimer();
                seat.PlayerView.ActiveTurnEffect = false;
            }
            UpdatePlayerMeAction();
        }

        public void MakeTurn(int seatNo, float timer = 0)
        {
            if (timer <= 0) timer = Model.timer;
            ClearCurrentTurn();
            var seat = GetSeatById(seatNo);
            if (seat == null || seat.IsEmpty) return;
            seat.isTurn = true;
            seat.PlayerView.ResetActStatus();
            seat.PlayerView.PlayTimer(timer);
            seat.PlayerView.ActiveTurnEffect = true;
            UpdatePlayerMeAction();
        }

        // check, call or all-in (when the call takes every chip); a prebet toggle answers at once
        public void BetOption(DWPokerAllInSeatModel.StatusEnum state, double chips, double callAmount = 0)
        {
            Model.callChips = callAmount;
            Model.minRaiseChips = 0;
            Model.maxRaiseChips = 0;

            if (View.IsPrebetChecked)
            {
                var prebet = View.PrebetAction;
                View.PrebetResetAction();
                switch (prebet)
                {
                    case NOTIFY_PREBET_CHECK:
                        if (callAmount <= 0) { CheckOrCall(); return; }
                        break;
                    case NOTIFY_PREBET_CHECK_OR_FOLD:
                        if (callAmount <= 0) CheckOrCall(); else Fold();
                        return;
                    case NOTIFY_PREBET_CALL_ANY:
                        CheckOrCall();
                        return;
                }
            }
            UpdatePlayerMeAction();
            View.BetOption(state, chips, callAmount);
        }

        public void UpdatePlayerMeAction()
        {
            var isMePlaying = Model.IsMePlaying;
            var isMyTurn = Model.IsMyTurn;
            var myStatus = Model.MeStatus;
            var isInHand = isMePlaying && myStatus != DWPokerAllInSeatModel.StatusEnum.Waiting
                && myStatus != DWPokerAllInSeatModel.StatusEnum.Fold && myStatus != DWPokerAllInSeatModel.StatusEnum.AllIn;

            if (!isMePlaying) View.UpdateBuyJackpot(0f);
            View.ActiveStandUpButton = isMePlaying;
            View.ActiveChatButton = isMePlaying;
            View.ActiveActionGroup = isMePlaying;
            View.ActiveBuyJackPotGroup = isMePlaying;
            View.ActivePrebetActionBG = !isMyTurn && isInHand && IsGameRunning;
            View.ActiveActionBG = isMyTurn;
        }

        private void CheckOrCall()
        {
            if (!Model.IsMyTurn) return;
            View.ActiveActionBG = false;
            if (Model.callChips > 0 && Model.callChips >= Model.MeChips) NetworkController.SendAllIn();
            else NetworkController.SendCheckOrCall((int)Math.Floor(Model.callChips));
        }

        private void Fold()
        {
            if (!Model.IsMyTurn) return;
            View.ActiveActionBG = false;
            NetworkController.SendFold();
        }

        public void PlayerAct(DWPokerAllInSeatModel.StatusEnum act, int seatNo, double amount = 0)
        {
            var model = GetSeatById(seatNo);
            if (model == null || model.IsEmpty) return;
            var playerView = model.PlayerView;

            model.status = act;
            model.callChips += amount;
            model.chips = Math.Max(0, model.chips - amount);
            Model.currentPotAmount += amount;

            switch (act)
            {
                case DWPokerAllInSeatModel.StatusEnum.SB:
                    playerView.PostSmallBlind();
                    break;
                case DWPokerAllInSeatModel.StatusEnum.BB:
                    playerView.PostBigBlind();
                    break;
                case DWPokerAllInSeatModel.StatusEnum.Check:
                    playerView.Check();
                    DWSoundLoader.PlaySound("check_fast");
                    break;
                case DWPokerAllInSeatModel.StatusEnum.Call:
                    playerView.Call();
                    DWSoundLoader.PlaySound("check_fast");
                    break;
                case DWPokerAllInSeatModel.StatusEnum.AllIn:
                    playerView.AllIn();
                    DWSoundLoader.PlaySound("raise");
                    break;
                case DWPokerAllInSeatModel.StatusEnum.Fold:
                    playerView.Fold();
                    playerView.FoldCards(model.IsMe);
                    DWSoundLoader.PlaySound("fold");
                    break;
            }
            if (amount > 0) playerView.PlayerChipStack.ChangeAmount(model.callChips);
            playerView.SetBuyIn(model.chips, true);
            if (model.IsMe && act == DWPokerAllInSeatModel.StatusEnum.Fold) IsGameRunning = false;
            UpdatePlayerMeAction();
        }

        #endregion

        #region Pots and winners

        public void ClearPlayersCall()
        {
            foreach (var seat in Model.seats) seat.callChips = 0;
        }

        public void CollectPostChips(int potId)
        {
            var potView = View.GetPot(potId);
            if (potView == null) return;
            foreach (var player in View.Players)
            {
                var chipStack = player.PlayerChipStack;
                if (chipStack.Chips <= 0) continue;
                double chips = chipStack.Chips;
                chipStack.ChangeAmount(0, true);
                chipStack.MoveChipsAndDespawn(chipStack.transform, potView.transform, chips, chipStack.getChipsCount());
            }
        }

        public void MakePot(int potId, double amount)
        {
            Model.SetPot(potId, amount);
            var potView = View.GetPot(potId);
            if (potView != null && potView.Chips != amount) potView.ChangeAmount(amount);
            Model.totalPot += amount;
            Model.currentPotAmount = 0;
        }

        public void ShowWinner(int potId, int seatId, double potAmount, double winAmount, double feeAmount, STCard.STCardData[] holeCards = null)
        {
            var model = GetSeatById(seatId);
            if (model == null || model.IsEmpty) return;
            var playerView = model.PlayerView;
            var potView = View.GetPot(potId);
            if (potView != null)
            {
                potView.setMoveTime(1f);
                potView.setDelayTime(0.06f);
                potView.updateEndOffSet(new Vector3(10, 10));
                potView.MoveChipsAndDespawn(potView.transform, playerView.transform, Math.Min(potAmount, potView.Chips), potView.getChipsCount());
            }
            playerView.PlayerChipStack.ChangeAmount(0);
            model.chips += winAmount;
            playerView.SetBuyIn(model.chips, true);
            playerView.ShowWinner(winAmount, feeAmount, holeCards);
            DWSoundLoader.PlaySound("chips_winner");
        }

        // every other player folded: the pots go to the last one, cards unseen
        public void ShowDefaultWinner(int seatId, double winAmount, double feeAmount)
        {
            MonoBehaviour.StartCoroutine(_DefaultWinner(seatId, winAmount, feeAmount));
        }

        private IEnumerator _DefaultWinner(int seatId, double winAmount, double feeAmount)
        {
            CollectPostChips(1);
            yield return new WaitForSeconds(1f);
            MakePot(1, Model.currentPotAmount + Model.GetPot(1));
            ShowWinner(1, seatId, double.MaxValue, winAmount, feeAmount);
        }

        public void ShowLoser(int seatId, STCard.STCardData[] holeCards)
        {
            ShowPlayerHoleCards(seatId, holeCards, true);
        }

        public void CaptureScreenShot(float _delayTime = 0f)
        {
            MonoBehaviour.StartCoroutine(_CaptureScreenShot(_delayTime));
        }

        private IEnumerator _CaptureScreenShot(float _delayTime)
        {
            yield return new WaitForSeconds(_delayTime);
            View.ActiveHistoryDialog = false;
            if (Model.IsMePlaying) View.CaptureScreenShot();
        }

        #endregion

        #region Jackpot, chat, running text

        public void BuyJackpot(bool isBuy, double amount)
        {
            if (isBuy) NetworkController.SendBuyJackpot(amount);
            else NetworkController.SendUnBuyJackpot();
        }

        public void OnBuyJackpot(bool isBuy, double amount)
        {
            Model.buyJackpotAmount = isBuy ? amount : 0;
            View.UpdateBuyJackpot(Model.buyJackpotAmount);
            if (!isBuy) View.IsBuyJackpot = false;
        }

        public void ShowJackPotWinner(string _userName, double _jackPotMoney)
        {
            View.ShowJackPotWinner(_userName, _jackPotMoney);
        }

        public void ShowChatMessage(int seatNo, string message)
        {
            var model = GetSeatById(seatNo);
            if (model == null || model.IsEmpty) return;
            model.PlayerView.ShowPublicMsg(message);
        }

        public void ShowRunningText(string _message)
        {
            if (!String.IsNullOrEmpty(_message)) View.RunningText = _message;
        }

        #endregion
    }
}
