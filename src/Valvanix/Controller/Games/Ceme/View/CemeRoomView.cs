/*
 * Drives the table HUD of the Ceme game: the countdown timer, waiting text, animated balance,
 * dealer button position, network signal icon, jackpot buying bar and jackpot win banner.
 * InitTrans binds every widget from the container on its transform and must run before the other
 * methods. The timer, waiting-text and balance tweens are kept in fields so that a new call kills
 * the running tween first. The ping coroutine is tracked the same way, so StartPingSignal never
 * leaves two loops running. ClearHand resets per-round text, while ClearView blanks everything and
 * hides the jackpot and log controls.
 */
using UnityEngine;
using System.Collections;
using Frameworks.MVC;
using DG.Tweening;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using com.kleberswf.lib.core;
using Valvanix.Manager;
using Valvanix.Controller.Games.Ceme.Controller;
using Valvanix.Controller.Games.Ceme.Network;
using CodeLib;
using Valvanix.Controller.Games.Ceme.View;
using Valvanix.View;

namespace Valvanix.Controller.Games.Ceme.View
{
    public class CemeRoomView : UnityTransform
    {
        public CemeGameView View;
        public CemeGameController Controller { get { return View.Controller; } }
        public CemeGameNetworkInterface Network { get { return View.Controller.Network; } }

        public Transform dealerButton;
        public Transform defaultDealerButton;
        public Transform panBuyJackpot;
        public Transform panJackpotAction;
        public Transform panJackpotContent;
        public Transform panBoughtJackpot;

        public Image imgSignal;

        public Button btnLog;
        public Button btnChat;
        public Button btnEmoticon;

        public Text txtTimer;
        public Text txtUserId;
        public Text txtGameNo;
        public Text txtWaiting;
        public Text txtBalance;
        public Text txtRoomTitle;
        public Text txtGlobalJackpot;

        public List<Toggle> jackpotToggles;
        public List<Text> jackpotPayouts;

        public Toggle togAutoLastBet;

        public Transform panJackpotReward;
        public Text winJPUser;
        public Text winJPMoney;

        Tweener tweenTimer = null;
        Tweener tweenBalance = null;
        Tweener tweenWaitingText = null;

        Coroutine pingSignalCoroutine = null;

        public CemeRoomView(CemeGameView view, Transform transform) : base(transform)
        {
            this.View = view;
            // Ensures there is a MonoBehaviour for StartPingSignal to run its coroutine on, so the
            // signal loop lives and stops with this object.
            this.MonoBehaviour = this.gameObject.GetComponent<EmptyBehaviour>() ?? this.gameObject.AddComponent<EmptyBehaviour>();
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            var serializableContainer = transform.GetComponent<ViewSerializableContainer>();

            this.dealerButton = serializableContainer.GetItemComponent<Transform>("dealerButton");
            this.panBuyJackpot = serializableContainer.GetItemComponent<Transform>("panBuyJackpot");
            this.panJackpotAction = serializableContainer.GetItemComponent<Transform>("panJackpotAction");
            this.panBoughtJackpot = serializableContainer.GetItemComponent<Transform>("panBoughtJackpot");
            this.panJackpotContent = serializableContainer.GetItemComponent<Transform>("panJackpotContent");
            this.defaultDealerButton = serializableContainer.GetItemComponent<Transform>("defaultDealerButton");

            this.imgSignal = serializableContainer.GetItemComponent<Image>("imgSignal");

            this.btnLog = serializableContainer.GetItemComponent<Button>("btnLog");
            this.btnChat = serializableContainer.GetItemComponent<Button>("btnChat");
            this.btnEmoticon = serializableContainer.GetItemComponent<Button>("btnEmoticon");

            this.txtTimer = serializableContainer.GetItemComponent<Text>("txtTimer");
            this.txtUserId = serializableContainer.GetItemComponent<Text>("txtUserId");
            this.txtGameNo = serializableContainer.GetItemComponent<Text>("txtGameNo");
            this.txtWaiting = serializableContainer.GetItemComponent<Text>("txtWaiting");
            this.txtBalance = serializableContainer.GetItemComponent<Text>("txtBalance");
            this.txtRoomTitle = serializableContainer.GetItemComponent<Text>("txtRoomTitle");
            this.txtGlobalJackpot = serializableContainer.GetItemComponent<Text>("txtGlobalJackpot");

            // Copied into Lists. Toggle order matters: GetCurrentJackpotId returns the position of
            // the first toggle that is on, and the payout labels are filled by index.
            jackpotPayouts = new List<Text>(serializableContainer.GetItemsComponent<Text>("jackpotPayouts"));
            jackpotToggles = new List<Toggle>(serializableContainer.GetItemsComponent<Toggle>("jackpotToggles"));

            togAutoLastBet = serializableContainer.GetItemComponent<Toggle>("togAutoLastBet");
            togAutoLastBet.isOn = false;

            this.panJackpotReward = serializableContainer.GetItemComponent<Transform>("panJackpotReward");
            // The win banner has its own container, so its two texts are looked up there and not
            // in the room's container.
            var jackpotRewardSerializableContainer = this.panJackpotReward.GetComponent<ViewSerializableContainer>();
            this.winJPUser = jackpotRewardSerializableContainer.GetItemComponent<Text>("winJPUser");
            this.winJPMoney = jackpotRewardSerializableContainer.GetItemComponent<Text>("winJPMoney");
        }

