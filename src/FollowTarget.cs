/*
 * Copies Target's position onto this object every frame.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
    public Transform Target;

    void Update()
    {
        transform.position = Target.position;
    }
}
