/*
 * Animates the deal: for each seat's card, a pooled back-card flies from a start point to where
 * that card sits. DealCards schedules one DOTween sequence per card and staggers them so the cards
 * go round the table, one per player per pass. Each finished flight returns its back-card to the
 * "Ceme" pool and reports the seat and card, and the last scheduled flight also reports that the
 * deal is done. SpawnCard and DespawnCard keep the pooled objects reset between uses.
 */
namespace Valvanix.Controller.Games.Ceme.View
{
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;
    using PathologicalGames;
    using System;
    using System.Collections.Generic;
    using Valvanix.Controller.Games.Ceme.Controller;
    using Valvanix.Controller.Games.Ceme.Network;
    using Frameworks.Casino;
    using Frameworks.MVC;

    public class CemeShuffleView : CodeLib.UnityTransform
    {
        public CemeGameView View;
        public RectTransform startTransform;
        public RectTransform backCardPrefab;

        public CemeGameController Controller { get { return View.Controller; } }
        public CemeGameNetworkInterface Network { get { return View.Controller.Network; } }

        /// <summary>
        /// Looks up the "Ceme" pool by name on every access.
        /// </summary>
        public SpawnPool Pool { get { return PoolManager.Pools["Ceme"]; } }

        public CemeShuffleView(CemeGameView view, Transform transform) : base(transform)
        {
            View = view;

            MonoBehaviour = transform.GetComponent<Valvanix.View.EmptyBehaviour>() ?? transform.gameObject.AddComponent<Valvanix.View.EmptyBehaviour>();
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            ViewSerializableContainer container = transform.GetComponent<ViewSerializableContainer>();

            startTransform = container.GetItemComponent<RectTransform>("startTransform");
            backCardPrefab = container.GetItemComponent<RectTransform>("backCardPrefab");
        }

        public void ClearHand()
        {

        }

        public void ClearView()
        {

        }

        public void DealCards(List<CemeSeatView> players, Action<CemeSeatView, DominoCard> onStepComplete = null, Action onDealComplete = null, float totalDuration = 1f)
        {
            float moveDuration = 0.3f;
            // Requires at least one player and takes the card count from players[0]. With 4
            // players, 2 cards each and 1 s in total, the delay is 1 / 8 = 0.125 s.
            float delay = totalDuration / (players.Count * players[0].cards.Count);

            for (int i = 0; i < players.Count; ++i)
            {
                // Player i's first card starts at i * delay, so the first pass goes round the
                // seats in order.
                float delayCount = i * delay;
                CemeSeatView player = players[i];
                List<DominoCard> cards = player.cards;
                for (int j = 0; j < cards.Count; ++j)
                {
                    DominoCard card = cards[j];
                    RectTransform cardRect = card.GetComponent<RectTransform>();
                    RectTransform backCard = SpawnCard(startTransform).GetComponent<RectTransform>();
                    // Marks the flight scheduled last, the final card of the final player. Every
                    // flight lasts moveDuration, so this one finishes last and triggers
                    // onDealComplete.
                    bool isCompleted = ((i == (players.Count - 1)) && (j == (cards.Count - 1)));
                    
                    // Matching the pivot makes DOMove to the target's position land the back-card
                    // exactly over the seat card.
                    backCard.pivot = cardRect.pivot; 
                    
                    // Move, size and rotation run in parallel after the start delay. In the 4×2
                    // example, the last card starts at 0.375 + 0.5 = 0.875 s and lands at 1.175 s.
                    Sequence sequence = DOTween.Sequence()
                    .Append(backCard.DOMove(cardRect.position, moveDuration))
                    .Join(backCard.DOSizeDelta(cardRect.sizeDelta, moveDuration))
                    .Join(backCard.DORotate(cardRect.eulerAngles, moveDuration))
                    .PrependInterval(delayCount)
                    .OnComplete(() => {
                       DespawnCard(backCard);
                       onStepComplete?.Invoke(player, card);
                       if(isCompleted) {
                           onDealComplete?.Invoke();
                       }
                   })
                    .Play();
                    // Advances by one full round so the player's next card comes after every other
                    // player's card in this pass.
                    delayCount += (players.Count * delay);

                }
            }
        }

        public RectTransform SpawnCard(Transform startTranform)
        {
            return SpawnCard(startTranform, transform);
        }

        public RectTransform SpawnCard(Transform startTranform, Transform parent)
        {
            RectTransform card = Pool.Spawn(backCardPrefab).GetComponent<RectTransform>();
            card.SetParent(parent);
            // As the first sibling, the back-card is drawn before, and so beneath, the other
            // children of the parent.
            card.SetAsFirstSibling();
            card.position = startTranform.position;
            card.localScale = Vector3.one;            
            card.GetComponent<Image>().preserveAspect = true;
            card.GetComponent<DominoCard>().IsDummy = true;
            card.gameObject.SetActive(true);

            return card;
        }

        public void DespawnCard(Transform card)
        {
            // Skips cards already returned to the pool, so a second call with the same card does
            // nothing.
            if (!Pool.isDespawned(card))
            {
                RectTransform cardRectTransform = card.GetComponent<RectTransform>();
                RectTransform refRectTransform = backCardPrefab.GetComponent<RectTransform>();
                // Restores the prefab's pivot and size, which DealCards changed, so the next spawn
                // starts with the prefab's geometry.
                cardRectTransform.pivot = refRectTransform.pivot;
                cardRectTransform.sizeDelta = refRectTransform.sizeDelta;
                Pool.Despawn(card, Pool.transform);
            }
        }
    }
}
