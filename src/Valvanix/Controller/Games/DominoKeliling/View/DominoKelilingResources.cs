/*
 * Holds the sprites the domino view uses: the default avatar, two avatar backgrounds, and the
 * signal-strength icons. All of them are loaded by key from the transform's
 * ViewSerializableContainer in InitTrans.
 */
using CodeLib;
using Valvanix.Controller.Games.DominoKeliling.Controller;
using Valvanix.Controller.Games.DominoKeliling.Network;
using Frameworks.MVC;
using UnityEngine;

namespace Valvanix.Controller.Games.DominoKeliling.View
{
    public class DominoKelilingResources : UnityTransform
    {
        public DominoKelilingGameView View;

        public Sprite spriteDefaultAvatar;
        public Sprite spriteMeAvatarBackground;
        public Sprite spriteNormalAvatarBackground;
        /// <summary>
        /// DominoKelilingRoomView.SetPing indexes this array from 0 to 3, so it needs at least four
        /// sprites, with index 0 used for the lowest ping.
        /// </summary>
        public Sprite[] spriteSignalList;

        public DominoKelilingResources(DominoKelilingGameView view, Transform transform) : base(transform)
        {
            View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var container = transform.GetComponent<Frameworks.MVC.ViewSerializableContainer>();

            spriteDefaultAvatar = container.GetItem<Sprite>("spriteDefaultAvatar");
            spriteMeAvatarBackground = container.GetItem<Sprite>("spriteMeAvatarBackground");
            spriteNormalAvatarBackground = container.GetItem<Sprite>("spriteNormalAvatarBackground");
            spriteSignalList = container.GetItems<Sprite>("spriteSignalList");
        }
    }
}
