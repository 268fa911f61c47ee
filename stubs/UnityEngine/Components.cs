// Stand-in for the Unity engine, not the real one: the engine's own components and assets that
// the project uses, written from its callers and Unity's documented behaviour.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private Rect m_Rect = new Rect(0, 0, 1, 1);

        public Rect rect
        {
            get { return m_Rect; }
            set { m_Rect = value; }
        }
    }

    public class ParticleSystem : Component
    {
    }

    public class AnimationClip : Object
    {
        /// <summary>
        /// Seconds; set by the host, as the clip's import would.
        /// </summary>
        public float length { get; set; }

        public bool isLooping { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>
        /// Host member: a controller holding these clips, each reached by a trigger of its name.
        /// </summary>
        public RuntimeAnimatorController(params AnimationClip[] clips)
        {
            animationClips = clips;
        }

        public AnimationClip[] animationClips { get; private set; }
    }

    public struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; private set; }
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(float normalizedTime)
        {
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; private set; }
    }

    /// <summary>
    /// Plays one clip on layer 0: a trigger switches to the controller's clip of that name at its
    /// start, and each frame moves normalizedTime on by deltaTime * speed / length.
    /// </summary>
    public class Animator : Behaviour
    {
        private RuntimeAnimatorController controller;
        private AnimationClip clip;
        private float normalizedTime;

        public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                clip = null;
                normalizedTime = 0;
            }
        }

        public void SetTrigger(string name)
        {
            AnimationClip next = controller == null ? null : controller.animationClips.FirstOrDefault(c => c.name == name);
            if (next != null)
            {
                clip = next;
                normalizedTime = 0;
            }
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(clip) };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(normalizedTime);
        }

        private void Update()
        {
            if (clip != null && clip.length > 0)
            {
                normalizedTime += Time.deltaTime * speed / clip.length;
            }
        }
    }

    public class Material : Object
    {
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();

        internal Material(string name)
        {
            this.name = name;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        internal override Object Copy()
        {
            Material copy = (Material)base.Copy();
            copy.floats = new Dictionary<string, float>(floats);
            copy.colors = new Dictionary<string, Color>(colors);
            return copy;
        }
    }

    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }
}
