/*
 * Keeps a strip of up to five screenshot thumbnails and shows one enlarged. CaptureScreenShot runs
 * a coroutine on the attached EmptyBehaviour that waits for the end of the frame, reads the screen
 * into a texture and makes a sprite from it. _AddCapturePicture puts that sprite in a new
 * thumbnail spawned from the "PokerRazz" pool; once all five exist, it shifts the sprites left so
 * the newest sits in the last slot. Clicking a thumbnail shows its sprite in the large capture
 * view. Opening the dialog shows the newest capture and animates the fill, and the close button
 * hides it again.
 */
using Valvanix;
using Valvanix.Manager;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using Frameworks.MVC;
using Valvanix.View;
using CodeLib.Controller.Common;
using PathologicalGames;

namespace CodeLib.Controller.Games.PokerRazz.View
{
    public class DWPokerRazzHistoryDialogView : UnityTransform
    {
        #region CACHE
        public Image m_dialogView;
        public Transform m_content;
        public Image m_captureView;
        /// <summary>
        /// Set to 5 in the constructor before InitTrans; captureImages is sized from it there, so
        /// changing it later does not resize the array.
        /// </summary>
        public int m_capturePictureMax;
        public ToggleGroup m_toggleGroup;
		public Transform m_capturePrefab;
        public Button m_closeButton;
        #endregion
        /// <summary>
        /// Filled from index 0 with no gaps, so the number of non-null entries is also the next
        /// free slot.
        /// </summary>
        DWPictureView[] captureImages;
        /// <summary>
        /// Looked up on every access; a pool named "PokerRazz" must exist in PoolManager.
        /// </summary>
        public SpawnPool pool { get { return PoolManager.Pools["PokerRazz"]; } }
        public DWPokerRazzHistoryDialogView(Transform _transform) : base(_transform)
        {
            m_capturePictureMax = 5;

            captureImages = new DWPictureView[m_capturePictureMax];

            // Reuses an EmptyBehaviour or adds one, so this view, which is not a MonoBehaviour
            // itself, can start coroutines.
            MonoBehaviour = _transform.GetComponent<EmptyBehaviour>();
            if (MonoBehaviour == null)
                MonoBehaviour = _transform.gameObject.AddComponent<EmptyBehaviour>();
        }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            var container = _transform.GetComponent<ViewSerializableContainer>();
            m_dialogView = container.GetItemComponent<Image>("m_dialogView");
            m_content = container.GetItemComponent<Transform>("m_content");
            m_captureView = container.GetItemComponent<Image>("m_captureView");
            m_toggleGroup = container.GetItemComponent<ToggleGroup>("m_toggleGroup");
            m_capturePrefab = container.GetItemComponent<Transform>("m_capturePrefab");
            m_closeButton = container.GetItemComponent<Button>("m_closeButton");

            m_closeButton.onClick.AddListener(OnHide);
        }


