/*
 * A coroutine that pulses the object's x and y scale up to maxScale and then back down to 1. It
 * eases a little each frame and snaps to the exact end value once the scale is within scaleMargin,
 * leaving z unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimateCountdown : MonoBehaviour
{
    [SerializeField]
    private float maxScale = 2f;
    [SerializeField]
    private float scaleMargin = .1f;
    [SerializeField]
    private float effectTime = .5f;

    public IEnumerator AnimateCountdownText()
    {
        Vector3 newScale = transform.localScale;
        // Each frame closes the fraction effectTime of the remaining gap, so effectTime must be
        // above zero. For example, from 1 with maxScale 2 and effectTime .5 the scale goes 1.5,
        // 1.75, 1.875, 1.9375, which passes 1.9 and ends the loop.
        while (transform.localScale.x < maxScale - scaleMargin || transform.localScale.y < maxScale - scaleMargin)
        {
            newScale.x = Mathf.Lerp(transform.localScale.x, maxScale, effectTime);
            newScale.y = Mathf.Lerp(transform.localScale.y, maxScale, effectTime);

            transform.localScale = newScale;
            yield return null;
        }

        newScale.x = maxScale;
        newScale.y = maxScale;
        transform.localScale = newScale;

        while (transform.localScale.x > 1 + scaleMargin || transform.localScale.y > 1 + scaleMargin)
        {
            newScale.x = Mathf.Lerp(transform.localScale.x, 1, effectTime);
            newScale.y = Mathf.Lerp(transform.localScale.y, 1, effectTime);

            transform.localScale = newScale;
            yield return null;
        }
        newScale.x = 1;
        newScale.y = 1;
        transform.localScale = newScale;
    }
}
