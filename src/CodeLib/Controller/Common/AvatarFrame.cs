/*
 * Builds a panel of avatar frames from pooled prefab instances, marks which ones the player owns,
 * and passes the chosen frame id to the current game's controller. Start creates the frame list
 * and calls InitFrame, which spawns one item for each id from 0 to 15, wraps it in an AvatarFrame
 * child and wires its toggle. OnLoadResource must come after that: it moves owned frames to the
 * front, enables them and switches on the one in use. Selecting a frame, by toggle or by
 * OnLoadResource, ends in OnFrameClicked, which picks the controller type by lobby game id.
 */
using Frameworks.MVC;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Valvanix.View;
using Valvanix;
using CodeLib.Controller.Games.PokerHoldem;

namespace CodeLib.Controller.Common
{
    public class AvatarFrameView : UnityTransform
    {
        /// <summary>
        /// Key into PoolManager.Pools; the pool property looks it up again on every access.
        /// </summary>
        private string poolName;
        public Transform avaframePrefab;
        public Transform contentView;
        public Button close;
        public Button btn_active;

        public IBaseController controller { get; set; }
        public List<int> ListAvatarFrameConfig { get; set; }
        public List<AvatarFrame> ListAvaFrame { get; set; }
        public PathologicalGames.SpawnPool pool
        {
            get { return PathologicalGames.PoolManager.Pools[poolName]; }
        }
        private bool FirstTime = true;
        public AvatarFrameView(Transform transform, IBaseController _controller, string POOL_NAME)
            : base(transform)
        {
            controller = _controller;
            poolName = POOL_NAME;
        }
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            ViewSerializableContainer sc = transform.GetComponent<ViewSerializableContainer>();
            avaframePrefab = sc.GetItemComponent<Transform>("avaframePrefab");
            contentView = sc.GetItemComponent<Transform>("contentView");
            close = sc.GetItemComponent<Button>("close");
            btn_active = sc.GetItemComponent<Button>("btn_active");

