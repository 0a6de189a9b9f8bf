/*
 * Finish trigger whose collider starts on only when there is no activation challenge; after that
 * the activation event turns it on or off. The first Player-tagged collider to enter raises
 * ChallengeResult(true) and then disables the collider, so the goal reports once until it is
 * enabled again.
 */
using UnityEngine;

public class Goal : Challenge
{

    private Collider2D goalCollider;

    public override event System.Action<bool> ChallengeResult;

    // Start is called before the first frame update
    private void Start()
    {
        goalCollider = GetComponent<Collider2D>();
        goalCollider.enabled = activationChallenge == null;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            if (ChallengeResult != null)
            {
                ChallengeResult(true);
            }
            goalCollider.enabled = false;
        }
    }

    protected override void HandleActivationEvent(bool result)
    {
        goalCollider.enabled = result;
    }

    protected override void HandleDeactivationEvent(bool result)
    {
        goalCollider.enabled = false;
    }
}
