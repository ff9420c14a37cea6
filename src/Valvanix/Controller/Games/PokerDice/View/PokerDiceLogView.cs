using System.Collections;
using System.Collections.Generic;
using CodeLib;
using Valvanix.Controller.Games.PokerDice.Controller;
using Valvanix.Manager;
using Valvanix.View;
using Frameworks.MVC;
using PathologicalGames;
using SmartFoxClientAPI;
using UnityEngine;
using UnityEngine.UI;
using com.kleberswf.lib.core;
using Frameworks.Casino;

namespace Valvanix.Controller.Games.PokerDice.View
{
    /// <summary>
    /// Log panel with two tabs, game and chat. Each tab keeps at most MAX_LOG text rows, which are
    /// spawned from and returned to the "PokerDice" pool.
    /// </summary>
    public class PokerDiceLogView : UnityTransform
    {
        public PokerDiceGameView View;
        public PokerDiceGameController Controller
        {
            get { return this.View.Controller; }
        }
        public SpawnPool Pool
        {
            get { return PoolManager.Pools["PokerDice"]; }
        }
        public Button btnClose;
        public Button btnBackground;
        public Transform logPrefab;
        public Toggle togGameLog;
        public Transform gameLogContent;
        public ScrollRect scrollGameLog;
        public Toggle togChatLog;
        public Transform chatLogContent;
        public ScrollRect scrollChatLog;

        private readonly Color TOG_ON_FONT_COLOR = new Color32(255, 206, 0, 255);
        private readonly Color TOG_OFF_FONT_COLOR = new Color32(100, 100, 100, 255);
        private const int MAX_LOG = 150;
        private const int TOG_ON_FONT_SIZE = 40;
        private const int TOG_OFF_FONT_SIZE = 30;
        /// <summary>
        /// The temp queues hold raw strings from AddGameLog and AddChatLog. Only CoroutineUpdate
        /// turns them into pooled rows, so callers never handle pooled objects.
        /// </summary>
        private Queue<Text> gameLogQueue = new Queue<Text>();
        private Queue<string> tempGameQueue = new Queue<string>();
        private Queue<Text> chatLogQueue = new Queue<Text>();
        private Queue<string> tempChatQueue = new Queue<string>();

        public PokerDiceLogView(PokerDiceGameView view, Transform transform) : base(transform)
        {
            this.View = view;
            this.MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
        }
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var viewSerializable = transform.GetComponent<ViewSerializableContainer>();
            gameLogContent = viewSerializable.GetItemComponent<Transform>("gameLogContent");
            chatLogContent = viewSerializable.GetItemComponent<Transform>("chatLogContent");
            logPrefab = viewSerializable.GetItemComponent<Transform>("logPrefab");
            btnClose = viewSerializable.GetItemComponent<Button>("btnClose");
            btnBackground = viewSerializable.GetItemComponent<Button>("btnBackground");
            togGameLog = viewSerializable.GetItemComponent<Toggle>("togGameLog");
            togChatLog = viewSerializable.GetItemComponent<Toggle>("togChatLog");
            scrollGameLog = viewSerializable.GetItemComponent<ScrollRect>("scrollGameLog");
            scrollChatLog = viewSerializable.GetItemComponent<ScrollRect>("scrollChatLog");

