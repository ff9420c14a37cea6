/*
 * Binds the room screen's widgets to fields and drives them. InitTrans resolves every widget by
 * string key through ViewSerializableContainer, and the other methods dereference those fields, so
 * it has to have run before any of them. After that, the methods only set text, switch panels on
 * or off, and start or stop tweens and a coroutine. The timer and balance animations are tweeners
 * held in fields, so starting a new one kills the running one first. The jackpot bar is a group of
 * panels plus a toggle list; the index of the checked toggle gives the chosen jackpot id and
 * stake.
 */
namespace Valvanix.Controller.Games.Chinese.View
{
    using Frameworks.MVC;
    using Valvanix.Controller.Games.Chinese.Controller;
    using Valvanix.Controller.Games.Chinese.Network;
    using Valvanix.View;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;

    public class ChineseRoomView : CodeLib.UnityTransform
    {
        /// <summary>
        /// Both shortcuts go through View on every read, so they fail if View is null or its
        /// Controller has not been assigned yet.
        /// </summary>
        public ChineseGameController Controller { get => View.Controller; }
        public ChineseGameNetworkInterface Network { get => View.Controller.Network; }

        // Room
        public ChineseGameView View;
        public Image imgSignal;
        public Button btnLog;
        public Button btnChat;
        public Button btnEmoticon;
        public Button btnLogView;
        public Text txtTimer;
        public Text txtUserId;
        public Text txtGameNo;
        public Text txtBalance;
        public Text txtRoomTitle;
        public Text txtGlobalJackpot;
        public List<Toggle> jackpotToggles = new List<Toggle>();
        public List<Text> jackpotPayouts = new List<Text>();
        public Transform panBuyJackpot;
        public Transform panJackpotAction;
        public Transform panJackpotContent;
        public Transform panBoughtJackpot;
        public Transform panJackpotReward;
        public Text winJPUser;
        public Text winJPMoney;
        public Text txtGameState;
        /// <summary>
        /// Handles to running animations and the ping loop, kept so that a restart or the matching
        /// Stop method can end them before a second one writes the same widget.
        /// </summary>
        Tweener tweenTimer;
        Tweener tweenBalance;
        Coroutine pingSignalCoroutine;

        /// <summary>
        /// Root of the payout information popup; both SetValuePayout methods read its container
        /// again on each call.
        /// </summary>
        public Transform payoutPanel;

        public ChineseRoomView(ChineseGameView view, Transform transform) : base(transform)
        {
            View = view;
            // Reuses an EmptyBehaviour already on the GameObject or adds one, giving this plain
            // class a MonoBehaviour to host the SignalUpdate coroutine.
            MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            // Every lookup goes by string key in the prefab's container; a key that no longer
            // matches an item leaves its field unset, and the first method touching that field
            // breaks.
            var container = transform.GetComponent<ViewSerializableContainer>();
            imgSignal = container.GetItemComponent<Image>("imgSignal");
            btnLog = container.GetItemComponent<Button>("btnLog");
            btnChat = container.GetItemComponent<Button>("btnChat");
            btnEmoticon = container.GetItemComponent<Button>("btnEmoticon");
            btnLogView = container.GetItemComponent<Button>("btnLogView");
            txtTimer = container.GetItemComponent<Text>("txtTimer");
            txtUserId = container.GetItemComponent<Text>("txtUserId");
            txtGameNo = container.GetItemComponent<Text>("txtGameNo");
            txtBalance = container.GetItemComponent<Text>("txtBalance");
            txtRoomTitle = container.GetItemComponent<Text>("txtRoomTitle");
            txtGlobalJackpot = container.GetItemComponent<Text>("txtGlobalJackpot");
            // The returned items are copied into new lists, and their order defines jackpot
            // indexes: toggle i becomes id i+1 in GetCurrentJackpotId, and label i shows payout i
            // in UpdateJackpotPayouts.
            jackpotPayouts = new List<Text>(container.GetItemsComponent<Text>("jackpotPayouts"));
            jackpotToggles = new List<Toggle>(container.GetItemsComponent<Toggle>("jackpotToggles"));
            panBuyJackpot = container.GetItemComponent<Transform>("panBuyJackpot");
            panJackpotAction = container.GetItemComponent<Transform>("panJackpotAction");
            panBoughtJackpot = container.GetItemComponent<Transform>("panBoughtJackpot");
            panJackpotContent = container.GetItemComponent<Transform>("panJackpotContent");
            panJackpotReward = container.GetItemComponent<Transform>("panJackpotReward");
            // The reward panel carries its own container, so the winner name and amount texts are
            // looked up there rather than in the room container.
            var rootJackpotReward = panJackpotReward.GetComponent<ViewSerializableContainer>();
            winJPUser = rootJackpotReward.GetItemComponent<Text>("winJPUser");
            winJPMoney = rootJackpotReward.GetItemComponent<Text>("winJPMoney");
            txtGameState = container.GetItemComponent<Text>("txtGameState");

            //setup panel
            //startSetup
            payoutPanel = container.GetItemComponent<Transform>("payoutPanel");
            var rootPayoutPanel = payoutPanel.GetComponent<ViewSerializableContainer>();
            var panelButtonClose = rootPayoutPanel.GetItemComponent<Button>("btnClose");
            var panelOverlayClose = rootPayoutPanel.GetItemComponent<Button>("overlayClose");
            // Close button and overlay are optional in the prefab, and Unity's bool conversion
            // skips wiring when either is missing. Both only hide the payout panel; no method in
            // this class shows it again.
            if (panelButtonClose)
                panelButtonClose.onClick.AddListener(() => rootPayoutPanel.gameObject.SetActive(false));
            if (panelOverlayClose)
                panelOverlayClose.onClick.AddListener(() => rootPayoutPanel.gameObject.SetActive(false));
            //StopSetUp
        }

