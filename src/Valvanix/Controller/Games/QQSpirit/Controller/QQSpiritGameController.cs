/*
 * Connects a domino table game scene to its server and its UI. On Awake it builds the model and
 * the view, and it creates the network interface only when the connection type is Sfs2x. Start
 * then announces the join and begins a ping loop. Network handlers call the Update*, Deal*, Show*
 * and balance methods. These write state into the seat models held by Model and pass display
 * changes to the View's sub-views. Player actions arrive through OnNotification and the Request*
 * methods and go back out through Network. Timed work runs as coroutines on the MonoBehaviour
 * host, and flags such as IsDealing and the exit flags coordinate those coroutines and requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeLib;
using DG.Tweening;
using Valvanix.Controller.Games.QQSpirit.Model;
using Valvanix.Controller.Games.QQSpirit.Network;
using Valvanix.Controller.Games.QQSpirit.View;
using Valvanix.Manager;
using Frameworks.Casino;
using UnityEngine;
using UnityEngine.UI;
using Valvanix.View;
using SmartFox;
using com.kleberswf.lib.core;
using Ralnerex.UI;
using UnityEngine.Events;

namespace Valvanix.Controller.Games.QQSpirit.Controller
{

    /// <summary>
    /// Sits between server messages and the table UI. Seat lookups go through Model, and most
    /// seat-based methods do nothing when a seat number or user id resolves to no seat.
    /// </summary>
    public class QQSpiritGameController : UnityTransform, IBaseController
    {
        public const string POOL_NAME = "QQSpirit";
        /// <summary>
        /// ApplyLayouts compares against this count to choose the turn-dealer layout, and
        /// GetColorName has colors only for seats 0 to 7.
        /// </summary>
        public const int MAX_PLAYER = 8;

        public QQSpiritGameView View;
        public QQSpiritGameModel Model;
        public QQSpiritGameNetworkInterface Network;

        /// <summary>
        /// These keys are matched in OnNotification; every other key is only forwarded to
        /// TableListView.
        /// </summary>
        public const string NOTIFY_BUY_JACKPOT_CLICKED = "buyjackpot@change";
        public const string NOTIFY_EMOTICON_DIALOG = "menu_Emoticon@click";
        public const string NOTIFY_LOG_CLICKED = "log@click";
        public const string NOTIFY_EMOTICON_SELECT = "sticker@click";
        public const string NOTIFY_JACKPOT_INFO = "jackPotInfo@click";
        /// <summary>
        /// When false, an 8-player landscape table uses the "8landturndealer" layout key instead of
        /// "8".
        /// </summary>
        public bool fixedDealer = true;

        /// <summary>
        /// Returns null instead of throwing when Network is null or of another type, because the
        /// `is` test is false in both cases.
        /// </summary>
        public QQSpiritGameNetworkSFS2X NetworkSFS2X
        {
            get {
                if (Network is QQSpiritGameNetworkSFS2X)
                    return (QQSpiritGameNetworkSFS2X)Network;
                else return null;
            }
        }

        /// <summary>
        /// Set true when a deal starts and reset by the ShuffleView completion callback.
        /// ShowCardsYield waits on it for up to about 3 seconds.
        /// </summary>
        public bool IsDealing { get; set; }

        public bool IsConnectionLost { get; set; }

        /// <summary>
        /// RequestExitToLobby sets both flags together and CancelRequestExit clears both together.
        /// While IsRequestExitToLobby is set, further exit requests are ignored.
        /// </summary>
        public bool IsRequestExitToLobby { get; set; }
        public bool IsExitToLobbyRunning { get; set; }

        /// <summary>
        /// Only "portrait" and "landscape" are ever assigned. ApplyLayouts treats any value other
        /// than "portrait" as landscape.
        /// </summary>
        private string currentOrientation = "landscape";

        /// <summary>
        /// Each coroutine is kept so that a repeated toggle in the same direction can stop the
        /// earlier forcing loop before starting a new one.
        /// </summary>
        private Coroutine coroutineForceVerticle = null;
        private Coroutine coroutineForceHorizontal = null;

        /// <summary>
        /// Holds the player count from the last ApplyLayouts call, so an orientation switch can
        /// rebuild with the same count. It is 0 until ApplyLayouts first runs.
        /// </summary>
        private int maxPlayerLayouts;

        #region Override Methods
        /// <summary>
        /// Start calls Network.Joined, so it depends on the Network that OnSceneLoaded creates
        /// here.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            OnSceneLoaded();
        }

        public override void Start()
        {
            base.Start();
            // Joined is sent before the ping loop starts; the loop pings at once and then every 60
            // seconds.
            Network.Joined();
            MonoBehaviour.StartCoroutine(IntervalPing());
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // The network object is cast to SmartFoxController so its OnDestroy runs. This step is
            // skipped when no network was ever created.
            if (Network != null) ((SmartFoxController)Network).OnDestroy();
            UIManage.Instance.StoptExtendSession();
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            // Reuses an existing EmptyBehaviour or adds one. Every coroutine this controller
            // starts runs on that component.
            MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
        }

        /// <summary>
        /// Handles the UI event keys defined above. Whether or not a key matched, every event is
        /// also forwarded to TableListView so it can react to its own keys.
        /// </summary>
        public void OnNotification(string p_event, object p_target, params object[] p_data) {
            
            switch (p_event) {
                case NOTIFY_LOG_CLICKED:

                    View.LogView.Show();

                    break;

                case NOTIFY_BUY_JACKPOT_CLICKED:

                    RequestBuyJackpot();
                    
                    break;

                case NOTIFY_EMOTICON_DIALOG:

                    // The emoticon dialog opens only while the room's emoticon button is
                    // interactable.
                    if (View.RoomView.btnEmoticon.interactable) View.EmoticonView.Show();

                    break;

                case NOTIFY_EMOTICON_SELECT:
                    
                    // Reads the first data item, so this event must carry at least one.
                    // RequestSendEmoticon then drops null or empty results.
                    RequestSendEmoticon(System.Convert.ToString(p_data[0]));
                    
                    break;
                    
                case NOTIFY_JACKPOT_INFO:
                    
                    View.RoomView.ToggleJackpotContentActive();
                    break;
            }

            View.TableListView.OnNotification(p_event, p_target, p_data);
        }
        #endregion

        #region Logic Methods
        /// <summary>
        /// Order matters here. Model is created before View, and the view is cleared and attached
        /// as a child before ping signalling and session extension start. The network is chosen
        /// last. With any connection type other than Sfs2x, Network stays null and an error dialog
        /// opens whose Ok button requests a return to the lobby.
        /// </summary>
        public void OnSceneLoaded()
        {
            Model = new QQSpiritGameModel(this);
            View = new QQSpiritGameView(this, transform);
            View.ClearView();
            AddChild(View);

            View.RoomView.StartPingSignal();
            UIManage.Instance.StartExtendSession();

            if (Singleton<SmartfoxConnector>.Instance.ConnectionType == SFSInterface.Sfs2x)
            {
                Network = new QQSpiritGameNetworkSFS2X(this);
            }
            else
            {
                DW.Error("Unsupported connection type!");
                UIManage.ShowMessageDialog("Error", "", UIMessageDialogActionStyle.Ok, (cb) =>
                {
                    // With Network null, the cast in RequestExitToLobby yields null, so this call
                    // takes the direct BackToScene path.
                    RequestExitToLobby();
                });
            }
        }

        public void ClearHand() {
            View.ClearHand();
        }

        public void ClearView()
        {
            View.ClearView();
        }

        /// <summary>
        /// Builds one key from the player count, plus "portrait" when in portrait. For example, 6
        /// players give "6" in landscape and "6portrait" in portrait, and 8 players in landscape
        /// with fixedDealer false give "8landturndealer". The same key goes to all eight element
        /// layouts. UILayout instead receives "portrait" or "landscape". Chip stacks, the dealer
        /// marker and card dragging are refreshed last so they follow the moved elements.
        /// </summary>
        public void ApplyLayouts(int maxPlayer)
        {
            string layoutIdentifier = string.Empty;
            string orientationSens = (currentOrientation == "portrait") ? "portrait" : string.Empty;

            var key = string.Format("{0}{1}", maxPlayer.ToString(), orientationSens);
            if (maxPlayer == MAX_PLAYER && !fixedDealer && currentOrientation != "portrait")
            {
                key = "8landturndealer";
            }


            View.seatLayout.ApplyLayout(key);
            View.cardLayout.ApplyLayout(key);
            View.playerLayout.ApplyLayout(key);
            View.animChipLayout.ApplyLayout(key);
            View.chipStackLayout.ApplyLayout(key);
            View.totalPointLayout.ApplyLayout(key);
            View.dealerButtonLayout.ApplyLayout(key);
            View.discardLayout.ApplyLayout(key);

            // Stored so the orientation coroutines can call this method again with the same count.
            maxPlayerLayouts = maxPlayer;

            orientationSens = (currentOrientation == "portrait") ? "portrait" : "landscape";
            View.UILayout.ApplyLayout(orientationSens);


            // Chip stacks are refreshed only after the seat and chip layouts have moved.
            foreach (var item in View.Seats)
            {
                item.refreshChipStack();
            }

            // The dealer marker is redrawn from Model.dealerSeatNo so it lands on the re-laid
            // seat.
            View.RoomView.UpdateDealer(Model.dealerSeatNo);

            View.CardView.RefreshCardDrag();
        }

        //Call Function On Event Button
        public void OnChangeOrientationClicked()
        {
            // Switches to the opposite orientation. Only a pending coroutine of the same direction
            // is stopped, so a loop in the other direction is left to finish on its own.
            if (currentOrientation == "portrait")
            {
                if (coroutineForceHorizontal != null) MonoBehaviour.StopCoroutine(coroutineForceHorizontal);
                coroutineForceHorizontal = MonoBehaviour.StartCoroutine(ForceHorizontal());
            }
            else
            {
                if (coroutineForceVerticle != null) MonoBehaviour.StopCoroutine(coroutineForceVerticle);
                coroutineForceVerticle = MonoBehaviour.StartCoroutine(ForceVerticle());
            }
        }


        /// <summary>
        /// In the Windows editor the orientation switch is applied at once. Elsewhere, portrait is
        /// requested every 0.1 seconds until Screen.orientation reports Portrait. Two end-of-frame
        /// waits then pass before the state and layouts change.
        /// </summary>
        IEnumerator ForceVerticle()
        {
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                currentOrientation = "portrait";
                ApplyLayouts(maxPlayerLayouts);
                yield break;
            }
            while (Screen.orientation != ScreenOrientation.Portrait)
            {
                DW.Utils.ForceSceneOrientation(ScreenOrientation.Portrait);
                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // currentOrientation changes only after the device has reached portrait, so
            // ApplyLayouts builds the portrait keys.
            currentOrientation = "portrait";
            ApplyLayouts(maxPlayerLayouts);
        }

        /// <summary>
        /// Mirrors ForceVerticle, but loops until Screen.orientation equals
        /// ScreenOrientation.Landscape before switching the layouts back.
        /// </summary>
        IEnumerator ForceHorizontal()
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
            }
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            currentOrientation = "landscape";
            ApplyLayouts(maxPlayerLayouts);
        }
        #endregion

        // Call From Controller
        #region Card And Chip Methods
        public void DealCards()
        {
            // IsDealing is raised before the animation starts and lowered only by the completion
            // callback. Each dealt card is activated and marked as a dummy.
            IsDealing = true;
            View.ShuffleView.DealCards(View.Seats, (player, card) => {
                card.gameObject.SetActive(true);
                card.IsDummy = true;
            }, () => IsDealing = false);
            DWSoundLoader.PlaySound("shuffle");
        }

        /// <summary>
        /// Seat numbers with no seat view are skipped without error. The filtered views go to
        /// DealCardEmtySlots along with 1f and cardCount. An int second argument selects this
        /// overload and a float selects the delayed one further down: DealCards(list, 2) deals
        /// here, while DealCards(list, 2f) waits 2 seconds.
        /// </summary>
        public void DealCards(List<int> seatNoList, int cardCount)
        {
            List<QQSpiritSeatView> playerViews = new List<QQSpiritSeatView>();
            foreach (var seatNo in seatNoList)
            {
                var playerView = View.GetSeatBySeatNo(seatNo);
                if (playerView != null)
                {
                    playerViews.Add(playerView);
                }
            }
            IsDealing = true;
            View.ShuffleView.DealCardEmtySlots(playerViews, (player, card) => {
                card.gameObject.SetActive(true);
                card.IsDummy = true;
            }, () => IsDealing = false, 1f, cardCount);
            DWSoundLoader.PlaySound("shuffle");
        }

        /// <summary>
        /// Deals to views the caller has already resolved. The IsDealing handling and the dummy
        /// marking match the other overloads.
        /// </summary>
        public void DealCards(List<QQSpiritSeatView> playerViews)
        {
            IsDealing = true;
            View.ShuffleView.DealCards(playerViews, (player, card) => {
                card.gameObject.SetActive(true);
                card.IsDummy = true;
            }, () => IsDealing = false);
            DWSoundLoader.PlaySound("shuffle");
        }

        /// <summary>
        /// Shows the cards with no deal animation and leaves IsDealing unchanged. An unknown seat
        /// number is ignored.
        /// </summary>
        public void DealCardsImmediately(int seatNo, List<DominoCard.DominoCardData> cards, bool isDummy = false)
        {
            var player = Model.GetSeatBySeatNo(seatNo);
            if (player != null)
            {
                player.SeatView.ShowCards(cards, isDummy);
            }
        }

        /// <summary>
        /// Only the seat's bet display changes here; no balance or model field is touched.
        /// </summary>
        public void Bet(string userId, int seatNo, double betAmount)
        {
            var player = GetSeatBySeatNo(seatNo);
            if (player != null)
            {
                player.SeatView.ShowBet(betAmount);
            }
        }
        #endregion

        #region Timer, Buy, Take Sit, Stand Up, Win, Lose
        /// <summary>
        /// Writes buy-in, user id and balance into the seat model before updating the seat view.
        /// For the local user it also refreshes sit-down panels, emoticon and log buttons, the
        /// jackpot bar and Stand Up. It shows the auto-last-bet toggle only when this seat is not
        /// the dealer.
        /// </summary>
        public void TakeSit(string userId, int seatNo, string avatar, double buyIn, double balance)
        {
            var player = GetSeatBySeatNo(seatNo);
            if (player != null)
            {
                player.buyIn = buyIn;
                player.userId = userId;
                player.balance = balance;
                player.SeatView.TakeSit(userId, balance, avatar);
                if (userId == DWGlobal.Instance.UserId)
                {
                    UpdateSeatVisible();
                    View.RoomView.ShowEmoLogBtn();
                    View.RoomView.ShowBuyJackpotBar();
                    View.MenuView.btnStandUp.interactable = true;
                    if (player.IsDealer)
                    {
                        // Dealers never get the bet panel in ShowBetView, so the toggle is
                        // switched off as well as hidden.
                        View.RoomView.togAutoLastBet.isOn = false;
                        View.RoomView.togAutoLastBet.gameObject.SetActive(false);
                    }
                    else
                    {
                        View.RoomView.togAutoLastBet.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the seat model first, then resets the seat view.
        /// </summary>
        public void StandUp(string userId, int seatNo)
        {
            var player = GetSeatBySeatNo(seatNo);
            if (player != null)
            {
                player.buyIn = 0d;
                player.userId = string.Empty;
                player.balance = 0d;
                player.SeatView.StandUp();
                // This lookup runs after the seat's user id has been cleared. If the local user is
                // not found in any seat, the vacated seat shows its sit-down panel.
                var seaSeatMe = GetSeatByUserId(DWGlobal.Instance.UserId);
                if (seaSeatMe == null)
                {
                    player.SeatView.panSeatView.gameObject.SetActive(true);
                }
                // When the local user is the one leaving, the player-only controls go away with
                // them.
                if (userId == DWGlobal.Instance.UserId)
                {
                    UpdateSeatVisible();
                    View.RoomView.HideBuyJackpotBar();
                    View.MenuView.btnStandUp.interactable = false;
                    View.RoomView.HideEmoLogBtn();
                    View.RoomView.togAutoLastBet.gameObject.SetActive(false);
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
        /// Zero counts as a win. A loss is logged as a positive number: -500 is written as "500"
        /// after the LOG_LOSE text. The yellow fee part and logCard are added only to win lines,
        /// and the fee only when it is above zero.
        /// </summary>
        public void ShowWinLose(int seatNo, double winLoseAmount, double feeAmount = 0, string logCard = "")
        {
            var player = GetSeatBySeatNo(seatNo);
            if (player != null)
            {
                if (winLoseAmount >= 0)
                {
                    player.SeatView.ShowWinnner(winLoseAmount, feeAmount);
                    string fee = feeAmount > 0 ? string.Format("<color=#FBFD43FF>({0})</color>", DW.Utils.ConvertToCurrencyWithoutFloating(feeAmount)) : "";
                    AddLog(string.Format("{0} {1} {2} {3} {4}", GetColorName(player.userId), DWLocalizationManager.GetString("LOG_WIN"),
                        DW.Utils.ConvertToCurrencyWithoutFloating(winLoseAmount), fee , logCard));
                }
                else
                {
                    player.SeatView.ShowLoser(winLoseAmount);
                    AddLog(string.Format("{0} {1} {2}", GetColorName(player.userId), DWLocalizationManager.GetString("LOG_LOSE"),
                        DW.Utils.ConvertToCurrencyWithoutFloating(-winLoseAmount)));
                }
            }
        }
        #endregion

        #region Show View
		/// <summary>
		/// Runs through ShowCardsYield so the reveal can wait for an ongoing deal to finish.
		/// </summary>
		public void ShowCards(int seatNo, int totalPoint, List<DominoCard.DominoCardData> cards, bool isShowPoint = false)
		{
			MonoBehaviour.StartCoroutine(ShowCardsYield(seatNo, totalPoint, cards, isShowPoint));
        }


        /// <summary>
        /// For a seated non-dealer, when auto-last-bet is on and DoLastBet returns true, the bet
        /// panel stays closed. Otherwise the panel opens with its countdown. The room timer is
        /// shown for everyone, including spectators and the dealer.
        /// </summary>
        public void ShowBetView(float time)
        {
            var me = Model.Me;
            if (me != null && !me.IsDealer)
            {
                if (View.RoomView.togAutoLastBet.isOn && View.BetView.DoLastBet()) {

                }
                else {
                    View.BetView.Show();
                    View.BetView.ShowTimer(time);
                }
                
                
            }
            View.RoomView.ShowTimer(time);
        }

        public void UpdateBetView(string userId, int seatNo)
        {
            // Runs only while the local user is seated (MeSeatNo is not -1) and Model reports bet
            // time remaining.
            if (Model.MeSeatNo != -1 && Model.IsRemainBetTime()) 
                MonoBehaviour.StartCoroutine(ShowBetWaitForUpdateDealer(userId, seatNo));
        }

        /// <summary>
        /// Polls Model.IsBetting once a second. The counter rises before each wait, so the third
        /// failed check gives up, after about 2 seconds. The userId and seatNo parameters are not
        /// read.
        /// </summary>
        IEnumerator ShowBetWaitForUpdateDealer(string userId, int seatNo)
        {
            float timeOut = 0;
            while (!Model.IsBetting())
            {
                timeOut++;
                if (timeOut >= 3f) yield break;
                yield return new WaitForSeconds(1);
            }

            // The countdown is taken from the room timer text on screen; empty text becomes 0, and
            // "12" becomes 12.
            string timerText = View.RoomView.txtTimer.text;
            int timer = string.IsNullOrEmpty(timerText) ? 0 : Convert.ToInt32(timerText);

            var me = Model.Me;
            if (me != null && !me.IsDealer)
            {
                // With auto-last-bet on, the panel stays hidden but its timer is still set below.
                if (!View.RoomView.togAutoLastBet.isOn) View.BetView.Show();
            }
            View.BetView.ShowTimer(timer);
        }

        public void HideBetView()
        {
            View.BetView.Hide();
        }

        public void ShowCardView(float time)
        {
            // The card view opens only for a seated player, while the room timer shows for
            // everyone.
            var me = Model.Me;
            if (me != null)
            {
                View.CardView.Show(time);
            }
            View.RoomView.ShowTimer(time);
        }

        public void HideCardView()
        {
            View.CardView.Hide();
        }

        public void ShowChatMessage(int seatNo, string message)
        {
            var player = GetSeatBySeatNo(seatNo);
            if (player != null)
            {
                player.SeatView.ShowChat(message);
            }
        }

        public void ShowEmoticon(int seatNo, string pack, string emo)
        {
            var player = GetSeatBySeatNo(seatNo);
            if (player != null)
            {
                player.SeatView.ShowEmoticon(pack, emo);
            }
        }


        /// <summary>
        /// Only the local user's own purchase is displayed. A dealer's total is split across the
        /// other players with long integer division: amount 300 with totalPlayer 4 reads "100 X 3",
        /// and amount 310 reads "103 X 3".
        /// </summary>
        public void ShowBoughtJackpot(string userId, int seatNo, long amount, int totalPlayer)
        {
            var player = Model.Me; // only show purchases made by self

            if (player != null && player.userId == userId)
            {
                string text;
                if (player.IsDealer)
                {
                    text = string.Format("{0}: {1}", DWLocalizationManager.GetString("Buy_JP"), Convert.ToString(amount / (totalPlayer - 1)) + " X " + (totalPlayer - 1));
                }
                else
                {

                    text = string.Format("{0}: {1}", DWLocalizationManager.GetString("Buy_JP"), Convert.ToString(amount));
                }
                View.RoomView.ShowBoughtJackpot(text);
            }

        }

        public void ShowJackpotWinner (string userid,int seatNo , double amount, int prizeType, string prizeName) {

            // The name and the localized prize name go on two lines with the prize in cyan, and
            // the amount is formatted separately.
            View.RoomView.ActiveJackpotReward(true, string.Format("{0}\n<color='#00FFFF'>{1}</color>", userid, DWLocalizationManager.GetString( prizeName)), DWUtils.ConvertToCurrencyWithoutFloating(amount));

        }

        public void HideJackpotWinner () {

            View.RoomView.ActiveJackpotReward(false, string.Empty, string.Empty);
        }

        /// <summary>
        /// Needs both a dealer and this seat. The seat's chip stack and cached bet are zeroed
        /// first, then a chip animates from the seat to the dealer's balance text.
        /// </summary>
        public void MoveChipToDealer(int seatNo)
        {
            var dealer = Model.Dealer;
            var player = GetSeatBySeatNo(seatNo);

            if (dealer != null && player != null)
            { 
                player.SeatView.chipStack.ChangeAmount(0d, false);
                player.SeatView._refreshBetAmount = 0d;
                player.SeatView.MoveChip(dealer.SeatView.txtBalance.transform, 100);
            }
        }

        /// <summary>
        /// Animates in the opposite direction, from the dealer to this seat's balance text, but
        /// still clears this seat's stack and cached bet first.
        /// </summary>
        public void MoveChipFromDealer(int seatNo)
        {
            var dealer = Model.Dealer;
            var player = GetSeatBySeatNo(seatNo);
            if (dealer != null && player != null)
            {
                player.SeatView.chipStack.ChangeAmount(0d, false);
                player.SeatView._refreshBetAmount = 0d;
                dealer.SeatView.MoveChip(player.SeatView.txtBalance.transform, 100);
            }
        }
        #endregion

        #region Update View
        public void OnTutorialRequest()
        {
            string currentLanguage = DWLocalizationManager.GetCurrentLanguageCode();
            // The language code "ko" is sent as "kr"; every other code passes through unchanged.
            currentLanguage = currentLanguage == "ko" ? "kr" : currentLanguage;
            string gameNamespace = "spirit";  
            // The placeholders are out of order on purpose: {3} is the level time in the query and
            // {2} is the game name in the fragment. For example, this gives
            // link?lang=kr&t=12.5#spirit, where the time value makes each opened URL differ.
            string targetUrl = string.Format("{0}?lang={1}&t={3}#{2}", DWGlobal.Instance.ApplicationInfo.TutorialLink, currentLanguage, gameNamespace, Time.timeSinceLevelLoad);
            DW.Utils.OpenWebView(targetUrl);
        }

        public void UpdateTimer(float timer)
        {
            View.RoomView.ShowTimer(timer);
            View.BetView.ShowTimer(timer);
        }

        /// <summary>
        /// Only stores the values in Model; nothing on screen is refreshed here.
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
            // Shown as the upper-cased localized label, then ": " and the number.
            View.RoomView.txtGameNo.text = DWLocalizationManager.GetString("P_PER").ToUpperInvariant() + ": " + period;
        }

        /// <summary>
        /// Stores the dealer seat and moves the marker. The auto-last-bet toggle is visible only to
        /// a seated non-dealer. The new dealer's chip stack is zeroed.
        /// </summary>
        public void UpdateDealer(int dealerSeatNo)
        {
            Model.dealerSeatNo = dealerSeatNo;
            View.RoomView.UpdateDealer(dealerSeatNo);
            if (Model.Me == null || Model.Me.IsDealer)
                View.RoomView.togAutoLastBet.gameObject.SetActive(false);
            else
                View.RoomView.togAutoLastBet.gameObject.SetActive(true);

            var dealer = GetSeatBySeatNo(dealerSeatNo);
            // The chipStack test uses Unity's object truth check, so a missing or destroyed
            // component is skipped.
            if (dealer != null && dealer.SeatView != null && dealer.SeatView.chipStack)
            {
                dealer.SeatView.chipStack.ChangeAmount(0d, false);
            }
        }

        public void UpdateGamePlaying(bool isPlaying)
        {
            Model.isPlaying = isPlaying;
        }

        public void UpdateUserPlaying(string userId, bool isPlaying)
        {
            var player = GetSeatByUserId(userId);
            if (player != null)
            {
                player.isPlaying = isPlaying;
            }
        }

        public void UpdateWaitingMessage(string waitingText)
        {
            // Waiting text is shown only while no dealer is set (-1); once a dealer exists it is
            // hidden.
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
            // Writes only the room header text; the seat models and DWGlobal.Instance.Balance are
            // unchanged.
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

        public void UpdateRunningText(string runningText)
        {
            // Null or empty text leaves the previous running text in place.
            if (!string.IsNullOrEmpty(runningText))
            {
                View.RunnigTextView.Value = runningText;
            }
        }

        /// <summary>
        /// Clears the playing flag for the game and for each seat model.
        /// </summary>
        public void UpdateFinish()
        {
            Model.isPlaying = false;
            for (int i = 0; i < Model.Seats.Count; i++)
            {
                Model.Seats[i].isPlaying = false;
            }
        }

        public void UpdateLastBet(int betAmount)
        {
            View.BetView.UpdateLastBet(betAmount);
        }

        /// <summary>
        /// The seat model always gets the cards, but the card view is updated only for the local
        /// user's seat.
        /// </summary>
        public void UpdateCards(int seatNo, List<DominoCard.DominoCardData> cards)
        {
            var player = GetSeatBySeatNo(seatNo);
            if (player != null)
            {
                player.UpdateCards(cards);
                if (player.IsMe)
                {
                    View.CardView.UpdateCards(cards);
                }
            }
        }
        #endregion

        #region UpdateBalance
        /// <summary>
        /// A spectator sees sit-down panels on empty seats only. Once the local user is seated,
        /// every sit-down panel is hidden.
        /// </summary>
        public void UpdateSeatVisible()
        {
            var seats = View.Seats;
            var meIdle = Model.Me == null;
            for (int i = 0; i < seats.Count; i++)
            {
                if (meIdle)
                {
                    seats[i].panSeatView.gameObject.SetActive(seats[i].SeatModel.IsEmpty);
                }
                else
                {
                    seats[i].panSeatView.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Animates the seat from its old to its new balance. For the local user it also updates
        /// the global balance and the header. Unlike the user-id variant, this one does not touch
        /// Model.Me.buyIn.
        /// </summary>
        public void UpdateBalanceBySeatNo(int seatNo, double newBalance)
        {
            var player = GetSeatBySeatNo(seatNo);
            if (player != null)
            {
                double oldBalance = player.balance;
                player.balance = newBalance;
                player.SeatView.UpdateBalance(oldBalance, newBalance);
                if (player.userId == DWGlobal.Instance.UserId)
                {
                    oldBalance = DWGlobal.Instance.Balance;
                    DWGlobal.Instance.Balance = newBalance;
                    View.RoomView.UpdateBalance(oldBalance, newBalance);
                }
            }
        }

        /// <summary>
        /// Same as the seat-number variant, but it also copies the new balance into Model.Me.buyIn
        /// for the local user.
        /// </summary>
        public void UpdateBalanceByUserId(string userId, double newBalance)
        {
            var player = GetSeatByUserId(userId);
            if (player != null)
            {
                double oldBalance = player.balance;
                player.balance = newBalance;
                player.SeatView.UpdateBalance(oldBalance, newBalance);
                if (player.userId == DWGlobal.Instance.UserId)
                {
                    oldBalance = DWGlobal.Instance.Balance;
                    DWGlobal.Instance.Balance = newBalance;
                    View.RoomView.UpdateBalance(oldBalance, newBalance);
                    Model.Me.buyIn = newBalance;
                }
            }
        }

        /// <summary>
        /// The seat is updated only if its occupant matches userId, so a stale seat number cannot
        /// overwrite another player. The local user's global balance and header are updated even
        /// when the seat check fails.
        /// </summary>
        public void UpdateBalance(string userId, int seatNo, double newBalance)
        {
            var player = GetSeatBySeatNo(seatNo);
            double oldBalance = 0d;
            if (player != null && player.userId == userId)
            {
                oldBalance = player.balance;
                player.balance = newBalance;
                player.SeatView.UpdateBalance(oldBalance, newBalance);
            }
            if (userId == DWGlobal.Instance.UserId)
            {
                oldBalance = DWGlobal.Instance.Balance;
                DWGlobal.Instance.Balance = newBalance;
                View.RoomView.UpdateBalance(oldBalance, newBalance);
                if (Model.Me != null) Model.Me.buyIn = newBalance;
            }
        }

        /// <summary>
        /// Applies a change on top of the seat's stored balance; for example, 1000 plus 250 calls
        /// UpdateBalance with 1250. Nothing happens unless the seat's occupant matches userId.
        /// </summary>
        public void AddBalance(string userId, int seatNo, double addBalance)
        {
            var player = GetSeatBySeatNo(seatNo);
            if (player != null && player.userId == userId)
            {
                UpdateBalance(userId, seatNo, player.balance + addBalance);
            }
        }

        public void AddLog(string logMessage)
        {
            View.LogView.AddGameLog(logMessage);
        }

        public void AddChat(string userId, string chatMessage)
        {
            // Chat lines are prefixed with the sender's seat-colored name from GetColorName.
            View.LogView.AddChatLog(string.Format("{0}: {1}", GetColorName(userId), chatMessage));
        }

        public void AddStateLog(string logMessage)
        {
            // State messages go to the game log wrapped in a yellow color tag.
            View.LogView.AddGameLog(string.Format("<color=#FFCE00>{0}</color>", logMessage));
        }
        #endregion

        #region Control
        public void GetListRoom()
        {
            // Requested only when a network exists and the connection type is Sfs2x.
            if (Network != null && Singleton<SmartfoxConnector>.Instance.ConnectionType == SFSInterface.Sfs2x)
            {
                ((QQSpiritGameNetworkSFS2X)Network).SendRequestListRoom();
            }
        }

        public void ChangeRoom(int _tableId)
        {
            // A room change is refused with a dialog while the local user is playing a hand.
            if (Model.IsMePlaying)
            {
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok);
            }
            else
            {
                var transaction = (QQSpiritGameNetworkSFS2X)Network;
                transaction.SendChangeRoomById(_tableId);
            }
        }

        /// <summary>
        /// Resets every seat's model fields and view; null entries in Model.Seats are skipped.
        /// </summary>
        public void ClearAllSeatModels()
        {
            foreach (var player in Model.Seats)
            {
                if (player != null)
                {
                    player.buyIn = 0d;
                    player.userId = string.Empty;
                    player.balance = 0d;
                    player.SeatView.ClearView();
                }
            }
        }

        /// <summary>
        /// The seat model always receives the cards. For the local user, the card view also gets
        /// the cards, the double option and the first-card slots.
        /// </summary>
        public void DealFirstHole(int seatNo, List<DominoCard.DominoCardData> cards, bool canDouble = false)
        {
            var tmp = GetSeatBySeatNo(seatNo);
            if (tmp != null)
            {
                tmp.UpdateCards(cards);

                if (tmp.IsMe) {
                    View.CardView.UpdateCards(cards);
                    View.CardView.ShowDouble(canDouble);
                    View.CardView.UpdateFirstCards(cards);
                }
                    
            }
        }

        /// <summary>
        /// Same flow as DealFirstHole, but it fills the second-card slots.
        /// </summary>
        public void DealSecondtHole(int seatNo, List<DominoCard.DominoCardData> cards, bool canDouble = false) {
            var tmp = GetSeatBySeatNo(seatNo);
            if (tmp != null)
            {
                tmp.UpdateCards(cards);

                if (tmp.IsMe) {
                    View.CardView.UpdateCards(cards);
                    View.CardView.ShowDouble(canDouble);
                    View.CardView.UpdateSecondCards(cards);
                }
                    
            }
        }

        /// <summary>
        /// Same as DealSecondtHole: swapped cards also land in the second-card slots.
        /// </summary>
        public void DealSwapHole(int seatNo, List<DominoCard.DominoCardData> cards, bool canDouble = false) {

            var tmp = GetSeatBySeatNo(seatNo);
            if (tmp != null)
            {
                tmp.UpdateCards(cards);

                if (tmp.IsMe) {
                    View.CardView.UpdateCards(cards);
                    View.CardView.ShowDouble(canDouble);
                    View.CardView.UpdateSecondCards(cards);
                }
                    
            }
        }

        /// <summary>
        /// Plays the drop animation on the seat for timeAnim seconds; an unknown seat is ignored.
        /// </summary>
        public void PlayerDropCard(int seatNo, List<DominoCard.DominoCardData> cards, float timeAnim) {
            var tmp = GetSeatBySeatNo(seatNo);
            if (tmp != null) {
                tmp.SeatView.PlayerDropCard(cards,timeAnim);
            }
        }

        public void DealCards(List<int> seatNoList, float delaytime)
        {
            // Bet time is zeroed at once, while the deal itself starts only after delaytime
            // seconds.
            Model.remainBetTime = 0;
            MonoBehaviour.StartCoroutine(IEDealCards(seatNoList, delaytime));
        }

        /// <summary>
        /// IsDealing is raised only after the delay, so a ShowCardsYield started during the delay
        /// does not wait for this deal. The 0 passed to DealCardEmtySlots takes the place of
        /// cardCount in the int overload.
        /// </summary>
        IEnumerator IEDealCards(List<int> seatNoList, float delaytime)
        {
            yield return new WaitForSeconds(delaytime);

            List<QQSpiritSeatView> playerViews = new List<QQSpiritSeatView>();
            foreach (var seatNo in seatNoList)
            {
                var playerView = View.GetSeatBySeatNo(seatNo);
                if (playerView != null)
                {
                    playerViews.Add(playerView);
                }
            }
            IsDealing = true;
            View.ShuffleView.DealCardEmtySlots(playerViews, (player, card) => {
                card.gameObject.SetActive(true);
                card.IsDummy = true;
            }, () => IsDealing = false, 1f, 0);
            DWSoundLoader.PlaySound("shuffle");
        }

        /// <summary>
        /// Hides the action status panel on each seat.
        /// </summary>
        public void ClearAllStatusSeatView()
        {
            foreach (var player in Model.Seats)
            {
                if (player != null)
                {
                    player.SeatView.SetPanActionStatus(false, string.Empty);
                }
            }
        }
        #endregion

        #region Network
        /// <summary>
        /// Pings at once and then every 60 seconds, for as long as the host behaviour keeps the
        /// coroutine running.
        /// </summary>
        IEnumerator IntervalPing()
        {
            while (true)
            {
                Network.Ping();
                yield return new WaitForSeconds(60f);
            }
        }
        #endregion

        #region Coroutine
        /// <summary>
        /// Waits while IsDealing is set, for at most about 3 seconds of frame time. It then updates
        /// the seat model and shows the cards anyway, and shows the point total only when asked.
        /// </summary>
        IEnumerator ShowCardsYield(int seatNo, int totalPoint,List<DominoCard.DominoCardData> cards, bool isShowPoint = false)
        {
			float timeOut = 3f;
			while (IsDealing && timeOut > 0)
			{
				timeOut -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
			}
            var seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null)
			{
                seatModel.UpdateCards(cards);
				seatModel.SeatView.ShowCards(cards);
				if (isShowPoint) seatModel.SeatView.ShowTotalPoint(totalPoint);
			}
        }

        /// <summary>
        /// After the delay, popups are always hidden, but the screenshot is taken only when the
        /// local user has a seat.
        /// </summary>
        IEnumerator CaptureScreenShotCoroutine(float delay = 0f)
        {
            yield return new WaitForSeconds(delay);
            HideAllPoupsOnCapture();
            if (Model.Me != null)
            {
                View.HistoryView.CaptureScreenShot();
            }
        }

        /// <summary>
        /// Closes the jackpot panel, history, emoticons, table list, log and web view so none of
        /// them appear in the capture.
        /// </summary>
        private void HideAllPoupsOnCapture()
        {
            View.RoomView.panJackpotContent.gameObject.SetActive(false);
            View.HistoryView.OnHide();
            View.EmoticonView.ForceHide();
            View.TableListView.Hide();
            View.LogView.Hide();
            Singleton<DWUIWebView>.Instance.Hide();
        }
        #endregion

        #region GetPlayer
        public QQSpiritSeatModel GetSeatByUserId(string userId)
        {
           return Model.GetSeatByUserId(userId);
        }

        public QQSpiritSeatModel GetSeatBySeatNo(int seatNo)
        {
            return Model.GetSeatBySeatNo(seatNo);
        }
        #endregion

        #region Public utilities
        public void CaptureScreenShot(float delay = 0f)
        {
            MonoBehaviour.StartCoroutine(CaptureScreenShotCoroutine(delay));
        }

        /// <summary>
        /// Colors a user id by seat number 0 to 7. For example, user "abc" in seat 2 becomes
        /// "&lt;color=#0B8DFA&gt;abc&lt;/color&gt;". An unseated user, or any other seat number,
        /// gets "#000".
        /// </summary>
        public string GetColorName(string userId)
        {
            var player = GetSeatByUserId(userId);
            string color = "#000";
            if (player != null)
            {
                switch (player.seatNo)
                {
                    case 0:
                        color = "#FA0B0B";
                        break;
                    case 1:
                        color = "#0BFA21";
                        break;
                    case 2:
                        color = "#0B8DFA";
                        break;
                    case 3:
                        color = "#FAF30B";
                        break;
                    case 4:
                        color = "#FA8D0B";
                        break;
                    case 5:
                        color = "#9051F9";
                        break;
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
        /// Ignored while an exit is already requested or the connection is lost. With a null or
        /// invalid network, the lobby scene loads directly; otherwise the server is asked to move
        /// the user. CancelRequestExit resets both flags so a later request can proceed.
        /// </summary>
        public void RequestExitToLobby()
        {
            if (IsRequestExitToLobby) return;
            if (IsConnectionLost) return;

            IsRequestExitToLobby = true;
            IsExitToLobbyRunning = true;
            var sfs2xNetwork = (QQSpiritGameNetworkSFS2X)Network;
            if (sfs2xNetwork == null || !sfs2xNetwork.IsValid)
            {
                BackToScene("scene_lobby");
            }else
            Network.GoToLobby();
        }

        public void CancelRequestExit() {

            IsRequestExitToLobby = false;
            IsExitToLobbyRunning = false;
        }

        /// <summary>
        /// The scene loads only if the scene manager singleton exists, but the loading flag is
        /// cleared either way.
        /// </summary>
        public void BackToScene(string nameScene)
        {
            if (Singleton<DWSceneManager>.Instance != null)
            {
                DWSceneManager.LoadLevel(nameScene);
            }
            UIManage.IsLoadingModelVisible = false;
        }

        #endregion

        #region Requests
        public void RequestBuyJackpot()
        {
            // The flag is true only for a positive amount: 0 sends SendBuyJackpot(false, 0), and
            // 500 sends SendBuyJackpot(true, 500).
            int amount = View.RoomView.GetCurrentJackpotAmount();
            Network.SendBuyJackpot(amount > 0, amount);
        }

        public void RequestSendChat(string message)
        {
            // Null or empty chat is dropped without any request.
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
