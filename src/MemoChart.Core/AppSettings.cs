namespace MemoChart.Core;

/// <summary>The user's settings; one instance is shared by the whole program.</summary>
public sealed class AppSettings
{
    public Theme Theme { get; set; } = Theme.Light;
    public int WindowWidth { get; set; } = 1200;
    public int WindowHeight { get; set; } = 800;
    public bool AlwaysOnTop { get; set; }
    public string? LastUsedFolder { get; set; }
    public int ViewerPanelWidth { get; set; } = 300;
}
