using UnityEngine;

public class TextureMask
{
    /// <summary>
    /// A copy of source whose alpha is taken from mask, the mask stretched over the source's size.
    /// </summary>
    public static Texture2D CreateUsingMaskAlpha(Texture2D source, Texture2D mask)
    {
        int width = source.width;
        int height = source.height;
        Color[] pixels = source.GetPixels();
        Color[] maskPixels = mask.GetPixels();

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                int maskIndex = (y * mask.height / height) * mask.width + x * mask.width / width;
                pixels[y * width + x].a = maskPixels[maskIndex].a;
            }
        }

        Texture2D result = new Texture2D(width, height);
        result.SetPixels(pixels);
        result.Apply();
        return result;
    }
}
