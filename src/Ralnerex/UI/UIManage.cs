// Own UI manager: the app's dialog layer (dialogs made and shown by name, the message dialog), its loading overlays and notices, and the in-game session extension.
using System;
using System.Collections;
using System.Collections.Generic;
using CodeLib;
using com.kleberswf.lib.core;
using Ralnerex.UI.Base;
using UnityEngine;
using Valvanix.API;
using Valvanix.API.Response;
using Valvanix.Dialog;

namespace Ralnerex.UI
{
    public static class DWDialogId
    {
        public const string General = "General";
    }

    public class UIManage : Singleton<UIManage>
    {
        public static class Const
        {
            public static class CanvasName
            {
                public const string GENERAL = "General";
            }
        }

        private const string MESSAGE_DIALOG = "MessageDialog";
        private const float EXTEND_SESSION_INTERVAL = 60f;

        // The UIDialog class that each dialog name shows (CashierDialog and JackpotWinner have none in this code).
        private static readonly Dictionary<string, Type> DialogTypes = new Dictionary<string, Type>
        {
            { MESSAGE_DIALOG, typeof(UIMessageDialog) },
            { "PinCodeDialog", typeof(UIPinCodeDialog) },
            { "ResetPasswordDialog", typeof(ResetPasswordDialog) },
            { "SettingDialog", typeof(DWSettingDialog) },
            { "LogOutBox", typeof(DWLogoutDialog) },
            { "HelpPanel", typeof(DWHelpDialog) },
            { "NewsDialog", typeof(DWNewsDialog) },
            { "UpdateNoteDialog", typeof(DWUpdateNoteDialog) },
            { "EmoticonDialog", typeof(DWEmoticonDialog) },
            { "TournamentRegisterDialog", typeof(DWTournamentRegisterDialog) },
            { "TournamentUnregisterDialog", typeof(DWTournamentUnregisterDialog) }
        };

        private readonly Dictionary<Transform, UIDialog> _transformDialogs = new Dictionary<Transform, UIDialog>();
        private GameObject _loading, _loadingModel;
        private UIInlineNotificationCenter _inlineCenter;
        private UINotification _notification;
        private bool _inlineBlocksScreen;
        private Coroutine _loadingTimeout, _extendSession;

        public static Dictionary<Transform, UIDialog> TransformDialogs
        {
            get { return Instance._transformDialogs; }
        }

        public static bool IsLoadingModelVisible
        {
            get { return Instance._loadingModel.activeSelf; }
            set { Instance._loadingModel.SetActive(value); }
        }

        // The scrolling system messages and the alert queue.
        public static UINotification Notification
        {
            get { return Instance._notification; }
        }

        public static bool IsInlineLoading
        {
            get { return Instance._inlineCenter.IsLoading; }
            set { Instance._inlineCenter.IsLoading = value; }
        }

        public int ActiveFrontDepth
        {
            get { return DepthOf(false, true); }
        }

        public int AlwaysOnTopDialogFrontDepth
        {
            get { return DepthOf(true, true); }
        }

        public int AlwaysOnTopDialogBackDepth
        {
            get { return DepthOf(true, false); }
        }

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            _loading = transform.Find("Loading").gameObject;
            _loadingModel = transform.Find("LoadingModel").gameObject;
            _loading.SetActive(false);
            _loadingModel.SetActive(false);
            _inlineCenter = new UIInlineNotificationCenter(transform.Find("InlineNotification"));
            UnityTransformBehaviour.Attach(_inlineCenter.gameObject, _inlineCenter);
            _notification = new UINotification(transform.Find("Notification"));
            UnityTransformBehaviour.Attach(_notification.gameObject, _notification);
        }

        public UIDialog ShowDialog(string dialogName, object parameters = null)
        {
            return ShowDialog(dialogName, parameters, Const.CanvasName.GENERAL);
        }

        private UIDialog ShowDialog(string dialogName, object parameters, string canvasName)
        {
            UIMessageDialogParameter message = parameters as UIMessageDialogParameter;
            UIDialog dialog = FindDialog(dialogName);
            if (dialog == null && !DialogTypes.ContainsKey(dialogName))
            {
                Console.WriteLine("-- dialog " + dialogName + " (no dialog class for this name in this code)");
                return null;
            }
            Console.WriteLine("-- dialog " + dialogName + (message != null ? ": " + message.MessageTitle + " | " + message.MessageBody : ""));
            if (dialog == null)
            {
                dialog = (UIDialog)Activator.CreateInstance(DialogTypes[dialogName]);
                dialog.Init(this, dialogName);
                Transform dialogTransform = transform.Find((canvasName ?? Const.CanvasName.GENERAL) + "/" + dialogName);
                UnityTransformBehaviour.Attach(dialogTransform.gameObject, dialog);
                DWNewsDialog news = dialog as DWNewsDialog;
                if (news != null && news.WebView)
                    news.WebView.Load(ValvanixAPI.NewsUrl);
            }
            else if (dialog.State == DialogState.Hidden)
            {
                dialog.DoActive(this);
            }
            // A model box hides the last dialog before it shows.
            if (dialog.IsModelBox)
                HideDialog(FrontDialog(dialog));
            dialog.Show(this, parameters);
            return dialog;
        }

