/*
 * Drives a jackpot panel that folds open and closed from its top edge. Awake turns the panel's
 * Image into a vertical fill starting at zero, so the panel begins hidden. Each call to Show
 * toggles the state and tweens the fill amount to 1 or 0 over 0.3 seconds.
 */
using DG.Tweening;
using Valvanix;
using Frameworks.MVC;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CodeLib.Controller.Games.PokerRazz.View
{
    public class DWPokerRazzJackpotView : UnityTransform
    {
        [SerializeField]
        Button m_arrowButton;

        [SerializeField]
        Transform m_jackpotContent;


        Image ContenView
        {
            get
            {
                if (m_jackpotContent == null)
                    return null;
                return m_jackpotContent.GetComponent<Image>();
            }
        }


        /// <summary>
        /// Serialized only so it is visible in the inspector. Awake always sets it back to false.
        /// </summary>
        [SerializeField]
        bool m_isShow;

        private void Awake()
        {
            if (ContenView)
            {
                ContenView.type = Image.Type.Filled;
                ContenView.fillMethod = Image.FillMethod.Vertical;
                ContenView.fillOrigin = (int)Image.OriginVertical.Top;
                ContenView.fillAmount = 0f;
            }

            m_isShow = false;
        }

        Tween m_tween;

        /// <summary>
        /// Each call toggles the panel. The previous tween is killed before the new one starts from
        /// the current fill amount. A click during the animation therefore reverses the panel from
        /// where it is instead of jumping.
        /// </summary>
        public void Show()
        {

            if (m_jackpotContent == null || !ContenView)
                return;

            m_isShow = !m_isShow;

            if (m_isShow)
            {
                if (m_tween != null)
                    m_tween.Kill();

                m_tween = DOTween.To(() => ContenView.fillAmount, (x) => ContenView.fillAmount = x, 1, 0.3f);
            }
            else
            {
                if (m_tween != null)
                    m_tween.Kill();

                m_tween = DOTween.To(() => ContenView.fillAmount, (x) => ContenView.fillAmount = x, 0, 0.3f);
            }
        }

    }
}
