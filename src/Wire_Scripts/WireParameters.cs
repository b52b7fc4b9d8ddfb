/*
 * Serializable settings for generating wire tube meshes, such as diameters, subdivision count and
 * segment length. An InnerDiameter of 0 or less turns GenerateInnerTube off.
 */
using System;
using UnityEngine;

[Serializable]
public class WireGenerationParameters
{
	public float Diameter = .012f;
	public float Altitude = .0002f;
	public float EndingsRadius = .015f;
	public float InnerDiameter = .01f;
	public float InnerVisibleLength = .02f;
	public int NumDivisions = 15;
	public float ColliderGrowth = 1.2f;
	public float MaxSegmentLength = 0.05f;
	public bool GenerateInnerTube { get { return InnerDiameter > 0; } }
	public Material InnerMaterial;
	public bool GenerateWithTangents;
}
