/*
 * Builds a hard-coded test session and level from an entity type list. BuildTest puts the active
 * player into a new session and attaches the level from BuildTestLevel, which creates a manager, a
 * particle entity, a splitter wall, a four-sided wall enclosure, three team spawn zones, two
 * objectives and script hooks. The wall helpers all take a splitter type instance, write
 * endpoints, thickness and depth into its WallManager, and call UpdateWorld last. CreateWallBox
 * combines four CreateWall calls into a rectangle that goes into a caller-supplied list.
 */
using Microsoft.Xna.Framework;
using XEL;
using XEL.Binds;
using PlazSharp;
using Yargis.Components;

namespace Yargis
{
    /// <summary>
    /// Yargis Test Level
    /// </summary>
    public static class Test
    {
        /// <summary>
        /// Creates a yargis test level
        /// </summary>
        /// <param name="types">Entity Types</param>
        /// <returns>The test level</returns>
        public static GameSession BuildTest(EntityList types)
        {
            // The session starts with only the active player; the level comes after, so the
            // session exists before any level objects are built.
            GameSession session = new GameSession();
            session.Players.Add(Global.ActivePlayer);
            session.Level = BuildTestLevel(types);
            return session;
        }

        private static Vector3 LookAt(Vector3 eye, Vector3 target)
        {
            // XNA's CreateWorld takes position, forward and up, so eye is used as the forward
            // direction and target as the up direction, with the origin as position.
            Matrix lookAtMatrix = Matrix.CreateWorld(Vector3.Zero, eye, target);
            Quaternion q = lookAtMatrix.ToQuaternion();

            // The rotation goes from matrix to quaternion to a vector, then is converted to
            // degrees.
            return q.ToVector3().ToDegrees();
        }

        /// <summary>
        /// Creates a yargis test level
        /// </summary>
        /// <param name="types">Entity Types</param>
        /// <returns>The test level</returns>
        public static Level BuildTestLevel(EntityList types)
        {
            // The try/finally resets ParticleTemplate.CreatingTypes to false even if building any
            // entity throws, so the flag does not stay true after this method.
            try
            {
                Level l = new Level();
                l.Rules.RoundsPerGame = 3;
                l.zoomFocusPlayerShips = true;
                l.zoomOverride = 4000;
                ParticleTemplate.CreatingTypes = true;
                //Manager
                DefaultEntity e = (DefaultEntity)types[GUID.VAL_MANAGER].CreateInstance();
                e.World.Location = new Vector3(0, 0, -500);
                l.Objects.Add(e);

                // e is reused here, so from this point on it refers to the particle entity and not
                // the manager.
                e = (DefaultEntity)types[GUID.VAL_NOISEPARTICLE].CreateInstance();
                e.World.Location = new Vector3(500, 500, 0);
                l.Objects.Add(e);
                //Special - Used as spawner
                DefaultEntity wall = (DefaultEntity)types[GUID.VAL_SPLITTER].CreateInstance();
                l.Objects.Add(wall);
                //Testing wall
                wall.Components.Get<WallManager>().P1 = new Vector3(300, -600, 0);
                wall.Components.Get<WallManager>().P2 = new Vector3(700, -300, 0);
                wall.Components.Get<WallManager>().Center = new Vector3(500, -450, 0);
                wall.Components.Get<WallManager>().UpdateWorld();
                //Walls
                wall = (DefaultEntity)CreateWall(types, Vector3.Left * 3000, Vector3.Right * 3000, Vector3.Down * 2500, 50f, 250f);
                l.Objects.Add(wall);
                wall = (DefaultEntity)CreateWall(types, Vector3.Left * 3000, Vector3.Right * 3000, Vector3.Up * 2500, 50f, 250f);
                l.Objects.Add(wall);
                wall = (DefaultEntity)CreateWall(types, Vector3.Up * 2500, Vector3.Down * 2500, Vector3.Left * 3000, 50f, 250f);
                l.Objects.Add(wall);
                wall = (DefaultEntity)CreateWall(types, Vector3.Up * 2500, Vector3.Down * 2500, Vector3.Right * 3000, 50f, 250f);
                l.Objects.Add(wall);
                //Functions
                l.OnDeath = new LuaRunner("Game/Scripts/ScoreObjectiveAssistWhenPlayerDied.lua");
                l.OnKill = new LuaRunner("Game/Scripts/ScoreObjectiveWhenPlayerKilled.lua");
                l.OnUpdate = new LuaRunner("Game/Scripts/CheckForDesiredJointVelocity.lua");
                // Test Spawn Locations
                DefaultEntity spawnA = (DefaultEntity)types[GUID.VAL_SPAWNZONE].CreateInstance();
                spawnA.Name = "Spawn A - 300 men in a BLUE BARquette no one riding";
                spawnA.World.Location = new Vector3(-700, -1200, 0);
                PlayerSpawnComponent psc = spawnA.GetComp<PlayerSpawnComponent>();
                psc.Team = 1;
                l.Objects.Add(spawnA);
                DefaultEntity spawnB = (DefaultEntity)types[GUID.VAL_SPAWNZONE].CreateInstance();
                spawnB.Name = "Spawn B - 300 men in a RED BARquette no one riding";
                spawnB.World.Location = new Vector3(1000, -1000, 0);
                PlayerSpawnComponent psc2 = spawnB.GetComp<PlayerSpawnComponent>();
                psc2.Team = 2;
                l.Objects.Add(spawnB);
                DefaultEntity spawnC = (DefaultEntity)types[GUID.VAL_SPAWNZONE].CreateInstance();
                spawnC.Name = "Spawn C - 300 men in a GREEN BARquette no one riding";
                spawnC.World.Location = new Vector3(-1000, 1000, 0);
                PlayerSpawnComponent psc3 = spawnC.GetComp<PlayerSpawnComponent>();
                psc3.Team = 3;
                // Only spawn C is marked as a catch-all zone.
                psc3.CatchAllZone = true;
                l.Objects.Add(spawnC);

                // Credit is the scoring objective with MaxValue 1; Assist below is shown as a
                // column but is not scoring.
                l.Objectives.Add(new Objective()
                {
                    Name = "Credit",
                    ColumnName = "Credit",
                    ColumnDisplayMode = ColumnDisplayMode.Integer,
                    ObjectiveDisplayName = "You destroyed the mighty BARquette!",
                    IsScoring = true,
                    MaxValue = 1,
                    CurrentValue = 0
                });

                l.Objectives.Add(new Objective()
                {
                    Name = "Assist",
                    ColumnName = "Assist",
                    ColumnDisplayMode = ColumnDisplayMode.Integer,
                    IsScoring = false,
                    CurrentValue = 0
                });

                // Because e was last assigned at the particle entity, this death script is
                // attached to that entity, not to the manager.
                e.Death.DeathScript = new LuaRunner("Game/Scripts/ExplodeWhenPlayerKilled.lua");
                

                return l;
            }
            finally
            {
                ParticleTemplate.CreatingTypes = false;
            }
        }