        /// <summary>
        /// Resets only per-hand state (the countdown and the state label) and leaves user, balance
        /// and jackpot widgets as they are, unlike ClearView.
        /// </summary>
        public void ClearHand()
        {
            txtTimer.text = "";
            SetGameState(string.Empty);
        }

        public void ClearView()
        {
            txtTimer.text = "";
            txtUserId.text = "";
            txtGameNo.text = "";
            txtBalance.text = "";
            txtRoomTitle.text = "";
            txtGlobalJackpot.text = "";
            SetGameState(string.Empty);
            panJackpotContent.gameObject.SetActive(false);
            for (int i = 0; i < jackpotToggles.Count; i++)
            {
                jackpotToggles[i].isOn = false;
            }
            // Hides all three purchase panels, unchecks the toggles and empties the bought-jackpot
            // text, then hides the emoticon and log buttons.
            HideBuyJackpotBar();
            HideEmoLogBtn();
        }

        /// <summary>
        /// Judging by the argument pattern shared with UpdateBalance, the tween runs from timer
        /// down to 0 over timer seconds and shows the ceiling of the remaining value. With timer
        /// 10, a value of 9.2 shows "10" and 0.4 shows "1". The label is blanked before onComplete
        /// runs. StopTimer first ends any earlier countdown so two tweens never write txtTimer.
        /// </summary>
        public void StartTimer(float timer, Action onComplete = null)
        {
            StopTimer();
            tweenTimer = timer.Tween(0f, timer, Ease.Linear, value => txtTimer.text = Convert.ToString(Mathf.Ceil(value)), () =>
            {
                txtTimer.text = string.Empty;
                onComplete?.Invoke();
            });
        }

