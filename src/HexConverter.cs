using System.Globalization;
using UnityEngine;

public static class HexConverter
{
    /// <summary>
    /// Reads "#RRGGBB" or "#RRGGBBAA"; without alpha the color is opaque.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        hex = hex.TrimStart('#');
        float part(int i) => int.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f;
        return new Color(part(0), part(1), part(2), hex.Length >= 8 ? part(3) : 1);
    }
}
