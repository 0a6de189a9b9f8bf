/*
 * Shows one challenge stage's name, best record and trophy on a door, and loads that stage when a
 * player in range presses their interact button. Start reads
 * ChallengeParameters.challengeStageRecords once, keyed by the scene name, to fill the text and
 * trophy visuals. The trigger callbacks show or hide the detail panel and remember the last player
 * to enter. Update polls that player's button only while the range flag is set.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeDoor : MonoBehaviour
{
    [Header("Challenge Details")]
    [SerializeField] string challengeName;
    [SerializeField] string sceneName_UseProperty;

    [Header("UI")]
    [SerializeField] Animator detailPanelAnimator;
    [SerializeField] TextMeshProUGUI stageNameText;
    [SerializeField] TextMeshProUGUI recordText;
    [SerializeField] List<Image> trophyImages;
    [SerializeField] Color unearnedTrophyColor;
    [SerializeField] SpriteRenderer placedTrophy;
    [SerializeField] List<Sprite> trophySprites;
    [SerializeField] List<GameObject> trophyParticles;

    [SerializeField]
    [Tooltip("The type of challenge. Make sure this matches the same field in the stage's Challenge Manager.")]
    private ChallengeManager.ChallengeType challengeType;

    public string ChallengeSceneName { get => sceneName_UseProperty; }

    bool isPlayerInRange;
    GameObject player;

    // Start is called before the first frame update
    void Start()
    {
        stageNameText.text = challengeName;
        // This is read only once, at Start, so a record that changes while this scene runs won't
        // show until the scene reloads.
        recordText.text = FindAndFormatRecord();

        SetTrophies();
    }

    // Update is called once per frame
    void Update()
    {
        if (isPlayerInRange)
        {
            CheckIfPlayerActivatedDoor(player);
        }
    }

    private void CheckIfPlayerActivatedDoor(GameObject player)
    {
        //get player number to check which button the player pressed
        MovePlayer movePlayerScript = player.gameObject.GetComponent<MovePlayer>();

        string interactBtn = movePlayerScript.controller.interactButtonName;

        // GetButtonDown is true only on the frame the button goes down, so holding the button
        // starts one load.
        if (Input.GetButtonDown(interactBtn))
        {
            ChallengeParameters.challengeName = this.ChallengeSceneName;
            SceneTransitionController.instance.LoadScene(this.ChallengeSceneName);
        }
    }

    private string FindAndFormatRecord()
    {
        string formattedRecord = "00:00.00";
        // A stage with no stored record shows as zero, for example "0 Targets" or "00:00.00".
        if (!ChallengeParameters.challengeStageRecords.TryGetValue(this.ChallengeSceneName, out float record))
        {
            record = 0f;
        }

        // A challenge type with no case here keeps the default "00:00.00" string.
        switch (this.challengeType)
        {
            case ChallengeManager.ChallengeType.Score:
                formattedRecord = record.ToString() + " Targets";
                break;
            case ChallengeManager.ChallengeType.Survival:
                formattedRecord = record.ToString() + "% Health";
                break;
            case ChallengeManager.ChallengeType.Time:
            case ChallengeManager.ChallengeType.Target:
                // The record is rounded to hundredths first. For example, 125.456 becomes 125.46,
                // which is 2 minutes and 5.46 seconds, formatted as "02:05.46". The Max calls keep
                // a negative record from showing negative parts.
                double roundedRecord = System.Math.Round(record, 2);
                double seconds = System.Math.Max(0, roundedRecord % 60);
                formattedRecord = string.Format("{0:00}:{1:00.00}", System.Math.Max(0, System.Math.Floor(roundedRecord / 60)), seconds);
                break;
        }

        return formattedRecord;
    }

    private void SetTrophies()
    {
        // The trophy level is stored as a float under the scene name plus "_Trophy". A missing
        // entry becomes -1, so no sprite and no particles are set.
        if (!ChallengeParameters.challengeStageRecords.TryGetValue(this.ChallengeSceneName + "_Trophy", out float trophyEarned))
        {
            trophyEarned = -1;
        }

        if (trophyEarned >= 0)
        {
            // The level indexes trophySprites directly, so it must be lower than that list's
            // count.
            placedTrophy.sprite = trophySprites[(int)trophyEarned];
        }

        // For all trophies after the bronze
        if (trophyEarned > 0)
        {
            Instantiate(trophyParticles[((int)trophyEarned) - 1], placedTrophy.transform);
        }

        // Greys every trophy image whose index is above the earned level. For example, level 1
        // greys only image 2, and -1 greys all three, so trophyImages needs at least three
        // entries.
        for (int i = 0; i < 3; i++)
        {
            if (trophyEarned < i)
            {
                trophyImages[i].color = unearnedTrophyColor;
            }
        }
    }

    /// <summary>
    /// Only the player tag is checked, and the last player to enter becomes the one whose button is
    /// polled.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            detailPanelAnimator.SetBool("Visible",true);

            collision.GetComponentInChildren<ImageActive>().TurnInteractImageOn();
            player = collision.gameObject;

            isPlayerInRange = true;
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            detailPanelAnimator.SetBool("Visible", false);

            // A player with no ImageActive child makes this call throw. The exception is swallowed
            // so that the range flag below is still cleared.
            try
            {
                collision.GetComponentInChildren<ImageActive>().TurnInteractImageOff();
            }
            catch (System.NullReferenceException)
            {

            }
            isPlayerInRange = false;
        }
    }
}
