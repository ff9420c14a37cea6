/*
 * Builds the in-game screen for this card game from one root transform. InitTrans reads named
 * transforms from the root's ViewSerializableContainer, creates each sub-view plus four seat
 * views, and registers them with AddChild. It also loads eight cannon-shot direction names into a
 * lookup of animator controllers. The table list is created later, in Start, and only if its panel
 * was found during InitTrans. ClearHand and ClearView pass the same call to a fixed set of
 * sub-views and to every seat, and two helpers find a seat by number or by the user id shown on
 * it.
 */
using System.Collections.Generic;
using CodeLib;
using Valvanix.Common;
using Valvanix.Controller.Games.Chinese.Controller;
using Frameworks.MVC;
using UnityEngine;
using CodeLib.Controller.Common;
using CodeLib.Controller.Games.Chinese.View;
using CodeLib.Controller.Games.PokerHoldem.View;

namespace Valvanix.Controller.Games.Chinese.View
{
    public class ChineseGameView : UnityTransform
    {
        public ChineseGameController Controller;

        public ChineseResources Resources;
        public ChineseBetView BetView;
		public ChineseLogView LogView;
        public ChineseCardView CardView;
        public ChineseRoomView RoomView;
		public ChineseMenuView MenuView;
		public ChineseChatView ChatView;
		public ChineseEmoticonView EmoticonView;
		public ChineseSwapView SwapView;
        public DWHistoryView HistoryView;
		public DWRunningTextView RunnigTextView;

        public List<ChineseSeatView> Seats;
        public DWTransformLayout seatLayouts;
        public DWTransformLayout gunLayouts;
        public DWTransformLayout uiLayouts;
		public TableListInGame TableListView;
		public Transform panTableListView;

        /// <summary>
        /// Maps a shot direction name to its animator controller. It is filled only by
        /// InitCanonList and stays empty when too few controllers are supplied.
        /// </summary>
        Dictionary<string,RuntimeAnimatorController> dictCanons = new Dictionary<string,RuntimeAnimatorController>();

        public ChineseGameView (ChineseGameController controller, Transform transform):base(transform)
        {
            Controller = controller;
        }

        public override void InitTrans (Transform transform)
        {
            base.InitTrans (transform);

            this.Seats = new List<ChineseSeatView>();

            // Every lookup below reads from this container, so the root transform must carry a
            // ViewSerializableContainer.
            var rooContainer = transform.GetComponent<ViewSerializableContainer>();
            // The seat loop below indexes entries 0 to 3, so this list needs at least four
            // transforms.
            var playerTransformList = rooContainer.GetItemsComponent<Transform>("players");
            var betTransform = rooContainer.GetItemComponent<Transform>("panBetView");
			var logTransform = rooContainer.GetItemComponent<Transform>("panLogView");
            var menuTransform = rooContainer.GetItemComponent<Transform>("panMenuView");
            var cardTransform = rooContainer.GetItemComponent<Transform>("panCardView");
            var roomTransform = rooContainer.GetItemComponent<Transform>("panRoomView");
			var chatTransform = rooContainer.GetItemComponent<Transform>("panChatView");
            var shuffleTransform = rooContainer.GetItemComponent<Transform>("panShuffleView");
            var historyTransform = rooContainer.GetItemComponent<Transform>("panHistoryView");
			var emoticonTransform = rooContainer.GetItemComponent<Transform>("panEmoticonView");
			var runningTextViewTransform = rooContainer.GetItemComponent<Transform>("panRunningTextView");
			var respourceTransform= rooContainer.GetItemComponent<Transform>("panResources");
			// Stored in a field rather than a local because Start reads it later to build
			// TableListView.
			panTableListView = rooContainer.GetItemComponent<Transform>("panTableListView");
            var swapTransform = rooContainer.GetItemComponent<Transform>("panSwapView");

            var rootAnimListTransform = rooContainer.GetItemComponent<ViewSerializableContainer>("rootAnimCanontList");
            if(rootAnimListTransform == null)
                DW.Error("rootAnimCanontList null");
            InitCanonList(rootAnimListTransform);

            this.seatLayouts = rooContainer.GetItemComponent<DWTransformLayout>("seatLayouts");
            this.gunLayouts = rooContainer.GetItemComponent<DWTransformLayout>("gunLayouts");
            this.uiLayouts = rooContainer.GetItemComponent<DWTransformLayout>("uiLayouts");

			// Most sub-views receive this view so they can reach Controller and the shared
			// members. EmoticonView, RunnigTextView and HistoryView are built with their transform
			// only.
			AddChild( Resources = new ChineseResources( this,respourceTransform));
            AddChild(BetView = new ChineseBetView(this, betTransform));
			AddChild(LogView = new ChineseLogView(this, logTransform));
			AddChild(MenuView = new ChineseMenuView(this, menuTransform));
			AddChild(ChatView = new ChineseChatView(this,chatTransform));
            AddChild(CardView = new ChineseCardView(this, cardTransform));
            AddChild(RoomView = new ChineseRoomView(this, roomTransform));
            AddChild(EmoticonView = new ChineseEmoticonView(emoticonTransform));
			AddChild( RunnigTextView = new DWRunningTextView( runningTextViewTransform));
            AddChild( HistoryView = new DWHistoryView( "Chinese",historyTransform));
            AddChild(SwapView = new ChineseSwapView(this, swapTransform));

			// Exactly four seats are created. Seat i gets index i and the i-th player transform.
			for (int i = 0; i < 4; i++)
            {
                var seatView = new ChineseSeatView(this, i, playerTransformList[i]);
                Seats.Add(seatView);
                AddChild(seatView);
            }
        }

