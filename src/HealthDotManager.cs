/*
 * Mirrors the public healthAmount onto three HUD dots every frame. Once health drops to 0 or
 * leaves the 1 to 3 range, it waits secondsToRespawn and puts the player back at spawnPoint with
 * full health. The player's sprite then blinks, and PlayerIsInvincible stays true until the
 * blinking ends. The playerIsRespawning flag keeps the per-frame check from starting a second
 * respawn during the wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HealthDotManager : MonoBehaviour
{
    [SerializeField] private GetFishAtPond getFishScript;
    [SerializeField] private int secondsToRespawn = 2;
    [SerializeField] private Image[] healthDots;
    [SerializeField] private ParticleSystem respawnParticles;
    [SerializeField] private SpriteRenderer playerSprite;
    [SerializeField] private int numOfBlinks = 20;

    [HideInInspector]
    public Transform spawnPoint;
    private KeepPlayerOnScreen keepScreenScript;
    private BoxCollider2D myCollider;
    private bool playerIsRespawning;
    public int healthAmount = 3;
    /// <summary>
    /// Grey at about 40% alpha, so a blink dims the sprite rather than hiding it.
    /// </summary>
    private Color invisible = new Color32(100, 100, 100, 100);
    private bool playerIsInvincible_UseProperty;
    public bool PlayerIsInvincible
    {
        get
        {
            return playerIsInvincible_UseProperty;
        }
        set
        {
            playerIsInvincible_UseProperty = value;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        myCollider = GetComponentInParent<BoxCollider2D>();
        keepScreenScript = GetComponentInParent<KeepPlayerOnScreen>();
    }

    // Update is called once per frame
    void Update()
    {
        ChangeDotsBasedOnHealth();
    }

    private void ChangeDotsBasedOnHealth()
    {
        // healthDots needs at least three entries, and index 0 is the last dot to go. Case 0 only
        // hides dot 0 because the lower cases have already hidden dots 1 and 2.
        switch (healthAmount)
        {
            case 3:
                healthDots[2].gameObject.SetActive(true);
                healthDots[1].gameObject.SetActive(true);
                healthDots[0].gameObject.SetActive(true);
                break;
            case 2:
                healthDots[2].gameObject.SetActive(false);
                healthDots[1].gameObject.SetActive(true);
                healthDots[0].gameObject.SetActive(true);
                break;
            case 1:
                healthDots[2].gameObject.SetActive(false);
                healthDots[1].gameObject.SetActive(false);
                healthDots[0].gameObject.SetActive(true);
                break;
            case 0:
                healthDots[0].gameObject.SetActive(false);
                if(!playerIsRespawning)
                {
                   StartCoroutine(RespawnTime());
                }
                break;
            default:
                if(!playerIsRespawning)
                {
                   StartCoroutine(RespawnTime());
                }
                break;
        }
    }

    /// <summary>
    /// Runs once per death; secondsToRespawn is an int, so the wait is always whole seconds.
    /// </summary>
    IEnumerator RespawnTime()
    {
        playerIsRespawning = true;
        yield return new WaitForSeconds(secondsToRespawn);
        RespawnPlayer();
    }

    /// <summary>
    /// Undoes the death state: it enables the collider and KeepPlayerOnScreen, clears both fish
    /// flags and moves the player to spawnPoint, which must be set before the first respawn.
    /// </summary>
    void RespawnPlayer()
    {
        //Sets you out of the fishing area if you died while in it
        getFishScript.PlayerIsInFishingArea = false;

        //Makes your collider active again
        myCollider.enabled = true;

        //Allows movement again
        keepScreenScript.enabled = true;

        //Gives you health again
        healthAmount = 3;

        //Moves you to spawn
        GetComponentInParent<MovePlayer>().gameObject.transform.position = spawnPoint.transform.position;

        //Emits particles
        respawnParticles.Play();

        //Sets players fish is false
        GetComponentInParent<PlayerHasFishManager>().playerHasFish = false;

        // Cleared only after health is back to 3, so the next Update sees full health and does not
        // start another respawn.
        playerIsRespawning = false;

        StartCoroutine(BlinkPlayer(numOfBlinks));
    }

    public void SetPlayerInvincible()
    {
        PlayerIsInvincible = true;
    }

    public IEnumerator BlinkPlayer(int numOfBlinks) 
    {
        // With the default 20 blinks of 0.1s dim and 0.1s white, invincibility lasts about 4
        // seconds before the flag is cleared.
        PlayerIsInvincible = true;
        for (int i = 0; i < numOfBlinks; i++)
        {
            playerSprite.color = invisible;
            yield return new WaitForSeconds(0.1f);
            playerSprite.color = Color.white;
            yield return new WaitForSeconds(0.1f);
        }

        PlayerIsInvincible = false;
    }
}
