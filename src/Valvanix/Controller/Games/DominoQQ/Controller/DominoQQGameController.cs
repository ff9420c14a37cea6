/*
 * Runs one DominoQQ table scene by connecting the network interface, the seat and room model, and
 * the view tree. Awake builds the network object, model and view in that order. Start then reports
 * the join and starts a 60-second ping loop. Server messages arrive through public methods such as
 * TakeSit, UpdateBalance and ShowCards, which write the model and then drive the matching seat or
 * room view. Player input comes back through OnNotification and the Request methods, which send to
 * the network object. IsDealing is shared between the deal animations and ShowCardsYield so that
 * face-up cards wait for a running deal.
 */
#region

using System.Collections;
using System.Collections.Generic;
using CodeLib;
using Valvanix.Controller.Games.DominoQQ.Network;
using Valvanix.Controller.Games.DominoQQ.Model;
using Valvanix.Controller.Games.DominoQQ.View;
using static Frameworks.Casino.DominoCard;
using Valvanix.Manager;
using com.kleberswf.lib.core;

#endregion

namespace Valvanix.Controller.Games.DominoQQ.Controller
{
    public class DominoQQGameController : UnityTransform, IBaseController
    {
        #region Unity Methods

        /// <summary>
        /// OnSceneLoaded runs here, not in Start, so that Network, Model and View exist before
        /// Start calls Network.Joined.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            OnSceneLoaded();
        }

        public override void Start()
        {
            base.Start();

            Network.Joined();

            MonoBehaviour.StartCoroutine(IntervalPing());
        }

        /// <summary>
        /// The cast uses as, so it gives null for any network object that is not a
        /// SmartFoxController.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (Network != null) (Network as SmartFox.SmartFoxController).OnDestroy();
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// MonoBehaviour reuses an EmptyBehaviour already on the game object, or adds one. Every
        /// coroutine in this class runs on it, so they stop when that component's object goes away.
        /// </summary>
        public override void InitTrans(UnityEngine.Transform transform)
        {
            base.InitTrans(transform);

            MonoBehaviour = this.gameObject.GetComponent<Valvanix.View.EmptyBehaviour>() ??
                            this.gameObject.AddComponent<Valvanix.View.EmptyBehaviour>();
        }

        #endregion

        #region Properties

        public DominoQQGameView View;
        public DominoQQGameModel Model;
        public DominoQQGameNetworkInterface Network;

        #endregion

        #region Constants

        public const string POOL_NAME = "DominoQQ";

        public const int MAX_PLAYER = 8;

        public const string NOTIFY_BUY_JACKPOT_CLICKED = "buyjackpot@change";
        public const string NOTIFY_EMOTICON_DIALOG = "menu_Emoticon@click";
        public const string NOTIFY_LOG_CLICKED = "log@click";
        public const string NOTIFY_EMOTICON_SELECT = "sticker@click";
        public const string NOTIFY_JACKPOT_INFO = "jackPotInfo@click";

        #endregion

        #region Notification

        /// <summary>
        /// p_event is matched against the NOTIFY_ constants; any other event is ignored. For
        /// emoticon selection, p_data[0] is converted to a string and passed on as the emoticon id.
        /// </summary>
        public void OnNotification(string p_event, object p_target, params object[] p_data)
        {
            switch (p_event)
            {
                case NOTIFY_LOG_CLICKED:
                    View.LogView.Show();
                    break;
                case NOTIFY_BUY_JACKPOT_CLICKED:
                    RequestBuyJackpot();
                    break;
                case NOTIFY_EMOTICON_DIALOG:
                    View.EmoticonView.Show();
                    break;
                case NOTIFY_JACKPOT_INFO:
                    View.RoomView.ToggleJackpotContentActive();
                    break;
                case NOTIFY_EMOTICON_SELECT:
                    RequestSendEmoticon(System.Convert.ToString(p_data[0]));
                    break;
            }
        }

        #endregion

        #region Common

