using Cinemachine;
using UnityEngine;

public class UnarmedAttackDetect : MonoBehaviour
{
    [SerializeField]
    GameObject fishPrefab;
    GameObject fishInstance;
    PlayerHasFishManager enemyDropScript;
    PlayerHasFishManager playerDropScript;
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
        playerDropScript = gameObject.GetComponentInParent<PlayerHasFishManager>();
        moveScript = gameObject.GetComponentInParent<MovePlayer>();
    }
    private void OnTriggerEnter2D(Collider2D collision) {
        // Objects tagged Player must have a PlayerHasFishManager and a MovePlayer. Only an
        // opponent holding a fish can be robbed.
        if(collision.gameObject.CompareTag("Player")){
            enemyDropScript = collision.gameObject.GetComponent<PlayerHasFishManager>();      
            if(enemyDropScript.playerHasFish && collision.GetComponent<MovePlayer>().myTeam != moveScript.myTeam){
                StealFish(playerDropScript, enemyDropScript);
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
                collision.gameObject.GetComponent<FishDetectPickUp>().PickUpFish(playerDropScript);
            }
        }
        if(collision.gameObject.GetComponent<ShrineDetectFish>() != null){
            // Only this shrine type requires the swiper's team; the other two give to anyone.
            if(collision.gameObject.GetComponent<ShrineDetectFish>().SameTeam(moveScript) && collision.gameObject.GetComponent<ShrineDetectFish>().SpecialFishIsOnShrine){
                collision.gameObject.GetComponent<ShrineDetectFish>().GivethFish(playerDropScript);
            }
        }
        if(collision.gameObject.GetComponent<OneFishShrine>() != null){
            if(collision.gameObject.GetComponent<OneFishShrine>().SpecialFishIsOnShrine){
                collision.gameObject.GetComponent<OneFishShrine>().GivethOneFish(playerDropScript);
            }
        }
        if(collision.gameObject.GetComponent<FFAShrine>() != null){
            if(collision.gameObject.GetComponent<FFAShrine>().SpecialFishIsOnShrine){
                collision.gameObject.GetComponent<FFAShrine>().GivethFishForAll(playerDropScript);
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
        if(playerDropScript.isFacingRight){
            stealParticles.transform.localScale = new Vector3(1f,1,1);
        }else{
            stealParticles.transform.localScale =new Vector3(-1,1,1);
        }
        stealParticles.Play();
        playerDropScript.playerHasFish = true;
        playerDropScript.fishType = enemyDropScript.fishType;
        //This is tracked in the scoreboard
        PlayerStoleFish?.Invoke(moveScript.controller.playerNum);
    }
}
