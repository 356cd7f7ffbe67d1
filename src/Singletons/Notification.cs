namespace MideLix.CosplayCafe.Singletons
{
    /// <summary>
    /// A notification shown by the global notification window, as localization keys.
    /// </summary>
    public struct Notification
    {
        /// <summary>
        /// As a struct, a default Notification holds null for both keys.
        /// </summary>
        public string titleKey;
        public string bodyKey;
    }
}
