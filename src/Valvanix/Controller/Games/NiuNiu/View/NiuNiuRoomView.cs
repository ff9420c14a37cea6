/*
 * Drives the NiuNiu room's on-screen header and overlays: room and round labels, bet limits,
 * animated balance, a countdown, the dealer marker, jackpot buy toggles and winner panel, and a
 * network-signal icon. InitTrans must run first, because it resolves every widget by name from a
 * ViewSerializableContainer and wires the button and toggle listeners that the other methods rely
 * on. Callers push values in through the Update and Show/Hide methods, and read state back through
 * GetTime and the jackpot getters. Timed effects share the MonoBehaviour host for coroutines and
 * keep one DOTween handle per animation, so a new call first kills the previous tween of the same
 * kind.
 */
using CodeLib;
using DG.Tweening;
using Valvanix.Controller.Games.NiuNiu.Logic;
using Valvanix.Manager;
using Valvanix.View;
using Frameworks.MVC;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

namespace Valvanix.Controller.Games.NiuNiu.View
{
    public class NiuNiuRoomView : UnityTransform
    {
        #region VARIABLES
        public NiuNiuGameView View;

        public Text txtRoomName;
        public Text txtGameNo;
        public Text txtUserId;
        public Text txtTimer;
        public Text txtMinMax;
        public Text txtBalance;
        public Text txtDealerMin, txtPlayerMin;

        public Text txtBuyJackpot;

        public Image imgSignal;
        
        public Button btnLog;
        public Button btnChat;
        public Button btnEmoticon;
        public Button btnTutorial;
        public Button btnSelectTable;
        public Toggle togAutoLastBet;

        public Transform panTimer;
        public Transform panDealer;

        public Image imgArrowDown;

        public Text txtJackpotWinAmount;
        public Text txtJackpotPrizeName;
        public Text txtGlobalJackpotAmount;

        public Button btnHideJackpotDetail;
        public Toggle togJackpotPayout;

        public Transform panJackpotBar;
        public Transform panJackpotWinner;
        public Transform panGlobalJackpotContent;
        public List<Text> globalJackpotPayouts;
        public List<Toggle> jackpotToggles;
        /// <summary>
        /// Private copy of the last prize list, indexed in step with jackpotToggles, so that
        /// GetCurrentJackpotAmount can map the selected toggle to its prize.
        /// </summary>
        List<int> jackpotPrizes = new List<int>();

        public Button btnHidePayInfo;
        public Transform panPayInfo;
        public Transform panChipSpace;
        /// <summary>
        /// Handles for the running balance, dealer-move and countdown tweens; each is killed and
        /// nulled before a replacement starts, so two tweens never write the same target.
        /// </summary>
        Tweener tweenBalance;
        Tweener tweenDealer;
        Tweener tweenTimer;
        /// <summary>
        /// Set at the end of InitTrans from panDealer's world position at setup time.
        /// </summary>
        Vector3 defaultDealerPosition;

        /// <summary>
        /// Handle of the running SignalUpdate loop; StartPingSignal and StopPingSignal keep at most
        /// one loop alive through it.
        /// </summary>
        Coroutine pingSignalCoroutine;
        #endregion
        #region INIT METHODS
        public NiuNiuRoomView(NiuNiuGameView view, Transform transform) : base(transform)
        {
            this.View = view;
            // Coroutines in this class are started on this component, so the transform must belong
            // to an object that can host an EmptyBehaviour; an existing one is reused rather than
            // adding a second.
            MonoBehaviour = transform.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
        }
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            // Every widget is looked up by its string key in the container, so renaming an item in
            // the prefab without changing the key here leaves the field unset.
            ViewSerializableContainer container = transform.GetComponent<ViewSerializableContainer>();
            txtRoomName = container.GetItemComponent<Text>("txtRoomName");
            txtGameNo = container.GetItemComponent<Text>("txtGameNo");
            txtUserId = container.GetItemComponent<Text>("txtUserId");
            txtBalance = container.GetItemComponent<Text>("txtBalance");
            txtBuyJackpot = container.GetItemComponent<Text>("txtBuyJackpot");
            txtMinMax = container.GetItemComponent<Text>("txtMinMax");
            txtDealerMin = container.GetItemComponent<Text>("txtDealerMin");
            txtPlayerMin = container.GetItemComponent<Text>("txtPlayerMin");

