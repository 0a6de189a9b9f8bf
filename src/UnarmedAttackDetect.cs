using Cinemachine;
using UnityEngine;

public class UnarmedAttackDetect : MonoBehaviour
{
    [SerializeField]
    GameObject fishPrefab;
    GameObject fishInstance;
    PlayerHasFishManager enemyFishScript;
    PlayerHasFishManager playerFishScript;
    FishDetectPickUp pickupFish;
    MovePlayer moveScript;
    Collider2D parentCollision;
    [SerializeField]
    ParticleSystem stealParticles;
    AudioManager audioManager;
    [SerializeField]
    string SwipeSound;
    [SerializeField]
    string SwipeHitSound;
    [SerializeField]
    string UnarmedBombHit;

    /// <summary>
    /// Raised with the stealing player's number. The null check lets it fire with no subscribers.
    /// </summary>
    public static event System.Action<int> PlayerStoleFish;
    // Start is called before the first frame update
    void Start()
    {
        audioManager = AudioManager.instance;
        // This sits on a child trigger of a player, so its fish and move scripts come from the
        // parent.
        playerFishScript = gameObject.GetComponentInParent<PlayerHasFishManager>();
        moveScript = gameObject.GetComponentInParent<MovePlayer>();
    }
    private void OnTriggerEnter2D(Collider2D collision) {
        // Objects tagged Player must have a PlayerHasFishManager and a MovePlayer. Only an
        // opponent holding a fish can be robbed.
        if(collision.gameObject.CompareTag("Player")){
            enemyFishScript = collision.gameObject.GetComponent<PlayerHasFishManager>();      
            if(enemyFishScript.playerHasFish && collision.GetComponent<MovePlayer>().myTeam != moveScript.myTeam){
                StealFish(playerFishScript, enemyFishScript);
            }
        }

        // These checks are not exclusive, so one collider can match several branches in the same
        // swipe.
        if(collision.gameObject.CompareTag("Boulder")){
            Animator anim = collision.gameObject.GetComponent<Animator>();
            anim.SetTrigger("Shake");
            audioManager.PlaySound("HitBombEmpty");
        }
        if(collision.gameObject.GetComponent<FishDetectPickUp>() != null){
            if(collision.gameObject.GetComponent<FishDetectPickUp>().canFishBePickedUp){
                collision.gameObject.GetComponent<FishDetectPickUp>().PickUpFish(playerFishScript);
            }
        }
        if(collision.gameObject.GetComponent<ShrineDetectFish>() != null){
            // Also matches an FFAShrine, whose SameTeam is always true; a plain team shrine gives
            // only to its own team.
            if(collision.gameObject.GetComponent<ShrineDetectFish>().SameTeam(moveScript) && collision.gameObject.GetComponent<ShrineDetectFish>().SpecialFishIsOnShrine){
                collision.gameObject.GetComponent<ShrineDetectFish>().GivethFish(playerFishScript);
            }
        }
        if(collision.gameObject.GetComponent<OneFishShrine>() != null){
            if(collision.gameObject.GetComponent<OneFishShrine>().SpecialFishIsOnShrine){
                collision.gameObject.GetComponent<OneFishShrine>().GivethOneFish(playerFishScript);
            }
        }
        if(collision.gameObject.GetComponent<FFAShrine>() != null){
            if(collision.gameObject.GetComponent<FFAShrine>().SpecialFishIsOnShrine){
                collision.gameObject.GetComponent<FFAShrine>().GivethFishForAll(playerFishScript);
            }
        }
    }
    /// <summary>
    /// This function deals with the logic of stealing a fish from one player to another.
    /// </summary>
    /// <param name="playerFishScript">
    /// Represents the PlayerHasFishManager script of the current player that raised their arm
    /// </param>
    /// <param name="enemyFishScript">
    /// Represents the PlayerHasFishManager script of the other teams' fish
    /// </param>
    private void StealFish(PlayerHasFishManager playerFishScript, PlayerHasFishManager enemyFishScript){
        audioManager.PlaySound("StealFish");
        enemyFishScript.getCollidersOfAllPlayers();
        enemyFishScript.LostMyFish();
        // Flipping the x scale points the steal particles the way the player faces.
        if(playerFishScript.isFacingRight){
            stealParticles.transform.localScale = new Vector3(1f,1,1);
        }else{
            stealParticles.transform.localScale =new Vector3(-1,1,1);
        }
        stealParticles.Play();
        playerFishScript.playerHasFish = true;
        playerFishScript.fishType = enemyFishScript.fishType;
        //This is tracked in the scoreboard
        PlayerStoleFish?.Invoke(moveScript.controller.playerNum);
    }
}
