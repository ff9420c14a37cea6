// Own multiplier dialog of Poker NiuNiu: one button per multiplier the server offers; a click picks it and submits.
using System;
using Frameworks.MVC;
using UnityEngine;
using UnityEngine.UI;

namespace CodeLib.Controller.Games.PokerNiuNiu.View
{
    public class DWPokerNiuNiuMultiplierView : UnityTransform
    {
        public class Params
        {
            public int[] Multipliers { get; set; }
            public Action<Params> OnSubmit { get; set; }
        }

        public Button[] m_buttons;
        private Params m_params;
        private int m_selected = -1;

        public DWPokerNiuNiuMultiplierView(Transform _transform) : base(_transform)
        {
        }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            var container = _transform.GetComponent<ViewSerializableContainer>();
            m_buttons = container.GetItemsComponent<Button>("btnMultiplier");
            for (int i = 0; i < m_buttons.Length; i++)
            {
                int index = i;
                m_buttons[i].onClick.AddListener(() => OnMultiplierClicked(index));
            }
            OnHide();
        }

        public void OnShow(Params _params)
        {
            m_params = _params;
            m_selected = -1;
            for (int i = 0; i < m_buttons.Length; i++)
            {
                bool active = _params.Multipliers != null && i < _params.Multipliers.Length;
                m_buttons[i].gameObject.SetActive(active);
                var label = m_buttons[i].GetComponentInChildren<Text>();
                if (label) label.text = active ? "x" + _params.Multipliers[i] : string.Empty;
            }
            gameObject.SetActive(true);
        }

        public void OnHide()
        {
            gameObject.SetActive(false);
        }

        public string GetMultiplier()
        {
            if (m_params == null || m_selected < 0) return string.Empty;
            return m_params.Multipliers[m_selected].ToString();
        }

        private void OnMultiplierClicked(int index)
        {
            if (m_params == null || m_params.Multipliers == null || index >= m_params.Multipliers.Length) return;
            m_selected = index;
            if (m_params.OnSubmit != null) m_params.OnSubmit(m_params);
            OnHide();
        }
    }
}
