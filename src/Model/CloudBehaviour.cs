/*
 * Spawns random cloud prefabs as children at a random height, scrolls them left by speed times the
 * ship's per-frame distance, and destroys those past cutoff. All of it halts while the game is
 * paused.
 */
using UnityEngine;

public class CloudBehaviour : MonoBehaviour
{
    public float minY, maxY, cutoff, minTime, maxTime;
    public Transform[] prefabs;
    public float speed;
    private float nextIn;
    private GameManager gm;

    private void Start()
    {
        gm = GameManager.get();
    }
    private void Update()
    {
        if (!gm.Paused())
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                var t = transform.GetChild(i);
                t.position = new Vector3(t.position.x + -speed * gm.speed, t.position.y, t.position.z);
                if (t.localPosition.x < cutoff)
                    Destroy(t.gameObject);
            }

            // The spawn countdown drops by speed on each unpaused frame, so spawn spacing is
            // counted in frames rather than seconds.
            nextIn -= speed;
            if (nextIn < 0)
            {
                Instantiate(prefabs[Random.Range(0, prefabs.Length)], transform).localPosition = new Vector3(0, Random.Range(minY, maxY), 0);
                nextIn += Random.Range(minTime, maxTime);
            }
        }
    }
}
