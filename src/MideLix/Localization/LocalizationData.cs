using System.Collections.Generic;

namespace MideLix.Localization
{
    /// <summary>
    /// The contents of a localization file: its language's name and the texts by key.
    /// </summary>
    public class LocalizationData
    {
        public string localizationName;
        public Dictionary<string, string> texts;
    }
}
