/*
 * Stand-in for the engine's picture output: PNG and JPEG encoding of a texture and screenshots,
 * through SkiaSharp. Nothing is rendered, so each picture is one flat colour of the right size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SkiaSharp;

namespace UnityEngine
{
    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex) => Encode(tex.width, tex.height, tex.fill, SKEncodedImageFormat.Png, 100);

        public static byte[] EncodeToJPG(this Texture2D tex, int quality = 75) =>
            Encode(tex.width, tex.height, tex.fill, SKEncodedImageFormat.Jpeg, Math.Clamp(quality, 1, 100));

        internal static byte[] Encode(int width, int height, Color fill, SKEncodedImageFormat format, int quality)
        {
            var info = new SKImageInfo(Math.Max(1, width), Math.Max(1, height), SKColorType.Rgba8888, SKAlphaType.Premul);
            using var bitmap = new SKBitmap(info);
            Color32 c = fill;
            bitmap.Erase(new SKColor(c.r, c.g, c.b, c.a));
            using SKData data = bitmap.Encode(format, quality);
            return data.ToArray();
        }
    }

    public static class ScreenCapture
    {
        internal static readonly List<(string path, int size)> pending = new List<(string, int)>();

        // Written at the end of the frame (Engine.Step).
        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);
        public static void CaptureScreenshot(string filename, int superSize) => pending.Add((filename, Math.Max(1, superSize)));

        /// <summary>
        /// Unity fills this texture from the rendered frame and expects the call at end of frame.
        /// This one returns a new texture of the screen's size at once, whenever it is called.
        /// </summary>
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false);

        internal static void WritePending()
        {
            var shots = pending.ToArray();
            pending.Clear();
            foreach ((string path, int size) in shots)
            {
                try
                {
                    string full = Path.GetFullPath(path);
                    Directory.CreateDirectory(Path.GetDirectoryName(full));
                    File.WriteAllBytes(full, ImageConversion.Encode(Screen.width * size, Screen.height * size, Texture2D.Sand, SKEncodedImageFormat.Png, 100));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
