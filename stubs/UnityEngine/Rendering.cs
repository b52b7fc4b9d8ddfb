// Stand-in for Unity's rendering state (meshes, materials, textures, renderers, camera, screen, cursor) and colliders: state only, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}

namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5
    }

    public sealed class Mesh : Object
    {
        private Vector3[] _Vertices = new Vector3[0], _Normals = new Vector3[0];
        private Vector4[] _Tangents = new Vector4[0];
        private Vector2[] _Uv = new Vector2[0], _Uv2 = new Vector2[0];
        private Color32[] _Colors32 = new Color32[0];
        private int[] _Indices = new int[0];
        private MeshTopology _Topology = MeshTopology.Triangles;

        public Vector3[] vertices { get { return Copy(_Vertices); } set { _Vertices = Copy(value); } }
        public Vector3[] normals { get { return Copy(_Normals); } set { _Normals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(_Tangents); } set { _Tangents = Copy(value); } }
        public Vector2[] uv { get { return Copy(_Uv); } set { _Uv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(_Uv2); } set { _Uv2 = Copy(value); } }
        public Color32[] colors32 { get { return Copy(_Colors32); } set { _Colors32 = Copy(value); } }
        public int vertexCount { get { return _Vertices.Length; } }

        public int[] triangles
        {
            get { return _Topology == MeshTopology.Triangles ? Copy(_Indices) : new int[0]; }
            set { SetIndices(value, MeshTopology.Triangles, 0); }
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            if (submesh != 0)
            {
                Debug.LogError("Mesh.SetIndices: submesh index " + submesh + " is out of bounds (subMeshCount is 1).");
                return;
            }
            foreach (int i in indices)
            {
                if (i < 0 || i >= _Vertices.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
            }
            _Indices = Copy(indices);
            _Topology = topology;
        }

        /// <summary>
        /// Does nothing here, whereas in Unity it marks the mesh for frequent updates so that it
        /// uses dynamic buffers.
        /// </summary>
        public void MarkDynamic()
        {
        }

        private static T[] Copy<T>(T[] a)
        {
            return a == null ? new T[0] : (T[])a.Clone();
        }
    }

    public class MeshFilter : Component
    {
        private Mesh _Mesh;
        private bool _Owned;

        public Mesh sharedMesh { get { return _Mesh; } set { _Mesh = value; _Owned = false; } }

        public Mesh mesh
        {
            get
            {
                if (_Mesh != null && !_Owned)
                {
                    string n = _Mesh.name;
                    _Mesh = Instantiate(_Mesh);
                    _Mesh.name = n + " Instance";
                    _Owned = true;
                }
                return _Mesh;
            }
            set { _Mesh = value; _Owned = true; }
        }
    }

    public class Renderer : Component
    {
        private Material _Material;
        private bool _Enabled = true;

        public bool enabled { get { return _Enabled; } set { _Enabled = value; } }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public Material sharedMaterial { get { return _Material; } set { _Material = value; } }

        public Material material
        {
            get
            {
                if (_Material != null && !ReferenceEquals(_Material.owner, this))
                {
                    _Material = new Material(_Material) { name = _Material.name + " (Instance)" };
                    _Material.owner = this;
                }
                return _Material;
            }
            set { _Material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name yields a shader here, created once and then reused, whereas Unity returns null
        /// for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out var s))
            {
                shaders[name] = s = new Shader { name = name };
            }
            return s;
        }
    }

    public class Material : Object
    {
        internal Renderer owner;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// The ray origin always uses this fixed near distance, Unity's default nearClipPlane;
        /// Unity instead reads the camera's own nearClipPlane setting.
        /// </summary>
        private const float Near = 0.3f;

        public float fieldOfView { get; set; } = 60f;

        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        private float TanHalf { get { return MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
        private float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = transform.InverseTransformDirection(position - transform.position);
            float sx = d.x / (d.z * TanHalf * Aspect), sy = d.y / (d.z * TanHalf);
            return new Vector3((sx + 1f) * 0.5f * Screen.width, (sy + 1f) * 0.5f * Screen.height, d.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float sx = 2f * position.x / Screen.width - 1f, sy = 2f * position.y / Screen.height - 1f;
            Vector3 d = transform.right * (sx * TanHalf * Aspect) + transform.up * (sy * TanHalf) + transform.forward;
            return new Ray(transform.position + d * Near, d);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        /// <summary>
        /// The size changes at once here and fullscreen is ignored, whereas Unity applies a
        /// resolution switch only after the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public static class Cursor
    {
        public static Texture2D current { get; private set; }
        public static Vector2 hotSpot { get; private set; }

        /// <summary>
        /// cursorMode is ignored and the texture and hotspot are only stored, whereas Unity uses
        /// the mode to choose a hardware or software cursor.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            current = texture;
            hotSpot = hotspot;
        }
    }

    public static class RenderSettings
    {
        public static float ambientIntensity { get; set; } = 1f;
    }

    public class Collider : Component
    {
        private bool _Enabled = true;

        public bool enabled { get { return _Enabled; } set { _Enabled = value; } }
        public bool isTrigger { get; set; }

        public Bounds bounds
        {
            get { return _Enabled && gameObject.activeInHierarchy ? WorldBounds(transform, LocalCenter, LocalSize) : new Bounds(); }
        }

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
            for (int i = 0; i < 8; i++)
            {
                var c = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                Vector3 p = t.TransformPoint(center + Vector3.Scale(c, size));
                lo = new Vector3(MathF.Min(lo.x, p.x), MathF.Min(lo.y, p.y), MathF.Min(lo.z, p.z));
                hi = new Vector3(MathF.Max(hi.x, p.x), MathF.Max(hi.y, p.y), MathF.Max(hi.z, p.z));
            }
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Vector3 LocalCenter { get { return center; } }

        internal override Vector3 LocalSize
        {
            get
            {
                float d = 2f * radius, h = MathF.Max(height, d);
                return new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public Bounds bounds
        {
            get { return isActiveAndEnabled ? Collider.WorldBounds(transform, Vector3.zero, LocalSize) : new Bounds(); }
        }

        internal virtual Vector2 LocalSize { get { return Vector2.zero; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override Vector2 LocalSize { get { return size; } }
    }
}
