/*
 * Runs the room header and jackpot area of the table. InitTrans binds labels, buttons and jackpot
 * toggles. DOTween animates the countdown, waiting text, balance and dealer button, and a
 * repeating ping coroutine measures latency. Each animated element has its own tweener field, and
 * each show or update call kills the running tween first so only one writes at a time. The
 * coroutine runs on an EmptyBehaviour held in MonoBehaviour, so starting and stopping it use the
 * same host. The chosen jackpot is read back from the toggles as a 1-based id and mapped to a
 * fixed amount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using CodeLib;
using CodeLib.Controller.Common;
using Valvanix.Common;
using Valvanix.Controller.Games.CemeKeliling.Controller;
using Valvanix.Controller.Games.CemeKeliling.Network;
using Valvanix.Manager;
using Valvanix.View;
using Frameworks.MVC;
using Ralnerex.UI;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;
using SmartFoxClientAPI.Data;

namespace Valvanix.Controller.Games.CemeKeliling.View
{
	public class KelilingRoomView : UnityTransform
	{
		public KelilingGameView View;
		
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

		private Tweener tweenTimer;
		private Tweener tweenBalance;
		private Tweener tweenWaitingText;

		public KelilingGameController Controller { get => View.Controller; }
        public KelilingGameNetworkInterface Network { get => View.Controller.Network; }

        private Coroutine pingSignalCoroutine;

        public KelilingRoomView(KelilingGameView view, Transform transform) : base(transform)
		{
			View = view;

			// Reuses an existing EmptyBehaviour if the object already has one, else adds it,
			// giving this plain class a component to start and stop coroutines on.
			MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
		}

		public override void InitTrans(Transform transform)
		{
			base.InitTrans(transform);
			
			var container = transform.GetComponent<ViewSerializableContainer>();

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

			jackpotPayouts = new List<Text>(container.GetItemsComponent<Text>("jackpotPayouts"));
			jackpotToggles = new List<Toggle>(container.GetItemsComponent<Toggle>("jackpotToggles"));
			togAutoLastBet = container.GetItemComponent<Toggle>("togAutoLastBet");

			panJackpotReward = container.GetItemComponent<Transform>("panJackpotReward");
			
			
			// The reward panel carries its own container, so its two labels are looked up there
			// rather than in this view's container.
			var containerReward = panJackpotReward.GetComponent<ViewSerializableContainer>();
			winJPUser = containerReward.GetItemComponent<Text>("winJPUser");
			winJPMoney = containerReward.GetItemComponent<Text>("winJPMoney");
		}

		public void ActiveJackpotReward(bool _active, string _user, string _money)
        {
			// Labels are written even when hiding, so passing false with empty strings also clears
			// them.
			panJackpotReward.gameObject.SetActive(_active);
			winJPUser.text = _user;
			winJPMoney.text = _money;
		}
		
		/// <summary>
		/// Clears the countdown and waiting labels and brings back the jackpot action panel, hiding
		/// the bought-jackpot panel.
		/// </summary>
		public void ClearHand()
		{
			txtTimer.text = "";
			txtWaiting.text = "";

			ShowJackpotAction();
		}

		/// <summary>
		/// Full reset: clears every label, closes the jackpot content, unchecks all toggles, and
		/// hides the jackpot bar and the emoticon and log buttons.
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

			for (var i = 0; i < jackpotToggles.Count; i++) {
				jackpotToggles[i].isOn = false;
			}
			
			HideBuyJackpotBar();
			HideEmoLogBtn();
		}

		public void UpdateDealer(int dealerSeatNo)
		{
			var dealerSeat = View.GetSeatBySeatNo(dealerSeatNo);
			if (dealerSeat != null)
			{
				// Killing the running move first stops an earlier 0.5 s move from fighting the new
				// one.
				dealerButton.DOKill();
				dealerButton.DOMove(dealerSeat.panDealerPosition.position, 0.5f);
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

		public void ShowTimer(float timer, Action onComplete = null)
		{
			HideTimer();
			
			// onComplete fires only when the countdown finishes. HideTimer's Kill does not
			// complete the tween, so a cancelled countdown never invokes it.
			tweenTimer = DWUtilsExtension.Tween(timer,
					0, timer, Ease.Linear, 
					value => txtTimer.text = Convert.ToString(Mathf.Ceil(value)), 
					() => { onComplete?.Invoke();});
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
				// The label already holds waitingText, so DOText over 5 s types out the trailing
				// "...". The -1 loop count restarts it until HideWaitingText kills it. With
				// threeDot false the text stays static.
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

			// force writes the final value at once. Otherwise the label counts over 0.7 s, for
			// example from 1000 up to 2500, and the completion callback writes newBalance so the
			// label ends on the exact figure.
			if (force)
			{
				txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(newBalance);
			}
			else
			{
				tweenBalance = DWUtilsExtension.Tween(oldBalance, newBalance, 0.7f, Ease.Linear, 
					value => txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(value),
					() => txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(newBalance));
			}
		}
		
		public void StartPingSignal()
		{
			// Stopping first keeps a second call from leaving two ping loops running.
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
			// Ping time in milliseconds picks the sprite: below 50 gives index 0, 50–99 index 1,
			// 100–149 index 2, and 150 or more index 3. For example, 120 gives index 2.
			// spriteSignalList needs at least four entries.
			if (pingTime < 50) {
				imgSignal.sprite = View.Resources.spriteSignalList[0];
			} else if (pingTime < 100) {
				imgSignal.sprite = View.Resources.spriteSignalList[1];
			} else if (pingTime < 150) {
				imgSignal.sprite = View.Resources.spriteSignalList[2];
			} else {
				imgSignal.sprite = View.Resources.spriteSignalList[3];
			}
		}
		
		public void ToggleJackpotContentActive()
		{
			if (panJackpotContent != null) {
				panJackpotContent.gameObject.SetActive(!panJackpotContent.gameObject.activeSelf);
			}
		}

		public void UpdateJackpotPayouts(List<double> payouts)
		{
			// Pairs payouts with labels by index up to the shorter list. Convert.ToInt32 rounds to
			// the nearest integer with ties to even, so 2.5 shows "2x" and 3.5 shows "4x".
			for (var i = 0; i < payouts.Count && i < jackpotPayouts.Count; i++) {
				jackpotPayouts[i].text = Convert.ToInt32(payouts[i]) + "x";
			}
		}

		IEnumerator SignalUpdate()
		{
			// Seconds the loop waits for one reply before giving up on that round.
			var timeOut = 5;

			while (true)
			{
				var time = 0f;
				// Each round opens a new Ping to a fixed address and polls it once per frame,
				// adding Time.deltaTime until it finishes or 5 s pass.
				var ping = new Ping("172.217.27.46");

				while (!ping.isDone && time < timeOut)
				{
					time += Time.deltaTime;

					yield return new WaitForEndOfFrame();
				}

				// On a timeout the icon keeps its previous sprite. Either way the loop sleeps 5 s
				// and repeats until StopPingSignal stops the coroutine.
				if (ping.isDone)
				{
					SetPing(ping.time);
				    
					ping.DestroyPing();
				}
				
				yield return new WaitForSeconds(5f);
			}
		}
		
		public void ShowBoughtJackpot(string text)
        {
			// Shows the bought panel with the given text and leaves the action panel as it was.
			panBoughtJackpot.gameObject.SetActive(true);
			panBoughtJackpot.GetComponentInChildren<Text>().text = text;
		}

		public void ShowJackpotAction()
        {
			panBoughtJackpot.gameObject.SetActive(false);
			panJackpotAction.gameObject.SetActive(true);
		}

		public void ShowBuyJackpotBar()
		{
			// Opens the bar ready for a choice: action panel shown, bought panel hidden and
			// cleared, every toggle off.
			panBuyJackpot.gameObject.SetActive(true);
			panBoughtJackpot.gameObject.SetActive(false);
			panJackpotAction.gameObject.SetActive(true);

			for (var i = 0; i < jackpotToggles.Count; i++)
			{
				jackpotToggles[i].isOn = false;
			}

			panBoughtJackpot.GetComponentInChildren<Text>().text = "";
		}

		public void HideBuyJackpotBar()
		{
			// Same resets as ShowBuyJackpotBar, but with all three panels hidden.
			panBuyJackpot.gameObject.SetActive(false);
			panBoughtJackpot.gameObject.SetActive(false);
			panJackpotAction.gameObject.SetActive(false);

			for (var i = 0; i < jackpotToggles.Count; i++)
			{
				jackpotToggles[i].isOn = false;
			}

			panBoughtJackpot.GetComponentInChildren<Text>().text = "";
		}

		public void ShowEmoLogBtn()
        {
			// Unity's object bool check skips buttons that were not bound.
			if (btnEmoticon) btnEmoticon.gameObject.SetActive(true);
			if (btnLog) btnLog.gameObject.SetActive(true);
        }

		public void HideEmoLogBtn()
        {
			if (btnEmoticon) btnEmoticon.gameObject.SetActive(false);
			if (btnLog) btnLog.gameObject.SetActive(false);
		}

		public int GetCurrentJackpotAmount() {
			// Maps ids 1, 2 and 3 to 100, 500 and 1000. An id of 0 (nothing selected) or any
			// higher id gives 0.
			var id = GetCurrentJackpotId();
			switch (id)
			{
				case 1: return 100;
				case 2: return 500;
				case 3: return 1000;
				default: return 0;
			}
        }
		
		public int GetCurrentJackpotId() {
			// Returns the 1-based index of the first toggle that is on, so if several are on the
			// lowest wins; 0 means none is on.
			for (var i = 0; i < jackpotToggles.Count; i++) {
				if (jackpotToggles[i].isOn) {
					return i + 1;
                }
			}

			return 0;
        }
	}
}
