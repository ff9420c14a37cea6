/*
 * Chat input for the game view: when the player ends editing with non-empty text, the field is
 * cleared, the message goes to the controller's RequestSendChat, and the chat content panel is
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using Frameworks.MVC;
using Valvanix.View;
using Valvanix.Controller.Games.Chinese.Controller;
using CodeLib;

namespace Valvanix.Controller.Games.Chinese.View {
	public class ChineseChatView : UnityTransform
	{
		public ChineseGameView View;
		public Transform panChatContent;
		public InputField inputChat;

		public ChineseGameController Controller {
			get {
				return View.Controller;
			}
		}

		public ChineseChatView(ChineseGameView view, Transform transform) : base(transform)
		{
			View = view;
		}

		public override void InitTrans(Transform transform)
		{
			base.InitTrans(transform);
			ViewSerializableContainer viewExpo = transform.GetComponent<ViewSerializableContainer>();

			panChatContent = viewExpo.GetItemComponent<Transform>("panChatContent");
			inputChat = viewExpo.GetItemComponent<InputField>("inputChat");

			inputChat.onEndEdit.AddListener(OnSubmitChat);
		}

		private void Show()
		{
			if (panChatContent != null)
			{
				// Makes the chat content visible only when running in the Unity editor.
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

		public void OnSubmitChat(string message)
		{
			// Empty or null text, such as ending an edit without typing, sends nothing.
			if (string.IsNullOrEmpty (message))
				return; 
			
			inputChat.text = string.Empty;
			Controller.RequestSendChat (message);
			
			Hide();
		}
	}
}
