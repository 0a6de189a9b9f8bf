/*
 * Shows a particle arrow on the player. While the arrow is visible, it turns each frame to the
 * parent MovePlayer's move direction and grows with the parent PlayerSlap's charge. ShowArrow and
 * HideArrow start or stop the particles and switch that per-frame work on or off.
 */
using UnityEngine;
using DG.Tweening;

public class DirectionalUI : MonoBehaviour
{
    [HideInInspector]
    public Vector2 Dir;
    Vector2 keyDir;
    private ParticleSystem arrowParticles;
    private MovePlayer move;
    private PlayerSlap slap;
    private bool arrowIsVisible;
    private AudioManager audioManager;

    // Start is called before the first frame update
    void Start()
    {
        audioManager = AudioManager.instance;
        arrowParticles = GetComponent<ParticleSystem>();
        move = GetComponentInParent<MovePlayer>();
        slap = GetComponentInParent<PlayerSlap>();
    }

    // Update is called once per frame
    void Update()
    {
        if (arrowIsVisible)
        {
            RotateArrow();
            ScaleArrowSize();
        }
    }

    private void ScaleArrowSize()
    {
        // The charge is truncated to whole seconds, so 1.7 picks case 1 and tweens the shape scale
        // from 1 to 2 over 0.2s. A value of 3 or more matches no case and leaves the scale as it
        // was. A new tween starts on every visible frame.
        switch ((int)slap.ChargeTimer)
        {
            case 0:
                DOVirtual.Float(1, 1, 0.2f, SetArrowScale);
                break;
            case 1:
                DOVirtual.Float(1, 2, 0.2f, SetArrowScale);
                break;
            case 2:
                DOVirtual.Float(2, 4, 0.2f, SetArrowScale);
                break;
        }
    }

    private void SetArrowScale(float scale)
    {
        ParticleSystem.ShapeModule shape = arrowParticles.shape;
        shape.scale = new Vector3(scale, scale, 1);
    }

    void RotateArrow()
    {
        Dir = move.GetMoveDir();
        Quaternion targetRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Atan2(-Dir.x, Dir.y) * Mathf.Rad2Deg));
        // With t = 1 the slerp returns targetRotation outright, so the arrow snaps to the move
        // direction.
        arrowParticles.transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, 1f);
    }

    public void ShowArrow()
    {
        arrowParticles.Play();
        arrowIsVisible = true;
    }

    public void HideArrow()
    {
        arrowParticles.Stop();
        arrowIsVisible = false;
    }
}
