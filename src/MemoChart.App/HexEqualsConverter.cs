using System;
using System.Globalization;
using System.Windows.Data;

namespace MemoChart.App;

/// <summary>True when two hex color strings name the same color, ignoring a leading '#', letter case and an opaque "FF" alpha prefix.</summary>
public sealed class HexEqualsConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        // Anything other than exactly two strings, including nulls, yields false.
        if (values is [string a, string b])
        {
            return string.Equals(Normalize(a), Normalize(b), StringComparison.OrdinalIgnoreCase);
        }

        return false;
    }

    public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();

    private static string Normalize(string hex)
    {
        var bare = hex.TrimStart('#');
        // Only an 8-digit value with an FF alpha loses its prefix: "#FFFF0000" equals "FF0000",
        // but "80FF0000" stays distinct.
        return bare.Length == 8 && bare.StartsWith("FF", StringComparison.OrdinalIgnoreCase)
            ? bare[2..]
            : bare;
    }
}
