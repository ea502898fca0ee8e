/// <summary>
/// The volume category of a volumeControl, matching GameManager's volumes: 0 ambient, 1 fx, 2 clips.
/// </summary>
public enum SoundList
{
    Ambiant,
    Fx,
    Clips
}
