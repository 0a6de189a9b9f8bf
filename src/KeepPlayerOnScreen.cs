using UnityEngine;

/// <summary>
/// Clamps the player inside the main camera's view, inset by half the collider size.
/// </summary>
public class KeepPlayerOnScreen : MonoBehaviour {

  // Screen clamping
  // Vector to store our onScreen position
  private Vector3 onScreenPos;

  // Camera bounds
  private Vector3 bottomLeftWorldCoordinates;
  private Vector3 topRightWorldCoordinates;
  private Vector3 movementRangeMin;
  private Vector3 movementRangeMax;

  // The collider
  private BoxCollider2D collider;

  // Store our audio manager
  private AudioManager audioManager;

  // Use this for initialization
  void Start() {
    // Store our audio manager
    audioManager = AudioManager.instance;

    // Get our collider
    collider = GetComponent<BoxCollider2D>();
    // Store the main camera's screen movement range
    bottomLeftWorldCoordinates = Camera.main.ViewportToWorldPoint(Vector3.zero);
    // The view bounds are read only once, so later camera moves or zooms do not change them.
    topRightWorldCoordinates = Camera.main.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, 0.0f));
    // Rectifying the two sides based off the collider
    movementRangeMin = bottomLeftWorldCoordinates + collider.bounds.extents;
    // Insetting by the extents keeps the whole collider, not only its centre, on screen.
    movementRangeMax = topRightWorldCoordinates - collider.bounds.extents;
  }

  // Update is called once per frame
  void Update() {
    //set the vector3 to represent our position
    onScreenPos = transform.position;

    //clamp the range of the player onto the screen
    onScreenPos.x = Mathf.Clamp(transform.position.x, movementRangeMin.x, movementRangeMax.x);
    // The top limit is raised by 0.8 units, letting the player go a little past the top edge.
    onScreenPos.y = Mathf.Clamp(transform.position.y, movementRangeMin.y, movementRangeMax.y + 0.8f);

    //move the player to reflect that 
    transform.position = onScreenPos;
  }
}
