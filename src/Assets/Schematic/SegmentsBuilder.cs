/*
 * Builds the visible geometry of a circuit link, such as a wire or a trace, from its connector
 * positions and the children of a routing root. UpdateSegments reads those positions, skips the
 * work when they match the cached copies, and picks one of three builders. The first lays out flat
 * UI rectangles from a prefab, the second builds a sagging 3D wire tube with trigger capsules, and
 * the third builds a right-angled, bevelled 3D trace with trigger boxes. Each builder reuses child
 * objects found by fixed names and clears their old collider children, so it can run again in edit
 * mode without piling up objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

[ExecuteInEditMode, RequireComponent(typeof(DirectLinkBase)), SelectionBase]
public class SegmentsBuilder : MonoBehaviour
{
    public const string CurrentMeshName = "CurrentMesh";
    /// <summary>
    /// Largest difference along an axis that still counts as zero. Below it, a leg is drawn
    /// straight along the other axis, with no extra corner points or rectangles.
    /// </summary>
    const float _SingleLineTreshold = 0.0005f;
    const float _Vector2ComparisonEpsilon = 0.0001f;

    const string _InnerTubeName = "InnerTube";
    const string _OuterTubeName = "OuterTube";
    const string _TraceMeshName = "TraceMesh";
    const string _BoardMeshName = "BoardMesh";

    const string _UndoName = "Generate Trace/Wire mesh";

    [SerializeField] Transform _RoutingPointsRoot;

    [SerializeField, FormerlySerializedAs("_WireParams")]
    WireGenerationParameters _WireParameters;

    [SerializeField]
    Material _TraceMaterial;
    [SerializeField]
    Material _BoardMaterial;
    [SerializeField]
    Material _AnimationMaterial;

    [SerializeField, FormerlySerializedAs("_TraceSegmentPrefab")]
    GameObject _SegmentPrefab;

    [SerializeField, FormerlySerializedAs("_TraceThickness"), FormerlySerializedAs("_SegmentThickness")]
    float _TraceWidth = 0.006f;
    [SerializeField]
    float _TraceThicknessPct = 0.5f;
    [SerializeField]
    float _TraceBevelLength = 0.01f;
    [SerializeField]
    float _TraceAltitude = 0.0002f;
    [SerializeField]
    float _CurrentTraceWidth = 0.002f;

    [SerializeField]
    Color _TraceColor = Color.white;

    /// <summary>
    /// Inputs from the last build, kept in serialized data and hidden in the Inspector.
    /// UpdateSegments compares against them to skip rebuilding when nothing has moved.
    /// </summary>
    [SerializeField, HideInInspector]
    Vector3[] _CachedRoutingPoints;
    [SerializeField, HideInInspector]
    Vector3 _CachedStartPoint = Vector3.zero;
    [SerializeField, HideInInspector]
    Vector3 _CachedEndPoint = Vector3.zero;
    /// <summary>
    /// Point lists of the last wire build, in this object's local space. The inner list is stored
    /// as an empty array when no inner tube was made, and the properties below turn an empty array
    /// into null.
    /// </summary>
    [SerializeField, HideInInspector]
    Vector3[] _GeneratedTubeOuterPoints;
    [SerializeField, HideInInspector]
    Vector3[] _GeneratedTubeInnerPoints;

    public Vector3[] GeneratedTubeOuterPoints
    {
        get
        {
            return _GeneratedTubeOuterPoints == null ||
                _GeneratedTubeOuterPoints.Length == 0 ? null : _GeneratedTubeOuterPoints;
        }
    }

    public Vector3[] GeneratedTubeInnerPoints
    {
        get
        {
            return _GeneratedTubeInnerPoints == null ||
                _GeneratedTubeInnerPoints.Length == 0 ? null : _GeneratedTubeInnerPoints;
        }
    }

    public WireGenerationParameters WireParameters
    {
        get { return _WireParameters; }
    }

    public bool DisableColliderGeneration { get; set; }

    /// <summary>
    /// Each of these returns null when the named child has not been generated yet, or has been
    /// removed.
    /// </summary>
    public Transform Mesh { get { return transform.Find(_TraceMeshName); } }
    public Transform InnerTube { get { return transform.Find(_InnerTubeName); } }
    public Transform OuterTube { get { return transform.Find(_OuterTubeName); } }

    /// <summary>
    /// Only connector 0 on each side is used. Points are turned into this object's local space
    /// before they are compared, so moving the whole object does not cause a rebuild. Pass force to
    /// rebuild with unchanged points, for example after changing a width or material.
    /// </summary>
    public void UpdateSegments(bool force = false)
    {
        var link = GetComponent<DirectLinkBase>();
        var startPoint = transform.InverseTransformPoint(link.InputConnectors[0].position);
        var endPoint = transform.InverseTransformPoint(link.OutputConnectors[0].position);
        var routingPoints = new Vector3[_RoutingPointsRoot.childCount];
        for (int i = 0; i < routingPoints.Length; i++) routingPoints[i] = transform.InverseTransformPoint(_RoutingPointsRoot.GetChild(i).position);
        // SequenceEqual compares point by point, so reordering routing children also counts as a
        // change.
        if (!force && startPoint == _CachedStartPoint && endPoint == _CachedEndPoint && _CachedRoutingPoints != null && _CachedRoutingPoints.SequenceEqual(routingPoints))
        {
            return;
        }
        // The cache is written before building. A builder that throws still leaves the new points
        // cached, and the next unforced call will skip.
        _CachedStartPoint = startPoint;
        _CachedEndPoint = endPoint;
        _CachedRoutingPoints = routingPoints;
        if (_SegmentPrefab != null)
        {
            var board = link.Circuit.transform;
            // The flat builder works in the board's 2D plane. Each point goes local to world to
            // board-local, and the conversion to Vector2 drops the board-space z.
            Converter<Vector3, Vector2> onBoard = p => board.InverseTransformPoint(transform.TransformPoint(p));
            InstantiateSegments(onBoard(startPoint), onBoard(endPoint), Array.ConvertAll(routingPoints, onBoard), board);
        }
        else if (link is Wire)
        {
            Instantiate3dWire(startPoint, endPoint, routingPoints, link.Circuit.transform, _WireParameters.MaxSegmentLength, !DisableColliderGeneration);
        }
        else
        {
            Instantiate3dTrace(startPoint, endPoint, routingPoints, link.Circuit.transform, !DisableColliderGeneration);
        }
    }

    /// <summary>
    /// Moves a local point onto a fixed height over the board. It goes to board space, z is set to
    /// minus the altitude, and it comes back to local space. With an altitude of 0.0002, any
    /// routing point ends up 0.0002 board units on the negative-z side of the board plane, whatever
    /// its height was before.
    /// </summary>
    Vector3 CorrectTracePoint(Vector3 aPoint, Transform aRefTransf)
    {
        aPoint = aRefTransf.InverseTransformPoint(transform.TransformPoint(aPoint));
        aPoint.z = -_TraceAltitude;
        return transform.InverseTransformPoint(aRefTransf.TransformPoint(aPoint));
    }

    /// <summary>
    /// Reuses the child with this name when there is one, so a rebuild swaps the mesh and material
    /// in place instead of adding siblings. Missing MeshFilter and MeshRenderer components are
    /// added.
    /// </summary>
    Transform AttachMeshToGO(string aTransfName, Mesh aMesh, Material aMat, bool aNoShadows = false)
    {
        Transform meshTransf = transform.Find(aTransfName);
        if (meshTransf == null)
        {
            meshTransf = new GameObject(aTransfName).transform;
            meshTransf.SetParent(transform, false);
        }
        else
        {
            meshTransf.ResetLocal();
        }

        var mf = meshTransf.GetComponent<MeshFilter>();
        if (mf == null) { mf = meshTransf.gameObject.AddComponent<MeshFilter>(); }
        var mr = meshTransf.GetComponent<MeshRenderer>();
        if (mr == null) { mr = meshTransf.gameObject.AddComponent<MeshRenderer>(); }
        mf.mesh = aMesh;
        mr.material = aMat;
        if (aNoShadows)
        {
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }
        return meshTransf;
    }

    void DestroyMeshGO(string aTransfName)
    {
        Transform meshTransf = transform.Find(aTransfName);
        if (meshTransf != null)
        {
            // Unity does not allow Destroy outside play mode, and this component also runs in the
            // editor, so edit mode uses DestroyImmediate.
            if (Application.isPlaying) { Destroy(meshTransf.gameObject); }
            else { DestroyImmediate(meshTransf.gameObject); }
        }
    }

    /// <summary>
    /// Builds the trace in three stages: it turns each leg into axis-aligned runs, then chamfers
    /// the corners, then hands the points to TraceMeshBuilder for the trace, board and animation
    /// meshes.
    /// </summary>
    void Instantiate3dTrace(Vector3 aStartPoint, Vector3 aEndPoint, Vector3[] aRoutingPoints, Transform aRefTransf, bool aGenerateColliders = false)
    {
        // The board's up and right axes span the trace plane, and its forward axis is the normal.
        // All three are expressed in local space because every point here is local.
        var tangentDir = transform.InverseTransformDirection(aRefTransf.up);
        var shiftDir = transform.InverseTransformDirection(aRefTransf.right);
        var normalDir = transform.InverseTransformDirection(aRefTransf.forward);

        aStartPoint = CorrectTracePoint(aStartPoint, aRefTransf);
        aEndPoint = CorrectTracePoint(aEndPoint, aRefTransf);

        var pts = new List<Vector3>(aRoutingPoints.Length + 2);

        pts.Add(aStartPoint);

        Vector3 sg = aStartPoint;
        for (int i = 0; i <= aRoutingPoints.Length; i++)
        {
            Vector3 eg = i < aRoutingPoints.Length ? CorrectTracePoint(aRoutingPoints[i], aRefTransf) : aEndPoint;

            Vector3 diff = eg - sg;
            var diffOnShift = Vector3.Dot(diff, shiftDir);
            var diffOnTangent = Vector3.Dot(diff, tangentDir);
            // A leg that moves along both axes becomes three runs, split halfway along its larger
            // component. With sg=(0,0) and eg=(4,1) in (shift, tangent) terms, the shift part 4 is
            // larger, so (2,0) and (2,1) are added: 2 across, 1 along, then 2 across.
            if (Mathf.Abs(diffOnShift) > _SingleLineTreshold && Mathf.Abs(diffOnTangent) > _SingleLineTreshold)
            {
                if (Mathf.Abs(diffOnShift) > Mathf.Abs(diffOnTangent))
                {
                    pts.Add(sg + 0.5f * diffOnShift * shiftDir);
                    pts.Add(eg - 0.5f * diffOnShift * shiftDir);
                }
                else
                {
                    pts.Add(sg + 0.5f * diffOnTangent * tangentDir);
                    pts.Add(eg - 0.5f * diffOnTangent * tangentDir);
                }
            }

            pts.Add(eg);

            sg = eg;
        }

        if (pts.Count > 2)
        {
            // Equals the bevel length times the square root of 2. At a right angle, cutting
            // corner/2 back along each leg leaves a 45-degree diagonal exactly _TraceBevelLength
            // long. A length of 0.01 gives a corner of about 0.0141 and a cut of about 0.0071 per
            // leg.
            var corner = 2 * Mathf.Sqrt(_TraceBevelLength * _TraceBevelLength / 2);
            var bpts = new List<Vector3>(pts.Count);
            bpts.Add(pts[0]);
            // Reads the un-bevelled neighbours in pts, not bpts. A segment can lose corner/2 at
            // both ends, so both segments must be at least corner long, or the chamfers would
            // overlap. Otherwise the sharp vertex is kept.
            for (int i = 1; i < pts.Count - 1; i++)
            {
                sg = pts[i - 1];
                Vector3 vg = pts[i];
                Vector3 eg = pts[i + 1];

                Vector3 v1 = vg - sg;
                Vector3 v2 = eg - vg;

                var m1 = v1.magnitude;
                var m2 = v2.magnitude;

                if (m1 >= corner && m2 >= corner)
                {
                    bpts.Add(sg + (m1 - corner / 2) * v1 / m1);
                    bpts.Add(eg - (m2 - corner / 2) * v2 / m2);
                }
                else
                {
                    bpts.Add(vg);
                }
            }

            bpts.Add(pts[pts.Count - 1]);

            pts = bpts;
        }

        // The normal is negated because the trace sits on the negative-z side of the board, as set
        // in CorrectTracePoint.
        Mesh mesh = TraceMeshBuilder.GenerateMesh(pts, -normalDir, _TraceWidth, _TraceThicknessPct);
        mesh.name = _TraceMeshName;
        var tubeTransf = AttachMeshToGO(_TraceMeshName, mesh, _TraceMaterial, true);

        // The board and animation meshes are optional. With no material set, a leftover child from
        // an earlier build is removed, so that it does not show stale geometry.
        if (_BoardMaterial != null)
        {
            Mesh bMesh = TraceMeshBuilder.GenerateBoardMesh(pts, -normalDir, _TraceWidth, _TraceThicknessPct);
            bMesh.name = _BoardMeshName;
            AttachMeshToGO(_BoardMeshName, bMesh, _BoardMaterial, true);
        }
        else
        {
            DestroyMeshGO(_BoardMeshName);
        }

        if (_AnimationMaterial != null)
        {
            Mesh amesh = TraceMeshBuilder.GenerateAnimationMesh(pts, -normalDir, _CurrentTraceWidth);
            amesh.name = CurrentMeshName;
            AttachMeshToGO(CurrentMeshName, amesh, _AnimationMaterial, true);
        }
        else
        {
            DestroyMeshGO(CurrentMeshName);
        }

        // Removes the collider objects from the previous build before new ones are made. Their
        // owner is the trace mesh child, not this object.
        tubeTransf.DestroyChildren(!Application.isPlaying);
        if (aGenerateColliders)
        {
            CreateColliders(tubeTransf, pts, 1,
                (BoxCollider box, int i, int iNext) =>
                {
                    // Each box spans one segment plus half a width, so neighbouring boxes overlap
                    // at the joints. It is a trace-width wide and one tenth of the width thick.
                    box.size = new Vector3(_TraceWidth, Vector3.Distance(pts[i], pts[iNext]) + 0.5f * _TraceWidth, 0.1f * _TraceWidth);
                    box.isTrigger = true;
                });
        }
    }

    /// <summary>
    /// Builds a wire tube. It lifts the end points, creates a point chain, bends the chain down to
    /// the connectors over EndingsRadius, and can shorten the outer tube so a thinner inner tube
    /// shows at both ends.
    /// </summary>
    void Instantiate3dWire(Vector3 aStartPoint, Vector3 aEndPoint, Vector3[] aRoutingPoints,
        Transform aRefTransf, float aMaxSegmentLength, bool aGenerateColliders = false, float aMaxAngleBetweenSegments = 5)
    {
        var tangentDir = transform.InverseTransformDirection(aRefTransf.forward);

        // Lifting goes along minus the board's forward axis, which is the same side the trace
        // uses. The ending bend below pushes points back along plus forward.
        aStartPoint += _WireParameters.Altitude * -tangentDir;
        aEndPoint += _WireParameters.Altitude * -tangentDir;

        Vector3[] pts;
        if (aRoutingPoints.Length == 0)
        {
            // Splits a straight wire into equal steps no longer than the maximum. A distance of
            // 1.0 with a maximum of 0.3 gives 1+ceil(3.33)=5 points, 0.25 apart.
            int pointCount = 1 + Mathf.CeilToInt(Vector3.Distance(aStartPoint, aEndPoint) / aMaxSegmentLength);
            pts = new Vector3[pointCount];
            for (int i = 0; i < pointCount; ++i)
            {
                pts[i] = Vector3.Lerp(aStartPoint, aEndPoint, ((float)i) / (pointCount - 1));
            }
        }
        else if(aRoutingPoints.Length == 2 && _WireParameters.GenerateWithTangents)
        {
            var startTangent = aRoutingPoints[0] - aStartPoint;
            var endTangent = aEndPoint - aRoutingPoints[aRoutingPoints.Length - 1];
            pts = WireMeshBuilder.GeneratePoints(aStartPoint, startTangent, aEndPoint, endTangent, aMaxSegmentLength, aMaxAngleBetweenSegments, 10);
        }
        else
        {
            List<Vector3> allPts = new List<Vector3>(aRoutingPoints.Length + 2);
            allPts.Add(aStartPoint);
            allPts.AddRange(aRoutingPoints);
            allPts.Add(aEndPoint);
            pts = WireMeshBuilder.GeneratePoints(allPts, aMaxSegmentLength, aMaxAngleBetweenSegments, 10);
        }

        float totalLength = 0;
        for (int i = 1; i < pts.Length; ++i)
            totalLength += Vector3.Distance(pts[i - 1], pts[i]);
        // The bend is skipped when the wire is no longer than two radii, since both ends must fit.
        // It is also skipped when the radius is zero or negative.
        if (_WireParameters.EndingsRadius > 0 && 2 * _WireParameters.EndingsRadius < totalLength)
        {
            float passedLenth = 0;
            int startPointIndex = 0;
            do
            {
                var startSegmentLength = Vector3.Distance(pts[startPointIndex], pts[startPointIndex + 1]);
                // A segment longer than a fifth of the radius is split into equal pieces starting
                // at the current point. The spliced array replaces that point and keeps the old
                // next point, so the index still names the same position, and the bend follows a
                // smooth profile.
                if (startSegmentLength > 0.2f * _WireParameters.EndingsRadius)
                {
                    var segments = Mathf.CeilToInt(startSegmentLength / (0.2f * _WireParameters.EndingsRadius));

                    var newSegments = new Vector3[segments];
                    var startDir = Vector3.Normalize(pts[startPointIndex + 1] - pts[startPointIndex]);

                    for (int segment = 0; segment < segments; ++segment)
                    {
                        newSegments[segment] = pts[startPointIndex] + segment * (startSegmentLength / segments) * startDir;
                    }

                    pts = pts.Take(startPointIndex).Concat(newSegments).Concat(pts.Skip(startPointIndex + 1)).ToArray();
                }

                // A circular profile of the distance s already walked from the end: offset = R(1 -
                // sin(acos(1 - s/R))). At s=0 the offset is R, so the endpoint goes right back to
                // its connector height. At s=R/2 it is about 0.134R, and at s=R it is 0.
                var newPls = _WireParameters.EndingsRadius * (1 - Mathf.Sin(Mathf.Acos(1 - passedLenth / _WireParameters.EndingsRadius)));
                passedLenth += Vector3.Distance(pts[startPointIndex], pts[startPointIndex + 1]);
                // The offset is worked out from the distance before this segment is added. Each
                // point therefore moves by the arc length that leads up to it.
                pts[startPointIndex] += newPls * tangentDir;

                ++startPointIndex;
            } while (passedLenth < _WireParameters.EndingsRadius);
            passedLenth = 0;

            // Mirrors the start loop from the last point backwards. Here the spliced pieces come
            // before the current point, so its index moves forward by segments-1.
            startPointIndex = pts.Length - 1;
            do
            {
                var startSegmentLength = Vector3.Distance(pts[startPointIndex], pts[startPointIndex - 1]);
                if (startSegmentLength > 0.2f * _WireParameters.EndingsRadius)
                {
                    var segments = Mathf.CeilToInt(startSegmentLength / (0.2f * _WireParameters.EndingsRadius));

                    var newSegments = new Vector3[segments];
                    var startDir = Vector3.Normalize(pts[startPointIndex] - pts[startPointIndex - 1]);

                    for (int segment = 0; segment < segments; ++segment)
                    {
                        newSegments[segment] = pts[startPointIndex - 1] + segment * (startSegmentLength / segments) * startDir;
                    }

                    pts = pts.Take(startPointIndex - 1).Concat(newSegments).Concat(pts.Skip(startPointIndex)).ToArray();
                    startPointIndex += segments - 1;
                }

                var newPls = _WireParameters.EndingsRadius * (1 - Mathf.Sin(Mathf.Acos(1 - passedLenth / _WireParameters.EndingsRadius)));
                passedLenth += Vector3.Distance(pts[startPointIndex], pts[startPointIndex - 1]);
                pts[startPointIndex] += newPls * tangentDir;

                --startPointIndex;
            } while (passedLenth < _WireParameters.EndingsRadius);
        }

        Vector3[] innerTubePoints = null;
        // Finds where the outer tube starts and ends: InnerVisibleLength along the chain from each
        // end. The walk stops at the middle index, so the two trims cannot cross; reaching the
        // middle is reported as an error instead.
        if (_WireParameters.GenerateInnerTube)
        {
            float l = Mathf.Max(0, _WireParameters.InnerVisibleLength);
            float passedLenth = 0;
            int startPointIndex = 0;
            do
            {
                ++startPointIndex;
                passedLenth += Vector3.Distance(pts[startPointIndex - 1], pts[startPointIndex]);
            } while (passedLenth < l && startPointIndex < pts.Length / 2);

            if (startPointIndex == pts.Length / 2)
            {
                Debug.LogError("Wire too short");
            }
            else
            {
                var pS = Vector3.Distance(pts[startPointIndex - 1], pts[startPointIndex]);
                // Goes back by the overshoot to land exactly at length l. With segments 0.1 long
                // and l=0.25, the walk stops at index 3 with 0.3 passed. pthv is 0.5, which gives
                // the midpoint of points 2 and 3, 0.25 from the start.
                var pthv = (passedLenth - l) / pS;
                var startPoint = pts[startPointIndex] + pthv * (pts[startPointIndex - 1] - pts[startPointIndex]);

                passedLenth = 0;
                int endPointIndex = pts.Length - 1;
                do
                {
                    --endPointIndex;
                    passedLenth += Vector3.Distance(pts[endPointIndex + 1], pts[endPointIndex]);
                } while (passedLenth < l && endPointIndex > pts.Length / 2);

                if (endPointIndex == pts.Length / 2)
                {
                    Debug.LogError("Wire too short");
                }
                else
                {
                    pS = Vector3.Distance(pts[endPointIndex + 1], pts[endPointIndex]);
                    pthv = (passedLenth - l) / pS;
                    var endPoint = pts[endPointIndex] + pthv * (pts[endPointIndex + 1] - pts[endPointIndex]);

                    // Keeps the original points strictly between the two cut points and then adds
                    // the interpolated cut points at both ends.
                    var resultingPoints = pts.Skip(startPointIndex).Take(endPointIndex - startPointIndex + 1).ToList();
                    resultingPoints.Insert(0, startPoint);
                    resultingPoints.Add(endPoint);
                    innerTubePoints = resultingPoints.ToArray();
                }
            }
        }

        // The trimmed list, when there is one, is what the outer mesh, the colliders and
        // GeneratedTubeOuterPoints use. The inner tube always uses the full chain.
        Vector3[] outerPts = innerTubePoints ?? pts;

        Mesh mesh = WireMeshBuilder.GenerateMesh(outerPts, _WireParameters.Diameter, _WireParameters.NumDivisions, false);
        // Shadows are turned off on the outer tube only when an inner tube is also built.
        var tubeTransf = AttachMeshToGO(_OuterTubeName, mesh, _TraceMaterial, innerTubePoints != null);

        tubeTransf.DestroyChildren(!Application.isPlaying);
        if (aGenerateColliders)
        {
            // One capsule covers three segments of the chain. Its height is the straight distance
            // plus two radii, so the rounded caps reach past both points. LiveWire stores the
            // point indices, which refer to outerPts.
            CreateColliders(tubeTransf, outerPts, 3,
                (CapsuleCollider capsule, int i, int iNext) =>
                {
                    capsule.radius = _WireParameters.ColliderGrowth * _WireParameters.Diameter * 0.5f;
                    capsule.height = Vector3.Distance(outerPts[i], outerPts[iNext]) + 2 * capsule.radius;
                    capsule.isTrigger = true;
                    var wireSegment = capsule.gameObject.AddComponent<LiveWire>();
                    wireSegment.StartIndex = i;
                    wireSegment.EndIndex = iNext;
                });
        }

        if (innerTubePoints != null)
        {
            mesh = WireMeshBuilder.GenerateMesh(pts, _WireParameters.InnerDiameter, _WireParameters.NumDivisions, false);
            AttachMeshToGO(_InnerTubeName, mesh, _WireParameters.InnerMaterial);
        }
        else
        {
            DestroyMeshGO(_InnerTubeName);
        }

        _GeneratedTubeOuterPoints = outerPts;
        _GeneratedTubeInnerPoints = innerTubePoints != null ? pts : new Vector3[0];
    }

    /// <summary>
    /// Puts one collider object at the middle of each span of step segments, with the last span cut
    /// short at the final point. The rotation turns local Y onto the span direction, which is the
    /// axis the box length and the default capsule use.
    /// </summary>
    void CreateColliders<T>(Transform parent, IList<Vector3> pts, int step, Action<T, int, int> addColliderCallback) where T : Collider
    {
        for (int i = 0; i < pts.Count - 1; i += step)
        {
            int next = Mathf.Min(pts.Count - 1, i + step);
            var t = new GameObject("Collider#" + i).transform;
            t.SetParent(parent, false);
            t.localPosition = 0.5f * (pts[i] + pts[next]);
            var diff = pts[i] - pts[next];
            var angle = Vector3.Angle(diff, Vector3.up);
            t.localRotation = Quaternion.AngleAxis(-angle, Vector3.Cross(diff, Vector3.up));
            var col = t.gameObject.AddComponent<T>();
            addColliderCallback.Invoke(col, i, next);
        }
    }

    /// <summary>
    /// The flat builder. It finds or creates the Segments root and clears its earlier rectangles,
    /// then draws each leg from start through the routing points to the end. n routing points give
    /// n+1 legs.
    /// </summary>
    void InstantiateSegments(Vector2 aStartPoint, Vector2 aEndPoint, Vector2[] aRoutingPoints, Transform aRefTransf)
    {
        const string name = "Segments";
        var segmentsRoot = transform.Find(name);
        if (segmentsRoot == null)
        {
            segmentsRoot = new GameObject(name).transform;
            segmentsRoot.SetParent(transform, false);
        }
        else
        {
            segmentsRoot.DestroyChildren(!Application.isPlaying);
        }

        for (int i = 0, count = aRoutingPoints.Length; i <= count; ++i)
        {
            Vector2 s;
            if (i == 0)
            {
                s = aStartPoint;
            }
            else
            {
                s = aRoutingPoints[i - 1];
            }
            Vector2 e;
            if (i == count)
            {
                e = aEndPoint;
            }
            else
            {
                e = aRoutingPoints[i];
            }

            Instantiate3Segments(segmentsRoot, s, e, aRefTransf);
        }
    }

    /// <summary>
    /// Draws one leg as a single axis-aligned rectangle when it is already straight on x or y, and
    /// otherwise as three. For start (0,0) and end (4,1) the middle is (2,0.5), which gives a
    /// rectangle 2 wide at (1,0), one 1 high at (2,0.5), and one 2 wide at (3,1).
    /// </summary>
    void Instantiate3Segments(Transform aSegmentsRoot, Vector2 aStartPoint, Vector2 aEndPoint, Transform aRefTransf)
    {
        Vector2 middlePoint = 0.5f * (aStartPoint + aEndPoint);
        if (Mathf.Abs(aStartPoint.x - aEndPoint.x) <= _SingleLineTreshold)
        {
            InstantiateLine(
                aSegmentsRoot,
                middlePoint,
                _TraceWidth,
                Mathf.Abs(aStartPoint.y - aEndPoint.y),
                aRefTransf
            );
        }
        else if (Mathf.Abs(aStartPoint.y - aEndPoint.y) <= _SingleLineTreshold)
        {
            InstantiateLine(
                aSegmentsRoot,
                middlePoint,
                Mathf.Abs(aStartPoint.x - aEndPoint.x),
                _TraceWidth,
                aRefTransf
            );
        }
        else
        {
            var diff = aEndPoint - aStartPoint;
            if (Mathf.Abs(diff.x) > Mathf.Abs(diff.y))
            {
                Vector2 s1 = 0.5f * (aStartPoint + middlePoint);
                s1.y = aStartPoint.y;
                Vector2 s2 = 0.5f * (middlePoint + aEndPoint);
                s2.y = aEndPoint.y;

                InstantiateLine(
                    aSegmentsRoot,
                    s1,
                    Mathf.Abs(aStartPoint.x - middlePoint.x),
                    _TraceWidth,
                    aRefTransf
                );
                InstantiateLine(
                    aSegmentsRoot,
                    middlePoint,
                    _TraceWidth,
                    Mathf.Abs(aStartPoint.y - aEndPoint.y),
                    aRefTransf
                );
                InstantiateLine(
                    aSegmentsRoot,
                    s2,
                    Mathf.Abs(middlePoint.x - aEndPoint.x),
                    _TraceWidth,
                    aRefTransf
                );
            }
            else
            {
                Vector2 s1 = 0.5f * (aStartPoint + middlePoint);
                s1.x = aStartPoint.x;
                Vector2 s2 = 0.5f * (middlePoint + aEndPoint);
                s2.x = aEndPoint.x;

                InstantiateLine(
                    aSegmentsRoot,
                    s1,
                    _TraceWidth,
                    Mathf.Abs(aStartPoint.y - middlePoint.y),
                    aRefTransf
                );
                InstantiateLine(
                    aSegmentsRoot,
                    middlePoint,
                    Mathf.Abs(aStartPoint.x - aEndPoint.x),
                    _TraceWidth,
                    aRefTransf
                );
                InstantiateLine(
                    aSegmentsRoot,
                    s2,
                    _TraceWidth,
                    Mathf.Abs(middlePoint.y - aEndPoint.y),
                    aRefTransf
                );
            }
        }
    }

    /// <summary>
    /// Sizes are in the board's local units. Board scale times size gives the world size, and
    /// dividing by the segment's own world scale turns that into sizeDelta units. The prefab needs
    /// a RectTransform and an Image.
    /// </summary>
    void InstantiateLine(Transform aSegmentsRoot, Vector2 aPosition, float aWidth, float aHeight, Transform aRefTransf)
    {
        var segment = Instantiate(_SegmentPrefab);

        // The name is taken before the object is parented, so the numbering starts at Segment #0
        // under a cleared root.
        segment.name = "Segment #" + aSegmentsRoot.childCount;

        segment.transform.SetParent(aSegmentsRoot);

        var rt = segment.transform as RectTransform;
        rt.localRotation = Quaternion.identity;
        // The 2D position is read as a board-local point with z=0, which puts the rectangle on the
        // board plane.
        rt.position = aRefTransf.TransformPoint(aPosition);
        rt.localScale = Vector3.one;
        rt.sizeDelta = new Vector2(aWidth / rt.lossyScale.x * aRefTransf.lossyScale.x, aHeight / rt.lossyScale.y * aRefTransf.lossyScale.y);
        // A trace material, when set, takes the place of the plain trace colour.
        if (_TraceMaterial != null)
        {
            segment.GetComponent<Image>().material = _TraceMaterial;
        }
        else
        {
            segment.GetComponent<Image>().color = _TraceColor;
        }
    }
}
