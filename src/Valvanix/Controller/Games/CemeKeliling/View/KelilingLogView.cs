/*
 * Keeps two scrolling text logs, game events and chat, in a panel that two toggles switch between.
 * The Add methods only buffer strings in tempGameQueue or tempChatQueue. A coroutine started in
 * Start drains those buffers on each pass, spawns pooled Text rows under the matching content, and
 * records them in gameLogQueue or chatLogQueue so the oldest rows can be despawned once a log
 * passes MAX_LOG. InitTrans must run before Start, because the coroutine reads the scroll views
 * and the prefab that InitTrans sets.
 */
using System.Collections;
using System.Collections.Generic;
using CodeLib;
using com.kleberswf.lib.core;
using Valvanix.Controller.Games.CemeKeliling.Controller;
using Valvanix.View;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Valvanix.Manager;

namespace Valvanix.Controller.Games.CemeKeliling.View {
public class KelilingLogView : UnityTransform
{
    public KelilingGameView View;

	/// <summary>
	/// Rows kept in each log; adding the 151st row despawns the oldest one.
	/// </summary>
	private const int MAX_LOG = 150;

    private const int TOG_ON_FONT_SIZE = 40;

    private const int TOG_OFF_FONT_SIZE = 30;

    public Button btnClose;
    public Button btnBackground;

    public Transform logPrefab;
    public Toggle togGameLog;
    public Transform gameLogContent;
	public ScrollRect scrollGameLog;

	public Toggle togChatLog;
	public Transform chatLogContent;
	public ScrollRect scrollChatLog;

    public KelilingGameController Controller { get { return this.View.Controller; } }
    public PathologicalGames.SpawnPool Pool
    {
        get
        {
			return PathologicalGames.PoolManager.Pools["CemeKeliling"];
        }
    }

	readonly Color TOG_ON_FONT_COLOR = new Color32(255, 206, 0, 255);
	readonly Color TOG_OFF_FONT_COLOR = new Color32(100, 100, 100, 255);

	/// <summary>
	/// Spawned rows in display order, oldest first, so Dequeue yields the row to remove.
	/// </summary>
	private Queue<Text> gameLogQueue = new Queue<Text>();
	/// <summary>
	/// Strings waiting for the coroutine. AddGameLog and AddChatLog write only here, so logging
	/// works even while the panel is inactive.
	/// </summary>
	private Queue<string> tempGameQueue = new Queue<string>();
	private Queue<Text> chatLogQueue = new Queue<Text>();
	private Queue<string> tempChatQueue = new Queue<string>();

    public KelilingLogView(KelilingGameView view, Transform transform) : base(transform)
    {
        this.View = view;
        // Takes the object's EmptyBehaviour and adds one only when none exists.
        this.MonoBehaviour = this.gameObject.GetComponent<EmptyBehaviour>() ?? this.gameObject.AddComponent<EmptyBehaviour>();
    }

    public override void InitTrans(Transform transform)
    {
        base.InitTrans(transform);

        Frameworks.MVC.ViewSerializableContainer view = transform.GetComponent<Frameworks.MVC.ViewSerializableContainer>();

        gameLogContent = view.GetItemComponent<Transform>("gameLogContent");
		chatLogContent = view.GetItemComponent<Transform>("chatLogContent");

        logPrefab = view.GetItemComponent<Transform>("logPrefab");
        btnClose = view.GetItemComponent<Button>("btnClose");
        btnBackground = view.GetItemComponent<Button>("btnBackground");
        togGameLog = view.GetItemComponent<Toggle>("togGameLog");
		togChatLog = view.GetItemComponent<Toggle>("togChatLog");
		scrollGameLog = view.GetItemComponent<ScrollRect>("scrollGameLog");
		scrollChatLog = view.GetItemComponent<ScrollRect>("scrollChatLog");

        btnClose.onClick.AddListener(this.Hide);
        btnBackground.onClick.AddListener(this.Hide);
        togChatLog.onValueChanged.AddListener(chatIsOn => OnToggleValueChanged(togChatLog.GetComponentInChildren<Text>(), scrollChatLog, chatIsOn));
        togGameLog.onValueChanged.AddListener(gameIsOn => OnToggleValueChanged(togGameLog.GetComponentInChildren<Text>(), scrollGameLog, gameIsOn));

        // Toggle raises onValueChanged only on a real change. Turning the game tab off and then on
        // makes its listener run with true, so the game log ends up visible with the "on" caption
        // style.
        togGameLog.isOn = false;
		togChatLog.isOn = false;
        togGameLog.isOn = true;
    }

