/*
 * Takes chat text from an input field; once editing ends with non-empty text, it clears the field,
 * hands the message to the controller's RequestSendChat and deactivates the chat panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Valvanix.Manager;
using Ralnerex.UI;
using DG.Tweening;
using Frameworks.MVC.UI;
using Frameworks.MVC;
using UnityEngine.Events;
using Ralnerex;
using CodeLib;
using Valvanix.Controller.Games.QQSpirit.Controller;

namespace Valvanix.Controller.Games.QQSpirit.View
{
    public class QQSpiritChatView : UnityTransform
    {
        public QQSpiritGameView View;
        public QQSpiritGameController Controller { get { return View.Controller; } }

        #region UI Component
        public Transform panChatContent;
        public InputField inputChat;
        #endregion

        public QQSpiritChatView(QQSpiritGameView view, Transform transform) : base(transform)
        {
            this.View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            var viewContainer = transform.GetComponent<Frameworks.MVC.ViewSerializableContainer>();

            panChatContent = viewContainer.GetItemComponent<Transform>("panChatContent");
            inputChat = viewContainer.GetItemComponent<InputField>("inputChat");

            // onEndEdit fires whenever editing ends, including when the field loses focus, so
            // leaving the field with text in it also sends the message.
            inputChat.onEndEdit.AddListener(OnSubmitChat);
        }

        #region API Functions
        private void Show()
        {
            if (panChatContent != null)
            {
                panChatContent.gameObject.SetActive(Application.isEditor);
            }
        }

        private void Hide()
        {
            if (panChatContent != null)
            {
                panChatContent.gameObject.SetActive(false);
            }
        }

        #endregion

        #region UI Event Handlers

        public void OnSubmitChat(string message)
        {
            // Null or empty text is ignored, so the field is not cleared and the panel stays as it
            // is.
            if (string.IsNullOrEmpty(message))
                return;

            this.inputChat.text = string.Empty;
            Controller.RequestSendChat(message);
            // The panel is hidden after every sent message.
            Hide();
        }

        #endregion
    }
}
