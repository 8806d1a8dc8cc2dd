namespace Scripts.Data
{
    public class Progress
    {
        /// <summary>
        /// The furthest room the player may enter.
        /// </summary>
        public int OpenedLevel = 1;
    }
}
