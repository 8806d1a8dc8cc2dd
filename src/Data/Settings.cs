/*
 * Music, sound and vibration switches, all on at first; Model loads and saves them.
 */
namespace Scripts.Data
{
    public class Settings
    {
        public bool IsMusicOn = true;
        public bool IsSoundsOn = true;
        public bool IsVibrationOn = true;
    }
}
