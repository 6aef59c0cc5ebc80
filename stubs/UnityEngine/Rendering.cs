// Stand-in for Unity's rendering types: nothing is drawn; textures keep their bytes and size, meshes their arrays.
namespace UnityEngine
{
    /// <summary>
    /// These types hold data only. Textures keep raw bytes and a size, materials and renderers hold
    /// references, meshes keep their arrays, and particles and normals do nothing.
    /// </summary>
    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        byte[] _data = new byte[0];

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        // The image is kept as given; a PNG's header gives the size.
        public bool LoadImage(byte[] data)
        {
            _data = data;
            // Only a PNG's header updates the size. Other data keeps the constructor's width and
            // height, unlike Unity, which decodes the image.
            if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            return true;
        }

        /// <summary>
        /// This returns the loaded bytes unchanged, unlike Unity, which encodes a JPEG.
        /// </summary>
        public byte[] EncodeToJPG(int quality) { return _data; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader, unlike Unity, which returns null for an unknown shader.
        /// </summary>
        public static Shader Find(string name) { return new Shader(); }
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public int[] triangles;
        public Vector2[] uv;
        public Color[] colors;

        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Camera : Behaviour { }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider { }

    public class ParticleSystem : Component
    {
        public float startLifetime = 1f, startSize = 1f, startSpeed = 1f, startRotation;
        public Color startColor = Color.white;

        public struct Particle
        {
            public Vector3 position, velocity;
            public float size, rotation, lifetime, startLifetime;
            public Color32 color;
        }

        public void Emit(int count) { }
        public void Emit(Particle particle) { }
    }
}
