// Own data models of a tournament's live data: players, prizes, tables, the players of a table and the status.
using Json.Extention;
using LitJson;

namespace CodeLib.Controller.Lobby.Model.DWSocketDataModel
{
    // A player of the tournament, as in 'playerList' (the same fields as the user's own 'playerInfo').
    public class DWPlayerTourModel
    {
        public string Rank { get; set; }
        public string Playername { get; set; }
        public string Chip { get; set; }
        public string Prize { get; set; }

        public DWPlayerTourModel Parse(JsonData _parseData)
        {
            if (_parseData == null)
                return new DWPlayerTourModel();

            Rank = _parseData.JsonGetString("rank");
            Playername = _parseData.JsonGetString("playername");
            Chip = _parseData.JsonGetString("chip");
            Prize = _parseData.JsonGetString("gv_prz");
            return this;
        }
    }

    public class DWPrizeTourModel
    {
    }

    public class DWTableTourModel
    {
    }

    // A seat of a tournament table: who sits there and the chips in front of them.
    public class DWTableDetailModel
    {
        public string Seat { get; set; }
        public string Playername { get; set; }
        public string Chip { get; set; }

        public DWTableDetailModel Parse(JsonData _parseData)
        {
            if (_parseData == null)
                return new DWTableDetailModel();

            Seat = _parseData.JsonGetString("seat");
            Playername = _parseData.JsonGetString("playername");
            Chip = _parseData.JsonGetString("chip");
            return this;
        }
    }

    // The tournament's state: its status name and the clock of registration, levels and breaks.
    public class DWStatusTourModel
    {
        public string statusName { get; set; }
        public string openReg { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }
        public string lateReg { get; set; }
        public string remainingTime { get; set; }
        public string level { get; set; }
        public string tourTime { get; set; }
        public string nextLevel { get; set; }
        public string timeLeft { get; set; }
        public string nextBreak { get; set; }
        public string timeBreak { get; set; }

        public DWStatusTourModel Parse(JsonData _parseData)
        {
            if (_parseData == null)
                return new DWStatusTourModel();

            statusName = _parseData.JsonGetString("statusName");
            openReg = _parseData.Contains("openReg") ? _parseData.JsonGetString("openReg") : "0";
            startTime = _parseData.JsonGetString("startTime");
            endTime = _parseData.JsonGetString("endTime");
            lateReg = _parseData.JsonGetString("lateReg");
            remainingTime = _parseData.JsonGetString("remainingTime");
            level = _parseData.JsonGetString("level");
            tourTime = _parseData.JsonGetString("tourTime");
            nextLevel = _parseData.JsonGetString("nextLevel");
            timeLeft = _parseData.JsonGetString("timeLeft");
            nextBreak = _parseData.JsonGetString("nextBreak");
            timeBreak = _parseData.JsonGetString("timeBreak");
            return this;
        }
    }
}