        /// <summary>
        /// Visibility and both texts are set together; the texts are assigned even when hiding.
        /// </summary>
        public void ActiveJackpotReward(bool _active, string _user, string _money)
        {
            this.panJackpotReward.gameObject.SetActive(_active);
            this.winJPUser.text = _user;
            this.winJPMoney.text = _money;
        }

        /// <summary>
        /// Clears the per-round labels and brings back the jackpot action panel while hiding the
        /// bought panel.
        /// </summary>
        public void ClearHand()
        {
            txtTimer.text = "";
            txtWaiting.text = "";
            ShowJackpotAction();
        }

        /// <summary>
        /// Blanks every label, collapses the jackpot content, unchecks all jackpot toggles and
        /// hides the jackpot bar and emoticon/log buttons.
        /// </summary>
        public void ClearView() {
            txtTimer.text = "";
            txtUserId.text = "";
            txtGameNo.text = "";
            txtWaiting.text = "";
            txtBalance.text = "";
            txtRoomTitle.text = "";
            txtGlobalJackpot.text = "";
            panJackpotContent.gameObject.SetActive(false);
            for (int i = 0; i < jackpotToggles.Count; i++)
            {
                jackpotToggles[i].isOn = false;
            }

            HideBuyJackpotBar();
            HideEmoLogBtn();
        }

        /// <summary>
        /// When no seat matches the number, including the -1 that ResetDealer passes, the button
        /// moves back to defaultDealerButton. DOKill stops any move still running so that two
        /// tweens do not fight over the position. Each move takes 0.5 seconds in world space.
        /// </summary>
        public void UpdateDealer(int dealerSeatNo) {
            var seat = View.GetSeatBySeatNo(dealerSeatNo);
            if (seat != null) {
                dealerButton.DOKill();
                dealerButton.DOMove(seat.panDealerPosition.position, 0.5f);
            } else {
                dealerButton.DOKill();
                dealerButton.DOMove(defaultDealerButton.position, 0.5f);
            }
        }

        public void ResetDealer()
        {
            UpdateDealer(-1);
        }

        /// <summary>
        /// Counts linearly from timer down to 0 over timer seconds, showing the ceiling of the
        /// current value. For example, with 2.3 seconds left the label reads "3", and it reads "0"
        /// only at the very end. HideTimer runs first so that a restart does not leave the old
        /// countdown writing to the same label.
        /// </summary>
        public void ShowTimer(float timer, Action onComplete = null)
        {
            HideTimer();
            tweenTimer = DWUtilsExtension.Tween(timer, 0, timer, Ease.Linear, (value) => txtTimer.text = Convert.ToString(Mathf.Ceil(value)), () =>
            {
                if (onComplete != null) onComplete();
            });
        }

