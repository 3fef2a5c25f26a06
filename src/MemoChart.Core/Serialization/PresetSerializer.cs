/*
 * Converts a Preset to and from indented camel-case JSON. Serialize walks the grid row by row,
 * turns each non-null button into a ButtonDto tagged with its row and column, and wraps them with
 * the grid size and schema version 1. Deserialize returns a new 1x1 preset when parsing fails or
 * yields null. Otherwise FromDto clamps the grid size and places the buttons.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MemoChart.Core.Serialization;

public static class PresetSerializer
{
    private const int CurrentVersion = 1;

    /// <summary>
    /// Shared by both directions: property names match ignoring case on read, and null properties
    /// such as LinkedChartPath are left out on write.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new()
    {
        WriteIndented            = true,
        PropertyNamingPolicy     = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        DefaultIgnoreCondition   = JsonIgnoreCondition.WhenWritingNull
    };

    public static string Serialize(Preset preset)
    {
        var dtos = new List<ButtonDto>();
        for (var r = 0; r < preset.Rows; r++)
        {
            for (var c = 0; c < preset.Columns; c++)
            {
                var btn = preset.GetButton(r, c);
                // Cells with no button are skipped, so the JSON lists only occupied cells.
                if (btn is not null)
                    dtos.Add(new ButtonDto
                    {
                        Row               = r,
                        Col               = c,
                        IsVisible         = btn.IsVisible,
                        Label             = btn.Label,
                        ColorHex          = btn.ColorHex,
                        LinkedChartPath   = btn.LinkedChartPath
                    });
            }
        }

        var dto = new PresetDto
        {
            SchemaVersion = CurrentVersion,
            Rows          = preset.Rows,
            Cols          = preset.Columns,
            Buttons       = dtos
        };
        return JsonSerializer.Serialize(dto, Options);
    }

    /// <summary>Deserialises JSON produced by <see cref="Serialize"/>.  Returns a 1x1 preset on empty/invalid data.</summary>
    public static Preset Deserialize(string json)
    {
        try
        {
            var dto = JsonSerializer.Deserialize<PresetDto>(json, Options);
            if (dto is null) return new Preset(1, 1);
            return FromDto(dto);
        }
        catch
        {
            return new Preset(1, 1);
        }
    }

    private static Preset FromDto(PresetDto dto)
    {
        // Each dimension is forced into 1–7, e.g. Rows 9 becomes 7 and Rows 0 becomes 1.
        var rows = Math.Clamp(dto.Rows, 1, 7);
        var cols = Math.Clamp(dto.Cols, 1, 7);
        var preset = new Preset(rows, cols);

        foreach (var b in dto.Buttons)
        {
            try
            {
                // Only ArgumentOutOfRangeException is caught here, so any other failure reaches
                // Deserialize, which then returns the 1x1 fallback.
                preset.SetButton(b.Row, b.Col,
                    new ButtonDefinition(b.Label, b.ColorHex, b.LinkedChartPath, b.IsVisible));
            }
            catch (ArgumentOutOfRangeException)
            {
                // skip out-of-range cells from other grid sizes
            }
        }
        return preset;
    }
}
