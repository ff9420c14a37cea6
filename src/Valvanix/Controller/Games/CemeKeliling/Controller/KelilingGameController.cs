/*
 * Runs one table of the Ceme Keliling game and connects its model, its view and its network layer.
 * Awake builds a KelilingGameModel and a KelilingGameView, then picks the network by connection
 * type. Start announces the join and starts a 60-second ping loop. After that, network callbacks
 * call the public Update/Show/Hide methods. Those methods write seat and room state into Model and
 * then refresh the matching View parts. UI events arrive through OnNotification and leave as
 * Request* calls on Network. The IsDealing flag set during card dealing makes ShowCards wait
 * before it reveals real cards.
 */
using CodeLib;
using com.kleberswf.lib.core;
using UnityEngine;
using System.Collections.Generic;
using Valvanix.Manager;
using Valvanix.Controller.Games.CemeKeliling.View;
using Valvanix.Controller.Games.CemeKeliling.Model;
using Valvanix.Controller.Games.CemeKeliling.Network;
using Valvanix.View;
using Frameworks.Casino;
using Ralnerex.UI;

namespace Valvanix.Controller.Games.CemeKeliling.Controller
{
    /// <summary>
    /// Owns Model, View and Network for a single table. All of its coroutines run on the
    /// EmptyBehaviour that InitTrans attaches.
    /// </summary>
    public class KelilingGameController : UnityTransform, IBaseController
    {
        public const string POOL_NAME = "CemeKeliling";
        public const int MAX_PLAYER = 8;

        public const string NOTIFY_BUY_JACKPOT_CLICKED = "buyjackpot@change";
        public const string NOTIFY_EMOTICON_DIALOG = "menu_Emoticon@click";
        public const string NOTIFY_LOG_CLICKED = "log@click";
        public const string NOTIFY_EMOTICON_SELECT = "sticker@click";
        public const string NOTIFY_JACKPOT_INFO = "jackPotInfo@click";

        /// <summary>
        /// This is null when Network is some other implementation, because the `as` cast gives null
        /// instead of throwing.
        /// </summary>
        public KelilingGameNetworkSFS2X NetworkSFS2X { get { return Network as KelilingGameNetworkSFS2X; } }

        public KelilingGameView View;
        public KelilingGameModel Model;
        public KelilingGameNetworkInterface Network;

        /// <summary>
        /// True from the moment a deal animation starts until the ShuffleView completion callback
        /// runs. ShowCardsYield polls it.
        /// </summary>
        public bool IsDealing { get; set; }
        public bool IsConnectionLost { get; set; }
        /// <summary>
        /// RequestExitToLobby sets this and the next flag. CancelRequestExit clears both. While
        /// this one is set, further exit requests are ignored.
        /// </summary>
        public bool IsRequestExitToLobby { get; set; }
        public bool IsExitToLobbyRunning { get; set; }

        /// <summary>
        /// Remembers the seat count of the last ApplyLayouts call, so an orientation switch can
        /// rebuild the same layout.
        /// </summary>
        private int maxPlayerLayouts;

        public override void Awake()
        {
            base.Awake();
            // Model, View and Network must exist before Start, because Start calls Network.Joined
            // immediately.
            OnSceneLoaded();
        }
        public override void Start()
        {
            base.Start();

            // Depends on OnSceneLoaded having assigned Network during Awake.
            Network.Joined();

            // The ping loop never ends by itself. It stops only when the coroutine host is
            // destroyed.
            MonoBehaviour.StartCoroutine(IntervalPing());
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Network is cast to SmartFoxController to reach its OnDestroy, so the SFS listeners
            // are shut down together with the scene.
            if (Network != null) ((SmartFox.SmartFoxController)Network).OnDestroy();
            UIManage.Instance.StoptExtendSession();
        }
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            // Reuses an EmptyBehaviour that is already on the object, or adds one. Every
            // StartCoroutine in this class runs on it.
            MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
        }

