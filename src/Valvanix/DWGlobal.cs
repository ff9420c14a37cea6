// Own global state of the app: the logged-in user and session, balance, the lobby's game and table, and the app's links.
using UnityEngine;
using Valvanix.API;
using Valvanix.API.Response;
using Valvanix.Manager;

namespace Valvanix
{
    public class DWGlobal
    {
        public const string UI_VIEW_NOTIFY_CHANGE_EVENT = "@change";
        public static readonly Color HIGHLIGHT_COLOR_DEFAULT = new Color(0.435f, 0.435f, 0.435f, 0.9f);

        public enum Scene
        {
            Dewasaraya = 15
        }

        public class AppInfo
        {
            public string TutorialLink { get; set; }
            public string LoginWebViewURL { get; set; }
            public string RequestTokenURL { get; set; }
        }

        private static DWGlobal _instance;

        public static DWGlobal Instance
        {
            get { return _instance ?? (_instance = new DWGlobal()); }
        }

        public string LoginId { get; set; }
        public string LoginType { get; set; }
        public string UserId { get; set; }
        public string Cookie { get; set; }
        public string WebTokenId { get; set; }
        public int LobbyGameId { get; set; }
        public string LobbyType { get; set; }
        public int UserOnline { get; set; }
        public DWCurrencyResponse CurrencyInfo { get; set; }
        public DWListTableResponse.DWTableInfo Table { get; set; }
        public DWListTournamentTableResponse.DWTournamentTableInfo RoomTourInfo { get; set; }
        public bool IsJoinRoomAutoSitMode { get; set; }
        public bool IsPrivateNetworkEnabled { get; set; }
        public bool Internet_Available { get; set; }
        public bool AutoRefreshUserBalance { get; set; }
        public float TimerRefreshUserBalance { get; set; }
        public float MaxRequestTime { get; set; }
        public AppInfo ApplicationInfo { get; private set; }

        // The session id that the game servers get is the session cookie of the API.
        public string SessionId
        {
            get { return Cookie; }
            set { Cookie = value; }
        }

        // The password of a locked table is the one the lobby keeps with the table being joined.
        public string RoomPassword
        {
            get { return Table.TablePassword; }
            set { Table.TablePassword = value; }
        }

        // The user's balance is the one the last currency check gave; games update it as they play.
        public double Balance
        {
            get { return CurrencyInfo.Balance; }
            set { CurrencyInfo.Balance = value; }
        }

        private DWGlobal()
        {
            CurrencyInfo = new DWCurrencyResponse();
            Internet_Available = true;
            AutoRefreshUserBalance = true;
            TimerRefreshUserBalance = 30f;
            MaxRequestTime = 10f;
            // The login (not in this code) gives these links; here the settings do.
            ApplicationInfo = new AppInfo { TutorialLink = ValvanixAPI.ReadSetting("tutorial_link"), LoginWebViewURL = ValvanixAPI.ReadSetting("login_webview_url"),
                RequestTokenURL = ValvanixAPI.ReadSetting("request_token_url") };
        }

        public string GetLoginWebViewURL()
        {
            return ApplicationInfo.LoginWebViewURL;
        }

        public string GetRequestTokenURL()
        {
            return ApplicationInfo.RequestTokenURL;
        }

        public void BackToSceneLogin()
        {
            DWSceneManager.LoadLevel("scene_login");
        }

        public static string GetAvatarUrl(string userId)
        {
            return ValvanixAPI.BaseUrl + "/" + ValvanixConst.URL_AVATAR + userId;
        }
    }
}
