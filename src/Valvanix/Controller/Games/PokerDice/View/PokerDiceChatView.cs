/*
 * Wires the chat input field of a poker dice table. When editing ends with text, the field is
 * cleared, the message goes to the controller's RequestSendChat, and the chat content panel is
 * hidden. The content panel is shown only when running inside the Unity editor.
 */
using CodeLib;
using Frameworks.MVC;
using Frameworks.MVC.UI;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using DG.Tweening;
using CodeLib.Controller.Games.PokerDice.View;
using Frameworks.Casino;
using Valvanix.Controller.Games.PokerDice.Controller;

namespace Valvanix.Controller.Games.PokerDice.View
{
    public class PokerDiceChatView : UnityTransform
    {
        public PokerDiceGameView View;
        public PokerDiceGameController Controller { get { return View.Controller; } }

        public Transform panChatContent;
        public InputField inputChat;

        public PokerDiceChatView(PokerDiceGameView view, Transform transform) : base(transform)
        {
            this.View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var container = transform.GetComponent<ViewSerializableContainer>();
            panChatContent = container.GetItemComponent<Transform>("panChatContent");
            inputChat = container.GetItemComponent<InputField>("inputChat");
            // onEndEdit also fires when focus leaves the field, so the empty check in OnSubmitChat
            // keeps blank messages from being sent.
            inputChat.onEndEdit.AddListener(OnSubmitChat);
        }

        private void Show()
        {
            if (panChatContent != null)
            {
                // Visible only inside the editor; in a player build this call hides the panel.
                panChatContent.gameObject.SetActive(UnityEngine.Application.isEditor);
            }
        }

        private void Hide()
        {

            if (panChatContent != null)
            {
                panChatContent.gameObject.SetActive(false);
            }
        }

        public void OnSubmitChat(string message)
        {
            if (string.IsNullOrEmpty(message)) return;
            inputChat.text = string.Empty;
            Controller.RequestSendChat(message);
            Hide();
        }
    }
}
