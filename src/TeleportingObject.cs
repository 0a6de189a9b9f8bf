/*
 * Makes an object hop between the listed positions while it is active. Move blinks the sprite
 * eight times, picks a random position different from the current one, teleports with particles at
 * the exit and the entrance, then waits. Without an activation challenge the object starts moving
 * in Start. Activation restarts the cycle, while deactivation lets the running cycle finish its
 * current hop and then disables the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeleportingObject : ChallengeListener
{
    [SerializeField] List<Transform> objectPositions;
    [SerializeField] [Tooltip("How long should the object stay in one place?\nTime in seconds.")] float moveTimer = 20;
    [SerializeField] GameObject teleportParticles;
    private bool shouldMove = false;
    private GameObject exitParticleInstance;
    private GameObject entranceParticleInstance;
    protected override void HandleActivationEvent(bool result)
    {
        // A false result also stops the cycle after its current hop.
        shouldMove = result;
        if (shouldMove)
        {
            // A cycle still running from before a deactivation ends here, so only one moves it.
            StopAllCoroutines();
            StartCoroutine(Move());
        }
    }
    protected override void HandleDeactivationEvent(bool result)
    {
        shouldMove = false;
    }
    void Start()
    {
        shouldMove = (activationChallenge == null);
        if (shouldMove)
        {
            StartCoroutine(Move());
        }
    }
    IEnumerator Move()
    {
        int positionIndex = 0;
        // shouldMove is checked only between cycles, so a cycle that has started always completes.
        while (shouldMove)
        {
            for (int i = 0; i < 8; i++)
            {
                GetComponent<SpriteRenderer>().color = Color.clear;
                // Each half-blink lasts 2.5% of moveTimer, so eight blinks take 40%. With
                // moveTimer 20 that is 8 seconds of blinking plus the 16-second stay below, or 24
                // seconds per cycle.
                yield return new WaitForSeconds(moveTimer * 0.025f);
                GetComponent<SpriteRenderer>().color = Color.white;
                yield return new WaitForSeconds(moveTimer * 0.025f);
            }
            do
            {
                positionIndex = Random.Range(0, objectPositions.Count);
            } while (objectPositions[positionIndex].position == transform.position);
            exitParticleInstance = Instantiate(teleportParticles);
            exitParticleInstance.transform.SetPositionAndRotation(transform.position, transform.rotation);
            transform.SetPositionAndRotation(objectPositions[positionIndex].position, objectPositions[positionIndex].rotation);
            entranceParticleInstance = Instantiate(teleportParticles);
            entranceParticleInstance.transform.SetPositionAndRotation(transform.position, transform.rotation);
            yield return new WaitForSeconds(moveTimer * 0.8f);
        }
        // Disabling the object also ends this coroutine.
        gameObject.SetActive(false);
    }
}
