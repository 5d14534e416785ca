// Stand-in for the Eazy Sound Manager package (EazyTools.SoundManager). No device plays music
// here: the call does nothing.

namespace EazyTools.SoundManager
{
    public static class SoundManager
    {
        /// <summary>
        /// Stops all music, fading over fadeOutSeconds (a negative value: no fade).
        /// </summary>
        public static void StopAllMusic(float fadeOutSeconds)
        {
        }
    }
}
