// Own collections: compares two items of an object array (see SorterObjectArray).
namespace CodeLib.Base.Collections
{
    public interface IComparer
    {
        int Compare(object x, object y);
    }
}
