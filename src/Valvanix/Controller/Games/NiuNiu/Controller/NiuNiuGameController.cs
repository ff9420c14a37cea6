/*
 * Coordinates a NiuNiu table. It builds the model, the view tree and an SFS2X network object, and
 * the network object feeds server events into the Update*, seat, balance and card methods. Each of
 * those methods writes the model first, then refreshes the matching seat or room view, and for the
 * local user (IsMe) also changes the menu, bet and jackpot widgets. Awake must run before Start,
 * because Start calls Network.Joined and begins a 60-second ping loop. Coroutines run on an
 * EmptyBehaviour that InitTrans finds or adds, and the exit flags make lobby requests happen at
 * most once until they are cancelled.
 */
using SmartFox;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Ralnerex.UI;
using Valvanix.Controller.Games.NiuNiu.Model;
using Valvanix.Controller.Games.NiuNiu.Network;
using Valvanix.Controller.Games.NiuNiu.View;
using Valvanix.View;
using Valvanix.Manager;
using com.kleberswf.lib.core;
using static Frameworks.Casino.STCard;
using Frameworks;

namespace Valvanix.Controller.Games.NiuNiu.Controller
{
    public class NiuNiuGameController : CodeLib.UnityTransform, CodeLib.IBaseController
    {
        #region Proof of Concept

        public bool IsDealing { get; set; }
        public bool IsConnectionLost { get; set; }

        /// <summary>
        /// Picks the canvas match axis from the aspect ratio. With a 720x1280 reference (0.5625) on
        /// a 1080x2400 screen (0.45), the screen is narrower, so the canvas matches width (0); on a
        /// wider screen it matches height (1).
        /// </summary>
        public void UpdateScaler()
        {
            var canvasScaler = transform.GetComponent<CanvasScaler>();
            Vector2 res = canvasScaler.referenceResolution;
            float currentAspect = (float)Screen.width / Screen.height;
            float referenceAspect = (float)res.x / res.y;
            canvasScaler.matchWidthOrHeight = currentAspect >= referenceAspect ? 1 : 0;

            // Forces a canvas rebuild so the new match value takes effect on layout right away,
            // not at the next canvas update.
            Canvas.ForceUpdateCanvases();
        }

        public override void Awake()
        {
            base.Awake();

            UpdateScaler();

            // init model
            Model = new NiuNiuGameModel(this);

            // init view
            View = new NiuNiuGameView(this, this.transform);
            // The view is cleared right after it is attached, so the table starts with no leftover
            // seats, cards or bets before the network sends state.
            AddChild(View);
            View.ClearView();
            View.RoomView.StartPingSignal();

            UIManage.Instance.StartExtendSession();
            DWGlobal.Instance.LobbyGameId = (int)DWGlobal.Scene.Dewasaraya;

            // Only SFS2X connections get a network object. On any other type, an error dialog
            // sends the user back to the lobby, and the orientation coroutine is never started.
            if (SmartfoxConnector.Instance.ConnectionType == SFSInterface.SFS2X)
            {
                Network = new NiuNiuGameNetwork(this);
            }
            else
            {
                DW.Error("Unsupported connection type!");

                UIManage.ShowMessageDialog("Error", "", UIMessageDialogActionStyle.Ok, (cb) =>
                {
                    RequestExitToLobby();
                });

                return;
            }

            // Runs on the EmptyBehaviour that InitTrans attached, because this class starts
            // coroutines through that component.
            MonoBehaviour.StartCoroutine(ForceVerticle());
        }

        private IEnumerator ForceVerticle()
        {
            // Requests portrait every 0.1 seconds until the screen reports it, then recomputes the
            // scaler for the new aspect ratio.
            while (Screen.orientation != ScreenOrientation.Portrait)
            {
                DW.Utils.ForceSceneOrientation(ScreenOrientation.Portrait);
                yield return new WaitForSeconds(0.1f);
            }
            UpdateScaler();
            // Waits three frames so layout can settle after the rotation before the dealer button
            // is placed for the current dealer seat.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            View.RoomView.UpdateDealerButton(Model.dealerSeatNo);
        }

