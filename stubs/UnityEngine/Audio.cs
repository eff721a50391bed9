// Stand-in for the Unity engine, not Unity's own code: sounds are not played, only noted by name
// in Engine.sounds for the host to show.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void PlayOneShot(AudioClip clip)
        {
            Engine.sounds.Add(clip.name);
        }
    }
}