    public override void Start()
    {
        base.Start();
        // The coroutine runs on the scene manager singleton rather than on this object, so it
        // keeps running while the log panel is inactive; Unity does not run coroutines on inactive
        // objects.
        Singleton<DWSceneManager>.Instance.StartCoroutine(this.CoroutineUpdate());
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
		// A normalized position of 0 is the bottom, so both logs open on their newest rows.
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

    public void ClearView()
    {
        // Clearing the rows leaves the temp buffers alone, so any strings still waiting there
        // appear on the next coroutine pass.
        this.ClearAllLog();
        this.gameObject.SetActive(false);
    }

    public void ClearAllLog()
    {
        while (gameLogQueue.Count > 0) {
            Text txt = gameLogQueue.Dequeue();
            // The isDespawned check keeps a row the pool already holds from being despawned twice.
            if (!Pool.isDespawned(txt.transform)) {
                Pool.Despawn(txt.transform, Pool.transform);
            }
        }
		while (chatLogQueue.Count > 0) {
			Text txt = chatLogQueue.Dequeue();
			if (!Pool.isDespawned(txt.transform)) {
				Pool.Despawn(txt.transform, Pool.transform);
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
    /// Shows this tab's scroll view at the bottom or hides it. The caption takes the "on" colour at
    /// size 40 when on and the "off" colour at size 30 when off; a missing caption only skips the
    /// styling.
    /// </summary>
    void OnToggleValueChanged(Text caption, ScrollRect scrollRect, bool isOn)
    {
		scrollRect.verticalNormalizedPosition = 0;
		scrollRect.gameObject.SetActive(isOn);

		if (isOn)
		{
			if (caption != null)
			{
				caption.color = this.TOG_ON_FONT_COLOR;
				caption.fontSize = TOG_ON_FONT_SIZE;
			}
		}
		else
		{
			if (caption != null)
			{
				caption.color = this.TOG_OFF_FONT_COLOR;
				caption.fontSize = TOG_OFF_FONT_SIZE;
			}
		}
    }

	IEnumerator CoroutineUpdate()
	{
		while (true) {
            // Auto-scroll is decided before new rows are added: only a log that has new text and
            // already sits at the bottom gets pinned to the bottom, so a reader who scrolled up is
            // not moved.
            bool gameScrollToBottom = tempGameQueue.Count > 0 && scrollGameLog.verticalNormalizedPosition <= 0;
            bool chatScrollToBottom = tempChatQueue.Count > 0 && scrollChatLog.verticalNormalizedPosition <= 0;

			while (tempGameQueue.Count > 0) {
                Text txtLog = Pool.Spawn(logPrefab).GetComponent<Text>();
                txtLog.transform.SetParent(this.gameLogContent);
                txtLog.text = tempGameQueue.Dequeue();

                // Position and scale are copied from the prefab because SetParent keeps the row's
                // previous world position by default.
                txtLog.transform.localPosition = this.logPrefab.localPosition;
                txtLog.transform.localScale = this.logPrefab.localScale;
				txtLog.gameObject.SetActive(true);

				gameLogQueue.Enqueue(txtLog);

				// At most one row is added per step, so removing a single oldest row keeps the
				// count at MAX_LOG.
				if (gameLogQueue.Count > MAX_LOG) {
					Text removedLog = gameLogQueue.Dequeue();
					if (!Pool.isDespawned(removedLog.transform)) {
						Pool.Despawn(removedLog.transform, Pool.transform);
					}
				}
			}

			while (tempChatQueue.Count > 0) {
				Text txtLog = Pool.Spawn(logPrefab).GetComponent<Text>();
				txtLog.transform.SetParent(this.chatLogContent);
				txtLog.text = tempChatQueue.Dequeue();

				txtLog.transform.localPosition = this.logPrefab.localPosition;
				txtLog.transform.localScale = this.logPrefab.localScale;
                txtLog.gameObject.SetActive(true);

                chatLogQueue.Enqueue(txtLog);

				if (chatLogQueue.Count > MAX_LOG) {
                    Text removedLog = chatLogQueue.Dequeue();
                    if (!Pool.isDespawned(removedLog.transform)) {
                        Pool.Despawn(removedLog.transform, Pool.transform);
                    }
				}
			}

            // Waiting for the end of the frame lets the layout grow the content with the new rows
            // before the scroll is reset, so 0 lands on the real bottom; the second wait pushes
            // the next pass into a later frame.
            yield return new WaitForEndOfFrame();
            if (gameScrollToBottom) scrollGameLog.verticalNormalizedPosition = 0;
            if (chatScrollToBottom) scrollChatLog.verticalNormalizedPosition = 0;
            yield return new WaitForEndOfFrame();
        }
	}
}
}
