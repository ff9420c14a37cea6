/*
 * Holds the sprites the poker dice view needs, read by key from the ViewSerializableContainer on
 * its own transform when InitTrans runs. The constructor keeps the game view in View, and the
 * sprite fields stay unset until InitTrans fills them.
 */
using UnityEngine;
using Frameworks.MVC;
using CodeLib;

namespace Valvanix.Controller.Games.PokerDice.View
{
    public class PokerDiceResources : UnityTransform
    {
        public PokerDiceGameView View;
        public Sprite spriteDefaultAvatar;
        public Sprite spriteMeAvatarBackground;
        public Sprite spriteNormalAvatarBackground;
        public Sprite[] spriteSignalList;

        public PokerDiceResources(PokerDiceGameView view, Transform transform) : base(transform)
        {
            this.View = view;
        }
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            // Every sprite is looked up by a string key on this container, so the keys here must
            // match the entries stored on it.
            var viewSerializable = transform.GetComponent<ViewSerializableContainer>();
            spriteDefaultAvatar = viewSerializable.GetItem<Sprite>("spriteDefaultAvatar");
            spriteMeAvatarBackground = viewSerializable.GetItem<Sprite>("spriteMeAvatarBackground");
            spriteNormalAvatarBackground = viewSerializable.GetItem<Sprite>("spriteNormalAvatarBackground");
            spriteSignalList = viewSerializable.GetItems<Sprite>("spriteSignalList");
        }
    }
}
