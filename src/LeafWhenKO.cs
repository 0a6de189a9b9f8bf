using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns a leaf effect once when a knocked-out player has moved out of the camera view.
/// </summary>
public class LeafWhenKO : MonoBehaviour
{

  /// <summary>
  /// Must be assigned in the Inspector; Update reads it every frame.
  /// </summary>
  [SerializeField]//sending this an object
  private PlayerHealth playerHealth;

  //the particle system to instantiate
  [HideInInspector]
  public GameObject leafParticles;

  //a temp instance of the leaf particles
  private GameObject particleInstance;

  // Use our audio manager
  private AudioManager audioManager;

  //Get our player camera camera
  Camera camera;

  //a flag to flip after the leaves are spawned.
  private bool particlesActivated = false;

  /// <summary>
  /// Viewport space runs 0 to 1 on both axes, so any value outside that is off screen.
  /// </summary>
  private Vector3 viewportPosition;

  // Use this for initialization
  void Start()
  {
    camera = Camera.main;
    audioManager = AudioManager.instance;
  }

  // Update is called once per frame
  void Update()
  {
    // If the player is KO'd, check for out of the screen
    if (!playerHealth.PlayerIsAlive() && camera != null)
    {
      //set the vector to equal the player character's screen position
      viewportPosition = camera.WorldToViewportPoint(this.transform.position);

      //if the player is outside of the screen spot space, and there are leafParticles to spawn
      if ((viewportPosition.x > 1 || viewportPosition.x < 0 || viewportPosition.y > 1 || viewportPosition.y < 0))
      {
        // The flag stops a new effect spawning every frame while the player stays off screen.
        if (!particlesActivated && leafParticles != null)
        {
          //instantiate the leaf particles where the player fish is, so we know it to be true
          particleInstance = Instantiate(leafParticles);
          //make sure to turn it on as soon it is generated
          particleInstance.GetComponent<ParticleSystem>().Play();
          //move the leaves to be where the player fish is
          particleInstance.transform.position = this.transform.position;
          // The effect copies the player's rotation as well as position.
          particleInstance.transform.rotation = this.transform.rotation;
          //turn the flag on to never return to this step
          particlesActivated = true;

          // After 5 s the flag resets, so a knocked-out player still off screen gets another
          // burst.
          StartCoroutine(ResetParticles());



        }
      }
    }
  }

  IEnumerator ResetParticles()
  {
    yield return new WaitForSeconds(5);
    particlesActivated = false;
  }
}
