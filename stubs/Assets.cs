// Stand-in for the Unity engine's assets and built-in components (UnityEngine): meshes, textures,
// materials, renderers, colliders, cameras, lights, the legacy particle components, the render
// statics and the script attributes. Nothing is drawn: they hold the data the scripts set and read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum LightShadows { None, Hard, Soft }
    public enum TextureFormat { Alpha8, RGB24, RGBA32, ARGB32 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum MeshTopology { Triangles, Quads, Lines, LineStrip, Points }

    /// <summary>Setters copy the arrays they get, as the generators that fill them are reused.</summary>
    public class Mesh : Object
    {
        Vector3[] meshVertices = new Vector3[0], meshNormals;
        Vector2[] meshUv;
        Vector4[] meshTangents;
        int[] indices = new int[0];

        public Bounds bounds;

        static T[] Copy<T>(T[] a) { return a == null ? null : (T[])a.Clone(); }

        public Vector3[] vertices { get { return Copy(meshVertices); } set { meshVertices = Copy(value); } }
        public Vector3[] normals { get { return Copy(meshNormals); } set { meshNormals = Copy(value); } }
        public Vector2[] uv { get { return Copy(meshUv); } set { meshUv = Copy(value); } }
        public Vector4[] tangents { get { return Copy(meshTangents); } set { meshTangents = Copy(value); } }
        public int vertexCount { get { return meshVertices.Length; } }

        /// <summary>
        /// Only one index list is kept here: the topology and submesh arguments are ignored and
        /// GetIndices returns it for any submesh. Unity keeps indices and a topology for each
        /// submesh.
        /// </summary>
        public void SetIndices(int[] newIndices, MeshTopology topology, int submesh) { indices = Copy(newIndices); }
        public int[] GetIndices(int submesh) { return Copy(indices); }

        public void RecalculateBounds()
        {
            if (meshVertices.Length == 0) return;
            Vector3 lo = meshVertices.Aggregate(Vector3.Min), hi = meshVertices.Aggregate(Vector3.Max);
            bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }
    }

    public class Texture : Object
    {
        public int width, height;
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }
        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        /// <summary>
        /// This does nothing in this stub, where Unity uploads the pixels set so far to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        /// <summary>
        /// The string becomes the material's name here, whereas Unity's Material(string)
        /// constructor takes shader source.
        /// </summary>
        public Material(string name) { this.name = name; }

        public Material(Material source)
        {
            name = source.name + " (Instance)";
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

        public float GetFloat(string propertyName)
        {
            float value;
            return floats.TryGetValue(propertyName, out value) ? value : 0f;
        }

        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }

        public Texture GetTexture(string propertyName)
        {
            Texture texture;
            return textures.TryGetValue(propertyName, out texture) ? texture : null;
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        Material shared;
        bool ownCopy;

        internal override void Bind(GameObject owner)
        {
            base.Bind(owner);
            ownCopy = false;
        }

        public Material sharedMaterial { get { return shared; } set { shared = value; ownCopy = false; } }

        /// <summary>Read after a set, it gives this renderer its own copy of the material.</summary>
        public Material material
        {
            get
            {
                if (!ownCopy && shared != null)
                {
                    shared = new Material(shared);
                    ownCopy = true;
                }
                return shared;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Collider : Component
    {
        /// <summary>The world box of the collider.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
                for (int corner = 0; corner < 8; corner++)
                {
                    var offset = new Vector3((corner & 1) == 0 ? -0.5f : 0.5f, (corner & 2) == 0 ? -0.5f : 0.5f, (corner & 4) == 0 ? -0.5f : 0.5f);
                    Vector3 p = transform.TransformPoint(center + Vector3.Scale(size, offset));
                    lo = Vector3.Min(lo, p);
                    hi = Vector3.Max(hi, p);
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                return Host.Alive().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
                    .Select(g => g.camera).FirstOrDefault(c => c != null && c.enabled);
            }
        }
    }

    public class Light : Behaviour
    {
        public LightShadows shadows;
    }

    public class ParticleRenderer : Component
    {
    }

    public class ParticleAnimator : Component
    {
    }

    public class ParticleEmitter : Component
    {
    }

    public static class GL
    {
        public static bool wireframe;
    }

    public static class Graphics
    {
        /// <summary>Nothing is drawn here; the material's properties are what the scripts set.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class Gizmos
    {
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public static class QualitySettings
    {
        public static float shadowDistance;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public class ExecuteInEditMode : Attribute
    {
    }
}
