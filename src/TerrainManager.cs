/*
 * On Awake, moves each listed terrain object to the origin and copies every other point of its
 * points list into the data asset at the same index; the editor then draws the stored points as
 * red gizmo lines. Because the lists are paired by index, terrainDataSOs needs at least as many
 * entries as zippyTerrains.
 */
using System.Collections.Generic;
using UnityEngine;

public class TerrainManager : MonoBehaviour
{
    public List<ZippyTerrain2D> zippyTerrains;

    public List<TerrainDataSO> terrainDataSOs;

    public void PopulateTerrainDataSO(TerrainDataSO dataSO, ZippyTerrain2D zippyTerrain)
    {
        dataSO.points.Clear();
        // Starts true so the first point is kept, and toggling keeps indices 0, 2, 4…; for
        // example, 5 points give 3 stored points.
        bool isSkip = true;
        foreach (Vector2 point in zippyTerrain.points)
        {
            if (isSkip)
            {
                dataSO.points.Add(new Vector2Serializable(point));
            }
            isSkip = !isSkip;
        }
    }

    void Awake()
    {
        for (int i = 0; i < zippyTerrains.Count; i++)
        {
            zippyTerrains[i].gameObject.transform.position = new Vector3(0, 0, 0);
        }
        
        for (int i = 0; i < zippyTerrains.Count; i++)
        {
            PopulateTerrainDataSO(terrainDataSOs[i], zippyTerrains[i]);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        for (int i = 0; i < terrainDataSOs.Count; i++)
        {
            for (int j = 0; j < terrainDataSOs[i].points.Count; j++)
            {
                // Each stored point after the first is joined to the one before it, drawn at z =
                // -1.
                if (j != 0)
                {
                    Vector3 firstPoint = new Vector3(terrainDataSOs[i].points[j-1].x, terrainDataSOs[i].points[j-1].y , -1);
                    Vector3 secondPoint = new Vector3(terrainDataSOs[i].points[j].x, terrainDataSOs[i].points[j].y, -1);
                    Gizmos.DrawLine(firstPoint, secondPoint);
                }
            }
        }
    }

}
