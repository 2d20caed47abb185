/*
 * Settings hold the game, configuration and root URL that the WWW downloader joins into its base
 * URL.
 */
using System;
using System.IO;

namespace JalraRix.PackageDownloader
{
    public enum eKnownPackagesRootUrl
    {
        /// <summary>
        /// The PackageBuilds folder in the working directory, as a file URL.
        /// </summary>
        LocalBuildDirectory
    }

    public class tSettings
    {
        public string Game { get; private set; }
        public string Configuration { get; private set; }
        public string RootUrl { get; private set; }

        public static tSettings fCreate(string game, string configuration, string rootUrl)
        {
            return new tSettings() { Game = game, Configuration = configuration, RootUrl = rootUrl };
        }

        public static tSettings fCreate(string game, string configuration, eKnownPackagesRootUrl root)
        {
            string path = Path.Combine(Directory.GetCurrentDirectory(), "PackageBuilds");
            return fCreate(game, configuration, new Uri(path).AbsoluteUri);
        }
    }
}
