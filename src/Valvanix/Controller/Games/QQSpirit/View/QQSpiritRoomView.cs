/*
 * Drives the table's room-level display: the dealer button, turn countdown, waiting text, animated
 * balance, connection-signal icon, jackpot purchase panels and the peek toggle. Widgets are looked
 * up by name in InitTrans. The timer, balance and waiting-text tweens keep their handles, so each
 * new call kills the previous tween first. A coroutine on this view's MonoBehaviour pings a fixed
 * address every few seconds and turns the round-trip time into one of the signal sprites from
 * Resources. The jackpot choice is read back from a list of toggles: the first toggle that is on
 * gives a 1-based id, which maps to a fixed amount.
 */
using Valvanix.Controller.Games.QQSpirit.Network;
using Valvanix.View;
using DG.Tweening;
using Frameworks.MVC;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.QQSpirit.View
{
    public class QQSpiritRoomView : CodeLib.UnityTransform
    {
        public QQSpiritGameView View;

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
        public Toggle togActivePeek;

        public Transform spStatusPhase;

        /// <summary>
        /// Handles for the running tweens, killed before a replacement starts or when the matching
        /// Hide method runs.
        /// </summary>
        private Tweener tweenTimer;
        private Tweener tweenBalance;
        private Tweener tweenWaitingText;

        /// <summary>
        /// Handle for SignalUpdate, so that StartPingSignal and StopPingSignal keep at most one
        /// loop running.
        /// </summary>
        private Coroutine pingSignalCoroutine;

        public Controller.QQSpiritGameController Controller { get { return this.View.Controller; } }
        public QQSpiritGameNetworkInterface Network { get { return this.View.Controller.Network; } }

        public QQSpiritRoomView(QQSpiritGameView view, Transform transform) : base(transform)
        {
            this.View = view;

            // Reuses the EmptyBehaviour already on the object, or adds one; the ping coroutine
            // runs on it.
            this.MonoBehaviour = this.gameObject.GetComponent<EmptyBehaviour>() ?? this.gameObject.AddComponent<EmptyBehaviour>();
        }
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            ViewSerializableContainer container = transform.GetComponent<ViewSerializableContainer>();

            dealerButton = container.GetItemComponent<Transform>("dealerButton");
            panBuyJackpot = container.GetItemComponent<Transform>("panBuyJackpot");
            panJackpotAction = container.GetItemComponent<Transform>("panJackpotAction");
            panBoughtJackpot = container.GetItemComponent<Transform>("panBoughtJackpot");
            panJackpotContent = container.GetItemComponent<Transform>("panJackpotContent");
            defaultDealerButton = container.GetItemComponent<Transform>("defaultDealerButton");

            imgSignal = container.GetItemComponent<Image>("imgSignal");

            btnLog = container.GetItemComponent<Button>("btnLog");
            btnChat = container.GetItemComponent<Button>("btnChat");
            btnEmoticon = container.GetItemComponent<Button>("btnEmoticon");

            txtTimer = container.GetItemComponent<Text>("txtTimer");
            txtUserId = container.GetItemComponent<Text>("txtUserId");
            txtGameNo = container.GetItemComponent<Text>("txtGameNo");
            txtWaiting = container.GetItemComponent<Text>("txtWaiting");
            txtBalance = container.GetItemComponent<Text>("txtBalance");
            txtRoomTitle = container.GetItemComponent<Text>("txtRoomTitle");
            txtGlobalJackpot = container.GetItemComponent<Text>("txtGlobalJackpot");

            // Copied into lists in container order. Toggle index i maps to jackpot id i + 1 in
            // GetCurrentJackpotId, and UpdateJackpotPayouts fills the payout labels in the same
            // order.
            jackpotPayouts = new List<Text>(container.GetItemsComponent<Text>("jackpotPayouts"));
            jackpotToggles = new List<Toggle>(container.GetItemsComponent<Toggle>("jackpotToggles"));

            togActivePeek = container.GetItemComponent<Toggle>("togActivePeek");

            spStatusPhase = container.GetItemComponent<Transform>("spStatusPhase");
            togAutoLastBet = container.GetItemComponent<Toggle>("togAutoLastBet");
            // Starts unchecked each time the view is built.
            togAutoLastBet.isOn = false;

            panJackpotReward = container.GetItemComponent<Transform>("panJackpotReward");
            // The reward panel has its own container, so its two texts are looked up there.
            ViewSerializableContainer panJpContainer = panJackpotReward.GetComponent<ViewSerializableContainer>();
            winJPUser = panJpContainer.GetItemComponent<Text>("winJPUser");
            winJPMoney = panJpContainer.GetItemComponent<Text>("winJPMoney");

            togActivePeek.onValueChanged.AddListener(delegate (Boolean value)
            {
                OnPeekChange(value);
            });

            this.ActiveStatusPhase(false);
        }

        public void OnPeekChange(Boolean value)
        {
            this.View.CardView.ShowPeek(value);
        }

        /// <summary>
        /// Sets visibility and fills both texts in one call; the texts are written even when the
        /// panel is being hidden.
        /// </summary>
        public void ActiveJackpotReward(Boolean _active, string _user, string _money)
        {
            panJackpotReward.gameObject.SetActive(_active);
            winJPUser.text = _user;
            winJPMoney.text = _money;
        }

        /// <summary>
        /// Per-hand reset: blanks the timer and waiting labels, brings back the jackpot action
        /// panel and hides the status marker.
        /// </summary>
        public void ClearHand()
        {
            txtTimer.text = "";
            txtWaiting.text = "";

            this.ShowJackpotAction();
            this.ActiveStatusPhase(false);
        }
        /// <summary>
        /// Full reset: blanks the seven header labels, collapses the jackpot content, unchecks all
        /// jackpot toggles, and hides all three jackpot panels and the emoticon and log buttons.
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
                jackpotToggles[i].isOn = false;
            }

            this.HideBuyJackpotBar();
            this.HideEmoLogBtn();
            this.ActiveStatusPhase(false);
        }

        public void ActiveStatusPhase(bool active, string txtStatus = "")
        {
            spStatusPhase.gameObject.SetActive(active);
        }

        /// <summary>
        /// Kills any move still running so repeated calls do not stack, then slides the button over
        /// 0.5 s to the seat's dealer anchor. A seat number with no seat, such as -1 from
        /// ResetDealer, sends it to defaultDealerButton instead.
        /// </summary>
        public void UpdateDealer(int dealerSeatNo)
        {
            QQSpiritSeatView seat = View.GetSeatBySeatNo(dealerSeatNo);

            if (seat != null)
            {
                dealerButton.DOKill();
                dealerButton.DOMove(seat.panDealerPosition.position, 0.5f);
            }
            else
            {
                dealerButton.DOKill();
                dealerButton.DOMove(defaultDealerButton.position, 0.5f);
            }
        }
        public void ResetDealer()
        {
            UpdateDealer(-1);
        }
        /// <summary>
        /// Counts down linearly from timer to 0 over timer seconds and shows the value rounded up;
        /// for example, with timer 10, after 2.3 s the value is 7.7 and the label shows 8. The
        /// label reads 0 at the end, and onComplete, if given, runs then. Calling HideTimer first
        /// ensures only one countdown writes the label.
        /// </summary>
        public void ShowTimer(float timer, Action onComplete = null)
        {
            this.HideTimer();

            this.tweenTimer = DWUtilsExtension.Tween(timer, 0f, timer, Ease.Linear, (value) => this.txtTimer.text = Convert.ToString(Mathf.Ceil(value)), () =>
            {
                if (onComplete != null) onComplete();
            });
        }
        /// <summary>
        /// Kill does not complete the tween, so a pending onComplete from ShowTimer does not run.
        /// </summary>
        public void HideTimer()
        {
            if (tweenTimer != null)
            {
                tweenTimer.Kill();
                tweenTimer = null;
            }

            this.txtTimer.text = string.Empty;
        }
        /// <summary>
        /// Sets the plain text at once. With threeDot, a DOText tween toward the text plus three
        /// dots restarts every 5 s, forever, until HideWaitingText kills it.
        /// </summary>
        public void ShowWaitingText(string waitingText, bool threeDot = true)
        {
            this.HideWaitingText();
            this.txtWaiting.text = waitingText;

            if (threeDot)
            {
                this.tweenWaitingText = this.txtWaiting.DOText(waitingText + "...", 5f, true, ScrambleMode.None, null).SetLoops(-1, LoopType.Restart);
            }
        }
        public void HideWaitingText()
        {
            if (this.tweenWaitingText != null)
            {
                this.tweenWaitingText.Kill();
                this.tweenWaitingText = null;
            }

            this.txtWaiting.text = string.Empty;
        }
        /// <summary>
        /// With force, the final figure is written at once. Otherwise the value tweens over 0.7 s,
        /// and the completion callback writes newBalance exactly, so the label ends on the target.
        /// The previous tween is killed without completing, so its own final write never runs after
        /// this call.
        /// </summary>
        public void UpdateBalance(double oldBalance, double newBalance, bool force = false)
        {
            if (this.tweenBalance != null)
            {
                this.tweenBalance.Kill();
                this.tweenBalance = null;
            }

            if (force)
            {
                txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(newBalance);
            }
            else
            {
                this.tweenBalance = DWUtilsExtension.Tween(oldBalance, newBalance, 0.7f, Ease.Linear, (value) => this.txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(value), () => this.txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(newBalance));
            }
        }
        /* ---------------------- TOOL ------------------------- */

        public void StartPingSignal()
        {
            // Stops any running loop first, so repeated starts leave a single coroutine.
            StopPingSignal();

            this.pingSignalCoroutine = MonoBehaviour.StartCoroutine(SignalUpdate());
        }
        public void StopPingSignal()
        {
            if (pingSignalCoroutine != null)
            {
                MonoBehaviour.StopCoroutine(pingSignalCoroutine);
                pingSignalCoroutine = null;
            }
        }
        /// <summary>
        /// Maps milliseconds to four bands: below 50 gives index 0, 50 to 99 gives 1, 100 to 149
        /// gives 2, and 150 or more gives 3. For example, 120 ms gives index 2. spriteSignalList
        /// needs at least four sprites.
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

        /// <summary>
        /// Flips the panel's own active flag; does nothing if the panel is missing.
        /// </summary>
        public void ToggleJackpotContentActive()
        {
            if (panJackpotContent != null)
            {
                panJackpotContent.gameObject.SetActive(!panJackpotContent.gameObject.activeSelf);
            }
        }

        /// <summary>
        /// Stops at the shorter of the two lists, so extra payouts or extra labels are ignored.
        /// Convert.ToInt32 rounds half to even: 12.7 shows 13x, 2.5 shows 2x and 3.5 shows 4x.
        /// </summary>
        public void UpdateJackpotPayouts(List<double> payouts)
        {
            for (int i = 0; i < payouts.Count && i < jackpotPayouts.Count; i++)
            {
                jackpotPayouts[i].text = Convert.ToInt32(payouts[i]).ToString() + "x";
            }
        }

        private IEnumerator SignalUpdate()
        {
            // Seconds of accumulated frame time to wait for a reply before giving up on this
            // round.
            int timeOut = 5;

            while (true)
            {
                float time = 0;

                Ping ping = new Ping("172.217.27.46"); // google.com

                // Polls once per frame, adding deltaTime, until the reply arrives or 5 s of frame
                // time have passed.
                while (!ping.isDone && time < timeOut)
                {
                    time += Time.deltaTime;

                    yield return new WaitForEndOfFrame();
                }

                // On a timeout the icon keeps its last sprite.
                if (ping.isDone)
                {
                    SetPing(ping.time);

                    ping.DestroyPing();
                }

                // Pause between rounds, so one round takes from about 5 s up to about 10 s.
                yield return new WaitForSeconds(5f);
            }
        }

        /// <summary>
        /// Activates the panel, then writes to the first Text found under it.
        /// </summary>
        public void ShowBoughtJackpot(string text)
        {
            panBoughtJackpot.gameObject.SetActive(true);
            panBoughtJackpot.GetComponentInChildren<Text>().text = text;
        }

        /// <summary>
        /// Hides the bought label and shows the action panel, leaving panBuyJackpot and the toggles
        /// unchanged.
        /// </summary>
        public void ShowJackpotAction()
        {
            panBoughtJackpot.gameObject.SetActive(false);
            panJackpotAction.gameObject.SetActive(true);
        }

        /// <summary>
        /// Leaves only the action panel visible, unchecks every jackpot toggle and blanks the
        /// bought label.
        /// </summary>
        public void ShowBuyJackpotBar()
        {
            panBuyJackpot.gameObject.SetActive(false);
            panBoughtJackpot.gameObject.SetActive(false);
            panJackpotAction.gameObject.SetActive(true);

            for (int i = 0; i < jackpotToggles.Count; i++)
            {
                jackpotToggles[i].isOn = false;
            }

            panBoughtJackpot.GetComponentInChildren<Text>().text = "";
        }

        /// <summary>
        /// Same reset as ShowBuyJackpotBar, but hides the action panel as well.
        /// </summary>
        public void HideBuyJackpotBar()
        {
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
        /// Unity's implicit bool check skips either button if it is missing.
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
        /// Maps the selected id to a fixed amount: id 1 gives 100, 2 gives 500 and 3 gives 1000. No
        /// selection, or any other id, gives 0; for example, a fourth toggle on by itself returns
        /// id 4 and amount 0.
        /// </summary>
        public int GetCurrentJackpotAmount()
        {
            int id = GetCurrentJackpotId();

            switch (id)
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
        /// Returns the 1-based position of the first toggle that is on, or 0 when none is; if
        /// several are on, the lowest index wins.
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
