// Stand-in for the engine: animator, audio that prints what is heard, sprites, materials and
// canvases; art and sound are blank named placeholders. Written from the game's callers.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public enum TextureWrapMode { Repeat, Clamp }
    public class Texture : Object { public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Clamp; }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }
        public void SetColor(string property, Color color) => colors[property] = color;
        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out var f) ? f : 0;
    }

    public class SpriteRenderer : Behaviour
    {
        Material own;
        public Sprite sprite { get; set; }
        public bool flipX { get; set; }
        public Material sharedMaterial { get; set; }
        /// <summary>This renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get { if (own == null) own = sharedMaterial != null ? new Material(sharedMaterial) : new Material(); return own; }
            set { own = value; }
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
    }

    /// <summary>
    /// Stands in for the controller asset: the clip's length, the float parameter that sets its
    /// speed, and animation events (a trigger, a delay, the method then sent to the object).
    /// A trigger set again restarts its state: the events still pending from the earlier play are dropped.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        internal float length = 1;
        internal string speedParameter;
        internal List<(string trigger, float delay, string method)> events = new List<(string, float, string)>();

        public RuntimeAnimatorController(string name, float length = 1, string speedParameter = null)
        {
            this.name = name; this.length = length; this.speedParameter = speedParameter;
        }

        public RuntimeAnimatorController On(string trigger, float delay, string method)
        {
            events.Add((trigger, delay, method));
            return this;
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        List<(float at, string trigger, string method)> pending = new List<(float, string, string)>();
        AnimatorStateInfo state;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetTrigger(string name)
        {
            parameters[name] = true;
            if (runtimeAnimatorController == null) return;
            pending.RemoveAll(p => p.trigger == name);
            foreach (var e in runtimeAnimatorController.events)
                if (e.trigger == name) pending.Add((Time.time + e.delay, name, e.method));
        }
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0;

        /// <summary>
        /// Only the normalized time is set here; the state hash and layer are ignored, unlike
        /// Unity, which switches to the named state on that layer.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) =>
            state = new AnimatorStateInfo { normalizedTime = normalizedTime };

        /// <summary>
        /// The layer index is ignored in this stub, and the same single state is returned for any
        /// layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => state;

        public static int StringToHash(string name)
        {
            int h = unchecked((int)2166136261);
            foreach (char c in name) h = unchecked((h ^ c) * 16777619);
            return h;
        }

        internal void Tick(float step)
        {
            var c = runtimeAnimatorController;
            float speed = c?.speedParameter != null ? GetFloat(c.speedParameter) : 1;
            state.normalizedTime += step * speed / (c != null && c.length > 0 ? c.length : 1);
            var due = pending.FindAll(p => p.at <= Time.time + 1e-4f);
            pending.RemoveAll(p => p.at <= Time.time + 1e-4f);
            foreach (var p in due) gameObject.SendMessage(p.method);
        }
    }

    /// <summary>The device's stand-in: each Play, PlayOneShot and Stop prints the clip and the loudness heard.</summary>
    public class AudioSource : Behaviour
    {
        float vol = 1;
        public AudioClip clip { get; set; }
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// In this stub isPlaying stays true until Stop, even for a clip that does not loop, unlike
        /// Unity, where it turns false when the clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; Print("Play", clip, vol); }
        public void Stop() { Print("Stop", clip, vol); isPlaying = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Print("PlayOneShot", clip, vol * volumeScale);

        static void Print(string what, AudioClip clip, float loudness) =>
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[Audio] {0} {1} {2:0.00}", what, clip?.name ?? "-", loudness));
    }
}
