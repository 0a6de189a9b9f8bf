using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Two-layer health bar: the red fill shows current health, the white fill lags behind and catches
/// up after damageShowTime.
/// </summary>
public class HUDHealth : MonoBehaviour
{
    [SerializeField]
    //how long the white health shows
    private float damageShowTime;

    [SerializeField]
    //how fast the white healthbar shrinks
    private float damageShowSpeed;

    /// <summary>
    /// Needs at least three images; indices 1 and 2 are read as the health fill and the damage
    /// fill.
    /// </summary>
    [SerializeField]
    //all of the images that health UI uses. 0 is the HP background, 1 is the red healthfill, and 2 is the white damageFill.
    //it requires an array because Unity don't allow indexes for GameObjects.
    [Tooltip("All of the images that health UI uses. Background should be 0, healthfill: 1, and damagefill: 2")]
    private Image[] sliderImages;

    //the healthfill UI
    private Image healthImage;

    //the damageImage
    private Image damageImage;

    [SerializeField]
    //the max HP the player can have
    private int maxHealth = 100;

    //the guage the player has.  0 means they will lose or be KOd.  100 means they're at full health
    private int currentHealth = 100;

    //true if the player has healed, but the damage fill is not catching up
    private bool isHealing;

    //counts down, when over, the damage fill reduces to catch up the red health fill
    private float damageShowTimer;

    // Use this for initialization
    void Start()
    {
        //set the health bar to have all health
        currentHealth = maxHealth;

        //assign the image variables to the images listed in SliderImages.
        healthImage = sliderImages[1];
        // Fill amounts use 100 as the scale, so a maxHealth other than 100 would not fill the bar
        // in step.
        damageImage = sliderImages[2];

        //set the Slider to reflect the MaxHealth.
        UpdateSlider();

        //set the damageImage to be the same as the slider by default.  I.E. they are not taking damage.
        damageImage.fillAmount = healthImage.fillAmount;
    }


    //actively check if the damage or healthfill is showing the actual health
    void Update()
    {
        //count down the showtimer every frame
        damageShowTimer -= Time.deltaTime;

        //if the showtimer is under 0 do the stuff		
        if (damageShowTimer < 0)
        {
            //decrease the damageImage to catch up to the insufficient healthbar UI.  Check for healing so it doesn't clash.
            if (healthImage.fillAmount < damageImage.fillAmount && isHealing == true)
            {
                // When healing, the white bar has already jumped up and the red bar grows up to
                // it.
                healthImage.fillAmount += damageShowSpeed * Time.deltaTime;
            }
            else if (healthImage.fillAmount < damageImage.fillAmount)
            {
                // When damaged, the red bar has already dropped and the white bar shrinks down to
                // it.
                damageImage.fillAmount -= damageShowSpeed * Time.deltaTime;
            }
            //the healing flag is set to false once the damageImage is synced up with the healthImage
            else if (isHealing == true)
            {
                // Reached once the fills meet, ending the heal so later damage shrinks the white
                // bar again.
                isHealing = false;
            }
        }
    }


    //add an int health value to the character's currentHealth.  Usually used for delayed health pickups
    public void AddHealth(int value)
    {
        //increase currentHealth by the input int value
        currentHealth += value;
        //Start the timer for damageFill to catch up with the actual healthFill
        damageShowTimer = damageShowTime;
        //Set the flag to represent the player healing
        isHealing = true;
        //update the slider's UI.  Will not exceed a max value: See the below function
        UpdateSliderForHeal();
    }


    //method that decreases the player's HP value and UI.  Value is an int, for HP subtracted.
    public void DecreaseHealth(int value)
    {
        //Set the time for damage to register on the UI
        damageShowTimer = damageShowTime;
        //Damage ends a heal still catching up, so the damage fill shrinks to the new health
        isHealing = false;
        //Decrease the player's currentHealth by the value parameter
        currentHealth -= value;
        //updating the currentHealth
        UpdateSlider();
    }

    // Method to reset health 
    public void ResetHealth()
    {
        // Current Health
        currentHealth = maxHealth;
        // Reset the images
        damageImage.fillAmount = (float)currentHealth /100;
        // Both fills are set at once so no catch-up animation plays after a reset.
        healthImage.fillAmount = (float)currentHealth / 100;
    }

    //update the UI of the unchanging redHealthBar for the player.
    private void UpdateSlider()
    {
        //if the player would go under 0, set the health to 0
        if (currentHealth <= 0)
        {
            // Health is clamped at 0, so a fill never goes negative; e.g. 5 health taking 10
            // damage shows 0.
            currentHealth = 0;
        }

        //calculate the UI to reflect the current health
        healthImage.fillAmount = currentHealth / 100f;
    }


    //update the UI of the unchanging healthBar for the player.
    private void UpdateSliderForHeal()
    {
        //if the player exceeds max health when they're healing
        if (currentHealth > maxHealth)
        {
            //set the health to be equal to the max health
            currentHealth = maxHealth;
        }
        //calculate the UI to reflect the health
        damageImage.fillAmount = currentHealth / 100f;
    }


    //Calculates what percentage the player's health is in respect to max HP.
    public int GetHealthPercentage()
    {
        // Logs the values every time it is called.
        Debug.Log("Current Health: " + currentHealth);
        Debug.Log("Max Health: " + maxHealth);
        Debug.Log(Mathf.RoundToInt(100 * ((float)currentHealth / maxHealth)) + "% Health");
        // Example: 37 of 100 gives 37; 1 of 3 gives 33.
        return Mathf.RoundToInt(100 * ((float)currentHealth / maxHealth));
    }
}
