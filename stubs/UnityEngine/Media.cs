// Stand-in for Unity's rendering, audio and UI components (UnityEngine, UnityEngine.UI). State only: nothing is
// drawn or heard; Camera projects with a plain pinhole, Renderer.isVisible tells whether it is in front of it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RenderingPath { VertexLit, Forward, DeferredShading }

    public class Camera : Behaviour
    {
        public RenderingPath renderingPath = RenderingPath.Forward;
        public float fieldOfView = 60;
        /// <summary>
        /// Fixed at 1280 by 720 in this stub, so WorldToScreenPoint always projects onto that size;
        /// Unity gives the camera's actual pixel viewport.
        /// </summary>
        public Rect pixelRect => new Rect(0, 0, 1280, 720);
        /// <summary>
        /// Takes the first live object tagged MainCamera that has a Camera, whether or not that
        /// component is enabled; Unity returns the first enabled Camera with that tag.
        /// </summary>
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c);
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = transform.InverseTransformDirection(p - transform.position);
            float f = pixelRect.height / 2 / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(pixelRect.width / 2 + local.x / local.z * f, pixelRect.height / 2 + local.y / local.z * f, local.z);
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string property, Color value) => colors[property] = value;
        public Color GetColor(string property) => colors.TryGetValue(property, out var c) ? c : Color.white;
    }

    public class Renderer : Behaviour
    {
        public Material material;
        public bool isVisible => Camera.main is Camera c && c && c.transform.InverseTransformDirection(transform.position - c.transform.position).z > 0;
    }
    public class MeshRenderer : Renderer { }
    public class LineRenderer : Renderer
    {
        public readonly Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class Mesh : Object { public Bounds bounds; }
    public class MeshFilter : Component { public Mesh mesh; }
    public class Sprite : Object { }
    public class Font : Object { }
    public class Canvas : Behaviour { }
    public class TextMesh : Component { public string text = string.Empty; }
    public class Animator : Behaviour { public float speed = 1; }
    public class LensFlare : Behaviour { public Color color = Color.white; }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object { public float length = 1; }
    public static class AudioListener { public static bool pause; }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1, volume = 1;
        public bool loop;
        bool playing;
        float startedAt;
        public bool isPlaying => playing && (clip == null || loop || Time.time - startedAt < clip.length);
        public void Play() { playing = true; startedAt = Time.time; }
        public void Stop() => playing = false;
    }

    public static class GUI
    {
        internal static readonly Dictionary<Vector3, string> shown = new Dictionary<Vector3, string>();
        public static void Label(Rect position, string text)
        {
            var key = new Vector3(position.x, position.y, 0);
            if (!shown.TryGetValue(key, out var old) || old != text) Debug.Log("GUI.Label: " + text);
            shown[key] = text;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour { public string text = string.Empty; public Font font; public Color color = Color.white; }
    public class Image : Behaviour { public Sprite sprite; public Color color = Color.white; public float fillAmount = 1; }
    public class InputField : Behaviour { public string text = string.Empty; }
    public class Toggle : Behaviour { public bool isOn; }
    public class Scrollbar : Behaviour { public float value = 1; }
    public class ScrollRect : Behaviour { public Scrollbar verticalScrollbar; }
}
