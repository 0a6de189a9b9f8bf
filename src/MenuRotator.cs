using UnityEngine;

public class MenuRotator : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // A fixed step per frame, so the spin speed follows the frame rate.
        transform.Rotate(0.0f, 0.0f, 0.1f);   
    }
}
