// Own answer of the table list: {"errCode":0,"message":"","tables":[{...}]}, one DWTableInfo of the game's kind per table.
using System;
using System.Collections.Generic;
using BestHTTP;
using LitJson;
using SmartFox;
using SmartFoxClientAPI.Data;

namespace Valvanix.API.Response
{
    public class DWListTableResponse : DWBaseAPIResponse
    {
        public int GameType { get; set; }
        public string RoomType { get; set; }
        public bool IsPasswordRequired { get; set; }
        public List<DWTableInfo> Tables { get; protected set; }

        public DWListTableResponse(int gameType, string roomType, bool isPasswordRequired)
        {
            GameType = gameType;
            RoomType = roomType;
            IsPasswordRequired = isPasswordRequired;
            Tables = new List<DWTableInfo>();
        }

        public static DWTableInfo Create(int gameType)
        {
            switch (gameType)
            {
                case 1:
                case 14: return new DWPokerHoldemTableInfo();
                case 2: return new DWDominoQQTableInfo();
                case 3: return new DWCemeTableInfo();
                case 4: return new DWCKTableInfo();
                case 5: return new DWBlackJackTableInfo();
                case 6: return new DWCapsaTableInfo();
                case 7: return new DWCasinowarTableInfo();
                case 8: return new DWSamgongTableInfo();
                case 10: return new DWPokerTournamentTableInfo();
                case 11: return new DWPokerAllInTableInfo();
                case 12: return new DWSuperTenTableInfo();
                case 13: return new DWPokerOmahaTableInfo();
                case 15: return new DWNiuNiuTableInfo();
                case 16: return new DWChineseTableInfo();
                case 17: return new DWQQSpiritTableInfo();
                case 18: return new DWPokerDiceTableInfo();
                case 19: return new DWPokerRazzTableInfo();
                case 20: return new DWDominoKelilingTableInfo();
                default: return null;
            }
        }

        public override DWBaseAPIResponse Parse(HTTPRequest _req, HTTPResponse _res)
        {
            if (_res == null || !_res.IsSuccess)
            {
                switch (_req.State)
                {
                    case HTTPRequestStates.Aborted:
                        ErrorMessage = "request_aborted";
                        ErrorCode = DWErrorCode.HTTP_ABORTED;
                        break;
                    case HTTPRequestStates.TimedOut:
                    case HTTPRequestStates.ConnectionTimedOut:
                        ErrorMessage = "request_timeout";
                        ErrorCode = DWErrorCode.HTTP_TIMEOUT;
                        break;
                    default:
                        ErrorMessage = "please_try_Again";
                        ErrorCode = DWErrorCode.HTTP_ERROR;
                        break;
                }
                return this;
            }

            ErrorCode = DWErrorCode.GENERIC_ERROR;
            ErrorMessage = "please_try_Again";
            try
            {
                JsonData json = JsonMapper.ToObject(_res.DataAsText);
                if (json.GetUnstableNumberInt32("errCode") != 0)
                {
                    if (!string.IsNullOrEmpty(json.GetString("message")))
                        ErrorMessage = json.GetString("message");
                    return this;
                }

                if (json.Contains("tables"))
                {
                    foreach (JsonData row in json["tables"])
                    {
                        DWTableInfo table = Create(GameType);
                        if (table == null)
                        {
                            DW.Warn("Unsupport game " + GameType);
                            break;
                        }
                        table.Parse(new DWDataTableResponse(row));
                        if (IsPasswordRequired)
                            table.IsPasswordRequired = true;
                        Tables.Add(table);
                    }
                }
            }
            catch (Exception e)
            {
                DW.Error("DWListTableResponse: bad answer: " + e.Message);
                Tables.Clear();
                return this;
            }

            MakeSuccess();
            return this;
        }

        public class SmartFoxConnectionInfo
        {
            public string Host { get; set; }
            public int Port { get; set; }
            public string Zone { get; set; }
            public SFSInterface Version { get; set; }

            public bool IsValid()
            {
                return !string.IsNullOrEmpty(Host) && Port > 0;
            }

            public override string ToString()
            {
                return string.Format("{0}:{1}/{2} ({3})", Host, Port, Zone, Version);
            }
        }

        public abstract class DWTableInfo
        {
            public int TableId { get; set; }
            public string TableName { get; set; }
            public string TableNameAsKey { get; set; }
            public string TablePassword { get; set; }
            public int MaxPlayerCount { get; set; }
            public int PlayingPlayerCount { get; set; }
            public bool IsPasswordRequired { get; set; }
            public bool IsFast { get; set; }
            public double LimitBuyIn { get; set; }
            public double MinBuy { get; set; }
            public double MaxBuy { get; set; }
            public int ServerId { get; set; }
            public SmartFoxConnectionInfo ConnectionInfo { get; set; }

            public bool IsFull
            {
                get { return MaxPlayerCount > 0 && PlayingPlayerCount >= MaxPlayerCount; }
            }

