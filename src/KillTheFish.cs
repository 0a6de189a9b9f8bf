/*
 * Destroys any object that enters this trigger while on layer fishLayer, which is 9 by default.
 */
using UnityEngine;

public class KillTheFish : MonoBehaviour
{
    [SerializeField]
    int fishLayer = 9;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == fishLayer)
        {
            Destroy(collision.gameObject);
        }
    }
}
