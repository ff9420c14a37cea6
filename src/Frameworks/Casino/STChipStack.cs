// Own code: a stack of chips showing an amount, which can fly to another place (and vanish there).
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Frameworks.Casino
{
    public enum ChipMoveType
    {
        HighestChips
    }

    public class STChipStack : MonoBehaviour
    {
        private const int MaxChips = 10;

        private float moveTime = 0.5f;
        private float delayTime;
        private Vector3 endOffset;
        private Tween countTween;

        public double Chips { get; private set; }

        // Shows the amount on the stack's label (counting up or down to it when animated); an empty stack hides.
        public void ChangeAmount(double amount, bool animate = true)
        {
            double shown = Chips;
            Chips = amount;
            gameObject.SetActive(amount > 0);
            Text label = GetComponentInChildren<Text>(true);
            if (countTween != null) countTween.Kill();
            if (label == null) return;
            label.text = amount.ToString("#,0");
            if (animate)
            {
                countTween = DOTween.To(() => shown, x => { shown = x; label.text = Math.Round(x).ToString("#,0"); }, amount, moveTime);
            }
        }

        public void setMoveTime(float time)
        {
            moveTime = time;
        }

        public void setDelayTime(float time)
        {
            delayTime = time;
        }

        public void updateEndOffSet(Vector3 offset)
        {
            endOffset = offset;
        }

        public int getChipsCount()
        {
            return ChipsFor(Chips);
        }

        // Chips needed for an amount: one per 1 and per 5 of each decimal digit, at most MaxChips.
        private static int ChipsFor(double amount)
        {
            int count = 0;
            for (double rest = Math.Floor(amount); rest >= 1 && count < MaxChips; rest = Math.Floor(rest / 10))
            {
                int digit = (int)(rest % 10);
                count += digit >= 5 ? digit - 4 : digit;
            }
            return Math.Min(count, MaxChips);
        }

        public void MoveChips(Transform from, Transform to, double amount)
        {
            ChangeAmount(amount, false);
            transform.DOKill();
            transform.position = from.position;
            transform.DOMove(to.position, moveTime).SetDelay(delayTime);
        }

        public void MoveChips(Transform from, Transform to, double amount, ChipMoveType type)
        {
            MoveChips(from, to, amount);
        }

        // Flies loose chips one after another (as many as the amount takes, unless given) to `to`, where they vanish.
        public void MoveChipsAndDespawn(Transform from, Transform to, double amount, int count = -1)
        {
            if (amount <= 0) return;
            count = Math.Max(1, count < 0 ? ChipsFor(amount) : count);
            for (int i = 0; i < count; i++)
            {
                Transform chip = new GameObject("chip").transform;
                chip.SetParent(transform.parent);
                chip.position = from.position;
                chip.DOMove(to.position + endOffset * i / count, moveTime).SetDelay(delayTime * i)
                    .OnComplete(() => Destroy(chip.gameObject));
            }
        }

        public void MoveChipsAndDespawn(Transform from, Transform to, double amount, ChipMoveType type)
        {
            MoveChipsAndDespawn(from, to, amount, 1);
        }
    }
}
