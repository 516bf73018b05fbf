// Stand-in for Unity's built-in components (UnityEngine): Camera, SpriteRenderer, Mesh/MeshFilter/
// MeshRenderer, 2D colliders, ParticleSystem and the audio components. State only: nothing is drawn,
// simulated or played; the ones that show something describe themselves for the host (IDescribed).
using System;
using System.Globalization;
using UnityEngine.Hosting;

namespace UnityEngine
{
    /// <summary>
    /// A camera. The main camera is tk2d's pixel-perfect camera: world = camera position + screen pixel.
    /// </summary>
    public class Camera : Behaviour
    {
        /// <summary>Bit mask of the layers this camera draws (-1 = all).</summary>
        public int cullingMask = -1;

        /// <summary>The first active, enabled Camera whose GameObject is tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in EngineCore.FindAll<Camera>())
                {
                    if (camera.enabled && camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>Screen pixel to world point: camera position + (x, y, z).</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + position;
        }
    }

    /// <summary>Draws a Sprite.</summary>
    public class SpriteRenderer : Component, IDescribed
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public int sortingOrder { get; set; }

        /// <summary>`sprite &lt;texture name|none&gt; &lt;w&gt;x&lt;h&gt; color(r, g, b, a)` (size in pixels).</summary>
        public string Describe()
        {
            if (sprite == null)
            {
                return "sprite none " + DescribeFormat.Color(color);
            }
            string spriteName = sprite.name.Length == 0 ? "texture" : sprite.name;
            return "sprite " + spriteName + " " + DescribeFormat.Size(sprite.rect.size.x, sprite.rect.size.y) + " " + DescribeFormat.Color(color);
        }
    }

    /// <summary>A mesh: vertices and colours only.</summary>
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];

        public void RecalculateNormals()
        {
        }
    }

    /// <summary>Holds the mesh drawn by the object's MeshRenderer.</summary>
    public class MeshFilter : Component, IDescribed
    {
        private Mesh _mesh;

        /// <summary>The mesh (a new empty one is made on first read, as in Unity).</summary>
        public Mesh mesh
        {
            get { return _mesh ?? (_mesh = new Mesh()); }
            set { _mesh = value; }
        }

        /// <summary>`mesh &lt;w&gt;x&lt;h&gt; color(r, g, b, a)`: the vertices' bounds size and the first colour.</summary>
        public string Describe()
        {
            Vector3[] v = mesh.vertices ?? new Vector3[0];
            float minX = 0, maxX = 0, minY = 0, maxY = 0;
            for (int i = 0; i < v.Length; i++)
            {
                minX = i == 0 ? v[i].x : Math.Min(minX, v[i].x);
                maxX = i == 0 ? v[i].x : Math.Max(maxX, v[i].x);
                minY = i == 0 ? v[i].y : Math.Min(minY, v[i].y);
                maxY = i == 0 ? v[i].y : Math.Max(maxY, v[i].y);
            }
            Color[] c = mesh.colors;
            string colour = c != null && c.Length > 0 ? " " + DescribeFormat.Color(c[0]) : "";
            return "mesh " + DescribeFormat.Size(maxX - minX, maxY - minY) + colour;
        }
    }

    /// <summary>Draws the MeshFilter's mesh; only its sorting order is kept.</summary>
    public class MeshRenderer : Component
    {
        public int sortingOrder { get; set; }
    }

    /// <summary>Base of the 2D colliders (touch hit areas for the host's touch device).</summary>
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    /// <summary>
    /// A box hit area. Default size (1, 1): Unity fits a new collider to a SpriteRenderer when there
    /// is one, but the stand-in always starts at (1, 1); KButton widens it anyway.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
    }

    /// <summary>A circle hit area (default radius 0.5, as in Unity).</summary>
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    /// <summary>A particle effect: alive for `duration` seconds after it was made.</summary>
    public class ParticleSystem : Component
    {
        private readonly double _born = Time.now;

        /// <summary>Seconds the system lives (default 1; settable from a prefab).</summary>
        public float duration { get; set; } = 1;

        public bool IsAlive()
        {
            return Time.now - _born < duration - 1e-6;
        }
    }

    /// <summary>Plays a clip: state only (playing, loop, mute, volume); a non-looping clip stops when it ends.</summary>
    public class AudioSource : Behaviour, IDescribed
    {
        private bool _playing;
        private double _startedAt;
        private AudioClip _oneShot;
        private double _oneShotEnds;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1;

        public bool isPlaying
        {
            get { return _playing || _oneShot != null; }
        }

        public void Play()
        {
            _playing = clip != null;
            _startedAt = Time.now;
        }

        public void Stop()
        {
            _playing = false;
            _oneShot = null;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                return;
            }
            _oneShotEnds = Math.Max(_oneShot != null ? _oneShotEnds : 0, Time.now + clip.length);
            _oneShot = clip;
        }

        /// <summary>Called by the engine at the end of every frame.</summary>
        internal void Tick()
        {
            if (_playing && !loop && (clip == null || Time.now - _startedAt >= clip.length - 1e-6))
            {
                _playing = false;
            }
            if (_oneShot != null && Time.now >= _oneShotEnds - 1e-6)
            {
                _oneShot = null;
            }
        }

        /// <summary>`audio &lt;clip name|none&gt; playing|stopped loop? mute?`.</summary>
        public string Describe()
        {
            AudioClip shown = clip ?? _oneShot;
            return "audio " + (shown == null ? "none" : shown.name) + (isPlaying ? " playing" : " stopped")
                + (loop ? " loop" : "") + (mute ? " mute" : "");
        }
    }

    /// <summary>A low-pass filter on an AudioSource: state only.</summary>
    public class AudioLowPassFilter : Behaviour, IDescribed
    {
        public float cutoffFrequency { get; set; } = 5000;

        /// <summary>`lowpass &lt;cutoff&gt; Hz` while enabled, `lowpass off` otherwise.</summary>
        public string Describe()
        {
            return enabled ? string.Format(CultureInfo.InvariantCulture, "lowpass {0:0} Hz", cutoffFrequency) : "lowpass off";
        }
    }

    /// <summary>Number formats shared by the Describe() lines.</summary>
    internal static class DescribeFormat
    {
        internal static string Color(Color c)
        {
            return string.Format(CultureInfo.InvariantCulture, "color({0:0.00}, {1:0.00}, {2:0.00}, {3:0.00})", c.r, c.g, c.b, c.a);
        }

        internal static string Size(float w, float h)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.##}x{1:0.##}", w, h);
        }
    }
}
