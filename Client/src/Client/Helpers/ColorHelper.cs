/*
 * This returns the ColorThief dominant colour of a bitmap as an Android Color. A null bitmap gives
 * white, and any failure during extraction gives transparent.
 */
using System;
using Android.Graphics;
using ColorThiefDotNet;

namespace Client.Helpers;

public static class ColorHelper
{
    private static ColorThief colorThief = new ColorThief();

    public static Color GetAverageColor(Bitmap image)
    {
        if (image == null)
        {
            return new Color(Color.White);
        }

        QuantizedColor quantizedColor;

        try
        {
            // 10 is the sampling quality and true tells ColorThief to ignore white pixels.
            quantizedColor = colorThief.GetColor(image, 10, true);
        }
        catch (Exception)
        {
            // Every exception becomes transparent, which lets callers tell a failed extraction
            // apart from the white returned for null.
            return new Color(Color.Transparent);
        }

        return ConvertToAndroidColor(quantizedColor);
    }

    private static Color ConvertToAndroidColor(QuantizedColor quantizedColor)
    {
        return new Color(quantizedColor.Color.R, quantizedColor.Color.G, quantizedColor.Color.B, quantizedColor.Color.A);
    }
}
