/*
 * Runs the sticker picker of a poker dice table. InitTrans reads preview textures and animator
 * controllers from the container and maps each lower-cased preview name to the animator at the
 * same index; GetAnimByName later looks them up case-insensitively. The first Show builds one
 * pooled button per preview. A click sends a "sticker@click" notification with a name such as
 * finch_smile and then hides the panel. Show pops the panel in with a shake and Hide shrinks it to
 * zero before deactivating it, each killing any running tween on the panel first.
 */
using System;
using System.Collections.Generic;
using CodeLib;
using DG.Tweening;
using Frameworks.MVC;
using Frameworks.MVC.UI;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

namespace Valvanix.Controller.Games.PokerDice.View
{
    public class PokerDiceEmoticonView : UnityTransform
    {

        Transform emoticonContent;
        Transform emoticonPrefab;
        Transform uiView;
        Button btnClose;

        Texture[] previews;
        /// <summary>
        /// Looked up in PoolManager on each access, so a pool named PokerDice must exist before
        /// stickers are spawned.
        /// </summary>
        private SpawnPool Pool { get { return PoolManager.Pools["PokerDice"]; } }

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

        StickerDescription defaultDescr;

        private Dictionary<string, RuntimeAnimatorController> emoticonDict;

        public PokerDiceEmoticonView(Transform transform) : base(transform)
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
            RuntimeAnimatorController[] emoticonController = container.GetItems<RuntimeAnimatorController>("emo_anim");

            btnClose.onClick.AddListener(Hide);

            emoticonDict = new Dictionary<string, RuntimeAnimatorController>();
            // Pairing stops at the shorter array. Dictionary.Add throws if two preview names match
            // after lower-casing.
            for (int i = 0; i < previews.Length && i < emoticonController.Length; i++)
            {

                RuntimeAnimatorController anim = emoticonController[i];
                if (anim != null)
                    emoticonDict.Add(previews[i].name.ToLower(), emoticonController[i]);
            }
        }

        public void Show()
        {
            // defaultDescr doubles as a built flag, so the sticker buttons are spawned only on the
            // first Show.
            if (defaultDescr == null)
            {

                defaultDescr = new StickerDescription()
                {
                    stickerName = "finch",
                    resourcePath = "Sticker/preview",
                    speed = 0.4f,
                };

                InitStickerPack(defaultDescr);
            }

            gameObject.SetActive(true);
            // Hide leaves the panel at scale zero, so the scale is reset before the shake.
            uiView.localScale = Vector3.one;

            DOTween.Kill(uiView);
            uiView.DOShakeScale(0.3f, 1f, 10, 90f);
        }

        public void Hide()
        {
            DOTween.Kill(uiView);
            uiView.DOScale(Vector3.zero, 0.3f).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        }

        public void ForceHide()
        {
            gameObject.SetActive(false);
        }

        public void InitStickerPack(StickerDescription descr)
        {
            foreach (var item in previews)
            {

                // The explicit cast requires Texture2D entries; a null entry is skipped.
                Texture2D _Sprite = (Texture2D)item;
                if (_Sprite != null)
                {
                    var prefabeClone = Pool.Spawn(emoticonPrefab, emoticonContent);
                    prefabeClone.localScale = Vector3.one;
                    Image m_sticker = prefabeClone.gameObject.GetComponent<Image>();
                    m_sticker.sprite = Sprite.Create(_Sprite, new Rect(0, 0, _Sprite.width, _Sprite.height), new Vector2(0.5f, 0.5f), 100.0f);
                    m_sticker.preserveAspect = true;
                    prefabeClone.name = item.name;
                    prefabeClone.gameObject.SetActive(true);

                    prefabeClone.gameObject.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        
                        // The payload is the sticker name and the button name, both lower-cased
                        // and joined by an underscore; for example, preview Smile gives
                        // finch_smile.
                        prefabeClone.gameObject.GetComponent<ButtonView>().Notify("sticker@click", String.Format("{0}_{1}", descr.stickerName.ToLower(), prefabeClone.name.ToLower()));
                        Hide();
                    });
                }
            }

        }

        public RuntimeAnimatorController GetAnimByName(string name)
        {
            // Unknown names give null rather than throwing.
            return emoticonDict.ContainsKey(name.ToLower()) ? emoticonDict[name.ToLower()] : null;
        }
    }

}
