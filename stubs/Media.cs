// Stand-in for the Unity engine: camera, animation, particles, renderers, materials, sound and the UI, all kept as plain state.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5, fieldOfView = 60;
        /// <summary>The first live, active, enabled camera on an object tagged "MainCamera".</summary>
        public static Camera main =>
            Engine.components.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.enabled && c.go.live && c.go.tag == "MainCamera");
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Transform t = transform;
            float aspect = (float)Screen.width / Screen.height, sx = pos.x / Screen.width - 0.5f, sy = pos.y / Screen.height - 0.5f;
            if (orthographic)
                return new Ray(t.position + t.right * (sx * 2 * orthographicSize * aspect) + t.up * (sy * 2 * orthographicSize), t.forward);
            float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            // The ray starts at the camera position, whereas Unity starts a ScreenPointToRay ray
            // on the near clip plane.
            return new Ray(t.position, t.forward + t.right * (sx * 2 * tan * aspect) + t.up * (sy * 2 * tan));
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        /// <summary>The triggers set so far, oldest first.</summary>
        [NonSerialized] public List<string> triggers = new List<string>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>For the host, standing in for the animation clips that a trigger plays.</summary>
        public event Action<string> Triggered;
        public void SetTrigger(string name) { triggers.Add(name); Triggered?.Invoke(name); }
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] public bool isPlaying;
        /// <summary>Particles asked for through Emit.</summary>
        [NonSerialized] public int emitted;
        public MinMaxCurve emissionRate = 10, startRotation;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// This only adds to the count; unlike Unity, no particles are spawned.
        /// </summary>
        public void Emit(int count) => emitted += count;
        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => ps.emissionRate; set => ps.emissionRate = value; }
        }
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve startRotation { get => ps.startRotation; set => ps.startRotation = value; }
        }
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[1];
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }
        /// <summary>A copy of the array: change it and assign it back.</summary>
        public Material[] materials { get => sharedMaterials; set => sharedMaterials = value; }
        public Material sharedMaterial
        {
            get => mats.Length > 0 ? mats[0] : null;
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }
        /// <summary>
        /// Unlike Unity, reading material returns the shared material itself, not a copy for this
        /// renderer, so changing its color changes every renderer that shares it; the Material
        /// objects in materials are shared the same way.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
    }
    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { public float time = 5; }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material(string name) { this.name = name; }
    }
    public class Sprite : Object { public Sprite(string name) { this.name = name; } }
    public class Texture2D : Object { }

    public class AudioSource : Behaviour
    {
        [NonSerialized] public bool isPlaying;
        [NonSerialized] public int playCount;
        public void Play() { isPlaying = true; playCount++; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// This accepts any name and always returns true, while Unity sets only exposed parameters
        /// and returns false for any other name.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        /// <summary>Calls every listener; one that throws is logged and the rest still run.</summary>
        public void Invoke() { foreach (var c in calls.ToArray()) Engine.Safe(() => c()); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { public Color color = Color.white; }
    public class Text : Graphic { public string text = ""; }
    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }
    public class Button : Behaviour
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
    }
}
