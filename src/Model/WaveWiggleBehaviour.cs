/*
 * Moves the object around a circle of the given radius about center, advancing speed radians per
 * second. It stops while paused but keeps moving if gm is null.
 */
using UnityEngine;

public class WaveWiggleBehaviour : MonoBehaviour
{
    public float speed;
    public float radius;
    public Vector3 center;
    private float currentAngle;
    private GameManager gm;
    
    void Start()
    {
        gm = GameManager.get();
    }
    
    void Update()
    {
        if (gm == null || !gm.Paused())
        {
            currentAngle += speed * Time.deltaTime;
            var offset = new Vector3(Mathf.Sin(currentAngle), Mathf.Cos(currentAngle), 0) * radius;
            transform.localPosition = center + offset;
        }
    }
}
