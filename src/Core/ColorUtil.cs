using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Colours from "#RRGGBB" or "#RRGGBBAA" strings, callable as ColorUtil.HexToColor(s) or as
/// s.HexToColor().
/// </summary>
public static class ColorUtil
{
    public static Color HexToColor(this string hex)
    {
        string digits = hex.TrimStart('#');
        if (digits.Length != 6 && digits.Length != 8)
        {
            throw new FormatException("Not a colour: " + hex);
        }
        float r = Channel(digits, 0);
        float g = Channel(digits, 2);
        float b = Channel(digits, 4);
        float a = digits.Length == 8 ? Channel(digits, 6) : 1f;
        return new Color(r, g, b, a);
    }

    private static float Channel(string digits, int start)
    {
        return int.Parse(digits.Substring(start, 2), NumberStyles.HexNumber) / 255f;
    }
}

// ConnectGamingView imports this namespace for the HexToColor extension, which lives in the global
// ColorUtil above.
namespace SlideCarGame.Scripts.Utili
{
}
