/*
 * Keeps two scrollable logs, one for game events and one for chat, in a panel that can be shown
 * and hidden. AddGameLog and AddChatLog only queue strings. A coroutine started in Start turns
 * pending strings into pooled Text rows under the matching content transform, keeps each log to
 * MAX_LOG rows by despawning the oldest, and re-pins the view to the bottom if it was already
 * there. Two toggles pick which scroll view is visible and restyle their own captions. ClearAllLog
 * returns every shown row to the "DominoKeliling" pool.
 */
using CodeLib;
using Valvanix.Controller.Games.DominoKeliling.Controller;
using Valvanix.Manager;
using Valvanix.View;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.DominoKeliling.View
{
    public class DominoKelilingLogView : UnityTransform
    {
        public DominoKelilingGameView View;

        public DominoKelilingGameController Controller
        {
            get
            {
                return View.Controller;
            }
        }

        public SpawnPool Pool
        {
            get
            {
                return PoolManager.Pools["DominoKeliling"];
            }
        }

        /// <summary>
        /// Cap per log. When a 151st row is enqueued, the oldest row is dequeued and despawned, so
        /// the count goes back to 150.
        /// </summary>
        private const int MAX_LOG = 150;
        private const int TOG_ON_FONT_SIZE = 40;
        private const int TOG_OFF_FONT_SIZE = 30;
        /// <summary>
        /// Caption styles that OnToggleValueChanged applies: the "on" set for the selected tab and
        /// the "off" set for the other.
        /// </summary>
        private readonly Color TOG_ON_FONT_COLOR = new Color32(0xFF, 0xCE, 0x00, 0xFF);
        private readonly Color TOG_OFF_FONT_COLOR = new Color32(0x64, 0x64, 0x64, 0xFF);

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
        /// Rows currently shown, oldest first. Dequeue order is the order rows are trimmed or
        /// despawned by ClearAllLog.
        /// </summary>
        private Queue<Text> gameLogQueue = new Queue<Text>();
        /// <summary>
        /// Strings added but not yet turned into rows. CoroutineUpdate empties this queue on its
        /// next pass.
        /// </summary>
        private Queue<string> tempGameQueue = new Queue<string>();

        private Queue<Text> chatLogQueue = new Queue<Text>();
        private Queue<string> tempChatQueue = new Queue<string>();

        #region Constructor
        /// <summary>
        /// Reuses an EmptyBehaviour on the object or adds one, so that MonoBehaviour is never left
        /// without a component.
        /// </summary>
        public DominoKelilingLogView(DominoKelilingGameView view, Transform transform) : base(transform)
        {
            View = view;
            this.MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
        }

        /// <summary>
        /// Resolves every widget by key from the ViewSerializableContainer, then wires the close
        /// buttons and the two tab toggles.
        /// </summary>
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            var container = transform.GetComponent<Frameworks.MVC.ViewSerializableContainer>();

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

            togChatLog.onValueChanged.AddListener(
                (isOn) => OnToggleValueChanged(togChatLog.GetComponentInChildren<Text>(), scrollChatLog, isOn));

            togGameLog.onValueChanged.AddListener(
                (isOn) => OnToggleValueChanged(togGameLog.GetComponentInChildren<Text>(), scrollGameLog, isOn));

            // A UI Toggle only invokes onValueChanged when its value actually changes. Forcing
            // both toggles off first means switching the game toggle on always fires its listener,
            // which shows the game log and gives its caption the "on" style.
            togGameLog.isOn = false;
            togChatLog.isOn = false;

            togGameLog.isOn = true;
        }
        #endregion

        #region Monobehaviour
        public override void Start()
        {
            base.Start();

            // The loop runs on DWSceneManager.Instance rather than on this panel's own behaviour,
            // and it never ends by itself.
            DWSceneManager.Instance.StartCoroutine(CoroutineUpdate());
        }
        #endregion

        #region My Functions
        /// <summary>
        /// A verticalNormalizedPosition of 0 is the bottom of a ScrollRect, so each log opens on
        /// its newest rows.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);

            //reset scroll position
            scrollGameLog.verticalNormalizedPosition = 0f;
            scrollChatLog.verticalNormalizedPosition = 0f;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void ClearHand()
        {

        }

        /// <summary>
        /// Despawns every row and hides the panel. Strings still waiting in the pending queues are
        /// kept and appear on the next pass.
        /// </summary>
        public void ClearView()
        {
            ClearAllLog();
            gameObject.SetActive(false);
        }

        public void ClearAllLog()
        {
            // The isDespawned check skips rows the pool already holds, so a row is never despawned
            // twice.
            while (gameLogQueue.Count > 0)
            {
                var removedLog = gameLogQueue.Dequeue();
                if (!Pool.isDespawned(removedLog.transform))
                {
                    Pool.Despawn(removedLog.transform, Pool.transform);
                }
            }

            while (chatLogQueue.Count > 0)
            {
                var removedLog = chatLogQueue.Dequeue();
                if (!Pool.isDespawned(removedLog.transform))
                {
                    Pool.Despawn(removedLog.transform, Pool.transform);
                }
            }
        }

        /// <summary>
        /// Only queues the string. The row is created by CoroutineUpdate, not on this call.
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
        /// Shared handler for both tabs. It resets the scroll to the bottom, shows or hides the
        /// tab's scroll view, and restyles the caption when one is found.
        /// </summary>
        private void OnToggleValueChanged(Text caption, ScrollRect scrollRect, bool isOn)
        {
            scrollRect.verticalNormalizedPosition = 0f;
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
        /// Endless loop that drains both pending queues into rows, trims each log to MAX_LOG, and
        /// snaps to the bottom only where needed.
        /// </summary>
        private IEnumerator CoroutineUpdate()
        {
            for (;;)
            {
                // Decided before any rows are added: a log auto-scrolls only if it has new lines
                // and the reader is already at the bottom. A reader who has scrolled up keeps
                // their position.
                bool gameScrollToBottom = tempGameQueue.Count > 0 && scrollGameLog.verticalNormalizedPosition <= 0f;
                bool chatScrollToBottom = tempChatQueue.Count > 0 && scrollChatLog.verticalNormalizedPosition <= 0f;

                while (tempGameQueue.Count > 0)
                {
                    Text txtLog = Pool.Spawn(logPrefab).GetComponent<Text>();
                    txtLog.transform.SetParent(gameLogContent);
                    txtLog.text = tempGameQueue.Dequeue();
                    // SetParent keeps the world position by default, so the prefab's local
                    // position and scale are copied back onto the row.
                    txtLog.transform.localPosition = logPrefab.localPosition;
                    txtLog.transform.localScale = logPrefab.localScale;
                    txtLog.gameObject.SetActive(true);
                    gameLogQueue.Enqueue(txtLog);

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

                // The snap waits until the end of the frame, when layout has taken the new rows
                // into account. Setting it earlier would use the old content height.
                yield return new WaitForEndOfFrame();

                if (gameScrollToBottom)
                {
                    scrollGameLog.verticalNormalizedPosition = 0f;
                }

                if (chatScrollToBottom)
                {
                    scrollChatLog.verticalNormalizedPosition = 0f;
                }

                yield return new WaitForEndOfFrame();
            }
        }
        #endregion
    }
}
