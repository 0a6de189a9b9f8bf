using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

// Falling through
public class FallThroughPlatforms : MonoBehaviour
{
  /// <summary>
  /// Lets a grounded player drop through one-way tilemap platforms by briefly ignoring collision
  /// with them.
  /// </summary>
  [SerializeField]
  private LayerMask isGround; // Ground/falling platform layer
  

  // Player Movement Script
  private string jumpDownAxisName;
  private string altJumpDownButtonName;
  private MovePlayer moveScript;

  // Ground colliders under the player, set by MovePlayer.IsOnGround
  public Collider2D[] groundObjects;

  // Store our audio manager
  private AudioManager audioManager;

  // All Platforms
  GameObject[] allGos; // all game objects
  private List<Collider2D> platforms;

  // Start
  void Start()
  {
    // Get our audio manager
    audioManager = AudioManager.instance;
    // Get our move script
    moveScript = GetComponent<MovePlayer>();
    // Find all platforms
    FindAllPlatforms();
    // Check if the player has control
    if (moveScript.controllable)
    {
      // Axis names are set only for controllable players; others never call FallThrough.
      jumpDownAxisName = moveScript.controller.verticalAxisName;
      altJumpDownButtonName = moveScript.controller.altVerticalAxisName;
    }
  }

  // Update is called once per frame
  void Update()
  {
    // Character fall through
    if (moveScript.IsOnGround && moveScript.controllable)
    {
      // Dropping is only checked while grounded, so the input cannot restart the coroutine in
      // mid-air.
      FallThrough();
    }
  }

  // Find all of the platforms
  private void FindAllPlatforms()
  {
    // Find all game objects
    allGos = FindObjectsOfType(typeof(GameObject)) as GameObject[];
    // Set our platform list
    platforms = new List<Collider2D>();

    // Any tilemap collider not tagged Floor counts as a platform for the turn-all methods.
    foreach (var go in allGos)
    {
      if (go.GetComponent<TilemapCollider2D>() != null && !go.CompareTag("Floor"))
      {
        // Each platform must hold its TilemapCollider2D, and this object must have a
        // BoxCollider2D.
        platforms.Add(go.GetComponent<TilemapCollider2D>());
      }
    }
  }

  // Falling through with collider area
  private void FallThrough()
  {
    // AltJumpDown Method
    if (moveScript.useAltJumpDown)
    {
      // Check for platforms, "Fall through" platforms
      StartCoroutine(TempTurnOffPlatforms(groundObjects));
    }
    // Key 
    else if (!moveScript.useAltJumpDown && Input.GetAxis(jumpDownAxisName) > 0)
    {
      // Start fall through coroutine 
      StartCoroutine(TempTurnOffPlatforms(groundObjects));
    }
  }

  // Turn all platforms on/off
  public void TurnOffAllPlatforms()
  {
    // Set platforms off
    foreach (Collider2D platform in platforms)
    {
      Physics2D.IgnoreCollision(platform, gameObject.GetComponent<BoxCollider2D>(), true);
    }
  }

  // Turn platforms on
  public void TurnOnAllPlatforms()
  {
    // Set platforms on
    foreach (Collider2D platform in platforms)
    {
      Physics2D.IgnoreCollision(platform, gameObject.GetComponent<BoxCollider2D>(), false);
    }
  }

  // Turn off specific platforms
  void TurnOffPlatforms(Collider2D[] toDrop)
  {
    // Set platforms off
    foreach (Collider2D platform in toDrop)
    {
      // Floor-tagged colliders are skipped so the player can never drop through solid ground.
      if (platform.gameObject.tag != "Floor")
      Physics2D.IgnoreCollision(platform, gameObject.GetComponent<BoxCollider2D>(), true);
    }
  }

  // Turn specific platforms back on
  void TurnOnPlatforms(Collider2D[] platformsToRestore)
  {
    // Set platforms on
    foreach (Collider2D platform in platformsToRestore)
    {
      // Turns collision back on for every given collider, Floor ones included, which were never
      // turned off.
      Physics2D.IgnoreCollision(platform, gameObject.GetComponent<BoxCollider2D>(), false);
    }
  }

  // A temporary way to turn off collision, we need time to get them under the platform
  IEnumerator TempTurnOffPlatforms(Collider2D[] toDrop)
  {
    // Turn off platforms
    TurnOffPlatforms(toDrop);
    // Wait
    yield return new WaitForSeconds(0.3f);
    // Turn the platforms back on
    TurnOnPlatforms(toDrop);
  }
}
