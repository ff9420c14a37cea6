/*
 * Animates dealing. For each card slot of each seat, a back-face card is spawned from the
 * "DominoKeliling" pool at startTransform, flown to the slot's position, size and rotation, and
 * then returned to the pool. DealCards schedules every flight at once with staggered delays, and
 * reports each arrival and the final one through callbacks. SpawnCard places and marks each flying
 * copy; DespawnCard restores the prefab's pivot and size, which the flight changed, before pooling
 * the copy again.
 */
using System.Collections.Generic;
using CodeLib;
using DG.Tweening;
using Valvanix.Controller.Games.DominoKeliling.Controller;
using Valvanix.Controller.Games.DominoKeliling.Network;
using Frameworks.Casino;
using Frameworks.MVC;
using PathologicalGames;
using Ralnerex.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.DominoKeliling.View
{
    public class DominoKelilingShuffleView : UnityTransform
    {
        public DominoKelilingGameView View;

        public RectTransform startTransform;
        public RectTransform backCardPrefab;

        public DominoKelilingGameController Controller { get { return View.Controller; } }
        public DominoKelilingGameNetworkInterface Network { get { return View.Controller.Network; } }
        public SpawnPool Pool { get { return PoolManager.Pools["DominoKeliling"]; } }

        public DominoKelilingShuffleView(DominoKelilingGameView view, Transform transform) : base(transform)
        {
            View = view;
            // Reuses or adds an EmptyBehaviour so this view has a MonoBehaviour of its own.
            MonoBehaviour = transform.GetComponent<global::Valvanix.View.EmptyBehaviour>() ?? transform.gameObject.AddComponent<global::Valvanix.View.EmptyBehaviour>();
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            var serializable = transform.GetComponent<ViewSerializableContainer>();
            startTransform = serializable.GetItemComponent<RectTransform>("startTransform");
            backCardPrefab = serializable.GetItemComponent<RectTransform>("backCardPrefab");
        }

        public void ClearHand()
        {

        }

        public void ClearView()
        {
        }

        public void DealCards(List<DominoKelilingSeatView> players, System.Action<DominoKelilingSeatView, DominoCard> onStepComplete = null, System.Action onDealComplete = null, float totalDuration = 1f)
        {
            float segmentDuration = 0.3f;
            // Spreads start times evenly over totalDuration, using the first player's slot count
            // for everyone; players must be non-empty. For example, 4 players with 7 slots each
            // and totalDuration 1 give a step of about 0.0357 seconds.
            float delayStep = totalDuration / (players.Count * players[0].cards.Count);

            for (int i = 0; i < players.Count; i++)
            {
                // Cards are dealt round-robin: player i's card j starts at (i + j × players.Count)
                // × delayStep. For example, with 4 players, player 1's second card starts at 5
                // steps.
                float delay = i * delayStep;
                var player = players[i];
                var cards = player.cards;
                for (int j = 0; j < cards.Count; j++)
                {
                    var card = cards[j];
                    var cardMoveTo = card.GetComponent<RectTransform>();
                    var cardMove = SpawnCard(startTransform).GetComponent<RectTransform>();
                    // Marks the last player's last card. When every seat has the same number of
                    // slots, this card is scheduled last, so onDealComplete fires after the final
                    // flight.
                    var isCompleted = i == players.Count - 1 && j == cards.Count - 1;

                    // The pivot is copied so that matching positions lines the copy up exactly
                    // with the slot.
                    cardMove.pivot = cardMoveTo.pivot;

                    DOTween.Sequence()
                           .Append(cardMove.DOMove(cardMoveTo.position, segmentDuration))
                           .Join(cardMove.DOSizeDelta(cardMoveTo.sizeDelta, segmentDuration))
                           .Join(cardMove.DORotate(cardMoveTo.eulerAngles, segmentDuration))
                           .PrependInterval(delay)
                           .OnComplete(() =>
                           {
                               // The copy is returned before the callbacks run, so onStepComplete
                               // can reveal the real slot card without the copy covering it.
                               DespawnCard(cardMove);
                               onStepComplete?.Invoke(player, card);
                               if (isCompleted)
                               {
                                   onDealComplete?.Invoke();
                               }
                           })
                           .Play();

                    delay += players.Count * delayStep;
                }
            }
        }

        public RectTransform SpawnCard(Transform startTranform)
        {
            // The flying copy is parented to this view's own transform.
            return SpawnCard(startTranform, transform);
        }

        public RectTransform SpawnCard(Transform startTranform, Transform parent)
        {
            RectTransform cardMove = Pool.Spawn(backCardPrefab).GetComponent<RectTransform>();
            cardMove.SetParent(parent);
            // As first sibling it is drawn behind the parent's other UI children.
            cardMove.SetAsFirstSibling();
            cardMove.position = startTranform.position;
            cardMove.localScale = Vector3.one;
            cardMove.GetComponent<Image>().preserveAspect = true;
            cardMove.GetComponent<DominoCard>().IsDummy = true;
            cardMove.gameObject.SetActive(true);
            return cardMove;
        }

        public void DespawnCard(Transform card)
        {
            // A card already back in the pool is skipped, so a second despawn has no effect.
            if (Pool.isDespawned(card))
                return;

            var cardMove = card.GetComponent<RectTransform>();
            // Restores the prefab's pivot and size, because the flight copied the target slot's
            // values onto the copy.
            var cardStart = this.backCardPrefab.GetComponent<RectTransform>();
            cardMove.pivot = cardStart.pivot;
            cardMove.sizeDelta = cardStart.sizeDelta;
            Pool.Despawn(card, Pool.transform);
        }
    }
}
