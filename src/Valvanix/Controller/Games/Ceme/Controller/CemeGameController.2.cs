/*
 * Runs one Ceme table scene, linking a network object that receives server events with a model and
 * view pair that holds seat state and draws it. Awake builds the model, the view and a network
 * object chosen by the connector's connection type. Start then tells that network it has joined
 * and starts a ping loop, so Awake must run first. Incoming events reach the Update, Show, Deal
 * and balance methods, which change seat models and refresh their seat views, while Request
 * methods and view notifications send user actions back through the network. Coroutines run on a
 * helper behaviour set up in InitTrans, and IsDealing, shared by the deal methods and
 * ShowCardsYield, holds card reveals back until a deal ends.
 */
using CodeLib;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using com.kleberswf.lib.core;
using Valvanix.Controller.Games.Ceme.Model;
using Valvanix.Controller.Games.Ceme.Network;
using Valvanix.Controller.Games.Ceme.View;
using Valvanix.Manager;
using Valvanix.View;
using Frameworks.Casino;
using SmartFox;
using Ralnerex.UI;

namespace Valvanix.Controller.Games.Ceme.Controller {
    /// <summary>
    /// Seat lookups go through Model, and each CemeSeatModel carries its own SeatView, so most
    /// handlers find the seat first and do nothing when the seat number or user id is not found.
    /// </summary>
    public class CemeGameController : UnityTransform, IBaseController {
        public CemeGameView View;
        public CemeGameModel Model;
        public CemeGameNetworkInterface Network;

        /// <summary>
        /// Narrows Network to the SFS2X implementation; it yields null for any other
        /// implementation, so callers must check the result before use.
        /// </summary>
        public CemeGameNetworkSFS2X NetworkSFS2X {
            get {
                if (Network is CemeGameNetworkSFS2X sfs2X) return sfs2X;
                return null;
            }
        }

        /// <summary>
        /// Set by each DealCards overload and cleared by the deal completion callback;
        /// ShowCardsYield polls it before revealing cards.
        /// </summary>
        public bool IsDealing { get; set; }
        /// <summary>
        /// When set, RequestExitToLobby returns without doing anything.
        /// </summary>
        public bool IsConnectionLost { get; set; }
        /// <summary>
        /// Guards RequestExitToLobby against repeat requests; in this class only CancelRequestExit
        /// clears it again.
        /// </summary>
        public bool IsRequestExitToLobby { get; set; }
        public bool IsExitToLobbyRunning { get; set; }

        public const string POOL_NAME = "Ceme";
        public const int MAX_PLAYER = 8;

        /// <summary>
        /// Event names matched in OnNotification; events outside this set still reach the table
        /// list view.
        /// </summary>
        public const string NOTIFY_BUY_JACKPOT_CLICKED = "buyjackpot@change";
        public const string NOTIFY_EMOTICON_DIALOG = "menu_Emoticon@click";
        public const string NOTIFY_LOG_CLICKED = "log@click";
        public const string NOTIFY_EMOTICON_SELECT = "sticker@click";
        public const string NOTIFY_JACKPOT_INFO = "jackPotInfo@click";

        /// <summary>
        /// Holds "landscape" or "portrait"; ApplyLayouts reads it to pick layout names, and only
        /// the Force coroutines change it.
        /// </summary>
        private string currentOrientation = "landscape";
        /// <summary>
        /// Player count last passed to ApplyLayouts, kept so an orientation switch can reapply the
        /// same layout set.
        /// </summary>
        private int maxPlayerLayouts;
        /// <summary>
        /// Handles to running orientation coroutines, kept so a repeated click can stop the earlier
        /// loop before starting a new one.
        /// </summary>
        private Coroutine coroutineForceVerticle = null;
        private Coroutine coroutineForceHorizontal = null;

        /// <summary>
        /// Model, view and network are built here, before Start uses Network.
        /// </summary>
        public override void Awake() {
            base.Awake();
            OnSceneLoaded();
        }

        public override void Start() {
            base.Start();
            // Relies on Network having been created by OnSceneLoaded during Awake.
            Network.Joined();
            // The ping loop lives on the helper behaviour and keeps running for as long as that
            // behaviour runs coroutines.
            MonoBehaviour.StartCoroutine(IntervalPing());
        }

        public override void OnDestroy() {
            base.OnDestroy();
            // Network is torn down through SmartFoxController's OnDestroy, so the cast requires
            // Network to be one.
            if (Network != null) ((SmartFoxController)Network).OnDestroy();
            // Pairs with StartExtendSession in OnSceneLoaded.
            UIManage.Instance.StoptExtendSession();
        }

