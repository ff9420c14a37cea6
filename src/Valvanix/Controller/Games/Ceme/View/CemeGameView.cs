/*
 * Builds the whole table screen and acts as the single parent through which child views reach the
 * controller. InitTrans binds the layout transforms, creates each sub-view on its own panel and
 * registers it with AddChild, then creates eight seat views. Start adds the in-game table list,
 * but only when that panel exists. ClearHand and ClearView pass the reset on to the per-hand views
 * and to every seat, and GetSeatBySeatNo finds a seat by its number.
 */
using CodeLib;
using Frameworks.MVC;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using PathologicalGames;

using Valvanix.Controller.Games;
using Valvanix.Common;
using Valvanix.Controller;
using CodeLib.Controller.Games.Ceme.View;

using Valvanix.Controller.Games.Ceme.Controller;
using CodeLib.Controller.Common;
using CodeLib.Controller.Games.PokerHoldem.View;

namespace Valvanix.Controller.Games.Ceme.View
{
    public class CemeGameView: UnityTransform {
        public CemeGameController Controller;
        public CemeResources Resources;
        public CemeBetView BetView;
        public CemeLogView LogView;
        public CemeCardView CardView;
        public CemeRoomView RoomView;
        public CemeMenuView MenuView;
        public CemeChatView ChatView;
        public CemeShuffleView ShuffleView;
        public CemeEmoticonView EmoticonView;
        public DWHistoryView HistoryView;
        public DWRunningTextView RunnigTextView;

        /// <summary>
        /// Filled in InitTrans with one entry for each index from 0 to 7, in creation order.
        /// </summary>
        public List<CemeSeatView> Seats;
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

        /// <summary>
        /// Sub-views read Controller through this view, so it must be set before any of them uses
        /// its Model or Network property.
        /// </summary>
        public CemeGameView(CemeGameController controller, Transform transform) : base(transform) {
            this.Controller = controller;
        }

        public override void InitTrans(Transform transform) {
            base.InitTrans (transform);

            Seats = new List<CemeSeatView>();

            var root = transform.GetComponent<ViewSerializableContainer>();

            var playersView = root.GetItemsComponent<Transform>("players");
            var panBetView = root.GetItemComponent<Transform>("panBetView");
            var panLogView = root.GetItemComponent<Transform>("panLogView");
            var panMenuView = root.GetItemComponent<Transform>("panMenuView");
            var panCardView = root.GetItemComponent<Transform>("panCardView");
            var panRoomView = root.GetItemComponent<Transform>("panRoomView");
            var panChatView = root.GetItemComponent<Transform>("panChatView");
            var panShuffleView = root.GetItemComponent<Transform>("panShuffleView");
            var panHistoryView = root.GetItemComponent<Transform>("panHistoryView");
            var panEmoticonView = root.GetItemComponent<Transform>("panEmoticonView");
            var panRunningTextView = root.GetItemComponent<Transform>("panRunningTextView");
            var panResources = root.GetItemComponent<Transform>("panResources");

            panTableListView = root.GetItemComponent<Transform>("panTableListView");

            cardLayout = root.GetItemComponent<DWTransformLayout>("cardLayout");
            seatLayout = root.GetItemComponent<DWTransformLayout>("seatLayout");
            playerLayout = root.GetItemComponent<DWTransformLayout>("playerLayout");
            animChipLayout = root.GetItemComponent<DWTransformLayout>("animChipLayout");
            chipStackLayout = root.GetItemComponent<DWTransformLayout>("chipStackLayout");
            totalPointLayout = root.GetItemComponent<DWTransformLayout>("totalPointLayout");
            dealerButtonLayout = root.GetItemComponent<DWTransformLayout>("dealerButtonLayout");

            UILayout = root.GetItemComponent<DWTransformLayout>("uiLayout");

            // Resources is created before the other views. Every view except EmoticonView,
            // RunningTextView and HistoryView receives this game view as its parent.
            AddChild(Resources = new CemeResources(this, panResources));

            AddChild(BetView = new CemeBetView(this, panBetView));
            AddChild(LogView = new CemeLogView(this, panLogView));
            AddChild(MenuView = new CemeMenuView(this, panMenuView));
            AddChild(ChatView = new CemeChatView(this, panChatView));
            AddChild(CardView = new CemeCardView(this, panCardView));
            AddChild(RoomView = new CemeRoomView(this, panRoomView));
            AddChild(ShuffleView = new CemeShuffleView(this, panShuffleView));
            AddChild(EmoticonView = new CemeEmoticonView(panEmoticonView));
            AddChild(RunnigTextView = new DWRunningTextView(panRunningTextView));
            // The history view is created with the name "Ceme".
            AddChild(HistoryView = new DWHistoryView("Ceme", panHistoryView));

            // Assumes the players list holds at least eight transforms; seat i gets players[i] and
            // index i, and a shorter list throws here.
            for (int i = 0; i < 8; i++) {
                CemeSeatView seatView = new CemeSeatView(this, i, playersView[i]);
                Seats.Add(seatView);
                AddChild(seatView);
            }
        }

        public override void Start() {
            base.Start();

            // Unity's Object-to-bool conversion skips the table list when the panel is missing or
            // destroyed.
            if (panTableListView)
                AddChild(TableListView = new TableListInGame(panTableListView, Controller));
        }
            
        /// <summary>
        /// Per-hand reset for the log, bet, room, card and shuffle views and for every seat. The
        /// menu, chat, emoticon, history and running-text views are not touched.
        /// </summary>
        public void ClearHand() {
            LogView.ClearHand();
            BetView.ClearHand();
            RoomView.ClearHand();
            CardView.ClearHand();
            ShuffleView.ClearHand();

            foreach (var seat in Seats) {
                seat.ClearHand();
            }
        }

        /// <summary>
        /// Calls ClearView on the same set of views that ClearHand resets.
        /// </summary>
        public void ClearView() {
            LogView.ClearView();
            BetView.ClearView();
            RoomView.ClearView();
            CardView.ClearView();
            ShuffleView.ClearView();

            foreach (var seat in Seats) {
                seat.ClearView();
            }
        }

        /// <summary>
        /// Linear search that returns the first seat whose seatNo matches, or null when none does.
        /// </summary>
        public CemeSeatView GetSeatBySeatNo(int seatNo) {
            foreach (CemeSeatView seat in Seats) {
                if (seat.seatNo == seatNo) {
                    return seat;
                }
            }

            return null;
        }
    }
}
