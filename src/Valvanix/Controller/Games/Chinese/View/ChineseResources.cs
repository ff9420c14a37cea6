/*
 * Holds the sprites the game screen needs, read in InitTrans from named entries of the
 * ViewSerializableContainer on its transform: a default avatar, two avatar backgrounds and a list
 * of signal sprites.
 */
using CodeLib;
using Valvanix.Common;
using Frameworks.MVC;
using UnityEngine;

namespace Valvanix.Controller.Games.Chinese.View
{
    public class ChineseResources : UnityTransform
    {
        public ChineseGameView View;

        public Sprite spriteDefaultAvatar;
        public Sprite spriteMeAvatarBackground;
        public Sprite spriteNormalAvatarBackground;
        //signal
        public Sprite[] spriteSignalList;

        public ChineseResources(ChineseGameView view, Transform transform) : base(transform)
        {
            View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            var rootSerializableView = transform.GetComponent<ViewSerializableContainer>();
            //Sprite
            spriteDefaultAvatar = rootSerializableView.GetItem<Sprite>("spriteDefaultAvatar");
            spriteMeAvatarBackground = rootSerializableView.GetItem<Sprite>("spriteMeAvatarBackground");
            spriteNormalAvatarBackground = rootSerializableView.GetItem<Sprite>("spriteNormalAvatarBackground");
            // Loaded as an array whose length and order come from the container entry.
            spriteSignalList = rootSerializableView.GetItems<Sprite>("spriteSignalList");

        }
    }
}
