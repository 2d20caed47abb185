using System.Collections.Generic;

namespace JalraRix.PackageDownloader
{
    /// <summary>
    /// The package names on offer, from JSON such as {"packages":["Act1_Level_1"]}.
    /// </summary>
    public class tManifest
    {
        public List<string> Packages = new List<string>();

        public static tManifest fParse(string json)
        {
            var manifest = new tManifest();
            var values = (Dictionary<string, object>)MiniJSON.Json.Deserialize(json);
            foreach (object name in (List<object>)values["packages"]) manifest.Packages.Add((string)name);
            return manifest;
        }
    }
}
