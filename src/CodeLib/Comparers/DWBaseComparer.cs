// Own lobby sorting: orders the table list by one column (players, name, buy-in or blind), ascending or descending.
using System;
using CodeLib.Base.Collections;
using DWTableInfo = Valvanix.API.Response.DWListTableResponse.DWTableInfo;

namespace CodeLib.Comparers
{
    public abstract class DWBaseComparer : IComparer
    {
        public enum Option
        {
            Player,
            Name,
            Bet,
            Blind
        }

        private readonly Option option;
        private readonly bool isAsc;
        private readonly Func<DWTableInfo, double> blind;
        private readonly Func<DWTableInfo, double> bet;

        // blind: the game's blind column (blinds, dealer, minimum bet or ante); bet: its buy-in column, MinBuy by default.
        protected DWBaseComparer(Option option, bool isAsc, Func<DWTableInfo, double> blind, Func<DWTableInfo, double> bet = null)
        {
            this.option = option;
            this.isAsc = isAsc;
            this.blind = blind;
            this.bet = bet ?? (table => table.MinBuy);
        }

        public int Compare(object x, object y)
        {
            DWTableInfo a = (DWTableInfo)x, b = (DWTableInfo)y;
            int result;
            switch (option)
            {
                case Option.Name:
                    result = string.Compare(a.TableName, b.TableName, StringComparison.OrdinalIgnoreCase);
                    break;
                case Option.Bet:
                    result = bet(a).CompareTo(bet(b));
                    break;
                case Option.Blind:
                    result = blind(a).CompareTo(blind(b));
                    break;
                default:
                    result = a.PlayingPlayerCount.CompareTo(b.PlayingPlayerCount);
                    break;
            }
            return isAsc ? result : -result;
        }
    }
}
