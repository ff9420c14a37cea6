/*
 * Stores one seat's occupant, money and cards, and reaches the seat view and controller through
 * the game model it was created with. Its view is looked up by seat number each time SeatView is
 * read. IsMe, IsEmpty and IsDealer are computed from the user id and the model's dealer seat.
 */
#region

using System.Collections.Generic;
using static Frameworks.Casino.DominoCard;

#endregion

namespace Valvanix.Controller.Games.DominoQQ.Model
{
    public class DominoQQSeatModel
    {
        public DominoQQGameModel Model;
        
        public Valvanix.Controller.Games.DominoQQ.View.DominoQQGameView View
        {
            get { return Model.View; }
        }

        public Valvanix.Controller.Games.DominoQQ.Controller.DominoQQGameController Controller
        {
            get { return Model.Controller; }
        }

        public Valvanix.Controller.Games.DominoQQ.View.DominoQQSeatView SeatView
        {
            get { return View.GetSeatBySeatNo(seatNo); }
        }

        public DominoQQSeatModel(DominoQQGameModel model, int seatNo)
        {
            Model = model;
            this.seatNo = seatNo;
            
            cards = new List<DominoCardData>();
        }

        /// <summary>
        /// Keeps the given list itself rather than a copy, so later changes by the caller show up
        /// in this seat.
        /// </summary>
        public void UpdateCards(List<DominoCardData> cards)
        {
            this.cards = cards;
        }

        #region Common

        public bool IsMe
        {
            get { return userId == DWGlobal.Instance.UserId; }
        }

        /// <summary>
        /// A seat counts as empty both before anyone sits, while userId is null, and after StandUp,
        /// which sets it to an empty string.
        /// </summary>
        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(userId); }
        }

        public bool IsDealer
        {
            get { return seatNo == Model.dealerSeatNo; }
        }

        #endregion

        #region Attributes

        public int seatNo;
        public string userId;
        public string nickName;
        public double balance;
        public double buyIn;
        public bool isPlaying;
        public List<DominoCardData> cards;

        #endregion
    }
}
