// Stand-in for Unity's built-in components that the game uses (audio, animator, particles,
// camera, canvas) and the inspector attributes. Sound is printed, nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("[audio] " + clip?.name + (loop ? " (loop)" : ""));
        }

        public void Stop()
        {
            if (isPlaying) Console.WriteLine("[audio] stop " + clip?.name);
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot != null) Console.WriteLine("[audio] " + oneShot.name);
        }
    }

    /// <summary>Remembers the state it plays or the last trigger; disabling resets it.</summary>
    public class Animator : Behaviour
    {
        public string state { get; private set; }

        public void Play(string stateName) { state = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
        public void SetTrigger(string name) { state = "trigger " + name; }

        void OnDisable() { state = null; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }

        public void Play() { isPlaying = true; }
        /// <summary>
        /// The count only grows in this stub, since nothing is simulated; in Unity, emitted
        /// particles die after their lifetime and the count falls again.
        /// </summary>
        public void Emit(int count) { particleCount += count; }
    }

    /// <summary>UI is an overlay, so world and screen points are the same.</summary>
    public class Camera : Behaviour
    {
        public Color backgroundColor { get; set; }

        public static Camera main
        {
            get { return Engine.All().Where(g => g.CompareTag("MainCamera") && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }

        /// <summary>
        /// Unity instead projects the point through this camera into pixel coordinates.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }

    /// <summary>A root canvas spans the screen at its scale factor, which its CanvasScaler sets.</summary>
    public class Canvas : Behaviour
    {
        public float scaleFactor
        {
            get
            {
                var scaler = GetComponent<UI.CanvasScaler>();
                if (scaler == null) return 1f;
                var r = scaler.referenceResolution;
                float logWidth = (float)Math.Log(Screen.width / r.x, 2), logHeight = (float)Math.Log(Screen.height / r.y, 2);
                return (float)Math.Pow(2, logWidth + (logHeight - logWidth) * scaler.matchWidthOrHeight);
            }
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type;
        public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The range is dropped in this stub, while Unity keeps min and max as fields for the
        /// inspector's slider.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }
}
