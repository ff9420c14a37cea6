/*
 * Sends chat text to the controller when editing of the input field ends. Empty input is ignored.
 * Otherwise the field is cleared before the request, and the chat panel is hidden after it.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeLib;
using Frameworks.MVC;
using Valvanix.Controller.Games.DominoKeliling.Controller;

namespace Valvanix.Controller.Games.DominoKeliling.View
{
	public class DominoKelilingChatView : UnityTransform
	{
		public DominoKelilingGameView View;
		public Transform panChatContent;
		public InputField inputChat;

		public DominoKelilingGameController Controller { get { return View.Controller; } }

		public DominoKelilingChatView(DominoKelilingGameView view, Transform transform) : base(transform)
		{
			View = view;
		}
		public override void InitTrans(Transform transform)
		{
			base.InitTrans(transform);
			var serializedViews = transform.GetComponent<ViewSerializableContainer>();
			panChatContent = serializedViews.GetItemComponent<Transform>("panChatContent");
			inputChat = serializedViews.GetItemComponent<InputField>("inputChat");
			inputChat.onEndEdit.AddListener(OnSubmitChat);
		}
		/// <summary>
		/// Activates the panel only when running in the editor; in other runs the panel is set
		/// inactive.
		/// </summary>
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
		/// <summary>
		/// onEndEdit also fires when the field loses focus, so any non-empty text is sent at that
		/// point too.
		/// </summary>
		public void OnSubmitChat(string message)
		{
			if (string.IsNullOrEmpty(message)) return;
			this.inputChat.text = string.Empty;
			this.Controller.RequestSendChat(message);
			this.Hide();
		}
	}
}
