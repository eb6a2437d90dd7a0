using UnityEngine;
using System;

/// <summary>
/// Persistent holder of the built-in avatar textures and the round mask laid over them.
/// </summary>
public class AvatarManager : MonoBehaviour
{
    public static AvatarManager _instance = null;

    public Texture2D[] avatarTextures;
    public Texture2D maskTexture;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public static Sprite GetMaskedSprite(int index)
    {
        return GetMaskedSprite(GetAvatarTexture(index));
    }

    /// <summary>
    /// A null texture gives avatar 0.
    /// </summary>
    public static Sprite GetMaskedSprite(Texture2D texture)
    {
        if (texture == null)
            texture = GetAvatarTexture(0);
        return WebImageManager.GetImageSprite(TextureMask.CreateUsingMaskAlpha(texture, _instance.maskTexture));
    }

    public static Texture2D GetAvatarTexture(int index)
    {
        return _instance.avatarTextures[index];
    }

    /// <summary>
    /// -1 when the texture is not a built-in avatar.
    /// </summary>
    public static int GetAvatarIndex(Texture2D texture)
    {
        return Array.IndexOf(_instance.avatarTextures, texture);
    }
}
