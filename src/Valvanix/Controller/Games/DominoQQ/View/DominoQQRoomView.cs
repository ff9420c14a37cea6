/*
 * Drives the table's shared display: countdown timer, waiting message, balance, dealer button,
 * signal icon and jackpot panels. InitTrans fetches its widgets by name from the
 * ViewSerializableContainer and must run before other methods touch them. Timer, balance and
 * waiting text each keep a single DOTween tween that is killed before a new one starts, so
 * repeated calls never leave two animations writing one label. A coroutine on this object's
 * EmptyBehaviour pings periodically and sets the signal icon from View.Resources.
 */
namespace Valvanix.Controller.Games.DominoQQ.View
{
    using System.Collections;
    using System.Collections.Generic;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;
    using PathologicalGames;
    using Valvanix.Controller.Games.DominoQQ.Network;
    using Valvanix.Controller.Games.DominoQQ.Controller;
    using CodeLib;
    using Frameworks.MVC;
    using Valvanix.View;

    public class DominoQQRoomView : UnityTransform
    {
        public DominoQQGameView View;
        public DominoQQGameController Controller
        {
            get { return View.Controller; }
        }
        public DominoQQGameNetworkInterface Network
        {
            get { return View.Controller.Network; }
        }

        public Transform dealerButton;
        public Transform defaultDealerButton;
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
        private Tweener tweenTimer;
        private Tweener tweenBalance;
        private Tweener tweenWaitingText;

        Coroutine pingSignalCoroutine;

        public DominoQQRoomView(DominoQQGameView view, Transform transform) : base(transform)
        {
            View = view;
            // Reuses an EmptyBehaviour already on the object or adds one, so StartPingSignal has a
            // component to run its coroutine on.
            MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var component = transform.GetComponent<ViewSerializableContainer>();
            dealerButton = component.GetItemComponent<Transform>("dealerButton");
            panJackpotAction = component.GetItemComponent<Transform>("panJackpotAction");
            panBoughtJackpot = component.GetItemComponent<Transform>("panBoughtJackpot");
            panJackpotContent = component.GetItemComponent<Transform>("panJackpotContent");
            defaultDealerButton = component.GetItemComponent<Transform>("defaultDealerButton");
            imgSignal = component.GetItemComponent<Image>("imgSignal");

            btnLog = component.GetItemComponent<Button>("btnLog");
            btnChat = component.GetItemComponent<Button>("btnChat");
            btnEmoticon = component.GetItemComponent<Button>("btnEmoticon");

            txtTimer = component.GetItemComponent<Text>("txtTimer");
            txtUserId = component.GetItemComponent<Text>("txtUserId");
            txtGameNo = component.GetItemComponent<Text>("txtGameNo");
            txtWaiting = component.GetItemComponent<Text>("txtWaiting");
            txtBalance = component.GetItemComponent<Text>("txtBalance");
            txtRoomTitle = component.GetItemComponent<Text>("txtRoomTitle");
            txtGlobalJackpot = component.GetItemComponent<Text>("txtGlobalJackpot");
            jackpotPayouts = new List<Text>(component.GetItemsComponent<Text>("jackpotPayouts"));
            jackpotToggles = new List<Toggle>(component.GetItemsComponent<Toggle>("jackpotToggles"));
        }

