/*
 * Assembles the NiuNiu table screen from named panels in the transform's
 * ViewSerializableContainer. Each panel is wrapped in its own view object and registered as a
 * child, and one seat view is created per entry in the "seats" list. Child views receive this
 * object and reach the controller, model and network through its properties. Clearing a hand or
 * the whole view passes the call to the bet, log, room and action views and to every seat, and
 * hides the table list and emoticon panels. Seats can be found by seat number or by the user id
 * shown on the seat.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeLib;
using Frameworks.MVC;
using CodeLib.Controller.Common;
using CodeLib.Controller.Games.PokerHoldem.View;
using Valvanix.Controller.Games.NiuNiu.Controller;
using Valvanix.Controller.Games.NiuNiu.Model;
using Valvanix.Controller.Games.NiuNiu.Network;

namespace Valvanix.Controller.Games.NiuNiu.View
{
	public class NiuNiuGameView : UnityTransform
	{
		public NiuNiuGameController Controller;

        public NiuNiuGameNetwork Network { get { return Controller.Network; } }
        public NiuNiuGameModel Model { get { return Controller.Model; } }

		public List<NiuNiuSeatView> Seats = new List<NiuNiuSeatView>();
		public NiuNiuBetView BetView;
		public NiuNiuLogView LogView;
		public NiuNiuRoomView RoomView;
		public NiuNiuMenuView MenuView;
        public NiuNiuChatView ChatView;
        public NiuNiuResources Resources;
        public NiuNiuActionView ActionView;
        public NiuNiuEmoticonView EmoticonView;
        public DWHistoryView HistoryView;
        public TableListInGame TableListView;
        public DWRunningTextView RunnigTextView;

		/// <summary>
		/// Uses the parameterless base constructor and calls InitTrans itself after storing the
		/// controller, because InitTrans hands Controller to the table list view and children may
		/// read it through this view.
		/// </summary>
		public NiuNiuGameView(NiuNiuGameController controller, Transform transform) : base()
		{
			this.Controller = controller;
			InitTrans(transform);	
		}

		public override void InitTrans(Transform transform)
		{
			base.InitTrans(transform);
			var sc = transform.GetComponent<ViewSerializableContainer>();
			var seats = sc.GetItemsComponent<Transform>("seats");
            var panLogView = sc.GetItemComponent<Transform>("panLogView");
			var panBetView = sc.GetItemComponent<Transform>("panBetView");
			var panRoomView = sc.GetItemComponent<Transform>("panRoomView");
			var panMenuView = sc.GetItemComponent<Transform>("panMenuView");
			var panChatView = sc.GetItemComponent<Transform>("panChatView");
			var panActionView = sc.GetItemComponent<Transform>("panActionView");
			var panHistoryView = sc.GetItemComponent<Transform>("panHistoryView");
			var panEmoticonView = sc.GetItemComponent<Transform>("panEmoticonView");
			var panRunningTextView = sc.GetItemComponent<Transform>("panRunningTextView");
            var panTableListView = sc.GetItemComponent<Transform>("panTableListView");
			var panResources = sc.GetItemComponent<Transform>("panResources");

            this.AddChild(BetView = new NiuNiuBetView(this, panBetView));
			this.AddChild(RoomView = new NiuNiuRoomView(this, panRoomView));
			this.AddChild(MenuView = new NiuNiuMenuView(this, panMenuView));
			this.AddChild(ChatView = new NiuNiuChatView(this, panChatView));
			this.AddChild(ActionView = new NiuNiuActionView(this, panActionView));
			this.AddChild(Resources = new NiuNiuResources(this, panResources));
            this.AddChild(HistoryView = new DWHistoryView("NiuNiu", panHistoryView));
			this.AddChild(TableListView = new TableListInGame(panTableListView, Controller));
			this.AddChild(LogView = new NiuNiuLogView(this, panLogView));
			this.AddChild(EmoticonView = new NiuNiuEmoticonView(this, panEmoticonView));
            this.AddChild(RunnigTextView = new DWRunningTextView(panRunningTextView));

			// Seats are created in container order, and each is given its position i as the seat
			// argument.
			for (int i = 0; i < seats.Length; i++)
			{
				var seat = new NiuNiuSeatView(this, i, seats[i]);
				Seats.Add(seat);
				this.AddChild(seat);
			}
		}

		/// <summary>
		/// Whole-view reset, calling ClearView on the children that have one; ClearHand below is
		/// the per-hand equivalent.
		/// </summary>
		public void ClearView()
		{
			BetView.ClearView();
			LogView.ClearView();
			RoomView.ClearView();
			ActionView.ClearView();
			TableListView.Hide();
			EmoticonView.Hide();
            for (int i = 0; i < Seats.Count; i++)
            {
                Seats[i].ClearView();
            }
		}

		public void ClearHand()
		{
			BetView.ClearHand();
			LogView.ClearHand();
			RoomView.ClearHand();
			ActionView.ClearHand();
            TableListView.Hide();
            EmoticonView.Hide();
			RoomView.ClearHand();
            for (int i = 0; i < Seats.Count; i++)
            {
                Seats[i].ClearHand();
            }
		}

		public NiuNiuSeatView GetSeatBySeatNo(int seatNo)
		{
			// Linear scan; returns null when no seat carries that number.
			for(int i = 0; i < Seats.Count; i++)
			{
				if(Seats[i].seatNo == seatNo)
				{
					return Seats[i];
				}
			}
			return null;
		}
        
		public NiuNiuSeatView GetSeatByUserId(string userId)
		{
			for(int i = 0; i < Seats.Count; i++)
			{
				// Matches against the user id label's text, so a seat is found only while that
				// label shows the id; no match returns null.
				if(Seats[i].txtUserId.text == userId)
				{
					return Seats[i];
				}
			}
			return null;
		}
	}
}