            public bool IsConnectionValid
            {
                get { return ConnectionInfo != null ? ConnectionInfo.IsValid() : ServerId > 0; }
            }

            public string GetModelName()
            {
                return GetType().Name;
            }

            public virtual void Parse(DWDataTableResponse data)
            {
                TableId = data.Int("roomId");
                TableName = data.Text("roomName");
                TableNameAsKey = data.Text("roomKey");
                MaxPlayerCount = data.Int("maxPlayer");
                PlayingPlayerCount = data.Int("totalPlayer");
                IsPasswordRequired = data.Flag("password");
                IsFast = data.Flag("fast");
                LimitBuyIn = data.Number("limitBuyIn");
                MinBuy = data.Number("minBuy");
                MaxBuy = data.Number("maxBuy");
                ServerId = data.Int("serverId");

                string[] server = data.Text("server").Split(':');
                int port;
                if (server.Length == 2 && int.TryParse(server[1], out port))
                {
                    SFSInterface version;
                    Enum.TryParse(data.Text("version"), true, out version);
                    ConnectionInfo = new SmartFoxConnectionInfo() { Host = server[0], Port = port, Zone = data.Text("zone"), Version = version };
                }
            }

            public virtual string Print()
            {
                return string.Format("[{0}: TableId={1}, TableName={2}, Key={3}, Players={4}/{5}, Password={6}, Fast={7}, LimitBuyIn={8}, Buy={9}/{10}, ServerId={11}, Connection={12}]",
                    GetModelName(), TableId, TableName, TableNameAsKey, PlayingPlayerCount, MaxPlayerCount, IsPasswordRequired, IsFast, LimitBuyIn, MinBuy, MaxBuy, ServerId, ConnectionInfo);
            }
        }

        public abstract class DWPokerTableInfo : DWTableInfo
        {
            public double SmallBlind { get; set; }
            public double BigBlind { get; set; }
            public double Ante { get; set; }

            public override void Parse(DWDataTableResponse data)
            {
                base.Parse(data);
                SmallBlind = data.Number("smallBlind");
                BigBlind = data.Number("bigBlind");
                Ante = data.Number("ante");
            }
        }

        public abstract class DWBetTableInfo : DWTableInfo
        {
            public double MinBet { get; set; }

            public override void Parse(DWDataTableResponse data)
            {
                base.Parse(data);
                MinBet = data.Number("minBet");
            }
        }

        public abstract class DWDealerTableInfo : DWTableInfo
        {
            public double Dealer { get; set; }

            public override void Parse(DWDataTableResponse data)
            {
                base.Parse(data);
                Dealer = data.Number("dealer");
            }
        }

        public class DWPokerHoldemTableInfo : DWPokerTableInfo { }
        public class DWPokerOmahaTableInfo : DWPokerTableInfo { }
        public class DWPokerAllInTableInfo : DWPokerTableInfo { }
        public class DWPokerTournamentTableInfo : DWPokerTableInfo { }
        public class DWPokerRazzTableInfo : DWPokerTableInfo { }
        public class DWCemeTableInfo : DWBetTableInfo { }
        public class DWCKTableInfo : DWBetTableInfo { }
        public class DWSamgongTableInfo : DWBetTableInfo { }
        public class DWBlackJackTableInfo : DWDealerTableInfo { }
        public class DWCapsaTableInfo : DWDealerTableInfo { }
        public class DWCasinowarTableInfo : DWDealerTableInfo { }
        public class DWPokerDiceTableInfo : DWTableInfo { }
        public class DWDominoKelilingTableInfo : DWTableInfo { }

        public class DWQQSpiritTableInfo : DWBetTableInfo
        {
            public int Swap { get; set; }

            public override void Parse(DWDataTableResponse data)
            {
                base.Parse(data);
                Swap = data.Int("swap");
            }
        }

        public class DWNiuNiuTableInfo : DWDealerTableInfo
        {
            public double MinBet { get; set; }
            public double MaxBet { get; set; }

            public override void Parse(DWDataTableResponse data)
            {
                base.Parse(data);
                MinBet = data.Number("minBet");
                MaxBet = data.Number("maxBet");
            }
        }

        public class DWSuperTenTableInfo : DWTableInfo
        {
            public double Ante { get; set; }

            public override void Parse(DWDataTableResponse data)
            {
                base.Parse(data);
                Ante = data.Number("ante");
            }
        }

        public class DWDominoQQTableInfo : DWTableInfo
        {
            public double Blind { get; set; }

            public override void Parse(DWDataTableResponse data)
            {
                base.Parse(data);
                Blind = data.Number("blind");
            }
        }

        public class DWChineseTableInfo : DWTableInfo
        {
            public int Swap { get; set; }

            public override void Parse(DWDataTableResponse data)
            {
                base.Parse(data);
                Swap = data.Int("swap");
            }
        }
    }
}