        /// <summary>
        /// Clearing the field after Kill marks that no countdown is running.
        /// </summary>
        public void HideTimer()
        {
            if (tweenTimer != null)
            {
                tweenTimer.Kill();
                tweenTimer = null;
            }

            txtTimer.text = string.Empty;
        }

        /// <summary>
        /// With threeDot, DOText plays toward the same text with "..." appended over 5 seconds. A
        /// loop count of -1 restarts it without end, so it runs until HideWaitingText, which this
        /// method also calls first.
        /// </summary>
        public void ShowWaitingText(string waitingText, bool threeDot = true)
        {
            HideWaitingText();
            txtWaiting.text = waitingText;
            if (threeDot)
            {
                tweenWaitingText = txtWaiting.DOText(waitingText + "...", 5).SetLoops(-1, LoopType.Restart);
            }
        }

        public void HideWaitingText()
        {
            if (tweenWaitingText != null)
            {
                tweenWaitingText.Kill();
                tweenWaitingText = null;
            }

            txtWaiting.text = string.Empty;
        }

        /// <summary>
        /// With force, the final figure is written at once. Otherwise the label counts from
        /// oldBalance to newBalance over 0.7 seconds, and the completion callback writes newBalance
        /// so that the last value shown is exact.
        /// </summary>
        public void UpdateBalance(double oldBalance, double newBalance, bool force = false)
        {
            if (tweenBalance != null)
            {
                tweenBalance.Kill();
                tweenBalance = null;
            }

            if (force)
            {
                txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(newBalance);
            }
            else
            {
                tweenBalance = DWUtilsExtension.Tween(oldBalance, newBalance, 0.7f, Ease.Linear, (value) => txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(value), () => txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(newBalance));
            }
        }

        public void StartPingSignal() {
            StopPingSignal();
            pingSignalCoroutine = MonoBehaviour.StartCoroutine(SignalUpdate());
        }

        public void StopPingSignal() {
            if (pingSignalCoroutine != null) {
                MonoBehaviour.StopCoroutine(pingSignalCoroutine);
                pingSignalCoroutine = null;
            }
        }

        /// <summary>
        /// Ping.time is in milliseconds and picks one of four sprites: under 50 gives index 0, 50
        /// to 99 gives 1, 100 to 149 gives 2, and 150 or more gives 3. For example, 120 ms shows
        /// sprite 2.
        /// </summary>
        public void SetPing(int pingTime)
        {
            if (pingTime < 50)
            {
                imgSignal.sprite = View.Resources.spriteSignalList[0];
            }
            else if (pingTime < 100)
            {
                imgSignal.sprite = View.Resources.spriteSignalList[1];
            }
            else if (pingTime < 150)
            {
                imgSignal.sprite = View.Resources.spriteSignalList[2];
            }
            else
            {
                imgSignal.sprite = View.Resources.spriteSignalList[3];
            }
        }

        public void ToggleJackpotContentActive()
        {
            if (panJackpotContent != null)
            {
                panJackpotContent.gameObject.SetActive(!panJackpotContent.gameObject.activeSelf);
            }
        }

        /// <summary>
        /// Writes only as many labels as both lists cover, so extra payouts or extra labels are
        /// left untouched. Convert.ToInt32 rounds to the nearest even number, so a payout of 2.5
        /// shows as "2x" and 3.5 shows as "4x".
        /// </summary>
        public void UpdateJackpotPayouts(List<double> payouts)
        {
            for (int i = 0; i < payouts.Count && i < jackpotPayouts.Count; i++)
            {
                jackpotPayouts[i].text = Convert.ToInt32(payouts[i]).ToString() + "x";
            }
        }

