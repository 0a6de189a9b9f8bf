/*
 * Shows one star per round won for a single team. On Start it finds the RoundManager by its
 * "RoundManager" tag and instantiates Prefab as a child once per win. In team mode orange reads
 * roundsWonLeftTeam, blue reads roundsWonRightTeam, and other teams get no stars; in free-for-all
 * the count comes from GetRoundsWon. AnimateNewStarIn adds one more star and fires its
 * "StarAppear" animator trigger.
 */
using UnityEngine;

public class RoundStarsManager : MonoBehaviour
{
    [Tooltip("Which team is the star script for?")]
    public MovePlayer.Team team;
    [HideInInspector] public GameObject Prefab;
    private RoundManager roundManager;
    /// <summary>
    /// Holds only the most recently spawned star.
    /// </summary>
    private GameObject starInstance;
    private Animator anim;
    // Start is called before the first frame update
    void Start()
    {
        roundManager = GameObject.FindGameObjectWithTag("RoundManager").GetComponent<RoundManager>();
        SpawnStarsForRoundsWon();
    }

    private void SpawnStarsForRoundsWon()
    {
        if(GlobalVars.isFreeForAll == false)
        {
            if(team == MovePlayer.Team.orange)
            {
                for (int i = 0; i < roundManager.roundsWonLeftTeam; i++)
                {
                    starInstance = Instantiate(Prefab, gameObject.transform);
                }
            }
            else if (team == MovePlayer.Team.blue)
            {
                for (int i = 0; i < roundManager.roundsWonRightTeam; i++)
                {
                    starInstance = Instantiate(Prefab, gameObject.transform);
                }
            }
        }
        else
        {
            for (int i = 0; i < roundManager.GetRoundsWon(team); i++)
            {
                starInstance = Instantiate(Prefab, transform);

            }
        }
        
    }

    public void AnimateNewStarIn()
    {
        starInstance = Instantiate(Prefab, gameObject.transform);
        anim = starInstance.GetComponent<Animator>();
        anim.SetTrigger("StarAppear");
    }
}
