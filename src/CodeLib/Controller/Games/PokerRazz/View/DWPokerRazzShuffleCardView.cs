/*
 * Animates dealing cards to players. For each player it finds the first inactive hole-card slot,
 * then flies pooled back-card copies from a start point into the next cardCount slots, staggered
 * so the cards go round the table one player at a time. Each copy is spawned from the "PokerRazz"
 * pool and tweened with DOTween in position, size and rotation together. When a flight ends, the
 * copy is despawned with its pivot and size restored, a per-card callback fires, and a final
 * callback fires once after the last card. The constructor makes sure an EmptyBehaviour exists on
 * the transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PathologicalGames;
using Frameworks.Casino;
using Valvanix;
using Valvanix.View;
using CodeLib.Controller.Common;
using CodeLib;

namespace CodeLib.Controller.Games.PokerRazz.View
{
    public class DWPokerRazzShuffleCardView : UnityTransform
    {

        public DWPokerRazzView View;

        // 딜링 및 셔플 카드
        public Transform m_startDealPos;
        public Transform m_backCardPrefab;

        public DWPokerRazzShuffleCardView(DWPokerRazzView _view, Transform _transform) : base(_transform)
        {
            View = _view;

            // Reuses an EmptyBehaviour already on the object, or adds one, so the base class
            // always has a MonoBehaviour to work with.
            MonoBehaviour = _transform.GetComponent<EmptyBehaviour>();
            if (MonoBehaviour == null) MonoBehaviour = _transform.gameObject.AddComponent<EmptyBehaviour>();
        }
        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            var container = _transform.GetComponent<Frameworks.MVC.ViewSerializableContainer>();

            m_startDealPos = container.GetItemComponent<Transform>("m_startDealPos");
            m_backCardPrefab = container.GetItemComponent<Transform>("m_backCardPrefab");
        }

        /// <summary>
        /// Looks the pool up by name on every access, so a pool named "PokerRazz" must already be
        /// registered with PoolManager.
        /// </summary>
        public SpawnPool Pool
        {
            get
            {
                return PoolManager.Pools["PokerRazz"];
            }
        }

        public void DealCards(List<DWPokerRazzPlayerView> players,
            int cardCount,
            Action<DWPokerRazzPlayerView, STCard> onStepComplete = null,
            Action onDealComplete = null,
            float totalDuration = 1f)
        {
            // Every flight lasts 0.3 s whatever totalDuration is; totalDuration only spaces out
            // the start times.
            float singleMoveDelay = 0.3f;
            // 각 플레이어에게 카드 배분 간격을 총 소요 시간으로부터 계산 (플레이어 수 * 해를 디를 카드 장수 = 총 소요 시간이 되도록 맞추기)
            float delayStep = totalDuration / (players.Count * players[0].m_holeCard.Length);
            for (int i = 0; i < players.Count; i++)
            {
                // Player i's first card starts at i*delayStep, and each later card adds a full
                // round (see the end of the inner loop). With 3 players and a 1/6 s step, player 1
                // gets cards at about 0.167 s and 0.667 s.
                float dt = i * delayStep;
                DWPokerRazzPlayerView slot = players[i];

                List<STCard> cards = new List<STCard>(slot.m_holeCard);

                slot.m_bigCardPos.gameObject.SetActive(true);


                // Counts the leading active slots and stops at the first inactive one, so dealing
                // continues after cards already shown.
                int index = 0;
                foreach (STCard card in cards)
                {
                    if (!card.gameObject.activeSelf)
                    {
                        break;
                    }
                    index++;
                }
                index = Math.Min(index, cards.Count);

                // The clamp is written back to the parameter, so it carries over to every later
                // player.
                cardCount = Math.Min(cardCount, cards.Count);
                for (int handIndex = index; handIndex < cardCount + index; handIndex++)
                {
                    STCard card = cards[handIndex];
                    RectTransform toRect = card.GetComponent<RectTransform>();
                    RectTransform backCard = SpawnCard(m_startDealPos).GetComponent<RectTransform>();

                    // The last player's last card has the largest start delay, and all flights
                    // take equal time, so it finishes last and is the one that triggers
                    // onDealComplete.
                    bool isCompleted = i == players.Count - 1 && handIndex == index + cardCount - 1;
                    Vector3 deltaPosition = toRect.position - backCard.position;

                    Vector3 deltaAngle = new Vector3(0, 0, Mathf.Atan2(deltaPosition.y, deltaPosition.x) * Mathf.Rad2Deg);
                    // Copying the target pivot makes the copy land aligned with the slot.
                    // DespawnCard restores the prefab pivot afterwards.
                    backCard.pivot = toRect.pivot;
                    // PrependInterval delays the whole sequence by dt, while the move, resize and
                    // rotation run in parallel for the same 0.3 s.
                    var sequence = DOTween.Sequence()
                        .Append(backCard.DOMove(toRect.position, singleMoveDelay))
                        .Join(backCard.DOSizeDelta(toRect.sizeDelta, singleMoveDelay))
                        .Join(backCard.DORotate(toRect.eulerAngles, singleMoveDelay))
                        .PrependInterval(dt)
                        .OnComplete(() =>
                        {
                            // The flying copy returns to the pool before the callbacks run.
                            DespawnCard(backCard);

                            if (onStepComplete != null)
                            {
                                onStepComplete(slot, card);
                            }

                            if (isCompleted)
                            {
                                if (onDealComplete != null)
                                {
                                    onDealComplete();
                                }
                            }
                        })
                        .Play();
                    dt += players.Count * delayStep;
                }
            }
        }

        public RectTransform SpawnCard(Transform startTranform)
        {
            return SpawnCard(startTranform, transform);
        }

        public RectTransform SpawnCard(Transform startTranform, Transform parent)
        {
            // Each copy is placed as the first child so it draws behind its siblings, and it is
            // flagged IsDummy.
            RectTransform backCard = Pool.Spawn(m_backCardPrefab).GetComponent<RectTransform>();
            backCard.SetParent(parent);
            backCard.SetAsFirstSibling();
            backCard.position = startTranform.position;
            backCard.localScale = Vector3.one;
            backCard.GetComponent<Image>().preserveAspect = true;
            backCard.GetComponent<STCard>().IsDummy = true;
            backCard.gameObject.SetActive(true);
            return backCard;
        }

        public void DespawnCard(Transform card)
        {
            // Skips cards that are already despawned, so a second call on the same card does
            // nothing.
            if (!Pool.isDespawned(card))
            {
                RectTransform cardRT = card.GetComponent<RectTransform>();
                RectTransform prefabRT = m_backCardPrefab.GetComponent<RectTransform>();
                // Resets the pivot and size that dealing overwrote, so the next spawn starts from
                // the prefab's layout.
                cardRT.pivot = prefabRT.pivot;
                cardRT.sizeDelta = prefabRT.sizeDelta;
                Pool.Despawn(card, Pool.transform);
            }
        }
    }
}
