namespace MemoChart.Core;

/// <summary>Reports whether the running build is licensed.</summary>
public interface ILicenseGate
{
    /// <summary>
    /// Answers for the running build only; no path or key is passed in.
    /// </summary>
    bool IsLicensed();
}
