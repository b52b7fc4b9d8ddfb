/*
 * Samples cubic Bézier curves into polylines, and sweeps a circle along a polyline to build a tube
 * mesh. The GeneratePoints overloads step along each curve in aMinSegmentCount even steps of t.
 * They shorten a step when its chord would reach aMaxSegmentLength, and insert extra points when
 * the turn from the previous segment would exceed aMaxAngleBetweenSegments. The knot-only overload
 * gets control points from BezierSpline and passes them to the multi-curve overload; GetPathPoints
 * uses the same control points to resample each curve at near-equal arc lengths. GenerateMesh
 * places a ring of vertices at each polyline point, bridges neighbouring rings with quads and,
 * unless told not to, closes both ends with triangle fans.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public static class WireMeshBuilder
{
	// The Bezier formula
	private static Vector3 CalculateBezierPoint(float t, Vector3 aP0, Vector3 aP1, Vector3 aP2, Vector3 aP3)
	{
		// Bernstein form (1-t)³P0 + 3(1-t)²tP1 + 3(1-t)t²P2 + t³P3: t = 0 gives P0, t = 1 gives
		// P3, and t = 0.5 weights the four points 1/8, 3/8, 3/8, 1/8.
		float u = 1 - t;
		float tt = t * t;
		float uu = u * u;
		float uuu = uu * u;
		float ttt = tt * t;

		Vector3 p = uuu * aP0; //first term
		p += 3 * uu * t * aP1; //second term
		p += 3 * u * tt * aP2; //third term
		p += ttt * aP3; //fourth term

		return p;
	}

	/// <summary>
	/// Samples one cubic whose inner control points are aStart + aStartTangent and aEnd -
	/// aEndTangent; the result starts at aStart and ends at aEnd.
	/// </summary>
	public static Vector3[] GeneratePoints(Vector3 aStart, Vector3 aStartTangent, Vector3 aEnd, Vector3 aEndTangent,
		float aMaxSegmentLength = 1.0f,
		float aMaxAngleBetweenSegments = 10.0f,
		int aMinSegmentCount = 10)
	{
		if (aMaxSegmentLength <= 0f) throw new ArgumentException("aMaxSegmentLength");
		if (aMaxAngleBetweenSegments <= 0f) throw new ArgumentException("aMaxAngleBetweenSegments");
		if (aMinSegmentCount < 1) throw new ArgumentException("aMinSegmentCount");

		List<Vector3> points = new List<Vector3>();
		// prevPoint and prevPointT track the last accepted point and its curve parameter; each
		// step is measured from them.
		Vector3 prevPoint = aStart;
		float prevPointT = 0;
		points.Add(aStart);

		// The nominal steps are t = 1/n, 2/n … 1, so the default of 10 gives t = 0.1, 0.2 … 1.
		for (int i = 1; i <= aMinSegmentCount; ++i)
		{
			float t = i / (float) aMinSegmentCount;
			Vector3 nextPoint = CalculateBezierPoint(t, aStart, aStart + aStartTangent, aEnd - aEndTangent, aEnd);
			var curSegmentLength = Vector3.Distance(prevPoint, nextPoint);
			var fitting = true;
			do
			{
				float newNextPt = t;
				Vector3 fittingNextPoint = nextPoint;
				if (curSegmentLength >= aMaxSegmentLength)
				{
					// Scales the t step by the length ratio, assuming roughly even speed along the
					// curve: going from t 0.2 to 0.3 with a 2.5-unit chord and a max of 1 gives t
					// 0.24.
					newNextPt = prevPointT + (newNextPt - prevPointT) * aMaxSegmentLength / curSegmentLength;
					fittingNextPoint = CalculateBezierPoint(newNextPt, aStart, aStart + aStartTangent, aEnd - aEndTangent, aEnd);
					fitting = true;
				}

				// guard caps this angle loop at 100 passes.
				int guard = 100;
				do
				{
					Vector3 nextDir = fittingNextPoint - prevPoint;
					// The first segment is compared with the start tangent, and later ones with
					// the last accepted segment.
					Vector3 lastDir = (points.Count > 1) ? points[points.Count - 1] - points[points.Count - 2] : aStartTangent;
					float betwDir = Vector3.Angle(lastDir, nextDir);
					if (betwDir > aMaxAngleBetweenSegments)
					{
						// When the turn is too sharp, t advances only by the fraction limit/actual
						// angle of the step and that point is added; a 30° turn with a 10° limit
						// moves a third of the way.
						prevPointT = prevPointT + (newNextPt - prevPointT) * aMaxAngleBetweenSegments / betwDir;
						prevPoint = CalculateBezierPoint(prevPointT, aStart, aStart + aStartTangent, aEnd - aEndTangent, aEnd);
						points.Add(prevPoint);
						// After an angle point is inserted, the candidate itself is not added. If
						// what remains to nextPoint is shorter than the max, that nominal sample
						// is skipped and the next t step continues from the inserted point.
						fitting = false;
					}
					else
					{
						// The turn is within the limit, so the candidate is accepted unless an
						// angle point was inserted after the last length shortening.
						if (fitting)
						{
							prevPointT = newNextPt;
							prevPoint = fittingNextPoint;
							points.Add(prevPoint);
						}
						break;
					}
				} while (--guard > 0);

				// recalc with new point
				curSegmentLength = Vector3.Distance(prevPoint, nextPoint);
			}
			while (curSegmentLength >= aMaxSegmentLength);
		}

		// add the last point if it's not too close to the previous one, otherwise update the last one
		if (points.Count > 1 && Vector3.Distance(points[points.Count - 1], aEnd) < 0.001f * aMaxSegmentLength)
		{
			// Closer than 0.001 × the max length (0.001 units with the default max of 1) counts as
			// the same spot, so the end point replaces it instead of forming a near-zero segment.
			points[points.Count - 1] = aEnd;
		}
		else
		{
			points.Add(aEnd);
		}

		return points.ToArray();
	}

	/// <summary>
	/// Curve k runs from aPoints[k] to aPoints[k+1] with control points aCtrlPts1[k] and
	/// aCtrlPts2[k], so each control list needs exactly one entry fewer than aPoints.
	/// </summary>
	public static Vector3[] GeneratePoints(IList<Vector3> aPoints, IList<Vector3> aCtrlPts1, IList<Vector3> aCtrlPts2,
		float aMaxSegmentLength = 1.0f,
		float aMaxAngleBetweenSegments = 10.0f,
		int aMinSegmentCount = 10)
	{
		if (aPoints == null) throw new ArgumentNullException();
		if (aCtrlPts1 == null) throw new ArgumentNullException();
		if (aCtrlPts2 == null) throw new ArgumentNullException();
		if (aPoints.Count != aCtrlPts1.Count + 1) throw new ArgumentException();
		if (aPoints.Count != aCtrlPts2.Count + 1) throw new ArgumentException();
		if (aPoints.Count < 2) throw new ArgumentException();
		if (aMaxSegmentLength <= 0f) throw new ArgumentException();
		if (aMaxAngleBetweenSegments <= 0f) throw new ArgumentException();
		if (aMinSegmentCount < 1) throw new ArgumentException();

		List<Vector3> finalPts = new List<Vector3>();

		// functor function to get points in the curve, unified for float
		Func<float, Vector3> GetCurvePoint = (float t) => {
			// A global t holds the curve index in its integer part and the local t in its
			// fraction: t = 2.3 evaluates curve 2 at 0.3. Values below 0 clamp to the first knot,
			// and values at or past the last curve clamp to the final knot.
			int curveIndex = Mathf.FloorToInt(t);
			if (curveIndex < 0) return aPoints[0];
			if (curveIndex >= aPoints.Count - 1) return aPoints.Last();
			var curP0 = aPoints[curveIndex];
			var curP1 = aCtrlPts1[curveIndex];
			var curP2 = aCtrlPts2[curveIndex];
			var curP3 = aPoints[curveIndex + 1];
			return CalculateBezierPoint(t - curveIndex, curP0, curP1, curP2, curP3);
		};

		// get the final point set
		var prevPoint = aPoints[0];
		float prevPointT = 0;
		finalPts.Add(aPoints[0]);
		// prevPoint and prevPointT carry over from one curve to the next, so the length and angle
		// limits hold across knots.
		for (int k = 0; k < aPoints.Count - 1; ++k)
		{

			// find points for segment of cubeic curve {P0,P1,P2,P3}
			for (int j = 1; j <= aMinSegmentCount; ++j)
			{

				// pick next potential point on the curve
				float t = k + j / (float) aMinSegmentCount;
				Vector3 nextPoint = GetCurvePoint(t);

				// check the length of the segment between the previous and next point for max
				var curSegLen = Vector3.Distance(prevPoint, nextPoint);
				var fitting = true;
				do
				{
					float newNextPt = t;
					Vector3 fittingNextPoint = nextPoint;
					if (curSegLen >= aMaxSegmentLength)
					{
						newNextPt = prevPointT + (newNextPt - prevPointT) * aMaxSegmentLength / curSegLen;
						fittingNextPoint = GetCurvePoint(newNextPt);
						fitting = true;
					}

					int guard = 100;
					do
					{
						// check the angle between the previous segment and the next segment to make sure we don't kink too much
						Vector3 nextDir = fittingNextPoint - prevPoint;
						// Before any segment exists, the first curve's start direction, P1 - P0,
						// is the reference for the angle.
						Vector3 lastDir = (finalPts.Count > 1) ? finalPts[finalPts.Count - 1] - finalPts[finalPts.Count - 2] : aCtrlPts1[0] - aPoints[0];
						float betwDir = Vector3.Angle(lastDir, nextDir);
						if (betwDir > aMaxAngleBetweenSegments)
						{
							prevPointT = prevPointT + (newNextPt - prevPointT) * aMaxAngleBetweenSegments / betwDir;
							prevPoint = GetCurvePoint(prevPointT);
							finalPts.Add(prevPoint);
							fitting = false;
						}
						else
						{
							if (fitting)
							{
								prevPointT = newNextPt;
								prevPoint = fittingNextPoint;
								finalPts.Add(prevPoint);
							}
							break;
						}
					} while (--guard > 0);

					// recalc with new point
					curSegLen = Vector3.Distance(prevPoint, nextPoint);
				}
				while (curSegLen >= aMaxSegmentLength);
			}
		}

		// add the last point if it's not too close to the previous one, otherwise update the last one
		var lastPoint = aPoints.Last();
		if (finalPts.Count > 1 && Vector3.Distance(finalPts[finalPts.Count - 1], lastPoint) < 0.001f * aMaxSegmentLength)
		{
			finalPts[finalPts.Count - 1] = lastPoint;
		}
		else
		{
			finalPts.Add(lastPoint);
		}

		return finalPts.ToArray();
	}

	/// <summary>
	/// The knots become the curve end points, with GetCurveControlPoints supplying both control
	/// arrays; the limits are passed through unchanged.
	/// </summary>
	public static Vector3[] GeneratePoints(IList<Vector3> aKnots,
		float aMaxSegmentLength = 1.0f,
		float aMaxAngleBetweenSegments = 10.0f,
		int aMinSegmentCount = 10)
	{
		Vector3[] controlPts1, controlPts2;
		BezierSpline.GetCurveControlPoints(aKnots, out controlPts1, out controlPts2);
		return GeneratePoints(aKnots, controlPts1, controlPts2, aMaxSegmentLength, aMaxAngleBetweenSegments, aMinSegmentCount);
	}

	// ============================================================================================================

	private static Vector3[] GetPathPoints(IList<Vector3> aKnots,
		float aSegmentsLength,
		int numSampleSegments = 20)
	{
		// Resamples each curve at roughly equal arc-length steps of aSegmentsLength and returns
		// only the interior cut points; the knots themselves are never added.
		Vector3[] controlPts1, controlPts2;
		BezierSpline.GetCurveControlPoints(aKnots, out controlPts1, out controlPts2);

		var segmentsLength = new List<Vector3>();
		var sampledPts = new List<Vector3>();
		var partialPts = new List<float>();
		for (int i = 0; i < aKnots.Count - 1; ++i)
		{
			var P0 = aKnots[i];
			var P1 = controlPts1[i];
			var P2 = controlPts2[i];
			var P3 = aKnots[i + 1];

			// sample points based on number of segments
			for (int j = 0; j <= numSampleSegments; ++j)
			{
				// Each curve is approximated by numSampleSegments chords, so sampledPts holds
				// numSampleSegments + 1 points, which is 21 with the default of 20.
				float t = j / (float) numSampleSegments;
				sampledPts.Add(CalculateBezierPoint(t, P0, P1, P2, P3));
			}

			// find how long we are
			float curveLength = 0.0f;
			for (int k = 0; k < numSampleSegments; ++k)
			{
				float segLen = Vector3.Distance(sampledPts[k], sampledPts[k + 1]);
				curveLength += segLen;
				partialPts.Add(segLen);
			}

			// calculate number of segments based on passed length
			int numDesiredSegments = Mathf.RoundToInt(curveLength / aSegmentsLength);
			float segLenUnit = curveLength / numDesiredSegments;

			// pick our segments
			float currentT = 0.0f;
			int curPartialIdx = 0;
			// Walks the chords, accumulating length in currentT, and places a cut each time it
			// passes segLenUnit, which yields numDesiredSegments - 1 cuts per curve.
			while (numDesiredSegments > 1)
			{
				var segLen = partialPts[curPartialIdx];
				// segLenRem starts at minus the length carried over from earlier chords, so after
				// adding segLenUnit it is the cut's offset within this chord.
				var segLenRem = -currentT;
				currentT += segLen;
				while (currentT >= segLenUnit && numDesiredSegments > 1)
				{
					currentT -= segLenUnit;
					segLenRem += segLenUnit;
					// Maps to curve t linearly as the chord index plus the fraction along that
					// chord, divided by the chord count; chord 4 at 40% with 20 chords gives t =
					// 0.22.
					var t = (curPartialIdx + segLenRem / segLen) / numSampleSegments;
					segmentsLength.Add(CalculateBezierPoint(t, P0, P1, P2, P3));
					--numDesiredSegments;
				}

				++curPartialIdx;
			}

			// Clearing the buffers restarts the per-curve indices at 0 for the next curve.
			sampledPts.Clear();
			partialPts.Clear();
		}

		return segmentsLength.ToArray();
	}

	public static Mesh GenerateMesh(IList<Vector3> aSegmentPts,
		float aDiameter = 1f,
		int aNumCircleDivisions = 10,
		bool noCaps = false)
	{
		if (aSegmentPts == null || aSegmentPts.Count < 2 || aDiameter <= 0f || aNumCircleDivisions <= 0)
			throw new ArgumentException();

		var meshBuilder = new MeshBuilder((aNumCircleDivisions + 1) * (aSegmentPts.Count + (noCaps ? 2 : 0)) + (noCaps ? 2 : 0), 3 * (2 * aNumCircleDivisions * (aSegmentPts.Count - 1) + (noCaps ? 2 * aNumCircleDivisions : 0)));

		// vertCount mirrors how many vertices have been added, so triangle indices are computed
		// from it.
		int vertCount = 0;
		// lastRotation turns +Z onto the local path direction, and its final value is reused for
		// the end cap.
		Quaternion lastRotation = Quaternion.identity;
		float lengthFromStart = 0;

		for (int i = 0, l = aSegmentPts.Count; i < l; i++)
		{
			Vector3 prevPoint, nextPoint;
			var curPoint = aSegmentPts[i];
			// End points get a mirrored neighbour: for the first point prevPoint is P0 - (P1 -
			// P0), which keeps the direction P1 - P0.
			if (i > 0)
				prevPoint = aSegmentPts[i - 1];
			else
				prevPoint = 2 * aSegmentPts[0] - aSegmentPts[1];

			if (i < aSegmentPts.Count - 1)
				nextPoint = aSegmentPts[i + 1];
			else
				nextPoint = 2 * curPoint - prevPoint;

			// Each ring faces along the central difference next - prev, which bisects the two
			// neighbouring segments.
			lastRotation = Quaternion.FromToRotation(Vector3.forward, Vector3.Normalize(nextPoint - prevPoint));

			// cap the beginning
			if (!noCaps && i == 0)
			{
				// The start cap adds a centre vertex (index 0, since it comes first) and a ring of
				// aNumCircleDivisions + 1 vertices, all with a normal pointing back along the
				// first segment.
				var nrm0 = Vector3.Normalize(aSegmentPts[0] - aSegmentPts[1]);
				var vert0 = aSegmentPts[0];
				meshBuilder.AddVert(vert0, nrm0, Vector3.zero);
				++vertCount;

				for (int j = 0; j < aNumCircleDivisions; ++j)
				{
					var a = 2f * Mathf.PI / aNumCircleDivisions * j;
					var cos_ay_sin_ax = lastRotation * new Vector3(Mathf.Cos(a), Mathf.Sin(a));
					meshBuilder.AddVert(vert0 + 0.5f * aDiameter * cos_ay_sin_ax, nrm0, Vector3.zero);
					++vertCount;
				}

				// The ring repeats its angle-0 vertex so the seam has its own copy; in the side
				// rings that copy has U = 1 while the first one has U = 0.
				var last_cos_ay_sin_ax = lastRotation * new Vector3(1f, 0f);
				meshBuilder.AddVert(vert0 + 0.5f * aDiameter * last_cos_ay_sin_ax, nrm0, Vector3.zero);
				++vertCount;

				for (int index = 0; index < aNumCircleDivisions; ++index)
				{
					// Fan triangles join centre vertex 0 with the neighbouring ring vertices
					// index+1 and index+2.
					meshBuilder.AddTriangle(0,1 + index + 1,index+1);
				}
			}

			for (int j = 0; j < aNumCircleDivisions; ++j)
			{
				// u steps 0, 1/n …, and with 10 divisions the ring vertices are 36° apart.
				float u = j / (float) aNumCircleDivisions;
				var a = 2f * Mathf.PI / aNumCircleDivisions * j;
				// The ring's radial direction doubles as the vertex normal.
				var cos_ay_sin_ax = lastRotation * new Vector3(Mathf.Cos(a), Mathf.Sin(a));
				meshBuilder.AddVert(curPoint + 0.5f * aDiameter * cos_ay_sin_ax, cos_ay_sin_ax, new Vector2(u, lengthFromStart));
				++vertCount;
			}

			var last_cos_ay_sin_ax2 = lastRotation * new Vector3(1f, 0f);
			meshBuilder.AddVert(curPoint + 0.5f * aDiameter * last_cos_ay_sin_ax2, last_cos_ay_sin_ax2, new Vector2(1f, lengthFromStart));
			++vertCount;

			if (i > 0)
			{
				// The previous and current rings are the last 2 × (n + 1) vertices. With n = 10
				// and caps, after the second ring vertCount is 34, so the previous ring starts at
				// 12 and the current one at 23.
				int firstVert = vertCount - 2 * (aNumCircleDivisions + 1);
				for (int j = 0; j < aNumCircleDivisions; ++j)
				{
					// j0 and j1 are neighbours on the previous ring, and j3 and j2 are the same
					// columns on the current ring (n + 1 further on); the two triangles form one
					// quad.
					int j0 = firstVert + j;
					int j1 = firstVert + j + 1;
					int j2 = firstVert + aNumCircleDivisions + j + 2;
					int j3 = firstVert + aNumCircleDivisions + 1 + j;

					meshBuilder.AddTriangle(j0,j1,j2);
					meshBuilder.AddTriangle(j0,j2,j3);
				}
			}

			if (i < aSegmentPts.Count - 1)
				lengthFromStart += Vector3.Distance(aSegmentPts[i], aSegmentPts[i + 1]);
		}

		// cap the end
		if (!noCaps)
		{
			// The end cap reuses the final lastRotation so its ring lines up with the last side
			// ring, and its normal points forward along the last segment.
			var nrm0 = Vector3.Normalize(aSegmentPts[aSegmentPts.Count-1] - aSegmentPts[aSegmentPts.Count-2]);
			var vert0 = aSegmentPts[aSegmentPts.Count-1];
			for (int i = 0; i < aNumCircleDivisions; ++i)
			{
				var a = 2f * Mathf.PI / aNumCircleDivisions * i;
				var cos_ay_sin_ax = lastRotation * new Vector3(Mathf.Cos(a), Mathf.Sin(a));
				meshBuilder.AddVert(vert0 + 0.5f * aDiameter * cos_ay_sin_ax, nrm0, Vector3.zero);
				++vertCount;
			}

			var last_cos_ay_sin_ax = lastRotation * new Vector3(1f, 0f);
			meshBuilder.AddVert(vert0 + 0.5f * aDiameter * last_cos_ay_sin_ax, nrm0, Vector3.zero);
			++vertCount;

			meshBuilder.AddVert(vert0, nrm0, Vector3.zero);
			++vertCount;

			// The ring just added starts n + 2 vertices before the end, because the centre vertex
			// comes after it.
			int firstVertRingIdx = vertCount - 2 - aNumCircleDivisions;
			for (int index = 0; index < aNumCircleDivisions; ++index)
			{
				// Fans from the centre vertex, vertCount - 1, over each pair of consecutive ring
				// vertices.
				meshBuilder.AddTriangle(vertCount-1,firstVertRingIdx + index, firstVertRingIdx + index + 1);
			}
		}

		return meshBuilder.Flush();
	}
}
