using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using DG.Tweening;

/// <summary>
/// Deals hits along a swept line or inside a circle, hitting each enemy collider at most once until
/// ClearEnemyList is called.
/// </summary>
public class DrawLines : MonoBehaviour
{
  [SerializeField]
  // Layer mask for player
  private LayerMask playerMask;
  // Store our playerMove script
  private MovePlayer playerMove;
  // Store our controller
  private ConnectControllers controller;
  // Store our circle collider
  private CircleCollider2D lightningDetectPoint;

  // How far they fly back
  [SerializeField]
  private float hitstunDistance = 11f;
  // Hit stop
  [SerializeField]
  private float hitStop = 0.1f;
  // Timer for hitstun
  [SerializeField]
  private float hitstunTimer = 1.0f;
  // Damage value
  [SerializeField]
  private int damageValue = 10;
  // Distance values
  [SerializeField]
  private float distanceMultiplier = 1.2f;
  // Overlap radius
  [SerializeField]
  private float overlapRadius = 1.0f;
  
  // Hit Player Action
  public static event Action<int> PlayerAttackLanded;

  // List of all enemy colliders that have been hit
  private List<Collider2D> enemyCollsHit = new List<Collider2D>();

  // Start
  void Start()
  {
    playerMove = GetComponentInParent<MovePlayer>();
    // The parent MovePlayer must have built its controller before this Start runs, or the reported
    // player number fails later.
    controller = playerMove.controller;
  }

  // Clear the enemy coll storage list
  public void ClearEnemyList()
  {
    // Call between attacks so that targets already struck can be hit again.
    enemyCollsHit.Clear();
  }

  // Cast for detection
  public void CastForDamage(Vector3 previous, MovePlayer.Team team)
  {
    // Cast for all colliders on the player layer between locations
    RaycastHit2D[] hitObjects = Physics2D.LinecastAll(previous, previous + (transform.position - previous) * distanceMultiplier,
      playerMask);

    // Loop all hitColliders and check their tag
    for (int i = 0; i < hitObjects.Length; i++)
    {
      // Check for hit and make sure ignore object does register
      if (hitObjects[i].collider != null && hitObjects[i].collider.gameObject.CompareTag("Player") &&
        hitObjects[i].collider.gameObject.GetComponent<MovePlayer>().myTeam != team)
      {
        // A collider is damaged only once per attack, however many frames the cast keeps touching
        // it.
        if (!enemyCollsHit.Contains(hitObjects[i].collider))
        {
          enemyCollsHit.Add(hitObjects[i].collider);
          DamagePlayer(hitObjects[i].collider);
        }
      }
    }
  }

  // For Circle Overlap
  public void OverlapForDamage(MovePlayer.Team team)
  {
    // Overlap circle check
    Collider2D[] hitObjects = Physics2D.OverlapCircleAll(transform.position, overlapRadius, playerMask);

    // Same filtering as CastForDamage: only objects tagged Player on another team, hit once each.
    foreach (Collider2D collision in hitObjects)
    {
      if (collision.gameObject.CompareTag("Player") && collision.gameObject.GetComponent<MovePlayer>().myTeam != team)
      {
        if (!enemyCollsHit.Contains(collision))
        {
          enemyCollsHit.Add(collision);
          DamagePlayer(collision);
        }
      }
    }  
  }

  
  // Damaging Players
  private void DamagePlayer(Collider2D collision)
  {
    // Get the player health script
    PlayerHealth playerHealth = collision.gameObject.GetComponentInChildren<PlayerHealth>();

    // Get our ice managers
    IceBlockManager iceManager = playerHealth.IceManagerScript;
    
    // Check if player is in ice armor, so they dont get damaged and remove armor
    if (iceManager.IceBlocksCreated.Count > 0)
    {
      // Play a hitStop
      playerMove.DoHitStop(0.1f);
      // Turn armor off
      iceManager.ArmorOff(1);
    }
    // Make sure player is not invincible
    else if (!playerHealth.PlayerIsInvincible)
    {
      // Get their knock back script
      PlayerKnockBack knockScript = collision.gameObject.GetComponentInParent<PlayerKnockBack>();

      // Check which side the target is on
      bool isOnLeft = false;
      // isOnLeft is true when the target is left of the hitbox, and is passed on as the knockback
      // side.
      if (collision.transform.position.x < transform.position.x)
      {
        isOnLeft = true;
      }
      else
      {
        isOnLeft = false;
      }

      // Do hit stun
      knockScript.DoHitStun(hitstunTimer, hitstunDistance, isOnLeft, damageValue, playerMove, hitStop);
      // Check if player is parrying
      if (playerHealth.PlayerIsParrying)
      {
        // A parried hit adds a longer 0.2 s stop to the attacker on top of the hit itself.
        playerMove.DoHitStop(0.2f);
      }

      // Trigger hit action
      // Check for null
      if (PlayerAttackLanded != null)
      {
        // Send player number
        PlayerAttackLanded(controller.playerNum);
      }
    }
  }

}
