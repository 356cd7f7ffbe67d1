namespace MideLix.Helpers
{
    /// <summary>
    /// Booleans over UnityEngine.PlayerPrefs, stored as the ints 1 and 0.
    /// </summary>
    public static class PlayerPrefs
    {
        public static bool GetBool(string key, bool defaultValue = false)
        {
            return UnityEngine.PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }

        public static void SetBool(string key, bool value)
        {
            UnityEngine.PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }
}
