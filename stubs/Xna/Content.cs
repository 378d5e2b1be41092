// Stand-in for XNA Game Studio 3.1: the content pipeline (ContentManager, ContentTypeReader<T>,
// ContentReader). Art loads as blank objects from placeholder .xnb files; other types are read from
// whitespace-separated text by the game's own ContentTypeReader.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
        public ContentLoadException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class ContentManager : IDisposable
    {
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        /// <summary>
        /// The service provider is ignored and may be null, as the stub's Game passes; XNA's
        /// ContentManager throws ArgumentNullException for a null provider.
        /// </summary>
        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, "") { }
        public ContentManager(IServiceProvider serviceProvider, string rootDirectory) { RootDirectory = rootDirectory; }

        /// <summary>Resolved under AppContext.BaseDirectory.</summary>
        public string RootDirectory { get; set; }

        /// <summary>
        /// Needs &lt;base&gt;/&lt;RootDirectory&gt;/&lt;name&gt;.xnb ('\' read as '/'); the asset is kept
        /// until Unload().
        /// </summary>
        public virtual T Load<T>(string assetName)
        {
            return (T)Load(typeof(T), assetName);
        }

        internal object Load(Type type, string assetName)
        {
            // A null asset name fails here with NullReferenceException, where XNA's Load throws
            // ArgumentNullException for a null or empty name.
            string key = type.FullName + "|" + assetName.Replace('\\', '/');
            object asset;
            if (loaded.TryGetValue(key, out asset)) return asset;

            string path = Path.Combine(AppContext.BaseDirectory, RootDirectory ?? "", assetName.Replace('\\', '/') + ".xnb");
            if (!File.Exists(path))
                throw new ContentLoadException(string.Format("Error loading \"{0}\". File not found: {1}", assetName, path));

            asset = Art(type, assetName);
            if (asset == null)
            {
                try
                {
                    asset = new ContentReader(this, assetName, File.ReadAllText(path)).ReadObject(type);
                }
                catch (ContentLoadException) { throw; }
                catch (Exception e)
                {
                    throw new ContentLoadException(string.Format("Error loading \"{0}\": {1}", assetName, e.Message), e);
                }
            }
            loaded[key] = asset;
            return asset;
        }

        /// <summary>The blank art object for an art type, else null.</summary>
        private static object Art(Type type, string assetName)
        {
            if (type == typeof(Texture2D)) return new Texture2D(assetName);
            if (type == typeof(SpriteFont)) return new SpriteFont(assetName);
            if (type == typeof(Model)) return new Model(assetName);
            if (type == typeof(Song)) return new Song(assetName);
            return null;
        }

        internal static bool IsArt(Type type)
        {
            return type == typeof(Texture2D) || type == typeof(SpriteFont) || type == typeof(Model) || type == typeof(Song);
        }

        public virtual void Unload()
        {
            foreach (object asset in loaded.Values)
            {
                IDisposable disposable = asset as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
            loaded.Clear();
        }

        public void Dispose() { Unload(); }
    }

    /// <summary>Base of the content readers; the stand-in reaches Read through it.</summary>
    public abstract class ContentTypeReader
    {
        internal abstract object ReadAsset(ContentReader input);
    }

    public abstract class ContentTypeReader<T> : ContentTypeReader
    {
        protected abstract T Read(ContentReader input, T existingInstance);

        internal override object ReadAsset(ContentReader input) { return Read(input, default(T)); }
    }

    /// <summary>Reads whitespace-separated values (invariant culture) from a content file.</summary>
    public sealed class ContentReader
    {
        private static readonly Dictionary<Type, Type> readers = new Dictionary<Type, Type>();
        private readonly string[] tokens;
        private int next;

        internal ContentReader(ContentManager manager, string assetName, string text)
        {
            ContentManager = manager;
            AssetName = assetName;
            tokens = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }

        public ContentManager ContentManager { get; private set; }
        public string AssetName { get; private set; }

        private string NextToken()
        {
            if (next >= tokens.Length)
                throw new ContentLoadException(string.Format("Error loading \"{0}\": unexpected end of file.", AssetName));
            return tokens[next++];
        }

        public int ReadInt32() { return int.Parse(NextToken(), NumberStyles.Integer, CultureInfo.InvariantCulture); }
        private float ReadSingle() { return float.Parse(NextToken(), NumberStyles.Float, CultureInfo.InvariantCulture); }
        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }

        /// <summary>
        /// An array: a count, then that many objects. Art: what Load would give for this asset.
        /// Anything else: what that type's ContentTypeReader reads from here.
        /// </summary>
        public T ReadObject<T>() { return (T)ReadObject(typeof(T)); }

        internal object ReadObject(Type type)
        {
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(type.GetElementType(), ReadInt32());
                for (int i = 0; i < array.Length; i++) array.SetValue(ReadObject(type.GetElementType()), i);
                return array;
            }
            // Art nested in another asset, such as an instanced model's model, is not read from
            // this file: it is the blank art loaded under the outer asset's name, whereas XNA
            // reads the nested object from the file itself.
            if (ContentManager.IsArt(type)) return ContentManager.Load(type, AssetName);

            Type readerType = FindReader(type);
            if (readerType == null)
                throw new ContentLoadException(string.Format("Error loading \"{0}\": no ContentTypeReader for {1}.", AssetName, type));
            ContentTypeReader reader = (ContentTypeReader)Activator.CreateInstance(readerType, true);
            return reader.ReadAsset(this);
        }

        /// <summary>
        /// Unlike XNA, which names each reader in the content file, the first non-abstract subclass
        /// of ContentTypeReader&lt;T&gt; found in the loaded assemblies is used and cached per
        /// type.
        /// </summary>
        private static Type FindReader(Type target)
        {
            Type found;
            lock (readers)
            {
                if (readers.TryGetValue(target, out found)) return found;
                Type wanted = typeof(ContentTypeReader<>).MakeGenericType(target);
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = assembly.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type type in types)
                    {
                        if (type != null && !type.IsAbstract && wanted.IsAssignableFrom(type))
                        {
                            found = type;
                            break;
                        }
                    }
                    if (found != null) break;
                }
                if (found != null) readers[target] = found;
                return found;
            }
        }
    }
}
