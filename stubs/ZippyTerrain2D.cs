// Stand-in for ZippyTerrain2D, the terrain of the outside asset that ZippyRadial2D comes from:
// it keeps the terrain's points and puts an edge collider through them, the ground that the terrain
// stands for.
using System.Collections.Generic;
using UnityEngine;

public class ZippyTerrain2D : MonoBehaviour
{
    public List<Vector2> points = new List<Vector2>();

    void Awake()
    {
        gameObject.AddComponent<EdgeCollider2D>().points = points.ToArray();
    }
}
