/*
 * Gives a fish LifeSpan seconds of life, then flashes its sprite between a dim translucent grey
 * and full white numOfBlinks times before destroying the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FishTimer : MonoBehaviour
{

    public float LifeSpan;
    [SerializeField] private float blinkSpeed;
    [SerializeField] private int numOfBlinks;
    /// <summary>
    /// Scales blinkSpeed after each blink. For example, 0.5 s with a multiplier of 0.8 gives
    /// half-cycles of 0.5, 0.4 and 0.32 s, so values below 1 make the blinking speed up.
    /// </summary>
    [SerializeField] private float blinkMultiplier;

    private Color currentColor;
    private Color invisible;

    private SpriteRenderer renderer;

    // Start is called before the first frame update
    void Start()
    {
        renderer = GetComponent<SpriteRenderer>();
        invisible = new Color32(50, 50, 50, 50);
        currentColor = new Color32(255, 255, 255, 255);

        StartCoroutine(FishLifeSpan());
    }

    IEnumerator FishLifeSpan()
    {
        yield return new WaitForSeconds(LifeSpan);

        // The blink coroutine is started only after the full lifespan has elapsed.
        StartCoroutine(BlinkFish());
    }

    IEnumerator BlinkFish()
    {
        for (int i = 0; i < numOfBlinks; i++)
        {
            GetComponent<SpriteRenderer>().color = invisible;
            yield return new WaitForSeconds(blinkSpeed);
            GetComponent<SpriteRenderer>().color = currentColor;
            yield return new WaitForSeconds(blinkSpeed);
            // This changes the serialized field itself, so the shortened interval persists on this
            // instance.
            blinkSpeed *= blinkMultiplier;
        }

        // Destroys the object only after the last blink has finished.
        Destroy(gameObject);
    }
}