        public void OnNotification(string p_event, object p_target, params object[] p_data)
        {
            switch (p_event)
            {
                case NOTIFY_LOG_CLICKED:
                    {
                        View.LogView.Show();
                        break;
                    }
                case NOTIFY_BUY_JACKPOT_CLICKED:
                    {
                        RequestBuyJackpot();
                        break;
                    }
                case NOTIFY_EMOTICON_DIALOG:
                    {
                        View.EmoticonView.Show();
                        break;
                    }
                case NOTIFY_JACKPOT_INFO:
                    {
                        View.RoomView.ToggleJackpotContentActive();
                        break;
                    }
                case NOTIFY_EMOTICON_SELECT:
                    {
                        // The selected emoticon id is expected in p_data[0].
                        RequestSendEmoticon(System.Convert.ToString(p_data[0]));
                        break;
                    }
            }
            // Every event is forwarded to the table list view, whether or not it matched a case
            // above.
            View.TableListView.OnNotification(p_event, p_target, p_data);
        }

        public void OnSceneLoaded()
        {
            // The model is created first, and the view after it. Both receive this controller.
            Model = new KelilingGameModel(this);
            View = new KelilingGameView(this, transform);
            View.ClearView();
            AddChild(View);

            View.RoomView.StartPingSignal();

            UIManage.Instance.StartExtendSession();

            // Only the SFS2X connection type gets a network object. For any other type Network
            // stays null and an error dialog is shown.
            if (Singleton<SmartFox.SmartfoxConnector>.Instance.ConnectionType == SmartFox.SFSInterface.SFS2X)
            {
                Network = new KelilingGameNetworkSFS2X(this);
            }
            else
            {
                DW.Error("Unsupported connection type!");
                UIManage.ShowMessageDialog("Error", "", UIMessageDialogActionStyle.Ok, (cb) =>
                {
                    // With Network null, RequestExitToLobby's cast yields null, so it loads the
                    // lobby scene directly instead of asking the server.
                    RequestExitToLobby();
                });
            }
        }

        public void ClearHand()
        {
            View.ClearHand();
        }
        public void ClearView()
        {
            View.ClearView();
        }

        private string currentOrientation = "landscape";
        private Coroutine coroutineForceVerticle = null;
        public void ApplyLayouts(int maxPlayer)
        {
            // Landscape adds no suffix to the layout key. For example, maxPlayer 8 gives "8" in
            // landscape and "8portrait" in portrait.
            var orientationKey = currentOrientation == "portrait" ? "portrait" : string.Empty;

            var layoutKey = string.Format("{0}{1}",maxPlayer.ToString(),orientationKey);

            View.seatLayout.ApplyLayout(layoutKey);
            View.cardLayout.ApplyLayout(layoutKey);
            View.playerLayout.ApplyLayout(layoutKey);
            View.animChipLayout.ApplyLayout(layoutKey);
            View.chipStackLayout.ApplyLayout(layoutKey);
            View.totalPointLayout.ApplyLayout(layoutKey);
            View.dealerButtonLayout.ApplyLayout(layoutKey);

            maxPlayerLayouts = maxPlayer;

            var layoutKeyLandscapePortrait = currentOrientation == "portrait" ? "portrait" : "landscape";
            // The general UI layout uses its own keys, "portrait" or "landscape", with no seat
            // count.
            View.UILayout.ApplyLayout(layoutKeyLandscapePortrait);

            foreach (var seatView in View.Seats)
            {
                // Chip stacks and the dealer marker are refreshed after the layouts move, so they
                // follow the new seat positions.
                seatView.refreshChipStack();
            }

            View.RoomView.UpdateDealer(Model.dealerSeatNo);

            View.CardView.RefreshCardDrag();
        }

        public void OnChangeOrientationClicked()
        {
            // Toggles to the other orientation. Any earlier coroutine for the same direction is
            // stopped first, so two loops never fight over the screen.
            if(currentOrientation == "portrait")
            {
                if(coroutineForceHorizontal != null)MonoBehaviour.StopCoroutine(coroutineForceHorizontal);
                coroutineForceHorizontal = MonoBehaviour.StartCoroutine(ForceHorizontal());
            }
            else
            {
                if (coroutineForceVerticle != null) MonoBehaviour.StopCoroutine(coroutineForceVerticle);
                coroutineForceVerticle = MonoBehaviour.StartCoroutine(ForceVerticle());   
            }
            
        }

