/*
 * Holds the client-side state of one Domino Keliling table: table settings, the dealer seat
 * number, a play flag and eight seat models created in the constructor. Seat lookups scan the list
 * in order and return null when nothing matches. The derived checks build on each other: IsBetting
 * uses HasDealer, which uses the Dealer lookup by dealerSeatNo.
 */
using static Frameworks.Casino.DominoCard;
using System.Collections.Generic;
using Valvanix.Controller.Games.DominoKeliling.Controller;
using Valvanix.Controller.Games.DominoKeliling.View;

namespace Valvanix.Controller.Games.DominoKeliling.Model
{
	public class DominoKelilingGameModel
	{
		public DominoKelilingGameModel(DominoKelilingGameController controller)
		{
			this.Controller = controller;
			this.Seats = new List<DominoKelilingSeatModel>();
			// Seats are numbered 0 to 7 and are created once here; an unoccupied seat is marked
			// only by an empty userId, not by removal from the list.
			for (int i = 0; i < 8; i++)
			{
				this.Seats.Add(new DominoKelilingSeatModel(this, i));
			}
		}

		public DominoKelilingGameView View
		{
			get
			{
				return this.Controller.View;
			}
		}

		public DominoKelilingSeatModel Me
		{
			get
			{
				return this.GetSeatByUserId(DWGlobal.Instance.UserId);
			}
		}

		public DominoKelilingSeatModel Dealer
		{
			get
			{
				return this.GetSeatBySeatNo(this.dealerSeatNo);
			}
		}

		public bool IsMePlaying
		{
			get
			{
				return this.Me != null && this.Me.isPlaying;
			}
		}

		public DominoKelilingSeatModel GetSeatByUserId(string userId)
		{
			foreach (DominoKelilingSeatModel seatModel in Seats)
			{
				if (seatModel.userId == userId)
				{
					return seatModel;
				}
			}
			return null;
		}

		public DominoKelilingSeatModel GetSeatBySeatNo(int seatNo)
		{
			foreach (DominoKelilingSeatModel seatModel in Seats)
			{
				if (seatModel.seatNo == seatNo)
				{
					return seatModel;
				}
			}
			return null;
		}

		public bool IsEnoughUser()
		{
			int num = 0;
			for (int i = 0; i < this.Seats.Count; i++)
			{
				num += ((!this.Seats[i].IsEmpty) ? 1 : 0);
			}
			// Needs at least three occupied seats: with two seated players num is 2 and this
			// returns false.
			return num > 2;
		}

		public bool HasDealer()
		{
			return this.Dealer != null && !this.Dealer.IsEmpty;
		}

		public bool IsBetting()
		{
			// True only when no round is running, the dealer seat is occupied and IsEnoughUser
			// holds; a dealerSeatNo that matches no seat number from 0 to 7 makes HasDealer false.
			return !this.isPlaying && this.HasDealer() && this.IsEnoughUser();
		}

		public DominoKelilingGameController Controller;

		public List<DominoKelilingSeatModel> Seats;

		public string tableName;

		public int period;

		public int tableId;

		public int betTime;

		public int openTime;

		public int maxPlayer;

		public int dealerSeatNo;

		public double minBuy;

		public double maxBuy;

		public double minBet;

		public double maxBet;

		public bool isPlaying;
	}
}
