/*
 * Runs the emoticon picker panel. It fills a pooled grid with one button per preview texture; a
 * click sends a sticker name to the network layer and closes the panel. InitTrans also maps each
 * preview's lowercase name to the animator controller at the same index, and GetAnimByName serves
 * that map. Show builds the grid once, on first use, and plays a shake; Hide shrinks the panel
 * before deactivating it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using DG.Tweening;
using CodeLib;
using Valvanix.Controller.Games.NiuNiu.View;
using Frameworks.MVC;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.NiuNiu.View
{
	/// <summary>
	/// Niu niu emoticon view.
	/// </summary>
	public class NiuNiuEmoticonView : UnityTransform
	{
		public NiuNiuGameView View;

		Transform emoticonContent;
		Transform emoticonPrefab;
		Transform uiView;

		Button btnClose;

		Texture[] previews;

		StickerDescription defaultDescr;
		Dictionary<string, RuntimeAnimatorController> emoticonDict;

		private PathologicalGames.SpawnPool Pool { get { return PoolManager.Pools["NiuNiu"]; } }

		#region Sticker Pack

		/// <summary>
		/// Sticker description.
		/// </summary>
		public class StickerDescription
		{
			/// <summary>
			/// Used, lowercased, as the prefix of every emoticon name sent from this pack.
			/// </summary>
			public string stickerName{ get; set; }

			public string resourcePath{ get; set; }

			public float speed{ get; set; }

			public override string ToString ()
			{
				return string.Format("[DWStickerDialog.Params: stickerName={0}, resourcePath={1}, speed={2}]", stickerName, resourcePath, speed);
			}
		}

		#endregion

		// Use this for initialization
		public NiuNiuEmoticonView (NiuNiuGameView view, Transform transform) : base(transform)
		{
			this.View = view;
		}

		public override void InitTrans (Transform transform)
		{
			base.InitTrans (transform);

			var container = transform.GetComponent<ViewSerializableContainer> ();

			uiView = container.GetItemComponent<Transform> ("m_uiView");
			emoticonPrefab = container.GetItemComponent<Transform> ("m_emoticonPrefab");
			emoticonContent = container.GetItemComponent<Transform>("m_emoticonContent");
			btnClose = container.GetItemComponent<Button> ("m_closeButton");

			//emoji data
			previews = container.GetItems<Texture>("emo_preview");
			RuntimeAnimatorController[] animations = container.GetItems<RuntimeAnimatorController>("emo_anim");

			btnClose.onClick.AddListener (Hide);

			emoticonDict = new Dictionary<string, RuntimeAnimatorController>();

			// Pairs by index up to the shorter array and skips null controllers; two previews with
			// the same lowercase name make Dictionary.Add throw.
			for (int i = 0; i < previews.Length && i < animations.Length; i++) {
				RuntimeAnimatorController temp = animations [i];
				if (temp != null)
					emoticonDict.Add (previews[i].name.ToLower (), animations [i]);
			}
		}

		#region Game Logic

		public void Show()
		{
			// The grid is built only on the first Show, so later shows do not spawn the buttons
			// again.
			if (defaultDescr == null) {
				defaultDescr = new StickerDescription {
					stickerName = "finch",
					resourcePath = "Sticker/preview",
					speed = 0.4f
				};
				InitStickerPack(defaultDescr);
			}

			gameObject.SetActive (true);
			// Restores the scale that Hide shrank to zero and stops that tween before the shake.
			uiView.localScale = Vector3.one;
			uiView.DOKill ();
			uiView.DOShakeScale (0.3f, 1f, 10, 90, true);
		}

		public void Hide()
		{
			uiView.DOKill ();

			// The object is deactivated only when the shrink completes; a Show in between kills
			// this tween, so this callback does not run.
			uiView.DOScale (Vector3.zero, 0.3f).OnComplete (() => {
				gameObject.SetActive (false);
			});
		}

		public void ForceHide()
		{
			gameObject.SetActive (false);
		}

		#endregion

		#region Sticker Pack Management

		/// <summary>
		/// Inits the sticker pack.
		/// </summary>
		/// <param name="descr">Description.</param>
		public void InitStickerPack(StickerDescription descr)
		{
			foreach (var texture in previews) 
			{
				// This is an explicit cast, so a preview that is not a Texture2D throws here
				// instead of being skipped.
				Texture2D tex = (Texture2D)texture;
				if (tex != null)
				{
					var obj = Pool.Spawn (emoticonPrefab, emoticonContent);
					obj.localScale = Vector3.one;

					var img = obj.gameObject.GetComponent<Image> ();
					// The sprite covers the whole texture, with its pivot at the centre and 100
					// pixels per unit.
					img.sprite = Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), new Vector2 (0.5f, 0.5f), 100);
					img.preserveAspect = true;

					obj.name = texture.name;
					obj.gameObject.SetActive (true);

					obj.gameObject.GetComponent<Button> ().onClick.AddListener (() => {
						// Example: pack name finch and a preview named Smile send finch_smile.
						this.View.Network.RequestEmoticon (string.Format("{0}_{1}", descr.stickerName.ToLower(), obj.name.ToLower ()));
						Hide();
					});
				}
			}
		}

		public RuntimeAnimatorController GetAnimByName(string name) 
		{
			return emoticonDict.ContainsKey (name.ToLower()) ? emoticonDict [name.ToLower()] : null;
		}

		#endregion
	}
}
