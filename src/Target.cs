/*
 * A breakable target that shows a random sprite from targetSprites. Any contact, collision or
 * trigger, from an object on fishLayer (while fishCanBreak) or on playerHitboxLayer (while
 * playerCanBreak) breaks it. A trigger hit from a player hitbox also applies hit stop to that
 * player. DestroyTarget hides the target, disables its collider, leaves particles for 1.1 seconds
 * and plays one of the numbered break sounds.
 */
using System.Collections.Generic;
using UnityEngine;

public class Target : MonoBehaviour
{
    [SerializeField] int fishLayer;
    [SerializeField] int playerHitboxLayer;
    [SerializeField] List<Sprite> targetSprites;
    [SerializeField] GameObject particlePrefab;
    AudioManager audioManager;
    [SerializeField][Tooltip("How many target break sounds are there?")] int targetBreakSoundCount = 2;
    [SerializeField][Tooltip("How long should the hit stop the attacker?")] float hitStop = 0.1f;

    // Start is called before the first frame update
    void Start()
    {
        audioManager = AudioManager.instance;
        GetComponent<SpriteRenderer>().sprite = targetSprites[Random.Range(0, targetSprites.Count)];
    }
    [HideInInspector]
    public bool fishCanBreak = true;
    [HideInInspector]
    public bool playerCanBreak = true;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // The fish layer is tested first, and else-if makes one contact break the target once.
        if (collision.gameObject.layer == fishLayer && fishCanBreak)
        {
            DestroyTarget();
        }
        else if(collision.gameObject.layer == playerHitboxLayer && playerCanBreak)
        {
            DestroyTarget();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == fishLayer && fishCanBreak)
        {
            DestroyTarget();
        }
        else if (collision.gameObject.layer == playerHitboxLayer && playerCanBreak)
        {
            collision.gameObject.GetComponentInParent<MovePlayer>().DoHitStop(hitStop);
            DestroyTarget();
        }
    }

    public void DestroyTarget()
    {
        // The integer Random.Range excludes its maximum, so a count of 2 plays "TargetBreak0" or
        // "TargetBreak1".
        int rand = Random.Range(0, targetBreakSoundCount);
        // Hiding and disabling now matters because Destroy waits until the end of the frame, and
        // this keeps further contacts in that frame from breaking the target again.
        GetComponent<SpriteRenderer>().enabled = false;
        GetComponent<Collider2D>().enabled = false;
        Destroy(Instantiate(particlePrefab, transform.position, transform.rotation), 1.1f);
        audioManager.PlaySound("TargetBreak" + rand);
        Destroy(gameObject);
    }
}
