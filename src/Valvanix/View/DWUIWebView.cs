// Own code: the app's web view over a game (DW.Utils.OpenWebView opens it); the games hide it, e.g. before a screenshot.
using com.kleberswf.lib.core;
using UnityEngine;

namespace Valvanix.View
{
    public class DWUIWebView : Singleton<DWUIWebView>
    {
        public void Hide()
        {
            UniWebView webView = FindObjectOfType<UniWebView>();
            if (webView != null)
            {
                webView.Hide();
            }
        }
    }
}
