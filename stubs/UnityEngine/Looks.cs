// Stand-in for the Unity engine's cameras, materials, meshes, effects, animation and audio (UnityEngine): nothing is drawn and no sound is made.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float farClipPlane = 1000f;

        public static Camera main { get { var go = GameObject.FindGameObjectWithTag("MainCamera"); return go == null ? null : go.GetComponent<Camera>(); } }

        // A pinhole projection onto the screen: x to the right, y up, z the depth in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = Screen.height / 2f / (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float z = Mathf.Abs(p.z) < 1e-5f ? 1e-5f : p.z;
            return new Vector3(Screen.width / 2f + p.x / z * f, Screen.height / 2f + p.y / z * f, p.z);
        }
    }

    public class Texture : Object { }
    public class Texture2D : Texture
    {
        public Texture2D(string name) { this.name = name; }
    }
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        public Texture mainTexture;

        public Material(string name) { this.name = name; colors["_Color"] = Color.white; }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            mainTexture = source.mainTexture;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : new Color(0, 0, 0, 0); }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float f; return floats.TryGetValue(name, out f) ? f : 0f; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        [System.NonSerialized] Material[] instances;

        public Material sharedMaterial { get { return sharedMaterials.FirstOrDefault(); } set { sharedMaterials = new[] { value }; instances = null; } }
        // Each renderer its own copy, as in Unity.
        public Material[] materials
        {
            get { return instances ?? (instances = sharedMaterials.Select(m => new Material(m)).ToArray()); }
            set { sharedMaterials = value; instances = value; }
        }
        public Material material { get { return materials[0]; } set { materials = new[] { value }; } }
    }
    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        Vector3[] points = new Vector3[0];
        public Vector3[] vertices { get { return (Vector3[])points.Clone(); } set { points = (Vector3[])value.Clone(); } }
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [System.NonSerialized] Mesh instance;
        public Mesh mesh { get { return instance ?? (instance = new Mesh { name = sharedMesh.name, vertices = sharedMesh.vertices }); } set { instance = value; } }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Adds no particles and counts none, where Unity emits count particles into the system.
        /// </summary>
        public void Emit(int count) { }
    }

    public class Animator : Behaviour
    {
        [System.NonSerialized] Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float f; return floats.TryGetValue(name, out f) ? f : 0f; }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public static class QualitySettings
    {
        public static int antiAliasing;
        public static int masterTextureLimit;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        [System.NonSerialized] bool playing;

        public bool isPlaying { get { return playing; } }
        /// <summary>
        /// A started clip keeps isPlaying true until Stop, since no playback time passes here. In
        /// Unity, a clip that does not loop stops by itself at its end.
        /// </summary>
        public void Play() { playing = clip != null; }
        public void Stop() { playing = false; }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }
}
