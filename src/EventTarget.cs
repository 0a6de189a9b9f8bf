/*
 * A breakable target that picks a random sprite at start. It breaks when touched, through a
 * collision or a trigger, by a fish allowed to break targets or by a player hitbox. Breaking hides
 * it, leaves particles for 1.1 seconds, plays one numbered break sound and raises targetBroken
 * with the responsible player before the object is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The event levels' target: like Target, but breaking it reports the player who broke it.
/// </summary>
public class EventTarget : MonoBehaviour
{
    public static event Action<MovePlayer> targetBroken;

    /// <summary>
    /// Layer indices set in the inspector and compared with the touching object's layer.
    /// </summary>
    [SerializeField] int fishLayer;
    [SerializeField] int playerHitboxLayer;
    [SerializeField] List<Sprite> targetSprites;
    [SerializeField] GameObject particlePrefab;
    AudioManager audioManager;
    [SerializeField][Tooltip("How many target break sounds are there?")] int targetBreakSoundCount = 2;
    [SerializeField][Tooltip("How long should the hit stop the attacker?")] float hitStop = 0.1f;

    [HideInInspector]
    public bool fishCanBreak = true;
    [HideInInspector]
    public bool playerCanBreak = true;

    void Start()
    {
        audioManager = AudioManager.instance;
        GetComponent<SpriteRenderer>().sprite = targetSprites[UnityEngine.Random.Range(0, targetSprites.Count)];
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.layer == fishLayer && fishCanBreak && collision.gameObject.GetComponent<iFish>().CanDestroyTargets)
        {
            DestroyTarget(collision.gameObject.GetComponent<iFish>().PlayerThatThrewFish);
        }
        else if (collision.gameObject.layer == playerHitboxLayer && playerCanBreak)
        {
            DestroyTarget(collision.gameObject.GetComponentInParent<MovePlayer>());
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == fishLayer && fishCanBreak && collision.GetComponent<iFish>().CanDestroyTargets)
        {
            DestroyTarget(collision.GetComponent<iFish>().PlayerThatThrewFish);
        }
        else if (collision.gameObject.layer == playerHitboxLayer && playerCanBreak)
        {
            MovePlayer player = collision.gameObject.GetComponentInParent<MovePlayer>();
            // Only the trigger path freezes the player briefly; a hitbox collision breaks the
            // target without hit stop.
            player.DoHitStop(hitStop);
            DestroyTarget(player);
        }
    }

    public void DestroyTarget(MovePlayer playerWhoBroke)
    {
        // Integer Range excludes the maximum, so with the default count of 2 the sound is
        // TargetBreak0 or TargetBreak1.
        int rand = UnityEngine.Random.Range(0, targetBreakSoundCount);
        // Hiding the sprite and disabling the collider right away stops further hits before
        // Destroy removes the object at frame end.
        GetComponent<SpriteRenderer>().enabled = false;
        GetComponent<Collider2D>().enabled = false;
        Destroy(Instantiate(particlePrefab, transform.position, transform.rotation), 1.1f);
        audioManager.PlaySound("TargetBreak" + rand);
        targetBroken?.Invoke(playerWhoBroke);
        Destroy(gameObject);
    }
}
