// Own Poker NiuNiu Application (the older DW NiuNiu): the scene's root; makes Model, View and the game-server controller, and drives the view's hooks through a round (buy-in, banker, multiplier, bet, deal, arrange, result).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeLib.Controller.Games.PokerNiuNiu.Model;
using CodeLib.Controller.Games.PokerNiuNiu.View;
using Frameworks.Casino;
using Ralnerex.UI;
using UnityEngine;
using Valvanix;
using Valvanix.API.Response;
using Valvanix.Controller.Games.PokerNiuNiu.Model;
using Valvanix.Games.PokerNiuNiu.Network;
using Valvanix.Manager;
using Valvanix.View;

namespace CodeLib.Controller.Games.PokerNiuNiu
{
    public class DWPokerNiuNiuApplication : UnityTransform, IBaseController
    {
        public const string NOTIFY_SEAT_CLICKED = "seat@click";
        public const string NOTIFY_ACTION_BET_CLICKED = "action.Bet@click";
        public const string NOTIFY_BUY_JACKPOT_CLICKED = "buyjackpot@change";
        public const string NOTIFY_MENU_LOBBY_CLICKED = "menu_ExitToLobby@click";
        public const string NOTIFY_MENU_STANDUP_CLICKED = "menu_StandUp@click";
        public const string NOTIFY_MENU_SOUND_TOGGLE = "menu_Sound@change";
        public const string NOTIFY_MENU_HISTORY_CLICKED = "menu_History@click";
        public const string NOTIFY_MENU_CHAT_CONFIRMED = "menu_Chat@confirmed";
        public const string NOTIFY_EMOTICONS_CLICK = "menu_Emoticon@click";
        public const string NOTIFY_EMOTICON_SELECT = "sticker@click";
        public const float GAME_ACTION_HEIGHT = 160f;

        public DWPokerNiuNiuModel Model { get; private set; }
        public DWPokerNiuNiuView View { get; private set; }
        public DWListTableResponse.DWTableInfo TableInfo { get; private set; }
        public DWPokerNiuNiuControllerInterface NetworkController { get; private set; }
        public bool IsGameRunning { get; set; }
        private bool IsRequestExitToLobby { get; set; }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            MonoBehaviour = _transform.GetComponent<EmptyBehaviour>();
            if (MonoBehaviour == null)
                MonoBehaviour = _transform.gameObject.AddComponent<EmptyBehaviour>();
        }

