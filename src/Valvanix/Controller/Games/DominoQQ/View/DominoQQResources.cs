/*
 * Holds the avatar and signal sprites that the DominoQQ views draw from. InitTrans reads them by
 * name from the ViewSerializableContainer on this transform, so they are unset until it runs.
 */
namespace Valvanix.Controller.Games.DominoQQ.View
{
    using UnityEngine;
    using CodeLib;
    using Frameworks.MVC;

    public class DominoQQResources : UnityTransform
    {
        public DominoQQGameView View;

        public Sprite spriteDefaultAvatar;
        public Sprite spriteMeAvatarBackground;
        public Sprite spriteNormalAvatarBackground;

        /// <summary>
        /// Signal-strength icons. DominoQQRoomView.SetPing reads indices 0 to 3, so the list needs
        /// at least four entries.
        /// </summary>
        public Sprite[] spriteSignalList;

        public DominoQQResources(DominoQQGameView view, Transform transform) : base(transform)
        {
            View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var component = transform.GetComponent<ViewSerializableContainer>();
            spriteDefaultAvatar = component.GetItem<Sprite>("spriteDefaultAvatar");
            spriteMeAvatarBackground = component.GetItem<Sprite>("spriteMeAvatarBackground");
            spriteNormalAvatarBackground = component.GetItem<Sprite>("spriteNormalAvatarBackground");
            spriteSignalList = component.GetItems<Sprite>("spriteSignalList");
        }
    }
}
