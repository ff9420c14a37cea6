// Stand-in for the UniWebView plugin's web view component; it records URLs and never loads a remote page.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public class UniWebView : MonoBehaviour
{
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public event PageFinishedDelegate OnPageFinished;

    readonly List<string> history = new List<string>();
    int index = -1;

    public bool Shown { get; private set; }
    public string Url => index < 0 ? null : history[index];

    public void Load(string url)
    {
        history.RemoveRange(index + 1, history.Count - index - 1);
        history.Add(url);
        index = history.Count - 1;
        Reload();
    }

    public void Reload()
    {
        if (Url != null) OnPageFinished?.Invoke(this, 200, Url);
    }

    public void GoBack() { if (index > 0) { index--; Reload(); } }
    public void GoForward() { if (index < history.Count - 1) { index++; Reload(); } }

    public bool Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        Shown = true;
        completionHandler?.Invoke();
        return true;
    }

    public bool Hide(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        Shown = false;
        completionHandler?.Invoke();
        return true;
    }
}
