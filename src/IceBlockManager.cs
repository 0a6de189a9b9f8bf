/*
 * Keeps a player's ice armor as a list of orbiting block objects. ArmorOn spawns blocks spread
 * around the grandparent transform, and ArmorOff removes the oldest blocks with a sound and a
 * short-lived particle burst. IncrementSpawnArmor raises spawnArmorCount and adds that many blocks
 * at once. Boomerang reads IceBlocksCreated.Count to decide whether armor absorbs a hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class IceBlockManager : MonoBehaviour
{
    public GameObject iceBlockPrefab;
    GameObject iceBlockInstance;
    public List<GameObject> IceBlocksCreated;
    [SerializeField] ParticleSystem particles;
    AudioManager audioManager;
    public int spawnArmorCount = 0;
    [SerializeField] string iceSpawnSound = "IceFreeze";
    [SerializeField] string iceBreakSound = "IceHit";

    void Start()
    {
        audioManager = AudioManager.instance;
        // Start replaces the list, so blocks added before Start would drop out of it.
        IceBlocksCreated = new List<GameObject>();
    }
    public void ArmorOff(int numOfIceBlocks)
    {
        // Asking for more blocks than exist removes none at all rather than all that remain.
        if(IceBlocksCreated.Count >= numOfIceBlocks)
        {
            for (int i = 0; i < numOfIceBlocks; i++)
            {
                audioManager.PlaySound(iceBreakSound);
                // The block is destroyed after 0.1 seconds but leaves the list now; its position
                // is read for the particles before the RemoveAt below.
                Destroy(IceBlocksCreated[0], .1f);
                ParticleSystem particleInstance = Instantiate(particles, IceBlocksCreated[0].transform.position, Quaternion.identity);
                IceBlocksCreated.RemoveAt(0);
                Destroy(particleInstance.gameObject, 2);
            }
        }
    }
    public void ArmorOn(int numOfIceBlocks)
    {
        for (int i = 0; i < numOfIceBlocks; i++)
        {
            audioManager.PlaySound(iceSpawnSound);
            iceBlockInstance = Instantiate(iceBlockPrefab, transform.position, Quaternion.identity);
            // Angles are computed from this call's index and count only, so blocks already
            // orbiting keep their angles and are not respaced.
            iceBlockInstance.GetComponent<IceBlock>().SetStartingAngle(i, numOfIceBlocks);
            iceBlockInstance.GetComponent<IceBlock>().Point = transform.parent.parent;
            IceBlocksCreated.Add(iceBlockInstance);
        }
    }
    public void IncrementSpawnArmor(int increment)
    {
        spawnArmorCount += increment;
        ArmorOn(increment);
    }
}
