// Stand-in for XEL's font style (the engine library XEL can't be had).
namespace XEL
{
    public enum FontStyle
    {
        Regular,
        Bold,
        Italic,
    }
}
