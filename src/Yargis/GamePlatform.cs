namespace Yargis
{
    /// <summary>
    /// A specific platform the game can report running on (YargisGame.CurrentPlatform); the version
    /// label names the device only when it is not None.
    /// </summary>
    public enum GamePlatform
    {
        None
    }
}
