/*
 * Stores terrain points as float x/y pairs in an asset created from the editor menu, using a small
 * class Unity can serialize in place of Vector2.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Vector2Serializable
{
    public float x;
    public float y;

    public Vector2Serializable(Vector2 v2)
    {
        x = v2.x;
        y = v2.y;
    }

    public Vector2 ToVector2()
    {
        return new Vector2(x, y);
    }
}

[CreateAssetMenu(fileName = "TerrainData", menuName = "Terrain/Create Terrain Data", order = 1)]
public class TerrainDataSO : ScriptableObject
{
    public List<Vector2Serializable> points = new List<Vector2Serializable>();
}
