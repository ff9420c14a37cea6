/*
 * Runs the room-level UI of the poker dice table: countdown timer, waiting text, balance, dealer
 * button, jackpot purchase panels, jackpot reward banner, tutorial dialog and a network signal
 * indicator. InitTrans binds every widget by key from a ViewSerializableContainer, so the widget
 * fields are unset until it has run. The countdown, balance and waiting-text animations are
 * DOTween tweeners kept in fields, and each Show or Update call kills the previous one first, so
 * only one of each runs. A coroutine hosted on an EmptyBehaviour component pings a fixed address
 * in a loop and maps the round-trip time to one of four signal sprites. The selected jackpot is
 * read back from the toggle list: the first toggle that is on gives both the id and the amount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeLib;
using DG.Tweening;
using Valvanix.Controller.Games.PokerDice.Controller;
using Valvanix.Controller.Games.PokerDice.Network;
using Valvanix.Manager;
using Valvanix.View;
using Frameworks.MVC;
using UnityEngine;
using UnityEngine.UI;
using Frameworks.Casino;

namespace Valvanix.Controller.Games.PokerDice.View
{
    public class PokerDiceRoomView : UnityTransform
    {
        public PokerDiceGameView View;
        public PokerDiceGameController Controller
        {
            get { return this.View.Controller; }
        }
        public PokerDiceGameNetworkInterface Network
        {
            get { return this.View.Controller.Network; }
        }

        public Transform dealerButton;
        /// <summary>
        /// Only this transform's position is used, as the place the dealer button goes back to when
        /// no seat matches.
        /// </summary>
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

        public STChipStack totalpotChipStack;

        public Transform tutorialDialog;
        public Button btnCloseTutorial;
        public Button btnCloseTutorialOverlay;

        /// <summary>
        /// Handles to running tweens, kept so that a new call can kill the old animation before
        /// starting another.
        /// </summary>
        private Tweener tweenTimer;
        private Tweener tweenBalance;
        private Tweener tweenWaitingText;

        /// <summary>
        /// Handle to the running SignalUpdate loop. It is null while no loop is running.
        /// </summary>
        private Coroutine pingSignalCoroutine;

        public PokerDiceRoomView(PokerDiceGameView view, Transform transform) : base(transform)
        {
            this.View = view;
            // This component hosts the ping coroutine for StartPingSignal and StopPingSignal. The
            // ?? reuses an EmptyBehaviour already on the object rather than adding a second one.
            this.MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
        }
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var viewSerializable = transform.GetComponent<ViewSerializableContainer>();
            dealerButton = viewSerializable.GetItemComponent<Transform>("dealerButton");
            panBuyJackpot = viewSerializable.GetItemComponent<Transform>("panBuyJackpot");
            panJackpotAction = viewSerializable.GetItemComponent<Transform>("panJackpotAction");
            panBoughtJackpot = viewSerializable.GetItemComponent<Transform>("panBoughtJackpot");
            panJackpotContent = viewSerializable.GetItemComponent<Transform>("panJackpotContent");
            defaultDealerButton = viewSerializable.GetItemComponent<Transform>("defaultDealerButton");
            imgSignal = viewSerializable.GetItemComponent<Image>("imgSignal");
            btnLog = viewSerializable.GetItemComponent<Button>("btnLog");
            btnChat = viewSerializable.GetItemComponent<Button>("btnChat");
            btnEmoticon = viewSerializable.GetItemComponent<Button>("btnEmoticon");
            txtTimer = viewSerializable.GetItemComponent<Text>("txtTimer");
            txtUserId = viewSerializable.GetItemComponent<Text>("txtUserId");
            txtGameNo = viewSerializable.GetItemComponent<Text>("txtGameNo");
            txtWaiting = viewSerializable.GetItemComponent<Text>("txtWaiting");
            txtBalance = viewSerializable.GetItemComponent<Text>("txtBalance");
            txtRoomTitle = viewSerializable.GetItemComponent<Text>("txtRoomTitle");
            totalpotChipStack = viewSerializable.GetItemComponent<STChipStack>("totalpotChipStack");
            txtGlobalJackpot = viewSerializable.GetItemComponent<Text>("txtGlobalJackpot");
            this.jackpotPayouts = new List<Text>(viewSerializable.GetItemsComponent<Text>("jackpotPayouts"));
            this.jackpotToggles = new List<Toggle>(viewSerializable.GetItemsComponent<Toggle>("jackpotToggles"));
            togAutoLastBet = viewSerializable.GetItemComponent<Toggle>("togAutoLastBet");
            // The auto-last-bet option starts unchecked every time the widgets are bound.
            togAutoLastBet.isOn = false;

            panJackpotReward = viewSerializable.GetItemComponent<Transform>("panJackpotReward");
            // The winner texts live under the reward panel's own container, so they are looked up
            // there and not in the room's container.
            ViewSerializableContainer panJackpotRewardViewSerializable = panJackpotReward.GetComponent<ViewSerializableContainer>();
            winJPUser = panJackpotRewardViewSerializable.GetItemComponent<Text>("winJPUser");
            winJPMoney = panJackpotRewardViewSerializable.GetItemComponent<Text>("winJPMoney");

            tutorialDialog = viewSerializable.GetItemComponent<Transform>("tutorialDialog");
            btnCloseTutorial = viewSerializable.GetItemComponent<Button>("btnCloseTutorial");
            btnCloseTutorialOverlay = viewSerializable.GetItemComponent<Button>("btnCloseTutorialOverlay");
            // The Unity bool check skips a close button the layout does not have. Both close paths
            // only hide the dialog.
            if (btnCloseTutorial) btnCloseTutorial.onClick.AddListener(() => { ShowTutorialDialog(false); });
            if (btnCloseTutorialOverlay) btnCloseTutorialOverlay.onClick.AddListener(() => { ShowTutorialDialog(false); });
        }

        /// <summary>
        /// The texts are written even when hiding, so calling this with false and empty strings
        /// also clears the last winner.
        /// </summary>
        public void ActiveJackpotReward(bool _active, string _user, string _money)
        {
            panJackpotReward.gameObject.SetActive(_active);
            winJPUser.text = _user;
            winJPMoney.text = _money;
        }
        /// <summary>
        /// Per-hand reset: unlike ClearView it keeps the user, balance, room and jackpot selection,
        /// and only blanks the timer and waiting text and swaps the bought panel back to the action
        /// panel.
        /// </summary>
        public void ClearHand()
        {
            txtTimer.text = "";
            txtWaiting.text = "";
            ShowJackpotAction();
        }
        /// <summary>
        /// Full reset of the room UI: blanks every text, collapses the jackpot content, unchecks
        /// all jackpot toggles, and hides the buy bar and the emoticon and log buttons.
        /// </summary>
        public void ClearView()
        {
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
                this.jackpotToggles[i].isOn = false;
            }
            HideBuyJackpotBar();
            HideEmoLogBtn();
        }
        public void ShowTutorialDialog(bool _active)
        {
            tutorialDialog.gameObject.SetActive(_active);
        }
        /// <summary>
        /// DOKill stops any move already in flight, so two 0.5 s moves never fight over the button.
        /// If no seat is found, which ResetDealer relies on by passing -1, the button glides back
        /// to the default anchor.
        /// </summary>
        public void UpdateDealer(int dealerSeatNo)
        {
            var seatView = this.View.GetSeatBySeatNo(dealerSeatNo);
            if (seatView != null)
            {
                dealerButton.DOKill();
                dealerButton.DOMove(seatView.panDealerPosition.position, 0.5f);
            }
            else
            {
                dealerButton.DOKill();
                dealerButton.DOMove(defaultDealerButton.position, 0.5f);
            }
        }
        public void ResetDealer()
        {
            this.UpdateDealer(-1);
        }
        /// <summary>
        /// Counts down from timer to 0 over timer seconds and shows the ceiling of the value. For
        /// example, with timer 10, after 3.2 s the value is 6.8 and "7" is shown. HideTimer first
        /// kills any earlier countdown, and onComplete may be null.
        /// </summary>
        public void ShowTimer(float timer, System.Action onComplete = null)
        {
            HideTimer();
            this.tweenTimer = DWUtilsExtension.Tween(timer, 0, timer, Ease.Linear, (value) => txtTimer.text = Convert.ToString(Mathf.Ceil(value)), () =>
            {
                if (onComplete != null) onComplete();
            });
        }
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
        /// Any previous animation is killed and the plain text is shown first. With threeDot,
        /// DOText animates from that text to the same text plus "..." over 5 seconds, so the dots
        /// appear one after another, and SetLoops(-1) repeats this until HideWaitingText kills it.
        /// </summary>
        public void ShowWaitingText(string waitingText, bool threeDot = true)
        {
            HideWaitingText();

            this.txtWaiting.text = waitingText;
            if (threeDot)
            {
                this.tweenWaitingText = this.txtWaiting
                    .DOText(waitingText + "...", 5, true, ScrambleMode.None)
                    .SetLoops(-1, LoopType.Restart);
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
        /// With force the new balance appears at once. Otherwise the value counts from oldBalance
        /// to newBalance over 0.7 s, and the completion callback writes the exact newBalance so the
        /// last tween frame cannot leave an in-between figure on screen. An interrupted tween
        /// restarts from the oldBalance passed in, not from the figure currently shown.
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
                this.txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(newBalance);
            }
            else
            {
                this.tweenBalance = DWUtilsExtension.Tween(oldBalance, newBalance, 0.7f, Ease.Linear, (value) => txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(value), () =>
                {
                    txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(newBalance);
                });
            }
        }
        public void StartPingSignal()
        {
            // Stopping first keeps only one ping loop running, even if this is called twice.
            this.StopPingSignal();

            this.pingSignalCoroutine = MonoBehaviour.StartCoroutine(SignalUpdate());
        }
        public void StopPingSignal()
        {
            if (this.pingSignalCoroutine != null)
            {
                MonoBehaviour.StopCoroutine(this.pingSignalCoroutine);
                this.pingSignalCoroutine = null;
            }
        }
        /// <summary>
        /// Maps milliseconds to a sprite index: below 50 gives 0, 50 to 99 gives 1, 100 to 149
        /// gives 2, and anything else gives 3. For example, 120 ms selects index 2. The signal
        /// sprite list therefore needs at least four entries.
        /// </summary>
        public void SetPing(int pingTime)
        {
            if (pingTime < 50)
            {
                this.imgSignal.sprite = View.Resources.spriteSignalList[0];
            }
            else if (pingTime < 100)
            {
                this.imgSignal.sprite = View.Resources.spriteSignalList[1];
            }
            else if (pingTime < 150)
            {
                this.imgSignal.sprite = View.Resources.spriteSignalList[2];
            }
            else
            {
                this.imgSignal.sprite = View.Resources.spriteSignalList[3];
            }
        }
        public void ToggleJackpotContentActive()
        {
            // Guarded because the toggle can be called even if the content panel was not bound.
            if (panJackpotContent != null)
            {
                panJackpotContent.gameObject.SetActive(!panJackpotContent.gameObject.activeSelf);
            }
        }
        /// <summary>
        /// Payouts beyond the number of labels are ignored, and labels without a payout keep their
        /// old text. Convert.ToInt32 rounds to the nearest whole number, with halves going to the
        /// even number, so 3.7 shows "4x" and 2.5 shows "2x".
        /// </summary>
        public void UpdateJackpotPayouts(List<double> payouts)
        {
            for (int i = 0; i < payouts.Count; ++i)
            {
                if (i < jackpotPayouts.Count)
                {
                    jackpotPayouts[i].text = Convert.ToInt32(payouts[i]) + "x";
                }
            }
        }
        /// <summary>
        /// Each round waits for the ping answer for up to timeOut seconds of summed frame time. An
        /// answer updates the signal sprite; on a timeout the sprite stays as it was. Either way
        /// the loop then pauses 5 seconds before pinging again, and it runs until StopPingSignal
        /// stops it.
        /// </summary>
        private IEnumerator SignalUpdate()
        {
            var timeOut = 5;
            while (true)
            {
                var time = 0f;
                var ping = new Ping("172.217.27.46");
                while (!ping.isDone && time < timeOut)
                {
                    time += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
                if (ping.isDone)
                {
                    this.SetPing(ping.time);
                    ping.DestroyPing();
                }
                yield return new WaitForSeconds(5);
            }
        }
        public void ShowBoughtJackpot(string text)
        {
            panBoughtJackpot.gameObject.SetActive(true);
            // Writes into the first Text found under the bought panel.
            panBoughtJackpot.GetComponentInChildren<Text>().text = text;
        }
        public void ShowJackpotAction()
        {
            panBoughtJackpot.gameObject.SetActive(false);
            panJackpotAction.gameObject.SetActive(true);
        }
        /// <summary>
        /// Opening the buy bar unchecks every jackpot toggle and clears the bought text, so a new
        /// purchase starts with no jackpot selected.
        /// </summary>
        public void ShowBuyJackpotBar()
        {
            panBuyJackpot.gameObject.SetActive(true);
            panBoughtJackpot.gameObject.SetActive(false);
            panJackpotAction.gameObject.SetActive(true);
            for (int i = 0; i < jackpotToggles.Count; i++)
            {
                this.jackpotToggles[i].isOn = false;
            }
            panBoughtJackpot.GetComponentInChildren<Text>().text = "";
        }
        /// <summary>
        /// Applies the same toggle and text reset as ShowBuyJackpotBar, but hides all three panels.
        /// </summary>
        public void HideBuyJackpotBar()
        {
            panBuyJackpot.gameObject.SetActive(false);
            panBoughtJackpot.gameObject.SetActive(false);
            panJackpotAction.gameObject.SetActive(false);
            for (int i = 0; i < jackpotToggles.Count; i++)
            {
                this.jackpotToggles[i].isOn = false;
            }
            panBoughtJackpot.GetComponentInChildren<Text>().text = "";
        }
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
        /// Maps the selected jackpot id to its amount: 1 gives 100, 2 gives 500 and 3 gives 1000.
        /// Any other id, including 0 when no toggle is on, gives 0. For example, if the second
        /// toggle is on, the id is 2 and the amount is 500.
        /// </summary>
        public int GetCurrentJackpotAmount()
        {
            int jp = GetCurrentJackpotId();

            switch (jp)
            {
                case 1:
                    {
                        return 100;
                    }
                case 2:
                    {
                        return 500;
                    }
                case 3:
                    {
                        return 1000;
                    }
            }
            return 0;
        }
        /// <summary>
        /// Returns the 1-based position of the first toggle that is on, so if several are on the
        /// earliest one wins. It returns 0 when none are on.
        /// </summary>
        public int GetCurrentJackpotId()
        {
            for (int i = 0; i < jackpotToggles.Count; i++)
            {
                if (jackpotToggles[i].isOn)
                {
                    return (i + 1);
                }
            }
            return 0;
        }
    }
}
