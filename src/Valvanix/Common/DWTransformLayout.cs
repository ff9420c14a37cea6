// Own code: places a fixed list of items (its children) by a named layout, e.g. the seats for a table size.
using System.Collections.Generic;
using UnityEngine;

namespace Valvanix.Common
{
    public class DWTransformLayout : MonoBehaviour
    {
        private Transform[] items;

        // Layout name -> local position of each item, as the scene sets them up.
        public readonly Dictionary<string, Vector3[]> Layouts = new Dictionary<string, Vector3[]>();

        public string CurrentLayout { get; private set; }

        public Transform[] Items
        {
            get
            {
                if (items == null)
                {
                    items = new Transform[transform.childCount];
                    for (int i = 0; i < items.Length; i++) items[i] = transform.GetChild(i);
                }
                return items;
            }
        }

        public void ApplyLayout(string layout)
        {
            CurrentLayout = layout;
            Vector3[] positions;
            if (!Layouts.TryGetValue(layout, out positions)) return;
            for (int i = 0; i < Items.Length && i < positions.Length; i++) Items[i].localPosition = positions[i];
        }
    }
}