        public override void Start()
        {
            base.Start();

            Network.Joined();

            // Pings every 60 seconds in a loop with no exit condition; it ends only when the
            // component that runs the coroutine stops.
            MonoBehaviour.StartCoroutine(IntervalPing());
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // The null-conditional guards the path where Awake returned without creating a network
            // object.
            Network?.OnDestroy();

            UIManage.Instance.StoptExtendSession();
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            // Reuses an existing EmptyBehaviour if there is one, so repeated calls don't stack
            // components.
            MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
        }

        public const string NOTIFY_BUY_JACKPOT_CLICKED = "buyjackpot@click";
        public void OnNotification(string eventName, object target, params object[] data)
        {
            switch (eventName)
            {
                // Only the buy-jackpot event is handled here. Every event, handled or not, is
                // still passed on to the table list view below.
                case NOTIFY_BUY_JACKPOT_CLICKED:
                    RequestBuyJackpot();
                    break;
            }


            View.TableListView.OnNotification(eventName, target, data);
        }

        #endregion
        public const string POOL_NAME = "NiuNiu";

        // all views that belong to this controller
        public NiuNiuGameView View = null;
        public NiuNiuGameModel Model = null;
        public NiuNiuGameNetwork Network = null;

        public void ClearView()
        {
            Model.ClearView();
            View.ClearView();
        }

        public void ClearHand()
        {
            Model.ClearHand();
            View.ClearHand();
        }

        public void ApplyLayout(int layoutId)
        {
        }

        /// <summary>
        /// Stores the limits that bet validation reads from the model, then refreshes the room
        /// header, user id and limit labels.
        /// </summary>
        public void UpdateRoomInfo(string roomName, double minBet, double maxBet, double minPlayerBalance, double minDealerBalance)
        {
            Model.roomName = roomName;

            Model.minBet = minBet;
            Model.maxBet = maxBet;
            Model.minPlayerBalance = minPlayerBalance;
            Model.minDealerBalance = minDealerBalance;

            View.RoomView.UpdateRoomName(roomName);
            View.RoomView.UpdateUserId(DWGlobal.Instance.UserId);
            View.RoomView.UpdateMinMaxBet(minBet, maxBet, minPlayerBalance, minDealerBalance);
        }

        public void UpdateDealerSeatNo(int dealerSeatNo)
        {
            Model.dealerSeatNo = dealerSeatNo;
            View.RoomView.UpdateDealerButton(dealerSeatNo);
        }

        public void UpdateMaxPlayer(int maxPlayer)
        {
            Model.maxPlayer = maxPlayer;
        }

        public void UpdateBetTime(int betTime)
        {
            Model.betTime = betTime;
        }

        public void UpdateGameNo(int gameNo)
        {
            View.RoomView.UpdateGameNo(gameNo);
        }

        public void UpdateGlobaljackpot(double amount)
        {
            View.RoomView.UpdateGlobalJackpotAmount(amount);
        }

        public void UpdateGamePlaying(bool isGamePlaying)
        {
            Model.isPlaying = isGamePlaying;
        }

        public void UpdateAllPlayersPlaying(bool isPlaying)
        {
            var seats = Model.seats;
            // Sets the flag on every seat in the model, empty ones included. It leaves the views
            // alone, so callers refresh the buttons separately.
            for (var i = 0; i < seats.Count; i++)
            {
                seats[i].isPlaying = isPlaying;
            }
        }

        public void UpdatePlayerPlaying(int seatNo, bool isPlaying)
        {
            var seat = Model.GetSeatBySeatNo(seatNo);
            if (seat != null)
            {
                seat.isPlaying = isPlaying;
            }
        }

        public void UpdateSitButtons()
        {
            // A spectator sees sit buttons only on empty seats; once seated, every sit button is
            // hidden so a player cannot take a second seat.
            var me = Model.Me;
            if (me == null)
            {
                var seats = View.Seats;
                for (var i = 0; i < seats.Count; i++)
                {
                    var seatView = seats[i];
                    seatView.btnSit.gameObject.SetActive(seatView.IsEmpty());
                }

            }
            else
            {
                var seats = View.Seats;
                for (var i = 0; i < seats.Count; i++)
                {
                    var seatView = seats[i];
                    seatView.btnSit.gameObject.SetActive(false);
                }
            }
        }

