// Own MVC framework: a list view; it makes a cell per item ("@createcell") and asks its controller to fill each ("@updateContent").
using System.Collections.Generic;
using UnityEngine;

namespace Frameworks.MVC
{
    public class MVCSriaScroll : MVCView
    {
        private readonly List<MVCSriaScrollItem> _items = new List<MVCSriaScrollItem>();

        // Shows count cells from the first one; the blank scene has no viewport, so every cell is shown.
        public void UpdateCellData(int count, int scrollTo = 0, bool keepPosition = true)
        {
            while (_items.Count < count)
            {
                Transform root = new GameObject("Cell" + _items.Count).transform;
                root.SetParent(transform, false);
                MVCSriaScrollItem item = new MVCSriaScrollItem(this, root);
                _items.Add(item);
                Notify(NotificationName + "@createcell", item);
            }
            for (int i = 0; i < _items.Count; i++)
            {
                MVCSriaScrollItem item = _items[i];
                item.ItemIndex = i;
                item.root.gameObject.SetActive(i < count);
                if (i < count)
                    Notify(NotificationName + "@updateContent", item, i);
            }
        }
    }
}