            btnClose.onClick.AddListener(this.Hide);
            btnBackground.onClick.AddListener(this.Hide);
            togChatLog.onValueChanged.AddListener((isOn) =>
            {
                this.OnToggleValueChanged(togChatLog.GetComponentInChildren<Text>(), scrollChatLog, isOn);
            });
            togGameLog.onValueChanged.AddListener((isOn) =>
            {
                this.OnToggleValueChanged(togGameLog.GetComponentInChildren<Text>(), scrollGameLog, isOn);
            });
            // Switching the game tab off first makes the later assignment to true a real change.
            // Its listener then runs, styles the caption and shows the game scroll view.
            togGameLog.isOn = false;
            togChatLog.isOn = false;
            togGameLog.isOn = true;
        }
        public override void Start()
        {
            base.Start();
            // Runs on the scene manager, not on this object. Hiding the panel deactivates this
            // GameObject, and pending lines still keep being turned into rows.
            Singleton<DWSceneManager>.Instance.StartCoroutine(CoroutineUpdate());
        }
        public void Show()
        {
            gameObject.SetActive(true);
            // 0 is the bottom of a ScrollRect, so the panel opens on the newest entries.
            scrollGameLog.verticalNormalizedPosition = 0;
            scrollChatLog.verticalNormalizedPosition = 0;
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }
        public void ClearHand()
        {

        }
        public void ClearView()
        {
            this.ClearAllLog();
            gameObject.SetActive(false);
        }
        public void ClearAllLog()
        {
            while (gameLogQueue.Count > 0)
            {
                var log = gameLogQueue.Dequeue();
                // Skips rows the pool already holds, so an entry is never despawned twice.
                if (!Pool.isDespawned(log.transform))
                {
                    Pool.Despawn(log.transform, Pool.transform);
                }
            }
            while (chatLogQueue.Count > 0)
            {
                var log = chatLogQueue.Dequeue();
                if (!Pool.isDespawned(log.transform))
                {
                    Pool.Despawn(log.transform, Pool.transform);
                }
            }
        }
        public void AddGameLog(string log)
        {
            tempGameQueue.Enqueue(log);
        }
        public void AddChatLog(string log)
        {
            tempChatQueue.Enqueue(log);
        }
        /// <summary>
        /// Called for both the on and off events of a tab. It shows or hides that tab's scroll view
        /// and swaps its caption between the highlighted and dimmed style.
        /// </summary>
        private void OnToggleValueChanged(Text caption, ScrollRect scrollRect, bool isOn)
        {
            scrollRect.verticalNormalizedPosition = 0;
            scrollRect.gameObject.SetActive(isOn);
            if (isOn)
            {
                if (caption != null)
                {
                    caption.color = TOG_ON_FONT_COLOR;
                    caption.fontSize = TOG_ON_FONT_SIZE;
                }
            }
            else
            {
                if (caption != null)
                {
                    caption.color = TOG_OFF_FONT_COLOR;
                    caption.fontSize = TOG_OFF_FONT_SIZE;
                }
            }
        }
        private IEnumerator CoroutineUpdate()
        {
            while (true)
            {
                // Decided before new rows are added. The view follows new lines only if it was
                // already at the bottom; if the user scrolled up, the position is left alone.
                var gameScrollToBottom = tempGameQueue.Count > 0 && scrollGameLog.verticalNormalizedPosition <= 0;
                var chatScrollToBottom = tempChatQueue.Count > 0 && scrollChatLog.verticalNormalizedPosition <= 0;

                while (tempGameQueue.Count > 0)
                {
                    var txtLog = Pool.Spawn(logPrefab).GetComponent<Text>();
                    txtLog.transform.SetParent(gameLogContent);
                    txtLog.text = tempGameQueue.Dequeue();
                    // A pooled row may carry an earlier transform. Local position and scale are
                    // reset to the prefab's after reparenting.
                    txtLog.transform.localPosition = logPrefab.localPosition;
                    txtLog.transform.localScale = logPrefab.localScale;
                    txtLog.gameObject.SetActive(true);
                    gameLogQueue.Enqueue(txtLog);
                    // Oldest-first trim: adding the 151st row returns the first one to the pool.
                    if (gameLogQueue.Count > MAX_LOG)
                    {
                        var removedLog = gameLogQueue.Dequeue();
                        if (!Pool.isDespawned(removedLog.transform))
                        {
                            Pool.Despawn(removedLog.transform, Pool.transform);
                        }
                    }
                }
                while (tempChatQueue.Count > 0)
                {
                    var txtLog = Pool.Spawn(logPrefab).GetComponent<Text>();
                    txtLog.transform.SetParent(chatLogContent);
                    txtLog.text = tempChatQueue.Dequeue();
                    txtLog.transform.localPosition = logPrefab.localPosition;
                    txtLog.transform.localScale = logPrefab.localScale;
                    txtLog.gameObject.SetActive(true);
                    chatLogQueue.Enqueue(txtLog);
                    if (chatLogQueue.Count > MAX_LOG)
                    {
                        var removedLog = chatLogQueue.Dequeue();
                        if (!Pool.isDespawned(removedLog.transform))
                        {
                            Pool.Despawn(removedLog.transform, Pool.transform);
                        }
                    }
                }
                // Scrolling waits until the end of the frame, after the content includes the new
                // rows. Setting it earlier would use the old content height.
                yield return new WaitForEndOfFrame();

                if (gameScrollToBottom)
                {
                    scrollGameLog.verticalNormalizedPosition = 0;
                }
                if (chatScrollToBottom)
                {
                    scrollChatLog.verticalNormalizedPosition = 0;
                }

                // Together with the wait above, this drains pending lines at most once per frame.
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
