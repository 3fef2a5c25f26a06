/*
 * Fixed values: the build-expiry date passed to BuildExpiry.GetState, and the help and download
 * addresses.
 */
namespace MemoChart.App;

internal static class AppConstants
{
    public static readonly System.DateOnly BuildExpiryDate = new(2027, 2, 28);
    public const string HelpUrl = "https://product-site.example/help";
    public const string DownloadUrl = "https://product-site.example/download";
}
