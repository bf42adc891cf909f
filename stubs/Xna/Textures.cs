// Stand-in for XNA's Texture, Texture2D, RenderTarget2D and TextureCube (Microsoft.Xna.Framework.Graphics): keeps sizes and pixel data; images are read and written with System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum CubeMapFace { PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }

    public abstract class Texture : GraphicsResource
    {
        public SurfaceFormat Format { get; protected set; }

        internal static int BytesPerPixel(SurfaceFormat format)
        {
            switch (format)
            {
                case SurfaceFormat.Alpha8: return 1;
                case SurfaceFormat.Bgr565:
                case SurfaceFormat.Bgra5551:
                case SurfaceFormat.Bgra4444:
                case SurfaceFormat.NormalizedByte2:
                case SurfaceFormat.HalfSingle: return 2;
                case SurfaceFormat.Rg32:
                case SurfaceFormat.Rgba64:
                case SurfaceFormat.Vector2:
                case SurfaceFormat.HalfVector4:
                case SurfaceFormat.HdrBlendable: return 8;
                case SurfaceFormat.Vector4: return 16;
                // Every other format falls back to 4 bytes per pixel, including the
                // block-compressed Dxt1, Dxt3 and Dxt5, which XNA stores as 8 or 16 bytes per 4x4
                // block, so data sized for a real DXT texture fills only part of this buffer.
                default: return 4;
            }
        }

        /// <summary>Copies the elements of data, as raw bytes, to the start of target.</summary>
        internal static void CopyIn<T>(byte[] target, T[] data) where T : struct
        {
            if (data == null) throw new ArgumentNullException("data");
            int size = data.Length * Marshal.SizeOf(typeof(T));
            // A smaller array is accepted and overwrites only the leading bytes, whereas XNA
            // throws ArgumentException unless the data size matches the texture.
            if (size > target.Length) throw new ArgumentException("The data is larger than the texture.", "data");
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try { Marshal.Copy(handle.AddrOfPinnedObject(), target, 0, size); }
            finally { handle.Free(); }
        }

        /// <summary>Fills data with the raw bytes at the start of source.</summary>
        internal static void CopyOut<T>(byte[] source, T[] data) where T : struct
        {
            if (data == null) throw new ArgumentNullException("data");
            int size = data.Length * Marshal.SizeOf(typeof(T));
            // Likewise, a smaller array reads only the leading bytes, where XNA would throw.
            if (size > source.Length) throw new ArgumentException("The data is larger than the texture.", "data");
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try { Marshal.Copy(source, 0, handle.AddrOfPinnedObject(), size); }
            finally { handle.Free(); }
        }
    }

    /// <summary>A 2D texture: Width x Height pixels of its format, all zero until SetData.</summary>
    public class Texture2D : Texture
    {
        readonly byte[] pixels;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
            : this(graphicsDevice, width, height, false, SurfaceFormat.Color) { }

        /// <summary>
        /// mipMap is ignored and a single level is kept, where XNA allocates the full mip chain; a
        /// null graphicsDevice also passes here, while XNA throws ArgumentNullException.
        /// </summary>
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat format)
        {
            if (width <= 0) throw new ArgumentOutOfRangeException("width");
            if (height <= 0) throw new ArgumentOutOfRangeException("height");
            GraphicsDevice = graphicsDevice;
            Width = width;
            Height = height;
            Format = format;
            pixels = new byte[width * height * BytesPerPixel(format)];
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public Rectangle Bounds { get { return new Rectangle(0, 0, Width, Height); } }

        public void SetData<T>(T[] data) where T : struct
        {
            CopyIn(pixels, data);
        }

        public void GetData<T>(T[] data) where T : struct
        {
            CopyOut(pixels, data);
        }

        /// <summary>Decodes a PNG, JPEG, BMP or GIF image into a Color texture.</summary>
        public static Texture2D FromStream(GraphicsDevice graphicsDevice, Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            using (Bitmap bitmap = new Bitmap(stream))
            {
                Texture2D texture = new Texture2D(graphicsDevice, bitmap.Width, bitmap.Height);
                BitmapData bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                try
                {
                    byte[] bgra = new byte[bitmap.Width * 4];
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        Marshal.Copy(bits.Scan0 + y * bits.Stride, bgra, 0, bgra.Length);
                        int row = y * bitmap.Width * 4;
                        for (int x = 0; x < bgra.Length; x += 4)
                        {
                            texture.pixels[row + x] = bgra[x + 2];
                            texture.pixels[row + x + 1] = bgra[x + 1];
                            texture.pixels[row + x + 2] = bgra[x];
                            texture.pixels[row + x + 3] = bgra[x + 3];
                        }
                    }
                }
                finally { bitmap.UnlockBits(bits); }
                return texture;
            }
        }

        public void SaveAsPng(Stream stream, int width, int height) { Save(stream, width, height, ImageFormat.Png); }
        public void SaveAsJpeg(Stream stream, int width, int height) { Save(stream, width, height, ImageFormat.Jpeg); }

        void Save(Stream stream, int width, int height, ImageFormat format)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            if (Format != SurfaceFormat.Color) throw new InvalidOperationException("Only Color textures can be saved.");
            using (Bitmap bitmap = new Bitmap(Width, Height, PixelFormat.Format32bppArgb))
            {
                BitmapData bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                try
                {
                    byte[] bgra = new byte[Width * 4];
                    for (int y = 0; y < Height; y++)
                    {
                        int row = y * Width * 4;
                        for (int x = 0; x < bgra.Length; x += 4)
                        {
                            bgra[x] = pixels[row + x + 2];
                            bgra[x + 1] = pixels[row + x + 1];
                            bgra[x + 2] = pixels[row + x];
                            bgra[x + 3] = pixels[row + x + 3];
                        }
                        Marshal.Copy(bgra, 0, bits.Scan0 + y * bits.Stride, bgra.Length);
                    }
                }
                finally { bitmap.UnlockBits(bits); }

                if (width == Width && height == Height)
                {
                    bitmap.Save(stream, format);
                    return;
                }
                using (Bitmap scaled = new Bitmap(bitmap, width, height))
                    scaled.Save(stream, format);
            }
        }
    }

    public class RenderTarget2D : Texture2D
    {
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height)
            : base(graphicsDevice, width, height) { }

        /// <summary>
        /// preferredDepthFormat is ignored, so no depth buffer exists, unlike XNA, which creates
        /// one for the target.
        /// </summary>
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat)
            : base(graphicsDevice, width, height, mipMap, preferredFormat) { }

        /// <summary>Contents are never lost: there is no real device to lose them.</summary>
        public bool IsContentLost { get { return false; } }
    }

    /// <summary>Six square faces of Size x Size pixels, each keeping its data.</summary>
    public class TextureCube : Texture
    {
        readonly byte[][] faces = new byte[6][];

        public TextureCube(GraphicsDevice graphicsDevice, int size, bool mipMap, SurfaceFormat format)
        {
            if (size <= 0) throw new ArgumentOutOfRangeException("size");
            GraphicsDevice = graphicsDevice;
            Size = size;
            Format = format;
            for (int i = 0; i < 6; i++) faces[i] = new byte[size * size * BytesPerPixel(format)];
        }

        public int Size { get; private set; }

        public void SetData<T>(CubeMapFace cubeMapFace, T[] data) where T : struct
        {
            CopyIn(faces[(int)cubeMapFace], data);
        }
    }
}
