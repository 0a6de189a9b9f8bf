/*
 * Creates one HUD copy per player at scene start, parents it to this object, and sets its avatar
 * image to that player's portrait.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDManager : MonoBehaviour
{

    [SerializeField]
    private Sprite[] playerPortraits;
    [SerializeField]
    private GameObject hudObject;

    private GameObject hudInstance;
    private GameObject[] hudChildObjects;


    void Start()
    {
            // Runs once for each player in the global list when the scene starts.
            for (int i = 0; i < GlobalVars.players.Count; i++)
            {
                // Each pass overwrites hudInstance, so after Start it holds only the last player's
                // HUD.
                hudInstance = Instantiate(hudObject, transform);
                hudChildObjects = System.Array.ConvertAll(hudInstance.GetComponentsInChildren<Transform>(), t => t.gameObject);
                foreach (GameObject child in hudChildObjects)
                {

                    if (child.name == "AvatarImage")
                    {
                        // Portrait i goes to player i, so playerPortraits needs at least as many
                        // entries as GlobalVars.players.
                        child.GetComponent<Image>().sprite = playerPortraits[i];
                    }
                }
            }

    }
}
