// Own extension methods on RectTransform: cast, size and pivot position.
using UnityEngine;

public static class RectTransformExtensions
{
    public static RectTransform AsRectTransform(this Component component)
    {
        return component ? component.transform as RectTransform : null;
    }

    public static RectTransform AsRectTransform(this GameObject gameObject)
    {
        return gameObject ? gameObject.transform as RectTransform : null;
    }

    public static Vector2 GetSize(this RectTransform transform)
    {
        return transform.rect.size;
    }

    public static float GetWidth(this RectTransform transform)
    {
        return transform.rect.width;
    }

    // Resizes around the pivot, which stays where it is.
    public static void SetSize(this RectTransform transform, Vector2 size)
    {
        Vector2 delta = size - transform.rect.size;
        transform.offsetMin -= new Vector2(delta.x * transform.pivot.x, delta.y * transform.pivot.y);
        transform.offsetMax += new Vector2(delta.x * (1f - transform.pivot.x), delta.y * (1f - transform.pivot.y));
    }

    public static void SetWidth(this RectTransform transform, float width)
    {
        SetSize(transform, new Vector2(width, transform.rect.height));
    }

    public static void SetHeight(this RectTransform transform, float height)
    {
        SetSize(transform, new Vector2(transform.rect.width, height));
    }

    public static void SetPositionOfPivot(this RectTransform transform, Vector2 position)
    {
        transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
    }
}
