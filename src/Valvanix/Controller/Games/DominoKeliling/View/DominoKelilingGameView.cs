/*
 * Builds the domino table screen from one serialized container. It looks up each panel and layout
 * by key, creates the sub-views on them and registers each one as a child. Most sub-views keep
 * this view and reach the controller through it, so the constructor must set Controller before
 * they use it. ClearHand passes down to the log, bet, room, card and shuffle views and to every
 * seat between hands; ClearView does the same for full resets. The table list is added in Start,
 * and only when its panel exists.
 */
using CodeLib;
using CodeLib.Controller.Common;
using CodeLib.Controller.Games.DominoKeliling.View;
using CodeLib.Controller.Games.PokerHoldem.View;
using Valvanix.Controller.Games.DominoKeliling.Controller;
using Valvanix.Common;
using Frameworks.MVC;
using UnityEngine;
using System.Collections.Generic;
using Frameworks.MVC.UI;

namespace Valvanix.Controller.Games.DominoKeliling.View
{
	public class DominoKelilingGameView : UnityTransform
	{
		public DominoKelilingGameController Controller;
		public DominoKelilingResources Resources;
		public DominoKelilingBetView BetView;
		public DominoKelilingLogView LogView;
		public DominoKelilingCardView CardView;
		public DominoKelilingRoomView RoomView;
		public DominoKelilingMenuView MenuView;
		public DominoKelilingChatView ChatView;
		public DominoKelilingShuffleView ShuffleView;
		public DominoKelilingEmoticonView EmoticonView;
		public DWHistoryView HistoryView;
		public DWRunningTextView RunnigTextView;
		public List<DominoKelilingSeatView> Seats;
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

		public DominoKelilingGameView(DominoKelilingGameController controller, Transform transform) : base(transform)
		{
			Controller = controller;
		}
		public override void InitTrans(Transform transform)
		{
			base.InitTrans(transform);

			Seats = new List<DominoKelilingSeatView>();

			var serializedViews = transform.GetComponent<ViewSerializableContainer>();

			var playersView = serializedViews.GetItemsComponent<Transform>("players");
			var panBetView = serializedViews.GetItemComponent<Transform>("panBetView");
			var panLogView = serializedViews.GetItemComponent<Transform>("panLogView");
			var panMenuView = serializedViews.GetItemComponent<Transform>("panMenuView");
			var panCardView = serializedViews.GetItemComponent<Transform>("panCardView");
			var panRoomView = serializedViews.GetItemComponent<Transform>("panRoomView");
			var panChatView = serializedViews.GetItemComponent<Transform>("panChatView");
			var panShuffleView = serializedViews.GetItemComponent<Transform>("panShuffleView");
			var panHistoryView = serializedViews.GetItemComponent<Transform>("panHistoryView");
			var panEmoticonView = serializedViews.GetItemComponent<Transform>("panEmoticonView");
			var panRunningTextView = serializedViews.GetItemComponent<Transform>("panRunningTextView");
			var panResources = serializedViews.GetItemComponent<Transform>("panResources");
			panTableListView = serializedViews.GetItemComponent<Transform>("panTableListView");

			cardLayout = serializedViews.GetItemComponent<DWTransformLayout>("cardLayout");
			seatLayout = serializedViews.GetItemComponent<DWTransformLayout>("seatLayout");
			playerLayout = serializedViews.GetItemComponent<DWTransformLayout>("playerLayout");
			animChipLayout = serializedViews.GetItemComponent<DWTransformLayout>("animChipLayout");
			chipStackLayout = serializedViews.GetItemComponent<DWTransformLayout>("chipStackLayout");
			totalPointLayout = serializedViews.GetItemComponent<DWTransformLayout>("totalPointLayout");
			dealerButtonLayout = serializedViews.GetItemComponent<DWTransformLayout>("dealerButtonLayout");
			UILayout = serializedViews.GetItemComponent<DWTransformLayout>("uiLayout");

			AddChild(Resources = new DominoKelilingResources(this, panResources));
			AddChild(BetView = new DominoKelilingBetView(this, panBetView));
			AddChild(LogView = new DominoKelilingLogView(this, panLogView));
			AddChild(MenuView = new DominoKelilingMenuView(this, panMenuView));
			AddChild(ChatView = new DominoKelilingChatView(this, panChatView));
			AddChild(CardView = new DominoKelilingCardView(this, panCardView));
			AddChild(RoomView = new DominoKelilingRoomView(this, panRoomView));
			AddChild(ShuffleView = new DominoKelilingShuffleView(this, panShuffleView));
			// The emoticon, running-text and history views get no reference to this view, so they
			// cannot reach the controller through it.
			AddChild(EmoticonView = new DominoKelilingEmoticonView(panEmoticonView));
			AddChild(RunnigTextView = new DWRunningTextView(panRunningTextView));
			AddChild(HistoryView = new DWHistoryView("DominoKeliling", panHistoryView));

			// Creates exactly 8 seats, so the players list must hold at least 8 transforms. Seat i
			// gets index i and the i-th transform.
			for (int i = 0; i < 8; ++i)
			{
				var seatView = new DominoKelilingSeatView(this, i, playersView[i]);
				Seats.Add(seatView);
				AddChild(seatView);
			}
		}
		public override void Start()
		{
			base.Start();
			// Unity's implicit bool check on the Transform skips the table list when its panel is
			// missing.
			if(panTableListView)AddChild(TableListView = new TableListInGame(panTableListView, Controller));
		}
		/// <summary>
		/// The chat, menu, emoticon, history and running-text views are not cleared here.
		/// </summary>
		public void ClearHand()
		{
			LogView.ClearHand();
			BetView.ClearHand();
			RoomView.ClearHand();
			CardView.ClearHand();
			ShuffleView.ClearHand();
			foreach (var seatView in Seats)
			{
				seatView.ClearHand();
			}
		}
		public void ClearView()
		{
			LogView.ClearView();
			BetView.ClearView();
			RoomView.ClearView();
			CardView.ClearView();
			ShuffleView.ClearView();
			foreach (var seatView in Seats)
			{
				seatView.ClearView();
			}
		}
		/// <summary>
		/// Matches on each seat's own seatNo rather than indexing Seats, returns the first match,
		/// and returns null when none matches.
		/// </summary>
		public DominoKelilingSeatView GetSeatBySeatNo(int seatNo)
		{
			foreach (var Seat in Seats)
			{
				if (Seat.seatNo == seatNo)
				{
					return Seat;
				}
			}
			return null;
		}
	}
}
