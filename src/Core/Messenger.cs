namespace Scripts.Core
{
    /// <summary>
    /// The game's logger, that Door aliases as Debug. Nothing logs through it yet.
    /// </summary>
    public static class Messenger
    {
    }
}
