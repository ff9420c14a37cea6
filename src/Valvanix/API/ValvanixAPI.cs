// Own HTTP API layer: the web service calls of the lobby over BestHTTP, at the base address set in valvanix.settings.
using System;
using System.IO;
using System.Text;
using BestHTTP;
using Valvanix.API.Response;

namespace Valvanix.API
{
    public static class ValvanixAPI
    {
        public const string SETTINGS_FILE = "valvanix.settings";

        private static string _baseUrl, _newsUrl;

        public static string BaseUrl
        {
            get
            {
                if (_baseUrl == null)
                    _baseUrl = ReadSetting("api_base_url");
                return _baseUrl;
            }
            set { _baseUrl = value == null ? null : value.TrimEnd('/'); }
        }

        // The news page (the app's URL_NEWS), at the address that the settings give.
        public static string NewsUrl
        {
            get
            {
                if (_newsUrl == null)
                    _newsUrl = ReadSetting("news_url");
                return _newsUrl;
            }
        }

        public static string ReadSetting(string key)
        {
            string path = Path.Combine(AppContext.BaseDirectory, SETTINGS_FILE);
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.StartsWith("#") && line.Substring(0, eq).Trim() == key)
                    return line.Substring(eq + 1).Trim().TrimEnd('/');
            }
            throw new InvalidDataException(key + " is not set in " + path);
        }

        private static string Url(string path, params object[] pairs)
        {
            StringBuilder url = new StringBuilder(path);
            for (int i = 0; i + 1 < pairs.Length; i += 2)
                url.Append(url.ToString().Contains("?") ? '&' : '?').Append(pairs[i])
                    .Append('=').Append(Uri.EscapeDataString(Convert.ToString(pairs[i + 1]) ?? ""));
            return url.ToString();
        }

        private static HTTPRequest Get<T>(string url, T response, Action<T> callback) where T : DWBaseAPIResponse
        {
            Uri uri = new Uri(url.StartsWith("/") ? BaseUrl + url : url);
            return new HTTPRequest(uri, (req, res) =>
            {
                response.Parse(req, res);
                if (callback != null)
                    callback(response);
            }).Send();
        }

        public static HTTPRequest doGetTableList(int gameType, string roomType, int players, int networkId, bool isPrivate, string tableName, Action<DWListTableResponse> callback)
        {
            string url = Url(ValvanixConst.URL_TABLE_LIST + gameType, "type", roomType, "players", players, "private", isPrivate ? 1 : 0, "name", tableName);
            if (networkId != int.MinValue)
                url = Url(url, "network", networkId);
            return Get(url, new DWListTableResponse(gameType, roomType, isPrivate), callback);
        }

        public static HTTPRequest doGetQuickTable(int gameType, string roomType, string speed, string players, string cookie, Action<DWQuickTableResponse> callback)
        {
            return Get(Url(ValvanixConst.URL_TABLE_QUICK_SEAT + gameType, "type", roomType, "speed", speed, "players", players, "session", cookie),
                new DWQuickTableResponse(gameType, roomType, speed, players), callback);
        }

        public static HTTPRequest doCreatePrivateTable(int gameType, string tableName, string password, string roomType, string speed, string players, string cookie, Action<DWPrivateTableResponse> callback)
        {
            return Get(Url(ValvanixConst.URL_TABLE_PRIVATE_TABLE + gameType, "name", tableName, "password", password, "type", roomType, "speed", speed, "players", players, "session", cookie),
                new DWPrivateTableResponse(gameType, tableName, password, roomType, speed, players), callback);
        }

        public static HTTPRequest doCheckSession(Action<DWCheckSessionResponse> callback)
        {
            return Get(Url(ValvanixConst.URL_CHECKSESSION, "user", DWGlobal.Instance.LoginId, "session", DWGlobal.Instance.Cookie), new DWCheckSessionResponse(), callback);
        }

        public static HTTPRequest doExtendSession(Action<DWCheckSessionResponse> callback)
        {
            return Get(Url(ValvanixConst.URL_SESSION_EXTEND, "user", DWGlobal.Instance.LoginId, "session", DWGlobal.Instance.Cookie), new DWCheckSessionResponse(), callback);
        }

        public static HTTPRequest doCheckCurrency(string loginId, string cookie, string loginType, Action<DWCurrencyResponse> callback)
        {
            return Get(Url(ValvanixConst.URL_CHECK_CURRENCY, "user", loginId, "session", cookie, "logintype", loginType), new DWCurrencyResponse(), callback);
        }

        public static HTTPRequest doCheckBalanceLobby(string loginId, string cookie, string loginType, Action<DWCheckBalanceResponse> callback)
        {
            return Get(Url(ValvanixConst.URL_CHECK_BALANCE, "user", loginId, "session", cookie, "logintype", loginType), new DWCheckBalanceResponse(), callback);
        }

        public static HTTPRequest doRequestToken(string url, string tokenType, string userId, Action<DWRequestTokenResponse> callback)
        {
            return Get(Url(url, "type", tokenType, "user", userId), new DWRequestTokenResponse(), callback);
        }

        public static HTTPRequest doGetTournamentLobbyList(int gameType, string roomType, string tableName, Action<DWListTournamentTableResponse> callback)
        {
            return Get(Url(ValvanixConst.URL_LIST_TABLE_TOURNAMENT, "code", gameType, "type", roomType, "name", tableName),
                new DWListTournamentTableResponse(gameType, roomType, false), callback);
        }

        public static HTTPRequest doRequestRegisterTour(string tournamentId, string cookie, Action<DWRegisterTourResponse> callback)
        {
            return Get(Url(ValvanixConst.URL_REGISTER_TOURNAMENT, "tid", tournamentId, "session", cookie), new DWRegisterTourResponse(), callback);
        }

        public static HTTPRequest doRequestUnRegisterTour(string tournamentId, string cookie, Action<DWUnRegisterTourResponse> callback)
        {
            return Get(Url(ValvanixConst.URL_UNREGISTER_TOURNAMENT, "tid", tournamentId, "session", cookie), new DWUnRegisterTourResponse(), callback);
        }

        public static HTTPRequest doGetTourInfo(string tournamentId, string cookie, Action<DWTourInfoResponse> callback)
        {
            return Get(Url(ValvanixConst.URL_TOUTINFO_TOURNAMENT, "tid", tournamentId, "session", cookie), new DWTourInfoResponse(), callback);
        }
    }
}
