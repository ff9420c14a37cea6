// Own card touch of NiuNiu: a card that is picked (raised by its offset) or put back in its place.
using Frameworks.Casino;
using UnityEngine;

namespace Valvanix.Controller.Games.NiuNiu.Logic
{
    public class NiuNiuCardTouch
    {
        public STCard card;
        public Vector3 offset;
        public bool isTouchable;

        private readonly Vector3 origin;
        private bool isPicked;

        public NiuNiuCardTouch(STCard card)
        {
            this.card = card;
            origin = card.transform.localPosition;
        }

        public bool IsPicked
        {
            get { return isPicked; }
            set
            {
                isPicked = value;
                card.transform.localPosition = value ? origin + offset : origin;
            }
        }
    }
}
