/*
 * Binds a chat input field to the game controller. Finishing an edit with a non-empty message
 * clears the field, asks the controller to send the message, then hides the chat content panel.
 */
namespace Valvanix.Controller.Games.Capsa.View
{
    using CodeLib;
using DG.Tweening;
using Frameworks.MVC;
using UnityEngine;
    using UnityEngine.UI;

    public class CapsaChatView : UnityTransform
    {
        public CapsaGameView View;
        public Transform panChatContent;
        public InputField inputChat;

        public Controller.CapsaGameController Controller { get { return View.Controller; } }

        public CapsaChatView(CapsaGameView view, Transform transform) 
            : base(transform)
        {
            View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var container = transform.GetComponent<ViewSerializableContainer>();
            panChatContent = container.GetItemComponent<Transform>("panChatContent");
            inputChat = container.GetItemComponent<InputField>("inputChat");
            
            inputChat.onEndEdit.AddListener(OnSubmitChat);
        }

        void Show()
        {
            if (panChatContent != null)
            {
                // The content panel becomes visible only when running in the Unity editor;
                // elsewhere this call hides it.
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

        #region EVENT

        /// <summary>
        /// onEndEdit also fires when the field loses focus, so any non-empty text is sent then as
        /// well; empty input does nothing.
        /// </summary>
        public void OnSubmitChat(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            inputChat.text = string.Empty;
            Controller.RequestSendChat (message);
            Hide();
        }

        #endregion
    }
}
