/*
 * Shows a pop-up of sticker buttons and maps sticker names to animator controllers. InitTrans
 * pairs preview textures with animators by index into a lowercase-keyed dictionary, which
 * GetAnimByName reads. The first Show builds one button per preview from the "Capsa" pool, using a
 * default descriptor. Each button reports a sticker click and closes the pop-up. Show and Hide
 * animate the panel's scale, killing its running tweens first so the two never overlap.
 */
namespace Valvanix.Controller.Games.Capsa.View
{
    using CodeLib;
    using DG.Tweening;
    using Frameworks.MVC;
    using Frameworks.MVC.UI;
    using PathologicalGames;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class CapsaEmoticonView : UnityTransform
    {
        Transform emoticonContent;
        Transform emoticonPrefab;
        Transform uiView;
        Button btnClose;

        Texture[] previews;

        Dictionary<string, RuntimeAnimatorController> emoticonDict;

        /// <summary>
        /// Looked up on every access, so the pool must exist by the time buttons are spawned.
        /// </summary>
        SpawnPool Pool { get { return PoolManager.Pools["Capsa"]; } }

        public CapsaEmoticonView(Transform transform) : base(transform)
        {
        }
        
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var container = transform.GetComponent<ViewSerializableContainer>();

            uiView = container.GetItemComponent<Transform>("m_uiView");
            emoticonPrefab = container.GetItemComponent<Transform>("m_emoticonPrefab");
            emoticonContent = container.GetItemComponent<Transform>("m_emoticonContent");
            btnClose = container.GetItemComponent<Button>("m_closeButton");

            previews = container.GetItems<Texture>("emo_preview");
            var animators = container.GetItems<RuntimeAnimatorController>("emo_anim");

            btnClose.onClick.AddListener(Hide);

            emoticonDict = new Dictionary<string, RuntimeAnimatorController>();
            // Pairs by index up to the shorter array and skips null animators. The key is the
            // preview's name in lower case, and Add throws if two previews share a name ignoring
            // case.
            for (int i = 0; i < previews.Length && i < animators.Length; i++)
            {
                var anim = animators[i];
                if (anim != null)
                    emoticonDict.Add(previews[i].name.ToLower(), animators[i]);
            }
        }

        public void Show()
        {
            // Buttons are built on the first Show only; defaultDescr stays set, so later calls
            // skip this.
            if (defaultDescr == null)
            {
                defaultDescr = new StickerDescription()
                {
                    stickerName = "finch",
                    resourcePath = "Sticker/preview",
                    speed = 0.4f
                };
                InitStickerPack(defaultDescr);
            }
            gameObject.SetActive(true);
            uiView.localScale = Vector3.one;
            // Killing running tweens stops a pending Hide from deactivating the view after it has
            // been shown again.
            uiView.DOKill();
            uiView.DOShakeScale (0.3f, 1, 10, 90, true);
        }

        /// <summary>
        /// Shrinks to zero over 0.3 s and deactivates only when that finishes.
        /// </summary>
        public void Hide()
        {
            uiView.DOKill();
            uiView.DOScale(Vector3.zero, 0.3f).OnComplete (() => {
                gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Deactivates at once without animating; the scale is left as it is, and Show restores it
        /// to one.
        /// </summary>
        public void ForceHide()
        {
            this.gameObject.SetActive(false);
        }

        private StickerDescription defaultDescr;
        /// <summary>
        /// The explicit cast throws for a texture that is not a Texture2D, and null entries are
        /// skipped. Each spawned button shows a sprite of the whole texture with a centred pivot at
        /// 100 pixels per unit, and is named after its texture. On click it sends "sticker@click"
        /// with the lowercase "stickerName_name", for example "finch_smile" for a texture named
        /// Smile, then hides the pop-up.
        /// </summary>
        public void InitStickerPack(StickerDescription descr)
        {
            foreach (var texture in previews)
            {
                Texture2D tex = (Texture2D)texture;
                if (tex != null)
                {
                    Transform prefabeClone = Pool.Spawn(emoticonPrefab, emoticonContent);
                    prefabeClone.localScale = Vector3.one;
                    Image image = prefabeClone.gameObject.GetComponent<Image>();
                    image.sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100.0f);
                    image.preserveAspect = true;
                    prefabeClone.name = texture.name;
                    prefabeClone.gameObject.SetActive(true);
                    prefabeClone.gameObject.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        prefabeClone.gameObject.GetComponent<ButtonView>().Notify("sticker@click", new object[] { string.Format("{0}_{1}", descr.stickerName.ToLower(), prefabeClone.name.ToLower()) });
                        Hide();
                    });
                }
            }
        }        

        public RuntimeAnimatorController GetAnimByName(string name)
        {
            // Matches case-insensitively by lowercasing the lookup the same way as the keys;
            // unknown names return null.
            return emoticonDict.ContainsKey(name.ToLower()) ? emoticonDict[name.ToLower()] : null;
        }

        /// <summary>
        /// Describes a sticker pack; stickerName becomes the prefix of every click payload.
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