        /// <summary>
        /// Works when no countdown is running; the label is blanked either way.
        /// </summary>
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
        /// Kills any running balance tween first, so an older animation cannot overwrite the new
        /// figure. With force the final value is written at once. Otherwise the text counts from
        /// oldBalance to newBalance over 0.7 seconds, and the completion callback writes newBalance
        /// so the label ends on the exact amount.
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
                tweenBalance = oldBalance.Tween(newBalance, 0.7f, Ease.Linear, value => txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(value),
                    () => txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(newBalance));
            }
        }

        /// <summary>
        /// Restarts rather than stacks: an earlier loop is stopped first, so only one SignalUpdate
        /// runs per view.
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
        /// Maps round-trip milliseconds to one of four sprites. Below 50 uses index 0, 50 to 99
        /// index 1, 100 to 149 index 2, and 150 or more index 3; for example 120 ms picks index 2.
        /// A negative value also lands on index 0. spriteSignalList needs at least four entries.
        /// </summary>
        public void SetPing(int pingTime)
        {
            if (pingTime < 50) imgSignal.sprite = View.Resources.spriteSignalList[0];
            else if (pingTime < 100) imgSignal.sprite = View.Resources.spriteSignalList[1];
            else if (pingTime < 150) imgSignal.sprite = View.Resources.spriteSignalList[2];
            else imgSignal.sprite = View.Resources.spriteSignalList[3];
        }

        /// <summary>
        /// Loops until StopPingSignal ends it. Each round sends a ping to a fixed address and polls
        /// it once per frame until it finishes or 5 seconds of summed frame time pass. The result
        /// is applied only if the ping finished, then the loop waits 5 seconds before the next
        /// round. A ping that runs out of time leaves the previous sprite showing.
        /// </summary>
        private IEnumerator SignalUpdate()
        {
            int timeOut = 5;
            while (true)
            {
                float time = 0;
                Ping ping = new Ping("172.217.27.46"); //Google.com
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
                yield return new WaitForSeconds(5f);
            }
        }

        /// <summary>
        /// Does nothing when the panel reference is missing; otherwise flips the panel's own active
        /// flag (activeSelf, not activeInHierarchy).
        /// </summary>
        public void ToggleJackpotContentActive()
        {
            if (panJackpotContent != null)
            {
                panJackpotContent.gameObject.SetActive(!panJackpotContent.gameObject.activeSelf);
            }
        }

        /// <summary>
        /// Pairs values with labels by index and stops at the shorter list, so extra values or
        /// extra labels are ignored. Convert.ToInt32 rounds to the nearest integer with halves
        /// going to even, so 2.5 shows "2x" and 3.5 shows "4x".
        /// </summary>
        public void UpdateJackpotPayouts(List<double> payouts)
        {
            for (int i = 0; i < payouts.Count && i < jackpotPayouts.Count; i++)
            {
                jackpotPayouts[i].text = (Convert.ToInt32(payouts[i])).ToString() + "x";
            }
        }

        /// <summary>
        /// Only shows the bought notice and leaves the action panel as it is; the first Text found
        /// on or under panBoughtJackpot receives the message.
        /// </summary>
        public void ShowBoughtJackpot(string text)
        {
            panBoughtJackpot.gameObject.SetActive(true);
            panBoughtJackpot.GetComponentInChildren<Text>().text = text;
        }

        /// <summary>
        /// Switches from the bought notice back to the action panel; panBuyJackpot itself is left
        /// untouched.
        /// </summary>
        public void ShowJackpotAction()
        {
            panBoughtJackpot.gameObject.SetActive(false);
            panJackpotAction.gameObject.SetActive(true);
        }

        /// <summary>
        /// Opens the purchase bar in its starting state: no toggle is checked, so
        /// GetCurrentJackpotId returns 0 until one is picked, and the bought text is empty. Setting
        /// isOn raises each toggle's onValueChanged listeners.
        /// </summary>
        public void ShowBuyJackpotBar()
        {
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
        /// Mirror of ShowBuyJackpotBar with all three panels hidden. Toggles and the bought text
        /// are reset the same way, so a later show starts from the same state.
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
        /// Each button is optional in the prefab and is skipped when absent.
        /// </summary>
        public void ShowEmoLogBtn()
        {
            if (btnEmoticon)
                btnEmoticon.gameObject.SetActive(true);
            if (btnLogView)
                btnLogView.gameObject.SetActive(true);
        }

        public void HideEmoLogBtn()
        {
            if (btnEmoticon)
                btnEmoticon.gameObject.SetActive(false);
            if (btnLogView)
                btnLogView.gameObject.SetActive(false);
        }

        /// <summary>
        /// Both texts are written even when _active is false, so hiding the panel with empty
        /// strings also clears the last winner shown.
        /// </summary>
        public void ActiveJackpotReward(bool _active, string _user, string _money)
        {
            panJackpotReward.gameObject.SetActive(_active);
            winJPUser.text = _user;
            winJPMoney.text = _money;
        }

        public void SetGameState(string strstate)
        {
            txtGameState.text = strstate;
        }

        /// <summary>
        /// Looks the ten labels up again on every call, through payoutPanel's container and its
        /// PayoutSettingItem child, instead of caching them. Each parameter goes to the label of
        /// the same name, so callers must pass arguments in signature order.
        /// </summary>
        public void SetValuePayoutSetting(string _frontValue_1, string _middleValue_1, string _middleValue_2,
                string _middleValue_3, string _middleValue_4, string _backValue_1, string _backValue_2, string _backValue_3,
                string _scoopValue_1, string _homerunValue_1)
        {
            //setup panel
            //startSetup
            ViewSerializableContainer rootPayoutPanel = payoutPanel.GetComponent<ViewSerializableContainer>();
            ViewSerializableContainer payoutSettingItem = rootPayoutPanel.GetItemComponent<ViewSerializableContainer>("PayoutSettingItem");
            var frontValue_1 = payoutSettingItem.GetItemComponent<Text>("frontValue_1");
            var middleValue_1 = payoutSettingItem.GetItemComponent<Text>("middleValue_1");
            var middleValue_2 = payoutSettingItem.GetItemComponent<Text>("middleValue_2");
            var middleValue_3 = payoutSettingItem.GetItemComponent<Text>("middleValue_3");
            var middleValue_4 = payoutSettingItem.GetItemComponent<Text>("middleValue_4");
            var backValue_1 = payoutSettingItem.GetItemComponent<Text>("backValue_1");
            var backValue_2 = payoutSettingItem.GetItemComponent<Text>("backValue_2");
            var backValue_3 = payoutSettingItem.GetItemComponent<Text>("backValue_3");
            var scoopValue_1 = payoutSettingItem.GetItemComponent<Text>("scoopValue_1");
            var homerunValue_1 = payoutSettingItem.GetItemComponent<Text>("homerunValue_1");
            //StopSetUp


            //startValue
            frontValue_1.text = _frontValue_1;
            middleValue_1.text = _middleValue_1;
            middleValue_2.text = _middleValue_2;
            middleValue_3.text = _middleValue_3;
            middleValue_4.text = _middleValue_4;
            backValue_1.text = _backValue_1;
            backValue_2.text = _backValue_2;
            backValue_3.text = _backValue_3;
            scoopValue_1.text = _scoopValue_1;
            homerunValue_1.text = _homerunValue_1;
            //stopValue
        }

        /// <summary>
        /// Same pattern as SetValuePayoutSetting for the twelve royalty labels; the child container
        /// key string must match the prefab item name exactly as written.
        /// </summary>
        public void SetValuePayoutRoyalty(string _dragonValue_1, string _alldroadwaysName_1,
            string _threestraightflushesValue_1, string _threequadsValue_1, string _allhighsValue_1,
            string _alllowValue_1, string _fullcoloredValue_1, string _fourtriplesValue_1, string _sixpairsValue_1,
            string _threestraightsValue_1, string _threeflushesValue_1, string _nodroadwayValue_1)
        {
            //setup panel
            //startSetup
            ViewSerializableContainer rootPayoutPanel = payoutPanel.GetComponent<ViewSerializableContainer>();
            ViewSerializableContainer payoutRoyaltyItem = rootPayoutPanel.GetItemComponent<ViewSerializableContainer>("PayouRoyaltytItem");
            var dragonValue_1 = payoutRoyaltyItem.GetItemComponent<Text>("dragonValue_1");
            var alldroadwaysName_1 = payoutRoyaltyItem.GetItemComponent<Text>("alldroadwaysName_1");
            var threestraightflushesValue_1 = payoutRoyaltyItem.GetItemComponent<Text>("threestraightflushesValue_1");
            var threequadsValue_1 = payoutRoyaltyItem.GetItemComponent<Text>("threequadsValue_1");
            var allhighsValue_1 = payoutRoyaltyItem.GetItemComponent<Text>("allhighsValue_1");
            var alllowValue_1 = payoutRoyaltyItem.GetItemComponent<Text>("alllowValue_1");
            var fullcoloredValue_1 = payoutRoyaltyItem.GetItemComponent<Text>("fullcoloredValue_1");
            var fourtriplesValue_1 = payoutRoyaltyItem.GetItemComponent<Text>("fourtriplesValue_1");
            var sixpairsValue_1 = payoutRoyaltyItem.GetItemComponent<Text>("sixpairsValue_1");
            var threestraightsValue_1 = payoutRoyaltyItem.GetItemComponent<Text>("threestraightsValue_1");
            var threeflushesValue_1 = payoutRoyaltyItem.GetItemComponent<Text>("threeflushesValue_1");
            var nodroadwayValue_1 = payoutRoyaltyItem.GetItemComponent<Text>("nodroadwayValue_1");
            //StopSetUp

            //startValue
            dragonValue_1.text = _dragonValue_1;
            alldroadwaysName_1.text = _alldroadwaysName_1;
            threestraightflushesValue_1.text = _threestraightflushesValue_1;
            threequadsValue_1.text = _threequadsValue_1;
            allhighsValue_1.text = _allhighsValue_1;
            alllowValue_1.text = _alllowValue_1;
            fullcoloredValue_1.text = _fullcoloredValue_1;
            fourtriplesValue_1.text = _fourtriplesValue_1;
            sixpairsValue_1.text = _sixpairsValue_1;
            threestraightsValue_1.text = _threestraightsValue_1;
            threeflushesValue_1.text = _threeflushesValue_1;
            nodroadwayValue_1.text = _nodroadwayValue_1;
            //stopValue
        }

        /// <summary>
        /// Derives the stake from the checked toggle: the first gives 100, the second 500, the
        /// third 1000. No toggle checked, or a fourth or later toggle, gives 0.
        /// </summary>
        public int GetCurrentJackpotAmount()
        {
            var jpId = GetCurrentJackpotId();
            switch (jpId)
            {
                case 1: return 100;
                case 2: return 500;
                case 3: return 1000;
                default: return 0;
            }
        }

        /// <summary>
        /// Returns the 1-based index of the first checked toggle, or 0 when none is on. With
        /// several checked, the lowest index wins; for example, toggles 2 and 3 both on gives 2.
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
