// Stand-in for the game engine (UnityEngine): resources, assets and the built-in components the game uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Loads from the Resources folder beside the assembly: path.prefab (a "tag: NAME" line and a
    /// component type name per line) gives a prefab, path.txt a TextAsset, else null.
    /// </summary>
    public static class Resources
    {
        static Dictionary<string, Type> mTypes = new Dictionary<string, Type>();

        public static Object Load(string path)
        {
            string lFile = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (File.Exists(lFile + ".prefab"))
            {
                GameObject lPrefab = new GameObject(Path.GetFileName(path), true);
                foreach (string l in File.ReadAllLines(lFile + ".prefab"))
                {
                    string lLine = l.Trim();
                    if (lLine.StartsWith("tag:")) lPrefab.tag = lLine.Substring(4).Trim();
                    else if (lLine.Length > 0 && fType(lLine) != null) lPrefab.mPrefabTypes.Add(fType(lLine));
                    else if (lLine.Length > 0) Debug.LogError("Prefab " + path + ": no component type " + lLine);
                }
                return lPrefab;
            }
            if (!File.Exists(lFile + ".txt")) return null;
            TextAsset lText = new TextAsset();
            lText.name = Path.GetFileName(path);
            lText.text = File.ReadAllText(lFile + ".txt");
            return lText;
        }

        /// <summary>A Component type by simple name, from the loaded assemblies.</summary>
        static Type fType(string name)
        {
            Type lFound;
            if (mTypes.TryGetValue(name, out lFound)) return lFound;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] lTypes;
                try { lTypes = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { lTypes = e.Types; }
                foreach (Type t in lTypes)
                {
                    if (lFound == null && t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) lFound = t;
                }
            }
            if (lFound != null) mTypes[name] = lFound;
            return lFound;
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }

    public class Font : Object { }

    public class AudioClip : Object { }

    /// <summary>Nothing is heard: Play only records that the clip is playing.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }
    }

    public class ParticleSystem : Component { }

    /// <summary>No renderer: world x,y are screen pixels.</summary>
    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public float orthographicSize = 5f;

        /// <summary>The camera of the live object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                GameObject lObject = GameObject.FindGameObjectWithTag("MainCamera");
                return (object)lObject == null ? null : lObject.GetComponent<Camera>();
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }
}