        public void UpdateBetView()
        {
            var me = Model.Me;
            if (me == null)
            {
                View.BetView.Hide();
            }
        }

        public void UpdateMenuButtons()
        {
            var me = Model.Me;
            if (me != null)
            {
                // Stand-up and lobby are locked while the local player is in a hand. A spectator
                // cannot stand up but can still leave.
                if (me.isPlaying)
                {
                    View.MenuView.btnStandUp.interactable = false;
                    View.MenuView.btnLobby.interactable = false;
                }
                else
                {
                    View.MenuView.btnStandUp.interactable = true;
                    View.MenuView.btnLobby.interactable = true;
                }
            }
            else
            {
                View.MenuView.btnStandUp.interactable = false;
                View.MenuView.btnLobby.interactable = true;
            }
        }

        public void UpdateBalance(string userId, double balance)
        {
            var seat = Model.GetSeatByUserId(userId);
            var lastBalance = 0d;

            if (seat != null)
            {
                lastBalance = seat.balance;
                seat.balance = balance;
            }

            var seatView = View.GetSeatBySeatNo(seat?.seatNo ?? -1);
            if (seatView != null)
            {
                seatView.UpdateBalance(balance, false);
            }

            if (IsMe(userId))
            {
                // The room view is given the old balance before Model.meBalance is overwritten;
                // reversing these two lines would pass the new value twice.
                View.RoomView.UpdateBalance(Model.meBalance, balance);
                Model.meBalance = balance;
            }
        }

        public void AddBalance(string userId, double amount)
        {
            var seat = Model.GetSeatByUserId(userId);
            var lastBalance = 0d;

            if (seat != null)
            {
                lastBalance = seat.balance;
                seat.balance += amount;
            }

            var seatView = View.GetSeatBySeatNo(seat?.seatNo ?? -1);
            if (seatView != null)
            {
                seatView.UpdateBalance(seat.balance, false);
            }


            if (IsMe(userId))
            {
                // The local user's balance is kept in meBalance apart from the seat balance, so it
                // is updated even when the user has no seat.
                var newBalance = Model.meBalance + amount;
                View.RoomView.UpdateBalance(Model.meBalance, newBalance);
                Model.meBalance = newBalance;
            }

        }

        public void SubBalance(string userId, double amount)
        {
            var seat = Model.GetSeatByUserId(userId);
            var lastBalance = 0d;

            if (seat != null)
            {
                lastBalance = seat.balance;
                seat.balance -= amount;
            }

            var seatView = View.GetSeatBySeatNo(seat?.seatNo ?? -1);
            if (seatView != null)
            {
                seatView.UpdateBalance(seat.balance, false);
            }

            if (IsMe(userId))
            {
                // Mirrors AddBalance: the room view gets the old and new values, then the stored
                // balance is updated.
                var newBalance = Model.meBalance - amount;
                View.RoomView.UpdateBalance(Model.meBalance, newBalance);
                Model.meBalance = newBalance;
            }
        }

        public void TakeSit(string userId, int seatNo, double balance)
        {
            var seat = Model.GetSeatBySeatNo(seatNo);
            if (seat != null)
            {
                seat.userId = userId;
                seat.balance = balance;
            }

            var seatView = View.GetSeatBySeatNo(seatNo);
            if (seatView != null)
            {
                seatView.TakeSit(userId, balance);
            }

            if (IsMe(userId))
            {
                View.MenuView.btnStandUp.interactable = true;

                View.RoomView.ShowBuyJackpotBar();

                // The last-bet toggle is shown only when the seat number exists in the model,
                // while the jackpot bar and emoticon/log buttons are shown regardless.
                if (seat != null)
                {
                    View.RoomView.ShowToggleLastBet();
                }

                View.RoomView.ShowHideEmoLogBtn(true, true);

            }

            // Both refreshes run for every sit event, because another player taking a seat changes
            // which sit buttons stay visible.
            UpdateBetView();
            UpdateSitButtons();
        }