            btnLog = container.GetItemComponent<Button>("btnLog");
            btnChat = container.GetItemComponent<Button>("btnChat");
            btnEmoticon = container.GetItemComponent<Button>("btnEmoticon");
            btnTutorial = container.GetItemComponent<Button>("btnTutorial");
            btnSelectTable = container.GetItemComponent<Button>("btnSelectTable");
            togAutoLastBet = container.GetItemComponent<Toggle>("togAutoLastBet");
            imgSignal = container.GetItemComponent<Image>("imgSignal");
            panTimer = container.GetItemComponent<Transform>("panTimer");
            txtTimer = container.GetItemComponent<Text>("txtTimer");
            panDealer = container.GetItemComponent<Transform>("panDealer");
            panJackpotBar = container.GetItemComponent<Transform>("panJackpotBar");
            jackpotToggles = new List<Toggle>(container.GetItemsComponent<Toggle>("jackpotToggles"));
            panJackpotWinner = container.GetItemComponent<Transform>("panJackpotWinner");
            txtJackpotWinAmount = container.GetItemComponent<Text>("txtJackpotWinAmount");
            txtJackpotPrizeName = container.GetItemComponent<Text>("txtJackpotPrizeName");
            imgArrowDown = container.GetItemComponent<Image>("imgArrowDown");
            togJackpotPayout = container.GetItemComponent<Toggle>("togJackpotPayout");
            btnHideJackpotDetail = container.GetItemComponent<Button>("btnHideJackpotDetail");
            panGlobalJackpotContent = container.GetItemComponent<Transform>("panGlobalJackpotContent");
            txtGlobalJackpotAmount = container.GetItemComponent<Text>("txtGlobalJackpotAmount");
            globalJackpotPayouts = new List<Text>(container.GetItemsComponent<Text>("globalJackpotPayouts"));

            btnHidePayInfo = container.GetItemComponent<Button>("btnHidePayInfo");
            panPayInfo = container.GetItemComponent<Transform>("panPayInfo");
            panChipSpace = container.GetItemComponent<Transform>("panChipSpace");

            btnLog.onClick.AddListener(OnButtonLogClicked);
            btnChat.onClick.AddListener(OnButtonChatClicked);
            btnHidePayInfo.onClick.AddListener(OnPayInfoClicked);
            btnEmoticon.onClick.AddListener(OnButtonEmoticonClicked);
            btnTutorial.onClick.AddListener(OnButtonTutorialClicked);
            btnSelectTable.onClick.AddListener(OnSelectTableClicked);
            // Turning the payout toggle off, instead of hiding the panel directly, sends the
            // change through OnToggleGlobaljackpotPayout so the content panel and the arrow stay
            // in opposite states.
            btnHideJackpotDetail.onClick.AddListener(() => { togJackpotPayout.isOn = false; });
            togJackpotPayout.onValueChanged.AddListener(OnToggleGlobaljackpotPayout);
            for (int i = 0; i < jackpotToggles.Count; i++)
            {
                // The lambda drops the isOn value, so OnToggleJackpotClicked runs on both
                // selection and deselection of any jackpot toggle.
                jackpotToggles[i].onValueChanged.AddListener(isOn => OnToggleJackpotClicked());
            }

            defaultDealerPosition = panDealer.position;
        }
        #endregion
        #region PUBLIC METHODS
        #region Clear
        /// <summary>
        /// Full reset to an empty room: blanks every label, unchecks all toggles, clears the payout
        /// multipliers, then runs each hide routine and stops the timer, and also hides both the
        /// emoticon and log buttons.
        /// </summary>
        public void ClearView()
        {
            txtBuyJackpot.text = string.Empty;
            txtRoomName.text = string.Empty;
            txtMinMax.text = string.Empty;
            txtUserId.text = string.Empty;
            txtGameNo.text = string.Empty;
            txtBalance.text = string.Empty;
            txtDealerMin.text = string.Empty;
            txtPlayerMin.text = string.Empty;
            togAutoLastBet.isOn = false;
            togJackpotPayout.isOn = false;
            txtGlobalJackpotAmount.text = string.Empty;
            panGlobalJackpotContent.gameObject.SetActive(false);

            for (int i = 0; i < jackpotToggles.Count; i++)
            {
                jackpotToggles[i].isOn = false;
            }

            for (int i = 0; i < globalJackpotPayouts.Count; i++)
            {
                globalJackpotPayouts[i].text = string.Empty;
            }

            HideBuyJackpotBar();
            HideBoughtJackpot();
            HideJackpotWinner();
            HideToggleLastBet();
            HidePayInfo();
            StopTimer();
            ShowHideEmoLogBtn(false, false);
        }
        /// <summary>
        /// Narrower reset than ClearView: it only stops the countdown, hides the winner panel and
        /// clears the bought-jackpot text, leaving room labels, limits and toggles untouched.
        /// </summary>
        public void ClearHand()
        {
            StopTimer();
            HideJackpotWinner();
            HideBoughtJackpot();
        }
        #endregion
        #region Update

