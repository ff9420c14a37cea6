// Own enum HandType: the hand kinds the Poker NiuNiu player view colours its hand value by (the server's handType number).
namespace Frameworks.Constants
{
    public enum HandType
    {
        NoPair = 0,
        OnePair = 1,
        TwoPair = 2,
        Flush = 3,
        Straight = 4
    }
}
