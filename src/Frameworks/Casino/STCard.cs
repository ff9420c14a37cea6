// Own code: a playing card on the table (suit and rank, face or back shown), with its data and enums.
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Frameworks.Casino
{
    public class STCard : MonoBehaviour
    {
        // Values follow the suit*100000 + rank codes: Spade=1, Heart=2, Club=3, Diamond=4 (Capsa, NiuNiu); the
        // Chinese network's spellings name the same suits (its codes differ: it maps them both ways).
        public enum STCardSuit
        {
            Nil = 0, BACK = 0,
            Spade = 1, SPADE = 1, Spades = 1,
            Heart = 2, HEART = 2, Hearts = 2,
            Club = 3, CLUB = 3, Clubs = 3,
            Diamond = 4, DIAMOND = 4, Diamonds = 4,
            DIAMONDS = 4, HEARTS = 2, SPADES = 1, CLUBS = 3
        }

        // Ace=1..King=13; One is the ace counted high (code 14, Casino War), apart from Ace as PokerNiuNiu's
        // point switch needs.
        public enum STCardRank
        {
            Nil = 0, BACK = 0,
            Ace = 1, ACE = 1, A = 1, STCardRankAce = 1,
            Two = 2, TWO = 2, Deuce = 2, r2 = 2, STCardRankTwo = 2,
            Three = 3, THREE = 3, r3 = 3, STCardRankThree = 3,
            Four = 4, FOUR = 4, r4 = 4, STCardRankFour = 4,
            Five = 5, FIVE = 5, r5 = 5, STCardRankFive = 5,
            Six = 6, SIX = 6, r6 = 6, STCardRankSix = 6,
            Seven = 7, SEVEN = 7, r7 = 7, STCardRankSeven = 7,
            Eight = 8, EIGHT = 8, r8 = 8, STCardRankEight = 8,
            Nine = 9, NINE = 9, r9 = 9, STCardRankNine = 9,
            Ten = 10, TEN = 10, r10 = 10, STCardRankTen = 10,
            Jack = 11, JACK = 11, J = 11, Eleven = 11, STCardRankJack = 11,
            Queen = 12, QUEEN = 12, Q = 12, Twelve = 12, STCardRankQueue = 12,
            King = 13, KING = 13, K = 13, Thirteen = 13, STCardRankKing = 13,
            One = 14
        }

        public class STCardData
        {
            public STCardSuit suit;
            public STCardRank rank;
        }

        public STCardSuit Suit { get; set; }

        public STCardRank Rank { get; set; }

        public bool IsDummy { get; set; }

        public Image image
        {
            get { return GetComponent<Image>(); }
        }

        public void ChangeCard(STCardSuit suit, STCardRank rank)
        {
            Suit = suit;
            Rank = rank;
        }

        public void ShowDummy()
        {
            IsDummy = true;
        }

        public void EXShowDummy()
        {
            ShowDummy();
        }

        public void ShowOriginalCard()
        {
            IsDummy = false;
        }

        public void UpdateCardGraphic(Sprite sprite)
        {
            image.sprite = sprite;
        }

        public void Flip()
        {
            Turn(0.2f);
        }

        public void Flip(STDeck deck)
        {
            Flip();
        }

        public void EXFlip(float duration, STCardSuit suit, STCardRank rank)
        {
            ChangeCard(suit, rank);
            ShowOriginalCard();
            Turn(duration);
        }

        // Turns the card over to the side IsDummy names: edge-on first, then open again (after the STCardFlip delay).
        private void Turn(float duration)
        {
            transform.DOKill();
            transform.localScale = new Vector3(0f, 1f, 1f);
            transform.DOScale(Vector3.one, duration).SetDelay(GetComponent<STCardFlip>().Delay);
        }
    }

    public class STCardFlip : MonoBehaviour
    {
        public float Delay { get; private set; }

        public void setDelay(float delay)
        {
            Delay = delay;
        }
    }

    public class STDeck : MonoBehaviour
    {
    }
}
