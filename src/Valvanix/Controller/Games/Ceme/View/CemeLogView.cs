/*
 * Keeps two scrolling text logs, one for game events and one for chat, inside a popup panel that
 * can be shown and hidden. AddGameLog and AddChatLog only queue strings. A coroutine started from
 * Start drains those queues, turns each string into a pooled Text row under the matching content
 * transform, and trims each log to its cap by despawning the oldest row. InitTrans must run before
 * Start, because the coroutine uses the scroll views, prefab and content parents that it binds.
 * Two toggles choose which log's scroll view is visible and restyle their own captions to match.
 */
using UnityEngine;
using System.Collections;
using Frameworks.MVC;
using System.Collections.Generic;
using UnityEngine.UI;
using com.kleberswf.lib.core;
using CodeLib;
using Valvanix.Manager;
using Valvanix.Controller.Games.Ceme.Controller;
using PathologicalGames;
using Valvanix.View;

namespace Valvanix.Controller.Games.Ceme.View
{
    public class CemeLogView : UnityTransform
    {
        public CemeGameView View;

        /// <summary>
        /// Cap on live rows per log: when the 151st row is enqueued, the oldest is dequeued and
        /// despawned, bringing the count back to 150.
        /// </summary>
        private const int MAX_LOG = 150;

        public Button btnClose;
        public Button btnBackground;

        public Transform logPrefab;
        public Toggle togGameLog;
        public Transform gameLogContent;
        public ScrollRect scrollGameLog;
        public Toggle togChatLog;
        public Transform chatLogContent;
        public ScrollRect scrollChatLog;

        /// <summary>
        /// Caption styling for the selected tab; the "off" colour and size are applied to the
        /// unselected tab in OnToggleValueChanged.
        /// </summary>
        private readonly Color TOG_ON_FONT_COLOR = new Color32(255, 206, 0, 255);
        private readonly Color TOG_OFF_FONT_COLOR = new Color32(100, 100, 100, 255);

        private const int TOG_ON_FONT_SIZE = 40;
        private const int TOG_OFF_FONT_SIZE = 30;

        /// <summary>
        /// Rows currently shown, oldest first, so Dequeue always yields the row to trim or clear.
        /// </summary>
        Queue<Text> gameLogQueue = new Queue<Text>();
        /// <summary>
        /// Strings not yet turned into rows; AddGameLog only enqueues here, and the pool and UI are
        /// touched only inside CoroutineUpdate.
        /// </summary>
        Queue<string> tempGameQueue = new Queue<string>();

        Queue<Text> chatLogQueue = new Queue<Text>();
        Queue<string> tempChatQueue = new Queue<string>();

        public CemeGameController Controller { get { return View.Controller; } }
        /// <summary>
        /// Looked up by name on every access, so a pool named "Ceme" must be registered with
        /// PoolManager before rows are spawned or cleared.
        /// </summary>
        public SpawnPool Pool { get { return PoolManager.Pools["Ceme"]; } }

        public CemeLogView(CemeGameView view, Transform transform) : base(transform)
        {
            this.View = view;
            // Reuses an EmptyBehaviour already on the object or adds one, giving the view a
            // component to host coroutines.
            this.MonoBehaviour = this.gameObject.GetComponent<EmptyBehaviour>() ?? this.gameObject.AddComponent<EmptyBehaviour>();
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            // Every widget is fetched by string key from the container on this same transform, so
            // these keys must match the ones set up there.
            var serializableContainer = transform.GetComponent<ViewSerializableContainer>();

            this.gameLogContent = serializableContainer.GetItemComponent<Transform>("gameLogContent");
            this.chatLogContent = serializableContainer.GetItemComponent<Transform>("chatLogContent");
            this.logPrefab = serializableContainer.GetItemComponent<Transform>("logPrefab");


            this.btnClose = serializableContainer.GetItemComponent<Button>("btnClose");
            this.btnBackground = serializableContainer.GetItemComponent<Button>("btnBackground");

            this.togGameLog = serializableContainer.GetItemComponent<Toggle>("togGameLog");
            this.togChatLog = serializableContainer.GetItemComponent<Toggle>("togChatLog");
            this.scrollGameLog = serializableContainer.GetItemComponent<ScrollRect>("scrollGameLog");
            this.scrollChatLog = serializableContainer.GetItemComponent<ScrollRect>("scrollChatLog");

            // Both the close button and the background area close the panel.
            this.btnClose.onClick.AddListener(this.Hide);
            this.btnBackground.onClick.AddListener(this.Hide);
            // The caption is looked up inside the toggle on each change, and the scroll view it
            // passes is the one that shows or hides with that tab.
            togChatLog.onValueChanged.AddListener((isOn) => OnToggleValueChanged(togChatLog.GetComponentInChildren<Text>(), this.scrollChatLog, isOn));
            togGameLog.onValueChanged.AddListener((isOn) => OnToggleValueChanged(togGameLog.GetComponentInChildren<Text>(), this.scrollGameLog, isOn));
            // Unity raises onValueChanged only when the value actually changes. Turning both
            // toggles off and then the game toggle on makes the listeners run, so the chat view
            // ends up hidden and the game tab starts selected with its "on" styling.
            togGameLog.isOn = false;
            togChatLog.isOn = false;
            togGameLog.isOn = true;
        }