        /// <summary>
        /// Each round starts a fresh Ping and polls it once per frame, adding up frame time, for at
        /// most 5 seconds. A ping that finishes updates the icon and is destroyed; one that runs
        /// out of time leaves the icon unchanged. The loop then waits 5 seconds, and only
        /// StopPingSignal or the host object ending it stops the cycle.
        /// </summary>
        IEnumerator SignalUpdate()
        {
            int timeOut = 5;

            while (true)
            {
                float time = 0;
                Ping ping = new Ping("172.217.27.46");

                while (!ping.isDone && time < timeOut)
                {
                    time += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
                if (ping.isDone)
                {
                    SetPing(ping.time);
                    ping.DestroyPing();
                }
                yield return new WaitForSeconds(5);
            }
        }

        /// <summary>
        /// Shows the bought panel with the given label and leaves panJackpotAction as it is.
        /// </summary>
        public void ShowBoughtJackpot(string text) {
            panBoughtJackpot.gameObject.SetActive(true);
            panBoughtJackpot.GetComponentInChildren<Text>().text = text;
        }

        public void ShowJackpotAction() {
            panBoughtJackpot.gameObject.SetActive(false);
            panJackpotAction.gameObject.SetActive(true);
        }

        /// <summary>
        /// Opens the bar ready for a choice: the action panel is shown, the bought panel is hidden
        /// and cleared, and all toggles are unchecked, so GetCurrentJackpotId returns 0 until the
        /// player picks one.
        /// </summary>
        public void ShowBuyJackpotBar() {
            panBuyJackpot.gameObject.SetActive(true);
            panBoughtJackpot.gameObject.SetActive(false);
            panJackpotAction.gameObject.SetActive(true);

            for (int i = 0; i < jackpotToggles.Count; i++)
            {
                jackpotToggles[i].isOn = false;
            }
            panBoughtJackpot.GetComponentInChildren<Text>().text = "";
        }

        /// <summary>
        /// Hides all three jackpot panels and resets the toggles and bought label the same way
        /// ShowBuyJackpotBar does.
        /// </summary>
        public void HideBuyJackpotBar() {
            panBuyJackpot.gameObject.SetActive(false);
            panBoughtJackpot.gameObject.SetActive(false);
            panJackpotAction.gameObject.SetActive(false);

            for (int i = 0; i < jackpotToggles.Count; i++)
            {
                jackpotToggles[i].isOn = false;
            }
            panBoughtJackpot.GetComponentInChildren<Text>().text = "";
        }

        /// <summary>
        /// The Unity object checks skip buttons the container did not supply; btnChat is not
        /// touched here.
        /// </summary>
        public void ShowEmoLogBtn()
        {
            if (btnEmoticon) btnEmoticon.gameObject.SetActive(true);
            if (btnLog) btnLog.gameObject.SetActive(true);
            
        }

        public void HideEmoLogBtn()
        {
            if (btnEmoticon) btnEmoticon.gameObject.SetActive(false);
            if (btnLog) btnLog.gameObject.SetActive(false);
        }

        /// <summary>
        /// Maps the selected id to a fixed amount: 1 gives 100, 2 gives 500, 3 gives 1000, and 0 or
        /// any other id gives 0.
        /// </summary>
        public int GetCurrentJackpotAmount()
        {
            var jpId = GetCurrentJackpotId();
            switch (jpId)
            {
                case 1:
                    return 100;
                case 2:
                    return 500;
                case 3:
                    return 1000;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns the 1-based position of the first toggle that is on, or 0 when none is. For
        /// example, with only the second toggle on it returns 2, and if several are on the lowest
        /// position wins.
        /// </summary>
        public int GetCurrentJackpotId()
        {
            for (int i = 0; i < jackpotToggles.Count; i++)
            {
                if (jackpotToggles[i].isOn)
                {
                    return i + 1;
                }
            }
            return 0;
        }
    }
}
