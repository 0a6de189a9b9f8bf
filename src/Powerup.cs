/*
 * Serializable data for one powerup: its name, its duration in seconds, its stacking type and its
 * HUD sprite. Start and End fire its UnityEvent actions when they are set.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class Powerup
{
    
    [SerializeField]
    public string name;
    [SerializeField]
    public float duration;
    [SerializeField]
    public PowerupType Type;
    [SerializeField]
    public Sprite sprite;

    [SerializeField]
    public UnityEvent startAction, endAction;


    public enum PowerupType
    {
        /// <summary>
        /// Stacking powerups run Start again on a repeat pickup, while nonstacking ones only have
        /// their timer refreshed.
        /// </summary>
        stacking = 0,
        nonstacking
    }

    public Powerup()
    {
    }

    public void End()
    {
        if (endAction != null)
        {
            endAction.Invoke();
        }
    }

    public void Start()
    {
        if (startAction != null)
        {
            startAction.Invoke();
        }
    }
}
