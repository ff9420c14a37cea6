/*
 * Keeps two scrolling log tabs, one for game events and one for chat, built from pooled Text
 * copies of a single prefab. AddGameLog and AddChatLog only queue strings. A coroutine started in
 * Start turns them into pooled lines and drops the oldest once a tab passes 150. It also keeps a
 * tab pinned to the bottom if the tab was already there. The two toggles switch which scroll view
 * is visible, and ClearView despawns every line.
 */
using System.Collections;
using System.Collections.Generic;
using CodeLib;
using Valvanix.Manager;
using Valvanix.View;
using Frameworks.MVC;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.NiuNiu.View
{
	/// <summary>
	/// Niu niu log view.
	/// </summary>
	public class NiuNiuLogView : UnityTransform
	{
		readonly Color TOG_ON_FONT_COLOR = new Color32 (255, 206, 0, 255);
		readonly Color TOG_OFF_FONT_COLOR = new Color32 (100, 100, 100, 255);

		private const int MAX_LOG = 150;
		private const int TOG_ON_FONT_SIZE = 40;
		private const int TOG_OFF_FONT_SIZE = 30;

		public NiuNiuGameView View;
		public global::Valvanix.Controller.Games.NiuNiu.Controller.NiuNiuGameController Controller{
			get {
				return View.Controller;
			}
		}

		public PathologicalGames.SpawnPool Pool { get { return PoolManager.Pools["NiuNiu"]; } }

		public Button btnClose;
		public Button btnBackground;
		public Transform logPrefab;
		public Toggle togGameLog;
		public Transform gameLogContent;
		public ScrollRect scrollGameLog;
		/// <summary>
		/// Lines on screen, oldest first; the temp queue holds strings not yet turned into lines.
		/// </summary>
		private Queue<Text> gameLogQueue = new Queue<Text>();
		private Queue<string> tempGameQueue = new Queue<string>();

		public Toggle togChatLog;
		public Transform chatLogContent;
		public ScrollRect scrollChatLog;
		private Queue<Text> chatLogQueue = new Queue<Text>();
		private Queue<string> tempChatQueue = new Queue<string>();

		// Use this for initialization
		public NiuNiuLogView (NiuNiuGameView view, Transform transform) : base(transform)
		{
			this.View = view;
			// Reuses the object's EmptyBehaviour if one exists, otherwise adds one.
			this.MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour> ();
		}

		public override void InitTrans (Transform transform)
		{
			base.InitTrans (transform);

			var container = transform.GetComponent<ViewSerializableContainer> ();

			this.gameLogContent = container.GetItemComponent<Transform> ("gameLogContent");
			this.chatLogContent = container.GetItemComponent<Transform> ("chatLogContent");
			this.logPrefab = container.GetItemComponent<Transform> ("logPrefab");

			this.btnClose = container.GetItemComponent<Button> ("btnClose");
			this.btnBackground = container.GetItemComponent<Button> ("btnBackground");
			this.togGameLog = container.GetItemComponent<Toggle> ("togGameLog");
			this.togChatLog = container.GetItemComponent<Toggle> ("togChatLog");
			this.scrollGameLog = container.GetItemComponent<ScrollRect> ("scrollGameLog");
			this.scrollChatLog = container.GetItemComponent<ScrollRect> ("scrollChatLog");

			this.btnClose.onClick.AddListener (Hide);
			this.btnBackground.onClick.AddListener (Hide);
			this.togChatLog.onValueChanged.AddListener (isOn => OnToggleValueChanged (togChatLog.GetComponentInChildren<Text>(), scrollChatLog, isOn));
			this.togGameLog.onValueChanged.AddListener (isOn => OnToggleValueChanged (togGameLog.GetComponentInChildren<Text>(), scrollGameLog, isOn));
			// Turning the game toggle off and then on makes its on-handler run whatever its
			// starting value, so the game tab opens first.
			this.togGameLog.isOn = false;
			this.togChatLog.isOn = false;
			this.togGameLog.isOn = true;
		}

		private void OnToggleValueChanged(Text caption, ScrollRect scrollRect, bool isOn) {
			// Zero is the bottom of a vertical ScrollRect, so a newly shown tab opens at its
			// newest lines.
			scrollRect.verticalNormalizedPosition = 0;
			scrollRect.gameObject.SetActive (isOn);
			if (isOn) {
				if (caption != null) {
					caption.color = TOG_ON_FONT_COLOR;
					caption.fontSize = TOG_ON_FONT_SIZE;
				}
			} else {
				if (caption != null){
					caption.color = TOG_OFF_FONT_COLOR;
					caption.fontSize = TOG_OFF_FONT_SIZE;
				}
			}
		}

		public override void Start ()
		{
			base.Start ();
			// Runs on the scene manager's MonoBehaviour rather than this view's, so queued lines
			// keep draining while this view is hidden; the loop never ends.
			DWSceneManager.Instance.StartCoroutine (CoroutineUpdate ());
		}

		private IEnumerator CoroutineUpdate()
		{
			while (true) {
				// Captured before new lines are added: a tab follows new lines only if it was
				// already at the bottom, so a reader who has scrolled up stays in place.
				var gameScrollToBottom = tempGameQueue.Count > 0 && scrollGameLog.verticalNormalizedPosition <= 0;
				var chatScrollToBottom = tempChatQueue.Count > 0 && scrollChatLog.verticalNormalizedPosition <= 0;

				while (tempGameQueue.Count > 0) {
					var txtLog = Pool.Spawn (logPrefab).GetComponent<Text> ();

					txtLog.transform.SetParent (gameLogContent);
					txtLog.text = tempGameQueue.Dequeue ();
					txtLog.transform.localPosition = logPrefab.localPosition;
					txtLog.transform.localScale = logPrefab.localScale;
					txtLog.gameObject.SetActive (true);
					gameLogQueue.Enqueue (txtLog);
					// Example: the 151st line brings the count to 151, so the oldest line goes
					// back to the pool and 150 remain.
					if (gameLogQueue.Count > MAX_LOG) {
						var removedLog = gameLogQueue.Dequeue ();
						// Skips lines that are already despawned, so each line returns to the pool
						// only once.
						if (!Pool.isDespawned (removedLog.transform)) {
							Pool.Despawn (removedLog.transform, Pool.transform);
						}
					}
				}

				while (tempChatQueue.Count > 0) {
					var txtLog = Pool.Spawn (logPrefab).GetComponent<Text> ();

					txtLog.transform.SetParent (chatLogContent);
					txtLog.text = tempChatQueue.Dequeue ();
					txtLog.transform.localPosition = logPrefab.localPosition;
					txtLog.transform.localScale = logPrefab.localScale;
					txtLog.gameObject.SetActive (true);
					chatLogQueue.Enqueue (txtLog);
					if (chatLogQueue.Count > MAX_LOG) {
						var removedLog = chatLogQueue.Dequeue ();
						if (!Pool.isDespawned(removedLog.transform)) {
							Pool.Despawn (removedLog.transform, Pool.transform);
						}
					}
				}

				// Waits until layout has taken in the new lines before pinning to the bottom; the
				// second wait means one pass runs every two frames.
				yield return new WaitForEndOfFrame ();
				if (gameScrollToBottom) {
					scrollGameLog.verticalNormalizedPosition = 0;
				}
				if (chatScrollToBottom) {
					scrollChatLog.verticalNormalizedPosition = 0;
				}
				yield return new WaitForEndOfFrame ();
			}
		}

		public void Show()
		{
			gameObject.SetActive (true);
			scrollGameLog.verticalNormalizedPosition = 0;
			scrollChatLog.verticalNormalizedPosition = 0;
		}

		public void Hide()
		{
			gameObject.SetActive (false);
		}

		public void ClearHand ()
		{
		}

		/// <summary>
		/// Despawns all lines and hides the view; strings still waiting in the temp queues are kept
		/// and appear on the next pass.
		/// </summary>
		public void ClearView ()
		{
			this.ClearAllLog ();
			gameObject.SetActive (false);
		}

		public void ClearAllLog() 
		{
			while (gameLogQueue.Count > 0) {
				var log = gameLogQueue.Dequeue ();
				if (!Pool.isDespawned (log.transform)) {
					Pool.Despawn (log.transform, Pool.transform);
				}
			}
			while (chatLogQueue.Count > 0) {
				var log = chatLogQueue.Dequeue ();
				if (!Pool.isDespawned (log.transform)) {
					Pool.Despawn (log.transform, Pool.transform);
				}
			}
		}

		/// <summary>
		/// Only queues the text; the line appears on the coroutine's next pass.
		/// </summary>
		public void AddGameLog(string log)
		{
			tempGameQueue.Enqueue (log);
		}

		public void AddChatLog(string log)
		{
			tempChatQueue.Enqueue (log);
		}

	}
}
