/*
 * Animates the deal by flying pooled card-back images from a start point onto the card slots of
 * the given seats. Each flight moves, resizes and rotates its image to match the target slot, then
 * returns the image to the "DominoQQ" pool and reports the finished card through the callbacks.
 * Cards are timed round-robin, so every seat gets one card before any seat gets the next. One
 * overload deals every slot, and the other deals a range of slot indices.
 */
using System;
using System.Collections.Generic;
using CodeLib;
using DG.Tweening;
using Valvanix.Controller.Games.DominoQQ.Controller;
using Valvanix.Controller.Games.DominoQQ.Network;
using Valvanix.View;
using Frameworks.Casino;
using Frameworks.MVC;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.DominoQQ.View
{
    public class DominoQQShuffleView : UnityTransform
    {

        #region References
        
        public DominoQQGameView View;
        
        public RectTransform startTransform;
        public RectTransform backCardPrefab;
        
        #endregion

        #region Properties
        public DominoQQGameController Controller
        {
            get { return View.Controller; }
        }
        
        public DominoQQGameNetworkInterface Network
        {
            get { return View.Controller.Network; }
        }
        
        /// <summary>
        /// Looked up by name from PoolManager on each access.
        /// </summary>
        public SpawnPool Pool
        {
            get { return PoolManager.Pools["DominoQQ"]; }
        }
        
        #endregion

        #region Constructor

        public DominoQQShuffleView(DominoQQGameView view, Transform transform) : base(transform)
        {
            View = view;
            
            // Reuses an EmptyBehaviour on the object or adds one to it.
            MonoBehaviour = transform.GetComponent<EmptyBehaviour>() ??
                            transform.gameObject.AddComponent<EmptyBehaviour>();
        }

        #endregion

        #region Overrides

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            
            var mvc = transform.GetComponent<ViewSerializableContainer>();
            startTransform = mvc.GetItemComponent<RectTransform>("startTransform");
            backCardPrefab = mvc.GetItemComponent<RectTransform>("backCardPrefab");
        }

        #endregion

        #region Public Methods
        
        public void ClearHand(){}

        public void ClearView(){}
        
        public void DealCards(
            List<DominoQQSeatView> players, 
            Action<DominoQQSeatView, DominoCard> onStepComplete = null,
            Action onDealComplete = null,
            float totalDuration = 1f)
        {
             // Length in seconds of every flight; the position, size and rotation tweens all share
             // it.
             var epsilon = 0.3f;
            // The delay between consecutive cards, found by spreading totalDuration over every
            // slot of every seat. players must hold at least one seat, and slot counts are taken
            // from the first seat. For example, 4 seats with 4 cards and totalDuration 1 gives a
            // step of 0.0625.
            var step = totalDuration / (players.Count * players[0].cards.Count);
                                
            for (int i = 0; i < players.Count; i++)
            {
                // Card j of seat i starts after (i + j × seats) steps. With 4 seats, seat 1's
                // first card starts at 0.0625 and seat 0's second card at 0.25.
                var currentStep = i*step;
                var player = players[i];
                var cards = player.cards;
                for (int j = 0; j < cards.Count; j++)
                {
                    var card = cards[j];
                    var cardRect = card.GetComponent<RectTransform>();
                    var backCard = SpawnCard(startTransform).GetComponent<RectTransform>();
                    // The last slot of the last seat has the largest delay, and all flights last
                    // equally long, so its completion is the end of the deal.
                    var isCompleted = i == players.Count-1 && j == cards.Count-1;
                    
                    // Matching pivots makes the image land exactly on the slot's anchor point.
                    backCard.pivot = cardRect.pivot;
                    
                    DOTween.Sequence()
                        .Append(backCard.DOMove(cardRect.position, epsilon))
                        .Join(backCard.DOSizeDelta(cardRect.sizeDelta, epsilon))
                        .Join(backCard.DORotate(cardRect.eulerAngles, epsilon))
                        .PrependInterval(currentStep)
                        .OnComplete(()=>
                        {
                            // Variables declared inside the loop are captured per card, so each
                            // callback receives its own seat, slot and image.
                            DespawnCard(backCard);
                            
                            if (onStepComplete != null)
                            {
                                onStepComplete(player, card);
                            }
                        
                            if (isCompleted && onDealComplete != null)
                            {
                                onDealComplete();
                            }
                        })
                        .Play();
                        
                        // Jumps one full round of the table, so the next card of this seat comes
                        // after every other seat's card of the same round.
                        currentStep += players.Count * step;
                }
            }
        }
        
        public void DealCards(
            List<DominoQQSeatView> players, 
            int fromIndex = 0, 
            int cardCount = 1, 
            Action<DominoQQSeatView, DominoCard> onStepComplete = null,
            Action onDealComplete = null,
            float totalDuration = 1f)
        {
            var epsilon = 0.3f;
            // Steps still divide by the full slot count, so a partial deal uses only part of
            // totalDuration.
            var step = totalDuration / (players.Count * players[0].cards.Count);
                                
            for (int i = 0; i < players.Count; i++)
            {
                var currentStep = i*step;
                var player = players[i];
                var cards = player.cards;
                // Deals slots fromIndex up to min(fromIndex + cardCount, slot count) - 1. For
                // example, fromIndex 2 and cardCount 2 with 4 slots deals slots 2 and 3. If
                // fromIndex is at or past the slot count, nothing is dealt and onDealComplete is
                // not called.
                for (int j = Math.Min(fromIndex + cardCount, cards.Count)-1, ii = fromIndex; ii <= j ; ii++)
                {
                    var card = cards[ii];
                    var cardRect = card.GetComponent<RectTransform>();
                    var backCard = SpawnCard(startTransform).GetComponent<RectTransform>();
                    // Completion is tied to the final index in the range for the last seat.
                    var isCompleted = i == players.Count-1 && ii == j;
                    
                    backCard.pivot = cardRect.pivot;
                    
                    DOTween.Sequence()
                        .Append(backCard.DOMove(cardRect.position, epsilon))
                        .Join(backCard.DOSizeDelta(cardRect.sizeDelta, epsilon))
                        .Join(backCard.DORotate(cardRect.eulerAngles, epsilon))
                        .PrependInterval(currentStep)
                        .OnComplete(()=>
                        {
                            DespawnCard(backCard);
                            
                            if (onStepComplete != null)
                            {
                                onStepComplete(player, card);
                            }
                        
                            if (isCompleted && onDealComplete != null)
                            {
                                onDealComplete();
                            }
                        })
                        .Play();
                        
                        currentStep += players.Count * step;
                }
            }
        }
        
        #endregion

        #region Pool
        
        public RectTransform SpawnCard(Transform startTranform)
        {
            // Spawned images default to this view's own transform as their parent.
            return SpawnCard(startTranform, transform);
        }
        
        public RectTransform SpawnCard(Transform startTranform, Transform parent)
        {
            var backCard = Pool.Spawn(backCardPrefab).GetComponent<RectTransform>();
            backCard.SetParent(parent);    
            // Placed as first sibling so the flying image draws behind the other children of its
            // parent.
            backCard.SetAsFirstSibling();
            backCard.position = startTranform.position;
            backCard.localScale = Vector3.one;
            backCard.GetComponent<Image>().preserveAspect = true;
            // Marks the spawned image as a dummy card, matching the dummy flag the seat cards use.
            backCard.GetComponent<DominoCard>().IsDummy = true;
            backCard.gameObject.SetActive(true);
            
            return backCard;
        }
        
        public void DespawnCard(Transform card)
        {
            // Skips images already back in the pool, so despawning twice does nothing.
            if (!Pool.isDespawned(card))
            {
                var rectTransform = card.GetComponent<RectTransform>();
                var backCard = backCardPrefab.GetComponent<RectTransform>();
                // Restores the prefab's pivot and size, which DealCards changed, so the next spawn
                // starts from the prefab's shape.
                rectTransform.pivot = backCard.pivot;
                rectTransform.sizeDelta = backCard.sizeDelta;
                
                Pool.Despawn(card, Pool.transform);
            }
        }
        #endregion
                
    }
}
