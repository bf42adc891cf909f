namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Names of the sprite textures shared by several particle systems.
    /// </summary>
    public static class TextureManager
    {
        public const string CloudSpriteName = "cloud";
        public const string LightningSpriteName = "lightning";
    }
}
