/*
 * Runs a log panel with two tabs, one for game events and one for chat. AddGameLog and AddChatLog
 * only queue strings. A coroutine started in Start drains those queues, spawning pooled Text items
 * from logPrefab under the matching content and despawning the oldest once a list passes 150
 * entries. If a list was at the bottom when new lines arrived, it is scrolled back to the bottom
 * after the frame ends. The toggles show or hide their scroll view and restyle their caption, and
 * ClearView despawns every shown line and hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using CodeLib;
using Valvanix.Controller.Games.Chinese.Controller;
using Valvanix.Manager;
using Valvanix.View;
using Frameworks.MVC;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.Chinese.View
{
	public class ChineseLogView : UnityTransform
	{
		public ChineseGameView View;

		public Button btnClose;
		public Button btnBackground;

		public Transform logPrefab;

		public Toggle togGameLog;
		public Transform gameLogContent;
		public ScrollRect scrollGameLog;

		public Toggle togChatLog;
		public Transform chatLogContent;
		public ScrollRect scrollChatLog;

		public ChineseGameController Controller { 
			get {
				return View.Controller;
			}
		}

		/// <summary>
		/// The pool is looked up by the name "Chinese" on every access, so that pool must be
		/// registered with PoolManager before any log is spawned or cleared.
		/// </summary>
		public SpawnPool Pool { 
			get { 
				return PoolManager.Pools["Chinese"];
			}  
		}

		#region TOGGLE LOG
		/// <summary>
		/// Maximum number of lines kept in each list. The game and chat logs are capped separately.
		/// </summary>
		private const int MAX_LOG = 150;
		private const int TOG_ON_FONT_SIZE = 40;
		private const int TOG_OFF_FONT_SIZE = 30;
		private readonly Color TOG_ON_FONT_COLOR = new Color32 (255, 206, 0, 255);
		private readonly Color TOG_OFF_FONT_COLOR = new Color32 (100, 100, 100, 255);

		/// <summary>
		/// gameLogQueue holds the spawned lines, oldest first, for trimming. tempGameQueue holds
		/// strings that have not been spawned yet. The chat pair below works the same way.
		/// </summary>
		private Queue<Text> gameLogQueue = new Queue<Text>();
		private Queue<string> tempGameQueue = new Queue<string>();

		private Queue<Text> chatLogQueue = new Queue<Text>();
		private Queue<string> tempChatQueue = new Queue<string>();
		#endregion

		public ChineseLogView (ChineseGameView view, Transform transform) : base (transform)
		{
			View = view;
			MonoBehaviour = this.gameObject.GetComponent<EmptyBehaviour> () ?? this.gameObject.AddComponent<EmptyBehaviour> ();
		}

		public override void InitTrans (Transform transform)
		{
			base.InitTrans (transform);

			var rootSerializableView = transform.GetComponent<ViewSerializableContainer> ();
			gameLogContent = rootSerializableView.GetItemComponent<Transform> ("gameLogContent");
			chatLogContent = rootSerializableView.GetItemComponent<Transform> ("chatLogContent");
			logPrefab = rootSerializableView.GetItemComponent<Transform> ("logPrefab");

			this.btnClose = rootSerializableView.GetItemComponent<Button> ("btnClose");
			this.btnBackground = rootSerializableView.GetItemComponent<Button> ("btnBackground");

			this.togGameLog = rootSerializableView.GetItemComponent<Toggle> ("togGameLog");
			this.togChatLog = rootSerializableView.GetItemComponent<Toggle> ("togChatLog");
			this.scrollGameLog = rootSerializableView.GetItemComponent<ScrollRect> ("scrollGameLog");
			this.scrollChatLog = rootSerializableView.GetItemComponent<ScrollRect> ("scrollChatLog");

			this.btnClose.onClick.AddListener (this.Hide);
			this.btnBackground.onClick.AddListener (this.Hide);

			// The caption is looked up on each change, as the first Text under the toggle.
			this.togChatLog.onValueChanged.AddListener (isOn => OnToggleValueChanged (this.togChatLog.GetComponentInChildren<Text> (), this.scrollChatLog, isOn));
			this.togGameLog.onValueChanged.AddListener (isOn => OnToggleValueChanged (this.togGameLog.GetComponentInChildren<Text> (), this.scrollGameLog, isOn));

			// Assigning isOn fires onValueChanged only when the value actually changes. Forcing
			// both toggles off first makes the following true assignment run the handler for the
			// game tab, which shows its scroll view and styles its caption.
			this.togGameLog.isOn = false;
			this.togChatLog.isOn = false;

			this.togGameLog.isOn = true;
		}

		public override void Start ()
		{
			base.Start ();
			// The coroutine runs on the scene manager, so it keeps draining the queues while this
			// panel's object is inactive.
			DWSceneManager.Instance.StartCoroutine (CoroutineUpdate ());
		}

		public void Show ()
		{
			this.gameObject.SetActive (true);

			// A normalized position of 0 is the bottom, so the panel opens on the newest lines.
			scrollGameLog.verticalNormalizedPosition = 0;
			scrollChatLog.verticalNormalizedPosition = 0;
		}

		public void Hide ()
		{
			this.gameObject.SetActive (false);
		}

		/// <summary>
		/// Intentionally empty: log lines persist across hands.
		/// </summary>
		public void ClearHand ()
		{
		}

		public void ClearView ()
		{
			ClearAllLog ();
			this.gameObject.SetActive (false);
		}

		/// <summary>
		/// Only spawned lines are removed. Strings still waiting in the temp queues are kept and
		/// will appear on the next coroutine pass.
		/// </summary>
		public void ClearAllLog ()
		{
			while (gameLogQueue.Count > 0) {
				Text txtLog = gameLogQueue.Dequeue ();
				// Checks isDespawned first so an item already returned to the pool is not
				// despawned twice.
				if (Pool.isDespawned (txtLog.transform) == false) {
					Pool.Despawn (txtLog.transform, Pool.transform);
				}
			}
			while (chatLogQueue.Count > 0) {
				Text txtLog = chatLogQueue.Dequeue ();
				if (Pool.isDespawned (txtLog.transform) == false) {
					Pool.Despawn (txtLog.transform, Pool.transform);
				}
			}
		}

		public void AddGameLog (string log)
		{
			tempGameQueue.Enqueue (log);
		}

		public void AddChatLog (string log)
		{
			tempChatQueue.Enqueue (log);
		}

		/// <summary>
		/// Resets the scroll to the bottom before showing or hiding, so a tab always reopens on its
		/// newest lines.
		/// </summary>
		void OnToggleValueChanged (Text caption, ScrollRect scrollRect, bool isOn)
		{
			scrollRect.verticalNormalizedPosition = 0;
			scrollRect.gameObject.SetActive (isOn);

			if (isOn) {
				if (caption != null) {
					caption.color = TOG_ON_FONT_COLOR;
					caption.fontSize = TOG_ON_FONT_SIZE;
				}
			} else {
				if (caption != null) {
					caption.color = TOG_OFF_FONT_COLOR;
					caption.fontSize = TOG_OFF_FONT_SIZE;
				}
			}
		}

		IEnumerator CoroutineUpdate ()
		{
			while (true)
			{
				// Both flags are captured before spawning. They are true only when new text is
				// waiting and the list is already at the bottom, so a user who has scrolled up
				// keeps their position.
				bool gameScrollToBottom = (tempGameQueue.Count > 0 && scrollGameLog.verticalNormalizedPosition <= 0);
				bool chatScrollToBottom = (tempChatQueue.Count > 0 && scrollChatLog.verticalNormalizedPosition <= 0);

				while (tempGameQueue.Count > 0)
				{
					Text txtLog = Pool.Spawn (logPrefab).GetComponent<Text> ();
					txtLog.transform.SetParent (gameLogContent);
					txtLog.text = tempGameQueue.Dequeue ();

					// Copies the prefab's local position and scale so each spawned line matches
					// the template after reparenting.
					txtLog.transform.localPosition = logPrefab.localPosition;
					txtLog.transform.localScale = logPrefab.localScale;

					txtLog.gameObject.SetActive (true);
					gameLogQueue.Enqueue (txtLog);

					// For example, a list holding 150 lines that gains one reaches 151, which is
					// above MAX_LOG, so the oldest line is despawned and the count returns to 150.
					if (gameLogQueue.Count > MAX_LOG)
					{
						Text removedLog = gameLogQueue.Dequeue ();
						if (Pool.isDespawned (removedLog.transform) == false) {
							Pool.Despawn (removedLog.transform, Pool.transform);
						}
					}
				}

				while (tempChatQueue.Count > 0)
				{
					Text txtLog = Pool.Spawn (logPrefab).GetComponent<Text> ();
					txtLog.transform.SetParent (chatLogContent);
					txtLog.text = tempChatQueue.Dequeue ();

					txtLog.transform.localPosition = logPrefab.localPosition;
					txtLog.transform.localScale = logPrefab.localScale;

					txtLog.gameObject.SetActive (true);
					chatLogQueue.Enqueue (txtLog);

					if (chatLogQueue.Count > MAX_LOG)
					{
						Text removedLog = chatLogQueue.Dequeue ();
						if (Pool.isDespawned (removedLog.transform) == false) {
							Pool.Despawn (removedLog.transform, Pool.transform);
						}
					}
				}

				// Waits for the end of the frame so the layout includes the new lines before the
				// scroll is forced to the bottom. The second wait keeps each loop pass to at least
				// one frame.
				yield return new WaitForEndOfFrame ();
				if (gameScrollToBottom)
				{
					scrollGameLog.verticalNormalizedPosition = 0;
				}
				if (chatScrollToBottom)
				{
					scrollChatLog.verticalNormalizedPosition = 0;
				}

				yield return new WaitForEndOfFrame ();
			}
		}
	}

}
