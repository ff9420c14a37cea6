/*
 * Root view of a poker dice table. InitTrans looks up every panel and layout anchor in the
 * ViewSerializableContainer, builds the subviews and eight seat views, and registers each with
 * AddChild; the card and chat views reach the controller through this object's Controller field.
 * ClearHand and ClearView fan out to the log, room, card and shuffle views and to every seat. The
 * seat swap methods trade the visual pieces of seat 0 and another seat, remember which seat was
 * swapped, and can swap them back. The table list is added in Start, and only if its panel exists.
 */
using System.Collections.Generic;
using CodeLib;
using CodeLib.Controller.Games.PokerDice.View;
using Valvanix.Common;
using Valvanix.Controller.Games.PokerDice.Controller;
using Valvanix.Controller.Games.PokerDice.View;
using Frameworks.MVC;
using Frameworks.MVC.UI;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using CodeLib.Controller.Common;
using CodeLib.Controller.Games.PokerHoldem.View;

namespace Valvanix.Controller.Games.PokerDice.View
{
    public class PokerDiceGameView : UnityTransform
    {

        #region Controller Reference
        /// <summary>
        /// Set by the constructor; subviews read it through their View field, as in
        /// CardView.Controller and CardView.Network.
        /// </summary>
        public PokerDiceGameController Controller;
        #endregion

        #region Subview
        public PokerDiceResources Resources;
        public PokerDiceLogView LogView;
        public PokerDiceCardView CardView;
        public PokerDiceRoomView RoomView;
        public PokerDiceMenuView MenuView;
        public PokerDiceChatView ChatView;
        public PokerDiceShuffleView ShuffleView;
        public PokerDiceEmoticonView EmoticonView;
        public DWHistoryView HistoryView;
        public DWRunningTextView RunnigTextView;
        /// <summary>
        /// Filled in InitTrans in the order of the players array, one entry for each seat transform
        /// at index 0 to 7.
        /// </summary>
        public List<PokerDiceSeatView> Seats;
        #endregion

        #region Layout
        public DWTransformLayout cardLayout;
        public DWTransformLayout seatLayout;
        public DWTransformLayout playerLayout;
        public DWTransformLayout animChipLayout;
        public DWTransformLayout chipStackLayout;
        public DWTransformLayout totalPointLayout;
        public DWTransformLayout dealerButtonLayout;
        public DWTransformLayout UILayout;
        #endregion

        public TableListInGame TableListView;
        public Transform panTableListView;


        /// <summary>
        /// Seat number last moved into seat 0's place, or -1 when no swap is pending; RevertSeatPos
        /// uses it to undo the move.
        /// </summary>
        private int indexSwapSave = -1;

        public PokerDiceGameView(PokerDiceGameController controller, Transform transform) : base(transform)
        {
            this.Controller = controller;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            Seats = new List<PokerDiceSeatView>();

            var container = transform.GetComponent<ViewSerializableContainer>();

            Transform[] seatsTransform = container.GetItemsComponent<Transform>("players");
            Transform panLogView = container.GetItemComponent<Transform>("panLogView");
            Transform panMenuView = container.GetItemComponent<Transform>("panMenuView");
            Transform panCardView = container.GetItemComponent<Transform>("panCardView");
            Transform panRoomView = container.GetItemComponent<Transform>("panRoomView");
            Transform panChatView = container.GetItemComponent<Transform>("panChatView");
            Transform panShuffleView = container.GetItemComponent<Transform>("panShuffleView");
            Transform panHistoryView = container.GetItemComponent<Transform>("panHistoryView");
            Transform panEmotocionView = container.GetItemComponent<Transform>("panEmoticonView");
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

            #region Subview
            // Subviews given this object use it to reach Controller. The emoticon, running text
            // and history views are built from their panel alone.
            AddChild(Resources = new PokerDiceResources(this, panResources));
            AddChild(LogView = new PokerDiceLogView(this, panLogView));
            AddChild(MenuView = new PokerDiceMenuView(this, panMenuView));
            AddChild(ChatView = new PokerDiceChatView(this, panChatView));
            AddChild(CardView = new PokerDiceCardView(this, panCardView));
            AddChild(RoomView = new PokerDiceRoomView(this, panRoomView));
            AddChild(ShuffleView = new PokerDiceShuffleView(this, panShuffleView));
            AddChild(EmoticonView = new PokerDiceEmoticonView(panEmotocionView));
            AddChild(RunnigTextView = new DWRunningTextView(panRunningTextView));
            AddChild(HistoryView = new DWHistoryView("PokerDice", panHistoryView));

            // Exactly eight seats are built, so the players array must hold at least eight
            // transforms or indexing throws.
            for (int i = 0; i < 8; i++)
            {
                var seatView = new PokerDiceSeatView(this, i, seatsTransform[i]);
                Seats.Add(seatView);
                AddChild(seatView);
            }
            #endregion
        }

