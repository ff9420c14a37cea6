/*
 * Runs the sticker picker. InitTrans loads preview textures and animator controllers from the
 * container and maps each lowercased preview name to the controller at the same index. Show fills
 * the picker once with pooled buttons built from the previews, then pops the panel open with a
 * scale shake. Clicking a sticker notifies its ButtonView with a composed name and closes the
 * panel. GetAnimByName lets other views look up a sticker's animation by name, ignoring case.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using CodeLib;

using Ralnerex.UI;
using Frameworks.MVC;
using Frameworks.MVC.UI;

using Valvanix.Manager;

using PathologicalGames;

using DG.Tweening;

using Valvanix.Common;
using Valvanix.Controller;
using Valvanix.Controller.Games;
using Valvanix.Controller.Games.Ceme.Model;
using Valvanix.Controller.Games.Ceme.Network;
using Valvanix.Controller.Games.Ceme.Controller;

namespace Valvanix.Controller.Games.Ceme.View
{
    public class CemeEmoticonView : UnityTransform {

        /// <summary>
        /// Describes a sticker pack. stickerName becomes the prefix of every click payload sent by
        /// InitStickerPack.
        /// </summary>
        public class StickerDescription {
            public string stickerName {
                get;set;
            }

            public string resourcePath {
                get;set;
            }

            public float speed {
                get;set;
            }

            public override string ToString() {
                return string.Format("[DWStickerDialog.Params: stickerName={0}, resourcePath={1}, speed={2}]", stickerName, resourcePath, speed);
            }
        }
        /// <summary>
        /// Spawned sticker buttons come from the pool registered as "Ceme" in PoolManager.
        /// </summary>
        private SpawnPool Pool {
            get { 
                return PoolManager.Pools["Ceme"];
            }
        }

        private Transform emoticonContent;
        private Transform emoticonPrefab;
        private Transform uiView;
        private Button btnClose;

        private Texture[] previews;
        private StickerDescription defaultDescr;

        /// <summary>
        /// Maps a lowercased preview name to its animator controller; it is filled once in
        /// InitTrans.
        /// </summary>
        Dictionary<string, RuntimeAnimatorController> emoticonDict;

        public CemeEmoticonView(Transform transform) : base(transform) {
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans (transform);

            var root = transform.GetComponent<ViewSerializableContainer>();
            uiView = root.GetItemComponent<Transform>("m_uiView");
            emoticonPrefab = root.GetItemComponent<Transform>("m_emoticonPrefab");
            emoticonContent = root.GetItemComponent<Transform>("m_emoticonContent");
            btnClose = root.GetItemComponent<Button>("m_closeButton");

            previews = root.GetItems<Texture>("emo_preview");
            RuntimeAnimatorController[] emoAnims = root.GetItems<RuntimeAnimatorController>("emo_anim");


            btnClose.onClick.AddListener(Hide);

            emoticonDict = new Dictionary<string, RuntimeAnimatorController>();
            // Pairs previews and animations by index, up to the shorter array. A null animation
            // leaves that preview without an entry. Dictionary.Add throws if two previews share a
            // name after lowercasing.
            for (int i = 0; i < previews.Length && i < emoAnims.Length; i++) {
                RuntimeAnimatorController controller = emoAnims[i];

                if (controller != null)
                    emoticonDict.Add(previews[i].name.ToLower(), emoAnims[i]);
            }
        }

        public void Show() {
            // defaultDescr doubles as a built-once flag, so the pool is filled only on the first
            // Show.
            if (defaultDescr == null) {
                defaultDescr = new StickerDescription() { 
                    stickerName = "finch",
                    resourcePath = "Sticker/preview",
                    speed = 0.4f };

                InitStickerPack(defaultDescr);
            }

            gameObject.SetActive(true);
            // Scale is reset to one because Hide leaves uiView shrunk to zero.
            uiView.localScale = Vector3.one;
            // DOKill(false) stops a running close tween without completing it. Its OnComplete
            // therefore does not deactivate the panel that is being reopened.
            uiView.DOKill (false);
            uiView.DOShakeScale (0.3f, 1f, 10, 90);
        }

        public void Hide() {
            uiView.DOKill(false);
            // Shrinks the panel to zero over 0.3 seconds and deactivates it only when the tween
            // finishes. ForceHide skips the animation.
            uiView.DOScale(Vector3.zero, 0.3f).OnComplete(() => {
                gameObject.SetActive(false);
            });
        }

        public void ForceHide() {
            gameObject.SetActive(false);
        }
            
        public void InitStickerPack(StickerDescription descr) {
            foreach (var prev in previews) {
                Texture2D texture = prev as Texture2D;

                // Previews that are not Texture2D get no button.
                if (texture != null) {
                    Transform prefabeClone = Pool.Spawn(emoticonPrefab, emoticonContent);
                    prefabeClone.localScale = Vector3.one;

                    var button = prefabeClone.gameObject.GetComponent<Button>();
                    var image = prefabeClone.gameObject.GetComponent<Image>();

                    // The sprite covers the whole texture, with its pivot at the centre and 100
                    // pixels per unit.
                    image.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
                    image.preserveAspect = true;

                    prefabeClone.name = prev.name;
                    prefabeClone.gameObject.SetActive(true);

                    button.onClick.AddListener(()=>{
                        // The payload is stickerName and the clone's name, both lowercased and
                        // joined by an underscore. For example, pack finch and preview Smile send
                        // finch_smile. The picker then closes.
                        prefabeClone.gameObject.GetComponent<ButtonView>().Notify("sticker@click", string.Format("{0}_{1}", descr.stickerName.ToLower(), prefabeClone.name.ToLower()));
                        Hide();
                    });
                }
            }
        }

        public RuntimeAnimatorController GetAnimByName(string name) {
            // Lookup ignores case. An unknown name returns null, while a null name throws on
            // ToLower.
            return emoticonDict.ContainsKey(name.ToLower()) ? emoticonDict[name.ToLower()] : null;
        }
    }
}