        public void ClearHand()
        {
            txtTimer.text = "";
            txtWaiting.text = "";
            // Between hands, puts the jackpot buy controls back in place of any bought message.
            ShowJackpotAction();
        }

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
                // With every toggle off, GetCurrentJackpotId returns -1 and
                // GetCurrentJackpotAmount returns 0 until a new choice is made.
                jackpotToggles[i].isOn = false;
            }
            ShowJackpotAction();
        }

        public void UpdateDealer(int dealerSeatNo)
        {
            var dealerSeatView = View.GetSeatBySeatNo(dealerSeatNo);
            if (dealerSeatView != null)
            {
                // Kills any move still running so two tweens do not fight over the button's
                // position. The new move takes 0.5 seconds.
                dealerButton.DOKill();
                dealerButton.DOMove(dealerSeatView.panDealerPosition.position, 0.5f);
            }
            else
            {
                dealerButton.DOKill();
                dealerButton.DOMove(defaultDealerButton.position, 0.5f);
            }
        }

        public void ResetDealer()
        {
            // Passes -1 so that, when no seat view is found for it, the button slides back to
            // defaultDealerButton.
            UpdateDealer(-1);
        }

        public void ShowTimer(float timer, System.Action onComplete = null)
        {
            HideTimer();
            // Counts from timer down to 0 over timer seconds and shows the ceiling, so the label
            // reads whole seconds left. With timer 10, a value of 9.3 shows "10" and 0.2 shows
            // "1".
            tweenTimer = DWUtilsExtension.Tween(timer, 0f, timer, Ease.Linear, 
                new System.Action<float>(value => txtTimer.text = System.Convert.ToString(Mathf.Ceil(value))), 
                new TweenCallback(() => { if (onComplete != null) onComplete(); }));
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

        public void ShowWaitingText(string waitingText, bool threeDot = true)
        {
            HideWaitingText();
            txtWaiting.text = waitingText;
            if (threeDot)
            {
                // Tweens the label from the plain text to the same text plus three dots over 5
                // seconds. It restarts forever (-1 loops) until HideWaitingText kills it.
                tweenWaitingText = txtWaiting.DOText(waitingText + "...", 5, true).SetLoops(-1, LoopType.Restart);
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

        public void UpdateBalance(double oldBalance, double newBalance, bool force = false)
        {
            if (tweenBalance != null)
            {
                tweenBalance.Kill();
                tweenBalance = null;
            }
            // When force is set, the final value is written at once. Otherwise the label counts
            // from oldBalance to newBalance over 0.7 seconds, and the completion callback writes
            // newBalance exactly so the last frame matches it.
            if (force)
            {
                txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(newBalance);
            }
            else
            {
                tweenBalance = DWUtilsExtension.Tween(oldBalance, newBalance, 0.7f, Ease.Linear,
                    new System.Action<double>(value => txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(value)),
                    new TweenCallback(() => txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(newBalance)));
            }
        }

        public void StartPingSignal()
        {
            // Stops any running loop first, so at most one ping coroutine is active.
            StopPingSignal();
            pingSignalCoroutine = MonoBehaviour.StartCoroutine(SignalUpdate());
        }

        public void StopPingSignal()
        {
            if (pingSignalCoroutine != null)
            {
                MonoBehaviour.StopCoroutine(pingSignalCoroutine);
                pingSignalCoroutine = null;
            }
        }

        public void SetPing(int pingTime)
        {
            // Picks the icon by round-trip time in milliseconds. Under 50 uses index 0, 50–99 uses
            // index 1, 100–149 uses index 2, and anything higher uses index 3. For example, 120 ms
            // shows index 2.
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

        public void UpdateJackpotPayouts(List<double> payouts)
        {
            // Stops at the shorter list, so extra payouts or extra labels are left as they are.
            // Convert.ToInt32 rounds to the nearest whole number, so 10.0 shows "10x".
            for (int i = 0; i < payouts.Count && i < jackpotPayouts.Count; i++)
            {
                jackpotPayouts[i].text = System.Convert.ToInt32(payouts[i]) + "x";
            }
        }

        IEnumerator SignalUpdate()
        {
            // Seconds to wait for a reply, summed from frame times.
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
                // A ping with no answer within timeOut leaves the icon unchanged.
                if (ping.isDone)
                {
                    SetPing(ping.time);
                    ping.DestroyPing();
                }
                // Pauses 5 seconds before the next ping.
                yield return new WaitForSeconds(5);
            }
        }

        public void ShowBoughtJackpot(string text)
        {
            // Only one jackpot panel is shown at a time. This one replaces the buy controls with
            // the given message.
            panBoughtJackpot.gameObject.SetActive(true);
            panJackpotAction.gameObject.SetActive(false);
            panBoughtJackpot.GetComponentInChildren<Text>().text = text;
        }

        public void ShowJackpotAction()
        {
            panBoughtJackpot.gameObject.SetActive(false);
            panJackpotAction.gameObject.SetActive(true);
        }

        public int GetCurrentJackpotAmount()
        {
            int id = GetCurrentJackpotId();
            // Maps the chosen toggle to a fixed amount. With no toggle on (id -1), or an index
            // above 2, it returns 0.
            switch (id)
            {
                case 0:
                    return 100;
                case 1:
                    return 500;
                case 2:
                    return 1000;
                default:
                    return 0;
            }
        }

        public int GetCurrentJackpotId()
        {
            // Returns the index of the first toggle that is on, or -1 if none is.
            for (int i = 0; i < jackpotToggles.Count; i++)
            {
                if (jackpotToggles[i].isOn)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
