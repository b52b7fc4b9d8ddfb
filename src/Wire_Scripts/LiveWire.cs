/*
 * Lets the player cut a wire by clicking it. It finds the point on the wire's tube path nearest
 * the mouse ray, hides the original tube meshes, and builds two bent halves in their place.
 * Hovering shows the cutters cursor through MetaGame. The hover flag lets OnDestroy reset the
 * cursor if the object is destroyed while hovered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LiveWire : MonoBehaviour
{
	public int StartIndex;
	public int EndIndex;
	private bool _MouseEnter;

	/// <summary>
	/// Returns true only when some segment crosses the mouse-ray plane within range and the
	/// SegmentsBuilder has an outer tube. Otherwise the original meshes are left as they are.
	/// </summary>
	private static bool CutWire(Wire wire, int aStartIndex, int aEndIndex, float aInnerTubeStickOutRatio = 0.01f)
	{
		bool cut = false;
		SegmentsBuilder segBuilder = wire.GetComponent<SegmentsBuilder>();
		// These points are in the wire's local space. Each segment's ends are converted to world
		// space before the test, and the chosen point is converted back before the halves are
		// built.
		Vector3[] points = segBuilder.GeneratedTubeInnerPoints ?? segBuilder.GeneratedTubeOuterPoints;
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		
		float minDistance = float.MaxValue;
		Vector3 minProjPoint = Vector3.zero;
		int index = 0;
		float wireRadius = 0.5f*segBuilder.WireParameters.Diameter;
		for(int i = 0; i < points.Length-1; i++)
		{
			Vector3 v1 = wire.transform.TransformPoint(points[i]);
			Vector3 v2 = wire.transform.TransformPoint(points[i+1]);
			Vector3 segmentDir = (v2 - v1);
			float segmentLenght = segmentDir.magnitude;
			segmentDir /= segmentLenght;
			// The plane holds the mouse ray and is spanned toward the normal of segment and ray,
			// so the segment crosses it at its point closest to the ray. The segment ray starts
			// one wire radius before v1, so distances up to wireRadius clamp to v1, and distances
			// from length plus radius upward clamp to v2.
			Vector3 planeNormal = Vector3.Cross(segmentDir, ray.direction);
			Plane plane = new Plane(ray.origin, ray.origin+ray.direction, ray.origin+planeNormal);
			Ray segmentStartRay = new Ray(v1 - wireRadius * segmentDir, segmentDir);
			float distToPlane;
			if(plane.Raycast(segmentStartRay, out distToPlane) && distToPlane <= 2f*wireRadius+segmentLenght)//make sure the plane intersection happens on or before the ends of the segment, (also adding doublre extra wireRadius for ray-end/wire-intersection reasons)
			{
				Vector3 endPoint;
				if(distToPlane <= wireRadius)
				{
					endPoint = v1;
				}
				else if(distToPlane >= segmentLenght+wireRadius)
				{
					endPoint = v2;
				}
				else
				{
					endPoint = segmentStartRay.GetPoint(distToPlane); //project onto the plane
				}
				// The score is the sine of the angle between the ray and the direction to the
				// candidate point, not a length. A point straight down the ray scores 0, and the
				// lowest score wins.
				float distanceToRayFromPoint = Vector3.Cross(ray.direction, Vector3.Normalize(endPoint - ray.origin)).magnitude;
				if(distanceToRayFromPoint < minDistance)
				{
					minDistance = distanceToRayFromPoint;
					minProjPoint = endPoint;
					index = i;
				}
			}
		}
		if(minDistance == float.MaxValue)//no intersection found
		{
			Debug.LogWarning("Couldn't cut wire " + wire.GetHierarchyName());
			return cut;
		}

		Transform outerTubeTransf = segBuilder.OuterTube;
		if(outerTubeTransf != null)
		{
			outerTubeTransf.gameObject.SetActive(false);
		}
		if(outerTubeTransf != null)
		{
			Transform innerTubeT = segBuilder.InnerTube;
			if(innerTubeT != null)
			{
				innerTubeT.gameObject.SetActive(false);
			}
			Vector3 endPointInWireLocal = wire.transform.InverseTransformPoint(minProjPoint);
			cut = true;
			// A random sign picks which way the halves curl. Rotating about the camera's forward
			// axis keeps the bend in the screen plane.
			int bendDirection = UnityEngine.Random.value > 0.5f ? -1 : 1; 
			Vector3 rotAxis = bendDirection * Camera.main.transform.forward;

			// First Half of the wire
			var part1Points = new List<Vector3>();
			part1Points.AddRange(points.Take(index+1));
			// The cut point is added only if it lies more than 1% of the diameter beyond the last
			// kept point. If fewer than two points remain, the first two original points are used
			// so a mesh can still be built.
			if (Vector3.Distance(part1Points.Last(), endPointInWireLocal) > 0.01f * segBuilder.WireParameters.Diameter)
			{
				part1Points.Add(endPointInWireLocal);
			}
			if (part1Points.Count < 2)
			{
				part1Points.Clear();
				part1Points.AddRange(points.Take(2));
				Debug.LogWarning("Adding points for generating cut mesh 1");
			}
			ApplyBend(part1Points, rotAxis);

			Mesh mesh = WireMeshBuilder.GenerateMesh(part1Points, segBuilder.WireParameters.Diameter, segBuilder.WireParameters.NumDivisions, false);
			InstantiateTube("OuterPart1", mesh, outerTubeTransf.GetComponent<MeshRenderer>().sharedMaterial, outerTubeTransf.parent);
			if(innerTubeT != null)
			{
				// The inner core's last point is pushed along the final segment by this ratio
				// times the diameter. For example, 0.01 × 0.012 gives 0.00012 with the default
				// parameters, so the core pokes slightly past the outer cut end.
				float innerTubeStickout = aInnerTubeStickOutRatio * segBuilder.WireParameters.Diameter;
				int lastIndex = part1Points.Count - 1;
				part1Points[lastIndex] += innerTubeStickout * Vector3.Normalize(part1Points[lastIndex] - part1Points[lastIndex-1]);
				mesh = WireMeshBuilder.GenerateMesh(part1Points, segBuilder.WireParameters.InnerDiameter, segBuilder.WireParameters.NumDivisions, false);
				InstantiateTube("InnerPart1", mesh, innerTubeT.GetComponent<MeshRenderer>().sharedMaterial, outerTubeTransf.parent);
			}

			// Second half of the wire
			part1Points.Clear();
			if (Vector3.Distance(points[index+1], endPointInWireLocal) > 0.01f * segBuilder.WireParameters.Diameter)
			{
				part1Points.Add(endPointInWireLocal);
			}
			// This half holds the cut point and every point after index. After the reversal, its
			// cut end is last, and that is the end that ApplyBend curls and the inner stickout
			// extends.
			part1Points.AddRange(points.Skip(index+1));
			if (part1Points.Count < 2)
			{
				part1Points.Clear();
				part1Points.AddRange(points.Skip(points.Length - 2));
				Debug.LogWarning("Adding points for generating cut mesh 2");
			}
			part1Points.Reverse();//reverse the points because we're adding the holding wire first

			ApplyBend(part1Points, -rotAxis);

			mesh = WireMeshBuilder.GenerateMesh(part1Points, segBuilder.WireParameters.Diameter, segBuilder.WireParameters.NumDivisions, false);
			InstantiateTube("OuterPart2", mesh, outerTubeTransf.GetComponent<MeshRenderer>().sharedMaterial, outerTubeTransf.parent);
			if(innerTubeT != null)
			{
				float innerTubeStickout = aInnerTubeStickOutRatio * segBuilder.WireParameters.Diameter;
				int lastIndex = part1Points.Count - 1;
				part1Points[lastIndex] += innerTubeStickout * Vector3.Normalize(part1Points[lastIndex] - part1Points[lastIndex-1]);
				mesh = WireMeshBuilder.GenerateMesh(part1Points, segBuilder.WireParameters.InnerDiameter, segBuilder.WireParameters.NumDivisions, false);
				InstantiateTube("InnerPart2", mesh, innerTubeT.GetComponent<MeshRenderer>().sharedMaterial, outerTubeTransf.parent);
			}
		}
		
		return cut;
	}

	/// <summary>
	/// Curls the end of a polyline over 15 steps. At each step, every point past a pivot is rotated
	/// about that pivot. The pivot moves one point back per step, and the angle falls from 7.5 to
	/// 0.5 degrees, so turns build up toward the tip. With reverse set, the pivots run from the
	/// start instead, and the points before each pivot turn, using the opposite axis. Pivots
	/// outside the list are skipped, so a 4-point list bends only at pivots 2, 1 and 0.
	/// </summary>
	private static void ApplyBend(List<Vector3> aPts, Vector3 aRotAxis, bool reverse = false)
	{
		if(reverse)
		{
			aRotAxis = -aRotAxis;
		}
		const int rotSteps = 15;
		for(int i = 0; i < rotSteps; i++)
		{
			float angle = 0.5f * (rotSteps - i);
			int rotIndex = reverse ? (i+1) : (aPts.Count-2-i);
			if(rotIndex >= 0 && rotIndex < aPts.Count)//leave the previous angle for the rest of the points
			{
				Quaternion q = Quaternion.AngleAxis(angle, aRotAxis);
				Vector3 rotBase = aPts[rotIndex];
				if(reverse)
				{
					for(int j = 0; j < rotIndex; j++)//leave the base unchanged
					{
						aPts[j] = rotBase + q * (aPts[j] - rotBase);
					}
				}
				else
				{
					for(int j = rotIndex+1; j < aPts.Count; j++)//leave the base unchanged
					{
						aPts[j] = rotBase + q * (aPts[j] - rotBase);
					}
				}
			}
		}
	}

	/// <summary>
	/// Creates a bare GameObject under aParent at the parent's local origin, holding the given mesh
	/// and shared material.
	/// </summary>
	private static Transform InstantiateTube(string aTransfName, Mesh aMesh, Material aMat, Transform aParent)
	{
		Transform tube = new GameObject(aTransfName).transform;
		tube.SetParent(aParent, false);
		tube.gameObject.AddComponent<MeshFilter>().mesh = aMesh;
		tube.gameObject.AddComponent<MeshRenderer>().sharedMaterial = aMat;
		return tube;
	}

	private void OnMouseDown()
	{
		Wire parentWire = transform.GetComponentInParent<Wire>();
		if(parentWire.IsCut)
			return;
		// Cut() is called first, and CutWire runs only when it returns true. On success, the
		// cursor is reset through OnMouseExit and this component is disabled.
		if(parentWire.Cut() && CutWire(parentWire, StartIndex, EndIndex, 0.01f))
		{
			OnMouseExit();
			enabled= false;
		}			
	}

	void OnMouseEnter()
	{
		MetaGame.Instance.DisplayCuttersCursor();
		_MouseEnter = true;
	}

	private void OnMouseExit()
	{
		MetaGame.Instance.StopDisplayCuttersCursor();
		_MouseEnter = false;
	}

	private void OnDestroy()
    {
		if (_MouseEnter)
        {
			var metaGame = MetaGame.Instance;
			if (metaGame != null)
            {
				metaGame.StopDisplayCuttersCursor();
			}
		}
	}
}
