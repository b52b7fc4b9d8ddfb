/*
 * Checks the mesh builders for traces, wires, nine-patches and raw meshes, the link components
 * that rebuild those meshes in a scene, and small bounds and array helpers. Builder tests call
 * static generators on the bent three-point line L and compare vertex and index counts and sample
 * values. Scene tests go through Board, which wires a Battery, a link and a Led under a Circuit
 * and adds a SegmentsBuilder to the link. Each then calls UpdateSegments or waits frames and
 * inspects the children and meshes produced. Fields are set by name through Kit and Host.Set, so
 * the names must match the components' serialized fields.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GeometryTests : WorldTest
{
    static Vector3 V(float x, float y, float z = 0) { return new Vector3(x, y, z); }
    /// <summary>
    /// The names let asserts read which material ended up where, as G5 does with a copy.
    /// </summary>
    static Material Mat(string name) { return new Material(Shader.Find("S")) { name = name }; }
    static readonly Vector2 One = new Vector2(1, 1);
    /// <summary>
    /// An L-shaped path: along x to (1, 0), then up to (1, 1), with one 90° bend and a total length
    /// of 2.
    /// </summary>
    static readonly Vector3[] L = { V(0, 0), V(1, 0), V(1, 1) };

    // Battery -> link -> Led on a board under the main camera; the link's end connector is its child "End".
    static SegmentsBuilder Board<T>(float endX, Action<GameObject> more, params object[] fields) where T : DirectLinkBase
    {
        SegmentsBuilder sb = null;
        Kit.Scene("Board", () =>
        {
            var cam = Kit.Go("Camera").Add<Camera>();
            // Tagged as the main camera and placed at z -1, facing the board at z 0.
            cam.tag = "MainCamera";
            cam.transform.position = V(0, 0, -1);
            var board = Kit.Go("Board").Add<Circuit>();
            var link = Kit.Go("Link", board.transform);
            var end = Kit.Go("End", link.transform);
            // End lies endX to the right of the link and is the Led's input connector, so the
            // link's path ends there.
            end.transform.localPosition = V(endX, 0);
            var led = Kit.Part<Led>("Led", board.transform, "_InputConnector", end.transform, "_OnMesh", Kit.Go("On"), "_OffMesh", Kit.Go("Off"));
            var l = link.Add<T>("_Outgoing", new OutConnection(led, 0));
            // The Battery's output connector Start sits at the board origin, so the link runs from
            // (0, 0) to End.
            Kit.Part<Battery>("Battery", board.transform, "_OutputConnector", Kit.Go("Start", board.transform).transform, "_Outgoing", new OutConnection(l, 0));
            // Extra field pairs follow the routing root and the trace material, so callers can add
            // wire parameters, board materials or a segment prefab.
            sb = link.Add<SegmentsBuilder>(new object[] { "_RoutingPointsRoot", Kit.Go("Routing", link.transform).transform, "_TraceMaterial", Mat("T") }.Concat(fields).ToArray());
            more?.Invoke(link);
        });
        return sb;
    }

    /// <summary>
    /// One routing point at (0.1, 0.04) under Routing bends the path between start and end.
    /// </summary>
    static void Bend(GameObject link) { Kit.Go("R", link.transform.Find("Routing")).transform.localPosition = V(0.1f, 0.04f); }

    static SegmentsBuilder WireBoard(float endX, Action<GameObject> more = null)
    {
        var sb = Board<Wire>(endX, more, "_WireParameters", new WireGenerationParameters { InnerMaterial = Mat("I"), InnerVisibleLength = .02f });
        // Cutable is set after the scene is built so that clicks can cut the wire.
        sb.GetComponent<Wire>().Cutable = true;
        return sb;
    }

    [Fact]
    public void G1_TraceMeshes()
    {
        // For L with 0.1 and 0.5: 12 vertices and 36 indices. uv y reaches 2 at the last vertex,
        // the length of L. Vertex 5 lies 0.05√2 from the corner, the half of 0.1 scaled by √2 at a
        // 90° bend.
        var mesh = TraceMeshBuilder.GenerateMesh(L, Vector3.back, 0.1f, 0.5f);
        Assert.Equal(12, mesh.vertexCount);
        Assert.Equal(36, mesh.triangles.Length);
        Assert.Equal(2f, mesh.uv[11].y, 4);
        Assert.Equal(0.05f * Mathf.Sqrt(2), Vector3.Distance(mesh.vertices[5], L[1]), 4);
        // The board mesh has the same 12 vertices but only 24 indices.
        var board = TraceMeshBuilder.GenerateBoardMesh(L, Vector3.back, 0.1f, 0.5f);
        Assert.Equal((12, 24), (board.vertexCount, board.triangles.Length));
        // The animation mesh has 6 vertices and 12 indices, and uv y again ends at 2.
        var current = TraceMeshBuilder.GenerateAnimationMesh(L, Vector3.back, 0.1f);
        Assert.Equal((6, 12, 2f), (current.vertexCount, current.triangles.Length, current.uv[5].y));
    }

    // The limits hold to first order (a step in t scaled by the ratio to the limit).
    static void AssertWithinLimits(Vector3[] pts, Vector3 start, Vector3 end)
    {
        Assert.Equal(start, pts[0]);
        Assert.Equal(end, pts.Last());
        for (int i = 1; i < pts.Length; i++)
        {
            // Each step stays under 0.115 and each turn under 13°, bounds a little above the 0.1
            // and 10 passed to GeneratePoints.
            Assert.True(Vector3.Distance(pts[i - 1], pts[i]) <= 0.115f);
            if (i > 1)
                Assert.True(Vector3.Angle(pts[i - 1] - pts[i - 2], pts[i] - pts[i - 1]) <= 13f);
        }
    }

    [Fact]
    public void G2_WirePointsAndTube()
    {
        // Leaves L[0] along +x and arrives at L[2] along +y.
        var pts = WireMeshBuilder.GeneratePoints(L[0], V(1, 0), L[2], V(0, 1), 0.1f, 10f);
        AssertWithinLimits(pts, L[0], L[2]);
        AssertWithinLimits(WireMeshBuilder.GeneratePoints(L, 0.1f, 10f), L[0], L[2]);
        // The same L with 1 and 4 gives 27 vertices and 72 indices, and the first normal points
        // left; with true as the last argument it gives 15 and 48.
        var mesh = WireMeshBuilder.GenerateMesh(L, 1f, 4);
        Assert.Equal((27, 72), (mesh.vertexCount, mesh.triangles.Length));
        Assert.Equal(Vector3.left, mesh.normals[0]);
        mesh = WireMeshBuilder.GenerateMesh(L, 1f, 4, true);
        Assert.Equal((15, 48), (mesh.vertexCount, mesh.triangles.Length));
    }

    [Fact]
    public void G3_MeshBuilder()
    {
        var plain = new MeshBuilder(4, 6);
        var uv2 = new MeshBuilder(4, 6, false, true);
        var full = new MeshBuilder(4, 6, true, true);
        var c = new Color32(1, 2, 3, 4);
        // An AddVert form that does not match the builder's setup throws: plain rejects the forms
        // with uv2 and colour, uv2 rejects the three-argument and tangent forms, and full rejects
        // the form without a tangent.
        Assert.Throws<Exception>(() => plain.AddVert(V(0, 0), V(0, 0), Vector2.zero, Vector2.zero, c));
        Assert.Throws<Exception>(() => plain.AddVert(V(0, 0), V(0, 0), new Vector4(), Vector2.zero, Vector2.zero, c));
        Assert.Throws<Exception>(() => uv2.AddVert(V(0, 0), V(0, 0), Vector2.zero));
        Assert.Throws<Exception>(() => uv2.AddVert(V(0, 0), V(0, 0), new Vector4(), Vector2.zero, Vector2.zero, c));
        Assert.Throws<Exception>(() => full.AddVert(V(0, 0), V(0, 0), Vector2.zero, Vector2.zero, c));
        full.AddVert(V(1, 1), V(0, 0), new Vector4(), One, One, c);
        for (int i = 0; i < 4; i++)
            uv2.AddVert(V(i, 1), Vector3.forward, One, V(2, 2), c);
        uv2.AddTriangle(0, 1, 2);
        // Four vertices and three indices give a bookmark of 4 vertices and 1 triangle.
        Assert.Equal(new MeshBookmark(4, 1), uv2.GetBookmark());
        // TriComparer orders by triangle count (1 > 0) and VertComparer by vertex count (4 < 9).
        Assert.True(new MeshBookmark.TriComparer().Compare(uv2.GetBookmark(), new MeshBookmark(9, 0)) > 0);
        Assert.True(new MeshBookmark.VertComparer().Compare(uv2.GetBookmark(), new MeshBookmark(9, 0)) < 0);
        // Flushing with 2, 3 and 4 scales positions, uv and uv2: vertex 3 goes from (3, 1) to (6,
        // 2), uv from One to 3, uv2 from (2, 2) to 8; the builder's lists are then empty.
        var mesh = uv2.Flush(MeshTopology.Triangles, 2f, 3f, 4f);
        Assert.Equal((V(6, 2), One * 3, One * 8, c.a), (mesh.vertices[3], mesh.uv[0], mesh.uv2[0], mesh.colors32[0].a));
        Assert.Equal(new[] { 0, 1, 2 }, mesh.triangles);
        Assert.Empty(uv2.Vertices);
        // Reading the mesh back with the same factors divides them out: (6, 2) returns to (3, 1),
        // uv to One and uv2 to (2, 2).
        var copy = new MeshBuilder(mesh, 2f, 3f, 4f);
        Assert.Equal((V(3, 1), One, V(2, 2)), (copy.Vertices[3], copy.UVs[0], (Vector3)copy.UV2s[0]));
        copy.AddVert(V(0, 0), V(0, 0), One, One, c);
        new MeshBuilder(new MeshBuilder(4, 6).Flush()).AddVert(V(0, 0), V(0, 0), One);
        plain.AddQuad(0, 1, 2, 3);
        // AddQuad leaves four entries in Tris, even on a builder with no vertices.
        Assert.Equal(4, plain.Tris.Count);
    }

    [Fact]
    public void G4_WireFollowsItsEnd()
    {
        Transform target = null;
        var sb = WireBoard(0.2f, link =>
        {
            target = Kit.Go("Target").transform;
            target.position = V(0.2f, 0);
            // WireFollowTransform moves End to follow Target.
            link.transform.Find("End").gameObject.Add<WireFollowTransform>("_Target", target);
        });
        Host.Wait(0.02f);
        Assert.NotNull(sb.InnerTube);
        var colliders = sb.OuterTube.GetComponentsInChildren<CapsuleCollider>();
        Assert.NotEmpty(colliders);
        // Every collider on the outer tube carries a LiveWire, which is what clicks hit to cut.
        Assert.All(colliders, col => Assert.NotNull(col.GetComponent<LiveWire>()));
        var tube = sb.OuterTube.GetComponent<MeshFilter>().sharedMesh;
        Host.Wait(0.02f);
        // While the target stays put the mesh object is kept; moving it builds a new mesh.
        Assert.Same(tube, sb.OuterTube.GetComponent<MeshFilter>().sharedMesh);
        target.position = V(0.3f, 0.1f);
        Host.Wait(0.02f);
        Assert.NotSame(tube, sb.OuterTube.GetComponent<MeshFilter>().sharedMesh);
        // The inner points now end at the target's new position.
        Assert.Equal(0.3f, sb.GeneratedTubeInnerPoints.Last().x, 4);
        Assert.Equal(0.1f, sb.GeneratedTubeInnerPoints.Last().y, 4);
        // The old colliders were replaced, and a destroyed Unity object compares equal to null.
        Assert.True(colliders[0] == null);
    }

    [Fact]
    public void G4_ClickCutsWireAndSplitsTube()
    {
        Scenes.Register();
        var sb = WireBoard(0.2f);
        sb.UpdateSegments(true);
        Host.Wait(0.04f);
        var cols = sb.OuterTube.GetComponentsInChildren<LiveWire>();
        var col = cols[cols.Length / 2].gameObject;
        // Hovering over a middle collider shows the cutter cursor; the click then cuts, clears the
        // cursor, hides both tubes and leaves two outer and two inner parts.
        Host.Hover(col);
        Host.Frame();
        Assert.Equal("Cutters1", Cursor.current.name);
        Host.Click(col);
        Host.Frame();
        Assert.True(sb.GetComponent<Wire>().IsCut);
        Assert.False(sb.OuterTube.gameObject.activeSelf || sb.InnerTube.gameObject.activeSelf);
        Assert.Null(Cursor.current);
        foreach (var part in new[] { "OuterPart1", "OuterPart2", "InnerPart1", "InnerPart2" })
            Assert.True(sb.transform.Find(part).GetComponent<MeshFilter>().sharedMesh.vertices.Max(v => Mathf.Abs(v.y)) > 0.02f, part);
    }

    [Fact]
    public void G4_TraceBuiltAndBoardMeshRemoved()
    {
        // A bent trace with both a board material and an animation material.
        var sb = Board<Trace>(0.2f, Bend, "_BoardMaterial", Mat("B"), "_AnimationMaterial", Mat("A"));
        sb.UpdateSegments(true);
        Assert.NotNull(sb.Mesh);
        Assert.Equal(48, sb.Mesh.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Assert.NotNull(sb.transform.Find("BoardMesh"));
        Assert.NotNull(sb.transform.Find(SegmentsBuilder.CurrentMeshName));
        Assert.True(sb.Mesh.GetComponentsInChildren<BoxCollider>().Length > 0);
        // With the board material cleared, a rebuild removes BoardMesh after a frame but keeps the
        // current mesh.
        Host.Set(sb, "_BoardMaterial", null);
        sb.UpdateSegments(true);
        Host.Frame();
        Assert.Null(sb.transform.Find("BoardMesh"));
        Assert.NotNull(sb.transform.Find(SegmentsBuilder.CurrentMeshName));
    }

    // A link placed off the board's origin: segments follow start (0, 0), routing point (0.15, 0.09) and end (0.25, 0.05) on the board.
    [Theory, InlineData(false), InlineData(true)]
    public void G4_SegmentsOnTheirPathRebuiltInPlace(bool isWire)
    {
        // Segments are UI Images with a Button, so a single segment can be clicked.
        var prefab = new GameObject("Seg", typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button));
        // The link moves to (0.05, 0.05) and gets the bend, putting End at (0.25, 0.05).
        Action<GameObject> moved = link => { link.transform.localPosition = V(0.05f, 0.05f); Bend(link); };
        var sb = isWire ? Board<Wire>(0.2f, moved, "_SegmentPrefab", prefab) : Board<Trace>(0.2f, moved, "_SegmentPrefab", prefab);
        sb.UpdateSegments(true);
        // The second call checks that a rebuild keeps the same six segments rather than adding
        // more.
        sb.UpdateSegments(true);
        Host.Frame();
        var segments = sb.transform.Find("Segments");
        Assert.Equal(6, segments.childCount);
        // The first segment is 0.075 by 0.006 and centred at (0.0375, 0), so it runs along x from
        // the start; the last is centred at (0.225, 0.05).
        Assert.Equal(new Vector2(0.075f, 0.006f), ((RectTransform)segments.GetChild(0)).sizeDelta);
        Assert.True(Vector3.Distance(V(0.0375f, 0), segments.GetChild(0).position) < 1e-4f);
        Assert.True(Vector3.Distance(V(0.225f, 0.05f), segments.GetChild(5).position) < 1e-4f);
        if (!isWire)
            return;
        var wire = sb.GetComponent<Wire>();
        wire.Cutable = true;
        // Clicking a segment cuts the wire and sets that segment's alpha to 0.
        Host.Click(segments.GetChild(2).gameObject);
        Host.Frame();
        Assert.True(wire.IsCut);
        Assert.Equal(0f, segments.GetChild(2).GetComponent<UnityEngine.UI.Image>().color.a);
    }

    [Fact]
    public void G5_NinePatchRegenerates()
    {
        var tex = new Texture2D(4, 4);
        var np = Kit.Go("Patch").Add<NinePatch>("_texture", tex, "_material", Mat("M"), "_color", new Color(1, 0, 0));
        Host.ContextMenu(np, "Regenerate Mesh");
        var m = np.GetComponent<MeshFilter>().sharedMesh;
        // Nine patches of four vertices and six indices each give 36 vertices and 54 indices, with
        // uv2 set for every vertex.
        Assert.Equal((36, 54, 36), (m.vertexCount, m.triangles.Length, m.uv2.Length));
        var mat = np.GetComponent<MeshRenderer>().sharedMaterial;
        // The renderer gets a copy named with (modified), carrying the texture and the red colour,
        // so green is 0.
        Assert.Equal(("M(modified)", (Texture)tex, 0f), (mat.name, mat.mainTexture, mat.color.g));
        Host.Set(np, "_FillCenter", false);
        Host.ContextMenu(np, "Regenerate Mesh");
        Host.Frame();
        // Without the centre, eight patches give 32 vertices; regenerating also destroys the
        // earlier material copy.
        Assert.Equal(32, np.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Assert.True(mat == null);
    }

    [Fact]
    public void G6_Helpers()
    {
        // The centre keeps x and y with z set to 0, and the size becomes (2, 2, 1).
        var b = new Bounds(V(1, 2, 3), V(2, 2, 2)).ToBounds2D();
        Assert.Equal((V(1, 2), V(2, 2, 1)), (b.center, b.size));
        var a = Kit.Go("A");
        var box = Kit.Go("B", a.transform).Add<BoxCollider2D>();
        box.transform.position = V(3, 0, 5);
        var box3 = Kit.Go("C", box.transform).Add<BoxCollider>();
        var probe = new Bounds(V(2.2f, 0, -5), Vector3.one);
        // The 2D check ignores z: the probe spans x 1.7 to 2.7 and the box 2.5 to 3.5. The 3D box
        // sits at z 5, so only a probe near z 5 hits it.
        Assert.True(probe.IntersectColliders(new Collider2D[] { box }));
        Assert.False(probe.IntersectColliders(new Collider[] { box3 }));
        Assert.True(new Bounds(V(2.2f, 0, 5), Vector3.one).IntersectColliders(new Collider[] { box3 }));
        var all = BoundsUtils.ComputeEncompassingBounds(new Collider2D[] { a.Add<BoxCollider2D>(), box });
        // The box on A spans -0.5 to 0.5 and the other 2.5 to 3.5, so together they span -0.5 to
        // 3.5.
        Assert.Equal((-0.5f, 3.5f), (all.min.x, all.max.x));
        var arr = new[] { 1, 2, 3 };
        Assert.Contains(arr.RandomPick(), arr);
        // Indices wrap into 0 to 2: -1 gives 2, 4 gives 1 and -3 gives 0.
        Assert.Equal((2, 1, 0), (arr.RepeatIndex(-1), arr.RepeatIndex(4), arr.RepeatIndex(-3)));
        arr.Fill(5);
        int sum = 0;
        arr.ForEach(x => sum += x);
        // Fill sets all three entries to 5, so they sum to 15.
        Assert.Equal(15, sum);
        // Each parent's name comes before the object's, joined by /.
        Assert.Equal(("A/B/C", "A/B"), (box3.gameObject.GetHierarchyName(), box.GetHierarchyName()));
    }

    [Fact]
    public void BuildersRejectBadArgumentsAndEdgeCases()
    {
        var one = new[] { V(0, 0) };
        // A single point, a zero normal and zero size arguments throw ArgumentException; a null
        // array throws ArgumentNullException.
        Assert.Throws<ArgumentException>(() => TraceMeshBuilder.GenerateMesh(one, Vector3.back));
        Assert.Throws<ArgumentException>(() => TraceMeshBuilder.GenerateBoardMesh(L, Vector3.zero));
        Assert.Throws<ArgumentException>(() => TraceMeshBuilder.GenerateAnimationMesh(L, Vector3.back, 0f));
        Assert.Throws<ArgumentException>(() => WireMeshBuilder.GenerateMesh(one));
        Assert.Throws<ArgumentException>(() => WireMeshBuilder.GenerateMesh(L, 0f));
        Assert.Throws<ArgumentException>(() => WireMeshBuilder.GeneratePoints(L[0], V(1, 0), L[2], V(0, 1), 0f));
        Assert.Throws<ArgumentException>(() => WireMeshBuilder.GeneratePoints(L, L, L));
        Assert.Throws<ArgumentNullException>(() => WireMeshBuilder.GeneratePoints(null, 1f));
        Assert.Throws<ArgumentException>(() => WireMeshBuilder.GeneratePoints(one, 1f));
        // Two points give one pair of controls at the thirds of the line: (1, 1) and (2, 2)
        // between (0, 0) and (3, 3).
        BezierSpline.GetCurveControlPoints(new[] { V(0, 0), V(3, 3) }, out var c1, out var c2);
        Assert.Equal((V(1, 1), V(2, 2)), (c1.Single(), c2.Single()));
        var sb = WireBoard(0.2f);
        sb.UpdateSegments(true);
        Assert.NotNull(sb.InnerTube);
        // An inner visible length of 1 exceeds the 0.2 wire, so no inner tube or inner points are
        // built, while the outer points still end at 0.2.
        Host.Set(sb, "_WireParameters", new WireGenerationParameters { InnerMaterial = Mat("I"), InnerVisibleLength = 1f });
        sb.UpdateSegments(true);
        Host.Frame();
        Assert.Null(sb.InnerTube);
        Assert.Null(sb.GeneratedTubeInnerPoints);
        Assert.Equal(0.2f, sb.GeneratedTubeOuterPoints.Last().x, 4);
    }
}
