/// <summary>
/// Build switches. With neither set in a player build, the game uses the null package downloader;
/// in the editor it tests the local package build.
/// </summary>
public static class tBuildConfig
{
    public const bool cJalraRix_PackageBuilder_Build = false;
    public const bool cJalraRix_PackageDownloader_TestLocalInEditor = true;
}
