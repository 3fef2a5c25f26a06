using System.Globalization;

namespace MemoChart.Core;

public static class ColorHelper
{
    /// <summary>
    /// True for a light "#RRGGBB" or "#AARRGGBB" colour (perceived brightness of at least 128);
    /// false for text that is no colour.
    /// </summary>
    public static bool NeedsDarkText(string hex)
    {
        if (hex.Length is not (7 or 9) || hex[0] != '#'
            || !uint.TryParse(hex.AsSpan(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var argb))
            return false;

        var r = (argb >> 16) & 0xFF;
        var g = (argb >> 8) & 0xFF;
        var b = argb & 0xFF;
        // 0.299R + 0.587G + 0.114B >= 128, in whole numbers so that a mid grey is not lost to rounding.
        return (299 * r) + (587 * g) + (114 * b) >= 128_000;
    }
}
