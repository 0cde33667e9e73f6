// Stand-in for the Unity build of ZXing.Net (zxing.unity.dll): a BarcodeReader that decodes Color32 pixels, over the NuGet package's BarcodeReaderGeneric.
using UnityEngine;

namespace ZXing
{
    public class BarcodeReader : BarcodeReaderGeneric
    {
        public Result Decode(Color32[] rawColor32, int width, int height)
        {
            if (rawColor32 == null || width <= 0 || height <= 0) return null;
            var rgba = new byte[rawColor32.Length * 4];
            for (int i = 0; i < rawColor32.Length; i++)
            {
                var c = rawColor32[i];
                rgba[i * 4] = c.r; rgba[i * 4 + 1] = c.g; rgba[i * 4 + 2] = c.b; rgba[i * 4 + 3] = c.a;
            }
            return Decode(rgba, width, height, RGBLuminanceSource.BitmapFormat.RGBA32);
        }
    }
}
