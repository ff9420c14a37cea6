// Own view: the Ceme Keliling buy-in dialog: a slider between the table's minimum and what I may bring (maximum or balance), OK and close.
using System;
using UnityEngine;
using UnityEngine.UI;
using Valvanix;

namespace CodeLib.Controller.Games.CK.View
{
    public class DWCKBuyInDialog : UnityTransform
    {
        public class Params
        {
            public int SeatNo { get; set; }
            public double MinBuy { get; set; }
            public double MaxBuy { get; set; }
            public double Balance { get; set; }
            public double BuyAmount { get; set; }
            public Action<Params> OnSubmit { get; set; }
        }

        public Slider SliderBuyIn { get; private set; }
        public Text LbMinBuy { get; private set; }
        public Text LbMaxBuy { get; private set; }
        public Text LbBuyAmount { get; private set; }
        private Params _params;

        // what I may bring: the table's maximum (if any), within my balance
        private double MaxBuyIn
        {
            get { return _params.MaxBuy > 0 ? Math.Min(_params.MaxBuy, _params.Balance) : _params.Balance; }
        }

        public DWCKBuyInDialog(Transform transform) : base(transform)
        {
        }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            SliderBuyIn = _transform.Find("sliderBuyIn").GetComponent<Slider>();
            LbMinBuy = _transform.Find("lbMinBuy").GetComponent<Text>();
            LbMaxBuy = _transform.Find("lbMaxBuy").GetComponent<Text>();
            LbBuyAmount = _transform.Find("lbBuyAmount").GetComponent<Text>();
            SliderBuyIn.onValueChanged.AddListener(OnSliderChanged);
            _transform.Find("btnOk").GetComponent<Button>().onClick.AddListener(OnSubmit);
            _transform.Find("btnClose").GetComponent<Button>().onClick.AddListener(OnHide);
            gameObject.SetActive(false);
        }

        public void OnShow(Params p)
        {
            _params = p;
            double max = MaxBuyIn;
            SliderBuyIn.minValue = (float)p.MinBuy;
            SliderBuyIn.maxValue = (float)max;
            LbMinBuy.text = DWUtils.ConvertToCurrencyWithoutFloating(p.MinBuy);
            LbMaxBuy.text = DWUtils.ConvertToCurrencyWithoutFloating(max);
            SliderBuyIn.value = (float)max;
            OnSliderChanged(SliderBuyIn.value);
            gameObject.SetActive(true);
        }

        public void OnHide()
        {
            gameObject.SetActive(false);
        }

        private void OnSliderChanged(float value)
        {
            if (_params == null) return;
            _params.BuyAmount = Math.Min(Math.Round(value), Math.Floor(MaxBuyIn));
            LbBuyAmount.text = DWUtils.ConvertToCurrencyWithoutFloating(_params.BuyAmount);
        }

        private void OnSubmit()
        {
            if (_params == null) return;
            OnHide();
            if (_params.OnSubmit != null) _params.OnSubmit(_params);
        }
    }
}
