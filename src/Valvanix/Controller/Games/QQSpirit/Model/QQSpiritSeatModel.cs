/*
 * Models a single seat: its fixed number, the occupant's id, name, balance and buy-in, whether
 * they are in the current round, and their cards. The view and controller are reached through the
 * owning game model. A seat is empty exactly when its userId is null or empty.
 */
using System.Collections.Generic;
using Valvanix.Controller.Games.QQSpirit.Controller;
using Valvanix.Controller.Games.QQSpirit.View;
using static Frameworks.Casino.DominoCard;

namespace Valvanix.Controller.Games.QQSpirit.Model
{
	public class QQSpiritSeatModel
	{
		public QQSpiritGameModel Model;
		public QQSpiritGameView View
		{
			get { return this.Model.View; }
		}
		public QQSpiritGameController Controller
		{
			get { return this.Model.Controller; }
		}
		public QQSpiritSeatView SeatView
		{
			// Asks the game view for the matching seat view on every read.
			get { return this.View.GetSeatBySeatNo(seatNo); }
		}
		public int seatNo;
		public string userId;
		public string nickName;
		public double balance;
		public double buyIn;
		public bool isPlaying;
		public List<DominoCardData> cards;

		public bool IsMe
		{
			// Compares against the logged-in user's id, so this is false for empty seats unless
			// that id is itself null or empty.
			get { return this.userId == DWGlobal.Instance.UserId; }
		}

		public bool IsEmpty
		{
			get { return string.IsNullOrEmpty(userId); }
		}

		public bool IsDealer
		{
			get { return this.seatNo == Model.dealerSeatNo; }
		}
		public QQSpiritSeatModel(QQSpiritGameModel model, int seatNo)
		{
			this.Model = model;
			this.seatNo = seatNo;
			cards = new List<DominoCardData>();
		}


		public void UpdateCards(List<DominoCardData> cards)
		{
			// Keeps the caller's list reference rather than a copy, so later changes to that list
			// show up here.
			this.cards = cards;
		}
	}

}