        /// <summary>
        /// Only the SFS2X connection type assigns Network here. For an unknown type, an error
        /// dialog opens and the method returns before Model and View are built; pressing OK calls
        /// RequestExitToLobby, which finds no SmartFoxController and loads the lobby scene
        /// directly.
        /// </summary>
        public void OnSceneLoaded()
        {
            if (SmartFox.SmartfoxConnector.Instance.ConnectionType == SmartFox.SFSInterface.SFS1X)
            {
            }
            else if (SmartFox.SmartfoxConnector.Instance.ConnectionType == SmartFox.SFSInterface.SFS2X)
            {
                Network = new DominoQQGameNetworkSFS2X(this);
            }
            else
            {
                DW.Error("Unsupported connection type!");
                Ralnerex.UI.UIManage.ShowMessageDialog("Error", "", Ralnerex.UI.UIMessageDialogActionStyle.Ok,
                    (action) => { RequestExitToLobby(); });
                return;
            }

            Model = new DominoQQGameModel(this);

            View = new DominoQQGameView(this, transform);
            View.ClearView();
            AddChild(View);

            // The view is cleared before it is added as a child, so the scene starts with no
            // leftover seat or card state.
            View.RoomView.StartPingSignal();
        }

        public void ClearHand()
        {
            View.ClearHand();
        }

        public void ClearView()
        {
            View.ClearView();
        }

        /// <summary>
        /// Each layout is keyed by the player count as text, so ApplyLayouts(8) selects the "8"
        /// layout on all six layout groups.
        /// </summary>
        public void ApplyLayouts(int maxPlayer)
        {
            var size = maxPlayer.ToString();
            
            View.seatLayout.ApplyLayout(size);
            View.cardLayout.ApplyLayout(size);
            View.playerLayout.ApplyLayout(size);
            View.chipStackLayout.ApplyLayout(size);
            View.totalPointLayout.ApplyLayout(size);
            View.dealerButtonLayout.ApplyLayout(size);
        }

        /// <summary>
        /// IsDealing stays true from the start of the animation until its completion callback.
        /// ShowCardsYield polls this flag. Each dealt card is activated and marked as a dummy.
        /// </summary>
        public void DealCards()
        {
            IsDealing = true;
            View.ShuffleView.DealCards(View.Seats, (player, card) =>
            {
                card.gameObject.SetActive(true);
                card.IsDummy = true;
            }, () => IsDealing = false, 1.0f);

            DWSoundLoader.PlaySound("shuffle");
        }

        /// <summary>
        /// A seat number with no matching seat view is skipped, so only the seats that were found
        /// receive cards.
        /// </summary>
        public void DealCards(List<int> seatNoList, int from, int count)
        {
            var playerViews = new List<DominoQQSeatView>();
            foreach (var seatNo in seatNoList)
            {
                var playerView = View.GetSeatBySeatNo(seatNo);
                if (playerView != null)
                {
                    playerViews.Add(playerView);
                }
            }
            IsDealing = true;
            View.ShuffleView.DealCards(playerViews, from, count, (player, card) =>
            {
                card.gameObject.SetActive(true);
                card.IsDummy = true;
            }, () => IsDealing = false, 1.0f);

            DWSoundLoader.PlaySound("shuffle");
        }

        public void DealCards(List<DominoQQSeatView> playerViews, int from, int count)
        {
            IsDealing = true;
            View.ShuffleView.DealCards(playerViews, from, count, (player, card) =>
            {
                card.gameObject.SetActive(true);
                card.IsDummy = true;
            }, () => IsDealing = false, 1.0f);

            DWSoundLoader.PlaySound("shuffle");
        }

