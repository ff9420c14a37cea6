/*
 * Builds the Capsa table screen from one prefab. InitTrans reads named parts from the view
 * container, wraps each panel in its sub-view, registers it with AddChild, and creates one seat
 * view per player slot. The sub-views keep a reference back to this view and reach the controller
 * through it, so this class connects the controller to every panel. ClearHand and ClearView pass
 * down to the sub-views and seats: ClearHand runs between hands and ClearView does a full reset.
 * The in-game table list is attached later, in Start, and only when its panel exists.
 */
using System.Collections.Generic;
using CodeLib;
using CodeLib.Controller.Common;
using CodeLib.Controller.Games.Capsa.View;
using CodeLib.Controller.Games.PokerHoldem.View;
using Valvanix.Common;
using UnityEngine;

namespace Valvanix.Controller.Games.Capsa.View
{
    public class CapsaGameView : UnityTransform
    {
        /// <summary>
        /// Controller that owns this view; the sub-views read it through View.Controller.
        /// </summary>
        public global::Valvanix.Controller.Games.Capsa.Controller.CapsaGameController Controller;
        public CapsaResources Resources;
        public CapsaBetView BetView;
        public CapsaLogView LogView;
        public CapsaCardView CardView;
        public CapsaRoomView RoomView;
        public CapsaMenuView MenuView;
        public CapsaChatView ChatView;
        public CapsaEmoticonView EmoticonView;
        public DWHistoryView HistoryView;
        public DWRunningTextView RunnigTextView;
        public List<CapsaSeatView> Seats;
        public DWTransformLayout seatLayout;
        public DWTransformLayout UILayout;
        public DWTransformLayout sideBetLayout;
        public TableListInGame TableListView;
        public Transform panTableListView;

        public CapsaGameView(global::Valvanix.Controller.Games.Capsa.Controller.CapsaGameController controller,
            Transform transform) : base(transform)
        {
            Controller = controller;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            // Seats is rebuilt on every InitTrans, so any earlier seat list is dropped.
            Seats = new List<CapsaSeatView>();
            var container = transform.GetComponent<Frameworks.MVC.ViewSerializableContainer>();
            // The names passed to the container must match the entries set up in the prefab;
            // GetItemsComponent returns the whole "players" list, which the seat loop below
            // indexes.
            Transform[] players = container.GetItemsComponent<Transform>("players");
            Transform panBetView = container.GetItemComponent<Transform>("panBetView");
            Transform panLogView = container.GetItemComponent<Transform>("panLogView");
            Transform panMenuView = container.GetItemComponent<Transform>("panMenuView");
            Transform panCardView = container.GetItemComponent<Transform>("panCardView");
            Transform panRoomView = container.GetItemComponent<Transform>("panRoomView");
            Transform panChatView = container.GetItemComponent<Transform>("panChatView");
            Transform panShuffleView = container.GetItemComponent<Transform>("panShuffleView");
            Transform panHistoryView = container.GetItemComponent<Transform>("panHistoryView");
            Transform panEmoticonView = container.GetItemComponent<Transform>("panEmoticonView");
            Transform panRunningTextView = container.GetItemComponent<Transform>("panRunningTextView");
            Transform panResources = container.GetItemComponent<Transform>("panResources");
            panTableListView = container.GetItemComponent<Transform>("panTableListView");

            seatLayout = container.GetItemComponent<DWTransformLayout>("seatLayout");
            sideBetLayout = container.GetItemComponent<DWTransformLayout>("sideBetLayout");
            UILayout = container.GetItemComponent<DWTransformLayout>("uiLayout");

            // Most panels get this view as a back reference so they can reach Resources and
            // Controller; the emoticon, running text and history views take only their transform.
            AddChild(Resources = new CapsaResources(this, panResources));
            AddChild(BetView = new CapsaBetView(this, panBetView));
            AddChild(LogView = new CapsaLogView(this, panLogView));
            AddChild(MenuView = new CapsaMenuView(this, panMenuView));
            AddChild(ChatView = new CapsaChatView(this, panChatView));
            AddChild(CardView = new CapsaCardView(this, panCardView));
            AddChild(RoomView = new CapsaRoomView(this, panRoomView));
            AddChild(EmoticonView = new CapsaEmoticonView(panEmoticonView));
            AddChild(RunnigTextView = new DWRunningTextView(panRunningTextView));
            AddChild(HistoryView = new DWHistoryView("Capsa", panHistoryView));
            // Exactly three seats are built, so "players" must hold at least three transforms or
            // players[i] throws; the seat numbers 0, 1 and 2 come from the loop index.
            for (int i = 0; i < 3; i++)
            {
                CapsaSeatView seatView = new CapsaSeatView(this, i, players[i]);
                Seats.Add(seatView);
                AddChild(seatView);
            }
        }

        public override void Start()
        {
            base.Start();
            // Unity's bool check on the Transform skips this when the prefab has no table list
            // panel, and TableListView then stays null.
            if (panTableListView) AddChild(TableListView = new TableListInGame(panTableListView, this.Controller));
        }

        /// <summary>
        /// Resets per-hand state in the log, bet, room and card views and in every seat; the menu,
        /// chat, emoticon and history views are not touched here.
        /// </summary>
        public void ClearHand()
        {
            LogView.ClearHand();
            BetView.ClearHand();
            RoomView.ClearHand();
            CardView.ClearHand();

            foreach (CapsaSeatView seatView in Seats)
            {
                seatView.ClearHand();
            }
        }

        /// <summary>
        /// Full reset across the same views as ClearHand; the log view also despawns its lines and
        /// hides itself.
        /// </summary>
        public void ClearView()
        {
            LogView.ClearView();
            BetView.ClearView();
            RoomView.ClearView();
            CardView.ClearView();

            foreach (CapsaSeatView seatView in Seats)
            {
                seatView.ClearView();
            }
        }

        /// <summary>
        /// Linear search on each seat's seatNo field. It returns the first match, or null when no
        /// seat carries that number, so callers must check for null.
        /// </summary>
        public CapsaSeatView GetSeatBySeatNo(int seatNo)
        {
            foreach (CapsaSeatView seatView in Seats)
            {
                if (seatView.seatNo == seatNo)
                {
                    return seatView;
                }
            }

            return null;
        }
    }
}
