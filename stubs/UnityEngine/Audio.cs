// Stand-in for Unity's audio (AudioSource, AudioClip, AudioMixer, AudioMixerSnapshot): remembers what played, makes no sound.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        private List<AudioClip> _Played = new List<AudioClip>();
        private bool _Playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        /// <summary>
        /// Stays true after Play with a clip until Stop or disable, whereas Unity turns it false
        /// once a non-looping clip finishes.
        /// </summary>
        public bool isPlaying { get { return _Playing; } }
        public IReadOnlyList<AudioClip> playedClips { get { return _Played; } }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
            }
            else if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
            }
            else
            {
                _Played.Add(clip);
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            _Playing = clip != null;
            if (_Playing)
            {
                _Played.Add(clip);
            }
        }

        public void Stop()
        {
            _Playing = false;
        }

        private void OnDisable()
        {
            _Playing = false;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
    }

    public class AudioMixer : Object
    {
        public AudioMixerSnapshot CurrentSnapshot { get; private set; }

        /// <summary>
        /// Unity blends every snapshot by weight over timeToReach, whereas this switches at once to
        /// the heaviest snapshot and keeps the first one on a tie.
        /// </summary>
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            int best = -1;
            for (int i = 0; i < snapshots.Length && i < weights.Length; i++)
            {
                if (best < 0 || weights[i] > weights[best])
                {
                    best = i;
                }
            }
            if (best >= 0)
            {
                CurrentSnapshot = snapshots[best];
            }
        }
    }
}
