using UnityEngine;

/// <summary>
/// On the pond's trigger: tells a player's GetFishAtPond whether it stands in the fishing area.
/// </summary>
public class FishingArea : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            collision.GetComponent<GetFishAtPond>().PlayerIsInFishingArea = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            collision.GetComponent<GetFishAtPond>().PlayerIsInFishingArea = false;
        }
    }
}
