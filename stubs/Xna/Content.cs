// Stand-in for XNA's ContentManager and ContentLoadException (Microsoft.Xna.Framework.Content): the art is missing, so Load gives a blank placeholder of the asked type, cached by name.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException() { }
        public ContentLoadException(string message) : base(message) { }
        public ContentLoadException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Load&lt;T&gt; returns the same object for the same name. Placeholders: Texture2D is
    /// PlaceholderTextureSize square and white, TextureCube the same per face, Model has only a
    /// root bone and no meshes, Effect has no code, SpriteFont is the fixed-width font, SoundEffect
    /// and Song are silent; an array holds one default element (e.g. a point list of one point at
    /// the origin); any other type with a parameterless constructor is made new.
    /// </summary>
    public class ContentManager : IDisposable
    {
        public const int PlaceholderTextureSize = 64;

        readonly Dictionary<string, object> loaded = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        string rootDirectory = "";

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, "") { }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            if (serviceProvider == null) throw new ArgumentNullException("serviceProvider");
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; private set; }

        public string RootDirectory
        {
            get { return rootDirectory; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                rootDirectory = value;
            }
        }

        GraphicsDevice Device
        {
            get
            {
                IGraphicsDeviceService service = ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
                return service == null ? null : service.GraphicsDevice;
            }
        }

        public virtual T Load<T>(string assetName)
        {
            if (string.IsNullOrEmpty(assetName)) throw new ArgumentNullException("assetName");
            string key = assetName.Replace('\\', '/');
            object asset;
            if (loaded.TryGetValue(key, out asset))
            {
                if (asset is T) return (T)asset;
                throw new ContentLoadException("The asset " + assetName + " was loaded as " + asset.GetType().Name + ", not " + typeof(T).Name + ".");
            }
            asset = CreatePlaceholder(typeof(T), assetName);
            loaded[key] = asset;
            return (T)asset;
        }

        object CreatePlaceholder(Type type, string assetName)
        {
            string name = assetName.Replace('\\', '/');
            if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                Texture2D texture = new Texture2D(Device, PlaceholderTextureSize, PlaceholderTextureSize);
                Color[] white = new Color[PlaceholderTextureSize * PlaceholderTextureSize];
                for (int i = 0; i < white.Length; i++) white[i] = Color.White;
                texture.SetData(white);
                texture.Name = name;
                return texture;
            }
            if (type == typeof(TextureCube))
            {
                TextureCube cube = new TextureCube(Device, PlaceholderTextureSize, false, SurfaceFormat.Color);
                cube.Name = name;
                return cube;
            }
            if (type == typeof(Effect))
            {
                Effect effect = new Effect(Device, new byte[0]);
                effect.Name = name;
                return effect;
            }
            if (type == typeof(Model)) return new Model();
            if (type == typeof(SpriteFont)) return new SpriteFont();
            if (type == typeof(SoundEffect)) return new SoundEffect(name);
            if (type == typeof(Song)) return new Song(name);
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 1);
            if (type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(type);
            throw new ContentLoadException("No placeholder for the asset " + assetName + " of type " + type.Name + ".");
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

        public void Dispose()
        {
            Unload();
        }
    }
}