        public void StandUp(string userId, int seatNo)
        {
            var seat = Model.GetSeatBySeatNo(seatNo);
            if (seat != null)
            {
                seat.userId = string.Empty;
                seat.balance = 0;
            }

            var seatView = View.GetSeatBySeatNo(seatNo);
            if (seatView != null)
            {
                seatView.StandUp();
            }

            if (IsMe(userId))
            {
                View.MenuView.btnStandUp.interactable = false;

                View.RoomView.HideBuyJackpotBar();

                View.RoomView.HideToggleLastBet();

                View.BetView.Hide();

                View.RoomView.ShowHideEmoLogBtn(false, false);
            }

            // When the dealer's seat empties, betting stops for everyone and the bet panel is
            // hidden, whoever the departing player was.
            if (seatNo == Model.dealerSeatNo)
            {
                Model.isBetting = false;
                View.BetView.Hide();
            }

            UpdateBetView();
            UpdateSitButtons();
        }

        public void ShowBet(string userId, int seatNo, double betAmount)
        {
            // The model seat is found by user id but the seat view by seat number, so the two
            // lookups can resolve to different seats if the arguments disagree.
            var seat = Model.GetSeatByUserId(userId);
            if (seat != null)
            {
                seat.betAmount = betAmount;
            }

            var seatView = View.GetSeatBySeatNo(seatNo);
            if (seatView != null)
            {
                seatView.ShowBetAmount(betAmount, false);

            }

            if (IsMe(userId))
            {
                View.BetView.Hide();

                // A bet from the local user closes the bet panel and becomes the amount offered by
                // the last-bet button, with any fraction truncated.
                View.BetView.UpdateLastBet((int)betAmount);
            }
        }

        public void ApplyCards(string userId, int seatNo, string handName, List<STCardData> cards)
        {
            var seat = Model.GetSeatByUserId(userId);
            if (seat != null)
            {
                // Stores a copy of the list, so later changes to the caller's list don't alter the
                // seat's cards.
                seat.cards = new List<STCardData>(cards);
            }

            var seatView = View.GetSeatBySeatNo(seatNo);
            if (seatView != null)
            {
                seatView.ShowCardsImmeadiately(cards, true);
                seatView.ShowHandType(handName);
            }

            if (IsMe(userId))
            {
                View.ActionView.Hide();
            }
        }

        public void ShowHint(int handType, string handName, List<STCardData> cards)
        {
            View.ActionView.ShowHint(handType, handName, cards);
        }

        public void ShowWinLose(string userId, int seatNo, double winLoseAmount, double feeAmount)
        {
            var seatView = View.GetSeatBySeatNo(seatNo);
            if (seatView != null)
            {
                seatView.ShowWinLose(winLoseAmount, feeAmount);
            }
        }

        public void HideWinLose(string userId, int seatNo)
        {
            var seatView = View.GetSeatBySeatNo(seatNo);
            if (seatView != null)
            {
                seatView.HideWinLose();
            }
        }

        public void MoveChip(string sourceId, string targetId)
        {
            var sourceSeat = View.GetSeatByUserId(sourceId);
            var targetSeat = View.GetSeatByUserId(targetId);

            if (sourceSeat != null && targetSeat != null)
            {
                // The chip animation runs between the two avatars' world positions; both users
                // must have a seat view, or nothing happens.
                sourceSeat.MoveChips(
                    sourceSeat.imgAvatar.transform.position,
                    targetSeat.imgAvatar.transform.position, 5
                );
            }
        }

        public void ShowActionView(List<STCardData> cards)
        {
            View.ActionView.Show(cards);
        }

        public void DealCards(string userId, int seatNo, List<STCardData> cards, bool showCard = true)
        {
            var seat = Model.GetSeatBySeatNo(seatNo);
            var seatView = View.GetSeatBySeatNo(seatNo);
            // Cards are dealt only when the model seat belongs to userId, which skips stale deals
            // for a seat that has changed hands.
            if (seat != null && seatView != null && seat.userId == userId)
            {
                seat.UpdateCards(cards);

                seatView.DealCards(cards);
            }

        }

