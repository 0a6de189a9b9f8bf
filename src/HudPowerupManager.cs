/*
 * Shows one HUD icon for each distinct powerup sprite. AddPowerup instantiates the prefab as a
 * child of this transform, gives its Image the sprite and records the sprite in a list.
 * RemovePowerup searches the child Images for that sprite, destroys those objects and removes the
 * sprite from the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HudPowerupManager : MonoBehaviour
{
    [SerializeField] private GameObject powerupPrefab;

    /// <summary>
    /// Created in Start, so it is null if AddPowerup or RemovePowerup runs before Start. It holds
    /// one entry per icon currently shown.
    /// </summary>
    private List<Sprite> powerupsAdded;

    private void Start()
    {
        powerupsAdded = new List<Sprite>();
    }

    public void AddPowerup(Sprite powerupSprite)
    {
        if (!IsThereAlreadyASprite(powerupSprite))
        {
            GameObject instance = Instantiate(powerupPrefab, transform);
            instance.GetComponent<Image>().sprite = powerupSprite;
            powerupsAdded.Add(powerupSprite);
            Debug.Log("Shoudl have added the bufff with sprite: " + powerupSprite.name);
        }
    }

    /// <summary>
    /// Linear scan using Unity's object equality, so a second AddPowerup with the same sprite
    /// creates nothing.
    /// </summary>
    bool IsThereAlreadyASprite(Sprite sprite)
    {
        foreach (Sprite addedSprite in powerupsAdded)
        {
            if (addedSprite == sprite)
            {
                return true;
            }
        }

        return false;
    }

    public void RemovePowerup(Sprite powerupSprite)
    {
        // The result includes this object's own Transform as well as every descendant, and each
        // one whose Image shows the sprite is destroyed.
        Transform [] transforms = GetComponentsInChildren<Transform>();

        for (int i = 0; i < transforms.Length; i++)
        {
            Image image = transforms[i].gameObject.GetComponent<Image>();
            if (image != null)
            {
                if (image.sprite == powerupSprite)
                {
                    powerupsAdded.Remove(powerupSprite);
                    Destroy(transforms[i].gameObject);
                }
            }
        }
    }

}
