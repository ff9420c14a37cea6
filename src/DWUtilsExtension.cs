// Own extension methods: paths under a transform, value tweens on the DOTween loop, text, and image download into a UI Image.
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Valvanix;

public static class DWUtilsExtension
{
    public static T GetComponentFromPath<T>(this Transform transform, string path)
    {
        Transform item = transform ? transform.Find(path) : null;
        return item ? item.GetComponent<T>() : default(T);
    }

    public static string UppercaseFirst(this string text)
    {
        return DWUtils.FirstCharToUpper(text);
    }

    public static Tweener Tween(this float from, float to, float duration, Ease ease = Ease.Linear, Action<float> onUpdate = null, TweenCallback onComplete = null)
    {
        return Run(duration, ease, p => onUpdate?.Invoke(from + (to - from) * p), onComplete);
    }

    public static Tweener Tween(this double from, double to, float duration, Ease ease = Ease.Linear, Action<double> onUpdate = null, TweenCallback onComplete = null)
    {
        return Run(duration, ease, p => onUpdate?.Invoke(from + (to - from) * p), onComplete);
    }

    public static Tweener Tween(this int from, int to, float duration, Ease ease = Ease.Linear, Action<int> onUpdate = null, TweenCallback onComplete = null)
    {
        return Run(duration, ease, p => onUpdate?.Invoke((int)Math.Round(from + (to - from) * (double)p)), onComplete);
    }

    public static Tweener Tween(this Vector2 from, Vector2 to, float duration, Ease ease = Ease.Linear, Action<Vector2> onUpdate = null, TweenCallback onComplete = null)
    {
        return Run(duration, ease, p => onUpdate?.Invoke(from + (to - from) * p), onComplete);
    }

    // Drives a progress 0..1 on the tween loop; each value goes to apply, the end to onComplete.
    private static Tweener Run(float duration, Ease ease, Action<float> apply, TweenCallback onComplete)
    {
        float progress = 0f;
        return DOTween.To(() => progress, p => { progress = p; apply(p); }, 1f, duration)
            .SetEase(ease)
            .OnComplete(() => onComplete?.Invoke());
    }

    // Shows the default sprite, then the downloaded image once it arrives.
    public static void LoadImageWWW(this MonoBehaviour behaviour, string url, Image image, Sprite defaultSprite)
    {
        if (image)
            image.sprite = defaultSprite;
        if (behaviour && !string.IsNullOrEmpty(url))
            behaviour.StartCoroutine(LoadImage(url, image));
    }

    private static IEnumerator LoadImage(string url, Image image)
    {
        WWW www = new WWW(url);
        yield return www;
        Texture2D texture = www.texture;
        if (image && string.IsNullOrEmpty(www.error) && texture)
            image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
