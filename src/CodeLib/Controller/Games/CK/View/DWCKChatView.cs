// Own view: the Ceme Keliling chat input, sent through CCCKApplication (after DWCemeChatView).
using Frameworks.MVC;
using Valvanix.View;
using UnityEngine;
using UnityEngine.UI;

namespace CodeLib.Controller.Games.CK.View
{
	public class DWCKChatView:UnityTransform
	{
		public DWCKView View;
		public Transform m_chatView;
		public InputField m_chatInput;

		public CCCKApplication Controller{
			get{
				return View.Controller;
			}
		}

		public DWCKChatView(DWCKView _view, Transform _transform) : base(_transform)
		{
			this.View = _view;
		}

		public override void InitTrans(Transform _transform)
		{
			base.InitTrans(_transform);
			ViewSerializableContainer component = _transform.GetComponent<ViewSerializableContainer>();
			m_chatView = component.GetItemComponent<Transform>("m_chatView");
			m_chatInput = component.GetItemComponent<InputField>("m_chatInput");
			m_chatInput.onEndEdit.AddListener(OnSubmitChat);
			_Show();
		}

		public void OnSubmitChat(string message)
		{
			if (string.IsNullOrEmpty(message)) return;
			m_chatInput.text = string.Empty;
			Controller.OnSendChat(message);
			_Hide();
		}

		private void _Show()
		{
			if (m_chatView != null)
			{
				if (Application.isEditor)
					m_chatView.gameObject.SetActive(true);
				else
					m_chatView.gameObject.SetActive(false);
			}
		}

		private void _Hide()
		{
			if (m_chatView != null)
			{
				if (Application.isEditor)
					m_chatView.gameObject.SetActive(false);
			}
		}
	}
}
