/*
 * Builds the dice game's pull-out menu. InitTrans looks up the named widgets in the transform's
 * ViewSerializableContainer, attaches click handlers that forward to the controller, the sound
 * setting or the history view, and seeds the sound toggle. Start forces the vertical layout and
 * runs Init, which collapses the content and makes the menu button call Show. Show is a toggle: it
 * flips isShow, swaps the title's visibility and plays either the horizontal slide or the vertical
 * fan-out, each preceded by killing any tweens still running. Vertical mode relies on
 * childPosisions being captured in VerticalInit before any show.
 */
using UnityEngine;
using Frameworks.MVC;
using Valvanix.Controller.Games.PokerDice.Controller;
using Valvanix.Controller.Games.PokerDice.View;
using DG.Tweening;
using UnityEngine.UI;

namespace CodeLib.Controller.Games.PokerDice.View
{
    public class PokerDiceMenuView : UnityTransform
    {
        public PokerDiceGameView View;
        /// <summary>
        /// Read through View every time, so handlers need View assigned before they run.
        /// </summary>
        public PokerDiceGameController Controller
        {
            get { return View.Controller; }
        }

        // Component
        public Transform menuButton;
        public Transform menuContent;
        public Transform menuTitle;
        public Toggle togSound;
        public Button btnLobby;
        public Button btnStandUp;
        public Button btnHistory;
        public Button tutorialButton;
        public Button btnOrientation;

        /// <summary>
        /// Keeps a reference to the game view; components are resolved later in InitTrans.
        /// </summary>
        public PokerDiceMenuView(PokerDiceGameView view, Transform transform) : base(transform)
        {
            View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            // Every item below comes from this container. The handlers are attached without
            // checks, so togSound, btnStandUp, btnHistory, btnLobby, tutorialButton and
            // btnOrientation must all be present.
            ViewSerializableContainer container = transform.GetComponent<ViewSerializableContainer>();
            // Component
            menuButton = container.GetItemComponent<Transform>("menuButton");
            menuContent = container.GetItemComponent<Transform>("menuContent");
            menuTitle = container.GetItemComponent<Transform>("menuTitle");
            togSound = container.GetItemComponent<Toggle>("togSound");
            btnLobby = container.GetItemComponent<Button>("btnLobby");
            btnStandUp = container.GetItemComponent<Button>("btnStandUp");
            btnHistory = container.GetItemComponent<Button>("btnHistory");
            tutorialButton = container.GetItemComponent<Button>("tutorialButton");
            btnOrientation = container.GetItemComponent<Button>("btnOrientation");
            // Button Listener
            togSound.onValueChanged.AddListener(OnSoundClicked);
            btnStandUp.onClick.AddListener(OnStandUpClicked);
            btnHistory.onClick.AddListener(OnHistoryClicked);
            btnLobby.onClick.AddListener(OnLobbyClicked);
            tutorialButton.onClick.AddListener(OnTutorialClicked);
            btnOrientation.onClick.AddListener(OrientationClicked);
            // initial value
            togSound.isOn = DWSoundLoader.GetSoundMuted();
            // Stand-up is disabled at start; this class never turns it back on.
            btnStandUp.interactable = false;

        }

        public override void Start()
        {
            // Overrides the layout before Init reads menuType to decide which init step runs.
            menuType = DWPokerHoldemMenuType.VERTICAL;
            Init();

        }

        /// <summary>
        /// Open state of the menu, flipped at the top of Show before any branch.
        /// </summary>
        public bool isShow;
        public enum DWPokerHoldemMenuType
        {
            HORIZONTAL,
            VERTICAL,
        }

        public DWPokerHoldemMenuType menuType;

        /// <summary>
        /// Hidden X position of the content in horizontal mode; 0 is the open position.
        /// </summary>
        public float horizontalOffet = 300.0f;

        /// <summary>
        /// Each call reverses the previous one: closed becomes open with the title hidden, open
        /// becomes closed with the title restored. The title steps are skipped if menuTitle was not
        /// found.
        /// </summary>
        public void Show()
        {
            isShow = !isShow;
            switch (menuType)
            {
                case DWPokerHoldemMenuType.HORIZONTAL:
                    if (isShow)
                    {
                        // Hide Title
                        if(menuTitle != null)menuTitle.gameObject.SetActive(false);
                        // Show Content
                        HorizontalShow();
                    }
                    else
                    {
                        // Show Title
                        if (menuTitle != null) menuTitle.gameObject.SetActive(true);
                        // Hide Content
                        HorizontalHide();
                    }
                    break;
                case DWPokerHoldemMenuType.VERTICAL:
                    if (isShow)
                    {
                        // Hide Title
                        if(menuTitle != null)menuTitle.gameObject.SetActive(false);
                        // Show Content
                        VerticalShow();
                    }
                    else
                    {
                        // Show Title
                        if (menuTitle != null) menuTitle.gameObject.SetActive(true);
                        // Hide Content
                        VerticalHide();
                    }
                    break;
                // Unnamed layout values are treated like horizontal.
                default:
                    if (isShow)
                    {
                        // Hide Title
                        if(menuTitle != null)menuTitle.gameObject.SetActive(false);
                        // Show Content
                        HorizontalShow();
                    }
                    else
                    {
                        // Show Title
                        if (menuTitle != null) menuTitle.gameObject.SetActive(true);
                        // Hide Content
                        HorizontalHide();
                    }
                    break;
            }
        }