        public void UpdateUserId(string userId)
        {
            txtUserId.text = userId;
        }

        public void UpdateBalance(double oldBalance, double newBalance)
        {
            // When the balance label is inactive in the hierarchy, no tween starts and the text
            // keeps its old value until a later call.
            if (!txtBalance.gameObject.activeInHierarchy) return;

            if (tweenBalance != null)
            {
                // Kill(false) stops the old tween without running its completion, so the previous
                // target is never written; the new tween starts from the oldBalance argument, not
                // from whatever the label last showed.
                tweenBalance.Kill(false);
                tweenBalance = null;
            }

            // Counts the label from oldBalance to newBalance over half a second; the completion
            // callback writes newBalance exactly, so the label ends on the true value even if the
            // last frame's value fell short.
            tweenBalance = oldBalance.Tween(newBalance, 0.5f, DG.Tweening.Ease.Linear,
                (value) => txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(value),
                () => txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(newBalance));
        }

        public void UpdateRoomName(string roomName)
        {
            txtRoomName.text = roomName;
        }

        public void UpdateGameNo(int gameNo)
        {
            txtGameNo.text = DWLocalizationManager.GetString("P_PER") + ": " + gameNo;
        }

        public void UpdateMinMaxBet(double minBet, double maxBet, double minPlayerBalance, double minDealerBalance)
        {
            txtMinMax.text = string.Format("{0}: {1}/{2}", DWLocalizationManager.GetString("sb_Min_Max")
                , DWUtils.ConvertToCurrencyWithoutFloating(minBet)
                , DWUtils.ConvertToCurrencyWithoutFloating(maxBet));

            txtPlayerMin.text = string.Format("{0}: {1}", DWLocalizationManager.GetString("sb_MinPlayer"),
                DWUtils.ConvertToCurrencyWithoutFloating(minPlayerBalance));

            txtDealerMin.text = string.Format("{0}: {1}", DWLocalizationManager.GetString("sb_MinDealer"),
                DWUtils.ConvertToCurrencyWithoutFloating(minDealerBalance));
        }

        public void UpdateJackpotPrizeList(List<int> prizeList)
        {
            // The list is copied, so later changes the caller makes to prizeList do not change
            // what GetCurrentJackpotAmount returns.
            this.jackpotPrizes = new List<int>(prizeList);
            // Bounded by both counts: with five prizes and three toggles only the first three
            // labels are written, while jackpotPrizes still keeps all five.
            for (int i = 0; i < prizeList.Count && i < jackpotToggles.Count; i++)
            {
                var text = jackpotToggles[i].GetComponentInChildren<Text>();
                if (text != null)
                {
                    text.text = DWUtils.ConvertToCurrencyWithoutFloating(prizeList[i]);
                }
            }
        }

        public void UpdateGlobalJackpotPayouts(List<int> payouts)
        {
            for (int i = 0; i < payouts.Count && i < globalJackpotPayouts.Count; i++)
            {
                // Payout 10 shows as "= 10x"; labels past the end of payouts keep their earlier
                // text.
                globalJackpotPayouts[i].text = "= " + payouts[i] + "x";
            }
        }

        public void UpdateGlobalJackpotAmount(double amount)
        {
            txtGlobalJackpotAmount.text = DWUtils.ConvertToCurrencyWithoutFloating(amount);
        }

        public void UpdateDealerButton(int seatNo)
        {
            var views = this.View.Seats;

            // Every seat's dealer button is hidden first; this method only moves the shared
            // panDealer marker and never re-shows a seat button.
            for (int i = 0; i < views.Count; i++)
            {
                views[i].HideDealerButton();
            }

            if (tweenDealer != null)
            {
                tweenDealer.Kill(false);
                tweenDealer = null;
            }
            
            var seatView = this.View.GetSeatBySeatNo(seatNo);
            if (seatView != null)
            {
                // Slides the marker to the seat's own dealer anchor in 0.25 seconds.
                tweenDealer = panDealer.DOMove(seatView.panDealer.transform.position, 0.25f).Play();
            }
            else
            {
                // When seatNo matches no seat, the marker slides to its parent's position instead.
                tweenDealer = panDealer.DOMove(panDealer.parent.position, 0.25f).Play();                
            }
        }

