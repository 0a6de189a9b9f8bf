/*
 * Fires an impulse from this object's CinemachineImpulseSource, looked up on every call.
 */
using Cinemachine;
using UnityEngine;

public class StarCameraShake : MonoBehaviour
{
    public void DoCameraShake() => GetComponent<CinemachineImpulseSource>().GenerateImpulse();
}
