/*
 * Runs the emoticon picker. InitTrans gathers preview textures and animator controllers and maps
 * each preview's lowercased name to the controller at the same index. The first Show builds one
 * pooled button per preview. Clicking a button sends a sticker@click notice carrying the pack and
 * sticker names, then closes the picker. GetAnimByName looks up a name in that map, ignoring case.
 * Show and Hide animate the panel's scale, killing any running tween first.
 */
using System;
using Frameworks.MVC;
using Ralnerex;
using UnityEngine;
using UnityEngine.UI;
using CodeLib;
using PathologicalGames;
using System.Collections.Generic;
using Frameworks.MVC.UI;
using CodeLib.Controller.Games.PokerHoldem.View;
using DG.Tweening;

namespace Valvanix.Controller.Games.DominoKeliling.View
{
	public class DominoKelilingEmoticonView : UnityTransform
	{
		/// <summary>
		/// Looks up the pool by name on each access, so a pool named "DominoKeliling" must be
		/// registered before stickers are spawned.
		/// </summary>
		private SpawnPool Pool { get { return PoolManager.Pools["DominoKeliling"]; } }

		private Transform emoticonContent;
		private Transform emoticonPrefab;
		private Transform uiView;
		private Button btnClose;

		private Texture[] previews;
		private StickerDescription defaultDescr;
		private Dictionary<string, RuntimeAnimatorController> emoticonDict;

		public DominoKelilingEmoticonView(Transform transform) : base(transform)
		{

		}
		public override void InitTrans(Transform transform)
		{
			base.InitTrans(transform);
			var serializedViews = transform.GetComponent<ViewSerializableContainer>();
			uiView = serializedViews.GetItemComponent<Transform>("m_uiView");
			emoticonPrefab = serializedViews.GetItemComponent<Transform>("m_emoticonPrefab");
			emoticonContent = serializedViews.GetItemComponent<Transform>("m_emoticonContent");
			btnClose = serializedViews.GetItemComponent<Button>("m_closeButton");
			previews = serializedViews.GetItems<Texture>("emo_preview");
			var animList = serializedViews.GetItems<RuntimeAnimatorController>("emo_anim");
			btnClose.onClick.AddListener(Hide);

			emoticonDict = new Dictionary<string, RuntimeAnimatorController>();
			// Pairs previews and controllers by index, up to the shorter array. A null controller
			// leaves its preview out of the map, and a repeated lowercased name makes Add throw.
			for (int i = 0; i < previews.Length && i < animList.Length; i++)
			{
				var _anim = animList[i];
				if (_anim != null) emoticonDict.Add(previews[i].name.ToLower(), animList[i]);
			}
		}
		public void Show()
		{
			// A set defaultDescr means the stickers were already built, so later Show calls do not
			// spawn a second set.
			if (defaultDescr == null)
			{	
				defaultDescr = new StickerDescription() { stickerName = "finch", resourcePath = "Sticker/preview", speed = 0.4f };
				InitStickerPack(defaultDescr);
			}
			gameObject.SetActive(true);
			uiView.localScale = Vector3.one;
			uiView.DOKill();
			uiView.DOShakeScale(0.3f, 1f, 10);
		}
		public void Hide()
		{
			uiView.DOKill();
			// The object is deactivated only when the shrink finishes. ForceHide deactivates it at
			// once, with no tween.
			uiView.DOScale(Vector3.zero, .3f).OnComplete(() => { gameObject.SetActive(false); });
		}
		public void ForceHide()
		{
			gameObject.SetActive(false);
		}
		public void InitStickerPack(StickerDescription descr)
		{
			foreach (var sticker in previews)
			{
				// Previews are expected to be Texture2D. Null entries are skipped.
				var current = (Texture2D)sticker;
				if (current != null)
				{
					var stickerObj = Pool.Spawn(emoticonPrefab, emoticonContent);
					stickerObj.localScale = Vector3.one;
					var stickerImage = stickerObj.gameObject.GetComponent<Image>();
					// The sprite covers the whole texture, with a centred pivot and 100 pixels per
					// unit.
					stickerImage.sprite = Sprite.Create(current, new Rect(0, 0, current.width, current.height), new Vector2(.5f, .5f), 100);
					stickerImage.preserveAspect = true;
					stickerObj.name = sticker.name;
					stickerObj.gameObject.SetActive(true);
					stickerObj.gameObject.GetComponent<Button>().onClick.AddListener(() =>
					{
						// The payload is the pack name and the sticker name, both lowercased and
						// joined by an underscore. For example, a preview named Smile in the
						// default pack gives finch_smile.
						stickerObj.gameObject.GetComponent<ButtonView>().Notify("sticker@click", $"{descr.stickerName.ToLower()}_{stickerObj.name.ToLower()}");
						this.Hide();
					});
				}
			}

		}

		public RuntimeAnimatorController GetAnimByName(string name)
		{
			// Returns null when the name has no entry. The name itself must not be null, since
			// ToLower is called on it.
			return emoticonDict.ContainsKey(name.ToLower()) ? emoticonDict[name.ToLower()] : null;
		}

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