            // Close always hides the panel, while btn_active flips its visibility through Active.
            close.onClick.AddListener(Hide);
            btn_active.onClick.AddListener(Active);
        }
        public override void Start()
        {
            base.Start();
            // Reuses an existing EmptyBehaviour or adds one, so MonoBehaviour is set after this
            // line.
            MonoBehaviour = transform.GetComponent<EmptyBehaviour>();
            if (MonoBehaviour == null) MonoBehaviour = gameObject.AddComponent<EmptyBehaviour>();
            // OnLoadResource and Show iterate ListAvaFrame, so they depend on Start having run
            // first.
            ListAvaFrame = new List<AvatarFrame>();
            InitFrame();
        }
        public void InitFrame()
        {
            ListAvatarFrameConfig = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 };
            // Returns instances from any earlier call to the pool and drops their click listeners
            // before new ones are spawned.
            foreach (var frame in ListAvaFrame)
            {
                Button btn = frame.gameObject.GetComponent<Button>();
                if (btn) btn.onClick.RemoveAllListeners();
                pool.Despawn(frame.transform);
            }
            foreach (var item in ListAvatarFrameConfig)
            {
                Transform t = pool.Spawn(avaframePrefab, contentView);
                // Resets the scale of the reused instance so each item keeps unit size under
                // contentView.
                t.localScale = Vector3.one;
                if (t)
                {
                    AvatarFrame aFrame;
                    // The config id becomes the AvatarFrame's Index, which OnLoadResource matches
                    // against owned ids.
                    AddChild(aFrame = new AvatarFrame(t, item));
                    aFrame.StartAvatarFrameAnim(item, true);
                    ListAvaFrame.Add(aFrame);
                }
                t.gameObject.SetActive(true);

                Button tBtnItem = t.gameObject.GetComponent<Button>();
                // Every item starts locked, with its overlay and toggle hidden, until
                // OnLoadResource enables the owned ones.
                tBtnItem.interactable = false;

                ViewSerializableContainer sc = t.GetComponent<ViewSerializableContainer>();
                Transform overlay = sc.GetItemComponent<Transform>("overlay");
                Toggle useTog = sc.GetItemComponent<Toggle>("useTog");
                overlay.gameObject.SetActive(false);
                useTog.gameObject.SetActive(false);
                
                if(useTog)
                useTog.onValueChanged.AddListener((bool isOn)=> {
                    if(isOn)
                    {
                        OnFrameClicked(item);
                        overlay.gameObject.SetActive(true);
                    }
                    else
                    {
                        overlay.gameObject.SetActive(false);
                    }
                });
            }
        }

        /// <summary>
        /// frame holds the owned ids and usedFrameId the one in use. Walking the list in reverse
        /// while calling SetAsFirstSibling keeps owned frames in their original order at the front:
        /// owning 2 and 5 visits 5 first, then 2 goes before it, giving 2, 5, then the rest.
        /// </summary>
        public void OnLoadResource(int[] frame, int usedFrameId = 0)
        {
            List<int> listFrameIds = new List<int>(frame);
            List<AvatarFrame> reverseFrames = new List<AvatarFrame>(ListAvaFrame);
            reverseFrames.Reverse();
            foreach (var currFrame in reverseFrames)
            {
                if (listFrameIds.Contains(currFrame.Index))
                {
                    Transform t = currFrame.transform;
                    t.SetAsFirstSibling();
                    Button tbtn = t.GetComponent<Button>();
                    ViewSerializableContainer sc = t.GetComponent<ViewSerializableContainer>();
                    Toggle useTog = sc.GetItemComponent<Toggle>("useTog");
                    Transform overlay = sc.GetItemComponent<Transform>("overlay");

                    tbtn.interactable = true;
                    useTog.gameObject.SetActive(true);
                    if (currFrame.Index == usedFrameId)
                    {
                        // If the toggle was off, this change also runs the listener from
                        // InitFrame, which calls OnFrameClicked and shows the overlay as well.
                        useTog.isOn = true;
                        overlay.gameObject.SetActive(true);
                        OnFrameClicked(currFrame.Index);
                    }
                }
            }
        }
        /// <summary>
        /// Lobby game 1 routes to the hold'em application and 19 to the Razz one; any other id is
        /// ignored. The casts throw if controller is not the type that the lobby id implies.
        /// </summary>
        public void OnFrameClicked(int frameId)
        {
            if (controller != null)
            {
                switch (Valvanix.DWGlobal.Instance.LobbyGameId)
                {
                    case 1:
                        var dwPokerHoldemApp = (DWPokerHoldemApplication)controller;
                        if (dwPokerHoldemApp != null) dwPokerHoldemApp.SetAvaFrame(frameId);
                        break;
                    case 19:
                        ((CodeLib.Controller.Games.PokerRazz.DWPokerRazzApplication)controller).SetAvaFrame(frameId);
                        break;
                    default:
                        break;
                }
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
            // StopAnim calls StartPlayback, so every frame's Animator is put into playback mode
            // whenever the panel opens.
            foreach (var item in ListAvaFrame)
            {
                item.StopAnim();
            }
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }
        public void Active()
        {
            gameObject.SetActive(!gameObject.activeSelf);
        }
    }

    public class AvatarFrame : UnityTransform
    {
        /// <summary>
        /// LoadResource fills FrameAnimContainer only when this object is set.
        /// </summary>
        GameObject resourceRefab;
        ViewSerializableContainer FrameAnimContainer;
        /// <summary>
        /// -1 until the constructor runs; later set to the config id and updated again by
        /// StartAvatarFrameAnim.
        /// </summary>
        public int Index = -1;

        public AvatarFrame(Transform transform, int pre_index = 0)
            : base(transform)
        {
            Index = pre_index;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
        }
        public override void Start()
        {
            base.Start();
            LoadResource();
        }
        public void LoadResource()
        {
            if(resourceRefab != null)
            {
                FrameAnimContainer = resourceRefab.transform.GetComponent<ViewSerializableContainer>();
            }
        }
        /// <summary>
        /// Looks up the animator controller keyed by the index as text, so index 3 reads item "3".
        /// When no container is available, nothing changes, Index included.
        /// </summary>
        public void StartAvatarFrameAnim(int index, bool startOneTime = false)
        {
            if (FrameAnimContainer == null) LoadResource();
            if(FrameAnimContainer != null)
            {
                Animator animator = transform.GetComponent<Animator>();
                RuntimeAnimatorController rac = FrameAnimContainer.GetItem<RuntimeAnimatorController>(string.Format("{0}", index));
                animator.runtimeAnimatorController = rac;
                // startOneTime puts the Animator into playback mode right after its controller is
                // assigned.
                if (startOneTime) animator.StartPlayback();
                Index = index;
            }
        }
        /// <summary>
        /// StopPlayback takes the Animator out of playback mode; StopAnim does the reverse with
        /// StartPlayback.
        /// </summary>
        public void StartAnim()
        {
            Animator animator = transform.GetComponent<Animator>();
            animator.StopPlayback();
        }
        public void StopAnim()
        {
            Animator animator = transform.GetComponent<Animator>();
            animator.StartPlayback();
        }
    }
}