        public override void Start()
        {
            base.Start();
            // The loop runs on the scene manager's coroutine host rather than on this view's
            // object, so hiding this panel by deactivating its object does not stop it.
            Singleton<DWSceneManager>.Instance.StartCoroutine(this.CoroutineUpdate());
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
            // In a ScrollRect, a normalized position of 0 is the bottom, so opening the panel
            // shows the newest lines of both logs.
            this.scrollGameLog.verticalNormalizedPosition = 0;
            this.scrollChatLog.verticalNormalizedPosition = 0;
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public void ClearHand()
        {

        }

        /// <summary>
        /// Despawns every row and hides the panel.
        /// </summary>
        public void ClearView() {
            ClearAllLog();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns every shown row of both logs to the pool, reparenting it under the pool's
        /// transform; the isDespawned check skips rows the pool already holds. Strings still
        /// waiting in the temp queues are not cleared here, so they become rows on the next pass of
        /// CoroutineUpdate.
        /// </summary>
        public void ClearAllLog()
        {
            while (this.gameLogQueue.Count > 0)
            {
                var text = this.gameLogQueue.Dequeue();
                if (!Pool.isDespawned(text.transform))
                {
                    Pool.Despawn(text.transform, Pool.transform);
                }
            }

            while (this.chatLogQueue.Count > 0)
            {
                var text = this.chatLogQueue.Dequeue();
                if (!Pool.isDespawned(text.transform))
                {
                    Pool.Despawn(text.transform, Pool.transform);
                }
            }
        }

        /// <summary>
        /// Only queues the line; it appears when CoroutineUpdate next drains the queue.
        /// </summary>
        public void AddGameLog(string log)
        {
            tempGameQueue.Enqueue(log);
        }

        public void AddChatLog(string log)
        {
            tempChatQueue.Enqueue(log);
        }

        /// <summary>
        /// The view is reset to the bottom before its visibility changes, so a newly shown tab
        /// opens at its latest line. A null caption skips only the restyle.
        /// </summary>
        void OnToggleValueChanged(Text caption, ScrollRect scrollRect, bool isOn)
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

        /// <summary>
        /// Each pass decides, before adding rows, whether a log should follow new lines: it follows
        /// only when there is pending text and the view already sits at the bottom (position 0 or
        /// below). For example, if the player has scrolled up to 0.4, new chat rows are still added
        /// but the view stays where it is. The reset waits until the end of the frame so that the
        /// layout has grown to fit the new rows before 0 is applied. The second wait paces the
        /// loop.
        /// </summary>
        IEnumerator CoroutineUpdate() {
            while (true) {
                var gameScrollToBottom = tempGameQueue.Count > 0 && scrollGameLog.verticalNormalizedPosition <= 0;
                var chatScrollToBottom = tempChatQueue.Count > 0 && scrollChatLog.verticalNormalizedPosition <= 0;
                while (tempGameQueue.Count > 0)
                {
                    // Position and scale are copied from the prefab after SetParent, because
                    // SetParent keeps the world transform by default and could leave a spawned row
                    // offset or scaled.
                    var txtLog = Pool.Spawn(logPrefab).GetComponent<Text>();
                    txtLog.transform.SetParent(gameLogContent);
                    txtLog.text = tempGameQueue.Dequeue();
                    txtLog.transform.localPosition = logPrefab.localPosition;
                    txtLog.transform.localScale = logPrefab.localScale;
                    txtLog.gameObject.SetActive(true);
                    gameLogQueue.Enqueue(txtLog);

                    // One row is trimmed per added line, which holds the count at MAX_LOG once
                    // that count has been reached.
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
                yield return new WaitForEndOfFrame();
                if (gameScrollToBottom)
                {
                    scrollGameLog.verticalNormalizedPosition = 0;
                }
                if (chatScrollToBottom)
                {
                    scrollChatLog.verticalNormalizedPosition = 0;
                }
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
