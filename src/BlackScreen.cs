/*
 * Fades a SpriteRenderer on the same object from its current alpha to fully black or fully clear,
 * as coroutines that callers yield on. Progress runs on normalized time advanced by unscaled delta
 * time, so fades keep going while timeScale is zero. The renderer is fetched in Start, so a fade
 * must not begin before Start runs. Every frame writes pure black, which drops any tint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlackScreen : MonoBehaviour
{
    SpriteRenderer blackForeground;

    float fadeInTime = 0.6f, fadeOutTime = 0.6f;

    void Start()
    {
        blackForeground = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        
    }

    #region Code
    public IEnumerator FadeInAsync()
    {
        //get the starting alpha
        float alpha = blackForeground.color.a;

        float t = 0;

        // The loop stops once t reaches 1 after a frame, so the last alpha written can be just
        // short of 1.
        while (t < 1)
        {
            //get the new color
            Color newColor = new Color(0, 0, 0, Mathf.Lerp(alpha, 1, t));

            blackForeground.color = newColor;

            yield return null;

            t += Time.unscaledDeltaTime / fadeInTime;
        }
    }

    public IEnumerator FadeOutAsync()
    {
        //get the starting alpha
        float alpha = blackForeground.color.a;

        //normalized time
        float t = 0;

        // After this loop, SetCompletelyTransparent forces alpha to exactly 0, whatever t was on
        // the last frame.
        while (t <= 1f)
        {
            //get the new color
            Color newColor = new Color(0, 0, 0, Mathf.Lerp(alpha, 0, t));

            blackForeground.color = newColor;

            yield return null;

            t += Time.unscaledDeltaTime / fadeInTime;
        }

        //just to be safe
        SetCompletelyTransparent();
    }

    /// <summary>
    /// Clears alpha at once, with no fade.
    /// </summary>
    public void SetCompletelyTransparent()
    {
        Color newColor = new Color(0, 0, 0, 0);

        blackForeground.color = newColor;
    }
    #endregion
}
