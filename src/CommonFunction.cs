/*
 * Sets an Image's sprite to a named sprite from the atlas for the player's current language,
 * building an atlas@name request for the resource loader.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonFunction
{
    private static CommonFunction _instance;

    public static CommonFunction Instance
    {
        get
        {
            if (_instance == null)
            {
                // Created on first access; no other setup is needed.
                _instance = new CommonFunction();
            }
            return _instance;
        }
    }

    public void ImageChangeSprite(string spriteName, Image img)
    {
        // Default for any language tag without its own case; EN also uses this atlas.
        string path = "Textures/language00";
        switch (Main.Instance.GamePlayer.LanguageTag)
        {
            case Player.LanguageTagEnum.EN:
                path = "Textures/language00";
                break;
            case Player.LanguageTagEnum.ZH:
                path = "Textures/language01";
                break;
            case Player.LanguageTagEnum.ESP:
                path = "Textures/language02";
                break;
            case Player.LanguageTagEnum.FRA:
                path = "Textures/language03";
                break;
            case Player.LanguageTagEnum.GER:
                path = "Textures/language04";
                break;
            case Player.LanguageTagEnum.JPN:
                path = "Textures/language05";
                break;
            case Player.LanguageTagEnum.KOR:
                path = "Textures/language06";
                break;

            case Player.LanguageTagEnum.POR:
                path = "Textures/language07";
                break;

            case Player.LanguageTagEnum.RUS:
                path = "Textures/language08";
                break;
            case Player.LanguageTagEnum.TW:
                path = "Textures/language09";
                break;
            case Player.LanguageTagEnum.ID:
                path = "Textures/language10";
                break;
            case Player.LanguageTagEnum.ITA:
                path = "Textures/language11";
                break;
            case Player.LanguageTagEnum.MAS:
                path = "Textures/language12";
                break;
            case Player.LanguageTagEnum.THA:
                path = "Textures/language13";
                break;
            case Player.LanguageTagEnum.VIE:
                path = "Textures/language14";
                break;
        }

        // The request uses the same atlas@sprite form that SpritesCacheManager.LoadSpriteHook
        // splits. When no sprite comes back, the image keeps its current one.
        Framework.ResourcesLoadBridge.LoadSprite(path + "@" + spriteName,
            (sp, obj) =>
            {
                if (sp)
                {
                    img.sprite = sp;
                }
            });
        // The resize runs after LoadSprite returns rather than inside its callback, and images
        // named FreeBtn keep their laid-out size.
        if(img.name != "FreeBtn")
        {
            img.SetNativeSize();
        }
    }
}
