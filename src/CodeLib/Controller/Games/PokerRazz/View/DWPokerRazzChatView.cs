/*
 * Chat input that sends non-empty submitted text through the controller and then clears the field.
 * In the editor the chat panel starts visible and is hidden after each send; in player builds it
 * starts hidden, and this class never shows it. InitTrans wires the submit listener and applies
 * that initial visibility, so it must run before any chat can be sent.
 */
using UnityEngine;
using UnityEngine.UI;
using Frameworks.MVC;

namespace CodeLib.Controller.Games.PokerRazz.View
{
	public class DWPokerRazzChatView : UnityTransform {
		// MARK: Properties
		public DWPokerRazzView View;
		public DWPokerRazzApplication Controller{
			get { return View.Controller; }
		}
		#region CACHE
		public Transform m_chatView;
		public InputField m_chatInput;
		#endregion
		public DWPokerRazzChatView( DWPokerRazzView _view, Transform _transform ) : base(_transform)
		{
			View = _view;
		}

		public override void InitTrans(Transform _transform)
		{
			base.InitTrans(_transform);
			var container = _transform.GetComponent<ViewSerializableContainer>();
			m_chatView = container.GetItemComponent<Transform>("m_chatView");
			m_chatInput = container.GetItemComponent<InputField>("m_chatInput");
			// onEndEdit fires whenever editing ends, including when the field loses focus, so
			// non-empty text is sent then and not only when the user presses enter.
			m_chatInput.onEndEdit.AddListener(OnSubmitChat);
			_Show();
		}

		public void OnSubmitChat(string message)
		{
			// Ending an edit with a blank field sends nothing and leaves the panel as it is.
			if (string.IsNullOrEmpty(message))
				return;
			// The field is cleared before sending, so the next edit starts empty.
			m_chatInput.text = string.Empty;
			Controller.SendChat(message);	
			_Hide();
		}

		private void _Show(){
			if( m_chatView != null ){
				if (Application.isEditor)
					m_chatView.gameObject.SetActive(true);
				else
					m_chatView.gameObject.SetActive(false);
			}
		}

		private void _Hide(){
			if( m_chatView != null ){
				if (Application.isEditor)
					m_chatView.gameObject.SetActive(false);
			}
		}
	}
}
