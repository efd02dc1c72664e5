// Stand-in for UnityEngine (Unity engine core): Camera (projection math on a 1920x1080 screen), Renderer materials (per-instance copies as Unity makes them) and bounds and a plain AudioSource.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        float? aspectOverride;

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float farClipPlane { get; set; } = 1000f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public float aspect { get => aspectOverride ?? (float)pixelWidth / pixelHeight; set => aspectOverride = value; }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var cam in FindAll<Camera>())
                {
                    if (cam.enabled && cam.CompareTag("MainCamera"))
                        return cam;
                }
                return null;
            }
        }

        // Half the view's height and width at a depth along the camera's forward axis.
        void HalfExtents(float depth, out float halfWidth, out float halfHeight)
        {
            halfHeight = orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * 0.5 * System.Math.PI / 180.0) * depth;
            halfWidth = halfHeight * aspect;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            HalfExtents(local.z, out var hw, out var hh);
            return new Vector3(0.5f + local.x / (2f * hw), 0.5f + local.y / (2f * hh), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            HalfExtents(position.z, out var hw, out var hh);
            var local = new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));

        // From the near plane through the screen point (along forward when orthographic).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            var origin = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        [System.NonSerialized] readonly HashSet<Material> instances = new HashSet<Material>();

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        // The drawn geometry's box in the object's space (nothing is drawn, so the host or scene data sets it).
        public Bounds localBounds { get; set; }
        public Bounds bounds => Physics.WorldBounds(localBounds, transform.localToWorldMatrix);

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0)
                    m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }

        // Reading material gives this renderer its own copies, as Unity does.
        public Material material { get => m_Materials.Length > 0 ? Instance(0) : null; set => sharedMaterial = value; }

        Material Instance(int i)
        {
            var m = m_Materials[i];
            if (m != null && !instances.Contains(m))
            {
                m = new Material(m) { name = m.name + " (Instance)" };
                instances.Add(m);
                m_Materials[i] = m;
            }
            return m;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }

    public sealed class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool mute { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public int priority { get; set; } = 128;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        /// <summary>
        /// Unity starts the assigned clip and sets isPlaying back to false when a non-looping clip
        /// ends; this stub has no clip, so isPlaying stays true until Pause or Stop is called.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}