        private Coroutine coroutineForceHorizontal = null;
        System.Collections.IEnumerator ForceVerticle ()
        {
            // The Windows editor cannot rotate, so the layout is switched at once without waiting
            // for Screen.orientation.
            if(Application.platform == RuntimePlatform.WindowsEditor)
            {
                currentOrientation = "portrait";
                ApplyLayouts(maxPlayerLayouts);
                yield break;
            }

            // Asks for portrait again every 0.1 s until the device reports it. Without a rotation
            // this loop keeps running.
            while (Screen.orientation != ScreenOrientation.Portrait)
            {
                DW.Utils.ForceSceneOrientation(ScreenOrientation.Portrait);
                yield return new WaitForSeconds(0.1f);
                if (Application.platform == RuntimePlatform.WindowsEditor) break;
            }

            // Waits two frames after the rotation, so screen size and resolution have settled
            // before the layouts are applied.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();//give time for ios resolution devices

            currentOrientation = "portrait";
            ApplyLayouts(maxPlayerLayouts);
        }
        /// <summary>
        /// Works like ForceVerticle, but for landscape.
        /// </summary>
        System.Collections.IEnumerator ForceHorizontal()
        {
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                currentOrientation = "landscape";
                ApplyLayouts(maxPlayerLayouts);
                yield break;
            }

            while (Screen.orientation != ScreenOrientation.Landscape)
            {
                DW.Utils.ForceSceneOrientation(ScreenOrientation.Landscape);
                yield return new WaitForSeconds(0.1f);
                if (Application.platform == RuntimePlatform.WindowsEditor) break;
            }

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();//give time for ios resolution devices