        public void HideDialog(UIDialog dialog)
        {
            if (dialog == null || !dialog.IsValid)
                return;
            DialogState before = dialog.State;
            dialog.Hide(this);
            if (dialog.State != before)
                Console.WriteLine("-- dialog " + dialog.DialogName + " hidden");
        }

        public void HideDialog(string dialogName, UIDialog dialog)
        {
            HideDialog(dialog ?? FindDialog(dialogName));
        }

        private UIDialog FindDialog(string dialogName)
        {
            foreach (UIDialog dialog in _transformDialogs.Values)
                if (dialog.IsValid && dialog.DialogName == dialogName)
                    return dialog;
            return null;
        }

        // The open dialog in front, other than this one; null if none.
        private UIDialog FrontDialog(UIDialog except)
        {
            UIDialog front = null;
            foreach (UIDialog dialog in _transformDialogs.Values)
                if (dialog != except && dialog.IsValid && !dialog.AlwaysOnTop && (dialog.State == DialogState.Showing || dialog.State == DialogState.Shown)
                    && (front == null || dialog.Depth > front.Depth))
                    front = dialog;
            return front;
        }

        // Sibling index of the front- or back-most open dialog among the always-on-top ones or the others; -1 if none.
        private int DepthOf(bool alwaysOnTop, bool front)
        {
            int depth = -1;
            foreach (UIDialog dialog in _transformDialogs.Values)
            {
                if (!dialog.IsValid || dialog.AlwaysOnTop != alwaysOnTop || (dialog.State != DialogState.Showing && dialog.State != DialogState.Shown))
                    continue;
                if (depth < 0 || (front ? dialog.Depth > depth : dialog.Depth < depth))
                    depth = dialog.Depth;
            }
            return depth;
        }

        public static void ShowMessageDialog(string title, string message, UIMessageDialogActionStyle style = UIMessageDialogActionStyle.Ok,
            Action<UIMessageDialogAction> delegateMsg = null, UIMessageDialogParameter parameter = null, string groupKey = null)
        {
            parameter = parameter ?? new UIMessageDialogParameter();
            parameter.MessageTitle = title;
            parameter.MessageBody = message;
            parameter.dialogActionStyle = style;
            parameter.Callback = delegateMsg;
            Instance.ShowDialog(MESSAGE_DIALOG, parameter, groupKey);
        }

        public static void HideMessgageDialog(string dialogName)
        {
            Instance.HideDialog(dialogName, null);
        }

        public static void ShowLoading(bool flagBlockScreen)
        {
            Instance.StopLoadingTimeout();
            Instance._loading.SetActive(true);
            if (flagBlockScreen)
                IsLoadingModelVisible = true;
        }

        // Shows the loading overlay until HideLoading, or for at most this many seconds.
        public void ShowLoading(float timeout, bool flagBlockScreen)
        {
            ShowLoading(flagBlockScreen);
            _loadingTimeout = StartCoroutine(HideLoadingAfter(timeout));
        }

        private IEnumerator HideLoadingAfter(float timeout)
        {
            yield return new WaitForSeconds(timeout);
            _loadingTimeout = null;
            HideLoading();
        }

        private void StopLoadingTimeout()
        {
            if (_loadingTimeout != null)
                StopCoroutine(_loadingTimeout);
            _loadingTimeout = null;
        }

        public static void HideLoading()
        {
            Instance.StopLoadingTimeout();
            Instance._loading.SetActive(false);
            IsLoadingModelVisible = false;
        }

        public static void ShowInlineLoading(string text, bool flagBlockScreen = false)
        {
            Console.WriteLine("-- loading " + text);
            UIInlineNotificationCenter center = Instance._inlineCenter;
            center.LoadingText = text;
            center.IsLoading = true;
            center.IsLoadingIndices = true;
            Instance._inlineBlocksScreen = flagBlockScreen;
            if (flagBlockScreen)
                IsLoadingModelVisible = true;
        }

        public static void HideInlineLoading()
        {
            UIInlineNotificationCenter center = Instance._inlineCenter;
            center.IsLoading = false;
            center.IsLoadingIndices = false;
            center.LoadingText = string.Empty;
            if (Instance._inlineBlocksScreen)
                IsLoadingModelVisible = false;
            Instance._inlineBlocksScreen = false;
        }

        // While a game is open, the web session is extended at every interval.
        public void StartExtendSession()
        {
            StoptExtendSession();
            _extendSession = StartCoroutine(ExtendSession());
        }

        public void StoptExtendSession()
        {
            if (_extendSession != null)
                StopCoroutine(_extendSession);
            _extendSession = null;
        }

        private IEnumerator ExtendSession()
        {
            while (true)
            {
                yield return new WaitForSeconds(EXTEND_SESSION_INTERVAL);
                ValvanixAPI.doExtendSession(OnSessionExtended);
            }
        }

        private static void OnSessionExtended(DWCheckSessionResponse response)
        {
            if (response.ErrorCode != DWErrorCode.SUCCESS)
                DW.Warn("[UIManage] session not extended: " + response.ErrorMessage);
        }
    }
}