        #endregion
        #region Timer
        /// <summary>
        /// Any running countdown is stopped first, so a restart never leaves two tweens writing
        /// txtTimer.
        /// </summary>
        public void StartTimer(float timer, System.Action onComplete = null)
        {
            StopTimer();

            panTimer.gameObject.SetActive(true);

            // Tweens from timer down to zero over timer seconds and shows the ceiling of each
            // value: at 9.3 seconds left the label reads "10". On finishing it stops itself, which
            // hides the panel, and then runs onComplete if one was given.
            tweenTimer = timer.Tween(0.0f, timer, Ease.Linear, value => txtTimer.text = Mathf.Ceil(value).ToString(), () =>
            {
                StopTimer();

                if (onComplete != null) onComplete();
            });
        }

        public void StopTimer()
        {
            if (tweenTimer != null)
            {
                tweenTimer.Kill(false);
                tweenTimer = null;
            }
            // Clearing the text here is what makes GetTime return 0 once no countdown is running.
            txtTimer.text = string.Empty;

            panTimer.gameObject.SetActive(false);
        }
        #endregion
        #region UIDependency

        /// <summary>
        /// The auto-last-bet toggle is forced off each time it is shown or hidden, so it never
        /// carries a checked state across into a new appearance.
        /// </summary>
        public void ShowToggleLastBet()
        {
            togAutoLastBet.isOn = false;
            togAutoLastBet.gameObject.SetActive(true);
        }

        public void HideToggleLastBet()
        {
            togAutoLastBet.isOn = false;
            togAutoLastBet.gameObject.SetActive(false);
        }

        /// <summary>
        /// Flips the payout panel directly without touching togJackpotPayout or the arrow image,
        /// unlike the toggle-driven path.
        /// </summary>
        public void ToggleGlobalJackpotContentActive()
        {
            bool isActive = panGlobalJackpotContent.gameObject.activeSelf;
            panGlobalJackpotContent.gameObject.SetActive(!isActive);
        }
        public void ShowBoughtJackpot(double amount, int multiplier)
        {
            if (amount > 0)
            {
                // The multiplier suffix appears only above 1: amount 500 with multiplier 3 gives
                // the Buy_JP text, then the formatted 500, then " x 3"; with multiplier 1 the
                // suffix is dropped. An amount of zero or less clears the label.
                txtBuyJackpot.text = string.Format("{0}: {1}", DWLocalizationManager.GetString("Buy_JP"), DWUtils.ConvertToCurrencyWithoutFloating(amount) + (multiplier > 1 ? " x " + multiplier : ""));
            }
            else
            {
                txtBuyJackpot.text = string.Empty;
            }

        }

        public void HideBoughtJackpot()
        {
            txtBuyJackpot.text = string.Empty;
        }

        public void ShowJackpotWinner(string prizeName, double winAmount)
        {
            // The panel is hidden and its tweens killed before the animation coroutine starts.
            this.HideJackpotWinner();
            MonoBehaviour.StartCoroutine(this.ShowJackpotAnimation(prizeName, winAmount));
        }

        System.Collections.IEnumerator ShowJackpotAnimation(string prizeName, double winAmount)
        {
            // Suspends once before filling the winner panel.
            yield return new WaitForSeconds(0f);

            txtJackpotWinAmount.text = DWUtils.ConvertToCurrencyWithoutFloating(winAmount);
            txtJackpotPrizeName.text = NiuNiuGameLogic.GetJackpotPrizeName(prizeName);

            panJackpotWinner.gameObject.SetActive(true);
            panJackpotWinner.DOKill();
            // Scales the panel toward 1 over one second; the panel then stays up for three seconds
            // in total before the coroutine hides it.
            panJackpotWinner.DOScale(1.0f, 1.0f);
            
            yield return new WaitForSeconds(3f);

            panJackpotWinner.gameObject.SetActive(false);
        }

        public void HideJackpotWinner()
        {
            panJackpotWinner.DOKill();

            panJackpotWinner.gameObject.SetActive(false);
        }

        public void ShowJackpotAction()
        {
            txtBuyJackpot.text = string.Empty;
        }

        public void ShowBuyJackpotBar()
        {
            panJackpotBar.gameObject.SetActive(true);

            // Each time the bar opens, all tiers start unselected, so GetCurrentJackpotId returns
            // -1 until the player picks one.
            for (int i = 0; i < jackpotToggles.Count; i++)
            {
                jackpotToggles[i].isOn = false;
            }
        }

        public void HideBuyJackpotBar()
        {
            panJackpotBar.gameObject.SetActive(false);
            txtBuyJackpot.text = string.Empty;

            for (int i = 0; i < jackpotToggles.Count; i++)
            {
                jackpotToggles[i].isOn = false;
            }
        }

