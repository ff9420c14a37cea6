/*
 * Animates the dealing of dice cards to seats: for each seat card, a back card is taken from the
 * "PokerDice" spawn pool, placed at startTransform, tweened to the card's position, size and
 * rotation, then returned to the pool. Cards are staggered round-robin, so every seat gets its
 * first card before any seat gets a second. onStepComplete reports each arrival, and
 * onDealComplete fires after the final one. Spawned cards take the target's pivot, and despawning
 * restores the prefab's pivot and size so each reuse starts from the prefab shape.
 */
using System.Collections.Generic;
using DG.Tweening;
using Frameworks.Casino;
using Frameworks.MVC;
using UnityEngine;
using PathologicalGames;
using Valvanix.View;
using Valvanix.Controller.Games.PokerDice.Controller;
using Valvanix.Controller.Games.PokerDice.Network;
using Valvanix.Controller.Games.PokerDice.Model;

namespace Valvanix.Controller.Games.PokerDice.View
{
    public class PokerDiceShuffleView : CodeLib.UnityTransform
    {

        public PokerDiceGameView View;

        public RectTransform startTransform;
        public RectTransform backCardPrefab;
      
        public PokerDiceGameController Controller { get { return View.Controller; } }
        public PokerDiceGameNetworkInterface Network { get { return View.Controller.Network; } }
        /// <summary>
        /// The pool is looked up by name on every access.
        /// </summary>
        public SpawnPool Pool { get { return PoolManager.Pools["PokerDice"]; } }

        public PokerDiceShuffleView(PokerDiceGameView view, Transform transform) : base(transform)
        {
            View = view;
            MonoBehaviour = transform.GetComponent<EmptyBehaviour>() ?? transform.gameObject.AddComponent<EmptyBehaviour>();
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var viewContainer = transform.GetComponent<ViewSerializableContainer>();
            startTransform = viewContainer.GetItemComponent<RectTransform>("startTransform");
            backCardPrefab = viewContainer.GetItemComponent<RectTransform>("backCardPrefab");
          
        }

        public void ClearHand()
        {

        }

        public void ClearView()
        {

        }
        

        /// <summary>
        /// players must not be empty, because players[0] is read, and its card count sets the step
        /// for all seats. Example: 3 players with 5 cards each and totalDuration 1 give a
        /// perStepDelay of 1/15; player 1's cards start at 1/15, then 1/15 + 3/15, and so on, each
        /// move lasting 0.3 seconds.
        /// </summary>
        public void DealCards(List<PokerDiceSeatView> players, System.Action<PokerDiceSeatView, DiceCard> onStepComplete = null, System.Action onDealComplete = null, float totalDuration = 1f)
        {
            const float ANIMATION_DURATION = 0.3f;
            var perStepDelay = totalDuration / (players.Count * players[0].diceCards.Count);
            for (int pi = 0; pi < players.Count; pi++)
            {
                var perCardDelay = pi * perStepDelay;
                var player = players[pi];
                var cards = player.diceCards;
                for (int ci = 0; ci < cards.Count; ci++)
                {
                    var card = cards[ci];
                    var cardRxfm = card.GetComponent<RectTransform>();
                    var backCard = SpawnCard(startTransform).GetComponent<RectTransform>();
                    // The last player's last card has the largest delay when all players hold the
                    // same number of cards, so onDealComplete fires after the final arrival.
                    bool isCompleted = (pi == players.Count - 1) && (ci == cards.Count - 1);

                    // The target's pivot is copied so that moving to its position lines the two
                    // up; DespawnCard restores the prefab pivot.
                    backCard.pivot = cardRxfm.pivot;

                    DOTween.Sequence()
                          .Append(backCard.DOMove(cardRxfm.position, ANIMATION_DURATION))
                          .Join(backCard.DOSizeDelta(cardRxfm.sizeDelta, ANIMATION_DURATION))
                          .Join(backCard.DORotate(cardRxfm.eulerAngles, ANIMATION_DURATION))
                          .PrependInterval(perCardDelay)
                          .OnComplete(() =>
                          {
                              DespawnCard(backCard);
                              onStepComplete?.Invoke(player, card);
                              if (isCompleted)
                              {
                                  onDealComplete?.Invoke();
                              }
                          })
                      .Play();
                    // Moves to the same player's next card one full round later, after every other
                    // player's card at this index.
                    perCardDelay += players.Count * perStepDelay;
                

                }
            }
        }


        /// <summary>
        /// Spawned cards are parented to this view's transform.
        /// </summary>
        public RectTransform SpawnCard(Transform startTranform)
        {
            return SpawnCard(startTranform, transform);
        }

        public RectTransform SpawnCard(Transform startTranform, Transform parent)
        {
            var backCard = Pool.Spawn(backCardPrefab).GetComponent<RectTransform>();
            backCard.SetParent(parent);
            // As the first sibling, the card is drawn behind the other children of its parent.
            backCard.SetAsFirstSibling();
            backCard.position = startTranform.position;
            backCard.localScale = Vector3.one;
            backCard.GetComponent<UnityEngine.UI.Image>().preserveAspect = true;
            backCard.gameObject.SetActive(true);
            return backCard;
        }

        /// <summary>
        /// Cards already back in the pool are skipped, so a repeated despawn has no effect;
        /// otherwise pivot and size are reset to the prefab's before the card is returned.
        /// </summary>
        public void DespawnCard(Transform card)
        {
            if (!Pool.isDespawned(card))
            {
                var cardRxfm = card.GetComponent<RectTransform>();
                var backCardPrefabRxfm = backCardPrefab.GetComponent<RectTransform>();
                cardRxfm.pivot = backCardPrefabRxfm.pivot;
                cardRxfm.sizeDelta = backCardPrefabRxfm.sizeDelta;
                Pool.Despawn(card, Pool.transform);
            }
        }
    }
}
