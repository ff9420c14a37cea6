/*
 * Shows two scrollable logs built from pooled text objects, one for game events and one for chat,
 * switched by a pair of toggles. AddGameLog and AddChatLog only buffer strings. A coroutine
 * started in Start drains those buffers each cycle, spawns one pooled Text per string under the
 * matching content transform, and trims each log to its newest 150 entries. After new lines
 * arrive, it scrolls a log to the bottom only if that log was already at the bottom, so a player
 * reading older lines keeps their place. ClearView returns all displayed lines to the pool and
 * hides the panel.
 */
using com.kleberswf.lib.core;
using Valvanix.Manager;
using Valvanix.View;
using Frameworks.MVC;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.QQSpirit.View
{
    public class QQSpiritLogView : CodeLib.UnityTransform
    {
        public QQSpiritGameView View;

        private readonly Color TOG_ON_FONT_COLOR = new Color32(255, 206, 0, 255);
        private readonly Color TOG_OFF_FONT_COLOR = new Color32(100, 100, 100, 255);

        /// <summary>
        /// Per-log cap; adding a 151st line despawns the oldest one.
        /// </summary>
        private const int MAX_LOG = 150;
        private const int TOG_ON_FONT_SIZE = 40;
        private const int TOG_OFF_FONT_SIZE = 30;

        public Button btnClose;
        public Button btnBackground;
        public Transform logPrefab;

        public Toggle togGameLog;
        public Transform gameLogContent;
        /// <summary>
        /// gameLogQueue holds the displayed Text objects, oldest first; tempGameQueue holds strings
        /// waiting for the coroutine.
        /// </summary>
        private Queue<Text> gameLogQueue = new Queue<Text>();
        private Queue<string> tempGameQueue = new Queue<string>();
        public ScrollRect scrollGameLog;

        public Toggle togChatLog;
        public Transform chatLogContent;
        /// <summary>
        /// Same pair as for the game log, used for chat.
        /// </summary>
        private Queue<Text> chatLogQueue = new Queue<Text>();
        private Queue<string> tempChatQueue = new Queue<string>();
        public ScrollRect scrollChatLog;

        public Controller.QQSpiritGameController Controller { get { return View.Controller; } }

        /// <summary>
        /// Looked up from PoolManager by name on every access, so a pool named QQSpirit must exist
        /// before any line is spawned or cleared.
        /// </summary>
        public SpawnPool Pool { get { return PoolManager.Pools["QQSpirit"]; } }

        public QQSpiritLogView(QQSpiritGameView view, Transform transform) : base(transform)
        {
            this.View = view;

            // Reuses the EmptyBehaviour already on the object, or adds one, and uses it as this
            // view's MonoBehaviour.
            this.MonoBehaviour = this.gameObject.GetComponent<EmptyBehaviour>() ?? this.gameObject.AddComponent<EmptyBehaviour>();
        }
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            ViewSerializableContainer container = transform.GetComponent<ViewSerializableContainer>();

            gameLogContent = container.GetItemComponent<Transform>("gameLogContent");
            chatLogContent = container.GetItemComponent<Transform>("chatLogContent");
            logPrefab = container.GetItemComponent<Transform>("logPrefab");
            btnClose = container.GetItemComponent<Button>("btnClose");
            btnBackground = container.GetItemComponent<Button>("btnBackground");

            togGameLog = container.GetItemComponent<Toggle>("togGameLog");
            togChatLog = container.GetItemComponent<Toggle>("togChatLog");

            scrollGameLog = container.GetItemComponent<ScrollRect>("scrollGameLog");
            scrollChatLog = container.GetItemComponent<ScrollRect>("scrollChatLog");

            btnClose.onClick.AddListener(Hide);
            btnBackground.onClick.AddListener(Hide);

            // Each listener restyles its own toggle's caption and shows or hides its own scroll
            // view; each lambda captures its own toggle and scroll rect.
            togChatLog.onValueChanged.AddListener((isOn) => OnToggleValueChanged(togChatLog.GetComponentInChildren<Text>(), scrollChatLog, isOn));
            togGameLog.onValueChanged.AddListener((isOn) => OnToggleValueChanged(togGameLog.GetComponentInChildren<Text>(), scrollGameLog, isOn));

            // A Unity Toggle raises onValueChanged only when isOn changes. Forcing both toggles
            // off and then the game toggle on makes the game listener run with true, so the game
            // log ends up visible with the highlighted caption whatever state the prefab was saved
            // in.
            this.togGameLog.isOn = false;
            this.togChatLog.isOn = false;

            this.togGameLog.isOn = true;
        }
        public override void Start()
        {
            base.Start();

            // Started through the scene manager rather than this view's MonoBehaviour. Hide and
            // ClearView deactivate this panel, and Unity stops the coroutines of a behaviour whose
            // object goes inactive.
            Singleton<DWSceneManager>.Instance.StartCoroutine(CoroutineUpdate());
        }

        public void Show()
        {
            this.gameObject.SetActive(true);

            // A vertical normalized position of 0 is the bottom, so opening the panel shows the
            // newest lines.
            scrollGameLog.verticalNormalizedPosition = 0;
            scrollChatLog.verticalNormalizedPosition = 0;
        }
        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Logs persist across hands; only ClearView empties them.
        /// </summary>
        public void ClearHand()
        {
        }
        public void ClearView()
        {
            ClearAllLog();

            this.gameObject.SetActive(false);
        }
        /// <summary>
        /// Despawns every displayed line; the isDespawned check avoids returning an item the pool
        /// already holds. Strings still waiting in the temp queues are kept and are shown on the
        /// coroutine's next pass.
        /// </summary>
        public void ClearAllLog()
        {
            while (gameLogQueue.Count > 0)
            {
                Text txtLog = gameLogQueue.Dequeue();

                if (!Pool.isDespawned(txtLog.transform))
                {
                    Pool.Despawn(txtLog.transform, Pool.transform);
                }
            }

            while (chatLogQueue.Count > 0)
            {
                Text txtLog = chatLogQueue.Dequeue();

                if (!Pool.isDespawned(txtLog.transform))
                {
                    Pool.Despawn(txtLog.transform, Pool.transform);
                }
            }
        }
        /// <summary>
        /// Only buffers the string; the line appears on the coroutine's next pass, not during this
        /// call.
        /// </summary>
        public void AddGameLog(string log)
        {
            tempGameQueue.Enqueue(log);
        }
        public void AddChatLog(string log)
        {
            tempChatQueue.Enqueue(log);
        }

        private void OnToggleValueChanged(Text caption, ScrollRect scrollRect, bool isOn)
        {
            // Snapping to the bottom before showing the selected log opens it at its newest line.
            scrollRect.verticalNormalizedPosition = 0.0f;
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
                // Decided before spawning. A log auto-scrolls only if it has pending lines and is
                // already at the bottom (0, or below it during elastic overscroll). For example, a
                // reader scrolled to 0.4 keeps that position while new lines are appended.
                bool gameScrollToBottom = tempGameQueue.Count > 0 && scrollGameLog.verticalNormalizedPosition <= 0.0f;
                bool chatScrollToBottom = tempChatQueue.Count > 0 && scrollChatLog.verticalNormalizedPosition <= 0.0f;

                while (tempGameQueue.Count > 0)
                {
                    // Each string gets a pooled copy of logPrefab. Position and scale are copied
                    // from the prefab after reparenting, because SetParent keeps the world
                    // position by default.
                    Text txtLog = Pool.Spawn(logPrefab).GetComponent<Text>();

                    txtLog.transform.SetParent(gameLogContent);
                    txtLog.text = tempGameQueue.Dequeue();

                    txtLog.transform.localPosition = logPrefab.localPosition;
                    txtLog.transform.localScale = logPrefab.localScale;

                    txtLog.gameObject.SetActive(true);

                    gameLogQueue.Enqueue(txtLog);

                    // Trims after each add: with 150 lines shown, the 151st dequeues and despawns
                    // the oldest, leaving exactly 150.
                    if (gameLogQueue.Count > MAX_LOG)
                    {
                        Text removedLog = gameLogQueue.Dequeue();

                        if (!Pool.isDespawned(removedLog.transform))
                        {
                            Pool.Despawn(removedLog.transform, Pool.transform);
                        }
                    }
                }

                // Same steps as the game log, placed under chatLogContent.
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
                        Text removedLog = chatLogQueue.Dequeue();

                        if (!Pool.isDespawned(removedLog.transform))
                        {
                            Pool.Despawn(removedLog.transform, Pool.transform);
                        }
                    }
                }

                // Waits until the end of the frame so the new lines are laid out before the scroll
                // position is set.
                yield return new WaitForEndOfFrame();

                if (gameScrollToBottom)
                {
                    scrollGameLog.verticalNormalizedPosition = 0;
                }

                if (chatScrollToBottom)
                {
                    scrollChatLog.verticalNormalizedPosition = 0;
                }

                // The second wait means the buffers are drained at most once every two frame ends.
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
