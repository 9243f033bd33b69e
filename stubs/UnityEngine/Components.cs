// Stands in for the Unity engine: rendering, audio, animation, 2D collider and camera components that hold
// their values and do nothing else; LayerMask. The 3D physics is in Physics.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };
        static int s_NextUserLayer = 8;

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m;
            m.value = intVal;
            return m;
        }

        // Built-in layers keep Unity's numbers; a project layer gets the next free number (8..31) when first asked.
        public static int NameToLayer(string layerName)
        {
            lock (s_Layers)
            {
                int layer;
                if (s_Layers.TryGetValue(layerName, out layer))
                    return layer;
                // Unity returns -1 for any name not set up as a layer in the project; here an
                // unknown name is given the next number, 8 for the first, and -1 only once 31 is
                // used.
                if (s_NextUserLayer > 31)
                    return -1;
                layer = s_NextUserLayer++;
                s_Layers[layerName] = layer;
                return layer;
            }
        }
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Shader shader;
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_Material;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material material
        {
            // Unity's material getter gives the renderer its own copy of the shared material; this
            // stub makes one blank Material when there is none and keeps returning that same
            // instance.
            get
            {
                if (m_Material == null)
                    m_Material = new Material();
                return m_Material;
            }
            set { m_Material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    // Holds its points; nothing is drawn.
    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public void SetVertexCount(int count)
        {
            Array.Resize(ref m_Positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }
    }

    public class Font : Object
    {
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int cullingMask = -1;

        float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        // Orthographic projection: the screen spans 2*orthographicSize in height around the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float vx = Screen.width > 0 ? position.x / Screen.width : 0f;
            float vy = Screen.height > 0 ? position.y / Screen.height : 0f;
            return ViewportToWorldPoint(new Vector3(vx, vy, position.z));
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3((position.x * 2f - 1f) * orthographicSize * aspect, (position.y * 2f - 1f) * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

    }

    public class AudioListener : Behaviour
    {
    }

    // UnityEngine.Light exists in Unity; the scripts name the drone's Light by alias.
    public class Light : Behaviour
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;

        public bool isPlaying { get { return m_Playing; } }

        public void Play()
        {
            // Nothing ever ends playback here, so isPlaying stays true until Stop; in Unity it
            // turns false once a non-looping clip finishes.
            m_Playing = clip != null;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }

    public class AnimationState
    {
        public string name;
        public float speed = 1f;
        public float time;
        public float normalizedTime;
        public float length;
    }

    // Play records the clip; nothing advances and no animation event fires.
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        string m_Playing;

        public AnimationClip clip;

        public bool isPlaying { get { return m_Playing != null; } }

        public AnimationState this[string name]
        {
            // Unity's Animation indexer gives null for a name with no state; this stub makes a new
            // state for any name.
            get
            {
                AnimationState state;
                if (!m_States.TryGetValue(name, out state))
                {
                    state = new AnimationState();
                    state.name = name;
                    m_States[name] = state;
                }
                return state;
            }
        }

        public bool Play()
        {
            if (clip == null)
                return false;
            return Play(clip.name);
        }

        public bool Play(string animation)
        {
            // Unity returns false when no clip has this name; this stub returns true for any name.
            m_Playing = animation;
            AnimationState state = this[animation];
            state.time = 0f;
            state.normalizedTime = 0f;
            return true;
        }

        public bool IsPlaying(string name)
        {
            return m_Playing == name;
        }

        public void Stop()
        {
            m_Playing = null;
        }

        public void Stop(string name)
        {
            if (m_Playing == name)
                m_Playing = null;
        }
    }

    public class AnimationClip : Object
    {
    }

    public class Collider2D : Behaviour
    {
        /// <summary>
        /// Only BoxCollider2D tests a shape in this stub; Unity tests the shape of every 2D
        /// collider type.
        /// </summary>
        public virtual bool OverlapPoint(Vector2 point)
        {
            return false;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        // The point, taken into the collider's own space, lies inside the box.
        public override bool OverlapPoint(Vector2 point)
        {
            if (!enabled)
                return false;
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Math.Abs(local.x) <= size.x * 0.5f && Math.Abs(local.y) <= size.y * 0.5f;
        }
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Collider2D collider;
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
    }
}
