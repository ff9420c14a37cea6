/*
 * Drives one table of a multi-seat domino game by sitting between the server connection, a model
 * of seats and round state, and a view tree of panels, seats and cards. Awake builds the model and
 * view and picks the network implementation, and Start then announces the join and begins a
 * 60-second ping loop, so Network must already exist when Start runs. Server-driven calls such as
 * TakeSit, Bet, UpdateDealer, ShowWinLose and UpdateBalance write into the seat models first and
 * then refresh the matching seat or room view. UI events arrive through OnNotification, and
 * outgoing actions go through the Request methods. Shared state includes the IsDealing flag, the
 * exit-to-lobby flags and the current orientation, and every coroutine runs on the EmptyBehaviour
 * attached in InitTrans.
 */
#region Using Directives

using Valvanix;
using Valvanix.Common;
using Valvanix.Controller;
using Valvanix.Controller.Games.DominoKeliling.Model;
using Valvanix.Controller.Games.DominoKeliling.Network;
using Valvanix.Controller.Games.DominoKeliling.View;
using Valvanix.Manager;
using Valvanix.View;
using Frameworks;
using Frameworks.Casino;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ralnerex.UI;
using CodeLib;
using SmartFox;
using UnityEngine;

#endregion

namespace Valvanix.Controller.Games.DominoKeliling.Controller
{
    public class DominoKelilingGameController : UnityTransform, IBaseController
    {
        #region Variables

        /// <summary>
        /// Only the value "portrait" is ever tested, so any other value is treated as landscape.
        /// The orientation coroutines change it only after the screen switch has finished.
        /// </summary>
        private string currentOrientation = "landscape";
        /// <summary>
        /// Keeps the running coroutine so that a repeated click can stop it before a new one
        /// starts.
        /// </summary>
        private Coroutine coroutineForceVerticle = null;
        private Coroutine coroutineForceHorizontal = null;
        /// <summary>
        /// Holds the player count last passed to ApplyLayouts, so the orientation coroutines can
        /// reapply the same seat layout under the new orientation. It is zero until ApplyLayouts
        /// first runs.
        /// </summary>
        private int maxPlayerLayouts;

        public DominoKelilingGameView View;
        public DominoKelilingGameModel Model;
        public DominoKelilingGameNetworkInterface Network;

        /// <summary>
        /// Returns null both when Network is unset and when it holds some other implementation of
        /// the interface.
        /// </summary>
        public DominoKelilingGameNetworkSFS2X NetworkSFS2X
        {
            get
            {
                if (Network is DominoKelilingGameNetworkSFS2X)
                    return (DominoKelilingGameNetworkSFS2X)Network;
                return null;
            }
        }

        /// <summary>
        /// Set by every DealCards overload and cleared only by ShuffleView's completion callback.
        /// ShowCardsYield waits on it for up to about 3 seconds.
        /// </summary>
        public bool IsDealing { get; set; }

        public bool IsConnectionLost { get; set; }

        /// <summary>
        /// Once set, further RequestExitToLobby calls are ignored until CancelRequestExit clears
        /// the flag.
        /// </summary>
        public bool IsRequestExitToLobby { get; set; }

        public bool IsExitToLobbyRunning { get; set; }

        public const string POOL_NAME = "DominoKeliling";
        /// <summary>
        /// GetColorName assigns a distinct colour only to seat numbers 0 through 7.
        /// </summary>
        public const int MAX_PLAYER = 8;
        #endregion

        #region Notification

        /// <summary>
        /// These keys are matched in OnNotification. Any other event is still forwarded to the
        /// table list view.
        /// </summary>
        public const string NOTIFY_BUY_JACKPOT_CLICKED = "buyjackpot@change";
        public const string NOTIFY_EMOTICON_DIALOG = "menu_Emoticon@click";
        public const string NOTIFY_LOG_CLICKED = "log@click";
        public const string NOTIFY_EMOTICON_SELECT = "sticker@click";
        public const string NOTIFY_JACKPOT_INFO = "jackPotInfo@click";

        #endregion

        #region Override Methods

        public override void Awake()
        {
            base.Awake();
            // Model, view and network are created here rather than in Start, because Start calls
            // Network.Joined.
            this.OnSceneLoaded();
        }

        public override void Start()
        {
            base.Start();

            this.Network.Joined();
            // The first ping is sent immediately, and further pings follow every 60 seconds.
            MonoBehaviour.StartCoroutine(IntervalPing());
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            if (Network != null)
                ((SmartFoxController)Network).OnDestroy();

            // Pairs with StartExtendSession in OnSceneLoaded.
            UIManage.Instance.StoptExtendSession();
        }
        #endregion
        
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            // Reuses an existing EmptyBehaviour or adds one, so repeated calls never stack
            // components. Every coroutine in this class is started on this behaviour.
            MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ??
            			    gameObject.AddComponent<EmptyBehaviour>();
        }
        
