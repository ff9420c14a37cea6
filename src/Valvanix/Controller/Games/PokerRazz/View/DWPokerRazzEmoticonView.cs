/*
 * Runs the sticker picker of a poker razz table. InitTrans reads preview textures and animator
 * controllers from the container and maps each lower-cased preview name to the animator at the
 * same index, which getAnimByName then looks up case-insensitively. The first Show spawns one
 * pooled button per preview from the PokerRazz pool; a click sends a "sticker@click" notification
 * such as finch_smile and closes the panel. Show and Close animate the panel's scale and both
 * return it to the scale recorded in InitTrans, so the panel reopens at its authored size.
 */
using System;
using System.Collections.Generic;
using CodeLib;
using DG.Tweening;
using Frameworks.MVC;
using Frameworks.MVC.UI;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.PokerRazz.View
{
    public class DWPokerRazzEmoticonView : UnityTransform
    {

        Transform m_emoticonContent;
        Transform m_emoticonPrefab;
        Transform m_uiView;
        Button m_closeButton;

        GameObject m_StickerPrefab = null;
        StickerDescription defaultDescr;

        public SpawnPool pool
        {
            // Resolved through PoolManager on every access, so a pool named PokerRazz must be
            // registered before the first Show.
            get { return PathologicalGames.PoolManager.Pools["PokerRazz"]; }
        }

        Dictionary<string, RuntimeAnimatorController> m_Emoticon;

        Texture[] emo_preview;

        public DWPokerRazzEmoticonView(Transform _transform) : base(_transform)
        {
        }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);

            ViewSerializableContainer container = _transform.GetComponent<ViewSerializableContainer>();
            m_emoticonContent = container.GetItemComponent<Transform>("m_emoticonContent");
            m_emoticonPrefab = container.GetItemComponent<Transform>("m_emoticonPrefab");
            m_uiView = container.GetItemComponent<Transform>("m_uiView");
            // Recorded before any tween runs, so Show and Close restore the authored scale instead
            // of assuming one.
            _originScase = m_uiView.localScale;
            m_closeButton = container.GetItemComponent<Button>("m_closeButton");
            m_closeButton.onClick.AddListener(Close);
            emo_preview = container.GetItems<Texture>("emo_preview");

            RuntimeAnimatorController[] emoticonController = container.GetItems<RuntimeAnimatorController>("emo_anim");

            m_Emoticon = new Dictionary<string, RuntimeAnimatorController>();
            // The loop runs over every preview, so emo_anim needs at least as many entries as
            // emo_preview or indexing throws. A null animator leaves that preview unmapped.
            for (int i = 0; i < emo_preview.Length; i++)
            {

                RuntimeAnimatorController anim = emoticonController[i];
                if (anim != null)
                    m_Emoticon.Add(emo_preview[i].name.ToLower(), emoticonController[i]);
            }
        }

        Vector3 _originScase;
        public void Show()
        {

            // defaultDescr marks that the buttons exist, so the pack is spawned once per view.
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
            m_uiView.localScale = _originScase;

            // Killing the tween before shaking keeps an unfinished Close from completing later and
            // deactivating the panel just opened.
            DOTween.Kill(m_uiView);
            m_uiView.DOShakeScale(0.3f, 1f, 10, 90f, true);
        }

        public void Close()
        {
            DOTween.Kill(m_uiView);
            m_uiView.DOScale(Vector3.zero,0.3f).OnComplete(() =>
            {

                gameObject.SetActive(false);
                // Scale is restored after deactivation, so the next Show starts from the authored
                // size rather than zero.
                m_uiView.localScale = _originScase;
            });
        }

        public void ForceHide()
        {
            gameObject.SetActive(false);
        }

        public void InitStickerPack(StickerDescription descr)
        {
            
            foreach (var item in emo_preview)
            {

                // The explicit cast requires Texture2D entries; a null entry is skipped without
                // spawning a button.
                Texture2D _Sprite = (Texture2D)item;
                if (_Sprite != null)
                {
                    var prefabeClone = pool.Spawn(m_emoticonPrefab, m_emoticonContent);
                    prefabeClone.localScale = Vector3.one;
                    Image m_sticker = prefabeClone.gameObject.GetComponent<Image>();
                    m_sticker.sprite = Sprite.Create(_Sprite, new Rect(0, 0, _Sprite.width, _Sprite.height), new Vector2(0.5f, 0.5f), 100.0f);
                    m_sticker.preserveAspect = true;
                    prefabeClone.name = item.name;
                    prefabeClone.gameObject.SetActive(true);

                    prefabeClone.gameObject.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        
                        // The sticker name and button name are lower-cased and joined by an
                        // underscore; for example, preview Smile gives finch_smile.
                        prefabeClone.gameObject.GetComponent<ButtonView>().Notify("sticker@click", String.Format("{0}_{1}", descr.stickerName.ToLower(), prefabeClone.name.ToLower()));
                        Close();
                    });
                }
            }

        }

        public RuntimeAnimatorController getAnimByName(string name)
        {
            RuntimeAnimatorController value;
            // TryGetValue does a single lookup; missing names give null.
            if (m_Emoticon.TryGetValue(name.ToLower(), out value))
            {
                return value;
            }
            else
            {
                return null;
            }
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
