// Stand-in for Unity's rendering, animation and sound components: they keep their values; Animation, ParticleSystem
// and AudioSource report isPlaying for a placeholder clip length of game time after Play.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;
        public SpriteMaskInteraction maskInteraction;
    }

    public enum SpriteMaskInteraction
    {
        None,
        VisibleInsideMask
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite;
    }

    public class LineRenderer : Renderer
    {
        [SerializeField]
        private Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }
    }

    public class Animation : Behaviour
    {
        private const float ClipLength = 1f;
        private float m_PlayingUntil = -1f;
        // what the view's clip turns on when it plays (a star's "show" image)
        public GameObject[] shows;

        public bool isPlaying
        {
            get { return Time.time < m_PlayingUntil; }
        }

        public bool Play()
        {
            m_PlayingUntil = Time.time + ClipLength;
            foreach (GameObject go in shows ?? new GameObject[0])
            {
                go.SetActive(true);
            }
            return true;
        }

        public void Stop()
        {
            m_PlayingUntil = -1f;
        }
    }

    public class Animator : Behaviour
    {
        public bool isInitialized
        {
            get { return true; }
        }

        /// <summary>
        /// Ignored in this stub, as is SetBool; Unity's Animator sets the named parameter for its
        /// state machine.
        /// </summary>
        public void SetTrigger(string name)
        {
        }

        public void SetBool(string name, bool value)
        {
        }
    }

    public class ParticleSystem : Component
    {
        private const float Duration = 1f;
        private float m_PlayingUntil = -1f;

        public bool isPlaying
        {
            get { return Time.time < m_PlayingUntil; }
        }

        public void Play()
        {
            m_PlayingUntil = Time.time + Duration;
        }
    }

    public class AudioSource : Behaviour
    {
        private const float ClipLength = 1f;
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        private float m_PlayingUntil = -1f;

        public bool isPlaying
        {
            get { return Time.time < m_PlayingUntil; }
        }

        public void Play()
        {
            m_PlayingUntil = loop ? float.MaxValue : Time.time + ClipLength;
        }

        public void Stop()
        {
            m_PlayingUntil = -1f;
        }

        /// <summary>
        /// Does nothing in this stub and leaves isPlaying unchanged; Unity plays the clip once,
        /// scaled by volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }
    }
}
