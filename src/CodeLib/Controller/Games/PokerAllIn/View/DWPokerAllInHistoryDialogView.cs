// Own All-In HistoryDialogView: after its Hold'em twin DWPokerHoldemHistoryDialogView.
using Valvanix;
using CodeLib.Controller.Common;
using DG.Tweening;
using Frameworks.MVC;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CodeLib.Controller.Games.PokerAllIn.View
{
    public class DWPokerAllInHistoryDialogView : UnityTransform
    {
        public Image m_dialogView;
        public Transform m_content;
        public Image m_captureView;
        public int m_capturePictureMax;
        public ToggleGroup m_toggleGroup;
        public Transform m_capturePrefab;
        private DWPictureView[] captureImages;
        public Button m_closeButton;
        private Tween m_doShow;

        public PathologicalGames.SpawnPool pool
        {
            get
            {
                return PathologicalGames.PoolManager.Pools["PokerAllIn"];
            }
        }

        // the pictures taken so far: the items under m_content
        private int CaptureCount
        {
            get { return System.Array.FindAll(captureImages, picture => picture != null).Length; }
        }

        public DWPokerAllInHistoryDialogView(Transform _transform) : base(_transform)
        {
            m_capturePictureMax = 5;
            captureImages = new DWPictureView[m_capturePictureMax];
            MonoBehaviour = _transform.GetComponent<Valvanix.View.EmptyBehaviour>();
            if (MonoBehaviour == null) MonoBehaviour = _transform.gameObject.AddComponent<Valvanix.View.EmptyBehaviour>();
        }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            ViewSerializableContainer _container = _transform.GetComponent<ViewSerializableContainer>();
            m_dialogView = _container.GetItemComponent<Image>("m_dialogView");
            m_content = _container.GetItemComponent<Transform>("m_content");
            m_captureView = _container.GetItemComponent<Image>("m_captureView");
            m_toggleGroup = _container.GetItemComponent<ToggleGroup>("m_toggleGroup");
            m_capturePrefab = _container.GetItemComponent<Transform>("m_capturePrefab");
            m_closeButton = _container.GetItemComponent<Button>("m_closeButton");
            m_closeButton.onClick.AddListener(OnHide);
        }

        public IEnumerator _CaptureScreenShot()
        {
            yield return new WaitForEndOfFrame();
            Texture2D tex = new Texture2D(Screen.width, Screen.height);
            tex.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
            tex.Apply();
            Sprite desSource = Sprite.Create(tex, new Rect(0f, 0f, tex.width - 10, tex.height - 10), new Vector2(0.5f, 0.5f), 100f);
            _AddCapturePicture(desSource);
        }

        public void CaptureScreenShot()
        {
            MonoBehaviour.StartCoroutine(_CaptureScreenShot());
        }

        public void OnShow()
        {
            if (m_dialogView != null)
            {
                m_dialogView.gameObject.SetActive(true);
                if (m_doShow != null)
                    m_doShow.Kill();
                m_doShow = DWUtilsExtension.Tween(m_dialogView.fillAmount,
                    1f,
                    0.3f,
                    Ease.Linear,
                    x => { m_dialogView.fillAmount = x; },
                    null
                    );
                _SetLastCapturePictureActive();
            }
        }

        public void OnHide()
        {
            if (m_dialogView != null)
            {
                m_dialogView.gameObject.SetActive(false);
                if (m_doShow != null)
                    m_doShow.Kill();
                m_doShow = DWUtilsExtension.Tween(m_dialogView.fillAmount,
                    0f,
                    0.3f,
                    Ease.Linear,
                    x => { m_dialogView.fillAmount = x; },
                    null
                    );
            }
        }

        public void _AddCapturePicture(Sprite _desSource)
        {
            if ((m_content == null) || (m_capturePictureMax <= 0)) return;
            int num = CaptureCount;
            Transform _instance = null;
            DWPictureView newPictureView = null;
            if (num < m_capturePictureMax)
            {
                _instance = pool.Spawn(m_capturePrefab, m_content);
                newPictureView = new DWPictureView(_instance);
                captureImages[num] = newPictureView;
            }
            else
            {
               _MoveNewPictureToLast(_desSource);
            }
            if (_instance == null) return;
            if (newPictureView == null) return;
            newPictureView.OnChangeSourced(_desSource);
            newPictureView.Group = m_toggleGroup;
            newPictureView.OnSubmit = delegate (Sprite _des)
            {
                if (m_captureView != null)
                    m_captureView.sprite = _des;
            };
            _instance.SetAsFirstSibling();
            _instance.SetParent(m_content);
            _instance.localScale = Vector3.one;
            _instance.gameObject.SetActive(true);
        }

        private void _MoveNewPictureToFirst(Sprite _desSource)
        {
            for (var i = captureImages.Length - 1; i >= 0; i--)
            {
                DWPictureView picture = captureImages[i];
                if (i > 0)
                {
                    picture.OnChangeSourced(captureImages[i - 1].Source);
                }
                else
                {
                    picture.OnChangeSourced(_desSource);
                }
            }
        }

        private void _MoveNewPictureToLast(Sprite _desSource)
        {
            for (int i = 0; i < captureImages.Length; i++)
            {
                DWPictureView picture = captureImages[i];
                if (i == 0)
                {
                    picture.OnClearTexture();
                }
                if (i < (captureImages.Length - 1))
                {
                    picture.OnChangeSourced(captureImages[i + 1].Source);
                }
                else
                {
                    picture.OnChangeSourced(_desSource);
                }
            }
        }

        private void _SetFirstCapturePictureActive()
        {
            if ((m_content == null) || (m_captureView == null)) return;
            int num = CaptureCount;
            if (num > 0)
            {
                DWPictureView picture = captureImages[0];
                if (picture == null) return;
                m_captureView.sprite = picture.Source;
            }
            else
            {
                m_captureView.sprite = null;
            }
        }

        private void _SetLastCapturePictureActive()
        {
            if ((m_content == null) || (m_captureView == null)) return;
            int num = CaptureCount;
            if (num > 0)
            {
                DWPictureView picture = captureImages[num - 1];
                if (picture == null) return;
                m_captureView.sprite = picture.Source;
            }
            else
            {
                m_captureView.sprite = null;
            }
        }
    }
}