        public override void Start()
        {
            base.Start();

            // Unity's bool conversion of a Transform is false for a missing or destroyed object,
            // so the table list is optional.
            if ((bool)panTableListView)
                AddChild(TableListView = new TableListInGame(panTableListView, Controller));
        }

        /// <summary>
        /// The menu, chat, emoticon, history and running text views are not part of this reset.
        /// </summary>
        public void ClearHand()
        {
            LogView.ClearHand();
            RoomView.ClearHand();
            CardView.ClearHand();
            ShuffleView.ClearHand();

            foreach (var view in Seats)
            {
                view.ClearHand();
            }
        }

        public void ClearView()
        {
            LogView.ClearView();
            RoomView.ClearView();
            CardView.ClearView();
            ShuffleView.ClearView();

            foreach (var view in Seats)
            {
                view.ClearView();
            }
        }

        /// <summary>
        /// Give me seat in server index. Not Position in UI
        /// </summary>
        /// <returns>Seat with server index.</returns>
        /// <param name="seatNo">Index</param>
        public PokerDiceSeatView GetSeatBySeatNo(int seatNo)
        {
            foreach (var view in Seats)
            {
                if (view.seatNo == seatNo)
                {
                    return view;
                }
            }
            return null;
        }

        public void SwapSeatToMainSeat(int otherSeatNo)
        {
            // Only the latest seat is kept: two swaps in a row without RevertSeatPos leave the
            // first one unrecorded.
            indexSwapSave = otherSeatNo;
            PokerDiceSeatView seatView0 = GetSeatBySeatNo(0);
            PokerDiceSeatView seatViewOther = GetSeatBySeatNo(otherSeatNo);

            // Each SwapPosition trades localPosition only, so a second call with the same seat
            // undoes the first. For example, SwapSeatToMainSeat(3) puts seat 3's pieces where seat
            // 0's were, and calling it again with 3 puts both back.
            SwapPosition(seatView0.gameObject.transform.AsRectTransform(), seatViewOther.transform.AsRectTransform());
            SwapPosition(seatView0.panSeatView.transform.AsRectTransform(), seatViewOther.panSeatView.AsRectTransform());
            SwapPosition(seatView0.panPlayerView.transform.AsRectTransform(), seatViewOther.panPlayerView.AsRectTransform());
            SwapPosition(seatView0.chipStack.gameObject.transform.AsRectTransform(), seatViewOther.chipStack.gameObject.AsRectTransform());
            SwapPosition(seatView0.panCards.transform.AsRectTransform(), seatViewOther.panCards.transform.AsRectTransform());
            SwapPosition(seatView0.panDices.transform.AsRectTransform(), seatViewOther.panDices.transform.AsRectTransform());
            SwapPosition(seatView0.opponentCup.transform.AsRectTransform(), seatViewOther.opponentCup.transform.AsRectTransform());
            SwapPosition(seatView0.meCup.transform.AsRectTransform(), seatViewOther.meCup.transform.AsRectTransform());
        }

        public void RevertSeatPos()
        {
            if (indexSwapSave == -1) return;
            // Swapping the same pair again restores both seats. That call sets indexSwapSave
            // again, so it is reset to -1 afterwards.
            SwapSeatToMainSeat(indexSwapSave);
            indexSwapSave = -1;
        }

        public void resetIndexSwapSave()
        {
            // Forgets the pending swap without moving anything, so a later RevertSeatPos does
            // nothing.
            indexSwapSave = -1;
        }

        public void SwapPosition(RectTransform transform1, RectTransform transform2)
        {
            // Size, anchors and parent are left as they are; only localPosition is exchanged.
            var temp = transform1.localPosition;
            transform1.localPosition = transform2.localPosition;
            transform2.localPosition = temp;
        }
    }
}
