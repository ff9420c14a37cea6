// Own code: a domino card (two halves of 0-6 pips) on the table, with its data and enums.
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Frameworks.Casino
{
    public class DominoCard : MonoBehaviour
    {
        // Each game names the pips of a half its own way; every name has the pip count that its game's
        // network decodes it from (code = rank*100000 + suit, or the 0-27 tile index). NONE is no card.
        public enum DominoCardSuit
        {
            NONE = -1,
            Suit0 = 0, DICE_0 = 0, SPADE = 0, DominoCardSuitSPADES = 0, CEME = 0, PIK = 0, PaBalak = 0, EIGHT = 0,
            clubs = 0, Yello = 0, Back = 0,
            Suit1 = 1, DICE_1 = 1, HEART = 1, DominoCardSuitCLUBS = 1, TEKO = 1, KEMBANG = 1, LimaBalak = 1, SEVEN = 1,
            diamonds = 1, Brown = 1, Spade = 1,
            Suit2 = 2, DICE_2 = 2, CLUB = 2, DominoCardSuitDIAMONDS = 2, WAJIK = 2, KETEWEL = 2, EnamBalak = 2, SIX = 2,
            hearts = 2, Blue = 2, Club = 2,
            Suit3 = 3, DICE_3 = 3, DIAMOND = 3, DominoCardSuitHEARTS = 3, BUNDER = 3, WET = 3, TujuBalak = 3, FOUR = 3,
            spades = 3, White = 3, Clubs = 3, Heart = 3,
            Suit4 = 4, DICE_4 = 4, BLANK = 4, DominoCardSuitMIX = 4, MERAH1 = 4, GOAK = 4, EmpatBalak = 4, FIVE = 4,
            skulls = 4, Green = 4, Star = 4, Diamond = 4,
            Suit5 = 5, DICE_5 = 5, VALVANIX = 5, DominoCardSuitRED = 5, MERAH2 = 5, KEMBAR = 5, LimaLimaBalak = 5,
            DOUBLE_SIX = 5, crowns = 5, Red = 5, Joker = 5, Hexagon = 5,
            Suit6 = 6, DICE_6 = 6, BACK = 6, DominoCardSuitUnDEFINED = 6, UNKNOWN = 6, Backside = 6, EnamEnamBalak = 6,
            THREE = 6, stars = 6, Black = 6, None = 6, Hidden = 6
        }

        public enum DominoCardRank
        {
            NONE = -1,
            Rank0 = 0, RANK_0 = 0, D_0 = 0, Common0 = 0, Zero = 0, ZERO = 0, BLANK = 0, DominoCardRankBESAR = 0, G = 0,
            A = 0, four = 0, Back = 0,
            Rank1 = 1, RANK_1 = 1, D_1 = 1, Common1 = 1, One = 1, ONE = 1, Ace = 1, DominoCardRankKECIL = 1, L = 1,
            _5 = 1, five = 1,
            Rank2 = 2, RANK_2 = 2, D_2 = 2, Common2 = 2, Two = 2, TWO = 2, TEN = 2, DominoCardRankTunggal = 2, MB = 2,
            _4 = 2, six = 2,
            Rank3 = 3, RANK_3 = 3, D_3 = 3, Common3 = 3, Three = 3, THREE = 3, DominoCardRankGEL = 3, MA = 3,
            _3 = 3, eight = 3,
            Rank4 = 4, RANK_4 = 4, D_4 = 4, Common4 = 4, Four = 4, FOUR = 4, REPEATING = 4, DominoCardRankSELALU = 4,
            PB = 4, _6 = 4, ten = 4,
            Rank5 = 5, RANK_5 = 5, D_5 = 5, Common5 = 5, Five = 5, FIVE = 5, SIX_VALVANIX = 5, DominoCardRankDOUBLE = 5,
            PA = 5, _2 = 5, twelve = 5,
            Rank6 = 6, RANK_6 = 6, D_6 = 6, Common6 = 6, Six = 6, SIX = 6, BACK = 6, DominoCardRankUnDEFINED = 6,
            UNKNOWN = 6, _1 = 6, blank = 6, Clubs = 6
        }

        public class DominoCardData
        {
            public DominoCardSuit suit;
            public DominoCardRank rank;
        }

        public DominoCardSuit Suit { get; set; } = DominoCardSuit.NONE;

        public DominoCardRank Rank { get; set; } = DominoCardRank.NONE;

        public bool IsDummy { get; set; }

        public Image image
        {
            get { return GetComponent<Image>(); }
        }

        public void ChangeCard(DominoCardSuit suit, DominoCardRank rank)
        {
            Suit = suit;
            Rank = rank;
        }

        // Turns the card over to the side IsDummy names: edge-on first, then open again.
        public void Flip()
        {
            transform.DOKill();
            transform.localScale = new Vector3(0f, 1f, 1f);
            transform.DOScale(Vector3.one, 0.2f);
        }
    }
}
