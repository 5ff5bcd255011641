/*
 * On Start, waits waitTime seconds of real time, then fades the assigned Image from alpha 1 to 0
 * over fadeOutTime seconds and deactivates the image's GameObject. Timing is unscaled, so this
 * also runs while the game is paused. If no image is assigned, nothing happens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DisappearingImage : MonoBehaviour
{
    public Image image;

    public float waitTime;

    public float fadeOutTime = 4f;

    void Start()
    {
        StartCoroutine(FadeImage(fadeOutTime, waitTime));
    }

    IEnumerator FadeImage(float _fadeOutTime, float _waitTime = 0)
    {
        if (!image)
        {
            yield break;
        }

        yield return new WaitForSecondsRealtime(_waitTime);

        float t = 0;

        // Alpha always starts from 1, not from the image's current alpha, and the RGB channels are
        // kept.
        while (t <= 1f)
        {
            //get the new alpha value
            float newAlpha = Mathf.Lerp(1, 0, t);

            //set the new alpha color for the image
            Color newColor = image.color;
            newColor.a = newAlpha;

            image.color = newColor;

            yield return null;

            t += Time.unscaledDeltaTime / _fadeOutTime;
        }

        // The loop can end with t just under 1, so alpha is set to exactly 0 here.
        Color finalColor = image.color;
        finalColor.a = 0;

        image.color = finalColor;

        //done, deactivate this image object
        image.gameObject.SetActive(false);
    }
}