        #region IBaseController

        public void OnNotification(string p_event, object p_target, params object[] p_data)
        {
            // Handles five keys locally. Unmatched events fall through silently.
            switch (p_event)
            {
                case NOTIFY_LOG_CLICKED:
                    this.View.LogView.Show();
                    break;
                case NOTIFY_BUY_JACKPOT_CLICKED:
                    RequestBuyJackpot();
                    break;
                case NOTIFY_EMOTICON_DIALOG:
                    this.View.EmoticonView.Show();
                    break;
                case NOTIFY_JACKPOT_INFO:
                    this.View.RoomView.ToggleJackpotContentActive();
                    break;
                case NOTIFY_EMOTICON_SELECT:
                    // The emoticon id is read from the first data item, so this event must carry
                    // at least one data item.
                    RequestSendEmoticon(Convert.ToString(p_data[0]));
                    break;
            }
            

            // Runs for every event, whether or not the switch handled it.
            this.View.TableListView.OnNotification(p_event, p_target, p_data);
        }
        #endregion


        
        #region Custom Methods

        public void OnSceneLoaded()
        {
            // The model and view are created with a reference back to this controller. The view is
            // cleared before it is attached as a child.
            this.Model = new DominoKelilingGameModel(this);
            this.View = new DominoKelilingGameView(this, transform);

            this.View.ClearView();
            this.AddChild(this.View);
            
     
            this.View.RoomView.StartPingSignal();
            
            UIManage.Instance.StartExtendSession();
            // Only the SFS2X connection type is supported. In any other case Network stays null,
            // and the dialog's OK button leads back to the lobby.
            if (com.kleberswf.lib.core.Singleton<SmartfoxConnector>.Instance.ConnectionType == SmartFox.SFSInterface.Sfs2X)
            {
                this.Network = new DominoKelilingGameNetworkSFS2X(this);
            }
            else
            {
                DW.Error("Unsupported connection type!");
                UIManage.ShowMessageDialog("Error", "", UIMessageDialogActionStyle.Ok, (UIMessageDialogAction cb) =>
                {
                    // With Network null, the cast inside RequestExitToLobby yields null, so that
                    // method loads the lobby scene directly without going through the network.
                    this.RequestExitToLobby();
                }, null);
                return;
            }
        }

        public void ClearHand()
        {
            this.View.ClearHand();
        }

        public void ClearView()
        {
            this.View.ClearView();
        }

        #region Orientation Methods

        /// <summary>
        /// Load All Layout
        /// </summary>
        /// <param name="maxPlayer"></param>
        public void ApplyLayouts(int maxPlayer)
        {
            // Seat-bound layouts use a tag made of the player count plus an optional "portrait"
            // suffix. For example, 8 players give "8portrait" in portrait and "8" in landscape.
            var orientationTag = currentOrientation == "portrait" ? "portrait" : string.Empty;

            // Apply Seats Layouts
            var seatLayoutTag = string.Format("{0}{1}", maxPlayer.ToString(), orientationTag);
            this.View.seatLayout.ApplyLayout(seatLayoutTag);
            this.View.cardLayout.ApplyLayout(seatLayoutTag);
            this.View.playerLayout.ApplyLayout(seatLayoutTag);
            this.View.animChipLayout.ApplyLayout(seatLayoutTag);
            this.View.chipStackLayout.ApplyLayout(seatLayoutTag);
            this.View.totalPointLayout.ApplyLayout(seatLayoutTag);
            this.View.dealerButtonLayout.ApplyLayout(seatLayoutTag);

            // Stored so that an orientation change can rebuild the layouts without being told the
            // player count again.
            this.maxPlayerLayouts = maxPlayer;

            // Apply UI Layouts
            orientationTag = currentOrientation == "portrait" ? "portrait" : "landscape";
            this.View.UILayout.ApplyLayout(orientationTag);

            // Refresh Chip stack 
            foreach (var seatView in this.View.Seats)
                seatView.refreshChipStack();

            // Update Dealer
            this.View.RoomView.UpdateDealer(this.Model.dealerSeatNo);

            // Refresh drag position card
            this.View.CardView.RefreshCardDrag();
        }

