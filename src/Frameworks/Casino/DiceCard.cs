// Own code: a dice card of Poker Dice (one face of the dice hand), with its data and rank enum.
using UnityEngine;

namespace Frameworks.Casino
{
    public class DiceCard : MonoBehaviour
    {
        // Values are the face codes the Poker Dice network decodes (0 = SixDice .. 6 = AceDice); NONE is no face.
        public enum DiceCardRank
        {
            NONE = -1,
            SixDice = 0,
            SixBlackRed = 1,
            FiveDices = 2,
            FourDices = 3,
            ThreeDice = 4,
            TwoDices = 5,
            AceDice = 6
        }

        public class DiceCardData
        {
            public DiceCardRank rank;
        }

        public DiceCardRank Rank { get; private set; } = DiceCardRank.NONE;

        public void ChangeCard(DiceCardRank rank)
        {
            Rank = rank;
        }
    }
}
