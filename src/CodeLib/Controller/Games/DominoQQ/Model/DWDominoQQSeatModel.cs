// Own seat model of the DW DominoQQ table: who sits on a seat, their chips, bet and status, and the seat's views.
using System;
using System.Collections.Generic;
using CodeLib.Controller.Games.DominoQQ.View;
using static Frameworks.Casino.DominoCard;
using Valvanix;

namespace CodeLib.Controller.Games.DominoQQ.Model
{
    public class DWDominoQQSeatModel
    {
        public enum StatusEnum
        {
            None = 0,
            Empty,
            Waiting,
            Playing,
            SB,
            BB,
            Ante,
            Check,
            Call,
            Bet,
            Raise,
            AllIn,
            Fold,
            Win,
            Lose,
            BLIND,
            OPEN
        }

        public DWDominoQQModel Model;

        public int seatNo;

        public string userId;
        public string userName;
        public string avatar;

        public double chips;

        public double callChips;

        public double balance;

        public bool isTurn = false;

        public StatusEnum status;

        public List<DominoCardData> dealHoles;

        public DWDominoQQApplication Controller
        {
            get { return Model.Controller; }
        }

        public DWDominoQQSeatModel(DWDominoQQModel _model, int _seatId)
        {
            this.Model = _model;
            this.seatNo = _seatId;
            this.status = StatusEnum.Empty;
        }

        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(userId); }
        }

        public bool IsMe
        {
            get
            {
                if (IsEmpty || string.IsNullOrEmpty(DWGlobal.Instance.UserId)) return false;
                return userId.Equals(DWGlobal.Instance.UserId, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        public DWDominoQQSeatView SeatView
        {
            get
            {
                List<DWDominoQQSeatView> seats = Controller.View.Seats;
                return seatNo - 1 < seats.Count ? seats[seatNo - 1] : null;
            }
        }

        public bool SeatViewActive
        {
            get { return SeatView != null && SeatView.gameObject.activeSelf; }
            set
            {
                if (SeatView != null) SeatView.gameObject.SetActive(value);
            }
        }

        public DWDominoQQPlayerView PlayerView
        {
            get { return Controller.View.GetPlayerView(seatNo); }
        }

        public bool PlayerViewActive
        {
            get { return PlayerView != null && PlayerView.gameObject.activeSelf; }
            set
            {
                if (PlayerView != null) PlayerView.gameObject.SetActive(value);
            }
        }

        public void AddHole(DominoCardData holeCard)
        {
            if (dealHoles == null)
                dealHoles = new List<DominoCardData>();

            dealHoles.Add(holeCard);
        }

        public void ClearHoles()
        {
            if (dealHoles == null)
                dealHoles = new List<DominoCardData>();

            dealHoles.Clear();
        }

        public override string ToString()
        {
            return string.Format("[{0}] seatNo={1}, userId={2}, userName={3}, Chips={4}, CallChips={5}, Balance={6}", GetType().Name, seatNo, userId, userName, chips, callChips, balance);
        }
    }
}
