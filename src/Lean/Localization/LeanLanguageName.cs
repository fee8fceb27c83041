using UnityEngine;

namespace Lean.Localization
{
    /// <summary>This stores language name settings used in the settings class.</summary>
    [System.Serializable] public class LeanCulture
    {
        public string Language;

        public string Alias;
    }

    /// <summary>
    /// Empty marker attribute that carries no data itself.
    /// </summary>
    public class LeanLanguageNameAttribute : PropertyAttribute
    {
    }
}
