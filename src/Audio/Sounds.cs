namespace Scripts.Audio
{
    /// <summary>
    /// Each name is a clip in Resources/Sounds.
    /// </summary>
    public enum Sounds
    {
        Click2,
        CodeWrong,
        CodeCorrect,
        Transition,
        FootSteps,
        CoinsPurchased
    }
}
