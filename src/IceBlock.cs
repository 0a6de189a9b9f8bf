/*
 * Orbits this ice block around Point at rotateRadius, advancing rotateSpeed degrees per second,
 * and Point must be set before the first Update. SetStartingAngle spreads several blocks evenly
 * around the circle.
 */
using UnityEngine;

public class IceBlock : MonoBehaviour
{
    [SerializeField] float rotateRadius = 1f;
    [SerializeField] float rotateSpeed = 5f;
    float angle;
    [HideInInspector]
    public Transform Point;

    void Update()
    {
        Circle();
    }


    void Circle()
    {
        angle += rotateSpeed * Time.deltaTime;
        Vector2 offset = new Vector2(Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad)) * rotateRadius;
        transform.position = (Vector2)Point.position + offset;
    }
    public void SetStartingAngle(float iceIndex, float totalNumberOfIceBlocks)
    {
        // Float division, so 3 blocks get 120 degrees each and index 2 starts at 240.
        float oneBlocksAngle = 360 / totalNumberOfIceBlocks;
        angle = iceIndex * oneBlocksAngle;
    }
}
