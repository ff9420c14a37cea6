/*
 * Provides the in-game menu for the domino game view, with sound, stand-up, history and lobby
 * controls. InitTrans looks the widgets up by name and attaches their handlers. Start then forces
 * the vertical layout and calls Init, which binds the menu button to Show and folds the content
 * away. Each call to Show toggles isShow and plays the matching open or close tween, and the
 * vertical tweens rely on the positions Init recorded.
 */
using Valvanix.Controller.Games.DominoQQ.Controller;
using Valvanix.Controller.Games.DominoQQ.View;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using Frameworks.MVC;

namespace CodeLib.Controller.Games.DominoQQ.View {
	public class DominoQQMenuView:UnityTransform {
		/// <summary>
		/// Selects whether Show slides the content panel sideways or spreads its children out from
		/// the menu button.
		/// </summary>
		public enum DWPokerHoldemMenuType {
			HORIZONTAL, //Menu akan tampil horizontal
			VERTICAL //Menu akan tampil vertical
		}

		public DominoQQGameView View;

		public Transform menuButton;
		public Transform menuContent;
		public Transform menuTitle;

		public Toggle togSound;

		//used for button listener
		public Button btnLobby;
		public Button btnStandUp;
		public Button btnHistory;

		/// <summary>
		/// Resolved through View each time it is read, not cached.
		/// </summary>
		public DominoQQGameController Controller {
			get { return View.Controller; }
		}

		/// <summary>
		/// Anchored X used as the closed position for horizontal mode. The open position is 0.
		/// </summary>
		public float horizontalOffet = 300f;
		public DWPokerHoldemMenuType menuType;

		public bool isShow;

		/// <summary>
		/// Rest positions of the content children, indexed by sibling order. They are filled once
		/// by VerticalInit and read by VerticalShow.
		/// </summary>
		private Vector3[] childPosisions;


		public DominoQQMenuView (DominoQQGameView view, Transform transform):base(transform) {
			this.View = view;
		}

		public override void InitTrans(Transform transform)
		{
			base.InitTrans(transform);

			// The named lookups below must all succeed, because their results are used without
			// checks.
			ViewSerializableContainer vsc = transform.GetComponent<ViewSerializableContainer>();

			menuButton = vsc.GetItemComponent<Transform>("menuButton");
			menuContent = vsc.GetItemComponent<Transform>("menuContent");
			menuTitle = vsc.GetItemComponent<Transform>("menuTitle");

			togSound = vsc.GetItemComponent<Toggle>("togSound");

			btnLobby = vsc.GetItemComponent<Button>("btnLobby");
			btnStandUp = vsc.GetItemComponent<Button>("btnStandUp");
			btnHistory = vsc.GetItemComponent<Button>("btnHistory");

			togSound.onValueChanged.AddListener(OnSoundClicked);
			btnStandUp.onClick.AddListener(OnStandUpClicked);
			btnHistory.onClick.AddListener (OnHistoryClicked);

			btnLobby.onClick.AddListener (OnLobbyClicked);

			//System
			togSound.isOn = DWSoundLoader.GetSoundMuted ();
			// Disabled at setup, and nothing in this class enables it.
			btnStandUp.interactable = false;
		}

		public override void Start () {
			// Always replaces the serialized value before Init runs.
			menuType = DWPokerHoldemMenuType.VERTICAL;
			Init ();
		}

		public void Show() {
			isShow = !isShow;

			switch (menuType) {
			case DWPokerHoldemMenuType.HORIZONTAL:
				if (isShow) {
					if (menuTitle!=null) menuTitle.gameObject.SetActive (false);
					HorizontalShow ();
				} else {
					if (menuTitle!=null) menuTitle.gameObject.SetActive (true);
					HorizontalHide ();
				}
				break;
			
			case DWPokerHoldemMenuType.VERTICAL:
				if (isShow) {
					if (menuTitle!=null) menuTitle.gameObject.SetActive (false);
					VerticalShow ();
				} else {
					if (menuTitle!=null) menuTitle.gameObject.SetActive (true);
					VerticalHide ();
				}
				break;
			// Any unlisted value falls back to the horizontal animation.
			default:
				if (isShow) {
					if (menuTitle!=null) menuTitle.gameObject.SetActive (false);
					HorizontalShow ();
				} else {
					if (menuTitle!=null) menuTitle.gameObject.SetActive (true);
					HorizontalHide ();
				}
				break;
			}
		}