        public override void Awake()
        {
            Model = new DWPokerNiuNiuModel(this);
            View = new DWPokerNiuNiuView(this, transform);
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

        private void OnSceneLoaded()
        {
            TableInfo = DWGlobal.Instance.Table;
            if (com.kleberswf.lib.core.Singleton<SmartFox.SmartfoxConnector>.Instance.ConnectionType != SmartFox.SFSInterface.V2X)
            {
                DW.Error("Unsupported connection type!");
                UIManage.ShowMessageDialog("Error", "", UIMessageDialogActionStyle.Ok, (cb) => GoToLobby(), null, "General");
                return;
            }
            NetworkController = new DWPokerNiuNiuNetworkController2X(this);

            UIManage.IsLoadingModelVisible = true;
            View.RunningText = string.Empty;
            View.ActiveBuyJackPotGroup = false;
            View.UpdateGlobalJackpot(0, true);
            View.UpdateGlobalJackpotPayrate(string.Empty);
            View.CardRankWinValue = string.Empty;
            View.HideCashDialog();
            View.ActiveHistoryDialog = false;
            View.ActiveStandUpButton = false;
            View.HideJackPotWinner();
            View.UpdateBuyJackpot(0);
            View.IsBuyJackpot = false;
            View.TurnONOFFSound = DWSoundLoader.GetSoundMuted();
            View.UpdateUserId(DWGlobal.Instance.UserId);
            UpdateBalance(DWGlobal.Instance.Balance);
            if (TableInfo != null)
            {
                Model.tableName = TableInfo.TableName;
                View.UpdateRoomName(TableInfo.TableName.ToUpper());
            }
            foreach (var seat in Model.seats)
            {
                seat.SeatViewActive = true;
                seat.PlayerViewActive = false;
            }
            ClearHand();
            UIManage.Instance.StartExtendSession();
        }

        public void OnNotification(string p_event, object p_target, params object[] p_data)
        {
            switch (p_event)
            {
                case NOTIFY_SEAT_CLICKED:
                    OnSeatClicked((int)p_data[0]);
                    break;
                case NOTIFY_ACTION_BET_CLICKED:
                    Bet();
                    break;
                case NOTIFY_MENU_STANDUP_CLICKED:
                    OnStandUpClicked();
                    break;
                case NOTIFY_MENU_LOBBY_CLICKED:
                    RequestExitToLobby();
                    break;
                case NOTIFY_BUY_JACKPOT_CLICKED:
                    int buyId = View.BuyJackpotId;
                    if (View.IsBuyJackpot && Model.buyJackPotPrice != null && buyId <= Model.buyJackPotPrice.Length)
                        NetworkController.SendBuyJackpot(Model.buyJackPotPrice[buyId - 1]);
                    else
                        NetworkController.SendUnBuyJackpot();
                    break;
                case NOTIFY_MENU_SOUND_TOGGLE:
                    DWSoundLoader.SetSoundMute(View.TurnONOFFSound);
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
                    NetworkController.SendEmo((string)p_data[0]);
                    break;
            }
        }

        public void SendChat(string message)
        {
            NetworkController.SendChat(message);
        }

        #region Seat and buy-in

        public DWPokerNiuNiuSeatModel GetSeatById(int seatNo)
        {
            return Model.GetSeatModel(seatNo);
        }

        // an empty seat opens the buy-in dialog; its submit asks the server for the seat
        public void OnSeatClicked(int seatNo)
        {
            var seat = GetSeatById(seatNo);
            if (seat == null || Model.IsMePlaying) return;
            if (!seat.IsEmpty)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("SEAT_TAKEN"), UIMessageDialogActionStyle.Ok);
                return;
            }
            View.ShowCashDialog(new DWPokerNiuNiuCashDialogView.Params
            {
                SeatNo = seatNo,
                MinBuy = Model.minBuy,
                MaxBuy = Model.maxBuy,
                Ante = Model.ante,
                Balance = Model.balance,
                Time = 15,
                OnSubmit = p => NetworkController.SendTakeSeat(p.SeatNo, p.BuyAmount)
            });
        }

        public void Sit(int seatNo, string userId, string userName, double chips, double balance)
        {
            var seat = GetSeatById(seatNo);
            if (seat == null) return;
            seat.userId = userId;
            seat.userName = string.IsNullOrEmpty(userName) ? userId : userName;
            seat.chips = chips;
            seat.balance = balance;
            seat.SeatViewActive = false;
            seat.PlayerViewActive = true;
            seat.PlayerView.ResetActStatus();
            seat.PlayerView.HideWinner();
            seat.PlayerView.PlayerName = seat.userName;
            seat.PlayerView.SetBuyIn(chips, false);
            if (seat.IsMe)
            {
                UpdateBalance(balance);
                View.ActiveStandUpButton = true;
                UIManage.IsLoadingModelVisible = false;
            }
        }

        public void Stand(int seatNo, string userId)
        {
            var seat = GetSeatById(seatNo);
            if (seat == null || seat.IsEmpty || !seat.userId.Equals(userId, StringComparison.CurrentCultureIgnoreCase)) return;
            if (seat.IsMe)
            {
                UpdateBalance(Model.balance + seat.chips);
                View.ActiveStandUpButton = false;
                UIManage.IsLoadingModelVisible = false;
            }
            seat.PlayerView.HideWinner();
            seat.userId = string.Empty;
            seat.userName = string.Empty;
            seat.chips = 0;
            seat.isPlaying = false;
            seat.PlayerViewActive = false;
            seat.SeatViewActive = true;
        }

        public void UpdateBalance(double balance)
        {
            Model.UpdateBalance(balance);
            View.UpdateBalance(balance);
        }

        public void OnStandUpClicked()
        {
            if (IsGameRunning && Model.IsMePlaying && GetSeatById(Model.MeSeatNo).isPlaying)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok);
                return;
            }
            NetworkController.SendStandUp();
        }

        public void RequestExitToLobby()
        {
            if (IsGameRunning && Model.IsMePlaying && GetSeatById(Model.MeSeatNo).isPlaying)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok);
                return;
            }
            if (IsRequestExitToLobby) return;
            IsRequestExitToLobby = true;
            if (Model.IsMePlaying) NetworkController.SendStandUp();
            NetworkController.GoToLobby();
        }

        public void GoToLobby()
        {
            DWGlobal.Instance.Balance = Model.balance + Model.MeChips;
            UIManage.IsLoadingModelVisible = false;
            DWSceneManager.LoadLevel("scene_lobby");
        }

        #endregion

        #region Round

        // the players of the round light up while the banker is chosen
        public void StartGame(int gameNo, int[] seats)
        {
            ClearHand();
            IsGameRunning = true;
            View.UpdateGameNo(gameNo);
            foreach (int seatNo in seats ?? new int[0])
            {
                var seat = GetSeatById(seatNo);
                if (seat == null || seat.IsEmpty) continue;
                seat.isPlaying = true;
                seat.PlayerView.ShowSelectDealer();
            }
        }

        public void ChooseDealer(int seatNo)
        {
            var dealer = GetSeatById(seatNo);
            if (dealer == null) return;
            Model.SEAT_NO_DEALER = seatNo;
            foreach (var seat in Model.seats)
                if (!seat.IsEmpty) seat.PlayerView.HideSelectDealer();
            if (dealer.IsEmpty) return;
            dealer.PlayerView.EffectShowDealer();
            View.ActiveDealerButton = true;
            View.UpdateDealerButtonPosition(dealer.PlayerView.DealerButtonPosition);
        }

        // each player but the banker picks how many antes to bet
        public void AskMultiplier(int[] multipliers, int time)
        {
            var me = GetSeatById(Model.MeSeatNo);
            if (me == null || !me.isPlaying || me.IsDealer) return;
            View.ShowMultipliersDialog(new DWPokerNiuNiuMultiplierView.Params
            {
                Multipliers = multipliers,
                OnSubmit = p => NetworkController.SendMultiplier(int.Parse(View.GetMultiplier()))
            });
            View.PlayTimer(time);
        }

        public void SetMultiplier(int seatNo, int multiplier)
        {
            var seat = GetSeatById(seatNo);
            if (seat == null || seat.IsEmpty) return;
            seat.bid = multiplier;
            seat.PlayerView.PlayerMultiplier = "x" + multiplier;
            seat.PlayerView.SetActiveMultiplier(true);
            if (!seat.IsMe) return;
            View.HideMultipliersDialog();
            View.ResetTimer();
            Model.betting = Model.ante * multiplier;
            View.OnChipbetAction(Model.betting);
        }

        public void StartBet(int time)
        {
            var me = GetSeatById(Model.MeSeatNo);
            if (me == null || !me.isPlaying || me.IsDealer) return;
            if (Model.betting <= 0) Model.betting = Model.ante;
            View.OnChipbetAction(Model.betting);
            View.ActiveGameAction((int)GAME_ACTION_HEIGHT, 0);
            View.PlayTimer(time);
        }

        public void Bet()
        {
            if (!Model.IsMePlaying || Model.betting <= 0) return;
            if (Model.betting > Model.MeChips)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("NOT_ENOUGH_CHIPS"), UIMessageDialogActionStyle.Ok);
                return;
            }
            NetworkController.SendBet(Model.betting);
        }

        public void PlayerBet(int seatNo, double amount, double chips)
        {
            var seat = GetSeatById(seatNo);
            if (seat == null || seat.IsEmpty) return;
            seat.callChips = amount;
            seat.chips = chips;
            seat.PlayerView.PostBet();
            seat.PlayerView.MoveChipToTable(amount);
            seat.PlayerView.SetBuyIn(chips, false);
            if (!seat.IsMe) return;
            View.ActiveGameAction(0, (int)GAME_ACTION_HEIGHT);
            View.ResetTimer();
        }

        // five cards each (mine face up); then I pick three that sum to a multiple of ten
        public void DealCards(int seatNo, STCard.STCardData[] cards, int time)
        {
            var deals = new Dictionary<int, STCard.STCardData[]>();
            foreach (var seat in Model.seats)
            {
                if (!seat.isPlaying) continue;
                seat.ClearHoles();
                deals[seat.seatNo] = seat.seatNo == seatNo ? cards : new STCard.STCardData[cards.Length];
            }
            foreach (var card in cards) GetSeatById(seatNo).AddHole(card);
            View.m_shuffleCardView.ToDealCards(deals, () =>
            {
                var me = GetSeatById(seatNo);
                if (me == null || !me.IsMe) return;
                View.m_playerSortCardView.ShownCards(cards.ToList());
                View.m_playerSortCardView.ShowTimer(time, Arrange);
                View.m_playerSortCardView.PlayTimer(time);
            });
        }

        // the sort view hands back its card slots; only the dealt ones go to the server
        public void Arrange(List<STCard.STCardData> cards)
        {
            cards = cards.Where(c => c.rank != STCard.STCardRank.Nil).ToList();
            NetworkController.SendArrange(cards);
            var me = GetSeatById(Model.MeSeatNo);
            if (me != null) me.PlayerView.ShowCards(me.PlayerView.HoleCards, cards.ToArray());
        }

        public void PlayerArranged(int seatNo)
        {
            var seat = GetSeatById(seatNo);
            if (seat != null && !seat.IsEmpty) seat.PlayerView.PostReady();
        }

        public void ShowResult(int seatNo, STCard.STCardData[] cards, int handType, string handName, double winAmount, double feeAmount, double chips)
        {
            var seat = GetSeatById(seatNo);
            if (seat == null || seat.IsEmpty) return;
            View.m_playerSortCardView.HideView();
            seat.chips = chips;
            seat.PlayerView.SetBuyIn(chips, false);
            if (winAmount > 0) seat.PlayerView.ShowWinner(winAmount, feeAmount, cards);
            else seat.PlayerView.ShowCards(seat.PlayerView.HoleCards, cards, true);
            seat.PlayerView.ShowHandCardValue(handType, handName);
        }

        public void ClearHand()
        {
            IsGameRunning = false;
            Model.betting = 0;
            View.ActiveDealerButton = false;
            View.HideMultipliersDialog();
            View.ResetTimer();
            View.m_playerSortCardView.HideView();
            foreach (var seat in Model.seats)
            {
                seat.isPlaying = false;
                seat.bid = 0;
                seat.callChips = 0;
                seat.ClearHoles();
                if (seat.IsEmpty) continue;
                seat.PlayerView.ResetActStatus();
                seat.PlayerView.HideWinner();
            }
        }

        #endregion

        #region Chat, sticker, jackpot

        public void ShowChatMessage(int seatNo, string message)
        {
            var seat = GetSeatById(seatNo);
            if (seat != null && !seat.IsEmpty) seat.PlayerView.ShowPublicMsg(message);
        }

        public void ShowSticker(int seatNo, string sticker)
        {
            var seat = GetSeatById(seatNo);
            var anim = View.m_emoticonDialogView.getAnimByName((sticker + "_").Split('_')[1]);
            if (seat != null && !seat.IsEmpty && anim) seat.PlayerView.playSticker(anim);
        }

        public void OnBuyJackpot(bool isBuy, double amount)
        {
            Model.buyJackpotAmount = isBuy ? amount : 0;
            View.UpdateBuyJackpot(Model.buyJackpotAmount);
        }

        #endregion
    }
}
