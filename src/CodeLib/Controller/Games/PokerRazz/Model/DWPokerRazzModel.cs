/*
 * Holds the client-side state of a Razz poker table: the table's limits and blinds, a fixed list
 * of seat models, the pot amounts and the amounts for the local player's actions. The "Me"
 * properties find the local player by scanning the seats for the one whose IsMe is true, and fall
 * back to None, false or 0 when the player has no seat. Each seat model reaches its on-screen
 * objects through the controller's view lists, using its 1-based seat number as the position.
 */
using System;
using System.Collections.Generic;
using CodeLib.Controller.Games.PokerRazz.View;
using Valvanix;
using Frameworks;
using static Frameworks.Casino.STCard;
using Frameworks.MVC;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace CodeLib.Controller.Games.PokerRazz.Model
{
	[Serializable]
	public class DWPokerRazzModel
	{
		public const int MAX_SEATS = 5;
		public DWPokerRazzApplication Controller{ get; private set; }
		public DWPokerRazzView View { get{ return Controller.View; } }

		public int gameNo;
		public string tableName;
		public int maxPlayer;
		public double anteBlind;
		public double smallBlind;
		public double bigBlind;
		public double minBuy;
		public double maxBuy;
		public double[] buyJackPotPrice;
		public List<DWPokerRazzSeatModel> seats;
		public List<double> pots;
		public double globalJackpot;
		public float timer;
		public List<string> playersPlaying;
		public bool IsGameRunning = false;
		public double raisedChipAmount;
		public bool isCallAmountChanged;

		public double prebetCallAmount;
		public double balance;
		public double minRaiseChips;
		public double callChips;
		public double maxRaiseChips;
		public double buyJackpotAmount;
		public double totalPot;
		public double currentPotAmount;
		public bool isChatEnabled;
		public bool isJackpotEnabled;

		public DWPokerRazzModel(DWPokerRazzApplication _controller)
		{
			Controller = _controller;
			seats = new List<DWPokerRazzSeatModel>();
			// Seats are numbered from 1, so the seat at list index i has seatNo i + 1, which is
			// the number the seat views use.
			for(int i = 0; i < MAX_SEATS; i++)
			{
				seats.Add(new DWPokerRazzSeatModel(this, i + 1));
			}
			playersPlaying = new List<string>();
		}

		/// <summary>
		/// Looks for the user id in the server's list of players in the hand using an exact,
		/// case-sensitive match, unlike IsMe, which ignores case.
		/// </summary>
		public bool IsMePlayingOnserver
		{
			get{
				if(playersPlaying != null && playersPlaying.Count > 0)
				{
					for(int i = 0; i < playersPlaying.Count; i++)
					{
						if(playersPlaying[i] == DWGlobal.Instance.UserId)
							return true;
					}
				}
				return false;
			}
		}

		public bool IsMePlaying
		{
			get{ 
				for(int i = 0; i < seats.Count; i++)
				{
					if(seats[i].IsMe)
						return true;
				}
				return false;
			}
		}

		public bool IsMyTurn
		{
			get{ 
				for (int i = 0; i < seats.Count; i++) {
					if (seats [i].IsMe)
						return seats [i].isTurn;
				}
				return false;
			} 
			// Sets the flag only on the first seat that is the local player; if the player has no
			// seat, nothing changes.
			set{
				for (int i = 0; i < seats.Count; i++) {
					if (seats [i].IsMe) {
						seats [i].isTurn = value;
						break;
					}
				}
			}
		}

		public DWPokerRazzSeatModel.StatusEnum MeStatus
		{
			get{
				for(int i = 0; i < seats.Count; i++)
				{
					if(seats[i].IsMe)
						return seats[i].status;
				}
				return DWPokerRazzSeatModel.StatusEnum.None;
			}
		}

		public double MeChips
		{
			get{
				for(int i = 0; i < seats.Count; i++)
				{
					if(seats[i].IsMe)
						return seats[i].chips;
				}
				return 0;
			}
		}

		public double MeCallChips
		{
			get{
				for(int i = 0; i < seats.Count; i++)
				{
					if(seats[i].IsMe)
						return seats[i].callChips;
				}
				return 0;
			}
		}

		/// <summary>
		/// potId is a count of pots, not an index: pots 1 to potId all get the same amount, and
		/// negative amounts become 0. For example, SetPot(3, 50) on an empty list gives [50, 50,
		/// 50]. A potId of 0 or less does nothing.
		/// </summary>
		public void SetPot(int potId, double potAmount)
		{
			for(int i = 0; i < potId; i ++)
			{
				if(i >= pots.Count)
					pots.Add(0);
				pots[i] = Math.Max(0, potAmount);
			}
		}

		/// <summary>
		/// Grows the list to potId entries, adds the amount (0 if negative) only to the pot at
		/// index potId - 1, and raises any negative earlier pot to 0. For example, pots [10] and
		/// UpdatePot(2, 5) give [10, 5].
		/// </summary>
		public void UpdatePot(int potId, double potAmount)
		{
			for(int i = 0; i < potId; i ++)
			{
				if(i >= pots.Count)
					pots.Add(0);
				if(i == potId - 1)
					pots[i] += Math.Max(0, potAmount);
				pots[i] = Math.Max(0, pots[i]);
			}
		}

		/// <summary>
		/// Pot ids start at 1, and any id outside the list returns 0 instead of throwing.
		/// </summary>
		public double GetPot(int potId)
		{
			int idx = potId - 1;
			if(idx>-1 && idx < pots.Count)
			{
				return pots[idx];
			}
			return 0;
		}

		/// <summary>
		/// Puts in a new empty list, so the next SetPot or UpdatePot starts again from pot 1.
		/// </summary>
		public void ClearPots()
		{
			pots = new List<double>();
		}
	}

	[Serializable]
	public class DWPokerRazzSeatModel
	{
		public DWPokerRazzModel Model;
		public DWPokerRazzApplication Controller{ get{ return Model.Controller; } }
		public int seatNo;
		public string userId;
		public string userName;
		public string avatar;
		public double chips;
		public double callChips;
		public double balance;
		public bool isTurn;
		public List<STCardData> dealHoles;

		public enum StatusEnum
		{
			None,
			Empty,
			Waiting,
			Playing,
			BRING_IN,
			COMPLETE, Ante, Check, Call, 
			Bet, Raise, AllIn, Fold, Win, Lose, EmptyChip,
		};
		public StatusEnum status;

		public DWPokerRazzSeatModel(DWPokerRazzModel _model, int _seatId)
		{
			Model = _model;
			seatNo = _seatId;
		}

		public bool IsEmpty
		{
			get{ return string.IsNullOrEmpty(userId); }
		}

		/// <summary>
		/// Matching ignores case, so a seat counts as the local player even if the two ids differ
		/// only in letter case. An empty seat or an unknown local id is never a match.
		/// </summary>
		public bool IsMe
		{
			get{ 
				if (IsEmpty || string.IsNullOrEmpty (DWGlobal.Instance.UserId))
					return false;
				return userId.Equals (DWGlobal.Instance.UserId, StringComparison.CurrentCultureIgnoreCase); 
			}
		}

		/// <summary>
		/// Uses seatNo - 1 as the index into the view's seat list, so that list must have at least
		/// MAX_SEATS entries in seat order.
		/// </summary>
		public DWPokerRazzSeatView SeatView
		{
			get
			{
				List<DWPokerRazzSeatView> seats = Controller.View.Seats;
				return seats [seatNo - 1];
			}
		}

		public bool SeatViewActive
		{
			get{ return SeatView == null ? false : SeatView.gameObject.activeSelf; }
			// A missing view is ignored when setting, and reads as inactive when getting.
			set{ if(SeatView != null) SeatView.gameObject.SetActive (value); }
		}

		public DWPokerRazzPlayerView PlayerView
		{
			get
			{
				List<DWPokerRazzPlayerView> players = Controller.View.Players;
				return players [seatNo - 1];
			}
		}
		public bool PlayerViewActive
		{
			get{ return PlayerView == null ? false : PlayerView.gameObject.activeSelf; }
			set{ if(PlayerView != null) PlayerView.gameObject.SetActive (value); }
		}

		public bool EnemyCardActive
		{
			set { if(PlayerView != null) PlayerView.ActiveEnemyCard = value; }
		}

		/// <summary>
		/// The list is created on first use, so a seat that has never been dealt a card has a null
		/// list until then.
		/// </summary>
		public void AddHole(STCardData holeCard)
		{
			if(dealHoles == null)
				dealHoles = new List<STCardData>();
			dealHoles.Add(holeCard);
		}

		/// <summary>
		/// Always leaves an empty, non-null list, so code can read dealHoles safely after a clear.
		/// </summary>
		public void ClearHoles()
		{
			if(dealHoles == null)
				dealHoles = new List<STCardData>();
			dealHoles.Clear();
		}

		public override string ToString ()
		{
			return string.Format("[{0}] seatNo={1}, userName={2}, NickName={3}, Chips={4}, CallChips={5}, Balance={6}", GetType().Name, seatNo, userId, userName, chips, callChips, balance);
		}
	}
}