        public void DealCardsImmediately(string userId, int seatNo, List<STCardData> cards, bool showCard = true)
        {
            var seat = Model.GetSeatBySeatNo(seatNo);
            var seatView = View.GetSeatBySeatNo(seatNo);
            if (seat != null && seatView != null && seat.userId == userId)
            {
                seat.UpdateCards(cards);

                seatView.ShowCardsImmeadiately(cards, showCard);
            }
        }

        public void RequestBuyJackpot()
        {
            var jackpotAmount = View.RoomView.GetCurrentJackpotAmount();
            // The first argument is true only when the current jackpot amount is above zero.
            Network.RequestBuyJackpot(jackpotAmount > 0, jackpotAmount);
        }

        public void GetListRoom()
        {
            if (Network != null)
            {
                Network.RequestGetRoomList();
            }
        }

        public void ChangeRoom(int tableId)
        {
			// A player in a running hand is told to stand up first, and no room-change request is
			// sent.
			if (Model.IsMePlaying)
			{
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"));
            }
            else
                Network.RequestChangeRoomById(tableId);
        }

        public bool IsRequestExitToLobby { get; set; }
        public bool IsExitToLobbyRunning { get; set; }
        public void RequestExitToLobby()
        {
            // Both guards make repeated taps or a lost connection a no-op. The flags stay set
            // until CancelRequestExit clears them.
            if (IsRequestExitToLobby)
                return;

            if (IsConnectionLost)
                return;

            IsRequestExitToLobby = true;
            IsExitToLobbyRunning = true;

            // With no usable connection, the lobby scene loads directly; otherwise the server is
            // asked, and the scene change follows its reply.
            if (Network == null || !Network.IsValid)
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

        public void BackToScene(string nameScene)
        {
            // The scene loads only if the scene manager singleton exists, but the loading overlay
            // is hidden either way.
            if (Singleton<DWSceneManager>.Instance != null)
            {
                DWSceneManager.LoadLevel(nameScene);
            }

            UIManage.IsLoadingModelVisible = false;
            UIManage.HideLoading();
        }

        public void CaptureScreenShot(float delay = 0)
        {
            MonoBehaviour.StartCoroutine(CaptureScreenShotCoroutine(delay));
        }

        private IEnumerator CaptureScreenShotCoroutine(float delay = 0)
        {
            yield return new WaitForSeconds(delay);

            // Records whether the history panel was open so only that panel is restored after the
            // capture. The popups closed by HideAllPoupsOnCapture stay closed.
            var reactive = false;
            if (View.HistoryView.gameObject.activeSelf)
            {
                View.HistoryView.gameObject.SetActive(false);
                reactive = true;
            }

            HideAllPoupsOnCapture();

            // Hides the jackpot winner panel through its alpha, and restores it after the end of
            // the frame in which the capture is taken.
            View.RoomView.panJackpotWinner.GetComponent<CanvasGroup>().alpha = 0;
            View.HistoryView.CaptureScreenShot();

            yield return new WaitForEndOfFrame();
            View.RoomView.panJackpotWinner.GetComponent<CanvasGroup>().alpha = 1;

            if (reactive)
            {
                View.HistoryView.gameObject.SetActive(true);
            }
        }

        private void HideAllPoupsOnCapture()
        {
            if (View.RoomView.panGlobalJackpotContent) View.RoomView.panGlobalJackpotContent.gameObject.SetActive(false);
            View.RoomView.HidePayInfo();
            View.HistoryView.OnHide();
            View.EmoticonView.ForceHide();
            View.TableListView.Hide();
            View.LogView.Hide();
            Singleton<DWUIWebView>.Instance.Hide();
        }

        private IEnumerator IntervalPing()
        {
            while (true)
            {
                Network.Ping();

                yield return new WaitForSeconds(60);
            }
        }

        public bool IsMe(string userId)
        {
            // The user counts as the local user only when the id exactly matches the global user
            // id string.
            return userId == DWGlobal.Instance.UserId;
        }
    }

}
