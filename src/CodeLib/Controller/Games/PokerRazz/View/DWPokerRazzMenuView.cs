/*
 * Drives a collapsible menu that a button opens and closes in one of two layouts. In the
 * horizontal layout the whole content panel slides in and out along X. In the vertical layout each
 * child item flies out from the button to its recorded position and back. Start forces the
 * vertical layout and calls _Init, which attaches the button's click listener and prepares the
 * chosen layout. Show toggles the open state and Hide forces it closed. Both route to the matching
 * layout's show or hide routine. Each routine first kills running tweens so rapid clicks do not
 * stack animations. The button rotates 180 degrees when open and back to 0 when closed.
 */
using Frameworks.MVC;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Valvanix;

namespace CodeLib.Controller.Games.PokerRazz.View
{
    public class DWPokerRazzMenuView : UnityTransform
    {
        public Transform m_menuButton;
        public Transform m_menuContent;
        public Transform m_menuTitle;

        public DWPokerRazzMenuType m_menuType;

        public enum DWPokerRazzMenuType
        {
            HORIZONTAL,
            VERTICAL
        }

        /// <summary>
        /// True while the menu is open. Show flips it, while Hide and _Init set it to false.
        /// </summary>
        public bool m_isShow;

        /// <summary>
        /// Anchored X of the content panel while it is hidden in the horizontal layout. Showing
        /// slides it to 0.
        /// </summary>
        public float m_horizontalOffet = 300;

        /// <summary>
        /// Anchored positions of the content children, recorded by _VerticalInit in child order.
        /// _VerticalShow indexes it by child index, so it must have an entry for every current
        /// child.
        /// </summary>
        Vector3[] m_childPosisions;

        public DWPokerRazzMenuView(Transform _transform) : base(_transform) { }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);

