/*
 * Shows a closable panel with two tabbed, scrolling lists, one for game events and one for chat.
 * AddGameLog and AddChatLog only queue strings. A coroutine started in Start drains those queues,
 * spawns Text rows from the "DominoQQ" pool, and keeps each list at MAX_LOG rows by despawning the
 * oldest. Each list holds its spawned rows in a queue, oldest first, so trimming and ClearAllLog
 * both despawn from the front. The two toggles switch which scroll view is visible and restyle
 * their captions.
 */
namespace Valvanix.Controller.Games.DominoQQ.View
{
    using System.Collections;
    using System.Collections.Generic;
    using PathologicalGames;
    using UnityEngine;
    using UnityEngine.UI;
    using Valvanix.Manager;
    using Valvanix.View;
    using com.kleberswf.lib.core;
    using Valvanix.Controller.Games.DominoQQ.Controller;
    using CodeLib;
    using Frameworks.MVC;

    public class DominoQQLogView : UnityTransform
    {
        public DominoQQGameView View;
        public DominoQQGameController Controller
        {
            get { return View.Controller; }
        }
        public SpawnPool Pool
        {
            // Looked up by name on every access, so a pool with this name must exist before any
            // row is spawned or cleared.
            get { return PoolManager.Pools["DominoQQ"]; }
        }
        
        /// <summary>
        /// Upper bound on rows per list: when adding a row makes a list hold 151, the oldest is
        /// despawned and the list drops back to 150.
        /// </summary>
        const int MAX_LOG = 150;

        public Button btnClose;
        public Button btnBackground;

        public Transform logPrefab;

        public Toggle togGameLog;
        public Transform gameLogContent;
        public ScrollRect scrollGameLog;
        readonly Queue<Text> gameLogQueue = new Queue<Text>();
        readonly Queue<string> tempGameQueue = new Queue<string>();
        const int TOG_ON_FONT_SIZE = 40;
        const int TOG_OFF_FONT_SIZE = 30;
        readonly Color TOG_ON_FONT_COLOR = (Color32)new Color32(255, 206, 0, 255);
        readonly Color TOG_OFF_FONT_COLOR = (Color32)new Color32(100, 100, 100, 255);

        public Toggle togChatLog;
        public Transform chatLogContent;
        public ScrollRect scrollChatLog;
        readonly Queue<Text> chatLogQueue = new Queue<Text>();
        readonly Queue<string> tempChatQueue = new Queue<string>();

        public DominoQQLogView(DominoQQGameView view, Transform transform) : base(transform)
        {
            View = view;
            MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var component = transform.GetComponent<ViewSerializableContainer>();
            gameLogContent = component.GetItemComponent<Transform>("gameLogContent");
            chatLogContent = component.GetItemComponent<Transform>("chatLogContent");
            logPrefab = component.GetItemComponent<Transform>("logPrefab");
            btnClose = component.GetItemComponent<Button>("btnClose");
            btnBackground = component.GetItemComponent<Button>("btnBackground");
            togGameLog = component.GetItemComponent<Toggle>("togGameLog");
            togChatLog = component.GetItemComponent<Toggle>("togChatLog");
            scrollGameLog = component.GetItemComponent<ScrollRect>("scrollGameLog");
            scrollChatLog = component.GetItemComponent<ScrollRect>("scrollChatLog");

            btnClose.onClick.AddListener(Hide);
            btnBackground.onClick.AddListener(Hide);

            togChatLog.onValueChanged.AddListener(isOn => OnToggleValueChanged(togChatLog.GetComponentInChildren<Text>(), scrollChatLog, isOn));
            togGameLog.onValueChanged.AddListener(isOn => OnToggleValueChanged(togGameLog.GetComponentInChildren<Text>(), scrollGameLog, isOn));
            // Listeners fire only when the value changes. Turning the game toggle off and then on
            // makes its listener run with isOn true even if it started on, so the game list is
            // shown with a highlighted caption. Setting chat to false hides the chat list if it
            // was on.
            togGameLog.isOn = false;
            togChatLog.isOn = false;
            togGameLog.isOn = true;
        }

        public override void Start()
        {
            base.Start();
            // Runs on the scene manager rather than on this view's object, so draining the queues
            // is not tied to this object, which Hide and ClearView deactivate.
            Singleton<DWSceneManager>.Instance.StartCoroutine(CoroutineUpdate());
        }

        public void Show()
        {
            gameObject.SetActive(true);
            // A normalized position of 0 is the bottom of a vertical scroll, so both lists open at
            // their newest rows.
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
            ClearAllLog();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Skips rows that are already despawned so the pool never gets one twice. Strings still
        /// waiting in the temp queues are kept and are drawn on the coroutine's next pass.
        /// </summary>
        public void ClearAllLog()
        {
            while (gameLogQueue.Count > 0)
            {
                var text = gameLogQueue.Dequeue();
                if (!Pool.isDespawned(text.transform))
                {
                    Pool.Despawn(text.transform, Pool.transform);
                }
            }
            while (chatLogQueue.Count > 0)
            {
                var text = chatLogQueue.Dequeue();
                if (!Pool.isDespawned(text.transform))
                {
                    Pool.Despawn(text.transform, Pool.transform);
                }
            }
        }

        public void AddGameLog(string log)
        {
            // Only queues the text, so many calls in one frame are turned into rows together on
            // the coroutine's next pass.
            tempGameQueue.Enqueue(log);
        }

        public void AddChatLog(string log)
        {
            tempChatQueue.Enqueue(log);
        }

        private void OnToggleValueChanged(Text caption, ScrollRect scrollRect, bool isOn)
        {
            // Resets to the bottom before showing or hiding, so a list that is switched back to
            // opens at its newest rows.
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

        IEnumerator CoroutineUpdate()
        {
            while (true)
            {
                // Checks, before new rows are added, whether the user is at the bottom, and only
                // then snaps back down, so someone reading older lines is not moved. For example,
                // at position 0.4 with text queued the flag is false and the view stays put.
                var gameScrollToBottom = tempGameQueue.Count > 0 && scrollGameLog.verticalNormalizedPosition <= 0;
                var chatScrollToBottom = tempChatQueue.Count > 0 && scrollChatLog.verticalNormalizedPosition <= 0;
                while (tempGameQueue.Count > 0)
                {
                    Text txtLog = Pool.Spawn(logPrefab).GetComponent<Text>();
                    txtLog.transform.SetParent(gameLogContent);
                    txtLog.text = tempGameQueue.Dequeue();
                    // A pooled row may keep an old position and scale, so both are copied from the
                    // prefab after parenting.
                    txtLog.transform.localPosition = logPrefab.localPosition;
                    txtLog.transform.localScale = logPrefab.localScale;
                    txtLog.gameObject.SetActive(true);
                    gameLogQueue.Enqueue(txtLog);
                    // Trims after every insert, so a burst of any size still leaves at most
                    // MAX_LOG rows.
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
                    Text txtLog = Pool.Spawn(logPrefab).GetComponent<Text>();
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
                // Waiting until the end of the frame lets the layout grow the content for the new
                // rows before the scroll is set. Set earlier, the scroll would land at the old
                // bottom.
                yield return new WaitForEndOfFrame();
                if (gameScrollToBottom)
                {
                    scrollGameLog.verticalNormalizedPosition = 0;
                }
                if (chatScrollToBottom)
                {
                    scrollChatLog.verticalNormalizedPosition = 0;
                }
                // Yields again so the endless loop pauses before its next pass.
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