		public override void Start ()
		{
			base.Start ();

			// A Unity object tests false when it is missing or destroyed, so TableListView stays
			// null when the panel is absent.
			if (panTableListView)
				AddChild (TableListView = new TableListInGame (panTableListView, Controller));
		}

        /// <summary>
        /// Resets per-hand state in the log, bet, room, card and swap views and in every seat. The
        /// menu, chat, emoticon, history and running-text views are not touched.
        /// </summary>
        public void ClearHand()
        {
			LogView.ClearHand();
            BetView.ClearHand();
            RoomView.ClearHand();
            CardView.ClearHand();
			SwapView.ClearHand ();

            foreach (var seat in Seats)
                seat.ClearHand();
		}

        /// <summary>
        /// Same set of sub-views as ClearHand, but calls their full ClearView reset.
        /// </summary>
        public void ClearView()
        {
			LogView.ClearView();
            BetView.ClearView();
			RoomView.ClearView();
			CardView.ClearView();
			SwapView.ClearView ();

			foreach (var seat in Seats)
                seat.ClearView();
        }


        /// <summary>
        /// Linear scan that returns the first seat whose seatNo matches, or null when none does.
        /// </summary>
        public ChineseSeatView GetSeatBySeatNo(int seatNo)
        {
            foreach (var seat in Seats)
                if (seat.seatNo == seatNo)
                    return seat;
            return null;
        }

        /// <summary>
        /// Matches against the text currently shown in each seat's txtUserId label. A seat is found
        /// only once that label shows the id, and null is returned otherwise.
        /// </summary>
        public ChineseSeatView GetSeatByUserId(string userId)
        {
            foreach (var seat in Seats)
                if (seat.txtUserId.text == userId)
                    return seat;
            return null;
        }

        /// <summary>
        /// TryGetValue leaves ctrl null on a miss, so an unknown name returns null rather than
        /// throwing.
        /// </summary>
        public RuntimeAnimatorController GetAnimByName(string animName)
        {
            RuntimeAnimatorController ctrl = null;
            dictCanons.TryGetValue(animName, out ctrl);
            return ctrl;
        }

        /// <summary>
        /// Pairs direction names with controllers by position, so entry i of "canon_anims" must be
        /// the animation for anim_names[i].
        /// </summary>
        void InitCanonList(ViewSerializableContainer root)
        {
            var rootAnimList = root.GetItems<RuntimeAnimatorController>("canon_anims");
            var anim_names = new string[]
			{   "shoot_north","shoot_south",
				"shoot_north_east","shoot_south_east","shoot_east",
				"shoot_north_west","shoot_south_west","shoot_west"
			};

            // For example, 8 names with 10 controllers maps the first 8 and ignores the last 2.
            // With 7 controllers nothing is added, and every GetAnimByName call then returns null.
            if(anim_names.Length <= rootAnimList.Length)
            {
                for(int i = 0; i < anim_names.Length; i++)
                {
                    dictCanons.Add(anim_names[i],rootAnimList[i]);
                }
            }
        }

    }

}