        public override void InitTrans(Transform transform) {
            base.InitTrans(transform);
            // Coroutines are started on this component; one already attached is reused, so a
            // second call does not add a duplicate.
            MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
        }

        /// <summary>
        /// Handles button events from the views; the switch covers the known events, and then every
        /// event, matched or not, is forwarded to the table list view.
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
                    // The emoticon dialog opens only while its room button is interactable.
                    if (View.RoomView.btnEmoticon.interactable) View.EmoticonView.Show();
                    break;
                case NOTIFY_JACKPOT_INFO:
                    View.RoomView.ToggleJackpotContentActive();
                    break;
                case NOTIFY_EMOTICON_SELECT:
                    // The first payload item is the emoticon name; an empty name is dropped by
                    // RequestSendEmoticon.
                    RequestSendEmoticon(Convert.ToString(p_data[0]));
                    break;

            }
            View.TableListView.OnNotification(p_event, p_target, p_data);
        }

        public void OnSceneLoaded() {
            // Model and view are created before the network object, which is given this controller
            // and can reach both.
            Model = new CemeGameModel(this);
            View = new CemeGameView(this, transform);
            View.ClearView();
            AddChild(View);
            View.RoomView.StartPingSignal();
            UIManage.Instance.StartExtendSession();
            // The network implementation follows the connector's connection type; for any other
            // type Network stays null, an error dialog opens, and closing it requests a return to
            // the lobby.
            if (SmartfoxConnector.Instance.ConnectionType == SmartFox.SFSInterface.Sfs1X) {
                Network = new CemeGameNetworkSFS1X(this);
            }
            else if (SmartfoxConnector.Instance.ConnectionType == SmartFox.SFSInterface.Sfs2X) {
                Network = new CemeGameNetworkSFS2X(this);
            }
            else {
                DW.Error("Unsupported connection type!");
                UIManage.ShowMessageDialog("Error", "", UIMessageDialogActionStyle.Ok, cb => {
                    RequestExitToLobby();
                });
            }
        }

        public void ClearHand() {
            View.ClearHand();
        }

        public void ClearView() {
            View.ClearView();
        }

        public void ApplyLayouts(int maxPlayer) {
            // Layout names join the player count and an orientation suffix: 8 players in portrait
            // gives "8portrait", and in landscape just "8". Table layouts get that name, while the
            // general UI layout gets only "portrait" or "landscape".
            var suffix = currentOrientation == "portrait" ? "portrait" : String.Empty;
            var file = string.Format("{0}{1}", maxPlayer.ToString(), suffix);

            View.seatLayout.ApplyLayout(file);
            View.cardLayout.ApplyLayout(file);
            View.playerLayout.ApplyLayout(file);
            View.animChipLayout.ApplyLayout(file);
            View.chipStackLayout.ApplyLayout(file);
            View.totalPointLayout.ApplyLayout(file);
            View.dealerButtonLayout.ApplyLayout(file);

            // Stored so the orientation coroutines can call this again with the same count.
            maxPlayerLayouts = maxPlayer;

            var fileBasic = currentOrientation == "portrait" ? "portrait" : "landscape";
            View.UILayout.ApplyLayout(fileBasic);

            // Each seat's chip stack is refreshed once the new layouts are in place.
            foreach (var seatView in View.Seats) {
                seatView.refreshChipStack();
            }
        }

        public void OnChangeOrientationClicked() {
            // Toggles orientation: from portrait the landscape coroutine starts, otherwise the
            // portrait one starts, after stopping an earlier run of the same coroutine.
            if (currentOrientation == "portrait") {
                if (coroutineForceHorizontal != null) MonoBehaviour.StopCoroutine(coroutineForceHorizontal);
                coroutineForceHorizontal = MonoBehaviour.StartCoroutine(ForceHorizontal());
            } else {
                if (coroutineForceVerticle != null) MonoBehaviour.StopCoroutine(coroutineForceVerticle);
                coroutineForceVerticle = MonoBehaviour.StartCoroutine(ForceVerticle());
            }
        }

        IEnumerator ForceVerticle() {
            // In the Windows editor the layouts switch at once, without waiting for the screen.
            if (Application.platform == RuntimePlatform.WindowsEditor) {
                currentOrientation = "portrait";
                ApplyLayouts(maxPlayerLayouts);
                yield break;
            }

            // Portrait is requested again every 0.1 seconds until the screen reports it.
            while (Screen.orientation != ScreenOrientation.Portrait) {
                DW.Utils.ForceSceneOrientation(ScreenOrientation.Portrait);
                yield return new WaitForSeconds(0.1f);
                if (Application.platform == RuntimePlatform.WindowsEditor) break;
            }

            // Two frame ends pass after the rotation before the layouts apply; currentOrientation
            // changes only then, so ApplyLayouts picks the portrait names.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            currentOrientation = "portrait";
            ApplyLayouts(maxPlayerLayouts);
        }

        IEnumerator ForceHorizontal() {
            // In the Windows editor the layouts switch at once, without waiting for the screen.
            if (Application.platform == RuntimePlatform.WindowsEditor) {
                currentOrientation = "landscape";
                ApplyLayouts(maxPlayerLayouts);
                yield break;
            }

            // Landscape is requested again every 0.1 seconds until the screen reports it, then two
            // frame ends pass before the landscape layouts apply.
            while (Screen.orientation != ScreenOrientation.Landscape) {
                DW.Utils.ForceSceneOrientation(ScreenOrientation.Landscape);
                yield return new WaitForSeconds(0.1f);
                if (Application.platform == RuntimePlatform.WindowsEditor) break;
            }

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            currentOrientation = "landscape";
            ApplyLayouts(maxPlayerLayouts);
        }

        public void DealCards() {
            // Deals to every seat view; each dealt card is shown and marked as a dummy, and
            // IsDealing drops back to false in the completion callback.
            IsDealing = true;
            View.ShuffleView.DealCards(View.Seats, (player, card) => {
                card.gameObject.SetActive(true);
                card.IsDummy = true;
            }, () => IsDealing = false, 1f);
            DWSoundLoader.PlaySound("shuffle");
        }

        public void DealCards(List<int> seatNoList) {
            // Deals only to the listed seat numbers; numbers with no seat view are skipped, so the
            // list may hold unknown seats.
            List<CemeSeatView> playerViews = new List<CemeSeatView>();
            foreach (int seatNo in seatNoList) {
                CemeSeatView _seatView = View.GetSeatBySeatNo(seatNo);
                if (_seatView != null) {
                    playerViews.Add(_seatView);
                }
            }
            IsDealing = true;
            View.ShuffleView.DealCards(playerViews, (player, card) => {
                card.gameObject.SetActive(true);
                card.IsDummy = true;
            }, () => IsDealing = false, 1f);
            DWSoundLoader.PlaySound("shuffle");
        }

        public void DealCards(List<CemeSeatView> playerViews) {
            // Same deal as above, for a list of seat views that is already resolved.
            IsDealing = true;
            View.ShuffleView.DealCards(playerViews, (player, card) => {
                card.gameObject.SetActive(true);
                card.IsDummy = true;
            }, () => IsDealing = false, 1f);
            DWSoundLoader.PlaySound("shuffle");
        }

        public void DealCardsImmediately(int seatNo, List<DominoCard.DominoCardData> cards, bool isDummy = false) {
            // Shows cards without a deal animation and leaves IsDealing untouched; unknown seat
            // numbers are ignored.
            CemeSeatModel seatModel = Model.GetSeatBySeatNo(seatNo);
            if (seatModel != null) {
                seatModel.SeatView.ShowCards(cards, isDummy);
            }
        }

        /// <summary>
        /// Merespon User nimbrung
        /// </summary>
        public void Bet(string userId, int seatNo, double betAmount) {
            // Only the seat view shows the bet; the seat model's balance is not changed here.
            CemeSeatModel seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null) {
                seatModel.SeatView.ShowBet(betAmount);
            }
        }

        public void TakeSit(string userId, int seatNo, string avatar, double buyIn, double balance) {
            var seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null) {
                // Seat model fields are filled before the view is told, and the local-user extras
                // follow.
                seatModel.buyIn = buyIn;
                seatModel.userId = userId;
                seatModel.balance = balance;
                seatModel.SeatView.TakeSit(userId, balance, avatar);

                // Only when the local user sits: empty seat panels are hidden through
                // UpdateSeatVisible, and the emo and log buttons, the jackpot bar and the stand-up
                // button become available.
                if (userId == DWGlobal.Instance.UserId) {
                    UpdateSeatVisible();
                    View.RoomView.ShowEmoLogBtn();
                    View.RoomView.ShowBuyJackpotBar();
                    View.MenuView.btnStandUp.interactable = true;

                    // ShowBetView never opens the bet popup for a dealer, so auto last bet is
                    // switched off and hidden on a dealer seat.
                    if (seatModel.IsDealer) {
                        View.RoomView.togAutoLastBet.isOn = false;
                        View.RoomView.togAutoLastBet.gameObject.SetActive(false);
                    }
                    else {
                        View.RoomView.togAutoLastBet.gameObject.SetActive(true);
                    }
                }
            }
        }


        public void StandUp(string userId, int seatNo) {
            var seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null) {
                // The seat goes back to empty values before its view is updated.
                seatModel.buyIn = 0;
                seatModel.userId = string.Empty;
                seatModel.balance = 0;
                seatModel.SeatView.StandUp();

                // When the local user holds no seat, the freed seat shows its panel again so it
                // can be taken.
                CemeSeatModel meSeatModel = GetSeatByUserId(DWGlobal.Instance.UserId);
                if (meSeatModel == null) {
                    seatModel.SeatView.panSeatView.gameObject.SetActive(true);
                }

                // When the local user is the one leaving, all empty seat panels are restored and
                // the seated-only controls are hidden or disabled.
                if (userId == DWGlobal.Instance.UserId) {
                    UpdateSeatVisible();
                    View.RoomView.HideBuyJackpotBar();
                    View.MenuView.btnStandUp.interactable = false;
                    View.RoomView.HideEmoLogBtn();
                }
            }
        }

        /// <summary>
        /// Merespon perintah julahkan waktu habis
        /// </summary>
        public void ShowTimer(int timer) {
            View.RoomView.ShowTimer(timer);
        }

        /// <summary>
        /// Merespon Hilangkan perintah angka waktu
        /// </summary>
        public void HideTimer() {
            View.RoomView.HideTimer();
        }


        /// <summary>
        /// Merespon tampilkan winner atau loser
        /// </summary>
        public void ShowWinLose(int seatNo, double winLoseAmount, double feeAmount = 0, string logCard = "") {
            // A zero amount counts as a win. Wins log the amount, the fee in brackets when it is
            // above zero, and the card text; losses log the negated amount, so -2500 shows as
            // 2500.
            CemeSeatModel seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null) {
                if (winLoseAmount >= 0) {
                    seatModel.SeatView.ShowWinnner(winLoseAmount, feeAmount);
                    string feeString = feeAmount > 0 ? string.Format("<color=#FBFD43FF>({0})</color>", DW.Utils.ConvertToCurrencyWithoutFloating(feeAmount)) : "";
                    AddLog(string.Format("{0} {1} {2} {3} {4}", GetColorName(seatModel.userId), DWLocalizationManager.GetString("LOG_WIN"), DW.Utils.ConvertToCurrencyWithoutFloating(winLoseAmount), feeString, logCard));
                }
                else {
                    seatModel.SeatView.ShowLoser(winLoseAmount);
                    AddLog(string.Format("{0} {1} {2}", GetColorName(seatModel.userId), DWLocalizationManager.GetString("LOG_LOSE"), DW.Utils.ConvertToCurrencyWithoutFloating(-winLoseAmount)));
                }
            }
        }

        /// <summary>
        /// Merespon swtich kartu yang dimiliki
        /// </summary>
        public void ShowCards(int seatNo, int totalPoint, List<DominoCard.DominoCardData> cards) {
            // Runs as a coroutine so the reveal can wait for a running deal.
            MonoBehaviour.StartCoroutine(ShowCardsYield(seatNo, totalPoint, cards));
        }

        /// <summary>
        /// Merespon munculnya bet popup
        /// </summary>
        public void ShowBetView(float time) {
            // Only a seated non-dealer gets the bet popup; the room timer shows for everyone.
            var model = Model.Me;
            if (model != null && !model.IsDealer) {
                // With auto last bet on, DoLastBet is tried first and the popup is skipped when it
                // returns true; when it returns false, or the toggle is off, the popup and its
                // timer open.
                if (View.RoomView.togAutoLastBet.isOn && View.BetView.DoLastBet()) {
                }
                else {
                    View.BetView.Show();
                    View.BetView.ShowTimer(time);
                }
            }
            View.RoomView.ShowTimer(time);
        }

        /// <summary>
        /// perbahrui bet popup, kalo ada orang baru masuk juga
        /// </summary>
        public void UpdateBetView(string userId, int seatNo) {
            // Covers the local user sitting down during betting: the popup opens with the time
            // left read from the room timer text, and an empty text gives 0.
            if (userId == DWGlobal.Instance.UserId && seatNo != Model.dealerSeatNo && Model.IsBetting()) {
                var txt = View.RoomView.txtTimer.text;
                int time = string.IsNullOrEmpty(txt) ? 0 : Convert.ToInt32(txt);
                View.BetView.Show();
                View.BetView.ShowTimer(time);
            }

        }

        /// <summary>
        /// Menutup bet popup
        /// </summary>
        public void HideBetView() {
            View.BetView.Hide();
        }

        /// <summary>
        /// Munculkan panel kartu
        /// </summary>
        public void ShowCardView(float time) {
            var model = Model.Me;
            // The card panel opens only for a seated local user; the timer shows in any case.
            if (model != null) {
                View.CardView.Show();
            }
            View.RoomView.ShowTimer(time);
        }

        /// <summary>
        /// Menutup panel kartu
        /// </summary>
        public void HideCardView() {
            View.CardView.Hide();
        }

        /// <summary>
        /// Tampilkan chat
        /// </summary>
        public void ShowChatMessage(int seatNo, string message) {
            CemeSeatModel seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null) {
                seatModel.SeatView.ShowChat(message);
            }
        }

        /// <summary>
        /// Tampilkan stiker
        /// </summary>
        public void ShowEmoticon(int seatNo, string pack, string emo) {
            CemeSeatModel seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null) {
                seatModel.SeatView.ShowEmoticon(pack, emo);
            }
        }

        /// <summary>
        /// Tampilkan jackpot yang dibeli
        /// </summary>
        public void ShowBoughtJackpot(string userId, int seatNo, long amount, int totalPlayer) {
            // Only the local user's own purchase is shown.
            CemeSeatModel seatModel = Model.Me;
            if (seatModel != null) {
                if (seatModel.userId == userId) {
                    string txt;
                    // A dealer's total is shown split across the other players by integer
                    // division: amount 5000 with 6 players gives "1000 X 5". A non-dealer sees the
                    // raw amount.
                    if (seatModel.IsDealer) {
                        txt = string.Format("{0}: {1}", DWLocalizationManager.GetString("Buy_JP"), Convert.ToString(amount / (totalPlayer - 1)) + " X " + (totalPlayer - 1));
                    }
                    else {
                        txt = string.Format("{0}: {1}", DWLocalizationManager.GetString("Buy_JP"), amount);
                    }
                    View.RoomView.ShowBoughtJackpot(txt);
                }
            }
        }

        public void ShowJackpotWinner(string userid, int seatNo, double amount, int prizeType, string prizeName) {
            // prizeName is used as a localization key and shown on a new line under the user id.
            View.RoomView.ActiveJackpotReward(true, string.Format("{0}\n<color='#00FFFF'>{1}</color>", userid, DWLocalizationManager.GetString(prizeName)), DWUtils.ConvertToCurrencyWithoutFloating(amount));
        }

        public void HideJackpotWinner() {
            View.RoomView.ActiveJackpotReward(false, string.Empty, string.Empty);
        }

        public void MoveChipToDealer(int seatNo) {
            // The player's chip stack and bet amount are reset to zero before chips animate toward
            // the dealer's balance text; nothing happens unless both the dealer and the seat
            // exist.
            CemeSeatModel dealer = Model.Dealer;
            CemeSeatModel user = GetSeatBySeatNo(seatNo);
            if (dealer != null && user != null) {
                user.SeatView.chipStack.ChangeAmount(0, false);
                user.SeatView._refreshBetAmount = 0;
                user.SeatView.MoveChip(dealer.SeatView.txtBalance.transform, 100);
            }
        }

        public void MoveChipFromDealer(int seatNo) {
            // Mirror of MoveChipToDealer: the player's stack is cleared, and chips move from the
            // dealer to the player's balance text.
            CemeSeatModel dealer = Model.Dealer;
            CemeSeatModel user = GetSeatBySeatNo(seatNo);
            if (dealer != null && user != null) {
                user.SeatView.chipStack.ChangeAmount(0, false);
                user.SeatView._refreshBetAmount = 0;
                dealer.SeatView.MoveChip(user.SeatView.txtBalance.transform, 100);
            }
        }

        //===========================
        // BEGIN Handle button callback
        //===========================

        public void OnTutorialRequest() {
            // Language code "ko" is sent as "kr"; every other code passes through unchanged.
            string lang = DWLocalizationManager.GetCurrentLanguageCode();
            lang = (lang == "ko") ? "kr" : lang;
            string gameName = "ceme";
            // The format puts the language and a time value in the query and the game name in the
            // fragment; the time since level load changes between calls, so each link differs.
            string link = string.Format("{0}?lang={1}&t={3}#{2}", DWGlobal.Instance.ApplicationInfo.TutorialLink, lang, gameName, Time.timeSinceLevelLoad);
            DW.Utils.OpenWebView(link);
        }

        //===========================
        // END Handle button callback
        //===========================

        //===========================
        // BEGIN Handle update
        //===========================

        /// <summary>
        /// Memperbahrui timer
        /// </summary>
        public void UpdateTimer(float timer) {
            // Keeps the room timer and the bet popup timer in step.
            View.RoomView.ShowTimer(timer);
            View.BetView.ShowTimer(timer);
        }

        public void UpdateRoomInfo(string tableName, int maxPlayer, double minBuy, double maxBuy) {
            Model.tableName = tableName;
            Model.maxPlayer = maxPlayer;
            Model.minBuy = minBuy;
            Model.maxBuy = maxBuy;
        }

        public void UpdateRoomTitle(string title) {
            View.RoomView.txtRoomTitle.text = title;
        }

        public void UpdatePeriod(int period) {
            Model.period = period;
            // Label text is upper-cased before the number, so a label "Per" and period 12 give
            // "PER: 12".
            View.RoomView.txtGameNo.text = DWLocalizationManager.GetString("P_PER").ToUpperInvariant() + ": " + period;
        }

        public void UpdateDealer(int dealerSeatNo) {
            // UpdateBetView and UpdateWaitingMessage read this dealer seat number from the model.
            Model.dealerSeatNo = dealerSeatNo;
            View.RoomView.UpdateDealer(dealerSeatNo);
        }

        public void UpdateGamePlaying(bool isPlaying) {
            Model.isPlaying = isPlaying;
        }

        public void UpdateUserPlaying(string userId, bool isPlaying) {
            // Ignored for a user with no seat.
            CemeSeatModel seatModel = GetSeatByUserId(userId);
            if (seatModel != null) {
                seatModel.isPlaying = isPlaying;
            }
        }

        /// <summary>
        /// Memperbahrui pesan iklan, untuk kondisi waiting
        /// </summary>
        public void UpdateWaitingMessage(string waitingText) {
            // A dealerSeatNo of -1 means no dealer yet, the only case in which the waiting text
            // shows.
            if (Model.dealerSeatNo == -1) {
                View.RoomView.ShowWaitingText(waitingText);
            }
            else {
                View.RoomView.HideWaitingText();
            }
        }

        /// <summary>
        /// Memperbahrui balande diatas header
        /// </summary>
        public void UpdateUserInfo(string userId, double balance) {
            View.RoomView.txtUserId.text = userId;
            View.RoomView.txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(balance);
        }

        public void UpdateGlobalJackpot(double globalJackpot) {
            View.RoomView.txtGlobalJackpot.text = DW.Utils.ConvertToCurrencyWithoutFloating(globalJackpot);
        }

        public void UpdateJackpotPayouts(double[] payouts) {
            View.RoomView.UpdateJackpotPayouts(new List<double>(payouts));
        }

        /// <summary>
        /// Memperbahrui Runnig Text
        /// </summary>
        public void UpdateRunningText(string runningText) {
            // Empty or null text keeps the current running text.
            if (!string.IsNullOrEmpty(runningText)) {
                View.RunnigTextView.Value = runningText;
            }
        }

        /// <summary>
        /// Selesai permainan, reset userId playing dan gamePlaying
        /// </summary>
        public void UpdateFinish() {
            // Clears the game flag and each seat's playing flag together.
            Model.isPlaying = false;
            for (int i = 0; i < Model.Seats.Count; i++) {
                Model.Seats[i].isPlaying = false;
            }
        }

        /// <summary>
        /// Memperbahrui Last Bet
        /// </summary>
        public void UpdateLastBet(int betAmount) {
            View.BetView.UpdateLastBet(betAmount);
        }

        public void UpdateCards(int seatNo, List<DominoCard.DominoCardData> cards) {
            // The seat model always gets the cards; the card panel is refreshed only for the local
            // user's seat.
            CemeSeatModel seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null) {
                seatModel.UpdateCards(cards);
                if (seatModel.IsMe) {
                    View.CardView.UpdateCards(cards);
                }
            }
        }

        public void UpdateSeatVisible() {
            // While the local user holds no seat, only empty seats show their panel; once seated,
            // every panel is hidden.
            var seats = View.Seats;
            var isMeEmpty = Model.Me == null;

            for (int i = 0; i < seats.Count; i++) {
                if (isMeEmpty) {
                    seats[i].panSeatView.gameObject.SetActive(seats[i].SeatModel.IsEmpty);
                }
                else {
                    seats[i].panSeatView.gameObject.SetActive(false);
                }
            }
        }

        public void UpdateBalanceBySeatNo(int seatNo, double newBalance) {
            // The seat animates from its previous balance to the new one; for the local user the
            // global balance and header also animate, starting from the global value rather than
            // the seat's.
            CemeSeatModel seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null) {
                double lastBalance = seatModel.balance;
                seatModel.balance = newBalance;
                seatModel.SeatView.UpdateBalance(lastBalance, newBalance, false);
                if (seatModel.userId == DWGlobal.Instance.UserId) {
                    lastBalance = DWGlobal.Instance.Balance;
                    DWGlobal.Instance.Balance = newBalance;
                    View.RoomView.UpdateBalance(lastBalance, newBalance, false);
                }
            }
        }

        public void UpdateBalanceByUserId(string userId, double newBalance) {
            // Same as UpdateBalanceBySeatNo but found by user id; for the local user the buy-in is
            // also set to the new balance.
            CemeSeatModel seatModel = GetSeatByUserId(userId);
            if (seatModel != null) {
                double lastBalance = seatModel.balance;
                seatModel.balance = newBalance;
                seatModel.SeatView.UpdateBalance(lastBalance, newBalance, false);
                if (seatModel.userId == DWGlobal.Instance.UserId) {
                    lastBalance = DWGlobal.Instance.Balance;
                    DWGlobal.Instance.Balance = newBalance;
                    View.RoomView.UpdateBalance(lastBalance, newBalance, false);
                    Model.Me.buyIn = newBalance;
                }
            }
        }

        public void UpdateBalance(string userId, int seatNo, double newBalance) {
            // The seat update needs the seat to belong to userId; the local-user header update
            // runs even when the seat does not match or does not exist.
            CemeSeatModel seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null && seatModel.userId == userId) {
                var lastBalance = seatModel.balance;
                seatModel.balance = newBalance;
                seatModel.SeatView.UpdateBalance(lastBalance, newBalance, false);
            }
            if (userId == DWGlobal.Instance.UserId) {
                var lastBalance = DWGlobal.Instance.Balance;
                DWGlobal.Instance.Balance = newBalance;
                View.RoomView.UpdateBalance(lastBalance, newBalance, false);
                if (Model.Me != null) Model.Me.buyIn = newBalance;
            }
        }

        public void AddBalance(string userId, int seatNo, double addBalance) {
            // Adds to the seat's current balance, so 1000 plus 250 calls UpdateBalance with 1250;
            // nothing happens unless the seat belongs to userId.
            CemeSeatModel seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null && seatModel.userId == userId) {
                UpdateBalance(userId, seatNo, seatModel.balance + addBalance);
            }
        }

        public void AddLog(string logMessage) {
            View.LogView.AddGameLog(logMessage);
        }

        public void AddChat(string userId, string chatMessage) {
            // Chat lines start with the sender's name in its seat colour.
            View.LogView.AddChatLog(string.Format("{0}: {1}", GetColorName(userId), chatMessage));
        }

        public void AddStateLog(string logMessage) {
            // State messages are wrapped in a colour tag so they stand apart from game lines.
            View.LogView.AddGameLog(string.Format("<color=#FFCE00>{0}</color>", logMessage));
        }

        public void GetListRoom() {
            // Room lists are requested only over the SFS2X connection; other types do nothing.
            if (Network != null) {
                if (SmartfoxConnector.Instance.ConnectionType == SmartFox.SFSInterface.Sfs2X) {
                    (Network as CemeGameNetworkSFS2X).SendRequestListRoom();
                }
            }
        }

        public void ChangeRoom(int _tableId) {
            // A player in a running hand gets a notice instead of changing tables.
            if (Model.IsMePlaying) {
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok);
                return;
            }

            // The room change by id goes through the SFS2X network.
            CemeGameNetworkSFS2X network = (CemeGameNetworkSFS2X) Network;
            network.SendChangeRoomById(_tableId);
        }

        public void ClearAllSeatModels() {
            // Resets each seat's user, buy-in and balance and clears its view; null entries are
            // skipped.
            foreach (CemeSeatModel seatModel in Model.Seats) {
                if (seatModel != null) {
                    seatModel.buyIn = 0;
                    seatModel.userId = string.Empty;
                    seatModel.balance = 0;
                    seatModel.SeatView.ClearView();
                }
            }
        }

        IEnumerator IntervalPing(){
            // Pings at once, then every 60 seconds, with no exit condition; it ends only when its
            // host behaviour stops running coroutines.
            while (true){
                Network.Ping();
                yield return new WaitForSeconds(60f);
            }
        }

        IEnumerator ShowCardsYield(int seatNo, int totalPoint, List<DominoCard.DominoCardData> cards) {
            // Waits while a deal runs, for at most about 3 seconds of frame time, then reveals
            // anyway; at 60 frames per second that is roughly 180 frames.
            float timeOut = 3f;
            while (IsDealing && timeOut > 0){
                timeOut -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            var seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null){
                // Model cards, face-up seat cards and the total point are set together; an unknown
                // seat is skipped.
                seatModel.UpdateCards(cards);
                seatModel.SeatView.ShowCards(cards, false);
                seatModel.SeatView.ShowTotalPoint(totalPoint);
            }
        }

        #region Screenshot
        IEnumerator CaptureScreenShotCoroutine(float delay = 0) {
            yield return new WaitForSeconds(delay);
            // Popups are hidden after the delay even when no capture follows.
            HideAllPoupsOnCapture();
            if (Model.Me != null) { //only do if we are player
                View.HistoryView.CaptureScreenShot();
            }
        }

        void HideAllPoupsOnCapture() {
            // Closes the jackpot content, history, emoticon, table list, log and web view panels
            // so they stay out of the capture.
            View.RoomView.panJackpotContent.gameObject.SetActive(false);
            View.HistoryView.OnHide();
            View.EmoticonView.ForceHide();
            View.TableListView.Hide();
            View.LogView.Hide();
            Singleton<DWUIWebView>.Instance.Hide();
        }
        #endregion
        #region Extension methods
        public CemeSeatModel GetSeatByUserId(string userId) {
            // Thin wrappers over the model's seat lookups; callers here treat null as no such
            // seat.
            return Model.GetSeatByUserId(userId);
        }

        public CemeSeatModel GetSeatBySeatNo(int seatNo) {
            return Model.GetSeatBySeatNo(seatNo);
        }

        public void CaptureScreenShot(float delay = 0) {
            // Starts the delayed capture on the helper behaviour.
            MonoBehaviour.StartCoroutine(CaptureScreenShotCoroutine(delay));
        }

        public string GetColorName(string userId) {
            // Seats 0 to 7 each get their own colour, matching MAX_PLAYER; an unseated user or any
            // other seat number keeps the default "#000".
            CemeSeatModel seatModel = GetSeatByUserId(userId);
            string hex = "#000";
            if (seatModel != null) {
                switch (seatModel.seatNo) {
                    case 0:hex = "#FA0B0B";break;
                    case 1:hex = "#0BFA21";break;
                    case 2:hex = "#0B8DFA";break;
                    case 3:hex = "#FAF30B";break;
                    case 4:hex = "#FA8D0B";break;
                    case 5:hex = "#9051F9";break;
                    case 6:hex = "#F60BFA";break;
                    case 7:hex = "#6CA4B3";break;
                }
            }
            return "<color=" + hex +">" + userId + "</color>";
        }

        public void RequestExitToLobby() {
            // Repeated requests, and requests after the connection is lost, are ignored.
            if (IsRequestExitToLobby) return;
            if (IsConnectionLost) return;

            IsRequestExitToLobby = true;
            IsExitToLobbyRunning = true;
            // Without a valid network controller the scene changes to the lobby directly;
            // otherwise the network handles leaving.
            var controller = (SmartFoxController)Network;
            if (controller == null || !controller.IsValid) {
                BackToScene("scene_lobby");
            }
            else Network.GoToLobby();
        }

        public void CancelRequestExit() {
            // Clears both exit flags so a later RequestExitToLobby can run again.
            IsRequestExitToLobby = false;
            IsExitToLobbyRunning = false;
        }

        public void BackToScene(string nameScene){
            // The scene loads only when the scene manager singleton exists; the loading overlay
            // flag is cleared in both cases.
            if (Singleton<DWSceneManager>.Instance != null){
                DWSceneManager.LoadLevel(nameScene);
            }
            UIManage.IsLoadingModelVisible = false;
        }

        public void RequestBuyJackpot() {
            // The first argument tells the network whether an amount above zero was chosen, so an
            // amount of 0 sends false.
            int amount = View.RoomView.GetCurrentJackpotAmount();
            Network.SendBuyJackpot(amount > 0, amount);
        }

        public void RequestSendChat(string message) {
            // Empty or null text is not sent.
            if (!string.IsNullOrEmpty(message)) {
                Network.SendChat(message);
            }
        }

        public void RequestSendEmoticon(string emo) {
            // Empty or null names are not sent.
            if (!string.IsNullOrEmpty(emo)) {
                Network.SendEmoticon(emo);
            }
        }
        #endregion
    }
}
