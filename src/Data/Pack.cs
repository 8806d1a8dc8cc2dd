namespace Scripts.Data
{
    /// <summary>
    /// A language pack of rooms.
    /// </summary>
    public enum Pack
    {
        EN,
        RU
    }
}