		private void Init() {
			// Returns before binding the click listener if either part is absent, so
			// childPosisions is never allocated.
			if(!menuButton || !menuContent)
				return;

			Button bt = menuButton.GetComponent<Button> ();
			if (!bt) {
				DW.Warn ("Button is missing");
				return;
			}

			bt.onClick.AddListener (() => {
				Show();
			});

			isShow = false;

			// There is no default here, so an unlisted value leaves the content untouched.
			switch (menuType) {
			case DWPokerHoldemMenuType.HORIZONTAL:
				HorizontalInit();
				break;
			case DWPokerHoldemMenuType.VERTICAL:
				VerticalInit();
				break;
			}
		}


		private void HorizontalShow() {
			if(!menuButton || !menuContent)
				return;

			HorizontalReset ();

			menuButton.DORotate (new Vector3 (0, 0, 180f), 0.5f);

			menuContent.gameObject.SetActive (true);
			menuContent.AsRectTransform().DOAnchorPosX (0f, 0.5f);
		}

		private void HorizontalHide() {
			if(!menuButton || !menuContent)
				return;

			HorizontalReset ();

			menuButton.DORotate (new Vector3 (0, 0, 0f), 0.5f);

			// HorizontalInit runs only after the slide ends. It pins X to the offset and
			// deactivates the panel.
			menuContent.AsRectTransform().DOAnchorPosX (horizontalOffet, 0.5f).OnComplete(() => {
				HorizontalInit();
			});
		}

		private void HorizontalReset() {
			if(!menuButton || !menuContent)
				return;

			// Killing both tweens lets a quick second click reverse the animation from wherever it
			// stopped.
			menuButton.DOKill ();
			menuContent.DOKill ();
		}

		private void HorizontalInit() {
			if(!menuContent)
				return;

			Vector2 pos = menuContent.AsRectTransform().anchoredPosition;
			Vector2 newPos = new Vector2 (horizontalOffet, pos.y);
			menuContent.AsRectTransform().anchoredPosition = newPos;

			menuContent.gameObject.SetActive (false);
		}

		private void VerticalShow() {
			if(menuButton == null || menuContent == null)
				return;

			// Per-child tweens are killed first, so a child caught mid-hide is not moved by two
			// tweens.
			VerticalReset ();
			menuButton.DORotate (new Vector3 (0, 0, 180f), 0.5f);

			int length = menuContent.childCount;

			for (int i = 0; i < length; i++) {
				Transform child = menuContent.GetChild (i);
				if(child == null) continue;

				child.gameObject.SetActive (true);
				// Moves back to the stored y only, so X stays where VerticalInit left it at the
				// button.
				child.DOLocalMoveY (childPosisions [i].y, 0.3f);
			}
		}

		private void VerticalHide() {
			if(!menuButton || !menuContent)
				return;

			VerticalReset ();
			menuButton.DORotate (new Vector3 (0, 0, 0f), 0.5f);

			int length = menuContent.childCount;

			for (int i = 0; i < length; i++) {
				Transform child = menuContent.GetChild (i);

				// The duration shrinks with the index: 0.3 seconds for the first child, 0.15 for
				// the second and 0.1 for the third. Each child deactivates only when its own tween
				// completes.
				child.DOMove (menuButton.position, 0.3f/(i+1)).OnComplete(()=>{
					child.gameObject.SetActive(false);
				});
			}
		}

		private void VerticalReset() {
			if(!menuButton || !menuContent)
				return;

			int length = menuContent.childCount;

			for (int i = 0; i < length; i++) {
				Transform child = menuContent.GetChild (i);
				child.DOKill ();
			}
		}

		private void VerticalInit() {
			if(!menuButton || !menuContent)
				return;

			int length = menuContent.childCount;

			childPosisions = new Vector3[length];

			for (int i = 0; i < length; i++) {
				Transform child = menuContent.GetChild (i);

				// The Vector2 anchoredPosition widens to a Vector3 with z 0, and only y is read
				// later.
				childPosisions [i] = child.AsRectTransform ().anchoredPosition;
				// Stacks every child on the button in world space and hides it until the first
				// show.
				child.position = menuButton.position;
				child.gameObject.SetActive (false);
			}
		}


		private void OnLobbyClicked () {			
			Controller.RequestExitToLobby ();
		}

		private void OnSoundClicked (bool isOn) {
			DWSoundLoader.SetSoundMute (isOn);
		}
			
		private void OnStandUpClicked () {
			Controller.Network.SendStandUp ();
		}

		private void OnHistoryClicked () {
			View.HistoryView.OnShow ();
		}
			

	}
}
