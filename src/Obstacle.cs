/*
 * Obstacle whose sprite, collider and child objects appear and vanish with its challenge events.
 * With an activation challenge it starts hidden, and the activation result then shows or hides it.
 * On deactivation it slides away through MoveObstacle when shouldMove is set, and otherwise hides.
 * A missing SpriteRenderer or Collider2D is skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Obstacle : ChallengeListener
{
    [SerializeField]
    bool shouldMove;
    [SerializeField]
    Vector3 movementDirection;
    [SerializeField]
    float movementDistance;
    [SerializeField]
    float movementTime;

    bool isMoving = false;

    SpriteRenderer spriteRenderer;
    Collider2D collider;
    /// <summary>
    /// Filled once in Start from the children present then; they are shown and hidden together.
    /// </summary>
    List<GameObject> children = new List<GameObject>();
    Vector3 normalizedMovementDirection;
    ParticleSystem dustParticles;

    // Start is called before the first frame update
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        collider = GetComponent<Collider2D>();
        dustParticles = GetComponent<ParticleSystem>();
        normalizedMovementDirection = movementDirection.normalized;
        for (int i = 0; i < transform.childCount; i++)
        {
            children.Add(transform.GetChild(i).gameObject);
        }
        if (activationChallenge != null)
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.enabled = false;
            }
            if (collider != null)
            {
                collider.enabled = false;
            }
            foreach (GameObject child in children)
            {
                child.SetActive(false);
            }
        }
    }

    protected override void HandleActivationEvent(bool result)
    {
        if (spriteRenderer != null)
        {
            spriteRenderer.enabled = result;
        }
        if (collider != null)
        {
            collider.enabled = result;
        }
        foreach (GameObject child in children)
        {
            child.SetActive(result);
        }
    }

    protected override void HandleDeactivationEvent(bool result)
    {
        // isMoving is never set back to false, so only the first deactivation moves the obstacle
        // and later ones take the hiding branch.
        if (shouldMove && !isMoving)
        {
            StartCoroutine(MoveObstacle());
        }
        else
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.enabled = false;
            }
            if (collider != null)
            {
                collider.enabled = false;
            }
            foreach (GameObject child in children)
            {
                child.SetActive(false);
            }
        }
    }

    IEnumerator MoveObstacle()
    {
        isMoving = true;
        float elapsedTime = 0;
        // Example: movementDirection (2,0,0) normalises to (1,0,0), so with distance 4 the target
        // is 4 units along x.
        Vector3 newPosition = transform.position + (normalizedMovementDirection * movementDistance);
        Vector3 startingPosition = transform.position;
        dustParticles.Play();
        while (transform.position != newPosition)
        {
            // Lerp clamps its fraction to 1, so once elapsedTime reaches movementTime the position
            // equals the target and the loop ends; with a time of 2 it sits halfway at elapsed 1.
            // The fraction uses elapsedTime before it grows, so the first frame stays at the
            // start.
            transform.position = Vector3.Lerp(startingPosition, newPosition, elapsedTime / movementTime);
            Debug.Log(elapsedTime / movementTime);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        dustParticles.Stop();
    }
}
