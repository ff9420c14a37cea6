/*
 * Holds the sprites the game view draws from, bound by key in InitTrans from the
 * ViewSerializableContainer on its transform: a default avatar, two avatar backgrounds and a list
 * of signal sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using Valvanix.Controller.Games.Ceme.Controller;
using com.kleberswf.lib.core;
using Frameworks.MVC;
using CodeLib;
using Valvanix.Controller.Games.Ceme.View;

namespace Valvanix.Controller.Games.Ceme.View
{
    public class CemeResources : UnityTransform
    {
        public CemeGameView View;

        public Sprite spriteDefaultAvatar;
        public Sprite spriteMeAvatarBackground;
        public Sprite spriteNormalAvatarBackground;
        public Sprite[] spriteSignalList;

        public CemeResources(CemeGameView view, Transform transform)  : base(transform)
        {
            this.View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            var serializableContainer = transform.GetComponent<ViewSerializableContainer>();

            spriteDefaultAvatar = serializableContainer.GetItem<Sprite>("spriteDefaultAvatar");
            spriteMeAvatarBackground = serializableContainer.GetItem<Sprite>("spriteMeAvatarBackground");
            spriteNormalAvatarBackground = serializableContainer.GetItem<Sprite>("spriteNormalAvatarBackground");
            // GetItems reads the whole keyed list. CemeRoomView.SetPing indexes it from 0 to 3 by
            // rising ping, so it needs at least four sprites in that order.
            spriteSignalList = serializableContainer.GetItems<Sprite>("spriteSignalList");
        }
    }
}
