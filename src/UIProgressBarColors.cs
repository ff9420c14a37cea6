// Own code: colours a timer bar by its progress: full green, half yellow, empty red (the bar is the child Image).
using UnityEngine;
using UnityEngine.UI;

public class UIProgressBarColors : MonoBehaviour
{
    private float progress = 1f;

    public float Progress
    {
        get { return progress; }
        set
        {
            progress = Mathf.Clamp01(value);
            Image bar = GetComponentInChildren<Image>(true);
            bar.fillAmount = progress;
            bar.color = progress > 0.5f
                ? Color.Lerp(Color.yellow, Color.green, (progress - 0.5f) * 2f)
                : Color.Lerp(Color.red, Color.yellow, progress * 2f);
        }
    }
}
