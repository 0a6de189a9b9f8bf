/*
 * Kill zone whose trigger collider follows the activation result and switches off on deactivation;
 * any collider entering it with a PlayerHealth in its children takes 1000 damage.
 */
using UnityEngine;

public class DeathPlane : ChallengeListener
{
    private Collider2D collider;

    private void Start()
    {
        collider = GetComponent<Collider2D>();
    }

    protected override void HandleActivationEvent(bool result)
    {
        collider.enabled = result;
    }

    protected override void HandleDeactivationEvent(bool result)
    {
        collider.enabled = false;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.GetComponentInChildren<PlayerHealth>() != null)
        {
            collision.GetComponentInChildren<PlayerHealth>().DecreaseHealth(1000);
        }
    }
}
