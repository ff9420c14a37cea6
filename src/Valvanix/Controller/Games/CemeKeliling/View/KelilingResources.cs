/*
 * Holds the sprites the table view reuses: the default avatar, the two avatar backgrounds and the
 * signal icon list. InitTrans reads them by name from the serialized container, and the fields
 * stay null until it has run.
 */
using CodeLib;
using UnityEngine;

namespace Valvanix.Controller.Games.CemeKeliling.View {
    public class KelilingResources : UnityTransform
    {
		public KelilingGameView View;

		public Sprite spriteDefaultAvatar;
		public Sprite spriteMeAvatarBackground;
        public Sprite spriteNormalAvatarBackground;
        public Sprite[] spriteSignalList;

		public KelilingResources(KelilingGameView view, Transform transform) : base(transform)
		{
			this.View = view;
		}

		public override void InitTrans(Transform transform)
		{
			base.InitTrans(transform);

			Frameworks.MVC.ViewSerializableContainer view = transform.GetComponent<Frameworks.MVC.ViewSerializableContainer>();

			this.spriteDefaultAvatar = view.GetItem<Sprite>("spriteDefaultAvatar");
			this.spriteMeAvatarBackground = view.GetItem<Sprite>("spriteMeAvatarBackground");
            this.spriteNormalAvatarBackground = view.GetItem<Sprite>("spriteNormalAvatarBackground");
            this.spriteSignalList = view.GetItems<Sprite>("spriteSignalList");
		}
	}
}
