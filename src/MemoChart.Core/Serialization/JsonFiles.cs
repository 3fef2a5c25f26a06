using System.Text.Json;

namespace MemoChart.Core.Serialization;

/// <summary>The JSON settings the repositories share, in PresetSerializer's style.</summary>
internal static class JsonFiles
{
    internal static readonly JsonSerializerOptions Options = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true
    };

    /// <summary>Reads a file as T; a missing, unreadable or malformed file gives null.</summary>
    internal static T? Read<T>(string path) where T : class
    {
        try
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(path), Options);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>Writes the text, creating the file's folder first.</summary>
    internal static void Write(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        File.WriteAllText(path, text);
    }

    internal static void Write<T>(string path, T value) => Write(path, JsonSerializer.Serialize(value, Options));
}
