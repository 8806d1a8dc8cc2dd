/*
 * Lazily created singleton that offers sharing and rating of the app. Its constructor builds the
 * store rating URL from the application identifier. It then copies the icon sprite into a
 * standalone texture and writes it as a PNG to the temporary cache. Finally it configures a
 * NativeShare with a title, a localised text and that file, which ShareApp later sends. RateApp
 * only opens the prepared URL.
 */
using System;
using System.IO;
using I2.Loc;
using SendNotification;
using Scripts.Data;
using UnityEngine;

public class SocialUtils {

    private static SocialUtils _instance;

    public static SocialUtils Instance {
        get {
            if (_instance == null) {
                _instance = new SocialUtils();
            }

            return _instance;
        }
    }

    private const string AndroidRatingURL = "http://play.google.com/store/apps/details?id={0}";

    private const string iOSRatingURL = "itms://itunes.apple.com/us/app/apple-store/{0}?mt=8";

    [Tooltip("iOS App ID (number), example: 1122334455")]
    public string iOSAppID = "0000000000";

    private string RateUrl = string.Empty;

    private NativeShare Share; 

    public SocialUtils() {
        // Replaces the placeholder with the app's bundle identifier.
        RateUrl = AndroidRatingURL.Replace("{0}", Application.identifier);

        Sprite sprite = Resources.Load<Sprite>("Icon/icon_512");
            
        // The sprite may occupy only part of its source texture, so only its textureRect region is
        // copied into a new texture the size of the sprite.
        Texture2D texture2D = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
        Color[] pixels = sprite.texture.GetPixels(
            (int)sprite.textureRect.x, 
            (int) sprite.textureRect.y,
            (int) sprite.textureRect.width,
            (int) sprite.textureRect.height);
        
        texture2D.SetPixels(pixels);
        // Apply uploads the pixels to the texture before EncodeToPNG reads them.
        texture2D.Apply();
        
        string filePath = Path.Combine(Application.temporaryCachePath, "shared_img.png");
        // The same file name is overwritten each time the singleton is constructed.
        File.WriteAllBytes(filePath, texture2D.EncodeToPNG());
        
        Share = new NativeShare();
        Share.SetTitle("Escape Word: Mystery Room").SetSubject("Escape Word: Mystery Room").SetText(LocalizationManager.GetTermTranslation("Share_Text")).AddFile(filePath);
    }
    
    public void ShareApp() {
        Share.Share();
    }

    public void RateApp() {
        Application.OpenURL(RateUrl);
    }
}
