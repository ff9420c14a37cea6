/*
 * Holds the table's sprites, read from the ViewSerializableContainer on its transform: a default
 * avatar, two avatar backgrounds and a list of connection-signal sprites. RoomView.SetPing indexes
 * spriteSignalList by latency band, so that list needs at least four entries.
 */
using Frameworks.MVC;
using UnityEngine;

namespace Valvanix.Controller.Games.QQSpirit.View
{
    public class QQSpiritResources : CodeLib.UnityTransform
    {
        public QQSpiritGameView View;

        public Sprite spriteDefaultAvatar;

        public Sprite spriteMeAvatarBackground;
        public Sprite spriteNormalAvatarBackground;

        public Sprite[] spriteSignalList;

        public QQSpiritResources(QQSpiritGameView view, Transform transform) : base(transform)
        {
            this.View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            ViewSerializableContainer container = transform.GetComponent<ViewSerializableContainer>();

            spriteDefaultAvatar = container.GetItem<Sprite>("spriteDefaultAvatar");
            spriteMeAvatarBackground = container.GetItem<Sprite>("spriteMeAvatarBackground");
            spriteNormalAvatarBackground = container.GetItem<Sprite>("spriteNormalAvatarBackground");
            spriteSignalList = container.GetItems<Sprite>("spriteSignalList");
        }
    }
}
