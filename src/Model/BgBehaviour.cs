/*
 * Colours each vertex of its mesh from red at uv.x 0 to green at uv.x 1, once at start.
 */
using UnityEngine;

public class BgBehaviour : MonoBehaviour
{
    private void Start()
    {
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        Vector2[] uv = mesh.uv;
        Color[] colors = new Color[uv.Length];
        for (int i = 0; i < uv.Length; i++)
        {
            colors[i] = Color.Lerp(Color.red, Color.green, uv[i].x);
        }

        mesh.colors = colors;
    }
}
