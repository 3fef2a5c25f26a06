/*
 * Builds a fixed 9-by-14 grid of hex color strings once, on first use. Each row holds 13 fully
 * saturated hues at one lightness plus a gray in the last column, and rows get darker from top to
 * bottom.
 */
using System.Collections.Generic;

namespace MemoChart.App;

public static class ColorPalette
{
    public const int Columns = 14;
    public const int Rows = 9;
    private const int Hues = 13;

    public static IReadOnlyList<string> Swatches { get; } = Build();

    private static string[] Build()
    {
        var swatches = new string[Rows * Columns];
        for (var row = 0; row < Rows; row++)
        {
            // Lightness steps from 0.9 at row 0 down to about 0.1 at row 8.
            var lightness = 0.9 - (0.1 * row);
            for (var hue = 0; hue < Hues; hue++)
            {
                // Hues are spaced 360/13, about 27.7 degrees, apart.
                swatches[(row * Columns) + hue] = HslToHex(hue * 360.0 / Hues, s: 1.0, lightness);
            }

            // Gray runs from 255 at row 0 to 0 at row 8; row 4 gives Math.Round(127.5), which is
            // 128 and writes #808080.
            var gray = (byte)System.Math.Round(255.0 * (1.0 - (row / (double)(Rows - 1))));
            swatches[(row * Columns) + Hues] = $"#{gray:X2}{gray:X2}{gray:X2}";
        }

        return swatches;
    }

    private static string HslToHex(double h, double s, double l)
    {
        var chroma = (1.0 - System.Math.Abs((2.0 * l) - 1.0)) * s;
        var hp = h / 60.0;
        var x = chroma * (1.0 - System.Math.Abs((hp % 2.0) - 1.0));

        // The integer part of h/60 picks the sextant, and the default arm covers 5. For h=0 and
        // l=0.9, chroma=0.2 and m=0.8, which gives #FFCCCC.
        var (r, g, b) = (int)hp switch
        {
            0 => (chroma, x, 0.0),
            1 => (x, chroma, 0.0),
            2 => (0.0, chroma, x),
            3 => (0.0, x, chroma),
            4 => (x, 0.0, chroma),
            _ => (chroma, 0.0, x),
        };

        var m = l - (chroma / 2.0);

        byte To(double c) => (byte)System.Math.Round((c + m) * 255.0);

        return $"#{To(r):X2}{To(g):X2}{To(b):X2}";
    }
}
