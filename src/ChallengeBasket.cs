using UnityEngine;

/// <summary>
/// The basket scores held fish on an interact press and thrown fish on contact; with an activation
/// challenge it starts disabled until that challenge turns it on.
/// </summary>
public class ChallengeBasket : ChallengeListener
{
	[SerializeField] ChallengeScoreBoard scoreScript;
	BoxCollider2D collider;
	PlayerHasFishManager hasFishScript;
	MovePlayer moveScript;

	ParticleSystem particleSystem;
	AudioManager audioManager;

	bool playerIsCloseToBasket;
	GameObject player;

	// Start is called before the first frame update
	void Start()
	{
		audioManager = AudioManager.instance;
		collider = GetComponent<BoxCollider2D>();
		particleSystem = GetComponentInChildren<ParticleSystem>();
		// With no activation challenge the basket is always active.
		collider.enabled = activationChallenge == null;
	}

	// Update is called once per frame
	void Update()
	{
		if (playerIsCloseToBasket)
		{
			CheckIfPlayerGaveFish(player);
		}
	}

	private void CheckIfPlayerGaveFish(GameObject player)
	{
		//to get the script
		hasFishScript = player.GetComponent<PlayerHasFishManager>();

		//get the player's interact button to check which button the player pressed
		moveScript = player.gameObject.GetComponent<MovePlayer>();
		string interactButton = moveScript.controller.interactButtonName;

		if (hasFishScript.playerHasFish)
		{
			// Handing over the fish scores 1 and clears it, so a second press scores nothing until
			// another fish is held.
			if (Input.GetButtonDown(interactButton))
			{
				hasFishScript.playerHasFish = false;
				scoreScript.IncreaseScore(1);
				player.GetComponentInChildren<ImageActive>().TurnInteractImageOff();
				particleSystem.Play();

				audioManager.PlaySound("ScoreSound");
			}
		}
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		//if player has the fish, the open hand will show up
		if (collision.gameObject.tag == "Player")
		{
			// Only a player already holding a fish on entry is tracked; one who picks up a fish
			// inside the trigger has to leave and enter again.
			if (collision.GetComponent<PlayerHasFishManager>().playerHasFish)
			{
				collision.GetComponentInChildren<ImageActive>().TurnInteractImageOn();

				playerIsCloseToBasket = true;
				player = collision.gameObject;
			}
		}

		//if thrown fish lands on the ground, game object listens for it and calls it. Then it destroys it.;
		if (collision.gameObject.layer == 9 && !collision.GetComponent<iFish>().HasBeenScored)
		{
			collision.GetComponent<iFish>().HasBeenScored = true;
			// Destroy is delayed until the end of the frame, so the lines below can still read the
			// object.
			Destroy(collision.gameObject);

			MovePlayer playerCache;
			if (collision.gameObject.name.Contains("PufferFish"))
			{
				playerCache = collision.GetComponent<PufferFish>().PlayerThatThrewFish;
			}
			else if (collision.gameObject.name.Contains("SwordFish"))
			{
				playerCache = collision.GetComponent<SwordFish>().PlayerThatThrewFish;

			}

			scoreScript.IncreaseScore(1);
			particleSystem.Play();

			audioManager.PlaySound("ScoreSound");
		}
	}

	private void OnTriggerExit2D(Collider2D collision)
	{
		//when player exists, the open hand should disappear.
		if (collision.gameObject.CompareTag("Player"))
		{
			try
			{
				collision.GetComponentInChildren<ImageActive>().TurnInteractImageOff();
			}
			catch (System.NullReferenceException)
			{

			}
			playerIsCloseToBasket = false;
		}
	}

	protected override void HandleActivationEvent(bool result)
	{
		// The result is passed through, so a lever flipped back to false turns the basket off
		// again.
		collider.enabled = result;
	}

	protected override void HandleDeactivationEvent(bool result)
	{
		collider.enabled = false;
	}
}
