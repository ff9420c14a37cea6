/*
 * Binds a chat input field to a chat panel, using items looked up by name from the
 * ViewSerializableContainer on the transform. When editing ends with non-empty text, the field is
 * cleared, the message is sent through the parent view's network object, and the panel is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using Frameworks.MVC;
using CodeLib;
using Valvanix.Manager;
using Valvanix.Controller.Games.NiuNiu.Controller;

namespace Valvanix.Controller.Games.NiuNiu.View
{
    public class NiuNiuChatView : UnityTransform
    {
        public NiuNiuGameView View;
        public Transform panChatContent;
        public InputField inputChat;

        public NiuNiuGameController Controller { get { return View.Controller; } }

        public NiuNiuChatView(NiuNiuGameView view, Transform transform) : base(transform)
        {
            this.View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var item = transform.GetComponent<ViewSerializableContainer>();
            panChatContent = item.GetItemComponent<Transform>("panChatContent");
            inputChat = item.GetItemComponent<InputField>("inputChat");
            // Unity fires onEndEdit both on submit and when the field loses focus, so both paths
            // send the text.
            inputChat.onEndEdit.AddListener(OnSubmitChat);
        }
        void Show()
        {
            if (panChatContent != null)
            {
                // The panel is activated only when running in the editor. Anywhere else this call
                // sets it inactive.
                panChatContent.gameObject.SetActive(Application.isEditor);
            }
        }
        void Hide()
        {
            if (panChatContent != null)
            {
                panChatContent.gameObject.SetActive(false);
            }
        }

        public void OnSubmitChat(string message)
        {
            // Empty text is ignored, so ending an edit without typing sends nothing.
            if (string.IsNullOrEmpty(message)) return;
            inputChat.text = string.Empty;
            View.Network.RequestChat(message);
            Hide();
        }
    }
}
