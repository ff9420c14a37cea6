/*
 * Holds the state of one game table: timing, buy-in and bet limits, the dealer seat and a fixed
 * list of seat models. The local player and the dealer are found by scanning that list each time
 * they are read. Whether betting can start depends on three things: no round is in progress, the
 * dealer seat is occupied, and at least two seats are filled. The View property reads through
 * Controller, so the controller passed to the constructor must be non-null before View is used.
 */
using System.Collections.Generic;
using Valvanix.Controller.Games.QQSpirit.Controller;
using Valvanix.Controller.Games.QQSpirit.View;
using DG.Tweening;
using static Frameworks.Casino.DominoCard;
using UnityEngine;
using Ralnerex.UI;
using Valvanix.Manager;

namespace Valvanix.Controller.Games.QQSpirit.Model
{
	public class QQSpiritGameModel
	{
		public QQSpiritGameController Controller;

		public QQSpiritGameView View
		{
			get { return Controller.View; }
		}

		public List<QQSpiritSeatModel> Seats;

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
		public int remainBetTime;

		public QQSpiritGameModel(QQSpiritGameController controller)
		{
			Controller = controller;
			Seats = new List<QQSpiritSeatModel>();
			// Creates exactly eight seats, numbered 0–7 to match their list index. maxPlayer plays
			// no part in this.
			for (int i = 0; i < 8; i++)
			{
				Seats.Add(new QQSpiritSeatModel(this, i));
			}
		}


		public QQSpiritSeatModel Me
		{
			// Looked up again on every read by matching the logged-in user's id, so it is null
			// while that user has no seat.
			get { return GetSeatByUserId(DWGlobal.Instance.UserId); }
		}

		public QQSpiritSeatModel Dealer
		{
			get { return GetSeatBySeatNo(dealerSeatNo); }
		}

		public bool IsMePlaying
		{
			get { return Me != null && Me.isPlaying; }
		}

		public int MeSeatNo
		{
			get
			{
				return Me != null ? Me.seatNo : -1;
			}
		}


		/// <summary>
		/// Returns the first seat whose userId matches, or null if none does.
		/// </summary>
		public QQSpiritSeatModel GetSeatByUserId(string userId)
		{
			foreach (QQSpiritSeatModel seat in Seats)
			{
				if (seat.userId == userId)
				{
					return seat;
				}
			}
			return null;
		}
		public QQSpiritSeatModel GetSeatBySeatNo(int seatNo)
		{
			foreach (QQSpiritSeatModel seat in Seats)
			{
				if (seat.seatNo == seatNo)
				{
					return seat;
				}
			}
			return null;
		}


		public bool IsEnoughUser()
		{
			int sum = 0;
			for (int i = 0; i < Seats.Count; i++)
			{
				// A seat counts as occupied when its userId is non-empty. For example, three
				// occupied seats give sum 3, which meets the minimum of two.
				sum += Seats[i].IsEmpty ? 0 : 1;
			}
			return sum >= 2;
		}
		public bool HasDealer()
		{
			// Requires dealerSeatNo to be one of 0–7, because the seat lookup's result is
			// dereferenced without a null check.
			return !GetSeatBySeatNo(dealerSeatNo).IsEmpty;
		}
		public bool IsBetting()
		{
			// True only between rounds, when the dealer seat is occupied and at least two seats
			// are filled.
			return !isPlaying && HasDealer() && IsEnoughUser();
		}
		public bool IsRemainBetTime()
		{
			return remainBetTime > 0;
		}

	}

}
