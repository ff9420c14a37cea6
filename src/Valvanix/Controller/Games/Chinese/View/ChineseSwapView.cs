// Own view: the swap phase of a Chinese hand (the dealt cards to pick from, swap or keep, timer).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Frameworks.Casino;
using Frameworks.MVC;
using Valvanix.Controller.Games.Chinese.Network;

namespace Valvanix.Controller.Games.Chinese.View
{
    public class ChineseSwapView : CodeLib.UnityTransform
    {
        public ChineseGameView View;
        public ChineseGameNetworkInterface Network { get { return View.Controller.Network; } }

        public Text txtTimer;
        public Button btnSwap;
        public Button btnKeep;
        public List<STCard> cards;

        private readonly List<STCard> selected = new List<STCard>();
        private readonly Color COLOR_SELECTED = new Color32(120, 200, 255, 255);
        private Tweener tweenTimer;

        public ChineseSwapView(ChineseGameView view, Transform transform) : base(transform)
        {
            View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var container = transform.GetComponent<ViewSerializableContainer>();
            txtTimer = container.GetItemComponent<Text>("txtTimer");
            btnSwap = container.GetItemComponent<Button>("btnSwap");
            btnKeep = container.GetItemComponent<Button>("btnKeep");
            cards = new List<STCard>(container.GetItemsComponent<STCard>("cards"));

            foreach (var card in cards)
            {
                card.GetComponent<Button>().onClick.AddListener(() => OnCardClicked(card));
            }
            btnSwap.onClick.AddListener(OnSwapClicked);
            btnKeep.onClick.AddListener(() => Network.RequestSwapCards(false, new List<STCard.STCardData>()));
        }

        public void Show(List<STCard.STCardData> cardDatas)
        {
            ClearCards();
            for (int i = 0; i < cards.Count && i < cardDatas.Count; i++)
            {
                if (cardDatas[i] == null) continue;
                cards[i].gameObject.SetActive(true);
                cards[i].Suit = cardDatas[i].suit;
                cards[i].Rank = cardDatas[i].rank;
                cards[i].ShowOriginalCard();
            }
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void StartTimer(float timer)
        {
            StopTimer();
            tweenTimer = DWUtilsExtension.Tween(timer, 0f, timer, Ease.Linear, value => txtTimer.text = Convert.ToString(Mathf.Ceil(value)),
                () => txtTimer.text = string.Empty);
        }

        public void StopTimer()
        {
            if (tweenTimer != null)
            {
                tweenTimer.Kill();
                tweenTimer = null;
            }
            txtTimer.text = string.Empty;
        }

        public void ClearHand()
        {
            StopTimer();
            ClearCards();
            Hide();
        }

        public void ClearView()
        {
            ClearHand();
        }

        private void ClearCards()
        {
            selected.Clear();
            foreach (var card in cards)
            {
                card.GetComponent<Image>().color = Color.white;
                card.gameObject.SetActive(false);
            }
        }

        private void OnCardClicked(STCard card)
        {
            if (selected.Remove(card))
            {
                card.GetComponent<Image>().color = Color.white;
            }
            else
            {
                selected.Add(card);
                card.GetComponent<Image>().color = COLOR_SELECTED;
            }
        }

        private void OnSwapClicked()
        {
            if (selected.Count == 0) return;
            var datas = new List<STCard.STCardData>();
            foreach (var card in selected)
            {
                datas.Add(new STCard.STCardData() { suit = card.Suit, rank = card.Rank });
            }
            Network.RequestSwapCards(true, datas);
        }
    }
}
