/*
 * Drives the in-game menu, where a menu button toggles a panel of actions (lobby, stand up,
 * history, pay info, sound) open and closed with DOTween animations. Start fixes the layout to
 * VERTICAL and then runs Init, which hooks the menu button to Show and puts the items in their
 * closed state. The HORIZONTAL branch slides the whole panel along X instead. Each open or close
 * first kills running tweens, then rotates the button to 180 or 0 degrees. The action handlers
 * forward to the controller, the network, the history view or the room view.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Ralnerex.UI;
using Frameworks.MVC;
using CodeLib;
using Valvanix.Controller.Games.NiuNiu.Controller;
using CodeLib.Controller.Games.PokerHoldem.View;
using Valvanix.Controller.Games.NiuNiu.Network;

namespace Valvanix.Controller.Games.NiuNiu.View
{
	public class NiuNiuMenuView : UnityTransform 
	{
		public NiuNiuGameView View;
		public enum DWPokerHoldemMenuType { HORIZONTAL, VERTICAL }

		public NiuNiuGameController Controller { get { return View.Controller; } }

		public Transform menuButton;
		public Transform menuContent;
        public Transform menuTitle;
        public Toggle togSound;
		public Button btnLobby;
		public Button btnStandUp;
		public Button btnHistory;
		public Button btnTutorial;
        public Button btnPayInfo;

		/// <summary>
		/// Chosen in Start; Init and Show branch on it.
		/// </summary>
		public DWPokerHoldemMenuType menuType;
		/// <summary>
		/// Tracks whether the menu is open; Show flips it before animating.
		/// </summary>
		public bool isShow;
        /// <summary>
        /// Anchored X of the horizontal panel when closed; 0 is the open position.
        /// </summary>
        public float horizontalOffet = 300;

		/// <summary>
		/// Open positions of each menu item, recorded by VerticalInit and read by VerticalShow by
		/// child index.
		/// </summary>
		private Vector3[] childPosisions;

		public NiuNiuMenuView(NiuNiuGameView view, Transform transform) : base(transform)
		{
			 View = view;
		}

		public override void InitTrans(Transform transform)
		{
			base.InitTrans(transform);
			var sc = transform.GetComponent<ViewSerializableContainer>();
            menuButton = sc.GetItemComponent<Transform>("menuButton");
            menuContent = sc.GetItemComponent<Transform>("menuContent");
            menuTitle = sc.GetItemComponent<Transform>("menuTitle");
            togSound = sc.GetItemComponent<Toggle>("togSound");
			btnLobby = sc.GetItemComponent<Button>("btnLobby");
			btnStandUp = sc.GetItemComponent<Button>("btnStandUp");
			btnHistory = sc.GetItemComponent<Button>("btnHistory");
            btnPayInfo = sc.GetItemComponent<Button>("btnPayInfo");

            // The listener is added before isOn is set, so restoring the saved mute state can fire
            // OnSoundClicked, which stores the same value back.
            togSound.onValueChanged.AddListener(OnSoundClicked);
            btnStandUp.onClick.AddListener(OnStandUpClicked);
            btnHistory.onClick.AddListener(OnHistoryClicked);
            btnPayInfo.onClick.AddListener(OnPayInfoClicked);
			btnLobby.onClick.AddListener(OnLobbyClicked);
            
            togSound.isOn = DWSoundLoader.GetSoundMuted();
            // Stand up starts disabled; nothing in this class enables it.
            btnStandUp.interactable = false;
		}

		public override void Start()
		{
            menuType = DWPokerHoldemMenuType.VERTICAL;
			Init();
		}

		public void Show() 
		{ 
			// Flips first, so a click on a closed menu opens it; the title is hidden while the
			// menu is open and shown again on close.
			isShow = !isShow; 
			switch(menuType)
			{
			case DWPokerHoldemMenuType.HORIZONTAL:
                if (isShow) { if (menuTitle != null) menuTitle.gameObject.SetActive(false); HorizontalShow(); }
                else { if (menuTitle != null) menuTitle.gameObject.SetActive(true); HorizontalHide(); }
				break;
			case DWPokerHoldemMenuType.VERTICAL:
                if (isShow) { if (menuTitle != null) menuTitle.gameObject.SetActive(false); VerticalShow(); }
                else { if (menuTitle != null) menuTitle.gameObject.SetActive(true); VerticalHide(); }
				break;
            // Any other menu type behaves as HORIZONTAL.
            default:
                if (isShow) { if (menuTitle != null) menuTitle.gameObject.SetActive(false); HorizontalShow(); }
                else { if (menuTitle != null) menuTitle.gameObject.SetActive(true); HorizontalHide(); }
                break;
			}
		}

		/// <summary>
		/// Init this instance.
		/// </summary>
		void Init()
		{
			// Without both transforms the menu button never gets its listener, and the menu cannot
			// open.
			if(!menuButton || !menuContent)
			{
				return;
			}
			var btn = menuButton.GetComponent<Button>();
			if(!btn)
			{
				DW.Warn("Button is missing");
				return;
			}
			btn.onClick.AddListener(() => { Show(); });
			// Starts from the closed state, matching the hidden layout the init methods below set
			// up.
			isShow = false;
			switch(menuType)
			{
			case DWPokerHoldemMenuType.HORIZONTAL:
				HorizontalInit();
				break;
			case DWPokerHoldemMenuType.VERTICAL:
				VerticalInit();
				break;
			}
		}

		#region HORIZONTAL

		/// <summary>
		/// Shows the horizontal.
		/// </summary>
		void HorizontalShow()
		{
			if(!menuButton || !menuContent)
			{
				return;
			}
            HorizontalReset();
            // Opening ends with the content at anchored X 0, while closing moves it to
            // horizontalOffet.
            menuButton.DORotate(new Vector3(0, 0, 180), 0.5f);
			menuContent.gameObject.SetActive(true);
            menuContent.AsRectTransform().DOAnchorPosX(0, 0.5f);
		}

		/// <summary>
		/// Hides the horizontal.
		/// </summary>
		void HorizontalHide()
		{
			if(!menuButton || !menuContent)
			{
				return;
			}
			HorizontalReset();
			menuButton.DORotate(new Vector3(0, 0, 0), 0.5f);
                // Deactivation waits for the slide to finish, then reuses HorizontalInit to pin
                // the closed position.
                menuContent.AsRectTransform().DOAnchorPosX(horizontalOffet, 0.5f).OnComplete(() =>
				{
					HorizontalInit();
				});
			
		}

		/// <summary>
		/// Horizontals the reset.
		/// </summary>
		void HorizontalReset()
		{
			if(!menuButton || !menuContent)
			{
				return;
			}
			menuButton.DOKill();
			menuContent.DOKill();
		}

		/// <summary>
		/// Horizontals the initialize.
		/// </summary>
		void HorizontalInit()
		{
			if(!menuContent)
			{
				return;
			}
			// Keeps the current Y and moves only X; with the default 300 the panel sits 300 units
			// right of its open spot.
			var currentPos = menuContent.AsRectTransform().anchoredPosition;
            var newPosition = new Vector2(horizontalOffet, currentPos.y);
			menuContent.AsRectTransform().anchoredPosition = newPosition;
			menuContent.gameObject.SetActive(false);
		}

		#endregion

		#region VERTICAL

		/// <summary>
		/// Verticals the show.
		/// </summary>
		void VerticalShow()
		{
			if(menuButton == null || menuContent == null)
			{
				return;
			}
			VerticalReset();
			menuButton.DORotate(new Vector3(0, 0, 180), 0.5f);
			// Relies on the child count not exceeding what VerticalInit saw, since childPosisions
			// is indexed by child.
			var count = menuContent.childCount;
			for(var i = 0; i < count; i++)
			{
				var child = menuContent.GetChild(i);
				if(child == null)
				{
					continue;
				}
				child.gameObject.SetActive(true);
				child.DOLocalMoveY(childPosisions[i].y, 0.3f);
			}
		}

		/// <summary>
		/// Verticals the hide.
		/// </summary>
		void VerticalHide()
		{
			if(!menuButton || !menuContent)
			{
				return;
			}
			VerticalReset();
			menuButton.DORotate(new Vector3(0, 0, 0), 0.5f);
			var count = menuContent.childCount;
			for(var i = 0; i < count; i++)
			{
				var child = menuContent.GetChild(i);
				// Later items close faster: 0.3 s for the first, 0.15 s for the second, 0.1 s for
				// the third. Because child is declared in the loop, each callback deactivates its
				// own item.
				child.DOMove(menuButton.position, 0.3f / (i + 1)).OnComplete(() => {
					child.gameObject.SetActive(false);
				});
			}
		}

		/// <summary>
		/// Verticals the reset.
		/// </summary>
		void VerticalReset()
		{
			if(!menuButton || !menuContent)
			{
				return;
			}
			// Stops each item's running move so the next show or hide starts from wherever the
			// item currently is.
			var count = menuContent.childCount;
			for(var i = 0; i < count; i ++)
			{
				var child = menuContent.GetChild(i);
				child.DOKill();
			}
		}

		/// <summary>
		/// Verticals the initialize.
		/// </summary>
		void VerticalInit()
		{
			if(!menuButton || !menuContent)
			{
				return;
			}
			var count = menuContent.childCount;
			// Records each item's open anchored position, then stacks the item on the menu button
			// and hides it, which is the closed layout.
			childPosisions = new Vector3[count];
			for(var i = 0; i < count; i++)
			{
				var child = menuContent.GetChild(i);
				childPosisions[i] = child.AsRectTransform().anchoredPosition;
				child.position = menuButton.position;
				child.gameObject.SetActive(false);
			}
		}

		#endregion

		void OnLobbyClicked()
		{
			// Leaving for the lobby is left to the controller.
			Controller.RequestExitToLobby();
		}

		void OnSoundClicked(bool isOn)
		{
			// The toggle being on means sound is muted.
			DWSoundLoader.SetSoundMute(isOn);
		}

		void OnStandUpClicked()
		{
			View.Network.RequestStandUp();
		}

		void OnHistoryClicked()
		{
			View.HistoryView.OnShow();
		}

        void OnPayInfoClicked()
        {
            View.RoomView.ShowPayInfo();
        }
	}
}