        /// <summary>
        /// Orientation button clicked
        /// </summary>
        public void OnChangeOrientationClicked()
        {
            // Toggles the orientation. From portrait it switches to landscape, otherwise to
            // portrait. Only an earlier coroutine of the same direction is stopped.
            if (currentOrientation == "portrait")
            {
                if (coroutineForceHorizontal != null)
                    MonoBehaviour.StopCoroutine(coroutineForceHorizontal);

                coroutineForceHorizontal = MonoBehaviour.StartCoroutine(this.ForceHorizontal());
            }
            else
            {
                if (coroutineForceVerticle != null)
                    MonoBehaviour.StopCoroutine(coroutineForceVerticle);

                coroutineForceVerticle = MonoBehaviour.StartCoroutine(this.ForceVerticle());
            }
        }

        /// <summary>
        /// Change Orientation to Verticle
        /// </summary>
        /// <returns></returns>
        private IEnumerator ForceVerticle()
        {
            // In the Windows editor the state is switched and the layouts reapplied at once,
            // without waiting for Screen.orientation.
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                currentOrientation = "portrait";
                this.ApplyLayouts(maxPlayerLayouts);
                yield break;
            }

            // Re-requests portrait every 0.1 seconds until Screen.orientation reports it.
            while (Screen.orientation != ScreenOrientation.Portrait)
            {
                DW.Utils.ForceSceneOrientation(ScreenOrientation.Portrait);
                yield return new WaitForSeconds(0.1f);

                if (Application.platform == RuntimePlatform.WindowsEditor)
                    break;
            }

