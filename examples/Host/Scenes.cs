// The host's scene table: the only place where scene names meet the root class that each scene holds.
using UnityEngine.SceneManagement;
using Valvanix;

namespace Host
{
    public static class Scenes
    {
        public static void Install()
        {
            CodeLib.UnityTransformBehaviour.Install();
            SceneManager.SceneTable.Clear();
            SceneManager.SceneTable["scene_lobby"] = typeof(CodeLib.Controller.DWLobbyController);
            // SceneManager.SceneTable["scene_ceme_new"] = typeof(Valvanix.Controller.Games.Ceme.Controller.CemeGameController);  (when TableListInGame is in)
            // SceneManager.SceneTable["scene_dominoqq"] = typeof(CodeLib.Controller.Games.DominoQQ.DWDominoQQApplication);  (when TableListInGame is in)
            // SceneManager.SceneTable["scene_superten"] = typeof(CodeLib.Controller.Games.SuperTen.DWSuperTenApplication);  (when TableListInGame is in)
            // SceneManager.SceneTable["scene_niuniu"] = typeof(Valvanix.Controller.Games.NiuNiu.Controller.NiuNiuGameController);  (when TableListInGame is in)
            SceneManager.SceneTable["scene_blackjack_portrait"] = typeof(CodeLib.Controller.Games.BlackJack.DWBlackJackApplication);
            SceneManager.SceneTable["scene_lobby_tournament"] = typeof(CodeLib.Controller.DWTournamentLobbyController);
        }

        // What the main menu (not part of this code) does before it opens the lobby: the user and the chosen game.
        public static void Open(int gameId, string user)
        {
            DWGlobal.Instance.LobbyGameId = gameId;
            DWGlobal.Instance.UserId = DWGlobal.Instance.LoginId = user;
            DWGlobal.Instance.Cookie = "session-" + user;
        }
    }
}
