/*
 * Holds the NiuNiu table's shared assets, a chip prefab and two sprite lists, all read by name
 * from the transform's ViewSerializableContainer. It also maps hand-type strings to the matching
 * hand sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using Frameworks.MVC;
using CodeLib;

namespace Valvanix.Controller.Games.NiuNiu.View
{
    public class NiuNiuResources : UnityTransform
    {
        public NiuNiuGameView View;

        public Transform chipPrefab;
        public List<Sprite> sprHandTypes;
        public List<Sprite> spriteSignalList;

        public NiuNiuResources(NiuNiuGameView view, Transform transform) : base(transform)
        {
            View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var sc = transform.GetComponent<ViewSerializableContainer>();
            chipPrefab = sc.GetItemComponent<Transform>("chipPrefab");
            // Order in the container's "handTypes" entry decides which sprite each hand type gets.
            sprHandTypes = new List<Sprite>(sc.GetItems<Sprite>("handTypes"));
            spriteSignalList = new List<Sprite>(sc.GetItems<Sprite>("spriteSignalList"));
        }

        #region HandTypes

        /// <summary>
        /// "BULL_1" to "BULL_9" select indexes 1 to 9 and "BULL_BULL" index 10, so the list needs
        /// at least eleven sprites; any other string, null included, falls back to index 0. For
        /// example, "BULL_7" returns sprHandTypes[7].
        /// </summary>
        public Sprite GetHandTypeSprite(string handType)
        {
            switch(handType)
            {
                case "BULL_1":
                    return sprHandTypes[1];
                case "BULL_2":
                    return sprHandTypes[2];
                case "BULL_3":
                    return sprHandTypes[3];
                case "BULL_4":
                    return sprHandTypes[4];
                case "BULL_5":
                    return sprHandTypes[5];
                case "BULL_6":
                    return sprHandTypes[6];
                case "BULL_7":
                    return sprHandTypes[7];
                case "BULL_8":
                    return sprHandTypes[8];
                case "BULL_9":
                    return sprHandTypes[9];
                case "BULL_BULL":
                    return sprHandTypes[10];
                default:
                    return sprHandTypes[0];
            }
        }

        #endregion
    }
}
