/*
 * Builds and toggles the emoticon picker. On the first Show it spawns one button per preview
 * texture from the shared pool, and clicking a button sends a sticker event and closes the picker.
 * InitTrans must run first: it loads the preview textures and animation controllers and pairs them
 * by array index into a lookup keyed by lowercased preview name, which GetAnimByName reads. Show
 * and Hide animate the panel's scale and kill any running tween first, so the two never overlap.
 */
using System;
using System.Collections.Generic;
using CodeLib;
using Valvanix.Controller.Games.CemeKeliling.Controller;
using Valvanix.View;
using Frameworks.MVC.UI;
using PathologicalGames;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using Frameworks.MVC;
using Frameworks.Casino;

namespace Valvanix.Controller.Games.CemeKeliling.View {
	public class KelilingEmoticonView : UnityTransform
	{   
        /// <summary>
        /// Looked up in the pool registry on every access, so the named pool must exist before the
        /// picker is first shown.
        /// </summary>
        SpawnPool Pool
        { 
			get { return PoolManager.Pools["CemeKeliling"]; }
        }
		Transform emoticonContent;
        Transform emoticonPrefab;

        Transform uiView;
        Button btnClose;
        
        Texture[] previews;

        StickerDescription defaultDescr;

        /// <summary>
        /// Lowercased preview name to animation controller, filled once in InitTrans.
        /// </summary>
        Dictionary<string, RuntimeAnimatorController> emoticonDict;

        public KelilingEmoticonView(Transform transform) : base(transform)
		{
		}

		public override void InitTrans(Transform transform)
		{
			base.InitTrans(transform);

			Frameworks.MVC.ViewSerializableContainer serObj = transform.GetComponent<Frameworks.MVC.ViewSerializableContainer>();
			this.uiView = serObj.GetItemComponent<Transform>("m_uiView");
			this.emoticonPrefab = serObj.GetItemComponent<Transform>("m_emoticonPrefab");
			this.emoticonContent = serObj.GetItemComponent<Transform>("m_emoticonContent");
			this.btnClose = serObj.GetItemComponent<Button>("m_closeButton");

			this.previews = serObj.GetItems<Texture>("emo_preview");
			RuntimeAnimatorController[] anims = serObj.GetItems<RuntimeAnimatorController>("emo_anim");

			this.btnClose.onClick.AddListener(this.Hide);

            this.emoticonDict = new Dictionary<string, RuntimeAnimatorController>();
            // Pairs previews[i] with anims[i] up to the shorter array, and a null animation leaves
            // its preview without an entry. Preview names must differ ignoring case, because
            // Dictionary.Add throws on a repeated key.
            for (int i = 0; i < this.previews.Length && i < anims.Length; ++i) {
                var anim = anims[i];
                if (anim != null) this.emoticonDict.Add(this.previews[i].name.ToLower(), anims[i]);
            }
		}

		public void Show()
		{
            // The description is assigned before the buttons are built, so they are spawned only
            // on the first Show and kept afterwards.
            if (this.defaultDescr == null)
			{
				this.defaultDescr = new StickerDescription {
                    stickerName = "finch",
					resourcePath = "Sticker/preview",
					speed = 0.4f
				};
				this.InitStickerPack(this.defaultDescr);
			}
            
			this.gameObject.SetActive(true);
			// Scale is reset to one because Hide shrinks it to zero; the shake then plays on top
			// of the restored size.
			this.uiView.localScale = Vector3.one;
            this.uiView.DOKill();
			this.uiView.DOShakeScale(0.3f, 1f, 10, 90, true);

		}

		public void Hide()
		{
            this.uiView.DOKill();
			// The panel is deactivated only when the shrink finishes. A DOKill from a following
			// Show cancels this tween without running OnComplete, so the panel stays active.
			this.uiView.DOScale(Vector3.zero, 0.3f).OnComplete(() => gameObject.SetActive(false));
		}

        /// <summary>
        /// Deactivates at once, with no shrink tween, and leaves uiView's scale as it was.
        /// </summary>
        public void ForceHide()
        {
            this.gameObject.SetActive(false);
        }

        public class StickerDescription
        {
            public string stickerName { get; set; }
            public string resourcePath { get; set; }
            public float speed { get; set; }

            public override string ToString()
            {
                return string.Format("[DWStickerDialog.Params: stickerName={0}, resourcePath={1}, speed={2}]", this.stickerName, this.resourcePath, this.speed);
            }
        }

		public void InitStickerPack(StickerDescription descr)
		{
			foreach(Texture preview in this.previews) {
                var texture2D = (Texture2D)preview;

                // Null previews are skipped; each sprite spans the whole texture with a centred
                // pivot.
                if (texture2D != null) {
                    Transform prefabeClone = this.Pool.Spawn(this.emoticonPrefab, this.emoticonContent);

                    prefabeClone.localScale = Vector3.one;
                    Image imgEmoticon = prefabeClone.gameObject.GetComponent<Image>();
                    imgEmoticon.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f), 100f);
                    imgEmoticon.preserveAspect = true;

                    prefabeClone.name = preview.name;

                    prefabeClone.gameObject.SetActive(true);
                    prefabeClone.gameObject.GetComponent<Button>().onClick.AddListener(() => {
                        // The payload joins the sticker name and the button name in lowercase: a
                        // preview named Smile under the default description gives finch_smile. The
                        // button name was set to the preview name above.
                        prefabeClone.gameObject.GetComponent<ButtonView>().Notify("sticker@click", string.Format("{0}_{1}", descr.stickerName.ToLower(), prefabeClone.name.ToLower()));
                        this.Hide();
                    });
                }
			}
		}

        /// <summary>
        /// Lowercases the query the same way the keys were stored, so lookup ignores case; an
        /// unknown name returns null.
        /// </summary>
        public RuntimeAnimatorController GetAnimByName(string name)
        {
            return this.emoticonDict.ContainsKey(name.ToLower()) ? this.emoticonDict[name.ToLower()] : null;
		}
	}
}
