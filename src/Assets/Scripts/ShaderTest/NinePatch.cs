/*
 * Builds a nine-slice mesh in edit and play mode: a unit square centered on the origin, split into
 * a center and eight border quads, with fixed texture margins at the edges. Regenerate, run from
 * the context menu, sizes the border, fills a MeshBuilder through AddQuad, then replaces the
 * object's mesh and gives the renderer a tinted copy of the material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NinePatch : MonoBehaviour
{
  /// <summary>
  /// The Texture
  /// </summary>
  [SerializeField]
  private Texture2D _texture;

  /// <summary>
  /// The Material
  /// </summary>
  [SerializeField]
  private Material _material;

  /// <summary>
  /// What the scale of the object was when the mesh was generated
  /// </summary>
  [SerializeField, HideInInspector]
  private Vector2 _CurrentGenScale;

  /// <summary>
  /// Tint written to the generated material's color; vertex colors stay white.
  /// </summary>
  [SerializeField]
  private Color _color = Color.white;

  /// <summary>
  /// How many UV units remain on the border edge of the mesh
  /// </summary>
  [SerializeField]
  private Vector2 _meshBorder = new Vector2(0.0025f, 0.0025f);

  /// <summary>
  /// The meshBorder value is relative to the texture or the mesh's lossy scale
  /// </summary>
  [SerializeField]
  private bool _AbsoluteMeshBorder = true;

  /// <summary>
  /// How many texture units remain on the border edge of the mesh
  /// </summary>
  [SerializeField]
  private Vector2 _textureBorder = new Vector2(0.1f, 0.1f);

  /// <summary>
  /// Whether the center gets a textured quad
  /// </summary>
  [SerializeField]
  private bool _FillCenter = true;
  /// <summary>
  /// Adds a textured quad to the mesh builder.
  /// </summary>
  void AddQuad(MeshBuilder meshBuilder, float x0, float y0, float x1, float y1, float tx0, float ty0, float tx1, float ty1)
  {
    // Base index of the four vertices added here, so the triangle indices point at them even after
    // earlier quads.
    int idx = meshBuilder.Vertices.Count;

    meshBuilder.AddVert(new Vector3(x1, y1, 0), Vector3.forward, new Vector2(tx1, ty1), new Vector2(tx1, ty1),
                                                                 Color.white);
    meshBuilder.AddVert(new Vector3(x0, y1, 0), Vector3.forward, new Vector2(tx0, ty1), new Vector2(tx0, ty1),
                                                                 Color.white);
    meshBuilder.AddVert(new Vector3(x0, y0, 0), Vector3.forward, new Vector2(tx0, ty0), new Vector2(tx0, ty0),
                                                                 Color.white);
    meshBuilder.AddVert(new Vector3(x1, y0, 0), Vector3.forward, new Vector2(tx1, ty0), new Vector2(tx1, ty0),
                                                                 Color.white);

    // Vertices run top-right, top-left, bottom-left, bottom-right; these two triangles split the
    // quad along the diagonal from vertex 0 to vertex 2.
    meshBuilder.AddTriangle(idx, idx + 2, idx + 1);
    meshBuilder.AddTriangle(idx, idx + 3, idx + 2);
  }
  [ContextMenu("Regenerate Mesh")]
  void Regenerate()
  {
    Vector2 scale = transform.lossyScale;
    float bx, by;

    if (_AbsoluteMeshBorder)
    {
      // Dividing by the lossy scale keeps the border the same world size; example: border 0.0025
      // at scale 2 gives 0.00125 in local units. Clamping keeps each value between 0 and 1.
      bx = Mathf.Clamp01(_meshBorder.x / scale.x);
      by = Mathf.Clamp01(_meshBorder.y / scale.y);
    }
    else
    {
      bx = Mathf.Clamp01(_meshBorder.x);
      by = Mathf.Clamp01(_meshBorder.y);
    }
    float tx = Mathf.Clamp01(_textureBorder.x);
    float ty = Mathf.Clamp01(_textureBorder.y);

    float left = -0.5f;
    float right = 0.5f;
    float bottom = -0.5f;
    float top = 0.5f;
    float innerLeft = left + bx;
    float innerBottom = bottom + by;
    float innerRight = right - bx;
    float innerTop = top - by;

    // Texture coordinates of the slice lines: with a 0.1 border, the columns run 0 to 0.1, 0.1 to
    // 0.9 and 0.9 to 1.
    float nx1 = 0.0f;
    float nx2 = 1.0f - tx;
    float nx3 = tx;
    float nx4 = 1.0f;
    float ny1 = 0.0f;
    float ny2 = 1.0f - ty;
    float ny3 = ty;
    float ny4 = 1.0f;
    Mesh msh = null;

    // Border quads are made only when all four border widths are positive; if neither border nor
    // center is wanted, msh stays null and the filter gets no mesh.
    bool validBorder = bx > 0 && by > 0 && tx > 0 && ty > 0;
    if (_FillCenter || validBorder)
    {
      const int size = 32;
      // Room for four vertices for the center quad plus 32 for the eight border quads.
      int initSize = (_FillCenter ? 4 : 0) + (validBorder ? size : 0);
      MeshBuilder meshBuilder = new MeshBuilder(initSize, initSize / 2, false, true);

      if (_FillCenter)
      {
        AddQuad(meshBuilder, innerLeft, innerBottom, innerRight, innerTop, nx3, ny3, nx2, ny2);
      }

      if (validBorder)
      {
        AddQuad(meshBuilder, left, bottom, innerLeft, innerBottom, nx1, ny1, nx3, ny3);
        AddQuad(meshBuilder, innerRight, bottom, right, innerBottom, nx2, ny1, nx4, ny3);
        AddQuad(meshBuilder, right, top, innerRight, innerTop, nx4, ny4, nx2, ny2);
        AddQuad(meshBuilder, left, innerTop, innerLeft, top, nx1, ny2, nx3, ny4);
        AddQuad(meshBuilder, left, innerBottom, innerLeft, innerTop, nx1, ny3, nx3, ny2);
        AddQuad(meshBuilder, innerRight, innerBottom, right, innerTop, nx2, ny3, nx4, ny2);
        AddQuad(meshBuilder, innerLeft, bottom, innerRight, innerBottom, nx3, ny1, nx2, ny3);
        AddQuad(meshBuilder, innerLeft, innerTop, innerRight, top, nx3, ny2, nx2, ny4);
      }

      msh = meshBuilder.Flush(MeshTopology.Triangles);
    }
    
    var meshFilter = gameObject.GetComponent<MeshFilter>();
    if (meshFilter == null)
    {
      meshFilter = gameObject.AddComponent<MeshFilter>();
    }
    else
    {
      // The previous generated mesh is freed before it is replaced; edit mode needs
      // DestroyImmediate because Destroy is not allowed there.
      if (Application.isPlaying)
        Object.Destroy(meshFilter.sharedMesh);
      else
        Object.DestroyImmediate(meshFilter.sharedMesh);
    }

    meshFilter.mesh = msh;

    // Works on a copy so the source material keeps its own texture and color.
    var newMaterial = new Material(_material);
    newMaterial.name = newMaterial.name + "(modified)";
    newMaterial.mainTexture = _texture;
    newMaterial.color = _color;

    var renderer = gameObject.GetComponent<MeshRenderer>();
    if (renderer == null)
    {
      renderer = gameObject.AddComponent<MeshRenderer>();
    }
    else if (renderer.sharedMaterial != _material)
    {
      // The renderer's old material is destroyed only when it is not the source material, so the
      // source asset itself is never freed.
      if (Application.isPlaying)
        Object.Destroy(renderer.sharedMaterial);
      else
        Object.DestroyImmediate(renderer.sharedMaterial);
    }

    renderer.sharedMaterial = newMaterial;

    // Records the scale this mesh was built for.
    _CurrentGenScale = scale;

    Debug.Log(this.GetHierarchyName() + " 9-patch generated");
  }

}
