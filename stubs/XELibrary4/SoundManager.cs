// Stand-in for the XELibrary4 sound manager over the XACT audio engine: there is no sound
// content and no audio device, so it keeps which cues play and each category's volume, and
// plays nothing.
using System.Collections.Generic;

namespace XELibrary4
{
    public class SoundManager
    {
        private readonly HashSet<string> playing = new HashSet<string>();
        private readonly Dictionary<string, float> volumes = new Dictionary<string, float>();

        public void Play(string cueName)
        {
            playing.Add(cueName);
        }

        public bool IsPlaying(string cueName)
        {
            return playing.Contains(cueName);
        }

        public void StopAll()
        {
            playing.Clear();
        }

        public void SetVolume(string categoryName, float volume)
        {
            volumes[categoryName] = volume;
        }

        public float GetVolume(string categoryName)
        {
            float volume;
            return volumes.TryGetValue(categoryName, out volume) ? volume : 1.0f;
        }
    }
}
