// Stand-in for XNA Framework 3.1 (see README): ContentManager finds "name.*" under RootDirectory
// beside the program, one object a name, and throws ContentLoadException as XNA does.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
    }

    public class ContentManager
    {
        readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public string RootDirectory { get; set; }

        public ContentManager()
        {
            RootDirectory = "";
        }

        public T Load<T>(string assetName)
        {
            if (loaded.TryGetValue(assetName, out object asset))
                return (T)asset;
            string path = Find(assetName);
            Type type = typeof(T);
            if (type == typeof(Texture2D))
                asset = new Texture2D(path);
            else if (type == typeof(SpriteFont))
                asset = new SpriteFont(path);
            else if (type == typeof(Effect))
                asset = new Effect(path);
            else if (type == typeof(Model))
                asset = new Model(path);
            else if (type == typeof(SoundEffect))
                asset = new SoundEffect(assetName, path);
            else if (type == typeof(Song))
                asset = new Song(assetName);
            else
                throw new ContentLoadException("Error loading \"" + assetName + "\". Unsupported type " + type.Name + ".");
            loaded[assetName] = asset;
            return (T)asset;
        }

        string Find(string assetName)
        {
            string full = Path.Combine(AppContext.BaseDirectory, RootDirectory, assetName.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full);
            // Unlike XNA, which reads the compiled name.xnb, this takes whichever "name.*" file
            // the folder listing gives first and parses that raw source, such as a PNG, WAV or .fx
            // file.
            string[] found = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*") : new string[0];
            if (found.Length == 0)
                throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.");
            return found[0];
        }
    }
}
