// Own confirm dialog of a tournament unregistration: title and refund, Submit or Close.
using System;
using Frameworks.MVC;
using Ralnerex.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Dialog
{
    public class DWTournamentUnregisterDialog : UIDialog
    {
        public class Params
        {
            public string Title;
            public string Refund;
            public Action<DWTournamentUnregisterDialog, Params> onSubmit;
            public Action OnClose;
        }

        public Text TitleLabel { get; private set; }
        public Text RefundLabel { get; private set; }
        public Button SubmitButton { get; private set; }
        public Button CloseButton { get; private set; }

        private Params _params;

        public DWTournamentUnregisterDialog()
        {
            IsModelBox = true;
        }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            ViewSerializableContainer root = transform.GetComponent<ViewSerializableContainer>();
            TitleLabel = root.GetItemComponent<Text>("Title");
            RefundLabel = root.GetItemComponent<Text>("Refund");
            SubmitButton = root.GetItemComponent<Button>("SubmitButton");
            CloseButton = root.GetItemComponent<Button>("CloseButton");
            SubmitButton.onClick.AddListener(OnSubmitClicked);
            CloseButton.onClick.AddListener(OnCloseClicked);
        }

        protected override void OnShow()
        {
            base.OnShow();
            _params = Parameters as Params;
            TitleLabel.text = _params != null ? _params.Title : string.Empty;
            RefundLabel.text = _params != null ? _params.Refund : string.Empty;
        }

        private void OnSubmitClicked()
        {
            Close();
            if (_params != null && _params.onSubmit != null)
                _params.onSubmit(this, _params);
        }

        private void OnCloseClicked()
        {
            Close();
            if (_params != null && _params.OnClose != null)
                _params.OnClose();
        }
    }
}
