/*
 * Drives the room header: turn countdown, animated balance, game and user labels, auto-bet toggles
 * and a network signal icon. StartTimer and UpdateBalance each run one DOTween tween at a time and
 * kill the previous one before starting a new one. StartPingSignal starts a loop on this view's
 * own MonoBehaviour. The loop pings a fixed address every few seconds and maps the round trip to a
 * sprite from CapsaResources.
 */
using System.Collections;
using Valvanix.Controller.Games.Capsa.Controller;
using Valvanix.Controller.Games.Capsa.Network;
using Valvanix.View;
using DG.Tweening;
using CodeLib;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.Capsa.View
{
    public class CapsaRoomView : UnityTransform
    {
        public CapsaGameView View;

        public Image imgSignal;

        public Button btnLog;

        public Button btnChat;

        public Button btnEmoticon;

        public Button btnLogView;

        public Toggle togAutoLastBet;

        public Toggle togAutoSideBet;

        public Text txtTimer;

        public Text txtUserId;

        public Text txtGameNo;

        public Text txtBalance;

        public Text txtRoomTitle;

        /// <summary>
        /// Running countdown tween, or null; StopTimer kills it so two countdowns never write the
        /// label at once.
        /// </summary>
        private Tweener tweenTimer;

        private Tweener tweenBalance;

        /// <summary>
        /// Handle kept so StopPingSignal can stop the exact loop it started.
        /// </summary>
        private Coroutine pingSignalCoroutine;

        public CapsaGameController Controller
        {
            get { return this.View.Controller; }
        }

        public CapsaGameNetworkInterface Network
        {
            get { return this.View.Controller.Network; }
        }

        public CapsaRoomView(CapsaGameView view, Transform transform) : base(transform)
        {
            this.View = view;
            // Reuses the EmptyBehaviour on this object or adds one, giving the view a component to
            // run its ping coroutine on.
            MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            var container = transform.GetComponent<Frameworks.MVC.ViewSerializableContainer>();
            imgSignal = container.GetItemComponent<Image>("imgSignal");
            btnLog = container.GetItemComponent<Button>("btnLog");
            btnChat = container.GetItemComponent<Button>("btnChat");
            btnEmoticon = container.GetItemComponent<Button>("btnEmoticon");
            btnLogView = container.GetItemComponent<Button>("btnLogView");
            togAutoLastBet = container.GetItemComponent<Toggle>("togAutoLastBet");
            togAutoSideBet = container.GetItemComponent<Toggle>("togAutoSideBet");
            txtTimer = container.GetItemComponent<Text>("txtTimer");
            txtUserId = container.GetItemComponent<Text>("txtUserId");
            txtGameNo = container.GetItemComponent<Text>("txtGameNo");
            txtBalance = container.GetItemComponent<Text>("txtBalance");
            txtRoomTitle = container.GetItemComponent<Text>("txtRoomTitle");
        }

        /// <summary>
        /// Only the countdown text is reset between hands; the user, game number, balance and
        /// toggles stay until ClearView.
        /// </summary>
        public void ClearHand()
        {
            txtTimer.text = "";
        }

        public void ClearView()
        {
            txtTimer.text = "";
            txtUserId.text = "";
            txtGameNo.text = "";
            txtBalance.text = "";
            txtRoomTitle.text = "";
            togAutoLastBet.isOn = false;
            togAutoSideBet.isOn = false;
            
            HideEmoLogBtn();
        }

        /// <summary>
        /// Counts down from timer to 0 over timer seconds, and the label shows the value rounded
        /// up. With 10 seconds it reads 10 until 9 seconds remain, and 1 during the last second. On
        /// completion the label is cleared and onComplete, if given, is called.
        /// </summary>
        public void StartTimer(float timer, System.Action onComplete = null)
        {
            StopTimer();
            tweenTimer = DWUtilsExtension.Tween(timer, 0f, timer, Ease.Linear,
                (float value) => txtTimer.text = Mathf.Ceil(value).ToString(),
                () =>
                {
                    txtTimer.text = string.Empty;
                    if (onComplete != null) onComplete();
                });
        }

        public void StopTimer()
        {
            if (tweenTimer != null)
            {
                tweenTimer.Kill();
                tweenTimer = null;
            }

            txtTimer.text = string.Empty;
        }

        /// <summary>
        /// With force, the final amount is written at once. Otherwise the amount counts from
        /// oldBalance to newBalance over 0.7 seconds, and completion writes newBalance again so the
        /// label ends on the exact figure. A running balance tween is killed first, so a second
        /// update restarts from the oldBalance it is given.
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
                tweenBalance = DWUtilsExtension.Tween(oldBalance, newBalance, 0.7f, Ease.Linear,
                    (double value) => txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(value),
                    () => txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(newBalance));
            }
        }

        /// <summary>
        /// Any earlier loop is stopped first, so only one ping loop runs.
        /// </summary>
        public void StartPingSignal()
        {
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

        /// <summary>
        /// Maps milliseconds to an icon: below 50 uses sprite 0, 50 to 99 sprite 1, 100 to 149
        /// sprite 2, and 150 and above sprite 3. For example, 120 ms picks sprite 2.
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

        private IEnumerator SignalUpdate()
        {
            // Seconds to wait for one ping reply before giving up on that round.
            int timeOut = 5;

            while (true)
            {
                float time = 0;
                Ping ping = new Ping("172.217.27.46");
                // Adds up frame time while polling, so the wait is bounded to about five seconds
                // even if no reply arrives.
                while (!ping.isDone && time < timeOut)
                {
                    time += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }

                // The icon changes only when a reply came back; a round that times out leaves the
                // previous icon in place.
                if (ping.isDone)
                {
                    SetPing(ping.time);
                    ping.DestroyPing();
                }

                // Pause between rounds, so each round takes five seconds plus the reply time.
                yield return new WaitForSeconds(5);
            }
        }

        /// <summary>
        /// The null checks allow prefabs that lack either button.
        /// </summary>
        public void ShowEmoLogBtn()
        {
            if (btnEmoticon) btnEmoticon.gameObject.SetActive(true);
            if (btnLogView) btnLogView.gameObject.SetActive(true);
        }
        
        public void HideEmoLogBtn()
        {
            if (btnEmoticon) btnEmoticon.gameObject.SetActive(false);
            if (btnLogView) btnLogView.gameObject.SetActive(false);
        }
    }
}
