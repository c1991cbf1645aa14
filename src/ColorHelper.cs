/*
 * Colours written as "#RRGGBB".
 */
using System.Globalization;
using UnityEngine;

public static class ColorHelper
{
    public static Color StringToColor(string hex)
    {
        int rgb = int.Parse(hex.TrimStart('#'), NumberStyles.HexNumber);
        // For "#FF8000", red is 255/255=1, green is 128/255≈0.5 and blue is 0, with alpha left at
        // 1. Text that is not hex throws in int.Parse.
        return new Color((rgb >> 16 & 255) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f);
    }
}
