/*
 * Builds the Ceme Keliling table screen. InitTrans reads named parts from the
 * ViewSerializableContainer on its transform, creates each sub-view on its own panel and registers
 * it with AddChild. It also creates eight seat views from the players list. Start adds the in-game
 * table list only when its panel exists. ClearHand and ClearView forward the same reset to the
 * log, bet, room, card and shuffle views and to every seat. GetSeatBySeatNo lets sub-views such as
 * the room view find a seat by number.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using CodeLib;
using CodeLib.Controller.Common;
using CodeLib.Controller.Games.CemeKeliling.View;
using Valvanix.Common;
using Valvanix.Manager;
using Valvanix.View;
using Frameworks.MVC;
using SmartFoxClientAPI;
using SmartFoxClientAPI.Data;
using Ralnerex.UI;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;
using CodeLib.Controller.Games.PokerHoldem.View;
using Valvanix.Controller.Games.CemeKeliling.Controller;
using Valvanix.Controller.Games.PokerHoldem.View;

namespace Valvanix.Controller.Games.CemeKeliling.View
{
	public class KelilingGameView : UnityTransform
	{
		/// <summary>
		/// Owner of this view; child views reach the model and the network through it.
		/// </summary>
		public KelilingGameController Controller;
		
		public KelilingResources Resources;
		public KelilingBetView BetView;
		public KelilingLogView LogView;
		public KelilingCardView CardView;
		public KelilingRoomView RoomView;
		public KelilingMenuView MenuView;
		public KelilingChatView ChatView;
		public KelilingShuffleView ShuffleView;
		public KelilingEmoticonView EmoticonView;
		public DWHistoryView HistoryView;
		public DWRunningTextView RunnigTextView;
		
		/// <summary>
		/// Filled in InitTrans in players-list order, one entry per loop index.
		/// </summary>
		public List<KelilingSeatView> Seats;

		/// <summary>
		/// These are only fetched here and kept public; this class does not read them itself.
		/// </summary>
		public DWTransformLayout cardLayout;
		public DWTransformLayout seatLayout;
		public DWTransformLayout playerLayout;
		public DWTransformLayout animChipLayout;
		public DWTransformLayout chipStackLayout;
		public DWTransformLayout totalPointLayout;
		public DWTransformLayout dealerButtonLayout;
		public DWTransformLayout UILayout;
		
		public TableListInGame TableListView;

		public Transform panTableListView;

		public KelilingGameView(KelilingGameController controller, Transform transform) : base(transform)
		{
			Controller = controller;
		}

		public override void InitTrans(Transform transform)
		{
			base.InitTrans(transform);

			Seats = new List<KelilingSeatView>();
			
			var container = transform.GetComponent<ViewSerializableContainer>();

			var players = container.GetItemsComponent<Transform>("players");
			
			var panBetView = container.GetItemComponent<Transform>("panBetView");
			var panLogView = container.GetItemComponent<Transform>("panLogView");
			var panMenuView = container.GetItemComponent<Transform>("panMenuView");
			var panCardView = container.GetItemComponent<Transform>("panCardView");
			var panRoomView = container.GetItemComponent<Transform>("panRoomView");
			var panChatView = container.GetItemComponent<Transform>("panChatView");
			var panShuffleView = container.GetItemComponent<Transform>("panShuffleView");
			var panHistoryView = container.GetItemComponent<Transform>("panHistoryView");
			var panEmoticonView = container.GetItemComponent<Transform>("panEmoticonView");
			var panRunningTextView = container.GetItemComponent<Transform>("panRunningTextView");
			var panResources = container.GetItemComponent<Transform>("panResources");
			panTableListView = container.GetItemComponent<Transform>("panTableListView");

			cardLayout = container.GetItemComponent<DWTransformLayout>("cardLayout");
			seatLayout = container.GetItemComponent<DWTransformLayout>("seatLayout");
			playerLayout = container.GetItemComponent<DWTransformLayout>("playerLayout");
			animChipLayout = container.GetItemComponent<DWTransformLayout>("animChipLayout");
			chipStackLayout = container.GetItemComponent<DWTransformLayout>("chipStackLayout");
			totalPointLayout = container.GetItemComponent<DWTransformLayout>("totalPointLayout");
			dealerButtonLayout = container.GetItemComponent<DWTransformLayout>("dealerButtonLayout");
			UILayout = container.GetItemComponent<DWTransformLayout>("uiLayout");
			
			// Most sub-views get this view as their parent reference. The emoticon, running-text
			// and history views are built from their panel alone, and the history view also takes
			// a game name key.
			AddChild(Resources = new KelilingResources(this, panResources));
			AddChild(BetView = new KelilingBetView(this, panBetView));
			AddChild(LogView = new KelilingLogView(this, panLogView));
			AddChild(MenuView = new KelilingMenuView(this, panMenuView));
			AddChild(ChatView = new KelilingChatView(this, panChatView));
			AddChild(CardView = new KelilingCardView(this, panCardView));
			AddChild(RoomView = new KelilingRoomView(this, panRoomView));
			AddChild(ShuffleView = new KelilingShuffleView(this, panShuffleView));
			AddChild(EmoticonView = new KelilingEmoticonView(panEmoticonView));
			AddChild(RunnigTextView = new DWRunningTextView(panRunningTextView));
			AddChild(HistoryView = new DWHistoryView("CemeKeliling",panHistoryView));
			
			// The seat count is fixed at eight, so the players list must hold at least eight
			// transforms or the indexing throws. Each seat receives the loop index as its second
			// argument.
			for (var i = 0; i < 8; i++)
			{
				var seatView = new KelilingSeatView(this, i, players[i]);
				
				Seats.Add(seatView);
				
				AddChild(seatView);
			}
		}

		public override void Start()
		{
			base.Start();

			// Unity's object bool check skips the table list when the panel is missing or
			// destroyed. This child receives the controller rather than this view.
			if (panTableListView)AddChild(TableListView = new TableListInGame(panTableListView, Controller));
		}

		/// <summary>
		/// Resets per-round state. The menu, chat, emoticon, history and running-text views are not
		/// touched here.
		/// </summary>
		public void ClearHand()
		{
			LogView.ClearHand();
			BetView.ClearHand();
			RoomView.ClearHand();
			CardView.ClearHand();
			ShuffleView.ClearHand();

			foreach (var seat in Seats)
			{
				seat.ClearHand();
			}
		}

		/// <summary>
		/// Same forwarding as ClearHand, but it calls each child's ClearView for a full reset.
		/// </summary>
		public void ClearView()
		{
			LogView.ClearView();
			BetView.ClearView();
			RoomView.ClearView();
			CardView.ClearView();
			ShuffleView.ClearView();

			foreach (var seat in Seats)
			{
				seat.ClearView();
			}
		}

		/// <summary>
		/// A linear scan returns the first seat whose seatNo matches, or null when none does.
		/// UpdateDealer in the room view relies on that null, for example with -1, to fall back to
		/// the default dealer position.
		/// </summary>
		public KelilingSeatView GetSeatBySeatNo(int seatNo)
		{
			foreach (var seat in Seats)
			{
				if (seat.seatNo == seatNo)
				{
					return seat;
				}
			}
			
			return null;
		}
	}
}