        /// <summary>
        /// The implicit bool of UnityEngine.Object is false for null or destroyed objects, so both
        /// cases skip setup. Without a Button on menuButton it logs a warning and Show is never
        /// wired.
        /// </summary>
        void Init()
        {
            if (!menuButton || !menuContent)
                return;

            var lobbyButton = menuButton.GetComponent<Button>();
            if (!lobbyButton)
            {
                BELMEZA.Warn ("Button is missing");
                return;
            }
            lobbyButton.onClick.AddListener (() => {
                Show ();
            });
            // Starts closed, matching the collapsed state the init step below leaves the content
            // in.
            isShow = false;
            switch (menuType)
            {
                case DWPokerHoldemMenuType.HORIZONTAL:
                    HorizontalInit();
                    break;
                case DWPokerHoldemMenuType.VERTICAL:
                    VerticalInit();
                    break;
            }
        }

        void HorizontalShow()
        {
            if (!menuButton || !menuContent)
                return;

            // Clears in-flight tweens so a pending hide cannot fire its completion after this show
            // begins.
            HorizontalReset ();

            menuButton.DORotate(new Vector3(0, 0, 180), 0.5f);
            menuContent.gameObject.SetActive (true);
            // Slides the content from the hidden offset to X = 0 over 0.5 s; it is activated first
            // so the motion is visible.
            menuContent.AsRectTransform().DOAnchorPosX(0f, 0.5f);
        }

        void HorizontalHide()
        {
            if (!menuButton || !menuContent)
                return;

            HorizontalReset ();

            menuButton.DORotate(new Vector3(0, 0, 0), 0.5f);
            // Only when the slide finishes does HorizontalInit reset X and deactivate the content.
            // A later kill skips this callback.
            menuContent.AsRectTransform().DOAnchorPosX(horizontalOffet, 0.5f).OnComplete (() => {
                HorizontalInit();
            });
        }
            
        void HorizontalReset()
        {
            if (!menuButton || !menuContent)
                return;

            menuButton.DOKill(false);
            menuContent.DOKill (false);
        }

        void HorizontalInit()
        {
            if (!menuContent)
                return;

            RectTransform menuRect = menuContent.AsRectTransform ();
            Vector2 menuPos = menuRect.anchoredPosition;
            // Only X changes; Y keeps its laid-out value.
            Vector2 menuPosInit = new Vector2(horizontalOffet, menuPos.y);
            menuRect.anchoredPosition = menuPosInit;
            menuContent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Filled in VerticalInit with each child's open anchored position, indexed like
        /// menuContent's children. VerticalShow indexes into it, so it must be built first and
        /// cover every child.
        /// </summary>
        Vector3[] childPosisions;

        void VerticalShow()
        {
            if (menuButton == null || menuContent == null)
                return;

            VerticalReset();

            menuButton.DORotate(new Vector3(0, 0, 180), 0.5f);
            int childCnt = menuContent.childCount;
            for (int i = 0; i < childCnt; i++)
            {
                Transform child = menuContent.GetChild(i);
                if (child == null)
                    continue;

                child.gameObject.SetActive(true);
                // Tweens local Y toward the recorded anchored Y in 0.3 s.
                child.DOLocalMoveY(childPosisions[i].y, 0.3f);
            }
        }

        void VerticalHide()
        {
            if (!menuButton || !menuContent)
                return;

            VerticalReset();

            menuButton.DORotate(new Vector3(0, 0, 0), 0.5f);
            int childCnt = menuContent.childCount;
            for (int i = 0; i < childCnt; i++)
            {
                Transform child = menuContent.GetChild(i);

                // With three children the moves last 0.3, 0.15 and 0.1 s, so the last child
                // arrives first. The child stays active until its own tween completes.
                child.DOMove(menuButton.position, 0.3f / (i + 1)).OnComplete(() => {
                    child.gameObject.SetActive(false);
                });
            }
        }

        void VerticalReset()
        {
            if (!menuButton || !menuContent)
                return;

            int childCnt = menuContent.childCount;
            for (int i = 0; i < childCnt; i++)
            {
                Transform child = menuContent.GetChild(i);
                // Stopping without completion leaves each child mid-flight, and OnComplete
                // callbacks from a hide do not run.
                child.DOKill(false);
            }
        }

        /// <summary>
        /// Saves every child's anchored position, then parks it at the button's world position and
        /// deactivates it, giving the collapsed start state.
        /// </summary>
        void VerticalInit()
        {
            if (!menuButton || !menuContent)
                return;

            int childCnt = menuContent.childCount;
            childPosisions = new Vector3[childCnt];
            for (int i = 0; i < childCnt; i++)
            {
                Transform child = menuContent.GetChild(i);
                childPosisions[i] = child.AsRectTransform().anchoredPosition;
                child.position = menuButton.position;
                child.gameObject.SetActive(false);
            }
        }

        void OnLobbyClicked()
        {
            Controller.RequestExitToLobby();
        }

        void OnSoundClicked(bool isOn)
        {
            // An on toggle means muted, matching how InitTrans seeded it.
            DWSoundLoader.SetSoundMute(isOn);
        }

        void OnStandUpClicked()
        {
            Controller.Network.SendStandUp();
        }

        void OnHistoryClicked()
        {
            // The history panel belongs to the game view rather than the controller.
            View.HistoryView.OnShow();
        }

        void OnTutorialClicked()
        {
            Controller.OnTutorialRequest();
        }

        void OrientationClicked ()
        {
            Controller.OnChangeOrientationClicked ();
        }
    }
}
