/*
 * Sticker picker panel: InitTrans pairs preview textures with animator controllers by index, the
 * first Show fills the grid with one pooled button per preview, and clicking a sticker posts a
 * "sticker@click" notification and hides the panel. Show and Hide animate the scale of uiView, and
 * GetAnimByName returns the controller for a preview name regardless of letter case.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using PathologicalGames;
using DG.Tweening;
using Frameworks.MVC.UI;
using Frameworks.MVC;
using CodeLib;

namespace Valvanix.Controller.Games.Chinese.View
{
	public class ChineseEmoticonView : UnityTransform
	{
		/// <summary>
		/// Settings for one sticker pack; stickerName becomes the prefix of each click payload.
		/// </summary>
		public class StickerDescription
		{
			public string stickerName { get; set;}
			public string resourcePath{ get; set;}
			public float speed { get; set;}

			public override string ToString()
			{
				return string.Format("[DWStickerDialog.Params: stickerName={0}, resourcePath={1}, speed={2}]", stickerName, resourcePath, speed);
			}
		}

		private SpawnPool Pool {
			get{
				// Spawns come from the pool registered as "Chinese" in PoolManager, looked up
				// again on each access.
				return PoolManager.Pools["Chinese"];
			}
		} 

		private Transform emoticonContent;
		private Transform emoticonPrefab;

		private Transform uiView;

		private Button btnClose;


		private Texture[] previews;

		private StickerDescription defaultDescr = null;

		/// <summary>
		/// Maps a lowercased preview name to its animator controller, so lookups ignore case.
		/// </summary>
		private Dictionary<string, RuntimeAnimatorController> emoticonDict;

		public ChineseEmoticonView(Transform transform) : base(transform)
		{ }

		public override void InitTrans(Transform transform)
		{
			base.InitTrans(transform);

			ViewSerializableContainer viewExpo = transform.GetComponent<ViewSerializableContainer>();

			this.uiView = viewExpo.GetItemComponent<Transform>("m_uiView");
			this.emoticonPrefab = viewExpo.GetItemComponent<Transform>("m_emoticonPrefab");
			this.emoticonContent = viewExpo.GetItemComponent<Transform>("m_emoticonContent");
			this.btnClose = viewExpo.GetItemComponent<Button>("m_closeButton");

			this.previews = viewExpo.GetItems<Texture>("emo_preview");
			RuntimeAnimatorController[] anims = viewExpo.GetItems<RuntimeAnimatorController>("emo_anim");

			this.btnClose.onClick.AddListener(Hide);
			this.emoticonDict = new Dictionary<string, RuntimeAnimatorController>();
			// Pairs by index up to the shorter array and skips null controllers; Dictionary.Add
			// throws if two previews share a name after lowercasing.
			for(int i = 0; i < previews.Length && i < anims.Length; ++i)
			{
				var anim = anims[i];
				if(anim != null)
					emoticonDict.Add(previews[i].name.ToLower(), anims[i]);
			}
		}

		public void Show()
		{
			// The pack is built only on the first Show, so later shows reuse the spawned buttons.
			if(defaultDescr == null)
			{
				defaultDescr = new StickerDescription()
				{
					stickerName = "finch",
					resourcePath = "Sticker/preview",
					speed = 0.4f
				};
				InitStickerPack(defaultDescr);
			}
			gameObject.SetActive (true);
			uiView.localScale = Vector3.one;
			// Kills running scale tweens, such as a hide still in progress, before shaking from
			// full size.
			uiView.DOKill();
			uiView.DOShakeScale(0.3f, 1, 10, 90, true);
		}

		public void Hide()
		{
			uiView.DOKill();
			uiView.DOScale (Vector3.zero, 0.3f).OnComplete (() => {
				gameObject.SetActive (false);
			});
		}

		public void ForceHide()
		{
			uiView.DOKill();
			// A zero duration collapses the panel without a visible animation.
			uiView.DOScale (Vector3.zero, 0).OnComplete (() => {
				gameObject.SetActive (false);
			});
		}

		public void InitStickerPack(StickerDescription descr)
		{
			foreach (var obj in this.previews)
			{
				// Each preview is cast to Texture2D to build a centered sprite at 100 pixels per
				// unit; null entries are skipped.
				var tex = (Texture2D)obj;
				if(tex != null)
				{
					Transform prefabeClone = Pool.Spawn (emoticonPrefab, emoticonContent);
					prefabeClone.localScale = Vector3.one;
					Image img = prefabeClone.gameObject.GetComponent<Image> ();

					img.sprite = Sprite.Create(tex, 
						new Rect(0, 0, tex.width, tex.height), 
						new Vector2(0.5f, 0.5f), 100);
					img.preserveAspect = true;
					prefabeClone.name = obj.name;
					prefabeClone.gameObject.SetActive(true);
					prefabeClone.gameObject.GetComponent<Button>().onClick.AddListener(
						() => {
							// The payload is the lowercased stickerName and clone name joined by
							// an underscore; for example, a preview named Smile sends finch_smile.
							prefabeClone.gameObject.GetComponent<ButtonView>().Notify("sticker@click", string.Format("{0}_{1}", descr.stickerName.ToLower(), prefabeClone.name.ToLower()));
							Hide();
						});
				}
			}
		}

		public RuntimeAnimatorController GetAnimByName(string name)
		{
			return emoticonDict.ContainsKey(name.ToLower()) ? emoticonDict[name.ToLower()] : null;
		}
	}
}
