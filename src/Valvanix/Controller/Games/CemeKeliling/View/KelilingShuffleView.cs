/*
 * Animates dealing. For each seat it spawns a pooled face-down card at startTransform, tweens it
 * onto each of the seat's card slots (matching position, size and rotation), returns it to the
 * pool and reports the step. Cards go out round-robin, one per seat at a time, spaced across
 * totalDuration. DespawnCard restores the prefab's pivot and size so a pooled card is ready for
 * the next SpawnCard.
 */
using System;
using System.Collections.Generic;
using CodeLib;
using Valvanix.Controller.Games.CemeKeliling.Controller;
using DG.Tweening;
using Frameworks.Casino;
using Valvanix.Controller.Games.CemeKeliling.Network;
using PathologicalGames;
using UnityEngine;

namespace Valvanix.Controller.Games.CemeKeliling.View {
public class KelilingShuffleView : UnityTransform
{
	public KelilingGameView View;

    public RectTransform startTransform;
    
	public RectTransform backCardPrefab;

    public KelilingGameController Controller { get { return this.View.Controller; } }
	public KelilingGameNetworkInterface Network { get { return this.View.Controller.Network; } }

    public SpawnPool Pool
    {
        get
        {
            return PoolManager.Pools["CemeKeliling"];
        }
    }

	public KelilingShuffleView(KelilingGameView view, Transform transform) : base(transform)
	{
		View = view;
        this.MonoBehaviour = transform.GetComponent<Valvanix.View.EmptyBehaviour>() ?? transform.gameObject.AddComponent<Valvanix.View.EmptyBehaviour>();
	}

	public override void InitTrans(Transform transform)
	{
        base.InitTrans(transform);

        var view = transform.GetComponent<Frameworks.MVC.ViewSerializableContainer>();

        this.startTransform = view.GetItemComponent<RectTransform>("startTransform");
        this.backCardPrefab = view.GetItemComponent<RectTransform>("backCardPrefab");
    }

    public void ClearHand()
    {

    }

    public void ClearView()
    {

    }

    /// <summary>
    /// players needs at least one seat, because players[0] is read. The spacing uses
    /// players[0].cards.Count, and onDealComplete is tied to the last card of the last seat.
    /// </summary>
    public void DealCards(List<KelilingSeatView> players, Action<KelilingSeatView, DominoCard> onStepComplete = null, Action onDealComplete = null, float totalDuration = 1.0f)
    {
        float duration = 0.3f;
        // With 4 seats of 2 cards and the default 1.0 s, each card starts 0.125 s after the
        // previous one.
        float delayBetweenCards = totalDuration / (players.Count * players[0].cards.Count);

        for (int i = 0; i < players.Count; i++)
        {
            // Seat i's first card starts at i*delay, and each further card of that seat waits one
            // more full round (players.Count*delay). For seat 1's second card that is (1+4)*0.125
            // = 0.625 s. Each flight lasts 0.3 s, so the last card (3+4)*0.125 = 0.875 s lands at
            // 1.175 s.
            float elapsedTime = i * delayBetweenCards;
            KelilingSeatView player = players[i];

            List<DominoCard> cards = player.cards;
            for (int j = 0; j < cards.Count; j++)
            {
				DominoCard card = cards[j];
				RectTransform cardTransform = card.GetComponent<RectTransform>();
				RectTransform backCard = SpawnCard(this.startTransform).GetComponent<RectTransform>();
                // Declaring these locals inside the loop gives each tween callback its own player,
                // card, backCard and completion flag.
                bool isCompleted = (i == players.Count - 1) && (j == cards.Count - 1);

                // Copying the pivot makes the DOMove target, the slot's pivot position, line up
                // the card with the slot.
                backCard.pivot = cardTransform.pivot;
                DOTween.Sequence()
                       .Append(backCard.DOMove(cardTransform.position, duration))
                       .Join(backCard.DOSizeDelta(cardTransform.sizeDelta, duration))
                       .Join(backCard.DORotate(cardTransform.eulerAngles, duration, RotateMode.Fast))
                       .PrependInterval(elapsedTime)
                       .OnComplete(() => {
                        DespawnCard(backCard);
                        if (onStepComplete != null) onStepComplete(player, card);
                        if (isCompleted && onDealComplete != null) onDealComplete();
                    })
                       .Play();

				elapsedTime += players.Count * delayBetweenCards;
            }
        }
    }

    public RectTransform SpawnCard(Transform startTranform)
    {
        return SpawnCard(startTranform, this.transform);
    }

    public RectTransform SpawnCard(Transform startTranform, Transform parent)
    {
        var backCard = this.Pool.Spawn(this.backCardPrefab).GetComponent<RectTransform>();
        backCard.SetParent(parent);
        // As first sibling, the card draws behind the parent's other children.
        backCard.SetAsFirstSibling();
        backCard.position = startTranform.position;
        backCard.localScale = Vector3.one;
        backCard.GetComponent<UnityEngine.UI.Image>().preserveAspect = true;
		backCard.GetComponent<DominoCard>().IsDummy = true;          
        backCard.gameObject.SetActive(true);

        return backCard;
    }

    /// <summary>
    /// DealCards changes pivot and sizeDelta on spawned cards, so both are restored from the prefab
    /// before returning the card to the pool. Already-despawned cards are skipped.
    /// </summary>
    public void DespawnCard(Transform card)
    {
        if (!this.Pool.isDespawned(card))
        {
            RectTransform rectTransform = card.GetComponent<RectTransform>();
			RectTransform ketupatRectTransform = backCardPrefab.GetComponent<RectTransform>();
            
            rectTransform.pivot = ketupatRectTransform.pivot;
            rectTransform.sizeDelta = ketupatRectTransform.sizeDelta;

            this.Pool.Despawn(card, this.Pool.transform);
        }
    }
}
}
