/*
 * Builds a random maze of wall entities. The overloads fill in defaults (a fixed Borders, cell
 * size 500, center at the origin, colorizing on, hue shift 60 to 300), and the full overload then
 * carves a MazeGenerator and returns either plain or gradient-tinted walls.
 */
using Yargis.Components;
using Microsoft.Xna.Framework;
using XEL;

namespace Yargis
{
    public static class MazeTestWorld
    {
        public static EntityList new_setupMazeMode(Entity wallType)
        {
            return new_setupMazeMode( wallType, new Borders( 2000, -2000, 1500, -1500 ), 500, Vector2.Zero );
        }
        public static EntityList new_setupMazeMode(Entity wallType, Borders borders)
        {
            return new_setupMazeMode( wallType, borders, 500, Vector2.Zero );
        }
        public static EntityList new_setupMazeMode(Entity wallType, Borders borders, int size)
        {
            return new_setupMazeMode( wallType, borders, size, Vector2.Zero );
        }
        public static EntityList new_setupMazeMode(Entity wallType, Borders borders, int size, Vector2 center )
        {
            return new_setupMazeMode( wallType, borders, size, center, true );
        }
        public static EntityList new_setupMazeMode( Entity wallType, Borders borders, int size, Vector2 center, bool colorize )
        {
            return new_setupMazeMode(wallType, borders, size, center, colorize, 60, 300 );
        }
        public static EntityList new_setupMazeMode( Entity wallType, Borders borders, int size, Vector2 center, bool colorize, int hueShiftMin, int hueShiftMax )
        {
            MazeGenerator mg = new MazeGenerator(borders, size, center );
            mg.GenerateMaze();
            if ( colorize == true )
            {
                // Create a start and end hue/sat/lightness
                int hue = LevelGenerator.LevelGeneratorRandom.Next(0, 360);
                int sat = LevelGenerator.LevelGeneratorRandom.Next(50, 75);
                int light = LevelGenerator.LevelGeneratorRandom.Next(25, 50);

                // The end hue is offset by hueShiftMin up to hueShiftMax - 1 and is not wrapped
                // here; for example, a start of 300 with a shift of 100 passes 400 to HSL.
                int hue2 = hue + LevelGenerator.LevelGeneratorRandom.Next(hueShiftMin, hueShiftMax);
                int sat2 = LevelGenerator.LevelGeneratorRandom.Next(50, 75);
                int light2 = LevelGenerator.LevelGeneratorRandom.Next(25, 50);

                HSL color1 = new HSL( hue, (float) sat/100, (float) light / 100 );
                HSL color2 = new HSL( hue2, (float) sat2/100, (float) light2 / 100 );

                return mg.CreateColoredWallsFromLines( wallType, color1, color2 );
            }
            else
                return mg.CreateWallsFromLines( wallType );
        }
    }
}
