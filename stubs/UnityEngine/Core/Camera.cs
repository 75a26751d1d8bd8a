// Stand-in for Unity's Camera and Screen (engine code that cannot run here): projections and space conversions
// on a fixed landscape screen of 1920 x 1080; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public static class Screen
    {
        public static int width
        {
            // A fixed size here; Unity reports the real screen or window size.
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }

        public static float dpi
        {
            get { return 160f; }
        }

        public static Rect safeArea
        {
            get { return new Rect(0f, 0f, width, height); }
        }

        public static int sleepTimeout { get; set; }
    }

    public class Camera : Behaviour
    {
        float? aspectOverride;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;
        public bool allowHDR;
        public bool useOcclusionCulling;

        public static Camera main
        {
            get
            {
                return Engine.All<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"));
            }
        }

        public static Camera[] allCameras
        {
            get { return Engine.All<Camera>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray(); }
        }

        public float aspect
        {
            get { return aspectOverride ?? (float)pixelWidth / pixelHeight; }
            set { aspectOverride = value; }
        }

        public void ResetAspect()
        {
            aspectOverride = null;
        }

        public int pixelWidth
        {
            get { return Mathf.RoundToInt(rect.width * Screen.width); }
        }

        public int pixelHeight
        {
            get { return Mathf.RoundToInt(rect.height * Screen.height); }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (orthographic)
                    return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            // Ignored here; in Unity a matrix set here replaces the computed projection until
            // ResetProjectionMatrix is called.
            set { }
        }

        float TanHalf
        {
            get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (orthographic)
                return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
            float z = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            return new Vector3(local.x / (z * TanHalf * aspect) * 0.5f + 0.5f, local.y / (z * TanHalf) * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float x = (position.x - 0.5f) * 2f;
            float y = (position.y - 0.5f) * 2f;
            Vector3 local = orthographic
                ? new Vector3(x * orthographicSize * aspect, y * orthographicSize, position.z)
                : new Vector3(x * position.z * TanHalf * aspect, y * position.z * TanHalf, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(rect.x * Screen.width + position.x * pixelWidth, rect.y * Screen.height + position.y * pixelHeight, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3((position.x - rect.x * Screen.width) / pixelWidth, (position.y - rect.y * Screen.height) / pixelHeight, position.z);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            if (orthographic)
                return new Ray(ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
            return new Ray(transform.position, (far - transform.position).normalized);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        /// <summary>
        /// Draws nothing; in Unity this renders the camera's view at once.
        /// </summary>
        public void Render()
        {
        }
    }
}
