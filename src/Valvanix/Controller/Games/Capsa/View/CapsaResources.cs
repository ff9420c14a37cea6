/*
 * Holds the sprites that the Capsa views share, read by name from the view container when
 * InitTrans runs: a default avatar, two avatar backgrounds and the signal strength icons.
 */
using CodeLib;
using UnityEngine;

namespace Valvanix.Controller.Games.Capsa.View
{
    public class CapsaResources : UnityTransform
    {
        public CapsaGameView View;
        public Sprite spriteDefaultAvatar;
        public Sprite spriteMeAvatarBackground;
        public Sprite spriteNormalAvatarBackground;
        /// <summary>
        /// CapsaRoomView.SetPing indexes this from 0 to 3, so the container list needs at least
        /// four sprites, lowest ping band first.
        /// </summary>
        public Sprite[] spriteSignalList;

        public CapsaResources(CapsaGameView view, Transform transform) : base(transform)
        {
            this.View = view;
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
