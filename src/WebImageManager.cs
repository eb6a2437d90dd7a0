/*
 * Turns textures into sprites and fetches Facebook profile pictures with WWW, running each fetch
 * as a coroutine on a MonoBehaviour the caller supplies.
 */
using UnityEngine;
using System;
using System.Collections;

public class WebImageManager
{
    public static Sprite GetImageSprite(Texture2D texture, float pixelsPerUnit = 100f)
    {
        // The rect covers the whole texture and the pivot is its centre. At the default 100 pixels
        // per unit, a 200-pixel-wide texture spans 2 world units.
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
    }

    /// <summary>
    /// Fetches the Facebook profile picture in a coroutine on owner; callback gets defaultTexture
    /// when the fetch fails.
    /// </summary>
    public static void LoadPicture(string facebookId, Texture2D defaultTexture, MonoBehaviour owner,
                                   Action<Texture2D> callback, int width, int height)
    {
        // The coroutine runs on owner, so deactivating or destroying owner's object stops the
        // fetch and the callback never runs.
        owner.StartCoroutine(FetchPicture(facebookId, defaultTexture, callback, width, height));
    }

    private static IEnumerator FetchPicture(string facebookId, Texture2D defaultTexture,
                                            Action<Texture2D> callback, int width, int height)
    {
        WWW www = new WWW(string.Format("https://graph.facebook.com/{0}/picture?width={1}&height={2}",
                                        facebookId, width, height));
        yield return www;

        // Any error text falls back to defaultTexture; only an empty or null error counts as
        // success.
        if (string.IsNullOrEmpty(www.error))
            callback(www.texture);
        else
            callback(defaultTexture);
    }
}
