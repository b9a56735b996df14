/*
 * Plays a sound effect by its Resources path through the AudioManager, and does nothing while
 * there is none.
 */
namespace Framework
{
    public static class AudioBridge
    {
        public static void Play(string path)
        {
            Play(path, 1f, 1f);
        }

        public static void Play(string path, float volume, float pitch)
        {
            if (AudioManager.HasInstance)
            {
                AudioManager.Instance.Play(path, volume, pitch);
            }
        }
    }
}
