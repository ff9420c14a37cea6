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
            SceneManager.SceneTable["scene_poker_niuniu"] = typeof(CodeLib.Controller.Games.PokerNiuNiu.DWPokerNiuNiuApplication);
            SceneManager.SceneTable["scene_poker_allin"] = typeof(CodeLib.Controller.Games.PokerAllIn.DWPokerAllInApplication);
            SceneManager.SceneTable["scene_poker_tournament"] = typeof(CodeLib.Controller.Lobby.Model.DWPokerTournamentApplication);
            SceneManager.SceneTable["scene_ceme_keliling"] = typeof(CodeLib.Controller.Games.CK.CCCKApplication);
            SceneManager.SceneTable["scene_capsa"] = typeof(CodeLib.Controller.Games.Capsa.DWCapsaApplication);
            SceneManager.SceneTable["scene_ceme"] = typeof(CodeLib.Controller.Games.Ceme.CCCemeApplication);
            SceneManager.SceneTable["scene_domino_keliling"] = typeof(Valvanix.Controller.Games.DominoKeliling.Controller.DominoKelilingGameController);
            SceneManager.SceneTable["scene_ceme_keliling_new"] = typeof(Valvanix.Controller.Games.CemeKeliling.Controller.KelilingGameController);
            SceneManager.SceneTable["scene_capsa_new"] = typeof(Valvanix.Controller.Games.Capsa.Controller.CapsaGameController);
            SceneManager.SceneTable["scene_poker_razz"] = typeof(CodeLib.Controller.Games.PokerRazz.DWPokerRazzApplication);
            SceneManager.SceneTable["scene_poker_holdem"] = typeof(CodeLib.Controller.Games.PokerHoldem.DWPokerHoldemApplication);
            SceneManager.SceneTable["scene_casinowar"] = typeof(CodeLib.Controller.Games.Casinowar.CCCWApplication);
            SceneManager.SceneTable["scene_samgong"] = typeof(CodeLib.Controller.Games.Samgong.CCSGApplication);
            SceneManager.SceneTable["scene_poker_omaha"] = typeof(CodeLib.Controller.Games.PokerOmaha.DWPokerOmahaApplication);
            SceneManager.SceneTable["scene_dominoqq_new"] = typeof(Valvanix.Controller.Games.DominoQQ.Controller.DominoQQGameController);
            SceneManager.SceneTable["scene_qq_spirit"] = typeof(Valvanix.Controller.Games.QQSpirit.Controller.QQSpiritGameController);
            SceneManager.SceneTable["scene_chinese"] = typeof(Valvanix.Controller.Games.Chinese.Controller.ChineseGameController);
            SceneManager.SceneTable["scene_poker_dice"] = typeof(Valvanix.Controller.Games.PokerDice.Controller.PokerDiceGameController);
            SceneManager.SceneTable["scene_ceme_new"] = typeof(Valvanix.Controller.Games.Ceme.Controller.CemeGameController);
            SceneManager.SceneTable["scene_dominoqq"] = typeof(CodeLib.Controller.Games.DominoQQ.DWDominoQQApplication);
            SceneManager.SceneTable["scene_superten"] = typeof(CodeLib.Controller.Games.SuperTen.DWSuperTenApplication);
            SceneManager.SceneTable["scene_niuniu"] = typeof(Valvanix.Controller.Games.NiuNiu.Controller.NiuNiuGameController);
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
