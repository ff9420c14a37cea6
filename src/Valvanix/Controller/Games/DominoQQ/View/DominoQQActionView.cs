/*
 * Wraps the action panel's transform and reaches the game model, controller and network through
 * its parent game view. Clearing the hand and clearing the view both just deactivate the panel's
 * game object, so it stays hidden until something activates it again.
 */
#region

using UnityEngine.UI;
using UnityEngine;
using CodeLib;
using Valvanix.Controller.Games.DominoQQ.Network;

#endregion

namespace Valvanix.Controller.Games.DominoQQ.View
{
    public class DominoQQActionView : UnityTransform
    {
        public Valvanix.Controller.Games.DominoQQ.View.DominoQQGameView View;
        public Valvanix.Controller.Games.DominoQQ.Model.DominoQQGameModel Model { get { return View.Controller.Model; } }
        public Valvanix.Controller.Games.DominoQQ.Controller.DominoQQGameController Controller { get { return View.Controller; } }
        public DominoQQGameNetworkInterface Network { get { return View.Controller.Network; } }

        public DominoQQActionView(DominoQQGameView view, Transform transform) : base(transform)
        {
            View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var view = transform.GetComponent<Frameworks.MVC.ViewSerializableContainer>();
        }

        #region Common

        public void ClearHand()
        {
            gameObject.SetActive(false);
        }

        public void ClearView()
        {
            gameObject.SetActive(false);
        }

        #endregion
    }
}
