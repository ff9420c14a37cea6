/*
 * Models one seat at the table, tied to its game model by a back reference through which it
 * reaches the view, the controller and the table's dealer seat number.
 */
using static Frameworks.Casino.DominoCard;
using System.Collections.Generic;
using Valvanix.Controller.Games.DominoKeliling.Controller;
using Valvanix.Controller.Games.DominoKeliling.View;

namespace Valvanix.Controller.Games.DominoKeliling.Model
{
	public class DominoKelilingSeatModel
	{
		public DominoKelilingSeatModel(DominoKelilingGameModel model, int seatNo)
		{
			this.Model = model;
			this.seatNo = seatNo;
			this.cards = new List<DominoCardData>();
		}

		public DominoKelilingGameView View
		{
			get
			{
				return this.Model.View;
			}
		}

		public DominoKelilingGameController Controller
		{
			get
			{
				return this.Model.Controller;
			}
		}

		public DominoKelilingSeatView SeatView
		{
			get
			{
				// Looked up through the view by seat number on every access, so it returns
				// whichever seat view currently holds this number.
				return this.View.GetSeatBySeatNo(this.seatNo);
			}
		}

		public bool IsMe
		{
			get
			{
				return this.userId == DWGlobal.Instance.UserId;
			}
		}

		public bool IsEmpty
		{
			get
			{
				// A seat counts as occupied only while userId is non-empty; clearing userId frees
				// the seat.
				return string.IsNullOrEmpty(this.userId);
			}
		}

		public bool IsDealer
		{
			get
			{
				return this.seatNo == this.Model.dealerSeatNo;
			}
		}

		public void UpdateCards(List<DominoCardData> cards)
		{
			// Stores the caller's list reference rather than copying it, so later changes the
			// caller makes to that list show up here.
			this.cards = cards;
		}

		public DominoKelilingGameModel Model;

		public int seatNo;

		public string userId;

		public string nickName;

		public double balance;

		public double buyIn;

		public bool isPlaying;

		public List<DominoCardData> cards;
	}
}
