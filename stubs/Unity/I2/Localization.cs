// Stand-in for I2 Localization: no terms file ships, so a term translates to itself.
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguageCode = "zh-TW";

        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            return Term;
        }
    }
}
