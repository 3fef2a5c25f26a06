using System.Diagnostics.CodeAnalysis;

namespace MemoChart.Core;

/// <summary>Turns linked file paths relative to a saved file's folder and back; null or empty stays as it is.</summary>
public static class PathHelper
{
    [return: NotNullIfNotNull(nameof(path))]
    public static string? ToRelativePath(string? path, string baseDir) =>
        string.IsNullOrEmpty(path) ? path : Path.GetRelativePath(baseDir, path);

    [return: NotNullIfNotNull(nameof(path))]
    public static string? ToAbsolutePath(string? path, string baseDir) =>
        string.IsNullOrEmpty(path) ? path : Path.GetFullPath(path, baseDir);
}
