using MemoChart.Core;

namespace MemoChart.App.Infrastructure;

/// <summary>
/// Stand-in for the licence service, which is not part of this repository. It always refuses, so
/// the program stops at its licence message.
/// </summary>
public sealed class LicenseGateStub : ILicenseGate
{
    public bool IsLicensed() => false;
}
