/*
 * Builds the root view of a QQSpirit table. It reads named panels and layout anchors from the
 * ViewSerializableContainer on its transform, wraps each panel in its own sub-view and registers
 * it with AddChild, then creates eight seat views. Most sub-views get this object, so they can
 * reach the controller, Resources and one another; for example, RoomView reads signal sprites from
 * Resources and finds seats through GetSeatBySeatNo. The table list panel is optional and is only
 * wired up in Start. ClearHand and ClearView pass a reset to the log, bet, room, card and shuffle
 * views and to every seat.
 */
using CodeLib.Controller.Common;
using CodeLib.Controller.Games.PokerHoldem.View;
using CodeLib.Controller.Games.QQSpirit.View;
using Valvanix.Common;
using Frameworks.MVC;
using System.Collections.Generic;
using UnityEngine;

namespace Valvanix.Controller.Games.QQSpirit.View
{
    public class QQSpiritGameView : CodeLib.UnityTransform
    {
        /// <summary>
        /// Assigned in the constructor only after the base constructor has run; LogView and
        /// RoomView reach it through their View field.
        /// </summary>
        public Controller.QQSpiritGameController Controller;

        public QQSpiritResources Resources;
        public QQSpiritBetView BetView;
        public QQSpiritLogView LogView;
        public QQSpiritCardView CardView;
        public QQSpiritRoomView RoomView;
        public QQSpiritMenuView MenuView;
        public QQSpiritChatView ChatView;
        public QQSpiritShuffleView ShuffleView;
        public QQSpiritEmoticonView EmoticonView;
        public DWHistoryView HistoryView;
        public DWRunningTextView RunnigTextView;

        /// <summary>
        /// Filled in InitTrans with exactly eight seats, whose seatNo runs from 0 to 7 in list
        /// order.
        /// </summary>
        public List<QQSpiritSeatView> Seats;

        /// <summary>
        /// These anchors are looked up by name in InitTrans; this class only stores them.
        /// </summary>
        public DWTransformLayout cardLayout;
        public DWTransformLayout seatLayout;
        public DWTransformLayout playerLayout;
        public DWTransformLayout animChipLayout;
        public DWTransformLayout chipStackLayout;
        public DWTransformLayout totalPointLayout;
        public DWTransformLayout dealerButtonLayout;
        public DWTransformLayout UILayout;
        public DWTransformLayout discardLayout;
        public TableListInGame TableListView;
        /// <summary>
        /// May be absent from the container; Start checks it before building TableListView.
        /// </summary>
        public Transform panTableListView;

        public QQSpiritGameView(Controller.QQSpiritGameController controller, Transform transform) : base(transform)
        {
            this.Controller = controller;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            Seats = new List<QQSpiritSeatView>();

            // Every lookup below is by key, so the keys must match the item names configured in
            // this container.
            ViewSerializableContainer container = transform.GetComponent<ViewSerializableContainer>();

            // Must hold at least eight transforms, one per seat; the seat loop indexes it by seat
            // number.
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

            cardLayout = container.GetItemComponent<DWTransformLayout>("cardLayout");
            seatLayout = container.GetItemComponent<DWTransformLayout>("seatLayout");
            playerLayout = container.GetItemComponent<DWTransformLayout>("playerLayout");
            animChipLayout = container.GetItemComponent<DWTransformLayout>("animChipLayout");
            chipStackLayout = container.GetItemComponent<DWTransformLayout>("chipStackLayout");
            totalPointLayout = container.GetItemComponent<DWTransformLayout>("totalPointLayout");
            dealerButtonLayout = container.GetItemComponent<DWTransformLayout>("dealerButtonLayout");
            UILayout = container.GetItemComponent<DWTransformLayout>("uiLayout");
            discardLayout = container.GetItemComponent<DWTransformLayout>("discardLayout");

            // Resources is built and added before the other sub-views, which hold this view and
            // can read sprites through View.Resources.
            AddChild(Resources = new QQSpiritResources(this, panResources));

            AddChild(BetView = new QQSpiritBetView(this, panBetView));
            AddChild(LogView = new QQSpiritLogView(this, panLogView));
            AddChild(MenuView = new QQSpiritMenuView(this, panMenuView));
            AddChild(ChatView = new QQSpiritChatView(this, panChatView));
            AddChild(CardView = new QQSpiritCardView(this, panCardView));
            AddChild(RoomView = new QQSpiritRoomView(this, panRoomView));
            AddChild(ShuffleView = new QQSpiritShuffleView(this, panShuffleView));
            // The emoticon, running-text and history views take no reference to this view; the
            // history view is given the game name string instead.
            AddChild(EmoticonView = new QQSpiritEmoticonView(panEmoticonView));

            AddChild(RunnigTextView = new DWRunningTextView(panRunningTextView));
            AddChild(HistoryView = new DWHistoryView("QQSpirit", panHistoryView));

            // The seat count is fixed at eight, and seatNo doubles as the index into players, so a
            // shorter players array throws an IndexOutOfRangeException.
            for (int seatNo = 0; seatNo < 8; seatNo++)
            {
                QQSpiritSeatView seat = new QQSpiritSeatView(this, seatNo, players[seatNo]);

                Seats.Add(seat);
                AddChild(seat);
            }
        }
        public override void Start()
        {
            base.Start();

            // Unity's implicit bool check treats a null or destroyed transform as false, so the
            // table list is skipped when its panel is missing. It is built here rather than in
            // InitTrans and is given Controller, which the constructor sets only after the base
            // constructor returns.
            if (panTableListView)
                AddChild(TableListView = new TableListInGame(panTableListView, Controller));
        }

        /// <summary>
        /// Per-hand reset; the menu, chat, emoticon, history and running-text views are left alone.
        /// </summary>
        public void ClearHand()
        {
            LogView.ClearHand();
            BetView.ClearHand();

            RoomView.ClearHand();
            CardView.ClearHand();
            ShuffleView.ClearHand();

            foreach (QQSpiritSeatView seat in Seats)
            {
                seat.ClearHand();
            }
        }
        /// <summary>
        /// Full reset of the same views as ClearHand, calling their ClearView instead;
        /// LogView.ClearView also empties both logs and hides the log panel.
        /// </summary>
        public void ClearView()
        {
            LogView.ClearView();
            BetView.ClearView();

            RoomView.ClearView();
            CardView.ClearView();
            ShuffleView.ClearView();

            foreach (QQSpiritSeatView seat in Seats)
            {
                seat.ClearView();
            }
        }

        /// <summary>
        /// Searches by seatNo rather than by list index and returns null when no seat matches;
        /// RoomView.UpdateDealer relies on that null, for example for -1, to send the dealer button
        /// to its default spot.
        /// </summary>
        public QQSpiritSeatView GetSeatBySeatNo(int seatNo)
        {
            foreach (QQSpiritSeatView seat in Seats)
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
