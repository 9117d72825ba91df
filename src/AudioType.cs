/// <summary>
/// The kind of sound, which AudioManager2 passes on and AudioTemplate stores.
/// </summary>
public enum AudioType
{
    World,
    UI
}
