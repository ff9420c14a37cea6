/*
 * Binds the chat panel and input field, and hands each non-empty submitted message to the
 * controller, then clears the field and hides the panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using CodeLib;

using Ralnerex.UI;
using Frameworks.MVC;

using Valvanix.Manager;

using Valvanix.Controller.Games.Ceme.Controller;

namespace Valvanix.Controller.Games.Ceme.View
{
    public class CemeChatView: UnityTransform
    {
        public CemeGameView View;
        public Transform panChatContent;
        public InputField inputChat;

        public CemeGameController Controller {
            get {
                return View.Controller;
            }
        }

        public CemeChatView(CemeGameView view, Transform transform) : base(transform) {
            View = view;
        }

        public override void InitTrans (Transform transform) {
            base.InitTrans (transform);

            var root = transform.GetComponent <ViewSerializableContainer>();
            panChatContent = root.GetItemComponent<Transform>("panChatContent");
            inputChat = root.GetItemComponent<InputField>("inputChat");

            // onEndEdit fires whenever editing finishes, whether by submit or by losing focus, so
            // a typed message is sent in either case.
            inputChat.onEndEdit.AddListener(OnSubmitChat);
        }

        void Show() {
            if (panChatContent != null) {
                // The panel is made visible only when running inside the Unity editor.
                panChatContent.gameObject.SetActive(Application.isEditor);
            }
        }

        void Hide() {
            if (panChatContent != null) {
                panChatContent.gameObject.SetActive(false);
            }
        }

        public void OnSubmitChat(string message) {
            // Null or empty text is ignored, so leaving an empty field sends nothing and keeps the
            // panel as it is.
            if (string.IsNullOrEmpty(message)) return;
            inputChat.text = string.Empty;
            Controller.RequestSendChat(message);
            Hide();
        }
    }
}
