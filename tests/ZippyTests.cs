/*
 * Tests a procedural ring mesh component, a terrain manager and several small behaviours through a
 * test host that builds objects, advances frames and reports drawn gizmos. Most ring tests start
 * from Radial, which sets a 90-degree, four-step, zero-width ring and lets each test override
 * fields before the build finishes. The expected vertex and index counts are traced from those
 * settings. Changing a field such as UVType or fixedResolution does not show up by itself, so
 * those tests call SetDegrees or SetColor to rebuild the mesh before checking it. Behaviour tests
 * advance time with Host.Step and Host.Run and compare positions, rotations or text after known
 * durations.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using UV = ZippyRadial2D.UVEnum;

public class ZippyTests : EngineTest
{
    /// <summary>
    /// Compares vectors by distance, with a tolerance of 1e-3 to absorb trigonometric rounding in
    /// the generated vertices.
    /// </summary>
    static void Near(Vector3 e, Vector3 a) => Assert.True((e - a).magnitude < 1e-3f, $"{e} != {a}");
    /// <summary>
    /// Unit vector in the XY plane at the given angle in degrees, with z left at 0; Dir(90) is
    /// about (0, 1, 0).
    /// </summary>
    static Vector3 Dir(float deg) => new Vector3(Mathf.Cos(deg * Mathf.Deg2Rad), Mathf.Sin(deg * Mathf.Deg2Rad));
    /// <summary>
    /// Pairs the vertex count with the triangle index count, which is three times the number of
    /// triangles.
    /// </summary>
    static (int, int) Counts(ZippyRadial2D z) => (z.mesh.vertices.Length, z.mesh.triangles.Length);

    /// <summary>
    /// Ring defaults of zero width, four steps and 90 degrees are applied first. The override
    /// callback runs inside the same build callback, so whatever it sets is in place before the
    /// build completes.
    /// </summary>
    static ZippyRadial2D Radial(Action<ZippyRadial2D> set)
    {
        ZippyRadial2D z = null;
        Host.Build(() => { z = new GameObject("R").AddComponent<ZippyRadial2D>(); z.width = 0; z.resolution = 4; z.degrees = 90; set(z); });
        return z;
    }

    /// <summary>
    /// Places the terrain at (x, 1) and gives it n points at (i, i²); with n = 5 the points are
    /// (0,0), (1,1), (2,4), (3,9) and (4,16).
    /// </summary>
    static ZippyTerrain2D Terrain(float x, int n)
    {
        var t = new GameObject("T").AddComponent<ZippyTerrain2D>();
        t.transform.position = new Vector3(x, 1);
        for (int i = 0; i < n; i++) t.points.Add(new Vector2(i, i * i));
        return t;
    }

    static TerrainDataSO Data() => ScriptableObject.CreateInstance<TerrainDataSO>();

    [Fact]
    public void TerrainManagerMovesTerrainsHomeStoresEveryOtherPointAndDrawsThem()
    {
        TerrainManager m = null;
        Host.Build(() =>
        {
            m = new GameObject("M").AddComponent<TerrainManager>();
            m.zippyTerrains = new() { Terrain(3, 5), Terrain(-2, 3) };
            m.terrainDataSOs = new() { Data(), Data() };
        });
        // Both terrains were placed away from the origin, and building the manager resets them to
        // zero.
        Assert.All(m.zippyTerrains, t => Assert.Equal(Vector3.zero, t.transform.position));
        // The terrain with 5 points keeps indices 0, 2 and 4, giving 3 points; the terrain with 3
        // points keeps 0 and 2, giving 2.
        Assert.Equal(new[] { 3, 2 }, m.terrainDataSOs.Select(d => d.points.Count));
        // Gizmo endpoints are the kept points with z set to -1. The first data set draws two red
        // segments and the second draws one.
        Vector3 a = new(0, 0, -1), b = new(2, 4, -1), c = new(4, 16, -1);
        Assert.Equal(new[] { (a, b, Color.red), (b, c, Color.red), (a, b, Color.red) }, Host.DrawGizmos());
    }

    [Fact]
    public void PopulateKeepsEveryOtherPointReplacingOldOnes()
    {
        TerrainManager m = null; ZippyTerrain2D t = null; var so = Data();
        Host.Build(() => { t = Terrain(0, 6); m = new GameObject("M").AddComponent<TerrainManager>(); m.zippyTerrains = new() { t }; m.terrainDataSOs = new() { so }; });
        // The data asset was already filled during the build. Repopulating still yields 3 points
        // rather than 6, so old points are replaced and not appended.
        m.PopulateTerrainDataSO(so, t);
        Assert.Equal(new[] { 0f, 2, 4 }, so.points.Select(p => p.x));
    }

    [Fact]
    public void RadialBuildsRingOnAwakeAndSetDegreesAndSetColorRebuildIt()
    {
        var z = Radial(r =>
        {
            r.radius1 = 0.5f; r.color = Color.red; r.UVType = UV.Fill;
            r.colliderType = ZippyRadial2D.ColliderEnum.Polygon; r.colliderResolution = 4; r.sortingOrder = 3; r.sortingLayer = 2;
        });
        Mesh mesh = z.GetComponent<MeshFilter>().sharedMesh;
        Assert.Same(z.mesh, mesh);
        // Four steps give 5 outer and 5 inner vertices, making 10. Each step is two triangles, so
        // 4 × 2 × 3 gives 24 indices.
        Assert.Equal((10, 24), Counts(z));
        Assert.Equal(new[] { 9, 1, 0, 8, 1, 9 }, mesh.triangles.Take(6));
        // Outer vertices 0 to 4 run from 0° to 90° at radius 1. Inner vertices 5 to 9 run back
        // from 90° to 0° at radius 0.5, so vertex 9 sits under vertex 0.
        Near(Dir(0), mesh.vertices[0]);
        Near(Dir(90), mesh.vertices[4]);
        Near(Dir(90) / 2, mesh.vertices[5]);
        Near(Dir(0) / 2, mesh.vertices[9]);
        Assert.Equal(10, mesh.uv.Length);
        Assert.Equal(Enumerable.Repeat(Color.red, 10), mesh.colors);
        var pc = z.GetComponent<PolygonCollider2D>();
        Assert.True(pc.enabled);
        // Because the outer edge runs forward and the inner edge runs back, the vertex list in
        // order is already a closed outline, and the polygon collider uses it directly.
        Assert.Equal(mesh.vertices.Select(v => (Vector2)v), pc.points);
        var mr = z.GetComponent<MeshRenderer>();
        Assert.Equal((3, 2), (mr.sortingOrder, mr.sortingLayerID));
        z.SetDegrees(180);
        Near(Dir(180), z.mesh.vertices[4]);
        // Collider point 5 also moved to 180° at half radius, so SetDegrees rebuilds the collider
        // as well as the mesh.
        Near(Dir(180) / 2, pc.points[5]);
        z.SetColor(Color.white);
        Assert.Equal(Enumerable.Repeat(Color.white, 10), z.mesh.colors);
        // Width pulls both radii together whichever is larger, so swapped radii give the same ring.
        var rings = new[] { (1f, 2f), (2f, 1f) }.Select(p => Radial(r => { (r.radius1, r.radius2) = p; r.width = 0.5f; r.colliderType = ZippyRadial2D.ColliderEnum.Polygon; })).ToArray();
        // With radii 1 and 2 and a width of 0.5, the outer edge lands at 1.5 and the inner edge at
        // 1.25.
        Near(Dir(0) * 1.5f, rings[1].mesh.vertices[0]);
        Near(Dir(0) * 1.25f, rings[1].mesh.vertices[9]);
        Assert.Equal(rings[0].mesh.vertices, rings[1].mesh.vertices);
        Assert.Equal(rings[0].GetComponent<PolygonCollider2D>().points, rings[1].GetComponent<PolygonCollider2D>().points);
    }

    [Fact]
    public void FixedResolutionKeepsStepsWhileScaledFollowsDegrees()
    {
        var z = Radial(r => { r.resolution = 250; r.fixedResolution = false; });
        // In scaled mode at 90 degrees the ring has 63 steps: 64 vertices per edge gives 128, and
        // 63 × 6 gives 378 indices.
        Assert.Equal((128, 378), Counts(z));
        z.SetDegrees(-90);
        // At -90 degrees it has 62 steps, giving 124 plus 2 = 126 vertices and 372 indices.
        Assert.Equal((126, 372), Counts(z));
        z.fixedResolution = true;
        z.SetDegrees(90);
        // In fixed mode all 250 steps are used whatever the degrees: 2 × 251 = 502 vertices and
        // 250 × 6 = 1500 indices.
        Assert.Equal((502, 1500), Counts(z));
    }

    [Fact]
    public void UVTypesFillStretchAndNone()
    {
        var z = Radial(r => { r.radius1 = 2; r.UVType = UV.Fill; });
        // Fill maps positions into a square centred on (0.5, 0.5). The outer vertices at 0° and
        // 90° reach the texture edge at u = 1 and v = 1, and inner vertex 9 lies halfway to that
        // edge, at u = 0.75.
        Near(new Vector2(1, 0.5f), z.mesh.uv[0]);
        Near(new Vector2(0.5f, 1), z.mesh.uv[4]);
        Near(new Vector2(0.75f, 0.5f), z.mesh.uv[9]);
        z.UVType = UV.Stretch;
        // The new UV type only takes effect once SetDegrees rebuilds the mesh.
        z.SetDegrees(90);
        // Stretch spreads u from 0 to 1 evenly across the 4 steps of the outer edge, with v = 0 on
        // that edge and v = 1 on the inner one.
        for (int i = 0; i <= 4; i++) Near(new Vector2(i / 4f, 0), z.mesh.uv[i]);
        Assert.All(z.mesh.uv.Skip(5), uv => Assert.Equal(1, uv.y));
        z.stretchWithDegrees = true;
        z.SetDegrees(180);
        // With stretchWithDegrees, u is scaled by the sweep: at 180 degrees the last outer vertex
        // gets u = 0.5 rather than 1.
        Near(new Vector2(0.5f, 0), z.mesh.uv[4]);
        z.UVType = UV.None;
        z.SetDegrees(180);
        // With None, the UV array may be empty or null, so null is treated as empty here.
        Assert.Empty(z.mesh.uv ?? new Vector2[0]);
    }

    [Fact]
    public void OnlyOuterRadiusGivesStepsPlusOneVertices()
    {
        var z = Radial(r => r.onlyOuterRadius = true);
        // Only the 5 outer vertices exist, yet the index count stays at 24, and every index points
        // into those 5.
        Assert.Equal((5, 24), Counts(z));
        Assert.All(z.mesh.vertices, v => Assert.Equal(1, v.magnitude, 4));
        Assert.All(z.mesh.triangles, i => Assert.InRange(i, 0, 4));
    }

    [Fact]
    public void ZeroDegreesOrZeroStepsLeaveAnEmptyMesh()
    {
        var z = Radial(r => r.degrees = 0);
        // Even an empty result stays assigned to the MeshFilter.
        Assert.Same(z.mesh, z.GetComponent<MeshFilter>().sharedMesh);
        Assert.Equal((0, 0), Counts(z));
        // At -1 degree in scaled mode, 250 steps scale down to none, so the mesh is empty.
        z = Radial(r => { r.degrees = -1; r.resolution = 250; r.fixedResolution = false; });
        Assert.Equal((0, 0), Counts(z));
    }

    [Fact]
    public void ExampleUsageStepsDegreesBetweenLimitsAndTurns()
    {
        var z = Radial(r => { var u = r.gameObject.AddComponent<ZippyRadial2DExampleUsage>(); u.min = u.startDegree = 10; u.max = 30; });
        Host.Step();
        // The first frame only applies startDegree.
        Assert.Equal(10, z.degrees);
        var seen = Enumerable.Range(0, 5).Select(_ => { Host.Step(); return z.degrees; }).ToArray();
        // Each later frame moves the sweep by 10 degrees and turns back on reaching min or max:
        // 20, 30, 20, 10, 20.
        Assert.Equal(new[] { 20f, 30, 20, 10, 20 }, seen);
        Near(Dir(20), z.mesh.vertices[4]);
        // The object's right axis ends at 50 degrees, so this component also rotates the transform
        // while it changes the sweep.
        Near(Dir(50), z.transform.right);
    }

    [Fact]
    public void SetColorFollowsGradientAndWrapsAtOne()
    {
        var g = new Gradient();
        g.SetKeys(new[] { new GradientColorKey(new Color(0, 0, 0), 0), new GradientColorKey(Color.red, 1) }, new[] { new GradientAlphaKey(1, 0) });
        var z = Radial(r => { var s = r.gameObject.AddComponent<ZippyRadial2DSetColor>(); s.gradientColor = g; s.speed = 25; });
        Host.Step();
        // Red is read from inner vertex 9 and rounded to 3 places to absorb gradient interpolation
        // error.
        var seen = Enumerable.Range(0, 5).Select(_ => { Host.Step(); return (float)Math.Round(z.mesh.colors[9].r, 3); });
        // The colour climbs a quarter of the gradient per frame, and after reaching 1 it starts
        // again at 0.25.
        Assert.Equal(new[] { 0.25f, 0.5f, 0.75f, 1, 0.25f }, seen);
    }

    [Fact]
    public void RollingBallTorqueIsMinus50TimesHorizontal()
    {
        Rigidbody2D rb = null;
        Host.Build(() => { var b = new GameObject("B"); rb = b.AddComponent<Rigidbody2D>(); b.AddComponent<ZippyTerrain2DRollingBall>(); });
        Host.SetAxis("Horizontal", 1);
        Host.Run(0.04f, 0.02f);
        // Rigidbody2D reports angular velocity in degrees per second, hence the Rad2Deg factor in
        // the expected values.
        Assert.Equal(-50 * 0.02f * Mathf.Rad2Deg, rb.angularVelocity, 3);
        Host.SetAxis("Horizontal", -0.5f);
        Host.Run(0.04f, 0.02f);
        Assert.Equal(-75 * 0.02f * Mathf.Rad2Deg, rb.angularVelocity, 3);
    }

    [Fact]
    public void MoveToMousePosGoesToClickStopsNearMovesOnBeyondThree()
    {
        MoveToMousePos m = null;
        Host.Build(() =>
        {
            var cam = new GameObject("C").AddComponent<Camera>();
            cam.tag = "MainCamera"; cam.transform.position = new Vector3(0, 0, -10); cam.orthographicSize = 9;
            // A large 3D box gives the mouse ray something to hit.
            new GameObject("G").AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
            m = new GameObject("M").AddComponent<MoveToMousePos>();
            m.spriteTransform = new GameObject("S").transform;
        });
        Host.SetMousePosition(new Vector3(1440, 540));
        Host.SetMouseButton(0, true);
        Host.Run(0.1f);
        Host.SetMouseButton(0, false);
        Host.SetMousePosition(new Vector3(480, 540));
        // One 0.1 s click has already turned the object towards positive x and started it moving.
        // The mouse is moved afterwards without a click, so the target does not change.
        Assert.True(m.transform.up.x > 0.9f && m.transform.position.x > 0);
        Host.Run(4);
        Vector3 stop = m.transform.position;
        // The click pixel is expected to map near world (8, 0), and the object stops within 1 unit
        // of it.
        Assert.InRange(Vector2.Distance(stop, new Vector2(8, 0)), 0, 1);
        Host.Run(0.5f);
        // Once stopped, the object does not creep.
        Assert.Equal(stop, m.transform.position);
        Host.SetMouseButton(0, true);
        Host.Run(1);
        // A new click at the second mouse position sends it back more than 1 unit towards negative
        // x.
        Assert.True(m.transform.position.x < stop.x - 1);
    }

    static ChildObjectBrowser Browser()
    {
        ChildObjectBrowser b = null;
        Host.Build(() => { b = new GameObject("B").AddComponent<ChildObjectBrowser>(); for (int i = 0; i < 3; i++) new GameObject("C").transform.parent = b.transform; });
        return b;
    }

    /// <summary>
    /// Moves by next, then checks that exactly one of the three children is active and that it is
    /// the one at index shown.
    /// </summary>
    static void Shown(ChildObjectBrowser b, int next, int shown)
    {
        b.NextChild(next);
        for (int i = 0; i < 3; i++) Assert.Equal(i == shown, b.transform.GetChild(i).gameObject.activeSelf);
    }

    [Fact]
    public void ChildObjectBrowserShowsOnlyNextOrPreviousChild()
    {
        var b = Browser();
        // The browser starts on child 0, since one step forward shows child 1.
        Shown(b, 1, 1);
        Shown(b, 1, 2);
        Shown(b, -1, 1);
    }

    [Fact]
    public void ChildObjectBrowserWrapsBothWays()
    {
        var b = Browser();
        // Going back from child 0 wraps to child 2, and going forward from child 2 wraps to child
        // 0.
        Shown(b, -1, 2);
        Shown(b, 1, 0);
    }

    [Fact]
    public void TextMeshFPSWritesAverageEveryHalfSecondSecondOneGoes()
    {
        TextMeshFPS a = null, b = null;
        Host.Build(() => { a = new GameObject("A", typeof(TextMesh)).AddComponent<TextMeshFPS>(); b = new GameObject("B", typeof(TextMesh)).AddComponent<TextMeshFPS>(); });
        Host.Run(0.375f, 0.125f);
        var tm = a.GetComponent<TextMesh>();
        // Of two counters, the second is destroyed and the first survives. No text is written
        // during the first 0.375 s.
        Assert.True(b == null && a != null && tm.text == null);
        Host.Step(0.25f);
        // After 0.625 s the text is written, formatted with two decimals.
        Assert.Equal("7.00", tm.text);
    }

    [Fact]
    public void WiggleMovesToPointsNearStartRepickedEveryQuarterSecond()
    {
        Wiggle w = null;
        Host.Build(() => { w = new GameObject("W").AddComponent<Wiggle>(); w.transform.position = new Vector3(3, 2); w.speed = 20; });
        Host.Run(0.1f);
        Vector3 p = w.transform.position;
        Host.Run(0.1f);
        // Having reached its target, the object stays put until the next pick.
        Assert.Equal(p, w.transform.position);
        Host.Run(0.25f);
        Assert.NotEqual(p, w.transform.position);
        // The first and the repicked positions both lie within 0.5 of the start on each axis.
        foreach (Vector3 q in new[] { p, w.transform.position }) Assert.True(Math.Abs(q.x - 3) <= .5f && Math.Abs(q.y - 2) <= .5f);
    }

    [Fact]
    public void RotateTurnsSpeedDegreesASecondAboutZ()
    {
        Rotate r = null;
        Host.Build(() => { r = new GameObject("R").AddComponent<Rotate>(); r.speed = 90; });
        Host.Run(1);
        // At 90 degrees per second, one second turns the right axis onto world up.
        Near(Vector3.up, r.transform.right);
    }
}
