/*
 * Collects vertex attributes and indices in parallel lists and turns them into a Unity Mesh. A
 * builder starts either empty, with optional tangent and UV2 lists, or from an existing mesh whose
 * positions and UVs are divided by scale factors. Flush multiplies by factors of the same kind, so
 * loading and flushing with equal scales keeps the original sizes. Callers add vertices with the
 * AddVert overload that matches the lists present, add indices, then call Flush, which also clears
 * the lists for reuse. MeshBookmark records the vertex and triangle counts at a given moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public struct MeshBookmark
{
	public int VertIndex;
	public int TriIndex;

	public class TriComparer : IComparer<MeshBookmark>
	{
		public int Compare(MeshBookmark aLHs, MeshBookmark aRHs)
		{
			return aLHs.TriIndex - aRHs.TriIndex;
		}
	}

	public class VertComparer : IComparer<MeshBookmark>
	{
		public int Compare(MeshBookmark aLHs, MeshBookmark aRHs)
		{
			return aLHs.VertIndex - aRHs.VertIndex;
		}
	}


	public MeshBookmark(int aVertIndex, int aTriIndex)
	{
		VertIndex = aVertIndex;
		TriIndex = aTriIndex;
	}
}

public class MeshBuilder
{
	public List<Vector3> Vertices;
	public List<Vector3> Normals;
	public List<Vector4> Tangents;
	public List<Vector2> UVs;
    public List<Vector2> UV2s;
	public List<int> Tris;
	public List<Color32> Colors;

	public MeshBuilder(int aExpectedVertCount, int aExpectedTriCount, bool aUsingTangents = false, bool aUsingUV2 = false)
	{
		Vertices = new List<Vector3>(aExpectedVertCount);
		Normals = new List<Vector3>(aExpectedVertCount);
		UVs = new List<Vector2>(aExpectedVertCount);
		Tris = new List<int>(aExpectedTriCount);
		Colors = new List<Color32>(aExpectedVertCount);
		if (aUsingTangents)
		{
			Tangents = new List<Vector4>(aExpectedVertCount);
		}
        if (aUsingUV2)
        {
            UV2s = new List<Vector2>(aExpectedVertCount);
        }
    }

	/// <summary>
	/// Positions are divided by aScale and UVs by their texture scales, which undoes the
	/// multiplication in Flush. Tangent and UV2 lists are created only when the source mesh has
	/// them, and that decides which AddVert overload later calls must use.
	/// </summary>
	public MeshBuilder(Mesh aPreviousMesh, float aScale = 1f, float aTextureScale = 1f, float aTextureScale2 = 1f)
	{
		Vertices = new List<Vector3>(aPreviousMesh.vertices.Select((vert)=>vert/aScale));
		Normals = new List<Vector3>(aPreviousMesh.normals);
		UVs = new List<Vector2>(aPreviousMesh.uv.Select((uv)=>uv/aTextureScale));
		if (aPreviousMesh.tangents != null && aPreviousMesh.tangents.Length > 0)
		{
			Tangents = new List<Vector4>(aPreviousMesh.tangents);
		}
        if (aPreviousMesh.uv2 != null && aPreviousMesh.uv2.Length > 0)
        {
            UV2s = new List<Vector2>(aPreviousMesh.uv2.Select((uv) => uv / aTextureScale2));
        }
		Tris = new List<int>(aPreviousMesh.triangles);
		Colors = new List<Color32>(aPreviousMesh.colors32);
	}

	/// <summary>
	/// TriIndex counts triangles, not indices. With 12 entries in Tris, it is 4.
	/// </summary>
	public MeshBookmark GetBookmark()
	{
		MeshBookmark bookmark;
		bookmark.VertIndex = Vertices.Count;
		bookmark.TriIndex = Tris.Count / 3;
		return bookmark;
	}

	/// <summary>
	/// Each overload checks that the optional tangent and UV2 lists match what it fills, so every
	/// attribute list grows in step with Vertices. Tangents can only be added together with UV2.
	/// </summary>
	public void AddVert(Vector3 aVert, Vector3 aNormal, Vector2 aUVs, Color32 aColor)
	{
		if (Tangents != null)
		{
			throw new Exception("You are calling the wrong version of AddVert, the mesh build expects tangents");
		}
        if (UV2s != null)
        {
            throw new Exception("You are calling the wrong version of AddVert, the mesh build expects uv2");
        }
        Vertices.Add(aVert);
		Normals.Add(aNormal);
		UVs.Add(aUVs);
		Colors.Add(aColor);
	}

    /// <summary>
    /// Uses opaque white as the vertex color.
    /// </summary>
    public void AddVert(Vector3 aPos, Vector3 aNormal, Vector2 aUV)
    {
        AddVert(aPos, aNormal, aUV, new Color32(255, 255, 255, 255));
    }

    public void AddVert(Vector3 aVert, Vector3 aNormal, Vector2 aUVs, Vector2 aUV2s, Color32 aColor)
    {
        if (Tangents != null)
        {
            throw new Exception("You are calling the wrong version of AddVert, the mesh expects tangents");
        }
        if (UV2s == null)
        {
            throw new Exception("You are calling the wrong version of AddVert, the mesh doesn't expect uv2");
        }
        Vertices.Add(aVert);
        Normals.Add(aNormal);
        UVs.Add(aUVs);
        UV2s.Add(aUV2s);
        Colors.Add(aColor);
    }

    public void AddVert(Vector3 aVert, Vector3 aNormal, Vector4 aTangent, Vector2 aUVs, Vector2 aUV2s, Color32 aColor)
    {
        if (Tangents == null)
        {
            throw new Exception("You are calling the wrong version of AddVert, the mesh doesn't expects tangents");
        }
        if (UV2s == null)
        {
            throw new Exception("You are calling the wrong version of AddVert, the mesh doesn't expect uv2");
        }
        Vertices.Add(aVert);
        Normals.Add(aNormal);
        Tangents.Add(aTangent);
        UVs.Add(aUVs);
        UV2s.Add(aUV2s);
        Colors.Add(aColor);
    }

    public void AddTriangle(int aVert0, int aVert1, int aVert2)
	{
		Tris.Add(aVert0);
		Tris.Add(aVert1);
		Tris.Add(aVert2);
	}

	/// <summary>
	/// Writes four indices, the layout that MeshTopology.Quads expects when it is passed to Flush.
	/// </summary>
	public void AddQuad(int aVert0, int aVert1, int aVert2, int aVert3)
	{
		Tris.Add(aVert0);
		Tris.Add(aVert1);
		Tris.Add(aVert2);
		Tris.Add(aVert3);
	}

	/// <summary>
	/// Builds a new dynamic mesh and scales positions and UVs by the given factors, skipping the
	/// extra pass when a factor is 1. It then sets the indices with the chosen topology and clears
	/// the builder. An empty builder yields an empty mesh.
	/// </summary>
	public Mesh Flush(MeshTopology aTopology = MeshTopology.Triangles, float aScale = 1f, float aTextureScale = 1f, float aTextureScale2 = 1f)
	{
		Mesh mesh = new Mesh();
		mesh.MarkDynamic();
		if (Vertices.Count > 0)
		{
			if(aScale == 1f)
			{
				mesh.vertices = Vertices.ToArray();
			}
			else
			{
				mesh.vertices = (from vert in Vertices select new Vector3(vert.x*aScale, vert.y*aScale, vert.z*aScale)).ToArray();
			}
			mesh.normals = Normals.ToArray();
			if (Tangents != null)
			{
				mesh.tangents = Tangents.ToArray();
			}
			if(aTextureScale == 1f)
			{
				mesh.uv = UVs.ToArray();
			}
			else
			{
				mesh.uv = (from uv in UVs select uv*aTextureScale).ToArray();
			}
            if (UV2s != null)
            {
                if (aTextureScale2 == 1f)
                {
                    mesh.uv2 = UV2s.ToArray();
                }
                else
                {
                    mesh.uv2 = (from uv in UV2s select uv * aTextureScale2).ToArray();
                }
            }
            // Indices are set after the vertices, because Unity checks them against the current
            // vertex count.
            mesh.SetIndices(Tris.ToArray(), aTopology, 0);
			mesh.colors32 = Colors.ToArray();
		}
		// Reset runs for the empty case too. The cleared lists keep their capacity for the next
		// build.
		Reset();
		return mesh;
	}

	public void Reset()
	{
		Vertices.Clear();
		Normals.Clear();
		if (Tangents != null)
		{
			Tangents.Clear();
		}
		UVs.Clear();
        if (UV2s != null)
        {
            UV2s.Clear();
        }
		Tris.Clear();
		Colors.Clear();
	}
}