        /// <summary>
        /// Shows cards on the seat right away, without the shuffle animation and without touching
        /// IsDealing or the seat model's card list.
        /// </summary>
        public void DealCardsImmediately(int seatNo, List<DominoCardData> cards, bool isDummy = false)
        {
            var seatModel = Model.GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                seatModel.SeatView.ShowCards(cards, isDummy);
            }
        }

        /// <summary>
        /// The default buy-in is the smaller of balance and table minimum. For example, balance 300
        /// and minBuy 500 start the slider at 300. Model.minBuy and maxBuy come from
        /// UpdateRoomInfo, so that must have run first.
        /// </summary>
        public void ShowBuyInView(int seatNo)
        {
            View.BuyInView.Shown(new CodeLib.Controller.Games.DominoQQ.View.DominoQQBuyInView.Params()
            {
                Time = 0,
                SeatNo = seatNo,
                Balance = DWGlobal.Instance.Balance,
                MinBuy = Model.minBuy,
                MaxBuy = Model.maxBuy,
                BuyAmount = System.Math.Min(DWGlobal.Instance.Balance, Model.minBuy),
                OnSubmit = (CodeLib.Controller.Games.DominoQQ.View.DominoQQBuyInView.Params p) =>
                {
                    Ralnerex.UI.UIManage.IsLoadingModelVisible = true;
                    // Math.Round with no mode rounds halves to even, so 250.5 is sent as 250. The
                    // loading overlay stays up until something else clears it, such as
                    // BackToScene.
                    Network.SendTakeSeat(p.SeatNo, System.Math.Round(p.BuyAmount));
                }
            });
        }

        public void HideBuyInView()
        {
            View.BuyInView.Hide();
        }

        public void ShowTopUpView(int time)
        {
        }

        public void HideTopUpView()
        {
        }

        public void Bet(string userId, int seatNo, double betAmount)
        {
            var seat = GetSeatBySeatNo(seatNo);
            if (seat != null)
            {
                seat.SeatView.ShowBet(betAmount);
            }
        }

        public void Act(string userId, int seatNo, string act, double amount, double buyIn)
        {
            var seat = GetSeatBySeatNo(seatNo);
            if (seat != null)
            {
                seat.SeatView.Act(act, amount, buyIn);
            }
        }

        public void MakePot(List<int> pots)
        {
        }

        /// <summary>
        /// The seat model fields are written before UpdateSeatVisible runs, because that method
        /// reads Model.Me. Once the local user's id is on a seat, Me is no longer null and the
        /// empty seat panels are hidden.
        /// </summary>
        public void TakeSit(string userId, int seatNo, string avatar, double buyIn, double balance)
        {
            var seat = GetSeatBySeatNo(seatNo);
            if (seat != null)
            {
                seat.buyIn = buyIn;
                seat.userId = userId;
                seat.balance = balance;
                seat.SeatView.TakeSit(userId, balance, avatar);
                if (userId == DWGlobal.Instance.UserId)
                {
                    UpdateSeatVisible();
                    View.MenuView.btnStandUp.interactable = true;
                }
            }
        }

        /// <summary>
        /// Clearing userId makes the seat IsEmpty. For the local user, Model.Me turns null, so
        /// UpdateSeatVisible shows the seat panels again and the stand-up button is disabled.
        /// </summary>
        public void StandUp(string userId, int seatNo)
        {
            var seat = GetSeatBySeatNo(seatNo);
            if (seat != null)
            {
                seat.buyIn = 0;
                seat.userId = string.Empty;
                seat.balance = 0;
                seat.SeatView.StandUp();
                if (userId == DWGlobal.Instance.UserId)
                {
                    UpdateSeatVisible();
                    View.MenuView.btnStandUp.interactable = false;
                }
            }
        }

        public void ShowTimer(int timer)
        {
            View.RoomView.ShowTimer(timer);
        }

        public void HideTimer()
        {
            View.RoomView.HideTimer();
        }

        /// <summary>
        /// Zero counts as a win. A loss is logged with its sign flipped, so -150 appears as 150
        /// after the lose label.
        /// </summary>
        public void ShowWinLose(int seatNo, double winLoseAmount)
        {
            var seat = GetSeatBySeatNo(seatNo);
            if (seat != null)
            {
                if (winLoseAmount >= 0)
                {
                    seat.SeatView.ShowWinnner(winLoseAmount);
                    AddLog(string.Format("{0} {1} {2}", GetColorName(seat.userId),
                        DWLocalizationManager.GetString("LOG_WIN"),
                        DW.Utils.ConvertToCurrencyWithoutFloating(winLoseAmount)));
                }
                else
                {
                    seat.SeatView.ShowLoser(winLoseAmount);
                    AddLog(string.Format("{0} {1} {2}", GetColorName(seat.userId),
                        DWLocalizationManager.GetString("LOG_LOSE"),
                        DW.Utils.ConvertToCurrencyWithoutFloating(-winLoseAmount)));
                }
            }
        }

        /// <summary>
        /// Runs through a coroutine so the cards can wait for a running deal animation, which would
        /// otherwise be overwritten.
        /// </summary>
        public void ShowCards(int seatNo, int totalPoint, List<DominoCardData> cards)
        {
            MonoBehaviour.StartCoroutine(ShowCardsYield(seatNo, totalPoint, cards));
        }

        /// <summary>
        /// The bet panel opens only for a seated local player who is not the dealer. The room timer
        /// shows for everyone, including spectators.
        /// </summary>
        public void ShowBetView(float time)
        {
            var me = Model.Me;
            if (me != null && !me.IsDealer)
            {
                View.BetView.Show();
                View.BetView.ShowTimer(time);
            }

            View.RoomView.ShowTimer(time);
        }

        /// <summary>
        /// Reopens the bet panel for the local non-dealer while a betting round is open, taking the
        /// remaining time from the room timer label. An empty label counts as 0 seconds.
        /// </summary>
        public void UpdateBetView(string userId, int seatNo)
        {
            if (userId == DWGlobal.Instance.UserId && seatNo != Model.dealerSeatNo && Model.IsBetting())
            {
                var strTimer = View.RoomView.txtTimer.text;
                var time = string.IsNullOrEmpty(strTimer) ? 0 : System.Convert.ToInt32(strTimer);
                View.BetView.Show();
                View.BetView.ShowTimer(time);
            }
        }

        public void HideBetView()
        {
            View.BetView.Hide();
        }

        /// <summary>
        /// Unlike the bet panel, the card panel opens for any seated local player, including the
        /// dealer.
        /// </summary>
        public void ShowCardView(float time)
        {
            var me = Model.Me;
            if (me != null)
            {
                View.CardView.Show();
            }

            View.RoomView.ShowTimer(time);
        }

        public void HideCardView()
        {
            View.CardView.Hide();
        }

        public void ShowChatMessage(int seatNo, string message)
        {
            var seat = GetSeatBySeatNo(seatNo);
            if (seat != null)
            {
                seat.SeatView.ShowChat(message);
            }
        }

        public void ShowEmoticon(int seatNo, string pack, string emo)
        {
            var seat = GetSeatBySeatNo(seatNo);
            if (seat != null)
            {
                seat.SeatView.ShowEmoticon(pack, emo);
            }
        }

        /// <summary>
        /// Only the local user's own purchase is shown. A dealer sees the amount split per opponent
        /// with integer division: amount 1000 with 4 players gives "333 X 3". Anyone else sees the
        /// plain amount.
        /// </summary>
        public void ShowBoughtJackpot(string userId, int seatNo, long amount, int totalPlayer)
        {
            var seat = Model.Me;
            if (seat != null && seat.userId == userId)
            {
                string result;
                if (seat.IsDealer)
                {
                    result = string.Format(System.Convert.ToString(amount / (totalPlayer - 1)) + @" X " + (totalPlayer - 1));
                }
                else
                {
                    result = string.Format(System.Convert.ToString(amount));
                }

                View.RoomView.ShowBoughtJackpot(result);
            }
        }

        public void ShowJackpotWinner(string userid, int seatNo, double amount, int prizeType, string prizeName)
        {
        }

        /// <summary>
        /// The seat's chip stack is zeroed first, then a chip moves from the seat to the dealer's
        /// balance label. Nothing happens unless both the dealer and the seat are found.
        /// </summary>
        public void MoveChipToDealer(int seatNo)
        {
            var dealer = Model.Dealer;
            var seatModel = GetSeatBySeatNo(seatNo);
            if (dealer != null && seatModel != null)
            {
                seatModel.SeatView.chipStack.ChangeAmount(0, false);
                seatModel.SeatView.MoveChip(dealer.SeatView.txtBalance.transform, 100);
            }
        }

        /// <summary>
        /// Mirror of MoveChipToDealer: the chip moves from the dealer's seat to this seat's balance
        /// label.
        /// </summary>
        public void MoveChipFromDealer(int seatNo)
        {
            var dealer = Model.Dealer;
            var seatModel = GetSeatBySeatNo(seatNo);
            if (dealer != null && seatModel != null)
            {
                seatModel.SeatView.chipStack.ChangeAmount(0, false);
                dealer.SeatView.MoveChip(seatModel.SeatView.txtBalance.transform, 100);
            }
        }

        /// <summary>
        /// Only the model is written here; the buy-in view reads minBuy and maxBuy later.
        /// </summary>
        public void UpdateRoomInfo(string tableName, int maxPlayer, double minBuy, double maxBuy)
        {
            Model.tableName = tableName;
            Model.maxPlayer = maxPlayer;
            Model.minBuy = minBuy;
            Model.maxBuy = maxBuy;
        }

        public void UpdateRoomTitle(string title)
        {
            View.RoomView.txtRoomTitle.text = title;
        }

        public void UpdatePeriod(int period)
        {
            Model.period = period;
            View.RoomView.txtGameNo.text = DWLocalizationManager.GetString("P_PER").ToUpperInvariant() + ": " + period;
        }

        public void UpdateDealer(int dealerSeatNo)
        {
            Model.dealerSeatNo = dealerSeatNo;
            View.RoomView.UpdateDealer(dealerSeatNo);
        }

        public void UpdateGamePlaying(bool isPlaying)
        {
            Model.isPlaying = isPlaying;
        }

        public void UpdateUserPlaying(string userId, bool isPlaying)
        {
            var seat = GetSeatByUserId(userId);
            if (seat != null)
            {
                seat.isPlaying = isPlaying;
            }
        }

        /// <summary>
        /// The waiting text shows only while dealerSeatNo is -1. The model field defaults to 0, so
        /// the text appears only after UpdateDealer has stored -1.
        /// </summary>
        public void UpdateWaitingMessage(string waitingText)
        {
            if (Model.dealerSeatNo == -1)
            {
                View.RoomView.ShowWaitingText(waitingText);
            }
            else
            {
                View.RoomView.HideWaitingText();
            }
        }

        public void UpdateUserInfo(string userId, double balance)
        {
            View.RoomView.txtUserId.text = userId;
            View.RoomView.txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(balance);
        }

        public void UpdateGlobalJackpot(double globalJackpot)
        {
            View.RoomView.txtGlobalJackpot.text = DW.Utils.ConvertToCurrencyWithoutFloating(globalJackpot);
        }

        public void UpdateJackpotPayouts(double[] payouts)
        {
            View.RoomView.UpdateJackpotPayouts(new List<double>(payouts));
        }

        /// <summary>
        /// A null or empty text is ignored, so the previous running text stays.
        /// </summary>
        public void UpdateRunningText(string runningText)
        {
            if (!string.IsNullOrEmpty(runningText))
            {
                View.RunnigTextView.Value = runningText;
            }
        }

        public void UpdateLastBet(int betAmount)
        {
            View.BetView.UpdateLastBet(betAmount);
        }

        /// <summary>
        /// Every seat model stores the cards, but only the local user's cards also reach the card
        /// panel.
        /// </summary>
        public void UpdateCards(int seatNo, List<DominoCardData> cards)
        {
            var seat = GetSeatBySeatNo(seatNo);
            if (seat != null)
            {
                seat.UpdateCards(cards);
                if (seat.IsMe)
                {
                    View.CardView.UpdateCards(cards);
                }
            }
        }

        /// <summary>
        /// All seat panels get one shared state: active while the local user has no seat, so a seat
        /// can be picked, and hidden once they are seated.
        /// </summary>
        public void UpdateSeatVisible()
        {
            var seatViews = View.Seats;
            var enableImmediately = Model.Me == null;
            for (var i = 0; i < seatViews.Count; i++)
            {
                seatViews[i].panSeatView.gameObject.SetActive(enableImmediately);
            }
        }

        /// <summary>
        /// Two separate updates. The seat model and seat view change only if the seat holds this
        /// user. The global balance and room label change only for the local user. Each view gets
        /// the old value and the new value.
        /// </summary>
        public void UpdateBalance(string userId, int seatNo, double newBalance)
        {
            var seat = GetSeatBySeatNo(seatNo);
            double balance;
            if (seat != null && seat.userId == userId)
            {
                balance = seat.balance;
                seat.balance = newBalance;
                seat.SeatView.UpdateBalance(balance, newBalance);
            }

            if (userId == DWGlobal.Instance.UserId)
            {
                balance = DWGlobal.Instance.Balance;
                DWGlobal.Instance.Balance = newBalance;
                View.RoomView.UpdateBalance(balance, newBalance);
            }
        }

        /// <summary>
        /// Turns a delta into an absolute balance. For example, a seat at 1000 with 250 added calls
        /// UpdateBalance with 1250. If the seat does not hold userId, nothing happens.
        /// </summary>
        public void AddBalance(string userId, int seatNo, double addBalance)
        {
            var seat = GetSeatBySeatNo(seatNo);
            if (seat != null && seat.userId == userId)
            {
                UpdateBalance(userId, seatNo, seat.balance + addBalance);
            }
        }

        public void AddLog(string logMessage)
        {
            View.LogView.AddGameLog(logMessage);
        }

        public void AddChat(string userId, string chatMessage)
        {
            View.LogView.AddChatLog(string.Format("{0}: {1}", GetColorName(userId), chatMessage));
        }

        /// <summary>
        /// State messages are wrapped in a rich-text color tag so they stand out from ordinary game
        /// lines.
        /// </summary>
        public void AddStateLog(string logMessage)
        {
            View.LogView.AddGameLog("<color=#FFCE00>" + logMessage + "</color>");
        }

        #endregion

        #region Coroutines

        /// <summary>
        /// Pings once, then every 60 seconds, for as long as the hosting component keeps running
        /// the coroutine.
        /// </summary>
        IEnumerator IntervalPing()
        {
            while (true)
            {
                Network.Ping();
                yield return new UnityEngine.WaitForSeconds(60);
            }
        }

        /// <summary>
        /// Waits frame by frame while a deal is running, but at most about 3 seconds of frame time.
        /// After that the cards are shown face up even if IsDealing never cleared.
        /// </summary>
        IEnumerator ShowCardsYield(int seatNo, int totalPoint, List<DominoCardData> cards)
        {
            var timeOut = 3f;
            while (IsDealing && timeOut > 0)
            {
                timeOut -= UnityEngine.Time.deltaTime;
                yield return new UnityEngine.WaitForEndOfFrame();
            }

            var seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                seatModel.UpdateCards(cards);
                seatModel.SeatView.ShowCards(cards, false);
                seatModel.SeatView.ShowTotalPoint(0, totalPoint);
            }
        }

        /// <summary>
        /// The history view is hidden before any capture. A capture is taken only when the local
        /// user holds a seat.
        /// </summary>
        IEnumerator CaptureScreenShotCoroutine(float delay = 0f)
        {
            yield return new UnityEngine.WaitForSeconds(delay);
            View.HistoryView.OnHide();
            if (Model.Me != null)
            {
                View.HistoryView.CaptureScreenShot();
            }
        }

        #endregion

        #region Common

        public bool IsDealing { get; set; }

        public bool IsConnectionLost { get; set; }

        public bool IsRequestExitToLobby { get; set; }

        public bool IsExitToLobbyRunning { get; set; }

        public DominoQQSeatModel GetSeatByUserId(string userId)
        {
            return Model.GetSeatByUserId(userId);
        }

        public DominoQQSeatModel GetSeatBySeatNo(int seatNo)
        {
            return Model.GetSeatBySeatNo(seatNo);
        }

        public void CaptureScreenShot(float delay = 0f)
        {
            MonoBehaviour.StartCoroutine(CaptureScreenShotCoroutine(delay));
        }

        /// <summary>
        /// Seats 0 to 7 each map to a fixed color. An unseated user, or any other seat number, gets
        /// "#000". The result is a rich-text tag around the user id, as used in the log.
        /// </summary>
        public string GetColorName(string userId)
        {
            var seat = GetSeatByUserId(userId);
            var color = "#000";
            if (seat != null)
            {
                switch (seat.seatNo)
                {
                    // เเดง
                    case 0:
                        color = "#FA0B0B";
                        break;
                    // เขียว
                    case 1:
                        color = "#0BFA21";
                        break;
                    // น้ำเงิน
                    case 2:
                        color = "#0B8DFA";
                        break;
                    // เหลือง
                    case 3:
                        color = "#FAF30B";
                        break;
                    // ส้ม
                    case 4:
                        color = "#FA8D0B";
                        break;
                    // ม่วง
                    case 5:
                        color = "#9051F9";
                        break;
                    // ชมพู
                    case 6:
                        color = "#F60BFA";
                        break;
                    case 7:
                        color = "#6CA4B3";
                        break;
                }
            }
            return "<color=" + color + ">" + userId + "</color>";
        }

        /// <summary>
        /// The two flags make repeat calls do nothing until CancelRequestExit runs, and no exit
        /// starts while IsConnectionLost is set. Without a valid SmartFox controller the lobby
        /// scene loads directly. Otherwise the server is asked, and the scene change happens
        /// elsewhere.
        /// </summary>
        public void RequestExitToLobby()
        {
            if (IsRequestExitToLobby) return;
            if (IsConnectionLost) return;
            IsRequestExitToLobby = true;
            IsExitToLobbyRunning = true;
            var smartFoxController = Network as SmartFox.SmartFoxController;
            if (smartFoxController == null || !smartFoxController.IsValid)
            {
                BackToScene("scene_lobby");
            }
            else Network.GoToLobby();
        }

        public void CancelRequestExit()
        {
            IsRequestExitToLobby = false;
            IsExitToLobbyRunning = false;
        }

        /// <summary>
        /// The loading overlay is hidden even when no scene manager exists and no scene is loaded.
        /// </summary>
        public void BackToScene(string nameScene)
        {
            if (Singleton<DWSceneManager>.Instance != null)
            {
                DWSceneManager.LoadLevel(nameScene);
            }

            Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
        }

        /// <summary>
        /// The first argument is whether the jackpot amount is positive, so an amount of 0 is sent
        /// as false, 0.
        /// </summary>
        public void RequestBuyJackpot()
        {
            var amount = View.RoomView.GetCurrentJackpotAmount();
            Network.SendBuyJackpot(amount > 0, amount);
        }

        /// <summary>
        /// Empty or null chat text is never sent. RequestSendEmoticon applies the same rule.
        /// </summary>
        public void RequestSendChat(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                Network.SendChat(message);
            }
        }

        public void RequestSendEmoticon(string emo)
        {
            if (!string.IsNullOrEmpty(emo))
            {
                Network.SendEmoticon(emo);
            }
        }

        #endregion
    }
}
