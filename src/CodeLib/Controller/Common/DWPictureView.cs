// Own code: one picture of a history list: a toggle showing a sprite, handing it on when chosen.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CodeLib.Controller.Common
{
    public class DWPictureView : UnityTransform
    {
        private Image image;
        private Toggle toggle;

        public Sprite Source { get; private set; }

        public Action<Sprite> OnSubmit { get; set; }

        public ToggleGroup Group
        {
            set { toggle.group = value; }
        }

        public DWPictureView(Transform transform) : base(transform)
        {
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            image = transform.GetComponent<Image>();
            toggle = transform.GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(isOn =>
            {
                if (isOn && OnSubmit != null) OnSubmit(Source);
            });
        }

        public void OnChangeSourced(Sprite source)
        {
            Source = source;
            image.sprite = source;
        }

        public void OnClearTexture()
        {
            if (Source != null) { UnityEngine.Object.Destroy(Source.texture); UnityEngine.Object.Destroy(Source); }
            OnChangeSourced(null);
        }
    }
}
