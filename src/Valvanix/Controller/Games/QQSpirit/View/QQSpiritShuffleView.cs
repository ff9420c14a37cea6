/*
 * Animates pooled face-down cards flying between a deal origin, seat card slots and discard slots
 * at the QQSpirit table. Each animation spawns a back card from the "QQSpirit" SpawnPool and
 * tweens it with DOTween to match the target's position, size and rotation. It then despawns the
 * card and invokes the caller's callbacks; the real slot cards are never moved. QQSpiritSeatView
 * calls FoldCard when dropping cards, and the deal methods report each arrival so callers can
 * reveal slots as the back cards land.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using PathologicalGames;

using CodeLib;
using Ralnerex.UI;

using DG.Tweening;

using Frameworks.MVC;
using Frameworks.Casino;
using Valvanix.Controller.Games.QQSpirit.Network;
using Valvanix.View;
using Valvanix.Controller.Games.QQSpirit.Controller;

namespace Valvanix.Controller.Games.QQSpirit.View
{
    public class QQSpiritShuffleView : UnityTransform
    {
        public QQSpiritGameView View;
        public RectTransform startTransform;
        public RectTransform backCardPrefab;

        public QQSpiritGameController Controller => this.View.Controller;
        public QQSpiritGameNetworkInterface Network => this.View.Controller.Network;
        /// <summary>
        /// Fetched from PoolManager by name on every access, so a pool named "QQSpirit" must exist
        /// before any spawn or despawn.
        /// </summary>
        public SpawnPool Pool => PoolManager.Pools["QQSpirit"];

        public QQSpiritShuffleView(QQSpiritGameView view, Transform transform) : base(transform)
        {
            this.View = view;
                
            // Reuses or adds an EmptyBehaviour, giving this object a MonoBehaviour host.
            this.MonoBehaviour = transform.GetComponent<EmptyBehaviour>() ?? transform.gameObject.AddComponent<EmptyBehaviour>();
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            var cotaniner = transform.GetComponent<ViewSerializableContainer>();

            // startTransform is the deal origin. backCardPrefab is the prefab handed to the pool,
            // and it supplies the default pivot and size restored on despawn.
            startTransform = cotaniner.GetItemComponent<RectTransform>("startTransform");
            backCardPrefab = cotaniner.GetItemComponent<RectTransform>("backCardPrefab");
        }

        public void ClearHand()
        {
        }

        public void ClearView()
        {
        
        }

        /// <summary>
        /// Deals round-robin: one card to each player in turn, then the next card, with start times
        /// spaced by stepTime. players must be non-empty, and the slot count of players[0] sets the
        /// spacing.
        /// </summary>
        public void DealCards(List<QQSpiritSeatView> players, System.Action<QQSpiritSeatView, DominoCard> onStepComplete = null, System.Action onDealComplete = null, float totalDuration = 1f)
        {
            float animTime = 0.3f;
            // Example: 4 players with 4 slots each and totalDuration 1 give a stepTime of 0.0625.
            // Player i's card j starts at (i + 4j) * 0.0625 s, so the last card starts at 0.9375 s
            // and lands 0.3 s later.
            float stepTime = totalDuration / (players.Count * players[0].cards.Count);

            for (int i = 0; i < players.Count; i++)
            {
                float time = i * stepTime;

                QQSpiritSeatView player = players[i];
                List<DominoCard> cards = player.cards;

                for (int j = 0; j < cards.Count; j++)
                {
                    DominoCard card = cards[j];

                    RectTransform cardTransform = card.GetComponent<RectTransform>();
                    RectTransform backCard = SpawnCard(startTransform).GetComponent<RectTransform>();
                    // Only the last player's last card fires onDealComplete. It starts last and
                    // every flight lasts animTime, so it also finishes last.
                    bool isCompleted = i == players.Count - 1 && j == cards.Count - 1;

                    Vector3 lookDirection = cardTransform.position - backCard.position;
                    Vector3 lookAngle = new Vector3(0, 0, Mathf.Atan2(lookDirection.y, lookDirection.x) * Mathf.Rad2Deg);

                    // Matching the pivot first makes the position tween line up with the slot's
                    // own anchor point.
                    backCard.pivot = cardTransform.pivot;

                    DOTween.Sequence()
                        .Append(backCard.DOMove(cardTransform.position, animTime))
                        .Join(backCard.DOSizeDelta(cardTransform.sizeDelta, animTime))
                        .Join(backCard.DORotate(cardTransform.eulerAngles, animTime))
                        .PrependInterval(time)
                        .OnComplete(() =>
                        {
                            DespawnCard(backCard.transform);

                            onStepComplete?.Invoke(player, card);

                            if (isCompleted)
                            {
                                onDealComplete?.Invoke();
                            }
                        })
                        .Play();

                    // Skips ahead one full round, so this player's next card follows every other
                    // player's current one.
                    time += players.Count * stepTime;
                }
            }
        }

        /// <summary>
        /// Deals back cards only to slots that are currently inactive. cardCount limits how many
        /// leading slots are checked, with 0 or less meaning all slots, and it must not exceed any
        /// player's slot count. Completion is counted with pending instead of a fixed last index.
        /// </summary>
        public void DealCardEmtySlots(List<QQSpiritSeatView> players, System.Action<QQSpiritSeatView, DominoCard> onStepComplete = null, System.Action onDealComplete = null, float totalDuration = 1f, int cardCount = 0)
        {
            int cardAmount = cardCount;
            int pending = 0;
            float animTime = 0.3f;
            float stepTime = totalDuration / (players.Count * players[0].cards.Count);

            for (int i = 0; i < players.Count; i++)
            {
                float time = i * stepTime;

                QQSpiritSeatView player = players[i];
                List<DominoCard> cards = player.cards;

                // Once set from the first player's slot count, cardAmount stays positive, so later
                // players use the same count.
                if (cardAmount <= 0) cardAmount = cards.Count;

                for (int j = 0; j < cardAmount; j++)
                {
                    DominoCard card = cards[j];
                    // Active slots already hold a card. Skipping them also skips the time
                    // increment, so no gap is left in the schedule.
                    if (card.gameObject.activeSelf)
                    {
                        continue;
                    }

                    RectTransform cardTransform = card.GetComponent<RectTransform>();
                    RectTransform backCard = SpawnCard(startTransform).GetComponent<RectTransform>();
                    pending++;

                    Vector3 lookDirection = cardTransform.position - backCard.position;
                    Vector3 lookAngle = new Vector3(0, 0, Mathf.Atan2(lookDirection.y, lookDirection.x) * Mathf.Rad2Deg);

                    backCard.pivot = cardTransform.pivot;

                    DOTween.Sequence()
                        .Append(backCard.DOMove(cardTransform.position, animTime))
                        .Join(backCard.DOSizeDelta(cardTransform.sizeDelta, animTime))
                        .Join(backCard.DORotate(cardTransform.eulerAngles, animTime))
                        .PrependInterval(time)
                        .OnComplete(() =>
                        {
                            DespawnCard(backCard.transform);

                            onStepComplete?.Invoke(player, card);

                            // Each landing decrements pending, and the flight that brings it to 0
                            // reports completion. This works because every flight is counted
                            // before any can finish.
                            if (--pending == 0)
                            {
                                onDealComplete?.Invoke();
                            }
                        })
                        .Play();

                    time += players.Count * stepTime;
                }
            }

            // With no empty slots nothing was spawned, so completion is reported at once and
            // synchronously.
            if (pending == 0)
            {
                onDealComplete?.Invoke();
            }
        }

        /// <summary>
        /// Spawns a fresh pooled card at the backCard transform's position and, after a 0.1 s
        /// delay, flies it to _endCard's position, size and rotation. It then despawns the card and
        /// calls onDealComplete.
        /// </summary>
        public void FoldCard(Transform backCard, Transform _endCard, System.Action onDealComplete = null)
        {
            Transform _backCard = SpawnCard(backCard);
            var animTime = 0.3f;
            _endCard = _endCard.AsRectTransform();

            DOTween.Sequence()
                .Append(_backCard.AsRectTransform().DOMove(_endCard.AsRectTransform().position, animTime))
                .Join(_backCard.AsRectTransform().DOSizeDelta(_endCard.AsRectTransform().sizeDelta, animTime))
                .Join(_backCard.AsRectTransform().DORotate(_endCard.AsRectTransform().eulerAngles, animTime))
                .PrependInterval(0.1f)
                .OnComplete(() =>
                {
                    DespawnCard(_backCard);
                    onDealComplete?.Invoke();
                })
                .Play();
        }
        
        public RectTransform SpawnCard(Transform startTranform)
        {
            // New cards are parented under this view's transform.
            return this.SpawnCard(startTranform, this.transform);
        }

        public RectTransform SpawnCard(Transform startTranform, Transform parent)
        {
            RectTransform newBackCard = this.Pool.Spawn(backCardPrefab).GetComponent<RectTransform>();
            newBackCard.SetParent(parent);
            // As first sibling, the card is drawn behind the parent's other children.
            newBackCard.SetAsFirstSibling();
            newBackCard.position = startTranform.position;
            newBackCard.localScale = Vector3.one;
            newBackCard.GetComponent<Image>().preserveAspect = true;
            newBackCard.GetComponent<DominoCard>().IsDummy = true;
            newBackCard.gameObject.SetActive(true);
            return newBackCard;
        }

        public void DespawnCard(Transform card)
        {
            // Cards already returned are skipped, so despawning the same card twice does nothing.
            if (Pool.isDespawned(card))
            {
                return;
            }

            RectTransform cardTransform = card.GetComponent<RectTransform>();
            RectTransform backCardTransform = backCardPrefab.GetComponent<RectTransform>();
            // Tweens leave the card with a slot's pivot and size. Restoring the prefab's values
            // means the next SpawnCard starts from the default shape.
            cardTransform.pivot = backCardTransform.pivot;
            cardTransform.sizeDelta = backCardTransform.sizeDelta;
            
            Pool.Despawn(card, this.Pool.transform);
        }
    }
}
