// Own All-In ChatView: after its Hold'em twin DWPokerHoldemChatView.
using Valvanix.Games;
using UnityEngine;
using UnityEngine.UI;

namespace CodeLib.Controller.Games.PokerAllIn.View
{
    public class DWPokerAllInChatView : UnityTransform
    {
        public DWPokerAllInView View;
        public DWPokerAllInApplication Controller { get { return View.Controller; } }
        public DWPokerAllInChatView(DWPokerAllInView _view, Transform _transform) : base(_transform)
        {
            View = _view;
        }
        public Transform m_chatView;
        public InputField m_chatInput;

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            Frameworks.MVC.ViewSerializableContainer _container = _transform.GetComponent<Frameworks.MVC.ViewSerializableContainer>();
            m_chatView = _container.GetItemComponent<Transform>("m_chatView");
            m_chatInput = _container.GetItemComponent<InputField>("m_chatInput");
            m_chatInput.onEndEdit.AddListener(OnSubmitChat);
            _Show();
        }

        public void OnSubmitChat(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;
            m_chatInput.text = string.Empty;
            Controller.SendChat(message);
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
                if(Application.isEditor)
                    m_chatView.gameObject.SetActive(false);
            }
        }
    }
}
