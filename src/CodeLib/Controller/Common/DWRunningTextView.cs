// Own code: a news ticker: each message given scrolls once across the panel, queued after the one running.
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CodeLib.Controller.Common
{
    public class DWRunningTextView : UnityTransform
    {
        private const float Speed = 100f;

        private readonly Queue<string> messages = new Queue<string>();
        private Text text;
        private bool running;

        public DWRunningTextView(Transform transform) : base(transform)
        {
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            text = transform.GetComponentInChildren<Text>(true);
            gameObject.SetActive(false);
        }

        public string Value
        {
            set
            {
                if (string.IsNullOrEmpty(value)) return;
                messages.Enqueue(value);
                if (!running) RunNext();
            }
        }

        private void RunNext()
        {
            running = messages.Count > 0;
            gameObject.SetActive(running);
            if (!running) return;
            text.text = messages.Dequeue();
            var panel = transform as RectTransform;
            float width = panel != null ? panel.rect.width : 0f;
            float distance = width + text.text.Length * text.fontSize;
            text.transform.localPosition = new Vector3(width / 2, text.transform.localPosition.y);
            text.transform.DOLocalMoveX(width / 2 - distance, distance / Speed).SetEase(Ease.Linear).OnComplete(RunNext);
        }
    }
}