        public void UntoggleJackpot()
        {
            for (int i = 0; i < jackpotToggles.Count; i++)
            {
                // Only toggles that are on are set off, so onValueChanged fires only for toggles
                // whose state actually changes.
                if (jackpotToggles[i].isOn)
                {
                    jackpotToggles[i].isOn = false;
                }
            }
        }

        public void StartPingSignal()
        {
            // Stopping first keeps at most one SignalUpdate loop running.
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
            // Maps round-trip milliseconds to one of four sprites: under 50 uses index 0, 50–99
            // index 1, 100–149 index 2, and 150 or more index 3; for example, 120 ms selects index
            // 2. The spriteSignalList must hold at least four entries.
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
        #endregion
        #endregion
        #region PRIVATE METHODS
        #region Button
        private void OnButtonChatClicked()
        {
        }

        private void OnPayInfoClicked()
        {
            this.HidePayInfo();
        }

        private void OnButtonLogClicked()
        {
            this.View.LogView.Show();
        }

        private void OnButtonEmoticonClicked()
        {
            this.View.EmoticonView.Show();
        }

        private void OnSelectTableClicked()
        {
        }

        private void OnButtonTutorialClicked()
        {
            string languageCode = DWLocalizationManager.GetCurrentLanguageCode();
            // The language code "ko" is passed on as "kr"; every other code goes through
            // unchanged.
            languageCode = (languageCode == "ko" ? "kr" : languageCode);
            string gameKey = "superbull";

            // The placeholders are numbered out of order, so the time value goes in the query and
            // the game key after "#": for example "link?lang=kr&t=12.5#" followed by the key.
            // Time.timeSinceLevelLoad gives the t parameter a different value on each click.
            string url = string.Format("{0}?lang={1}&t={3}#{2}", DWGlobal.Instance.ApplicationInfo.TutorialLink,
                languageCode, gameKey, Time.timeSinceLevelLoad);

            DW.Utils.OpenWebView(url);
        }
        #endregion
        #region Toggle
        private void OnToggleJackpotClicked()
        {
        }

        private void OnToggleGlobaljackpotPayout(bool isOn)
        {
            // The content panel and the down arrow always take opposite visibility.
            panGlobalJackpotContent.gameObject.SetActive(isOn);
            imgArrowDown.gameObject.SetActive(!isOn);
        }
        #endregion
        public void ShowHideEmoLogBtn(bool activebtnEmo, bool activebtnLog)
        {
            // Each button is checked as a Unity object first, so a missing button is skipped
            // rather than dereferenced.
            if (btnEmoticon)
                btnEmoticon.gameObject.SetActive(activebtnEmo);
            if (btnLog)
                btnLog.gameObject.SetActive(activebtnLog);
        }

        System.Collections.IEnumerator SignalUpdate()
        {
            // Each round waits at most 5 seconds, measured by adding frame deltaTime, for the ping
            // to finish.
            int timeOut = 5;
            while (true)
            {
                float time = 0f;
                Ping ping = new Ping("172.217.27.46");
                while (!ping.isDone && time < timeOut)
                {
                    time += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }

                // On a timeout the sprite keeps its previous value; only a finished ping updates
                // it.
                if (ping.isDone)
                {
                    SetPing(ping.time);
                    ping.DestroyPing();
                }

                // Waits 5 seconds between rounds; the loop never ends on its own and runs until
                // StopPingSignal stops it.
                yield return new WaitForSeconds(5f);
            }
        }

        public void ShowPayInfo()
        {
            panPayInfo.gameObject.SetActive(true);
        }

        public void HidePayInfo()
        {
            panPayInfo.gameObject.SetActive(false);
        }

        public int GetTime()
        {
            // Reads back the whole number that the countdown last wrote; an empty label, after
            // StopTimer or before any start, gives 0.
            if (!string.IsNullOrEmpty(txtTimer.text))
            {
                return System.Convert.ToInt32(txtTimer.text);
            }
            return 0;
        }

        public int GetCurrentJackpotAmount()
        {
            // If no tier is selected the id is -1, or it may fall outside a shorter prize list;
            // both cases return 0.
            int index = GetCurrentJackpotId();
            if (index >= 0 && index < jackpotPrizes.Count)
            {
                return jackpotPrizes[index];
            }

            return 0;
        }

        public int GetCurrentJackpotId()
        {
            // Returns the lowest index among the toggles that are on, or -1 when none is on.
            for (int i = 0; i < jackpotToggles.Count; i++)
            {
                if (jackpotToggles[i].isOn)
                {
                    return i;
                }
            }

            return -1;
        }
        #endregion
    }
}
