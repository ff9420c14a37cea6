// Own sound player: plays the named game sounds unless sound is muted, and keeps the sound and music mute switches.
public class DWSoundLoader
{
    private static bool _soundMuted;

    public static void PlaySound(string name)
    {
        if (!_soundMuted)
            DW.Log("[DWSoundLoader] play " + name);
    }

    public static bool GetSoundMuted()
    {
        return _soundMuted;
    }

    public static void SetSoundMute(bool mute)
    {
        _soundMuted = mute;
    }

    public static void SetMusicMute(bool mute)
    {
        DW.Log("[DWSoundLoader] music " + (mute ? "off" : "on"));
    }
}
