// Own collections: sorts an object array in place with an IComparer (stable insertion sort).
namespace CodeLib.Base.Collections
{
    public static class SorterObjectArray
    {
        public static void Sort(object[] items, IComparer comparer)
        {
            if (items == null || comparer == null)
                return;

            for (int i = 1; i < items.Length; i++)
            {
                object item = items[i];
                int j = i - 1;
                while (j >= 0 && comparer.Compare(items[j], item) > 0)
                {
                    items[j + 1] = items[j];
                    j--;
                }
                items[j + 1] = item;
            }
        }
    }
}
