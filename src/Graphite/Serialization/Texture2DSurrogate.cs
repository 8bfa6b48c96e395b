/*
 * Saves a texture as its name, width, height and a flat float array of four channels per pixel. On
 * load it creates a new texture of that size, unpacks the floats back into Colors, writes them and
 * applies them.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Graphite.Serialization
{
    /// <summary>Saves a texture's name, size and pixels, and rebuilds it on load.</summary>
    public class Texture2DSurrogate : ISerializationSurrogate
    {
        public void GetObjectData(object aObject, SerializationInfo aInfo, StreamingContext aContext)
        {
            Texture2D texture = (Texture2D)aObject;
            // GetPixels needs a readable texture; otherwise Unity throws here.
            Color[] pixels = texture.GetPixels();
            // Pixel i occupies floats i*4 to i*4+3 in r, g, b, a order; for example, a 2x2 texture
            // gives 4 pixels and 16 floats.
            float[] channels = new float[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                channels[i * 4] = pixels[i].r;
                channels[i * 4 + 1] = pixels[i].g;
                channels[i * 4 + 2] = pixels[i].b;
                channels[i * 4 + 3] = pixels[i].a;
            }
            aInfo.AddValue("name", texture.name);
            aInfo.AddValue("width", texture.width);
            aInfo.AddValue("height", texture.height);
            aInfo.AddValue("pixels", channels);
        }

        public object SetObjectData(object aObject, SerializationInfo aInfo, StreamingContext aContext, ISurrogateSelector aSelector)
        {
            // The new texture uses Unity's default format and mip settings, not those of the saved
            // texture.
            Texture2D texture = new Texture2D(aInfo.GetInt32("width"), aInfo.GetInt32("height"));
            texture.name = aInfo.GetString("name");
            float[] channels = (float[])aInfo.GetValue("pixels", typeof(float[]));
            // Dividing by 4 reverses the packing above, so 16 floats give 4 Colors.
            Color[] pixels = new Color[channels.Length / 4];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = new Color(channels[i * 4], channels[i * 4 + 1], channels[i * 4 + 2], channels[i * 4 + 3]);
            // SetPixels expects width times height colours, which matches what GetPixels produced
            // at save time.
            texture.SetPixels(pixels);
            // Apply uploads the written pixels to the GPU; without it the texture would render
            // stale contents.
            texture.Apply();
            return texture;
        }
    }
}