        public System.Collections.IEnumerator _CaptureScreenShot()
        {
            // Waiting for the end of the frame lets ReadPixels read a fully rendered frame.
            yield return new WaitForEndOfFrame();

            // The texture matches the screen size. ReadPixels copies the current render target
            // into it at the origin, and Apply uploads the result.
            Texture2D tex = new Texture2D(Screen.width, Screen.height);
            tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            tex.Apply();

            // The sprite rect is 10 pixels narrower and shorter than the texture and is taken from
            // the bottom-left corner, with a centered pivot at 100 pixels per unit; a 1920×1080
            // screen gives a 1910×1070 sprite.
            Sprite desSource = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width -10, tex.height - 10), new Vector2(0.5f, 0.5f), 100);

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
                // The previous open or close tween is killed so the two don't fight over
                // fillAmount.
                if (m_doShow != null) m_doShow.Kill();
                // The object is activated first, then the fill animates from its current value to
                // 1 over 0.3 seconds.
                m_doShow = DWUtilsExtension.Tween(m_dialogView.fillAmount, 1f, 0.3f, Ease.Linear, x => m_dialogView.fillAmount = x, null);

                _SetLastCapturePictureActive();
            }
        }
        public void OnHide()
        {
            if (m_dialogView != null)
            {
                // The object is deactivated at once, so the fill tween back to 0 runs while it is
                // hidden and leaves fillAmount at 0 for the next OnShow to animate from.
                m_dialogView.gameObject.SetActive(false);
                if (m_doShow != null) m_doShow.Kill();
                m_doShow = DWUtilsExtension.Tween(m_dialogView.fillAmount, 0f, 0.3f, Ease.Linear, x => m_dialogView.fillAmount = x, null);
            }
        }

        Tween m_doShow;
        /// <summary>
        /// Below the maximum, spawns a new thumbnail into the next free slot; at the maximum,
        /// reuses the existing slots by shifting their sprites.
        /// </summary>
        public void _AddCapturePicture(Sprite _desSource)
        {
            if (m_content == null || m_capturePictureMax <= 0) return;

            // For example, after three captures the count is 3, so the new thumbnail goes into
            // slot 3.
            int index = System.Array.FindAll(captureImages, p => p != null).Length; // the captures made, as the content holds in a scene

            Transform prefab = null;
            DWPictureView diAI = null;
            if (index < m_capturePictureMax)
            {
                prefab = pool.Spawn(m_capturePrefab, m_content);

                diAI = new DWPictureView(prefab);
                captureImages[index] = diAI;
            }
            else
            {
                // When full, nothing is spawned and prefab stays null, so the method returns right
                // after the shift.
                _MoveNewPictureToLast(_desSource);
            }

            if (prefab == null) return;
            if (diAI == null) return;

            // All thumbnails share one ToggleGroup, and their OnSubmit callback puts the chosen
            // sprite into the large capture view.
            diAI.OnChangeSourced(_desSource);
            diAI.Group = m_toggleGroup;
            diAI.OnSubmit = (_des) =>
            {
                if (m_captureView != null)
                    m_captureView.sprite = _des;
            };

            // Moved to the first sibling so the newest thumbnail appears first in the layout, even
            // though it is stored at the end of the array.
            prefab.SetAsFirstSibling();
            prefab.SetParent(m_content);
            prefab.localScale = Vector3.one;
            prefab.gameObject.SetActive(true);
        }

        private void _MoveNewPictureToFirst(Sprite _desSource)
        {
            for (int index = captureImages.Length - 1; index >= 0; index--)
            {
                DWPictureView diAI = captureImages[index];
                if (index > 0)
                {
                    diAI.OnChangeSourced(captureImages[index - 1].Source);
                }
                else
                {
                    diAI.OnChangeSourced(_desSource);
                }
            }
        }

        /// <summary>
        /// Each slot takes the sprite of the slot after it, and the last slot gets the new one:
        /// [A,B,C,D,E] plus F becomes [B,C,D,E,F]. Slot 0's texture is cleared first. Every slot
        /// must be non-null, which holds because this runs only when the array is full.
        /// </summary>
        private void _MoveNewPictureToLast(Sprite _desSource)
        {
            for (int index = 0; index < captureImages.Length; index++)
            {
                DWPictureView diAI = captureImages[index];
                if (index == 0)
                {
                    diAI.OnClearTexture();
                }
                if (index < captureImages.Length - 1)
                {
                    diAI.OnChangeSourced(captureImages[index + 1].Source);
                }
                else
                {
                    diAI.OnChangeSourced(_desSource);
                }
            }
        }

        private void _SetFirstCapturePictureActive()
        {
            if (m_content == null || m_captureView == null) return;

            int index = System.Array.FindAll(captureImages, p => p != null).Length; // the captures made, as the content holds in a scene

            if (index > 0)
            {
                DWPictureView diAI = captureImages[0];
                if (diAI == null) return;

                m_captureView.sprite = diAI.Source;
            }
            else
            {
                m_captureView.sprite = null;
            }
        }

        /// <summary>
        /// Shows the last filled slot, which holds the newest capture both before the array fills
        /// and after a shift. With no captures, the view is cleared.
        /// </summary>
        private void _SetLastCapturePictureActive()
        {
            if (m_content == null || m_captureView == null) return;

            int index = System.Array.FindAll(captureImages, p => p != null).Length; // the captures made, as the content holds in a scene

            if (index > 0)
            {
                DWPictureView diAI = captureImages[index - 1];
                if (diAI == null) return;

                m_captureView.sprite = diAI.Source;
            }
            else
            {
                m_captureView.sprite = null;
            }
        }
    }
}