        /// <summary>
        /// Creates a square of walls
        /// </summary>
        /// <param name="types">Types</param>
        /// <param name="instances">Instances</param>
        /// <param name="x">x</param>
        /// <param name="y">y</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        /// <param name="thickness">Thickness</param>
        /// <param name="depth">Depth</param>
        public static void CreateWallBox(EntityList types, EntityList instances, float x, float y, float width, float height, float thickness, float depth)
        {
            // The offset is added only through locOffset, which CreateWall adds to both endpoints,
            // so each wall moves with the box center.
            Vector3 offset = new Vector3(x, y, 0);
            // Halving gives each wall a span from minus half to plus half. With x=0, y=0, width
            // 6000 and height 5000, the top and bottom walls run from -3000 to 3000 at y = ±2500,
            // matching the enclosure in BuildTestLevel.
            width = width / 2;
            height = height / 2;
            Entity wall = CreateWall(types, Vector3.Left * width, Vector3.Right * width, Vector3.Down * height + offset, thickness, depth);
            instances.Add(wall);
            wall = CreateWall(types, Vector3.Left * width, Vector3.Right * width, Vector3.Up * height + offset, thickness, depth);
            instances.Add(wall);
            // Side walls swap roles: their endpoints run vertically through ±height and the offset
            // places them at ±width.
            wall = CreateWall(types, Vector3.Up * height, Vector3.Down * height, Vector3.Left * width + offset, thickness, depth);
            instances.Add(wall);
            wall = CreateWall(types, Vector3.Up * height, Vector3.Down * height, Vector3.Right * width + offset, thickness, depth);
            instances.Add(wall);

        }

        /// <summary>
        /// Creatse a wall
        /// </summary>
        /// <param name="types">Entity Types</param>
        /// <param name="p1">High point</param>
        /// <param name="p2">Low Point</param>
        /// <param name="locOffset">Local Offset</param>
        /// <param name="thickness">Thickness</param>
        /// <param name="depth">How thick it is vertically</param>
        /// <returns>The wall</returns>
        public static Entity CreateWall(EntityList types, Vector3 p1, Vector3 p2, Vector3 locOffset, float thickness, float depth)
        {
            // locOffset is added to both endpoints, so p1 and p2 describe the wall relative to
            // that point. For example, p1 (-3000,0,0) with offset (0,2500,0) gives P1
            // (-3000,2500,0).
            Entity e = types[GUID.VAL_SPLITTER].CreateInstance();
            e.Components.Get<WallManager>().P1 = p1 + locOffset;
            e.Components.Get<WallManager>().P2 = p2 + locOffset;
            e.Components.Get<WallManager>().Width = thickness;
            e.Components.Get<WallManager>().Depth = depth;
            // UpdateWorld is called only after endpoints, width and depth are all set, so it sees
            // the final values.
            e.Components.Get<WallManager>().UpdateWorld();
            return e;
        }

        /// <summary>
        /// Creatse a wall
        /// </summary>
        /// <param name="types">Entity Types</param>
        /// <param name="p1">High point</param>
        /// <param name="p2">Low Point</param>
        /// <param name="thickness">Thickness</param>
        /// <param name="depth">How thick it is vertically</param>
        /// <returns>The wall</returns>
        public static Entity CreateWall(EntityList types, Vector3 p1, Vector3 p2, float thickness, float depth)
        {
            // This overload uses p1 and p2 as given, with no offset added.
            Entity e = types[GUID.VAL_SPLITTER].CreateInstance();
            e.Components.Get<WallManager>().P1 = p1;
            e.Components.Get<WallManager>().P2 = p2;
            e.Components.Get<WallManager>().Width = thickness;
            e.Components.Get<WallManager>().Depth = depth;
            e.Components.Get<WallManager>().UpdateWorld();
            return e;
        }
    }
}
