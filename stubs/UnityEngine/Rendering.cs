// Stand-in for Unity's cameras, renderers and textures (UnityEngine). Nothing is drawn: a camera
// does Unity's perspective projection (vertical fieldOfView, looking along its +z) between world,
// viewport and screen points; renderers, textures and render settings keep what the scripts set.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>Unity's default near clip plane, where ScreenPointToRay starts its ray.</summary>
        const float Near = 0.3f;
        public float fieldOfView = 60;
        public RenderTexture targetTexture;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        float PixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        float PixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        /// <summary>The height of the view at a depth of 1.</summary>
        float ViewHeight => 2 * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = p.z * ViewHeight;
            return new Vector3(0.5f + p.x / (h * PixelWidth / PixelHeight), 0.5f + p.y / h, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = position.z * ViewHeight;
            var p = new Vector3((position.x - 0.5f) * h * PixelWidth / PixelHeight, (position.y - 0.5f) * h, position.z);
            return transform.position + transform.rotation * p;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / PixelWidth, position.y / PixelHeight, position.z);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * PixelWidth, v.y * PixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, Near));
            return new Ray(origin, origin - transform.position);
        }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, value); }
        }

        /// <summary>Nothing is drawn: the width has no use.</summary>
        public void SetWidth(float start, float end) { }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public class AudioSource : Behaviour
    {
        /// <summary>The stand-in has no sound: there is nothing to play.</summary>
        public void Play() { }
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

        /// <summary>Decodes nothing; a JPEG gives its size from its frame header.</summary>
        public bool LoadImage(byte[] data)
        {
            // A JPEG's segments follow its FFD8 start; the first frame header (FFC0-FFC2) holds the size.
            for (int i = 2; i + 8 < data.Length && data[0] == 0xFF && data[1] == 0xD8 && data[i] == 0xFF; i += 2 + (data[i + 2] << 8 | data[i + 3]))
            {
                if (data[i + 1] >= 0xC0 && data[i + 1] <= 0xC2)
                {
                    height = data[i + 5] << 8 | data[i + 6];
                    width = data[i + 7] << 8 | data[i + 8];
                    break;
                }
            }
            return true;
        }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
    public enum RenderTextureReadWrite { Default }

    public class RenderTexture : Texture
    {
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Nothing was drawn into it, so there is nothing to free; the texture stays usable, as in Unity.</summary>
        public void Release() { }
    }
}

namespace UnityEngine.Device
{
    // Only a `using` line names this namespace; a Screen or Application here would clash with UnityEngine's.
    internal static class Marker { }
}
