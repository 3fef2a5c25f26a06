using MemoChart.Core.Serialization;

namespace MemoChart.Core;

/// <summary>Preset files through <see cref="PresetSerializer"/>.</summary>
public sealed class JsonPresetRepository : IPresetRepository
{
    /// <summary>A missing or unreadable file loads as the serializer's blank 1x1 preset.</summary>
    public Preset Load(string path)
    {
        try
        {
            return PresetSerializer.Deserialize(File.ReadAllText(path));
        }
        catch
        {
            return new Preset(1, 1);
        }
    }

    public void Save(Preset preset, string path) => JsonFiles.Write(path, PresetSerializer.Serialize(preset));
}
