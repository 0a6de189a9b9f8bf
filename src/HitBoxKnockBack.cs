using UnityEngine;
using System;

/// <summary>
/// Hitbox trigger on a swing: damages rival players, pushes bombs, breaks destructibles and knocks
/// back puffer fish.
/// </summary>
public class HitBoxKnockBack : MonoBehaviour
{
  // Assign the state of the damage being dealt
  private enum damageState { hitstun, knockback, launcher, freeze };

  // Animator and rigidbody
  private Animator playerAnim;
  private Rigidbody2D playerRB;
  // Our player's MovePlayer
  private MovePlayer playerMove;
  private PlayerKnockBack playerKnock;
  // TimeManager
  private TimeManager timeManager;
  // Storage for knocback state
  [SerializeField]
  private damageState _damagetype;

  // Particle system to show hit
  [SerializeField]
  private ParticleSystem particleSystem;
  // Face direction
  private bool isOnLeft;
  // Controller
  private ConnectControllers controller;
  // Audio manager
  private AudioManager audioManager;
  // Sound names
  [SerializeField]
  private string fishSwingSound = "SwingWithFish";
  [SerializeField]
  private string fishBombHit = "HitBomb";

  // How long the target is "stunned" for
  [SerializeField]
  private float hitStunTimer = 0.2f;
  // Knockback timer
  [SerializeField]
  private float knockbackTimer = 1.0f;
  // How far the target is "pushed"
  [SerializeField]
  private float hitStunDistance = 1f;
  // How far the target is "pushed"
  [SerializeField]
  private float knockbackDistance = 11f;
  // How long the movement freezes for
  [SerializeField]
  private float hitStop = 0.1f;
  [SerializeField]
  private float bombHitStop = 0.1f;
  // Damage value
  [SerializeField]
  private int damageValue = 10;
  // Bomb Hit speed
  [SerializeField]
  private float bombHitSpeed = 4f;
  // Update when hit landed
  public static event Action<int> PlayerAttackLanded;

  // Check if scene has a timeManager
  private bool sceneHasTimeManager()
  {
    // A missing TimeController tag makes the lookup throw, which is caught and treated as no time
    // manager.
    try
    {
      timeManager = GameObject.FindGameObjectWithTag("TimeController").GetComponent<TimeManager>();
    }
    catch (NullReferenceException)
    {
    }

    // Also false when the tagged object has no TimeManager.
    if (timeManager == null) { return false; }

    return true;
  }

  // Awake
  void Awake()
  {
    // Store our audio manager
    audioManager = AudioManager.instance;
    // Get our move player
    playerMove = GetComponentInParent<MovePlayer>();
    // Get our controller
    controller = playerMove.controller;
    // Get our rigidboody
    playerRB = GetComponentInParent<Rigidbody2D>();
    // Set anim to animator
    playerAnim = GetComponentInParent<Animator>();
  }

  // On Enable, play a swing sound
  void OnEnable()
  {
    // Play swing sound
    audioManager.PlaySound(fishSwingSound);
  }

  // When we hit the player
  void OnTriggerEnter2D(Collider2D collision)
  {
    // Hit detection
    // Deal damage
    if (collision.gameObject.CompareTag("Player") && GetComponentInParent<MovePlayer>().myTeam != collision.GetComponent<MovePlayer>().myTeam)
    {
      // The target's own MovePlayer is read from the hit collider, so a Player-tagged collider
      // must carry MovePlayer itself.
      DamagePlayer(collision);
    }

    // Blow up bomb, move it along with hitstop
    if (collision.gameObject.CompareTag("Boulder") && !collision.gameObject.GetComponentInChildren<BombEndGame>().isCooldown)
    {
      // Get our direction
      float direction = Mathf.Sign((collision.gameObject.transform.position - transform.parent.position).x);
      // Move bomb
      collision.gameObject.GetComponentInChildren<BombEndGame>().BombMoveInDirection(bombHitSpeed, direction, playerMove);
      // Start hit stop
      playerMove.DoHitStop(bombHitStop);
      // Play effects
      particleSystem.Play();
      // Play sound
      audioManager.PlaySound(fishBombHit);
    }

    // Blow up destrcutable 
    if (collision.gameObject.CompareTag("Destructible"))
    {
      // Remove destructible
      Destroy(collision.gameObject);
      // Play hitstop
      playerMove.DoHitStop(hitStop);
      // Play effects
      particleSystem.Play();
      // Play sound
      audioManager.PlaySound(fishBombHit);
    }

    // knockaback player
    if (collision.gameObject.CompareTag("PufferFish"))
    {
      // Check if we are on the left
      if (collision.transform.position.x < transform.position.x)
      {
        // isOnLeft is a field, so it keeps the last value between hits.
        isOnLeft = true;
      }
      else
      {
        isOnLeft = false;
      }

      // Get Pufferfish script, apply knockback
      collision.gameObject.GetComponentInChildren<PufferFish>().DoKnockBack(knockbackTimer, knockbackDistance, isOnLeft,
        damageValue, playerMove, hitStop);

      // Do hit stop
      playerMove.DoHitStop(bombHitStop);

      particleSystem.Play();

      // Play sound
      audioManager.PlaySound(fishBombHit);
    }
  }

  // Damaging Players
  public void DamagePlayer(Collider2D collision)
  {
    // Get the player health script
    PlayerHealth playerHealth = collision.gameObject.GetComponentInChildren<PlayerHealth>();

    // Get our ice managers
    IceBlockManager iceManager = playerHealth.IceManagerScript;
    
    // Check if player is in ice armor, so they dont get damaged and remove armor
    if (iceManager.IceBlocksCreated.Count > 0)
    {
      // Play a hitStop
      playerMove.DoHitStop(bombHitStop);
      // Turn armor off
      iceManager.ArmorOff(1);
    }
    // Make sure player is not invincible
    else if(!playerHealth.PlayerIsInvincible)
    {
      // Get their knock back script
      playerKnock = collision.gameObject.GetComponentInParent<PlayerKnockBack>();

      // Check which side the target is on
      if (collision.transform.position.x < transform.position.x)
      {
        // True when the target is left of the hitbox; passed to knockback to pick the push side.
        isOnLeft = true;
      }
      else
      {
        isOnLeft = false;
      }

      // The damage type chosen in the Inspector picks the reaction; launcher and freeze apply no
      // knockback.
      switch (_damagetype)
      {
        // HitStun
        case damageState.hitstun:
          playerKnock.DoHitStun(hitStunTimer, hitStunDistance, isOnLeft, damageValue, playerMove, hitStop);
          break;

        // Knock Back
        case damageState.knockback:
          playerKnock.DoKnockBack(knockbackTimer, knockbackDistance, isOnLeft, damageValue, playerMove, hitStop);
          break;

        // Launcher
        case damageState.launcher:
          // Launcher and freeze still fall through to the parry stop, particles and the hit event.
          break;

        // Hit freezing
        case damageState.freeze:
          break;

        default:
          break;
      }

      // Check if player is parrying
      if (playerHealth.PlayerIsParrying)
      {
        Debug.Log("hitStop someone parrying");
        // A parried hit freezes the attacker for 0.2 s on top of the normal stop.
        playerMove.DoHitStop(0.2f);
      }

      particleSystem.Play();

      // Trigger hit action
      // Check for null
      if (PlayerAttackLanded != null)
      {
        // Send player number
        PlayerAttackLanded(controller.playerNum);
      }
    }
  }

} // End Class
