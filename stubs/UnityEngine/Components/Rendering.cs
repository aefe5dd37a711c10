// Part of this project's stand-in for Unity, written from the scripts' calls: Camera, Light, renderers, TextMesh,
// Canvas and CanvasGroup. Nothing is drawn; they hold their settings, and a camera maps screen and world points.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    // Screen points are pixels of Screen.width x Screen.height, (0,0) at the bottom left, z the distance in front.
    // An orthographic camera sees 2 * orthographicSize world units of height: with orthographicSize = Screen.height / 2
    // a world unit is a pixel, as for a canvas left at scale 1.
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = Color.black;

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera"))
                        return c;
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        float HalfHeight(float z) { return orthographic ? orthographicSize : z * (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = HalfHeight(p.z);
            var local = new Vector3((p.x / Screen.width * 2 - 1) * h * aspect, (p.y / Screen.height * 2 - 1) * h, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(local.z);
            if (h == 0)
                h = 1e-6f;
            return new Vector3((local.x / (h * aspect) + 1) / 2 * Screen.width, (local.y / h + 1) / 2 * Screen.height, local.z);
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        [SerializeField] Material m_Material;
        bool mOwnMaterial;

        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; mOwnMaterial = false; } }

        // This renderer's own copy of its material, made on first use, as in Unity.
        public Material material
        {
            get
            {
                if (!mOwnMaterial)
                {
                    m_Material = m_Material == null ? new Material() : new Material(m_Material);
                    mOwnMaterial = true;
                }
                return m_Material;
            }
            set { m_Material = value; mOwnMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public bool overrideSorting;
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