            currentOrientation = "landscape";
            ApplyLayouts(maxPlayerLayouts);
        }

        public void DealCards()
        {
            // IsDealing is cleared only by the completion callback passed to
            // ShuffleView.DealCards.
            IsDealing = true;
            View.ShuffleView.DealCards(View.Seats, (player, card) =>
            {
                // Dealt cards are marked IsDummy. The real card data is shown later by
                // ShowCardsYield or DealCardsImmediately.
                card.gameObject.SetActive(true);
                card.IsDummy = true;
            }, () => IsDealing = false);

            DWSoundLoader.PlaySound("shuffle");
        }
        public void DealCards(List<int> seatNoList)
        {
            var seatListToDeal = new List<KelilingSeatView>();
            foreach (var seatNo in seatNoList)
            {
                // Seat numbers with no seat view are skipped, so only existing seats get a deal
                // animation.
                var playerView = View.GetSeatBySeatNo(seatNo);
                if (playerView != null)
                {
                    seatListToDeal.Add(playerView);
                }
            }

            IsDealing = true;
            View.ShuffleView.DealCards(seatListToDeal, (player, card) =>
            {
                card.gameObject.SetActive(true);
                card.IsDummy = true;
            }, () => IsDealing = false);

            DWSoundLoader.PlaySound("shuffle");
        }
        public void DealCards(List<KelilingSeatView> playerViews)
        {
            IsDealing = true;
            View.ShuffleView.DealCards(playerViews, (player, card) =>
            {
                card.gameObject.SetActive(true);
                card.IsDummy = true;
            }, () => IsDealing = false);

            DWSoundLoader.PlaySound("shuffle");
        }
        /// <summary>
        /// Shows a seat's cards directly, without the deal animation and without touching
        /// IsDealing. Unknown seat numbers are ignored.
        /// </summary>
        public void DealCardsImmediately(int seatNo, List<DominoCard.DominoCardData> cards, bool isDummy = false)
        {
            var seatModel = Model.GetSeatBySeatNo(seatNo);
            if(seatModel != null)
            {
                seatModel.SeatView.ShowCards(cards, isDummy);
            }
        }

        public void Bet(string userId, int seatNo, double betAmount)
        {
            var seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                seatModel.SeatView.ShowBet(betAmount);
            }
        }
        /// <summary>
        /// Records the occupant in the seat model before the view and visibility updates run. For
        /// the local user it also hides the free-seat panels and enables emoticons, the jackpot bar
        /// and the stand-up button.
        /// </summary>
        public void TakeSit(string userId, int seatNo, string avatar, double buyIn, double balance)
        {
            var seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                seatModel.buyIn = buyIn;
                seatModel.userId = userId;
                seatModel.balance = balance;
                seatModel.SeatView.TakeSit(userId, balance, avatar);

                if(userId == DWGlobal.Instance.UserId)
                {
                    UpdateSeatVisible();
                    View.RoomView.ShowEmoLogBtn();
                    View.RoomView.ShowBuyJackpotBar();//only take sit able to buy jackpot
                    View.MenuView.btnStandUp.interactable = true;

                    // The auto-last-bet toggle is offered only to non-dealers, matching
                    // UpdateDealer.
                    if(!Model.Me.IsDealer)
                        View.RoomView.togAutoLastBet.gameObject.SetActive(true);
                }
            }
        }
        /// <summary>
        /// Clears the seat model back to empty values. For the local user it reverses what TakeSit
        /// enabled.
        /// </summary>
        public void StandUp(string userId, int seatNo)
        {
            var seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                seatModel.buyIn = 0;
                seatModel.userId = string.Empty;
                seatModel.balance = 0;
                seatModel.SeatView.StandUp();

                if (userId == DWGlobal.Instance.UserId)
                {
                    UpdateSeatVisible();

                    View.RoomView.HideBuyJackpotBar();
                    View.MenuView.btnStandUp.interactable = false;

                    View.RoomView.HideEmoLogBtn();//only take sit can send chat & emo, so when stand up,must hide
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

        public void ShowWinLose(int seatNo, double winLoseAmount, double feeAmount = 0, string logCard = "")
        {
            var seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                // A result of zero counts as a win, so a break-even hand is logged as LOG_WIN with
                // amount 0.
                if (winLoseAmount >= 0)
                {
                    seatModel.SeatView.ShowWinnner(winLoseAmount, feeAmount);

                    // The fee is appended in parentheses only when it is positive. With fee 0 this
                    // part is an empty string.
                    var winLoseFeeString = feeAmount > 0 ? string.Format("<color=#FBFD43FF>({0})</color>", DW.Utils.ConvertToCurrencyWithoutFloating(feeAmount)) : "";
                    AddLog(string.Format("{0} {1} {2} {3} {4}",
                        GetColorName(seatModel.userId),
                        DWLocalizationManager.GetString("LOG_WIN"),
                        DW.Utils.ConvertToCurrencyWithoutFloating(winLoseAmount),
                        winLoseFeeString,
                        logCard));
                }
                else
                {
                    seatModel.SeatView.ShowLoser(winLoseAmount);
                    AddLog(string.Format("{0} {1} {2}", 
                        GetColorName(seatModel.userId), 
                        DWLocalizationManager.GetString("LOG_LOSE"),
                        DW.Utils.ConvertToCurrencyWithoutFloating(-winLoseAmount)));
                }
            }
        }

        /// <summary>
        /// Runs as a coroutine, so the real cards are shown only after any deal animation in
        /// progress has finished.
        /// </summary>
        public void ShowCards(int seatNo, int totalPoint, List<DominoCard.DominoCardData> cards)
        {
            MonoBehaviour.StartCoroutine(ShowCardsYield(seatNo, totalPoint, cards));
        }

        public void ShowBetView(float time)
        {
            var playerModel = Model.Me;
            if (playerModel != null && !playerModel.IsDealer)
            {
                // When auto-last-bet is on and DoLastBet succeeds, the bet panel stays hidden.
                // Otherwise the panel opens with its countdown. Dealers and users without a seat
                // never see it.
                if (View.RoomView.togAutoLastBet.isOn && View.BetView.DoLastBet())
                {
                    
                }
                else
                {
                    View.BetView.Show();
                    View.BetView.ShowTimer(time);
                }
            }

            // The room timer is shown in every case, including for the dealer and for spectators.
            View.RoomView.ShowTimer(time);
        }
        /// <summary>
        /// Reopens the bet panel for the local, non-dealer user when their seat changes during
        /// betting. The panel timer is synced from the seconds shown on the room timer.
        /// </summary>
        public void UpdateBetView(string userId, int seatNo)
        {
            if (userId == DWGlobal.Instance.UserId && seatNo != Model.dealerSeatNo && Model.IsBetting() )
            {
                var strTimer = View.RoomView.txtTimer.text;
                // The remaining time is parsed from the timer label, and an empty label counts as
                // 0 seconds.
                int timer = string.IsNullOrEmpty(strTimer) ? 0 : System.Convert.ToInt32(strTimer);
                
                
                var playerModel = Model.Me;
                if (playerModel != null && !playerModel.IsDealer)
                {
                    if(!View.RoomView.togAutoLastBet.isOn)View.BetView.Show();
                }

                //sync remaining time
                View.BetView.ShowTimer(timer);
            }
        }
        public void HideBetView()
        {
            View.BetView.Hide();
        }

        public void ShowCardView(float time)
        {
            var playerModel = Model.Me;
            if (playerModel != null)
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
            var seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                seatModel.SeatView.ShowChat(message);
            }
        }
        public void ShowEmoticon(int seatNo, string pack, string emo)
        {
            var seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                seatModel.SeatView.ShowEmoticon(pack, emo);
            }
        }
        /// <summary>
        /// Only the local user's own jackpot purchase is shown. Calls about other users leave the
        /// view unchanged.
        /// </summary>
        public void ShowBoughtJackpot(string userId, int seatNo, long amount,int totalPlayer)
        {
            var seatModel = Model.Me;
            if (seatModel != null)
            {
                if (seatModel.userId == userId)//me
                {
                    string betDescription;
                    if (seatModel.IsDealer)
                    {
                        // A dealer's jackpot amount is shown split per other player, using integer
                        // division. For example, amount 3000 with totalPlayer 4 gives "1000 X 3".
                        betDescription = string.Format("{0}: {1}", DWLocalizationManager.GetString("Buy_JP"), (System.Convert.ToString(amount / (totalPlayer - 1))+" X " +(totalPlayer - 1).ToString()));
                    }
                    else
                    {
                        betDescription = string.Format("{0}: {1}", DWLocalizationManager.GetString("Buy_JP"), System.Convert.ToString(amount));
                    }

                    View.RoomView.ShowBoughtJackpot(betDescription);
                }
            }
        }

        public void ShowJackpotWinner(string userid, int seatNo, double amount, int prizeType, string prizeName)
        {
            // The winner's user id goes on the first line and the localized prize name on a cyan
            // second line.
            View.RoomView.ActiveJackpotReward(true, string.Format("{0}\n<color='#00FFFF'>{1}</color>", userid, DWLocalizationManager.GetString(prizeName)), DWUtils.ConvertToCurrencyWithoutFloating(amount));
        }
        public void HideJackpotWinner()
        {
            View.RoomView.ActiveJackpotReward(false, string.Empty, string.Empty);
        }

        /// <summary>
        /// Clears the seat's chip stack and bet amount, then animates chips toward the dealer's
        /// balance label. Nothing happens when there is no dealer or the seat is unknown.
        /// </summary>
        public void MoveChipToDealer(int seatNo)
        {
            var dealerModel = Model.Dealer;
            var seatModel = GetSeatBySeatNo(seatNo);
            if (dealerModel != null && seatModel != null)
            {
                seatModel.SeatView.chipStack.ChangeAmount(0, false);
                seatModel.SeatView._refreshBetAmount = 0;
                seatModel.SeatView.MoveChip(dealerModel.SeatView.txtBalance.transform, 100);
            }
        }
        /// <summary>
        /// The mirror of MoveChipToDealer: the seat's stack is cleared and chips fly from the
        /// dealer to the seat's balance label.
        /// </summary>
        public void MoveChipFromDealer(int seatNo)
        {
            var dealerModel = Model.Dealer;
            var seatModel = GetSeatBySeatNo(seatNo);
            if (dealerModel != null && seatModel != null)
            {
                seatModel.SeatView.chipStack.ChangeAmount(0, false);
                seatModel.SeatView._refreshBetAmount = 0;
                dealerModel.SeatView.MoveChip(seatModel.SeatView.txtBalance.transform, 100);
            }
        }

        public void OnTutorialRequest()
        {
            var lang = DWLocalizationManager.GetCurrentLanguageCode();
            // The tutorial site expects "kr" for Korean, while localization reports "ko".
            lang = lang == "ko" ? "kr" : lang;
            var path = "cemekeliling";
            // Placeholder order differs from argument order. {3} is the time value in the query,
            // and {2} is the "cemekeliling" fragment after '#'. The changing t value keeps each
            // URL different.
            var url = string.Format("{0}?lang={1}&t={3}#{2}",
                                        DWGlobal.Instance.ApplicationInfo.TutorialLink,
                                        lang,
                                        path,
                                        Time.timeSinceLevelLoad);

            DW.Utils.OpenWebView(url);
        }

        public void GetListRoom()
        {
            if (Network != null)
            {
                // Goes through the SFS2X-typed property, so it depends on Network being the SFS2X
                // implementation.
                NetworkSFS2X.SendRequestListRoom();
            }
        }

        public void ChangeRoom(int _tableId)
        {
            // Switching tables is refused while the local user is in a running hand. A dialog is
            // shown instead.
            if (Model.IsMePlaying)
            {
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok);
            }
            else
            {
                var smartFoxNetwork = Network as KelilingGameNetworkSFS2X;
                smartFoxNetwork.SendChangeRoomById(_tableId);
            }
        }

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
            // Displays the localized, upper-cased label followed by the period. For example,
            // period 12 gives "<label>: 12".
            View.RoomView.txtGameNo.text = DWLocalizationManager.GetString("P_PER").ToUpperInvariant() + ": " + period;
        }

        public void UpdateDealer(int dealerSeatNo)
        {
            Model.dealerSeatNo = dealerSeatNo;
            View.RoomView.UpdateDealer(dealerSeatNo);

            // The auto-last-bet toggle is hidden when the local user has no seat or is the dealer.
            if (Model.Me == null || Model.Me.IsDealer) View.RoomView.togAutoLastBet.gameObject.SetActive(false);
            else View.RoomView.togAutoLastBet.gameObject.SetActive(true);

            var dealer = GetSeatBySeatNo(dealerSeatNo);
            if(dealer != null && dealer.SeatView != null && dealer.SeatView.chipStack)
            {
                // The dealer's seat never shows a bet stack, so it is reset to 0.
                dealer.SeatView.chipStack.ChangeAmount(0, false);
            }
        }

        public void UpdateGamePlaying(bool isPlaying)
        {
            Model.isPlaying = isPlaying;
        }

        public void UpdateUserPlaying(string userId, bool isPlaying)
        {
            var seatModel = GetSeatByUserId(userId);
            if(seatModel != null)
            {
                seatModel.isPlaying = isPlaying;
            }
        }

        public void UpdateWaitingMessage(string waitingText)
        {
            // A dealerSeatNo of -1 means no dealer is assigned. Only then is the waiting text
            // shown.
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
            View.RoomView.UpdateJackpotPayouts(new List<double> (payouts));
        }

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

        public void UpdateCards(int seatNo, List<DominoCard.DominoCardData> cards)
        {
            var seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                seatModel.UpdateCards(cards);

                if (seatModel.IsMe)
                {
                    View.CardView.UpdateCards(cards);
                }
            }
        }

        public void UpdateSeatVisible()
        {
            var seatViews = View.Seats;
            var isMeNotPlaying = Model.Me == null;
            for (var i = 0; i < seatViews.Count; i++)
            {
                seatViews[i].panSeatView.gameObject.SetActive(isMeNotPlaying);
            }
        }

        /// <summary>
        /// The seat model is updated only when a seat is found for the user. The global balance and
        /// the room header change only for the local user, whose buy-in then follows the new
        /// balance.
        /// </summary>
        public void UpdateBalance(string userId, int seatNo, double newBalance)
        {
            double old;

            var seatModel = GetSeatByUserId(userId);
            if (seatModel != null && seatModel.userId == userId)
            {
                old = seatModel.balance;
                seatModel.balance = newBalance;
                seatModel.SeatView.UpdateBalance(old, newBalance);
            }

            if (userId == DWGlobal.Instance.UserId)
            {
                old = DWGlobal.Instance.Balance;
                DWGlobal.Instance.Balance = newBalance;
                View.RoomView.UpdateBalance(old, newBalance);

                if (Model.Me != null) Model.Me.buyIn = newBalance;
            }
        }

        /// <summary>
        /// Turns a delta into an absolute balance through UpdateBalance. For example, balance 1000
        /// plus 250 becomes 1250. Users without a seat are ignored.
        /// </summary>
        public void AddBalance(string userId, int seatNo, double addBalance)
        {
            var seatModel = GetSeatByUserId(userId);
            if(seatModel != null && seatModel.userId == userId)
            {
                UpdateBalance(userId,seatNo, seatModel.balance + addBalance);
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
        public void AddStateLog(string logMessage)
        {
            View.LogView.AddGameLog(string.Format("<color=#FFCE00>{0}</color>",logMessage));
        }

        /// <summary>
        /// Null entries in Model.Seats are skipped. Each remaining seat is reset to empty values,
        /// and its view is cleared.
        /// </summary>
        public void ClearAllSeatModels()
        {
            foreach (var seatModel in Model.Seats)
            {
                if (seatModel != null)
                {
                    seatModel.buyIn = 0;
                    seatModel.userId = string.Empty;
                    seatModel.balance = 0;

                    seatModel.SeatView.ClearView();
                }
            }
        }

        System.Collections.IEnumerator IntervalPing()
        {
            while (true)
            {
                Network.Ping();
                yield return new WaitForSeconds(60);
            }
        }
        /// <summary>
        /// Waits for the deal to finish, at most 3 seconds of frame time, then overwrites the dummy
        /// cards with the real ones and the point total.
        /// </summary>
        System.Collections.IEnumerator ShowCardsYield(int seatNo, int totalPoint, List<DominoCard.DominoCardData> cards)
        {
            //wait dealing card complete
            float timeOut = 3f;
            while (IsDealing && timeOut > 0)
            {
                timeOut -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            //show cards, again, cause dealing card only show dummy
            var seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                seatModel.UpdateCards(cards);

                seatModel.SeatView.ShowCards(cards);
                seatModel.SeatView.ShowTotalPoint(totalPoint);
            }
        }
        /// <summary>
        /// Popups are hidden before the capture, so only the table is in the picture.
        /// </summary>
        System.Collections.IEnumerator CaptureScreenShotCoroutine(float delay = 0)
        {
            yield return new WaitForSeconds(delay);

            HideAllPoupsOnCapture();
            if (Model.Me != null)
            {//only capture when playing
                View.HistoryView.CaptureScreenShot();
            }
        }

        private void HideAllPoupsOnCapture()
        {
            View.RoomView.panJackpotContent.gameObject.SetActive(false);
            View.HistoryView.OnHide();
            View.EmoticonView.ForceHide();
            View.TableListView.Hide();
            View.LogView.Hide();
            Singleton<DWUIWebView>.Instance.Hide();
        }

        public KelilingSeatModel GetSeatByUserId(string userId)
        {
            return Model.GetSeatByUserId(userId);
        }
        public KelilingSeatModel GetSeatBySeatNo(int seatNo)
        {
            return Model.GetSeatBySeatNo(seatNo);
        }
        public void CaptureScreenShot(float delay = 0)
        {
            MonoBehaviour.StartCoroutine(CaptureScreenShotCoroutine(delay));
        }
        /// <summary>
        /// Gives each seat number 0–7 a fixed colour. Users without a seat, or any other seat
        /// number, get "#000". For example, seat 2 gives "&lt;color=#0B8DFA&gt;id&lt;/color&gt;".
        /// </summary>
        public string GetColorName(string userId)
        {
            var seatModel = GetSeatByUserId(userId);
            var colorString = "#000";
            if (seatModel != null)
            {
                switch (seatModel.seatNo)
                {
                    case 0: colorString = "#FA0B0B"; break;
                    case 1: colorString = "#0BFA21"; break;
                    case 2: colorString = "#0B8DFA"; break;
                    case 3: colorString = "#FAF30B"; break;
                    case 4: colorString = "#FA8D0B"; break;
                    case 5: colorString = "#9051F9"; break;
                    case 6: colorString = "#F60BFA"; break;
                    case 7: colorString="#6CA4B3";break;
                }
            }

            return "<color=" + colorString + ">" + userId + "</color>";
        }

        /// <summary>
        /// Runs at most once until CancelRequestExit, and not at all after the connection has been
        /// lost. If the SmartFox controller is missing or invalid, the lobby scene is loaded
        /// directly. Otherwise the server is asked to move the user.
        /// </summary>
        public void RequestExitToLobby()
        {
            if (IsRequestExitToLobby) return;
            if (IsConnectionLost) return;

            IsRequestExitToLobby = true;
            IsExitToLobbyRunning = true;

            var smartFox = (SmartFox.SmartFoxController)Network;

            if (smartFox == null || !smartFox.IsValid)
            {
                BackToScene("scene_lobby");
                return;
            }

            Network.GoToLobby();
        }
        public void CancelRequestExit()
        {
            IsRequestExitToLobby = false;
            IsExitToLobbyRunning = false;
        }

        public void BackToScene(string nameScene)
        {
            if (Singleton<DWSceneManager>.Instance != null)
            {
                DWSceneManager.LoadLevel(nameScene);
            }
            // The loading overlay is hidden even when no scene manager exists and no scene is
            // loaded.
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();
        }

        public void RequestBuyJackpot()
        {
            var amount = View.RoomView.GetCurrentJackpotAmount();
            // Sends whether a jackpot is bought, meaning any amount above zero, together with the
            // amount itself.
            Network.SendBuyJackpot(amount>0, amount);
        }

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
    }
}
