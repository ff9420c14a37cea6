// Own view: the Ceme Keliling hand history, screenshots of the last results (after DWCemeHistoryDialogView).
using System.Collections;
using System.Collections.Generic;
using Frameworks.MVC;
using DG.Tweening;
using CodeLib.Controller.Common;
using Valvanix;
using Valvanix.View;
using UnityEngine;
using UnityEngine.UI;

namespace CodeLib.Controller.Games.CK.View
{
	public class DWCKHistoryDialogView : UnityTransform
	{
		public PathologicalGames.SpawnPool pool
		{
			get{ return PathologicalGames.PoolManager.Pools["CK"]; }
		}

		public Image 			m_dialogView;
		public Transform 		m_content;
		public Image 			m_captureView;
		public int 				m_capturePictureMax;
		public ToggleGroup 		m_toggleGroup;
		public Transform 		m_capturePrefab;
		public Button			m_closeButton;

		private DWPictureView[] captureImages;
		private Tween 			m_doShow;

		public DWCKHistoryDialogView(Transform _transform) : base(_transform)
		{
			m_capturePictureMax = 5;
			captureImages = new DWPictureView[m_capturePictureMax];

			MonoBehaviour = _transform.GetComponent<EmptyBehaviour>();
			if (MonoBehaviour == null) MonoBehaviour = _transform.gameObject.AddComponent<EmptyBehaviour>();
		}

		public override void InitTrans(Transform _transform)
		{
			base.InitTrans(_transform);
			ViewSerializableContainer component = _transform.GetComponent<ViewSerializableContainer>();

			m_dialogView = 	 component.GetItemComponent<Image>("m_dialogView");
			m_content = 	 component.GetItemComponent<Transform>("m_content");
			m_captureView =  component.GetItemComponent<Image>("m_captureView");
			m_toggleGroup =  component.GetItemComponent<ToggleGroup>("m_toggleGroup");
			m_capturePrefab= component.GetItemComponent<Transform>("m_capturePrefab");
			m_closeButton =  component.GetItemComponent<Button>("m_closeButton");

			m_closeButton.onClick.AddListener(OnHide);
		}
			
		public IEnumerator _CaptureScreenShot()
		{
			yield return new WaitForEndOfFrame();

            var tex = new Texture2D(Screen.width, Screen.height);
            tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            tex.Apply();
            var desSource = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100.0f);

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
				if (m_doShow != null) m_doShow.Kill();
				m_doShow = DWUtilsExtension.Tween(m_dialogView.fillAmount, 1f, 0.3f, Ease.Linear, (float x) =>
				{
					m_dialogView.fillAmount = x;
				});
				_SetLastCapturePictureActive();
			}
		}

		public void OnHide()
		{
			if (m_dialogView != null)
			{
				m_dialogView.gameObject.SetActive(false);
				if (m_doShow != null) m_doShow.Kill();
				m_doShow = DWUtilsExtension.Tween(m_dialogView.fillAmount, 0, 0.3f, Ease.Linear, (float x) =>
				{
					m_dialogView.fillAmount = x;
				});
			}
		}

		public void _AddCapturePicture(Sprite _desSource)
		{
			if (m_content == null) return;
			if (!(m_capturePictureMax > 0)) return;

			int childCount = System.Array.FindAll(captureImages, p => p != null).Length; // the captures made, as the content holds in a scene
			Transform _captureNode = null;
			DWPictureView _captureView = null;

			if (childCount < m_capturePictureMax)
			{
				_captureNode = pool.Spawn(m_capturePrefab, m_content);
				_captureView = new DWPictureView(_captureNode);
				captureImages[childCount] = _captureView;
			}
			else
			{
				_MoveNewPictureToLast(_desSource);
			}

			if (_captureNode == null) return;
            if (_captureView == null) return;

            _captureView.OnChangeSourced(_desSource);
            _captureView.Group = m_toggleGroup;
            _captureView.OnSubmit = (Sprite _des) =>
           {
               if (m_captureView != null) m_captureView.sprite = _des;
           };

			_captureNode.SetParent(m_content);
			_captureNode.localScale = Vector3.one;
			_captureNode.gameObject.SetActive(true);
		}

		private void _MoveNewPictureToFirst(Sprite _desSource)
		{
			for (int i = captureImages.Length - 1; !(i < 0); i--)
			{
				DWPictureView _child = captureImages[i];

				if (i > 0)
				{
					_child.OnChangeSourced(captureImages[i - 1].Source);
				}
				else
				{
					_child.OnChangeSourced(_desSource);
				}
			}
		}

		private void _MoveNewPictureToLast(Sprite _desSource)
		{
			captureImages[0].OnClearTexture();
			for (int i = 0; i < captureImages.Length; i++)
			{
				DWPictureView _child = captureImages[i];

				if (i < captureImages.Length - 1)
				{
					_child.OnChangeSourced(captureImages[i + 1].Source);
				}
				else
				{
					_child.OnChangeSourced(_desSource);
				}
			}
		}

		private void _SetFirstCapturePictureActive()
		{
			if (m_content == null || m_captureView == null) return;

			int childCount = System.Array.FindAll(captureImages, p => p != null).Length; // the captures made, as the content holds in a scene
			if (childCount > 0)
			{
				DWPictureView p = captureImages[0];
				if (p == null) return;
				m_captureView.sprite = p.Source;
			}
			else
			{
				m_captureView.sprite = null;
			}
		}

		private void _SetLastCapturePictureActive()
		{
			if (m_content == null || m_captureView == null) return;

			int childCount = System.Array.FindAll(captureImages, p => p != null).Length; // the captures made, as the content holds in a scene
			if (childCount > 0)
			{
				DWPictureView p = captureImages[childCount - 1];
				if (p == null) return;
				m_captureView.sprite = p.Source;
			}
			else
			{
				m_captureView.sprite = null;
			}
		}
	}
}
