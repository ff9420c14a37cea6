// Own lobby sorting: the comparer of each game's table list, on the columns that the lobby shows for that game.
using Tables = Valvanix.API.Response.DWListTableResponse;

namespace CodeLib.Comparers
{
    public class DWAllInPokerComparer : DWBaseComparer
    {
        public DWAllInPokerComparer(Option option, bool isAsc) : base(option, isAsc, t => t is Tables.DWPokerAllInTableInfo x ? x.BigBlind : 0d)
        {
        }
    }

    public class DWBlackJackComparer : DWBaseComparer
    {
        public DWBlackJackComparer(Option option, bool isAsc) : base(option, isAsc, t => t is Tables.DWBlackJackTableInfo x ? x.Dealer : 0d)
        {
        }
    }

    public class DWCapsaComparer : DWBaseComparer
    {
        public DWCapsaComparer(Option option, bool isAsc) : base(option, isAsc, t => t is Tables.DWCapsaTableInfo x ? x.Dealer : 0d)
        {
        }
    }

    public class DWCasinowarComparer : DWBaseComparer
    {
        public DWCasinowarComparer(Option option, bool isAsc) : base(option, isAsc, t => t is Tables.DWCasinowarTableInfo x ? x.Dealer : 0d)
        {
        }
    }

    public class DWCemeComparer : DWBaseComparer
    {
        public DWCemeComparer(Option option, bool isAsc) : base(option, isAsc, t => t is Tables.DWCemeTableInfo x ? x.MinBet : 0d)
        {
        }
    }

    public class DWCKComparer : DWBaseComparer
    {
        public DWCKComparer(Option option, bool isAsc) : base(option, isAsc, t => t is Tables.DWCKTableInfo x ? x.MinBet : 0d)
        {
        }
    }

    public class DWDominoComparer : DWBaseComparer
    {
        public DWDominoComparer(Option option, bool isAsc) : base(option, isAsc, t => t is Tables.DWDominoQQTableInfo x ? x.Blind : 0d)
        {
        }
    }

    public class DWPokerHoldemComparer : DWBaseComparer
    {
        public DWPokerHoldemComparer(Option option, bool isAsc) : base(option, isAsc, t => t is Tables.DWPokerHoldemTableInfo x ? x.BigBlind : 0d)
        {
        }
    }

    public class DWPokerOmahaComparer : DWBaseComparer
    {
        public DWPokerOmahaComparer(Option option, bool isAsc) : base(option, isAsc, t => t is Tables.DWPokerOmahaTableInfo x ? x.BigBlind : 0d)
        {
        }
    }

    public class DWSamgongComparer : DWBaseComparer
    {
        public DWSamgongComparer(Option option, bool isAsc) : base(option, isAsc, t => t is Tables.DWSamgongTableInfo x ? x.MinBet : 0d)
        {
        }
    }

    public class DWSuperTenComparer : DWBaseComparer
    {
        public DWSuperTenComparer(Option option, bool isAsc) : base(option, isAsc, t => t is Tables.DWSuperTenTableInfo x ? x.Ante : 0d)
        {
        }
    }

    public class DWPokerNiuNiuComparer : DWBaseComparer
    {
        public DWPokerNiuNiuComparer(Option option, bool isAsc) : base(option, isAsc, t => t is Tables.DWNiuNiuTableInfo x ? x.Dealer : 0d, t => t is Tables.DWNiuNiuTableInfo x ? x.MinBet : 0d)
        {
        }
    }

    public class DWPokerTournamentComparer : DWBaseComparer
    {
        public DWPokerTournamentComparer(Option option, bool isAsc) : base(option, isAsc, t => t is Tables.DWPokerTournamentTableInfo x ? x.BigBlind : 0d)
        {
        }
    }

    public class DWChineseComparer : DWBaseComparer
    {
        public DWChineseComparer(Option option, bool isAsc) : base(option, isAsc, t => t is Tables.DWChineseTableInfo x ? x.MaxBuy : 0d)
        {
        }
    }

    public class DWQQSpiritComparer : DWBaseComparer
    {
        public DWQQSpiritComparer(Option option, bool isAsc) : base(option, isAsc, t => t is Tables.DWQQSpiritTableInfo x ? x.MinBet : 0d)
        {
        }
    }
}
