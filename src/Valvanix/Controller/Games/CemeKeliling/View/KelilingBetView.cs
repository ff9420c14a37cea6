/*
 * Drives the betting panel. Preset chip buttons add to a running total that is capped by the
 * player's buy-in and the table maximum. The last-bet and confirm buttons check their amount
 * against the model's minBuy and maxBuy before sending it through the network interface. InitTrans
 * must run before use, because it binds the labels and buttons and wires every click handler. The
 * total lives in a property whose setter also refreshes the on-screen label, and lastBetAmount
 * changes only through UpdateLastBet.
 */
using System;
using DG.Tweening;
using CodeLib;
using Frameworks.MVC;
using Valvanix.Common;
using Valvanix.Controller.Games.CemeKeliling.Controller;
using Valvanix.Controller.Games.CemeKeliling.Model;
using Valvanix.Controller.Games.CemeKeliling.Network;
using Valvanix.Manager;
using Ralnerex.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.CemeKeliling.View
{
	public class KelilingBetView : UnityTransform
	{
		public KelilingGameView View;
		
		public Transform panContent;
		public Text txtTotalBet;
		public Text txtTimer;
		
		public Button btnLastBet;
		public Button btnClearBet;
		public Button btnConfirmBet;
		public System.Collections.Generic.List<Button> betButtons;
		
		private int lastBetAmount;
		private int totalBetAmount;
		
		/// <summary>
		/// Preset chip values, matched to betButtons by index; when there are more buttons than
		/// values, the extra buttons get no listener or label.
		/// </summary>
		private int[] betOptions = { 1000, 5000, 10000, 50000, 100000 };

		private Tweener tweenTimer;
		
		/// <summary>
		/// These resolve through View.Controller on every read, so they only work once the parent
		/// view and its controller are set.
		/// </summary>
		public KelilingGameModel Model { get => View.Controller.Model; }
		public KelilingGameController Controller { get => View.Controller; }
		public KelilingGameNetworkInterface Network { get => View.Controller.Network; }

		public int TotalBetAmount
		{
			get => totalBetAmount;
			
			// The setter is private, so the total changes only through the chip, clear and reset
			// paths, and each of those also refreshes the label below.
			private set
			{
				totalBetAmount = value;
				
				// This guard lets the total be written while the label is still unbound, as the
				// constructor does.
				if (txtTotalBet != null)
				{
					txtTotalBet.text = BELMEZA.Utils.ConvertToCurrencyWithoutFloating(totalBetAmount);
				}
			}
		}
		
		public KelilingBetView(KelilingGameView view, Transform transform) : base(transform)
		{
			View = view;

			lastBetAmount = 0;
			TotalBetAmount = 0;
		}

		public override void InitTrans(Transform transform)
		{
			base.InitTrans(transform);
			
			var container = transform.GetComponent<ViewSerializableContainer>();
			
			panContent = container.GetItemComponent<Transform>("panContent");
			txtTimer = container.GetItemComponent<Text>("txtTimer");
			txtTotalBet = container.GetItemComponent<Text>("txtTotalBet");
			
			btnLastBet = container.GetItemComponent<Button>("btnLastBet");
			btnClearBet = container.GetItemComponent<Button>("btnClearBet");
			btnConfirmBet = container.GetItemComponent<Button>("btnConfirmBet");

			betButtons = new System.Collections.Generic.List<Button>(container.GetItemsComponent<Button>("betButtons"));
			
			btnLastBet.onClick.AddListener(OnLastBetClicked);
			btnClearBet.onClick.AddListener(OnClearBetClicked);
			btnConfirmBet.onClick.AddListener(OnConfirmBetClicked);

			// The loop stops at the shorter of the two lists.
			for (var i = 0; i < betButtons.Count && i < betOptions.Length; i++)
			{
				// Each iteration gets a fresh local, so each lambda keeps its own amount;
				// capturing i instead would leave every listener reading the loop counter's final
				// value.
				var betAmount = betOptions[i];
				var btnBet = betButtons[i];
				
				btnBet.onClick.AddListener(() => OnBetClicked(betAmount));
				
				btnBet.GetComponentInChildren<Text>().text = DWUtils.Convert2UnitMoney(betAmount);
			}
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			ClearHand();
		}

		public void ShowTimer(float timer)
		{
			// Any running countdown is killed first so two tweens never write the same label.
			HideTimer();

			var progressBarColor = txtTimer.GetComponent<UIProgressBarColors>();
			Image junkImage = txtTimer.GetComponentInChildren<Image>();
			
			// The value counts down from timer to 0. Ceil shows whole seconds, so 4.2 shows 5.
			// Progress is value / timer, so the bar falls from 1 to 0. Each update also copies the
			// child Image's current color onto the text.
			tweenTimer = DWUtilsExtension.Tween(timer,
					0, timer, Ease.Linear, 
					value => {
						txtTimer.text = Convert.ToString(Mathf.Ceil(value));
						progressBarColor.Progress = value / timer;
						txtTimer.color = junkImage.color;
					}, 
					() => txtTimer.text = string.Empty);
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

		public void ClearHand()
		{
			HideTimer();
			gameObject.SetActive(false);
			TotalBetAmount = 0;
		}
		
		public void ClearView()
		{
			HideTimer();
			gameObject.SetActive(false);
			TotalBetAmount = 0;
		}
		
		public void UpdateLastBet(int betAmount)
		{
			lastBetAmount = betAmount;
		}

		/// <summary>
		/// Runs the same limit checks as OnLastBetClicked but shows no dialog. It returns false
		/// instead, so a caller can tell whether the bet went out.
		/// </summary>
		public bool DoLastBet()
		{
			if (lastBetAmount < Model.minBuy)
			{
				return false;
			}
			
			if (lastBetAmount > Model.maxBuy)
			{
				return false;
			}
			
			// The loading overlay is raised before sending; nothing in this class turns it off
			// again.
			UIManage.IsLoadingModelVisible = true;
			Network.SendBet(lastBetAmount);
			return true;
		}
		
		private void OnBetClicked(int betAmount)
		{
			// Example: total 5000, chip 10000, buy-in 12000, maxBuy 50000 gives min(15000, 12000)
			// = 12000, then min(12000, 50000) = 12000. The total never exceeds what the player
			// holds or what the table allows.
			float amount = (int) Math.Min(TotalBetAmount + betAmount, Model.Me.buyIn);
			TotalBetAmount = (int) Math.Min(amount, Model.maxBuy);
		}

		private void OnLastBetClicked()
		{
			// lastBetAmount starts at 0 and changes only through UpdateLastBet, so before that
			// call this rejects whenever minBuy is above 0.
			if (lastBetAmount < Model.minBuy)
			{
				UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("NOT_BET_LESS_THAN_MIN_BET"), UIMessageDialogActionStyle.Ok, null, null, "General");
				return;
			}
			
			if (lastBetAmount > Model.maxBuy)
			{
				UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("NOT_BET_MORE_THAN_MAX_BET"), UIMessageDialogActionStyle.Ok, null, null, "General");
				return;
			}
			
			UIManage.IsLoadingModelVisible = true;
			Network.SendBet(lastBetAmount);
		}
		
		private void OnClearBetClicked()
		{
			TotalBetAmount = 0;
		}
		
		/// <summary>
		/// Only the accumulated total is checked and sent. A rejected total stays in place so the
		/// player can adjust it.
		/// </summary>
		private void OnConfirmBetClicked()
		{
			if (totalBetAmount < Model.minBuy)
			{
				UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("NOT_BET_LESS_THAN_MIN_BET"), UIMessageDialogActionStyle.Ok, null, null, "General");
				return;
			}
			
			if (totalBetAmount > Model.maxBuy)
			{
				UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("NOT_BET_MORE_THAN_MAX_BET"), UIMessageDialogActionStyle.Ok, null, null, "General");
				return;
			}
			
			UIManage.IsLoadingModelVisible = true;
			Network.SendBet(TotalBetAmount);
		}
	}
}
