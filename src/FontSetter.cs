/*
 * Points the shared proxy UI font at a font chosen by the current locale, so labels that use the
 * proxy switch fonts together.
 */
using System.Collections.Generic;

public static class FontSetter
{
    static Dictionary<string, int> sizesbyFont;

    public static void ResetCurrentFont()
    {
        UIFont proxyFont = (UnityEngine.Resources.Load("Fonts/ProxyFont2") as UnityEngine.GameObject).GetComponent<UIFont>();

        string fontName = "UIFont_StuntRacingFont";

        // Unlisted locales fall back to the default font, and the Chinese variants share one font
        // with Korean.
        switch (Zenmetor.Localization.Strings.Locale)
        {

            default:
                fontName = "UIFont_StuntRacingFont"; 
                break;
            case "th":
                fontName = "UIFont_AdobeThaiRegular";
                break;
            case "ja":
                fontName = "UIFont_RyoGothicPlusNMedium";
                break;
            case "zh":
            case "zh-Hans":
            case "zh-Hant":
            case "ko":
                fontName = "UIFont_DroidSansFallbackFull";
                break;

        }

        // Requires a Fonts/<name> prefab carrying a UIFont; if the load returns null, GetComponent
        // throws.
        UIFont usedFont = (UnityEngine.Resources.Load("Fonts/" + fontName) as UnityEngine.GameObject).GetComponent<UIFont>();

        proxyFont.replacement = usedFont;
    }

}
