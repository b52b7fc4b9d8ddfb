/*
 * Turns a polyline into flat ribbon meshes that lie across a given up axis. Each generator walks
 * the points once and derives a forward direction per point. It places a row of vertices on both
 * sides along right = forward × up, then stitches each pair of consecutive rows into quads and
 * flushes the mesh builder to get the mesh. GenerateMesh emits four vertices per point with thin
 * bevelled rims, GenerateBoardMesh keeps only the two rim strips, and GenerateAnimationMesh emits
 * a plain two-vertex strip. GenerateMesh and GenerateAnimationMesh set V to the distance travelled
 * along the path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public static class TraceMeshBuilder
{
	public static Mesh GenerateMesh(IList<Vector3> aSegmentPts, Vector3 aUp, float aWidth = 1, float thicknessPct = 1)
	{
		// Null or single-point paths, a zero up vector and a non-positive width are rejected with
		// a bare ArgumentException.
		if (aSegmentPts == null || aSegmentPts.Count < 2 || aUp.sqrMagnitude == 0 || aWidth <= 0)
			throw new ArgumentException();

		// up must have unit length, because the projection v - (v·up)up used below only removes
		// the up component when it does.
		aUp.Normalize();

		// The two counts match what the loops add: 4 vertices per point, and per span 3 quads,
		// which is 6 triangles or 18 indices.
		var meshBuilder = new MeshBuilder((4 * aSegmentPts.Count), 3 * 3 * 2 * (aSegmentPts.Count - 1));

		float lengthFromStart = 0;
		for (int i = 0, l = aSegmentPts.Count; i < l; i++)
		{
			var pt = aSegmentPts[i];

			Vector3 forward;
			float uvEdgeScale = 1;
			if (i == 0)
			{
				// End points have only one neighbour, so forward is that segment's direction, and
				// it is not projected onto the plane.
				forward = Vector3.Normalize(aSegmentPts[i + 1] - pt);
			}
			else if (i == l-1)
			{
				forward = Vector3.Normalize(pt - aSegmentPts[i - 1]);
			}
			else
			{
				// Interior points use the bisector: both neighbour directions are flattened onto
				// the plane normal to up and normalized, and fCurve - rCurve points along their
				// average heading.
				var rCurve = aSegmentPts[i-1] - aSegmentPts[i];
				rCurve = rCurve - (Vector3.Dot(rCurve, aUp) * aUp);
				rCurve.Normalize();

				var fCurve = aSegmentPts[i+1] - aSegmentPts[i];
				fCurve = fCurve - (Vector3.Dot(fCurve, aUp) * aUp);
				fCurve.Normalize();

				forward = Vector3.Normalize(0.5f * (fCurve - rCurve));

				// Half the angle between the incoming and outgoing directions; dividing the
				// half-width by its sine keeps the ribbon's width constant through a bend. On a
				// straight run the angle is 180°, the half is 90° and the scale is 1; a 90° turn
				// gives 45° and a scale of about 1.414.
				var angle = 0.5f * Vector3.Angle(rCurve, fCurve);
				uvEdgeScale = 1.0f / Mathf.Sin(angle * Mathf.Deg2Rad);
			}

			var right = Vector3.Cross(forward, aUp);

			// Rim vertices sit 0.001 further out, and uvEdge gives that sliver its share of U; a
			// width of 2 puts the inner edges at U 0.0005 and 0.9995.
			var depthOut = 0.001f;
			var uvEdge = depthOut / aWidth;

			// Row order is outer right, inner right, inner left, outer left. The outer pair's
			// normals tilt from up toward their own side by thicknessPct, where 0 keeps up and 1
			// points fully sideways.
			meshBuilder.AddVert(aPos: pt + ((0.5f * aWidth) + depthOut) * uvEdgeScale * right, aNormal: Vector3.Slerp(aUp, right, thicknessPct), aUV: new Vector2(0, lengthFromStart));
			meshBuilder.AddVert(aPos: pt + (0.5f * aWidth) * uvEdgeScale * right,           aNormal: aUp, aUV: new Vector2(uvEdge, lengthFromStart));
			meshBuilder.AddVert(aPos: pt - (0.5f * aWidth) * uvEdgeScale * right,           aNormal: aUp, aUV: new Vector2(1 - uvEdge, lengthFromStart));
			meshBuilder.AddVert(aPos: pt - ((0.5f * aWidth) +  depthOut) * uvEdgeScale * right, aNormal: Vector3.Slerp(aUp, -right, thicknessPct), aUV: new Vector2(1, lengthFromStart));

			// V accumulates the real segment lengths, so it measures distance along the path in
			// world units.
			if (i < l - 1)
				lengthFromStart += Vector3.Distance(aSegmentPts[i], aSegmentPts[i + 1]);
		}

		int idx = 0;
		for (int i = 1, l = aSegmentPts.Count; i < l; i++)
		{
			// Row i uses vertices idx..idx+3 and row i+1 uses idx+4..idx+7; each pair of triangles
			// bridges one of the three gaps between adjacent columns.
			meshBuilder.AddTriangle(idx+1,idx,idx+4);
			meshBuilder.AddTriangle(idx+1,idx+4,idx+5);

			meshBuilder.AddTriangle(idx+2,idx+1,idx+5);
			meshBuilder.AddTriangle(idx+2,idx+5,idx+6);

			meshBuilder.AddTriangle(idx+3,idx+2,idx+6);
			meshBuilder.AddTriangle(idx+3,idx+6,idx+7);

			idx+=4;
		}

		return meshBuilder.Flush();
	}

	public static Mesh GenerateBoardMesh(IList<Vector3> aSegmentPts, Vector3 aUp, float aWidth = 1, float thicknessPct = 1)
	{
		if (aSegmentPts == null || aSegmentPts.Count < 2 || aUp.sqrMagnitude == 0 || aWidth <= 0)
			throw new ArgumentException();

		aUp.Normalize();

		// Only two quads per span here, the rim strips, which is 12 indices per span.
		var meshBuilder = new MeshBuilder((4 * aSegmentPts.Count), 2 * 3 * 2 * (aSegmentPts.Count - 1));

		for (int i = 0, l = aSegmentPts.Count; i < l; i++)
		{
			var pt = aSegmentPts[i];

			Vector3 forward;
			float uvEdgeScale = 1;
			if (i == 0)
			{
				forward = Vector3.Normalize(aSegmentPts[i + 1] - pt);
			}
			else if (i == l-1)
			{
				forward = Vector3.Normalize(pt - aSegmentPts[i - 1]);
			}
			else
			{
				var rCurve = aSegmentPts[i-1] - aSegmentPts[i];
				rCurve = rCurve - (Vector3.Dot(rCurve, aUp) * aUp);
				rCurve.Normalize();

				var fCurve = aSegmentPts[i+1] - aSegmentPts[i];
				fCurve = fCurve - (Vector3.Dot(fCurve, aUp) * aUp);
				fCurve.Normalize();

				forward = Vector3.Normalize(0.5f * (fCurve - rCurve));

				var angle = 0.5f * Vector3.Angle(rCurve, fCurve);
				uvEdgeScale = 1.0f / Mathf.Sin(angle * Mathf.Deg2Rad);
			}

			var right = Vector3.Cross(forward, aUp);

			// Row order is outermost right (offset 0.002), inner right (0.001), inner left,
			// outermost left. The inner pair's normals lean inward, and every UV is zero.
			var depthDown = 0.001f;
			var offset = 2f*depthDown;
			meshBuilder.AddVert(aPos: pt + ((0.5f * aWidth) + offset) * uvEdgeScale * right, aNormal: aUp,          aUV: Vector2.zero);
			meshBuilder.AddVert(aPos: pt + ((0.5f * aWidth) + depthDown) * uvEdgeScale * right,  aNormal: Vector3.Slerp(aUp, -right, thicknessPct),   aUV: Vector2.zero);
			meshBuilder.AddVert(aPos: pt - ((0.5f * aWidth) + depthDown) * uvEdgeScale * right,  aNormal: Vector3.Slerp(aUp,  right, thicknessPct),   aUV: Vector2.zero);
			meshBuilder.AddVert(aPos: pt - ((0.5f * aWidth) + offset) * uvEdgeScale * right, aNormal: aUp,          aUV: Vector2.zero);
		}

		int idx = 0;
		for (int i = 1, l = aSegmentPts.Count; i < l; i++)
		{
			meshBuilder.AddTriangle(idx+1,idx,idx+4);
			meshBuilder.AddTriangle(idx+1,idx+4,idx+5);

			// The middle gap between columns 1 and 2 is not bridged, so only the two edge strips
			// are drawn.
			meshBuilder.AddTriangle(idx+3,idx+2,idx+6);
			meshBuilder.AddTriangle(idx+3,idx+6,idx+7);

			idx+=4;
		}

		return meshBuilder.Flush();
	}

	public static Mesh GenerateAnimationMesh(IList<Vector3> aSegmentPts, Vector3 aUp, float aWidth = 1)
	{
		if (aSegmentPts == null || aSegmentPts.Count < 2 || aUp.sqrMagnitude == 0 || aWidth <= 0)
			throw new ArgumentException();

		aUp.Normalize();

		// Two vertices per point and one quad per span.
		var meshBuilder = new MeshBuilder((2 * aSegmentPts.Count), 1 * 3 * 2 * (aSegmentPts.Count - 1));

		float lengthFromStart = 0;
		for (int i = 0, l = aSegmentPts.Count; i < l; i++)
		{
			var pt = aSegmentPts[i];
			pt.z -= 0.0001f; // depth offset, to fix any Z artifacts from being on a flat plane - necessary for the bloom, sadly

			Vector3 forward;
			float uvEdgeScale = 1;
			if (i == 0)
			{
				forward = Vector3.Normalize(aSegmentPts[i + 1] - pt);
			}
			else if (i == l-1)
			{
				forward = Vector3.Normalize(pt - aSegmentPts[i - 1]);
			}
			else
			{
				var rCurve = aSegmentPts[i-1] - aSegmentPts[i];
				rCurve = rCurve - (Vector3.Dot(rCurve, aUp) * aUp);
				rCurve.Normalize();

				var fCurve = aSegmentPts[i+1] - aSegmentPts[i];
				fCurve = fCurve - (Vector3.Dot(fCurve, aUp) * aUp);
				fCurve.Normalize();

				forward = Vector3.Normalize(0.5f * (fCurve - rCurve));

				var angle = 0.5f * Vector3.Angle(rCurve, fCurve);
				uvEdgeScale = 1.0f / Mathf.Sin(angle * Mathf.Deg2Rad);
			}

			var right = Vector3.Cross(forward, aUp);

			// U is 0 on the right edge and 1 on the left; V is the distance along the path.
			meshBuilder.AddVert(aPos: pt + (0.5f * aWidth) * uvEdgeScale * right,  aNormal: aUp, aUV: new Vector2(0, lengthFromStart));
			meshBuilder.AddVert(aPos: pt - (0.5f * aWidth) * uvEdgeScale * right,  aNormal: aUp, aUV: new Vector2(1, lengthFromStart));

			if (i < l - 1)
				lengthFromStart += Vector3.Distance(aSegmentPts[i], aSegmentPts[i + 1]);
		}

		int idx = 0;
		for (int i = 1, l = aSegmentPts.Count; i < l; i++)
		{
			// Each pair of triangles joins row vertices idx and idx+1 with the next row's idx+2
			// and idx+3.
			meshBuilder.AddTriangle(idx+1,idx,  idx+2);
			meshBuilder.AddTriangle(idx+1,idx+2,idx+3);
			idx+=2;
		}

		return meshBuilder.Flush();
	}
}
