// Stand-in for the Unity engine's AudioSource (plain: plays nothing; isPlaying follows the clip's length on Player.Time).
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private bool _playing;
        private float _end;

        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1f;

        public bool isPlaying
        {
            get { return _playing && (loop || Player.Time < _end); }
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            _playing = true;
            _end = Player.Time + delay + (clip != null ? clip.length : 0f);
        }

        public void Stop() { _playing = false; }
    }
}
