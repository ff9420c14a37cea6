/*
 * A sticker picker. InitTrans maps lowercased preview texture names to animator controllers. The
 * first Show spawns one pooled button per preview, and later calls reuse those buttons. Clicking a
 * sticker sends a "sticker@click" notification through its ButtonView, carrying the sticker-pack
 * name and the preview name, then hides the picker. GetAnimByName does a case-insensitive lookup
 * in the same map, so stickers can later be animated by name. Show and Hide animate uiView's scale
 * with DOTween, and ForceHide skips the animation.
 */
using Valvanix.Manager;
using Frameworks.MVC;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ralnerex.UI;
using PathologicalGames;
using DG.Tweening;
using Frameworks.MVC.UI;
using CodeLib;

namespace Valvanix.Controller.Games.QQSpirit.View
{
    public class QQSpiritEmoticonView : UnityTransform
    {
        #region UI Component
        private Transform emoticonContent;
        private Transform emoticonPrefab;
        private Transform uiView;
        private Button btnClose;
        private Texture[] previews;

        #endregion

        private StickerDescription defaultDescr;
        private Dictionary<string, RuntimeAnimatorController> emoticonDict;
        /// <summary>
        /// The pool is looked up by name on every access rather than cached.
        /// </summary>
        private SpawnPool Pool
        {
            get { return PoolManager.Pools["QQSpirit"]; }
        }

        public QQSpiritEmoticonView (Transform transform) : base(transform)
        {
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            var viewContainer = transform.GetComponent<Frameworks.MVC.ViewSerializableContainer>();

            uiView = viewContainer.GetItemComponent<Transform>("m_uiView");
            emoticonPrefab = viewContainer.GetItemComponent<Transform>("m_emoticonPrefab");
            emoticonContent = viewContainer.GetItemComponent<Transform>("m_emoticonContent");

            btnClose = viewContainer.GetItemComponent<Button>("m_closeButton");

            previews = viewContainer.GetItems<Texture>("emo_preview");
            RuntimeAnimatorController[] animations = viewContainer.GetItems<RuntimeAnimatorController>("emo_anim");

            btnClose.onClick.AddListener(Hide);

            emoticonDict = new Dictionary<string, RuntimeAnimatorController>();
            // Previews and animations are paired by position and bounded by the shorter array;
            // entries with a null animation are skipped. Dictionary.Add throws on a duplicate key,
            // so names that differ only in case, such as "Smile" and "smile", collide.
            for (int i = 0; i < previews.Length && i < animations.Length; i++)
            {
                RuntimeAnimatorController anim = animations[i];
                if (anim != null)
                    emoticonDict.Add(previews[i].name.ToLower(), animations[i]);
            }
        }

        #region API Functions
        public void Show()
        {
            // Stickers are built only on the first Show; later calls reuse the buttons already
            // spawned.
            if (defaultDescr == null)
            {
                defaultDescr = new StickerDescription()
                {
                    stickerName = "finch",
                    resourcePath = "Sticker/preview",
                    speed = (float)0.4
                };
                InitStickerPack(defaultDescr);
            }

            gameObject.SetActive(true);
            // Resets the scale and kills running tweens without completing them, so a pending
            // Hide's OnComplete cannot deactivate the picker after it reopens.
            uiView.localScale = Vector3.one;
            uiView.DOKill();
            uiView.DOShakeScale(0.3f, 1, 10, 90, true);
        }

        public void Hide()
        {
            uiView.DOKill();

            // Shrinks to zero over 0.3 s before deactivating; ForceHide deactivates at once and
            // leaves the scale unchanged.
            uiView.DOScale(Vector3.zero, 0.3f).OnComplete(delegate ()
            {
                this.gameObject.SetActive(false);
            });
        }

        public void ForceHide()
        {
            this.gameObject.SetActive(false);
        }

        public void InitStickerPack(StickerDescription descr)
        {
            foreach (var e in previews)
            {
                var emoTex2D = (Texture2D)e;
                // Only non-null previews get a button.
                if (emoTex2D != null)
                {
                    var prefabeClone = Pool.Spawn(emoticonPrefab, emoticonContent);
                    prefabeClone.localScale = Vector3.one;
                    var img = prefabeClone.gameObject.GetComponent<Image>();
                    // The sprite spans the whole texture, with a centred pivot and 100 pixels per
                    // unit.
                    img.sprite = Sprite.Create(emoTex2D, new Rect(0, 0, emoTex2D.width, emoTex2D.height), new Vector2(0.5f, 0.5f), 100);
                    img.preserveAspect = true;
                    // The clone takes the texture's name because the click payload reads
                    // prefabeClone.name. With stickerName "finch" and a preview named "Heart", the
                    // payload is "finch_heart".
                    prefabeClone.name = e.name;
                    prefabeClone.gameObject.SetActive(true);

                    prefabeClone.gameObject.GetComponent<Button>().onClick.AddListener(delegate ()
                    {
                        prefabeClone.gameObject.GetComponent<ButtonView>().Notify(
                            "sticker@click", string.Format("{0}_{1}", descr.stickerName.ToLower(), prefabeClone.name.ToLower())
                        );
                        Hide();
                    });
                }
            }
        }

        public RuntimeAnimatorController GetAnimByName(string name)
        {
            // Lowercases the query to match the lowercased keys, and returns null for unknown
            // names.
            return emoticonDict.ContainsKey(name.ToLower()) ? emoticonDict[name.ToLower()] : null;
        }
        #endregion

        /// <summary>
        /// Describes a sticker pack; stickerName becomes the prefix of each click payload.
        /// </summary>
        public class StickerDescription
        {
            public string stickerName { get; set; }
            public string resourcePath { get; set; }
            public float speed { get; set; }

            public override string ToString()
            {
                return string.Format("[DWStickerDialog.Params: stickerName={0}, resourcePath={1}, speed={2}]", stickerName, resourcePath, speed);
            }
        }
    }
}