            // Two end-of-frame waits put the layout pass two frames after the orientation is first
            // reported.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // Updated only after the switch is confirmed, so ApplyLayouts picks the portrait tags.
            currentOrientation = "portrait";
            this.ApplyLayouts(maxPlayerLayouts);
        }

        /// <summary>
        /// Change Orientation to Horizontal
        /// </summary>
        /// <returns></returns>
        private IEnumerator ForceHorizontal()
        {
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                currentOrientation = "landscape";
                this.ApplyLayouts(maxPlayerLayouts);
                yield break;
            }

            // Only LandscapeLeft ends this loop. LandscapeRight keeps the loop re-requesting
            // LandscapeLeft.
            while (Screen.orientation != ScreenOrientation.LandscapeLeft)
            {
                DW.Utils.ForceSceneOrientation(ScreenOrientation.LandscapeLeft);
                yield return new WaitForSeconds(0.1f);

                if (Application.platform == RuntimePlatform.WindowsEditor)
                    break;
            }

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // Updated only after the switch, so ApplyLayouts uses the landscape tags.
            currentOrientation = "landscape";
            this.ApplyLayouts(maxPlayerLayouts);
        }

        #endregion

        /// <summary>
        /// Deal card for all seats
        /// </summary>
        public void DealCards()
        {
            // The flag stays true until ShuffleView invokes the completion callback. Each dealt
            // card is activated and marked as a dummy. The sound plays at once and does not wait
            // for the animation.
            IsDealing = true;
            View.ShuffleView.DealCards(View.Seats, (player, card) =>
            {
                card.gameObject.SetActive(true);
                card.IsDummy = true;
            },
                () => IsDealing = false);

            // Deal cards sound
            DWSoundLoader.PlaySound("shuffle");
        }

        /// <summary>
        /// Deal card for all seats by seat no
        /// </summary>
        /// <param name="seatNoList"></param>
        public void DealCards(List<int> seatNoList)
        {
            // Seat numbers with no seat view are skipped silently. If no seat number matches, the
            // deal still starts with an empty list and IsDealing waits on ShuffleView's callback.
            var playerViews = new List<DominoKelilingSeatView>();

            foreach (var seatNo in seatNoList)
            {
                var playerView = View.GetSeatBySeatNo(seatNo);

                if (playerView != null)
                {
                    playerViews.Add(playerView);
                }
            }

            IsDealing = true;
            View.ShuffleView.DealCards(playerViews, (player, card) =>
            {
                card.gameObject.SetActive(true);
                card.IsDummy = true;
            },
            () => IsDealing = false);

            // Deal cards sound
            DWSoundLoader.PlaySound("shuffle");
        }

        public void DealCards(List<DominoKelilingSeatView> playerViews)
        {
            // Same deal as the other overloads, but for seat views the caller has already
            // resolved.
            IsDealing = true;
            View.ShuffleView.DealCards(playerViews, (player, card) =>
            {
                card.gameObject.SetActive(true);
                card.IsDummy = true;
            },
            () => IsDealing = false);

            // Deal cards sound
            DWSoundLoader.PlaySound("shuffle");
        }

        //Card owner
        public void DealCardsImmediately(int seatNo, List<DominoCard.DominoCardData> cards, bool isDummy = false)
        {
            // Shows the cards directly without animation and without touching IsDealing. An
            // unknown seat number is ignored.
            var playerModel = Model.GetSeatBySeatNo(seatNo);

            if (playerModel != null)
            {
                playerModel.SeatView.ShowCards(cards, isDummy);
            }
        }

        /// <summary>
        /// User bet for a seat
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="seatNo"></param>
        /// <param name="betAmount"></param>
        public void Bet(string userId, int seatNo, double betAmount)
        {
            // Changes only the seat's bet display. The seat model is left unchanged.
            var playerModel = this.GetSeatBySeatNo(seatNo);

            if (playerModel != null)
            {
                playerModel.SeatView.ShowBet(betAmount);
            }
        }

        /// <summary>
        /// User take sit a seat
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="seatNo"></param>
        /// <param name="avatar"></param>
        /// <param name="buyIn"></param>
        /// <param name="balance"></param>
        public void TakeSit(string userId, int seatNo, string avatar, double buyIn, double balance)
        {
            // The seat model is filled before the view and the local-user checks below run. For
            // the local user, UpdateSeatVisible hides the empty-seat panels, the chat and jackpot
            // controls appear, and stand-up is enabled. The auto-last-bet toggle is shown only
            // when that user is not the dealer.
            var seatModel = this.GetSeatBySeatNo(seatNo);

            if (seatModel != null)
            {
                seatModel.buyIn = buyIn;
                seatModel.userId = userId;
                seatModel.balance = balance;
                seatModel.SeatView.TakeSit(userId, balance, avatar);
            
                if (userId == DWGlobal.Instance.UserId)
                {
                    this.UpdateSeatVisible();
                    this.View.RoomView.ShowEmoLogBtn();
                    this.View.RoomView.ShowBuyJackpotBar();
                    this.View.MenuView.btnStandUp.interactable = true;

                    if (!Model.Me.IsDealer)
                        this.View.RoomView.togAutoLastBet.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// User stand up a seat
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="seatNo"></param>
        public void StandUp(string userId, int seatNo)
        {
            // Mirrors TakeSit by resetting the seat to an empty user id with zero buy-in and
            // balance. For the local user it reverses the UI changes that TakeSit made.
            var seatModel = this.GetSeatBySeatNo(seatNo);

            if (seatModel != null)
            {
                seatModel.buyIn = 0;
                seatModel.userId = string.Empty;
                seatModel.balance = 0;
                seatModel.SeatView.StandUp();

                if (userId == DWGlobal.Instance.UserId)
                {
                    this.UpdateSeatVisible();

                    this.View.RoomView.HideBuyJackpotBar();
                    this.View.MenuView.btnStandUp.interactable = false;
                    this.View.RoomView.HideEmoLogBtn();
                }
            }
        }

        /// <summary>
        /// Show Timer
        /// </summary>
        /// <param name="timer"></param>
        public void ShowTimer(int timer)
        {
            // Passes no completion callback to the room timer.
            View.RoomView.ShowTimer(timer, null);
        }

        /// <summary>
        /// Hide Timer
        /// </summary>
        public void HideTimer()
        {
            View.RoomView.HideTimer();
        }

        /// <summary>
        /// An amount of zero counts as a win.
        /// </summary>
        public void ShowWinLose(int seatNo, double winLoseAmount, double feeAmount = 0, string logCard = "")
        {
            var seatModel = this.GetSeatBySeatNo(seatNo);

            if (seatModel != null)
            {
                var userName = this.GetColorName(seatModel.userId);

                // Win log example: a win of 5000 with a fee of 250 gives the coloured name, the
                // LOG_WIN text, the formatted 5000, the fee in yellow parentheses, then logCard.
                // The fee part is empty when the fee is zero or less.
                if (winLoseAmount >= 0)
                {
                    seatModel.SeatView.ShowWinnner(winLoseAmount, feeAmount);
                    var log = feeAmount > 0 ? string.Format("<color=#FBFD43FF>({0})</color>", DW.Utils.ConvertToCurrencyWithoutFloating(feeAmount)) : "";
                    this.AddLog(string.Format("{0} {1} {2} {3} {4}", userName, DWLocalizationManager.GetString("LOG_WIN"), DW.Utils.ConvertToCurrencyWithoutFloating(winLoseAmount), log, logCard));
                }
                else
                {
                    seatModel.SeatView.ShowLoser(winLoseAmount);
                    // The loss is negated for display, so -250 is logged as 250.
                    this.AddLog(string.Format("{0} {1} {2}", userName, DWLocalizationManager.GetString("LOG_LOSE"), DW.Utils.ConvertToCurrencyWithoutFloating(-winLoseAmount)));
                }
            }
        }

        /// <summary>
        /// Show point and cards seat
        /// </summary>
        /// <param name="seatNo"></param>
        /// <param name="point"></param>
        public void ShowCards(int seatNo, int[] totalPoint, List<DominoCard.DominoCardData> cards)
        {
            // Deferred to a coroutine so the reveal waits for any running deal animation.
            MonoBehaviour.StartCoroutine(this.ShowCardsYield(seatNo, totalPoint, cards));
        }

        /// <summary>
        /// Show Start Bet menu
        /// </summary>
        /// <param name="time"></param>
        public void ShowBetView(float time)
        {
            var player = this.Model.Me;

            if (player != null)
            {                
                // Dealers and spectators get only the room timer.
                if (!player.IsDealer)
                {
                    // When auto-last-bet is on and DoLastBet reports success, the method returns
                    // early, before both the bet panel and the room timer are shown.
                    if (this.View.RoomView.togAutoLastBet.isOn && this.View.BetView.DoLastBet())
                        return;

                    this.View.BetView.Show();
                    this.View.BetView.ShowTimer(time);
                }
            }

            this.View.RoomView.ShowTimer(time, null);
        }

        /// <summary>
        /// Update bet time, exactly same as server time
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="seatNo"></param>
        public void UpdateBetView(string userId, int seatNo)
        {
            // Acts only for the local user's own non-dealer seat while the model reports betting.
            if (userId == DWGlobal.Instance.UserId && seatNo != this.Model.dealerSeatNo && this.Model.IsBetting())
            {
                var timeStr = this.View.RoomView.txtTimer.text;
                // The remaining time is read back from the room timer text. Empty text gives 0,
                // and any other text must parse as an integer for Convert.ToInt32.
                int timer = string.IsNullOrEmpty(timeStr) ? 0 : Convert.ToInt32(timeStr);

                var player = this.Model.Me;
                if (player != null)
                {
                    if (!player.IsDealer)
                    {
                        if (!this.View.RoomView.togAutoLastBet.isOn)
                            this.View.BetView.Show();
                    }
                }
                // The bet timer is refreshed even when the panel stays hidden because of
                // auto-last-bet.
                this.View.BetView.ShowTimer(timer);
            }
        }

        public void HideBetView()
        {
            this.View.BetView.Hide();
        }

        public void ShowCardView(float time)
        {
            var player = this.Model.Me;

            // The card panel opens only for a seated local user, but the room timer always starts.
            if (player != null)
            {
                this.View.CardView.Show();
            }

            this.View.RoomView.ShowTimer(time, null);
        }

        public void HideCardView()
        {
            this.View.CardView.Hide();
        }

        public void ShowChatMessage(int seatNo, string message)
        {
            var player = this.GetSeatBySeatNo(seatNo);

            if (player != null)
            {
                player.SeatView.ShowChat(message);
            }
        }

        public void ShowEmoticon(int seatNo, string pack, string emo)
        {
            var player = this.GetSeatBySeatNo(seatNo);

            if (player != null)
            {
                player.SeatView.ShowEmoticon(pack, emo);
            }
        }

        /// <summary>
        /// Show text when bought jackpot
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="seatNo"></param>
        /// <param name="amount"></param>
        /// <param name="totalPlayer"></param>
        public void ShowBoughtJackpot(string userId, int seatNo, long amount, int totalPlayer)
        {
            var me = Model.Me;

            // Acts only when the buyer is the local user. Purchases by other users change nothing.
            if (me != null && me.userId == userId)
            {
                var JP_str = string.Format("{0}: {1}", DWLocalizationManager.GetString("Buy_JP"), Convert.ToString(amount));
                this.View.RoomView.ShowBoughtJackpot(JP_str);
            }
        }

        public void ShowJackpotWinner(string userid, int seatNo, double amount, int prizeType, string prizeName)
        {
            // The title shows the user id with the localized prize name on a cyan second line.
            this.View.RoomView.ActiveJackpotReward(true, string.Format("{0}\n<color='#00FFFF'>{1}</color>", userid, DWLocalizationManager.GetString(prizeName)), DWUtils.ConvertToCurrencyWithoutFloating(amount));
        }

        public void HideJackpotWinner()
        {
            this.View.RoomView.ActiveJackpotReward(false, string.Empty, string.Empty);
        }

        public void MoveChipToDealer(int seatNo)
        {
            var dealer = this.Model.Dealer;
            var seatModel = this.GetSeatBySeatNo(seatNo);

            // Both the dealer and the seat must exist. The seat's chip stack and refresh amount
            // drop to zero before the chips animate towards the dealer's balance text.
            if (dealer != null && seatModel != null)
            {
                seatModel.SeatView.chipStack.ChangeAmount(0, false);
                seatModel.SeatView._refreshBetAmount = 0;
                seatModel.SeatView.MoveChip(dealer.SeatView.txtBalance.transform, 100);
            }
        }

        public void MoveChipFromDealer(int seatNo)
        {
            var dealer = this.Model.Dealer;
            var seatModel = this.GetSeatBySeatNo(seatNo);

            if (dealer != null && seatModel != null)
            {
                // Resets the seat's chip display like MoveChipToDealer, but the chips animate from
                // the dealer towards the seat's balance text.
                seatModel.SeatView.chipStack.ChangeAmount(0, false);
                seatModel.SeatView._refreshBetAmount = 0;
                dealer.SeatView.MoveChip(seatModel.SeatView.txtBalance.transform, 100);
            }
        }

        public void OnTutorialRequest()
        {
            string currentLanguage = DWLocalizationManager.GetCurrentLanguageCode();
            // Maps the language code "ko" to "kr" and passes every other code through unchanged.
            currentLanguage = currentLanguage == "ko" ? "kr" : currentLanguage;

            var gameTag = "dominokeliling";
            // Placeholder {3} fills t and {2} fills the fragment. For example, "kr" gives
            // TutorialLink?lang=kr&t=12.5#dominokeliling.
            var urlStr = string.Format("{0}?lang={1}&t={3}#{2}", DWGlobal.Instance.ApplicationInfo.TutorialLink, currentLanguage, gameTag, Time.timeSinceLevelLoad);
            DW.Utils.OpenWebView(urlStr);

            DW.Log("tutorial:" + urlStr);
        }

        public void GetListRoom()
        {
            if (Network != null)
            {
                // The request goes through the SFS2X implementation.
                NetworkSFS2X.SendRequestListRoom();
            }
        }

        public void ChangeRoom(int _tableId)
        {  
            // Changing tables is refused while the local user is playing, and a localized notice
            // is shown instead.
            if (Model.IsMePlaying)
            {
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok, null);
                return;
            }
            
            var network = (DominoKelilingGameNetworkSFS2X)Network;
            network.SendChangeRoomById(_tableId);
        }

        public void UpdateRoomInfo(string tableName, int maxPlayer, double minBuy, double maxBuy)
        {
            // Only the model is updated. No view is refreshed here.
            this.Model.tableName = tableName;
            this.Model.maxPlayer = maxPlayer;
            this.Model.minBuy = minBuy;
            this.Model.maxBuy = maxBuy;
        }

        public void UpdateRoomTitle(string title)
        {
            this.View.RoomView.txtRoomTitle.text = title;
        }

        public void UpdatePeriod(int period)
        {
            this.Model.period = period;
            // The label reads as the uppercased localized prefix, a colon, then the period number,
            // for example ": 12" after the prefix.
            this.View.RoomView.txtGameNo.text = DWLocalizationManager.GetString("P_PER").ToUpperInvariant() + ": " + period.ToString();
        }

        public void UpdateDealer(int dealerSeatNo)
        {
            this.Model.dealerSeatNo = dealerSeatNo;
            this.View.RoomView.UpdateDealer(dealerSeatNo);

            // The auto-last-bet toggle is hidden for spectators and the dealer and shown for every
            // other seated user.
            if (Model.Me == null || Model.Me.IsDealer)
                this.View.RoomView.togAutoLastBet.gameObject.SetActive(false);
            else this.View.RoomView.togAutoLastBet.gameObject.SetActive(true);

            // Reset Chip stack to zero
            var dealer = this.GetSeatBySeatNo(dealerSeatNo);
            // The dealer's chip stack is zeroed because the dealer seat holds no bet of its own.
            if (dealer != null && dealer.SeatView != null && dealer.SeatView.chipStack)
            {
                dealer.SeatView.chipStack.ChangeAmount(0, false);
            }
        }

        public void UpdateGamePlaying(bool isPlaying)
        {
            this.Model.isPlaying = isPlaying;
        }

        public void UpdateUserPlaying(string userId, bool isPlaying)
        {
            var seat = this.GetSeatByUserId(userId);

            if (seat != null)
            {
                seat.isPlaying = isPlaying;
            }
        }

        public void UpdateWaitingMessage(string waitingText)
        {
            // A dealer seat number of -1 means no dealer is assigned yet, and only then is the
            // waiting text shown.
            if (this.Model.dealerSeatNo == -1)
            {
                this.View.RoomView.ShowWaitingText(waitingText, true);
            }
            else
            {
                this.View.RoomView.HideWaitingText();
            }
        }

        public void UpdateUserInfo(string userId, double balance)
        {
            this.View.RoomView.txtUserId.text = userId;
            this.View.RoomView.txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(balance);
        }

        public void UpdateGlobalJackpot(double globalJackpot)
        {
            this.View.RoomView.txtGlobalJackpot.text = DW.Utils.ConvertToCurrencyWithoutFloating(globalJackpot);
        }

        public void UpdateJackpotPayouts(double[] payouts)
        {
            this.View.RoomView.UpdateJackpotPayouts(new List<double>(payouts));
        }

        public void UpdateRunningText(string runningText)
        {
            // Null or empty text is ignored, so the previous running text stays.
            if (!string.IsNullOrEmpty(runningText))
            {
                this.View.RunnigTextView.Value = runningText;
            }
        }

        public void UpdateLastBet(int betAmount)
        {
            this.View.BetView.UpdateLastBet(betAmount);
        }

        public void UpdateCards(int seatNo, List<DominoCard.DominoCardData> cards)
        {
            var seat = this.GetSeatBySeatNo(seatNo);

            if (seat != null)
            {
                // The seat model is always updated, and the local user's seat also gets its cards
                // dealt into the card panel.
                seat.UpdateCards(cards);
                if (seat.IsMe)
                {
                    this.View.CardView.DealMeCards(cards);
                }
            }
        }

        public void UpdateSeatVisible()
        {
            var seatViews = View.Seats;
            // Seat panels are shown only while the local user has no seat. Once seated, all of
            // them are hidden.
            var isStand = Model.Me == null;

            for (int i = 0; i < seatViews.Count; i++)
            {
                seatViews[i].panSeatView.gameObject.SetActive(isStand);
            }
        }

        public void UpdateBalance(string userId, int seatNo, double newBalance)
        {
            var player = this.GetSeatByUserId(userId);

            // Only a seated user's seat model and seat view change.
            if (player != null && player.userId == userId)
            {
                var oldBalance = player.balance;
                player.balance = newBalance;

                player.SeatView.UpdateBalance(oldBalance, newBalance, false);
            }

            // The global balance and the room header update for the local user whether or not they
            // are seated. When seated, their buy-in is also set to the new balance.
            if (userId == DWGlobal.Instance.UserId)
            {
                var oldBalance = DWGlobal.Instance.Balance;
                DWGlobal.Instance.Balance = newBalance;

                this.View.RoomView.UpdateBalance(oldBalance, newBalance, false);

                if (Model.Me != null)
                    Model.Me.buyIn = newBalance;
            }
        }

        public void AddBalance(string userId, int seatNo, double addBalance)
        {
            var player = this.GetSeatByUserId(userId);

            // Adds the delta to the seat model's balance, so a balance of 1000 with -200 added
            // becomes 800. Users without a seat are ignored entirely.
            if (player != null && player.userId == userId)
            {
                this.UpdateBalance(userId, seatNo, player.balance + addBalance);
            }
        }

        public void AddLog(string logMessage)
        {
            View.LogView.AddGameLog(logMessage);
        }

        public void AddChat(string userId, string chatMessage)
        {
            // The sender's name takes its seat colour from GetColorName.
            this.View.LogView.AddChatLog(string.Format("{0}: {1}", GetColorName(userId), chatMessage));
        }

        public void AddStateLog(string logMessage)
        {
            // State messages are tinted so they stand apart from ordinary game log lines.
            this.View.LogView.AddGameLog("<color=#FFCE00>" + logMessage + "</color>");
        }

        public void ClearAllSeatModels()
        {
            // Resets every seat the same way as StandUp, but without any local-user UI changes.
            foreach (var seat in Model.Seats)
            {
                if (seat != null)
                {
                    seat.buyIn = 0;
                    seat.userId = string.Empty;
                    seat.balance = 0;

                    seat.SeatView.ClearView();
                }
            }
        }

        private IEnumerator IntervalPing()
        {
            // Loops for as long as its host behaviour keeps running coroutines.
            while (true)
            {
                Network.Ping();
                yield return new WaitForSeconds(60);
            }
        }

        private IEnumerator ShowCardsYield(int seatNo, int[] totalPoint, List<DominoCard.DominoCardData> cards)
        {
            // Waits while a deal is animating, but for at most about 3 seconds of frame time, so
            // the reveal still happens if the completion callback never runs.
            var timeOut = 3f;
            while (IsDealing && timeOut > 0)
            {
                timeOut -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            var seatModel = this.GetSeatBySeatNo(seatNo);

            if (seatModel != null)
            {
                // Cards are shown face up (isDummy false) together with the seat's totals.
                seatModel.UpdateCards(cards);
                seatModel.SeatView.ShowCards(cards, false);
                seatModel.SeatView.ShowTotalPoint(totalPoint);
            }
        }

        private IEnumerator CaptureScreenShotCoroutine(float delay = 0f)
        {
            yield return new WaitForSeconds(delay);
            // Popups are hidden even when no capture follows because the local user has no seat.
            this.HideAllPoupsOnCapture();

            if (Model.Me != null)
            {
                this.View.HistoryView.CaptureScreenShot();
            }
        }

        /// <summary>
        /// Declude All Popups from View On Capture
        /// </summary>
        private void HideAllPoupsOnCapture()
        {
            // Closes every overlay that could cover the table, including the shared web view.
            this.View.RoomView.panJackpotContent.gameObject.SetActive(false);
            this.View.HistoryView.OnHide();
            this.View.EmoticonView.ForceHide();
            this.View.TableListView.Hide();
            this.View.LogView.Hide();
            com.kleberswf.lib.core.Singleton<DWUIWebView>.Instance.Hide();
        }

        #endregion
        #region GetterSetter

        public DominoKelilingSeatModel GetSeatByUserId(string userId)
        {
            // Delegates to the model. The result may be null for an unseated user.
            return this.Model.GetSeatByUserId(userId);
        }

        public DominoKelilingSeatModel GetSeatBySeatNo(int seatNo)
        {
            return this.Model.GetSeatBySeatNo(seatNo);
        }

        public void CaptureScreenShot(float delay = 0f)
        {
            MonoBehaviour.StartCoroutine(CaptureScreenShotCoroutine(delay));
        }

        public string GetColorName(string userId)
        {
            // Unseated users and seat numbers outside 0 to 7 fall back to "#000". For example,
            // user "abc" at seat 2 gives "<color=#0B8DFA>abc</color>".
            var seatModel = this.GetSeatByUserId(userId);
            var color = "#000";

            if (seatModel != null)
            {
                switch (seatModel.seatNo)
                {
                    case 0:
                        color = "#FA0B0B"; // red
                        break;
                    case 1:
                        color = "#0BFA21"; // green
                        break;
                    case 2:
                        color = "#0B8DFA"; // Blue
                        break;
                    case 3:
                        color = "#FAF30B"; // Yellow
                        break;
                    case 4:
                        color = "#FA8D0B"; // Orange
                        break;
                    case 5:
                        color = "#9051F9"; // Violet
                        break;
                    case 6:
                        color = "#F60BFA"; // Pink
                        break;
                    case 7:
                        color = "#6CA4B3"; // Gray
                        break;
                }
            }

            return "<color=" + color + ">" + userId + "</color>";
        }

        #endregion

        #region Request Function

        public void RequestExitToLobby()
        {
            // Repeated requests are ignored, and a lost connection blocks leaving this way. Both
            // flags stay set until CancelRequestExit runs.
            if (IsRequestExitToLobby)
                return;

            if (IsConnectionLost)
                return;

            IsRequestExitToLobby = true;
            IsExitToLobbyRunning = true;

            // Without a valid SmartFox controller the lobby scene is loaded locally. Otherwise the
            // network handles the move.
            var controller = (SmartFoxController)Network;
            if (controller == null || !controller.IsValid)
            {
                this.BackToScene("scene_lobby");
            }
            else
                this.Network.GoToLobby();
        }

        public void CancelRequestExit()
        {
            IsRequestExitToLobby = false;
            IsExitToLobbyRunning = false;
        }

        public void BackToScene(string nameScene)
        {
            // The scene loads only when the scene manager singleton exists, but the loading
            // overlay is cleared either way.
            if (com.kleberswf.lib.core.Singleton<DWSceneManager>.Instance != null)
            {
                DWSceneManager.LoadLevel(nameScene);
            }

            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();
        }

        public void RequestBuyJackpot()
        {
            // The flag sent is whether the jackpot amount is positive, so an amount of zero sends
            // false along with 0.
            var buyJpAmount = View.RoomView.GetCurrentJackpotAmount();
            this.Network.SendBuyJackpot(buyJpAmount > 0, buyJpAmount);
        }

        public void RequestSendChat(string message)
        {
            // Null or empty chat messages are dropped without contacting the server.
            if (!string.IsNullOrEmpty(message))
            {
                this.Network.SendChat(message);
            }
        }

        public void RequestSendEmoticon(string emo)
        {
            // Null or empty emoticon ids are dropped.
            if (!string.IsNullOrEmpty(emo))
            {
                this.Network.SendEmoticon(emo);
            }
        }

        #endregion
    }
}
