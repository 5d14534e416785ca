// Stand-in for the HQSound audio helper (sound effects and music by clip name). No device plays
// sound here: the calls do nothing.

public static class HQSound
{
    public static void PlaySound(string clipName, bool loop, float volume)
    {
    }

    public static void StopAudio(string clipName)
    {
    }

    public static void PlayMusic(string clipName, float volume, bool loop)
    {
    }
}
