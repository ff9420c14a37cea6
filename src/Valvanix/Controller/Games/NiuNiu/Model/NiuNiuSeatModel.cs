// Own model of a NiuNiu seat: who sits there, the balance, the bet and the hand of the current game.
using System.Collections.Generic;
using Frameworks.Casino;

namespace Valvanix.Controller.Games.NiuNiu.Model
{
    public class NiuNiuSeatModel
    {
        public int seatNo;
        public string userId = string.Empty;
        public double balance;
        public double betAmount;
        public bool isPlaying;
        public List<STCard.STCardData> cards = new List<STCard.STCardData>();

        public NiuNiuSeatModel(int seatNo)
        {
            this.seatNo = seatNo;
        }

        public void UpdateCards(List<STCard.STCardData> cards)
        {
            this.cards = new List<STCard.STCardData>(cards);
        }

        public void ClearHand()
        {
            betAmount = 0;
            isPlaying = false;
            cards = new List<STCard.STCardData>();
        }
    }
}
