/*
 * Plays the round-start and round-victory banner animations on a UI canvas and switches player
 * movement off and on around them. Callers must start StartFightCountDown and RoundVictory as
 * coroutines. They slide pairs of shadow and word rects between side positions and center
 * positions with DOTween, space the steps with tweenDelay and textDelay, and cue sounds through
 * AudioManager. Awake hides every listed text and panel and stores an original color. SlowDownMove
 * later restores that color on the second panel, freezes players and hands off to the RoundManager
 * or the join scene.
 */
using Cinemachine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class PlayerCam : MonoBehaviour
    {
        AnimateCountdown animateScript;

        /// <summary>
        /// Each word rect has a matching shadow rect. The shadow moves at once and the word follows
        /// tweenDelay later, so the shadow leads into and out of view.
        /// </summary>
        [SerializeField] RectTransform roundShadow, roundWord, roundNumShadow, roundNumWord, lFightShadow, lFight, rFightShadow, rFight;

        /// <summary>
        /// The left and right positions are the exit targets shared by the round rects and the
        /// fight rects. The center positions are the entry targets.
        /// </summary>
        [SerializeField] Vector2 leftRoundWordPos, leftRoundShadowPos, centerRoundWordPos, centerRoundShadowPos, centerRoundNumPos, centerRoundNumShadowPos,
            rightRoundWordPos, rightRoundShadowPos, victoryShadowPos;

        [Header("Text Fields")]
        [SerializeField] TextMeshProUGUI countDownText, roundText, roundShadowText, roundNumText, roundNumShadowText;
        [SerializeField] TextMeshProUGUI[] fightTexts;
        public TMP_ColorGradient orangeGradient, blueGradient, overtimeGradient;

        [Header("Rects To Tween")]
        [SerializeField] float tweenSpeed = 0.25f;
        [SerializeField] float textDelay = 2f;
        [SerializeField] float tweenDelay = .2f;

        [SerializeField] TextMeshProUGUI[] allText;
        [SerializeField] Image[] allPanels;

        [SerializeField, Tooltip("Currently used only for event levels.")]
        EventTimer timer;

        Color origPanelColor, origTextColor;
        AudioSource audio;

        [HideInInspector]
        public RoundManager roundManager;

        AudioManager audioManager;

        /// <summary>
        /// AudioManager.instance is read once here, so that singleton must already be assigned when
        /// this Awake runs.
        /// </summary>
        void Awake()
        {
            audioManager = AudioManager.instance;
            audio = GetComponent<AudioSource>();
            animateScript = countDownText.GetComponent<AnimateCountdown>();

            SetTextInvisible();
        }

        /// <summary>
        /// Each loop iteration overwrites the stored original, so only the last text's color and
        /// the last panel's color are kept. A second call would record the already transparent
        /// colors.
        /// </summary>
        public void SetTextInvisible()
        {
            foreach (var textObject in allText)
            {
                origTextColor = textObject.color;
                textObject.color = new Color(0, 0, 0, 0);
            }
            foreach (var panelObject in allPanels)
            {
                origPanelColor = panelObject.color;
                panelObject.color = new Color(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Restores allPanels[1], so the array needs at least two panels. WaitForSeconds uses
        /// scaled time, so the 4 second pause stretches if Time.timeScale is lowered.
        /// </summary>
        public IEnumerator SlowDownMove()
        {
            allPanels[1].color = origPanelColor;

            yield return new WaitForSeconds(4f);
            TurnOffMove();
            StartNewRound();
        }

        private void TurnOffMove()
        {
            // Players are found by tag here, and each tagged object must carry a MovePlayer.
            var players = GameObject.FindGameObjectsWithTag("Player");
            foreach(var player in players)
            {
                player.gameObject.GetComponent<MovePlayer>().canMove = false;
            }
        }

        private void StartNewRound()
        {
            // roundManager is assigned by other code. If it is null, the game returns to JoinScene
            // instead of starting a round.
            if(roundManager != null)
                roundManager.StartNewRound();
            else
                SceneTransitionController.instance.LoadScene("JoinScene");
        }

        /// <summary>
        /// With the defaults tweenDelay 0.2 and textDelay 2, the timeline runs: 0 s players held,
        /// 0.2 s round text enters, 2.2 s round text exits and fight text enters, 4.2 s fight text
        /// exits and movement returns. The round number comes from a tag lookup, not from the
        /// roundManager field.
        /// </summary>
        public IEnumerator StartFightCountDown()
        {
            // Requires an object tagged RoundManager that has a RoundManager component, or this
            // line throws.
            RoundManager currentRoundManager = GameObject.FindGameObjectWithTag("RoundManager").GetComponent<RoundManager>();
            int currentRound = currentRoundManager.currentRoundNumber;

            roundNumText.text = currentRound.ToString();
            roundNumShadowText.text = currentRound.ToString();

            SetPlayerMovement(false);

            yield return new WaitForSeconds(tweenDelay);

            audioManager.PlaySound("EndCountDown");
            RoundTextEnter();

            yield return new WaitForSeconds(textDelay);

            RoundTextExit();

            // FightTextEnter waits tweenDelay for the shadows and twice that for the words. The
            // fight text therefore trails the round text as it leaves.
            FightTextEnter(centerRoundShadowPos);

            audioManager.PlaySound("EndCountDown");

            yield return new WaitForSeconds(textDelay);

            FightTextExit(centerRoundShadowPos);

            audioManager.PlaySound("FishSmack");
            // Movement is restored only after the fight text starts leaving, and the event timer
            // starts after that.
            SetPlayerMovement(true);

            //Used for event round stuff.
            if (timer != null)
            {
                timer.timeStarted = true;
            }
        }

        /// <summary>
        /// Reuses the fight rects as a victory banner at victoryShadowPos and leaves player
        /// movement untouched.
        /// </summary>
        public IEnumerator RoundVictory(string winningTeam)
        {
            RenameFightText(winningTeam);

            FightTextEnter(victoryShadowPos);

            audioManager.PlaySound("EndCountDown");

            yield return new WaitForSeconds(textDelay);

            FightTextExit(victoryShadowPos);
        }

        private void RenameFightText(string winningTeam)
        {
            foreach (var fightText in fightTexts)
            {
                fightText.text = winningTeam + " VICTORY";
            }

            // Only the exact string "ORANGE" gets the orange gradient; any other value gets blue.
            // fightTexts needs at least four entries, and only indices 2 and 3 are recolored.
            if (winningTeam == "ORANGE")
            {
                fightTexts[2].colorGradientPreset = orangeGradient;
                fightTexts[3].colorGradientPreset = orangeGradient;
            }
            else
            {
                fightTexts[2].colorGradientPreset = blueGradient;
                fightTexts[3].colorGradientPreset = blueGradient;
            }
        }

        /// <summary>
        /// Shadows leave immediately and words leave after tweenDelay. They reuse the round text's
        /// left and right exit positions.
        /// </summary>
        void FightTextExit(Vector2 centerShadowPos)
        {
            lFightShadow.DOAnchorPos(leftRoundShadowPos, tweenSpeed);
            rFightShadow.DOAnchorPos(rightRoundShadowPos, tweenSpeed);
            lFight.DOAnchorPos(leftRoundWordPos, tweenSpeed).SetDelay(tweenDelay);
            rFight.DOAnchorPos(rightRoundWordPos, tweenSpeed).SetDelay(tweenDelay);
        }

        /// <summary>
        /// Both shadows meet at the same given center point, while both words go to
        /// centerRoundWordPos.
        /// </summary>
        void FightTextEnter(Vector2 centerShadowPos)
        {
            lFightShadow.DOAnchorPos(centerShadowPos, tweenSpeed).SetDelay(tweenDelay);
            rFightShadow.DOAnchorPos(centerShadowPos, tweenSpeed).SetDelay(tweenDelay);
            lFight.DOAnchorPos(centerRoundWordPos, tweenSpeed).SetDelay(tweenDelay * 2);
            rFight.DOAnchorPos(centerRoundWordPos, tweenSpeed).SetDelay(tweenDelay * 2);
        }

        void RoundTextExit()
        {
            roundShadow.DOAnchorPos(leftRoundShadowPos, tweenSpeed);
            roundNumShadow.DOAnchorPos(rightRoundShadowPos, tweenSpeed);
            roundWord.DOAnchorPos(leftRoundWordPos, tweenSpeed).SetDelay(tweenDelay);
            roundNumWord.DOAnchorPos(rightRoundWordPos, tweenSpeed).SetDelay(tweenDelay);
        }

        void RoundTextEnter()
        {
            roundShadow.DOAnchorPos(centerRoundShadowPos, tweenSpeed);
            roundNumShadow.DOAnchorPos(centerRoundNumShadowPos, tweenSpeed);
            roundWord.DOAnchorPos(centerRoundWordPos, tweenSpeed).SetDelay(tweenDelay);
            roundNumWord.DOAnchorPos(centerRoundNumPos, tweenSpeed).SetDelay(tweenDelay);
        }

        /// <summary>
        /// Uses GlobalVars.players rather than a tag search. false puts every player in the
        /// respawning state, and true returns every player to normal.
        /// </summary>
        private void SetPlayerMovement(bool canMove)
        {
            if (canMove)
            {
                foreach (GameObject player in GlobalVars.players)
                {
                    MovePlayer playerScript = player.gameObject.GetComponent<MovePlayer>();
                    playerScript._currentPlayerState = MovePlayer.PlayerState.normal;
                }
            }

            else if (!canMove)
            {
                foreach (GameObject player in GlobalVars.players)
                {
                    MovePlayer playerScript = player.gameObject.GetComponent<MovePlayer>();
                    playerScript._currentPlayerState = MovePlayer.PlayerState.respawning;
                }
            }
        }
    }