            var serContainer = _transform.GetComponent<ViewSerializableContainer>();
            m_menuButton = serContainer.GetItemComponent<Transform>("m_menuButton");
            m_menuContent = serContainer.GetItemComponent<Transform>("m_menuContent");
            m_menuTitle = serContainer.GetItemComponent<Transform>("m_menuTitle");
        }

        public override void Start()
        {
            // Overrides any layout set in the inspector, so _Init always prepares the vertical
            // layout.
            m_menuType = DWPokerRazzMenuType.VERTICAL;
            _Init();
        }

        [ContextMenu("Show")]
        public void Show()
        {
            m_isShow = !m_isShow;

            // Content is activated before any branch so its tweens can run. In the horizontal
            // layout it is deactivated again only when the hide slide completes.
            m_menuContent.gameObject.SetActive(true);

            switch (m_menuType)
            {
                case DWPokerRazzMenuType.HORIZONTAL:
                    if (m_isShow)
                    {
                        if (m_menuTitle != null)
                            m_menuTitle.gameObject.SetActive(false);

                        _HorizontalShow();
                    }
                    else
                    {
                        if (m_menuTitle != null)
                            m_menuTitle.gameObject.SetActive(true);

                        _HorizontalHide();
                    }
                    break;
                case DWPokerRazzMenuType.VERTICAL:
                    if (m_isShow)
                    {
                        if (m_menuTitle != null)
                            m_menuTitle.gameObject.SetActive(false);

                        _VerticalShow();
                    }
                    else
                    {
                        if (m_menuTitle != null)
                            m_menuTitle.gameObject.SetActive(true);

                        _VerticalHide();
                    }
                    break;
                // Any unrecognised layout value behaves like the horizontal layout.
                default:
                    if (m_isShow)
                    {
                        if (m_menuTitle != null)
                            m_menuTitle.gameObject.SetActive(false);

                        _HorizontalShow();
                    }
                    else
                    {
                        if (m_menuTitle != null)
                            m_menuTitle.gameObject.SetActive(true);

                        _HorizontalHide();
                    }
                    break;
            }
        }

        public void Hide()
        {
            m_isShow = false;

            // Content is kept active so the closing animation is visible. The hide routines then
            // deactivate the content or its children when they complete.
            m_menuContent.gameObject.SetActive(true);

            switch (m_menuType)
            {
                case DWPokerRazzMenuType.HORIZONTAL:

                    if (m_menuTitle != null)
                        m_menuTitle.gameObject.SetActive(true);

                    _HorizontalHide();
                    break;
                case DWPokerRazzMenuType.VERTICAL:

                    if (m_menuTitle != null)
                        m_menuTitle.gameObject.SetActive(true);

                    _VerticalHide();
                    break;
                default:

                    if (m_menuTitle != null)
                        m_menuTitle.gameObject.SetActive(true);

                    _HorizontalHide();
                    break;
            }
        }




        void _HorizontalShow()
        {
            if (!m_menuButton || !m_menuContent)
                return;

            _HorizontalReset();

            m_menuButton.DORotate(new Vector3(0, 0, 180), 0.5f);

            m_menuContent.gameObject.SetActive(true);

            m_menuContent.AsRectTransform().DOAnchorPosX(0, 0.5f);
        }

        void _HorizontalHide()
        {
            if (!m_menuButton || !m_menuContent)
                return;

            _HorizontalReset();

            m_menuButton.DORotate(new Vector3(0, 0, 0), 0.5f);

            // When the slide completes, _HorizontalInit pins the panel at the hidden offset and
            // deactivates it. A hide interrupted by a show never reaches this callback.
            m_menuContent.AsRectTransform().DOAnchorPosX(m_horizontalOffet, 0.5f)
                .OnComplete(() => { _HorizontalInit(); });
        }

        void _HorizontalReset()
        {
            if (!m_menuButton || !m_menuContent)
                return;

            m_menuButton.DOKill();
            // DOKill stops only tweens targeting these transforms. Tweens running on content
            // children are left running.
            m_menuContent.DOKill();
        }

        void _HorizontalInit()
        {
            if (!m_menuContent)
                return;
            
            var posV2 = m_menuContent.AsRectTransform().anchoredPosition;
            var v2 = new Vector2(m_horizontalOffet, posV2.y);

            m_menuContent.AsRectTransform().anchoredPosition = v2;
            m_menuContent.gameObject.SetActive(false);
        }



        void _VerticalShow()
        {
            if (m_menuButton == null || m_menuContent == null)
            {
                return;
            }

            _VerticalReset();

            m_menuButton.DORotate(new Vector3(0, 0, 180), 0.5f);

            int count = m_menuContent.childCount;

            for (int i = 0; i < count; i++)
            {
                var child = m_menuContent.GetChild(i);

                if (child == null)
                {
                    continue;
                }

                child.gameObject.SetActive(true);
                // Only the Y coordinate is restored. Each child keeps the X of the button it
                // collapsed to.
                child.DOLocalMoveY(m_childPosisions[i].y, 0.3f);
            }
        }

        void _VerticalHide()
        {
            if (!m_menuButton || !m_menuContent)
                return;

            _VerticalReset();

            m_menuButton.DORotate(new Vector3(0, 0, 0), 0.5f);

            int count = m_menuContent.childCount;

            for (int i = 0; i < count; i++)
            {
                var child = m_menuContent.GetChild(i);

                // Duration is 0.3 / (i + 1), so child 0 takes 0.3 s, child 1 0.15 s and child 2
                // 0.1 s. Later children reach the button sooner. Each child is hidden only after
                // its own move completes.
                child.DOMove(m_menuButton.position, 0.3f / (i + 1)).OnComplete(() =>
                {
                    child.gameObject.SetActive(false);
                });
            }
        }

        void _VerticalReset()
        {
            if (!m_menuButton || !m_menuContent)
                return;

            int count = m_menuContent.childCount;

            for (int i = 0; i < count; i++)
            {
                var child = m_menuContent.GetChild(i);
                child.DOKill();
            }
        }

        void _VerticalInit()
        {
            if (!m_menuButton || !m_menuContent)
                return;

            int count = m_menuContent.childCount;

            m_childPosisions = new Vector3[count];

            for (int i = 0; i < count; i++)
            {
                var child = m_menuContent.GetChild(i);

                m_childPosisions[i] = child.AsRectTransform().anchoredPosition;

                // After recording its open position, each child is collapsed onto the button and
                // hidden, so the first show flies it out from the button.
                child.position = m_menuButton.position;

                child.gameObject.SetActive(false);
            }
        }




        void _Init()
        {
            if (!m_menuButton || !m_menuContent)
                return;

            var btn = m_menuButton.GetComponent<Button>();

            if (!btn)
            {
                DW.Warn("Button is missing");
                return;
            }

            // The listener is added on every _Init call. _ReInit repeats the layout preparation
            // without adding another listener.
            btn.onClick.AddListener(() =>
            {
                Show();
            });

            m_isShow = false;

            switch (m_menuType)
            {
                case DWPokerRazzMenuType.HORIZONTAL:
                    _HorizontalInit();
                    break;
                case DWPokerRazzMenuType.VERTICAL:
                    _VerticalInit();
                    break;
            }
        }


        /// <summary>
        /// Call after the content's children change. It records their positions again and collapses
        /// them without adding another click handler.
        /// </summary>
        public void _ReInit()
        {
            if (!m_menuButton || !m_menuContent)
                return;

            switch (m_menuType)
            {
                case DWPokerRazzMenuType.HORIZONTAL:
                    _HorizontalInit();
                    break;
                case DWPokerRazzMenuType.VERTICAL:
                    _VerticalInit();
                    break;
            }
        }
    }
}
