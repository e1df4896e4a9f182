/*
 * Rocks the ship by easing its local rotation toward a random Euler target within the min and max
 * ranges. It picks a new target once within goalThresh degrees and freezes while paused.
 */
using UnityEngine;

public class ShipWiggleBehaviour : MonoBehaviour
{
    public float minX, maxX, minY, maxY, minZ, maxZ;
    private Quaternion goal;
    public float speed;
    public float goalThresh;
    private GameManager gm;

    private void Start()
    {
        gm = GameManager.get();
        goal = Quaternion.Euler(Random.Range(minX, maxX),Random.Range(minY, maxY),Random.Range(minZ, maxZ));
    }
    void Update()
    {
        if (!gm.Paused())
        {
            if (Mathf.Abs(Quaternion.Angle(goal, transform.localRotation)) <= goalThresh)
            {
                goal = Quaternion.Euler(Random.Range(minX, maxX), Random.Range(minY, maxY), Random.Range(minZ, maxZ));
            }
            // Lerping by speed times delta each frame makes the motion slow as the target nears.
            transform.localRotation = Quaternion.Lerp(transform.localRotation, goal, speed * Time.deltaTime);
        }
    }
}
