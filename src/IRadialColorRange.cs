using Microsoft.Xna.Framework;

// A radius with a color range
internal interface IRadialColorRange
{
    /// <summary>
    /// Radius within which a colour is taken between MinColor and MaxColor.
    /// </summary>
    float Radius { get; set; }
    Color MinColor { get; set; }
    Color MaxColor { get; set; }
}
