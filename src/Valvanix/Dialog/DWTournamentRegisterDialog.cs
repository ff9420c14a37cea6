// Own confirm dialog of a tournament registration: title and price, Submit or Close.
using System;
using Frameworks.MVC;
using Ralnerex.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Dialog
{
    public class DWTournamentRegisterDialog : UIDialog
    {
        public class Params
        {
            public string Title;
            public string Price;
            public Action<DWTournamentRegisterDialog, Params> onSubmit;
            public Action OnClose;
        }

        public Text TitleLabel { get; private set; }
        public Text PriceLabel { get; private set; }
        public Button SubmitButton { get; private set; }
        public Button CloseButton { get; private set; }

        private Params _params;

        public DWTournamentRegisterDialog()
        {
            IsModelBox = true;
        }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            ViewSerializableContainer root = transform.GetComponent<ViewSerializableContainer>();
            TitleLabel = root.GetItemComponent<Text>("Title");
            PriceLabel = root.GetItemComponent<Text>("Price");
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
            PriceLabel.text = _params != null ? _params.Price : string.Empty;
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
