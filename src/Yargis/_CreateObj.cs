/*
 * Builds the game's template entities by hand and stores each one in the EntityList passed in: two
 * explosions, four kinds of wall, a sun, planets, a black hole, asteroids, background quads, zones
 * and two turret ships. Every entity is assembled from component instances, many made through
 * CompFactory, gets a few properties set after construction, and is then stored with entities.Add.
 * Later entries read earlier ones back through the list's indexer, using the same br.vc argument
 * that the earlier entry was built with. For that reason the explosion regions must run before
 * anything that emits on death, and CreateTurrets must run after CreateObjects. Identical br.vc
 * arguments recur wherever two components or entities have to be paired.
 */
using br=Yargis.ByteReplace;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using Yargis.Components;
using Melnovia.Components;

namespace Yargis
{
    /// <summary>
    /// All the ugly places to store object information.
    /// </summary>
    static class _CreateObj
    {
        /// <summary>
        /// Fills entities with every non-ship template in a fixed order. The two explosion entries
        /// come first because every DeathComponent built further down looks them up with
        /// entities[...] as soon as it is constructed.
        /// </summary>
        internal static void CreateObjects( EntityList entities )
        {
            // Both of these are reused for each entity in turn. ending stays typed Entity for the
            // explosion entries. current is cast to DefaultEntity so the statements after
            // construction can reach Components, HP and World, and it is cast back to Entity for
            // Add.
            Entity ending;
            DefaultEntity current;
            // These three are reassigned with new instances before each use, so no activator or
            // primitive built for one entity is handed to the next.
            ParticleActivator activator;
            Primitive3D fill;
            Primitive3D frame;

            #region particle bullet
            // ExplosionPS activator for the large explosion. Its numeric arguments 200, 1, 12 are
            // paired with the 100, 1, 12 of the smaller explosion below.
            activator = new ParticleActivator( typeof( ExplosionPS ), br.vc( 1083418278 ), 200, 1, 12 );
            // The built entity is kept in ending and is not cast. Its br.vc(1083376163) argument
            // is the key that every DeathComponent below, and both turrets, pass to entities[...]
            // to find it.
            ending =
                new Entity( br.vc( 1083376163 ),
                    CompFactory.World( ),
                    CompFactory.Death( 1 ),
                    CompFactory.CollisionDamage( 25, true, true, null, null ),
                    new ImmovableComponent( ) { CollideWithImmovable = true },
                    new ForceComponent( ForceType.Away, 40, Vector3.Zero ) { CanWalk = true },
                    new SphereCollisionComponent( 400 ) { Filter = new EntitySelector( new HasComponentCriteria( typeof( ImmovableComponent ) ) { Exclusion = true } ), IgnoreWhenReprocessing = true },
                    activator,
                    CompFactory.Sound( br.vc( 1083417936 ) )
                );
            // Must be added before any EmitterComponent below indexes entities with
            // br.vc(1083376163). Otherwise those lookups run against a list that does not yet hold
            // it.
            entities.Add( ending );
            #endregion

            #region particle bullet 2
            // Half-size copy of the first explosion. Every scale value is halved: activator 200 to
            // 100, Death 1 to .5, damage 25 to 12.5, force 40 to 20 and sphere radius 400 to 200.
            // Only the sound argument differs otherwise.
            activator = new ParticleActivator( typeof( ExplosionPS ), br.vc( 1083418278 ), 100, 1, 12 );
            ending =
                new Entity( br.vc( 1083416076 ),
                    CompFactory.World( ),
                    CompFactory.Death( .5f ),
                    CompFactory.CollisionDamage( 12.5f, true, true, null, null ),
                    new ImmovableComponent( ) { CollideWithImmovable = true },
                    new ForceComponent( ForceType.Away, 20, Vector3.Zero ) { CanWalk = true },
                    new SphereCollisionComponent( 200 ) { Filter = new EntitySelector( new HasComponentCriteria( typeof( ImmovableComponent ) ) { Exclusion = true } ), IgnoreWhenReprocessing = true },
                    activator,
                    CompFactory.Sound( br.vc( 1083417927 ) )
                );
            // Stored under br.vc(1083416076). The asteroid's DeathComponent looks it up by that
            // key, so this entry also has to precede the asteroid region.
            entities.Add( ending );
            #endregion

            #region walls
            // Each wall draws two primitives: a translucent filled cube (alpha .3) and a cyan cube
            // outline drawn as a LineList. ColorHelp.ToRGB's result is cast to IColor because
            // Primitive3D takes that type.
            fill = new Primitive3D( br.vc( 1083380484 ), (IColor)ColorHelp.ToRGB( Color.DarkBlue ), Primitive3D.getCube( ) ) { Alpha = .3f };
            frame = new Primitive3D( br.vc( 1083418252 ), (IColor)ColorHelp.ToRGB( Color.Cyan ), Primitive3D.getCubeFrame( ) ) { PrimitiveType = PrimitiveType.LineList };
            // SettingsCustom is assigned first and its Blend is changed afterwards, so the
            // Additive blend lands on the custom settings object each primitive carries.
            fill.SettingsCustom = fill.Settings;
            fill.SettingsCustom.Blend = BlendStateEnum.Additive;
            frame.SettingsCustom = fill.Settings;
            frame.SettingsCustom.Blend = BlendStateEnum.Additive;
            // Plain wall: immovable, reflects what touches it, and collides through a
            // PrimitiveCollisionComponent. Its filter carries two typeEnum criteria on property
            // key br.vc(1083377859), both flagged Exclusion, for planet and wall.
            current = (DefaultEntity)
                new Entity( br.vc( 1083417961 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    fill,
                    frame,
                    new PrimitiveCollisionComponent( ) { Filter = new EntitySelector( new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.planet ) { Exclusion = true }, new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.wall ) { Exclusion = true } ) },
                    new ForceComponent( ForceType.Reflect ),
                    new WallManager( )
                )
                {
                    // type = typeEnum.wall is the value that the typeEnum criteria in the wall and
                    // planet collision filters test. Changing it changes which of those filters
                    // this wall falls under.
                    Category = CategoryEnum.spaceBody, type = typeEnum.wall
                };
            // SetSource gets the same br.vc(1083380484) that was passed as the fill cube's first
            // constructor argument, not the frame's br.vc(1083418252). The two arguments must
            // change together.
            current.Components.Get<PrimitiveCollisionComponent>( ).SetSource( br.vc( 1083380484 ) );
            entities.Add( (Entity)current );

            // Team wall: the same fill as the plain wall, but with a white outline instead of
            // cyan.
            fill = new Primitive3D( br.vc( 1083380484 ), (IColor)ColorHelp.ToRGB( Color.DarkBlue ), Primitive3D.getCube( ) ) { Alpha = .3f };
            frame = new Primitive3D( br.vc( 1083418252 ), (IColor)ColorHelp.ToRGB( Color.White ), Primitive3D.getCubeFrame( ) ) { PrimitiveType = PrimitiveType.LineList };
            fill.SettingsCustom = fill.Settings;
            fill.SettingsCustom.Blend = BlendStateEnum.Additive;
            frame.SettingsCustom = fill.Settings;
            frame.SettingsCustom.Blend = BlendStateEnum.Additive;
            // Differs from the plain wall in three ways: it uses TeamPrimitiveCollisionComponent,
            // its Reflect force has CanWalk set, and it adds an AIWalkHintComponent. The hint's
            // criterion compares property br.vc(1083396661) on the entity against the same
            // property on another object (UseObject), with no Exclusion.
            current = (DefaultEntity)
                new Entity( br.vc( 1083417956 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    fill,
                    frame,
                    new TeamPrimitiveCollisionComponent( ) { Filter = new EntitySelector( new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.planet ) { Exclusion = true }, new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.wall ) { Exclusion = true } ) },
                    new ForceComponent( ForceType.Reflect ) { CanWalk = true },
                    new AIWalkHintComponent( ) { CanWalkFilter = new EntitySelector( new PropertyEqualCriteria<Entity>( ) { PropertyName = br.vc( 1083396661 ), ObjectPropertyName = br.vc( 1083396661 ), UseObject = true } ) },
                    new WallManager( )
                )
                {
                    // Team = 1 is set in the initializer together with the category and type, so
                    // the stored template already carries a team value.
                    Category = CategoryEnum.spaceBody, type = typeEnum.wall, Team = 1
                };
            // Same SetSource pairing as the plain wall, keyed to the fill cube's
            // br.vc(1083380484).
            current.Components.Get<PrimitiveCollisionComponent>( ).SetSource( br.vc( 1083380484 ) );
            entities.Add( (Entity)current );

            // Navigational wall: olive fill at alpha .6, twice the .3 of the other walls, with a
            // light-green outline.
            fill = new Primitive3D( br.vc( 1083380484 ), (IColor)ColorHelp.ToRGB( Color.Olive ), Primitive3D.getCube( ) ) { Alpha = .6f };
            frame = new Primitive3D( br.vc( 1083418252 ), (IColor)ColorHelp.ToRGB( Color.LightGreen ), Primitive3D.getCubeFrame( ) ) { PrimitiveType = PrimitiveType.LineList };
            fill.SettingsCustom = fill.Settings;
            fill.SettingsCustom.Blend = BlendStateEnum.Additive;
            frame.SettingsCustom = fill.Settings;
            frame.SettingsCustom.Blend = BlendStateEnum.Additive;
            // PerformCollisions is false and there is no ForceComponent, so this wall only draws
            // and appears on the minimap in the RGB(196, 223, 155) colour after ToRGB.
            current = (DefaultEntity)
                new Entity( br.vc( 1083417876 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    fill,
                    frame,
                    new PrimitiveCollisionComponent( ) { PerformCollisions = false },
                    new WallManager( ),
                    new MinimapComponent( ) { Color = (Color)ColorHelp.ToRGB( new Color( 196, 223, 155 ) ) }
                )
                {
                    // Uses Category graphics rather than spaceBody, which separates it from the
                    // walls that block movement.
                    Category = CategoryEnum.graphics, type = typeEnum.navigationalWall
                };
            current.Components.Get<PrimitiveCollisionComponent>( ).SetSource( br.vc( 1083380484 ) );
            entities.Add( (Entity)current );

            // Color.DarkRed * .6f scales all four channels of DarkRed, alpha included, by .6
            // before ToRGB. The fill alpha is then set to .3 separately.
            fill = new Primitive3D( br.vc( 1083380484 ), (IColor)ColorHelp.ToRGB( Color.DarkRed * .6f ), Primitive3D.getCube( ) ) { Alpha = .3f };
            frame = new Primitive3D( br.vc( 1083418252 ), (IColor)ColorHelp.ToRGB( Color.HotPink ), Primitive3D.getCubeFrame( ) ) { PrimitiveType = PrimitiveType.LineList };
            fill.SettingsCustom = fill.Settings;
            fill.SettingsCustom.Blend = BlendStateEnum.Additive;
            frame.SettingsCustom = fill.Settings;
            frame.SettingsCustom.Blend = BlendStateEnum.Additive;
            // Destroyable wall: it has 100 HP with friendly fire forced on, and its DeathComponent
            // spawns the large explosion. Its Reflect force has a TargetFilter built on Category
            // key br.vc(1083417895) equal to bullet, flagged Exclusion. Its AITargetComponent uses
            // the same two-sided br.vc(1083396661) comparison as the team wall's walk hint, but
            // with Exclusion set, so the two select opposite sides of that comparison.
            current = (DefaultEntity)
                new Entity( br.vc( 1083417916 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    fill,
                    frame,
                    new PrimitiveCollisionComponent( ),
                    new ForceComponent( ForceType.Reflect ) { TargetFilter = new EntitySelector( new PropertyEqualCriteria<Entity>( br.vc( 1083417895 ), CategoryEnum.bullet ) { Exclusion = true } ) },
                    new WallManager( ),
                    new HPComponent( 100 ) { Percent = 1, ForceFriendlyFireOn = true },
                    new DeathComponent( ) { EmitOnDeath = new EmitterComponent( entities[ br.vc( 1083376163 ) ], 0, 0 ) { AddObjectSpeed = false, EmitAcrossNetwork = false } },
                    new MinimapComponent( ) { Color = (Color)ColorHelp.ToRGB( new Color( 246, 150, 121 ) ) },
                    new AITargetComponent( ) { CanTargetFilter = new EntitySelector( new PropertyEqualCriteria<Entity>( ) { UseObject = true, ObjectPropertyName = br.vc( 1083396661 ), PropertyName = br.vc( 1083396661 ), Exclusion = true } ), TargetScore = 5 }
                )
                {
                    // NetSync is Ocassionally here and on every destroyable template below. The
                    // indestructible walls above leave NetSync unset.
                    Category = CategoryEnum.spaceBody, type = typeEnum.destroyableWall, NetSync = Network.NetSync.Ocassionally
                };
            current.Components.Get<PrimitiveCollisionComponent>( ).SetSource( br.vc( 1083380484 ) );
            // HP.Restore runs only after the entity exists with its HPComponent, so the stored
            // template's HP is restored before it is added.
            current.HP.Restore( );
            entities.Add( (Entity)current );
            #endregion

            #region sun
            // The sun model is scaled by 30 and spins around Z at .5. rotationSpeed is set after
            // FromScale because FromScale builds a fresh Info3D.
            ModelComponent c = new ModelComponent( br.vc( 1083418070 ) );
            c.Adjust = Info3D.FromScale( 30 );
            c.Adjust.rotationSpeed.Z = .5f;
            // Lua collision effect converted by cast to LuaRunner. TargetCollidedOnly is set, and
            // CollideFilter limits it to entities whose typeEnum property equals ship.
            CollisionEffect<float> sun = new CollisionEffect<float>( (LuaRunner)br.vc( 1083418100 ), null ) { TargetCollidedOnly = true };
            sun.CollideFilter = new EntitySelector( new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.ship ) );
            // The sun has a CompFactory sphere of radius 120 and pushes with AwayHard. It has no
            // HP, death or mass component, unlike the planets.
            current = (DefaultEntity)
                new Entity( br.vc( 1083417990 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    c,
                    sun,
                    CompFactory.Sphere( 120 ),
                    new ForceComponent( ForceType.AwayHard )
                );
            entities.Add( (Entity)current );
            #endregion

            #region planets
            // Three planet surface models share model key br.vc(1083418038), scale .3 and spin
            // Vector3.Up / 5, which is (0, .2, 0). Only their texture override differs.
            // SettingsCustom is assigned from Settings before Blend and Alpha are set.
            ModelComponent di = new ModelComponent( br.vc( 1083418038 ) );
            di.Adjust = Info3D.FromScale( .3f );
            di.Adjust.rotationSpeed = Vector3.Up / 5;
            di.SettingsCustom = di.Settings;
            di.Settings.Blend = BlendStateEnum.Alpha;
            di.Alpha = 1;
            di.OverrideTextureAssetName = br.vc( 1083417665 );

            // Second surface. Identical to di except for its texture override.
            ModelComponent di2 = new ModelComponent( br.vc( 1083418038 ) );
            di2.Adjust = Info3D.FromScale( .3f );
            di2.Adjust.rotationSpeed = Vector3.Up / 5;
            di2.SettingsCustom = di2.Settings;
            di2.Settings.Blend = BlendStateEnum.Alpha;
            di2.Alpha = 1;
            di2.OverrideTextureAssetName = br.vc( 1083417700 );

            // Third surface. Identical to di except for its texture override.
            ModelComponent di3 = new ModelComponent( br.vc( 1083418038 ) );
            di3.Adjust = Info3D.FromScale( .3f );
            di3.Adjust.rotationSpeed = Vector3.Up / 5;
            di3.SettingsCustom = di3.Settings;
            di3.Settings.Blend = BlendStateEnum.Alpha;
            di3.Alpha = 1;
            di3.OverrideTextureAssetName = br.vc( 1083417603 );

            // Outer layer model at scale .31, just above the .3 of the surfaces. It spins at
            // Vector3.Up / 8 = (0, .125, 0), slower than the surface's .2, so the two layers drift
            // against each other.
            ModelComponent bc = new ModelComponent( br.vc( 1083417822 ) );
            bc.Adjust = Info3D.FromScale( .31f );
            bc.Adjust.rotationSpeed = Vector3.Up / 8;
            bc.SettingsCustom = bc.Settings;
            bc.Settings.Blend = BlendStateEnum.Alpha;
            bc.Alpha = 1;
            bc.OverrideTextureAssetName = br.vc( 1083417824 );

            // Second outer layer: the same model and settings as bc, with a different texture
            // override.
            ModelComponent bc2 = new ModelComponent( br.vc( 1083417822 ) );
            bc2.Adjust = Info3D.FromScale( .31f );
            bc2.Adjust.rotationSpeed = Vector3.Up / 8;
            bc2.SettingsCustom = bc2.Settings;
            bc2.Settings.Blend = BlendStateEnum.Alpha;
            bc2.Alpha = 1;
            bc2.OverrideTextureAssetName = br.vc( 1083417733 );

            // Camera-facing sprite at alpha .7. Its scale is set after the initializer through
            // Adjust.Scale, to .375 on every axis.
            SpriteComponent bc3 = new SpriteComponent
                     {
                         AssetName = br.vc( 1083417760 ),
                         Width = -1,
                         Height = -1,
                         Alpha = 0.7f,
                         FaceCamera = true
                     };
            bc3.Adjust.Scale = new Vector3( .375f, .375f, .375f );
            // Same setup as bc3 with a different asset.
            SpriteComponent bc4 = new SpriteComponent
                     {
                         AssetName = br.vc( 1083417419 ),
                         Width = -1,
                         Height = -1,
                         Alpha = 0.7f,
                         FaceCamera = true
                     };
            bc4.Adjust.Scale = new Vector3( .375f, .375f, .375f );

            // First planet. Its collision radius 302.82065 equals about 1009.4 times the .3 model
            // scale: 302.82065 / .3 = 1009.40. The small planet below gives 131.22227 / .13 =
            // 1009.40. Keep radius and scale in step if either is changed. It also has 500 HP, a
            // mass of 4.1e20, collision damage of 100, and a death that spawns the large explosion
            // and grants DestroyPlanet.
            current = (DefaultEntity)
                new Entity( br.vc( 1083417465 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    CompFactory.Mass( 4.1e20, true, false ),
                    CompFactory.HP( 500 ),
                    new SphereCollisionComponent( 302.82065f ) { Filter = new EntitySelector( new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.planet ) { Exclusion = true }, new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.wall ) { Exclusion = true } ) },
                    CompFactory.CollisionDamage( 100, true, true, null, null ),
                    new ForceComponent( ForceType.AwayHard ),
                    new DeathComponent( ) { EmitOnDeath = new EmitterComponent( entities[ br.vc( 1083376163 ) ], 0, 0 ) { AddObjectSpeed = false, EmitAcrossNetwork = false }, KillAchievement = Achievement.DestroyPlanet },
                    new SpriteComponent( bc4 ),
                    di,
                    bc
                )
                {
                    // typeEnum.planet is what the collision filters with the planet criterion
                    // test, including this planet's own filter.
                    Category = CategoryEnum.spaceBody, type = typeEnum.planet, NetSync = Network.NetSync.Ocassionally
                };
            // Restores HP after construction, once CompFactory.HP(500) is attached.
            current.HP.Restore( );
            entities.Add( (Entity)current );

            // Second planet: the same stats as the first, drawn with bc3, di2 and bc2.
            current = (DefaultEntity)
                new Entity( br.vc( 1083417450 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    CompFactory.Mass( 4.1e20, true, false ),
                    CompFactory.HP( 500 ),
                    new SphereCollisionComponent( 302.82065f ) { Filter = new EntitySelector( new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.planet ) { Exclusion = true }, new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.wall ) { Exclusion = true } ) },
                    CompFactory.CollisionDamage( 100, true, true, null, null ),
                    new ForceComponent( ForceType.AwayHard ),
                    new DeathComponent( ) { EmitOnDeath = new EmitterComponent( entities[ br.vc( 1083376163 ) ], 0, 0 ) { AddObjectSpeed = false, EmitAcrossNetwork = false }, KillAchievement = Achievement.DestroyPlanet },
                    new SpriteComponent( bc3 ),
                    di2,
                    bc2
                )
                {
                    Category = CategoryEnum.spaceBody, type = typeEnum.planet, NetSync = Network.NetSync.Ocassionally
                };
            current.HP.Restore( );
            entities.Add( (Entity)current );

            // Third planet: the same stats again, drawn with bc4, di3 and bc2.
            current = (DefaultEntity)
                new Entity( br.vc( 1083417446 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    CompFactory.Mass( 4.1e20, true, false ),
                    CompFactory.HP( 500 ),
                    new SphereCollisionComponent( 302.82065f ) { Filter = new EntitySelector( new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.planet ) { Exclusion = true }, new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.wall ) { Exclusion = true } ) },
                    CompFactory.CollisionDamage( 100, true, true, null, null ),
                    new ForceComponent( ForceType.AwayHard ),
                    new DeathComponent( ) { EmitOnDeath = new EmitterComponent( entities[ br.vc( 1083376163 ) ], 0, 0 ) { AddObjectSpeed = false, EmitAcrossNetwork = false }, KillAchievement = Achievement.DestroyPlanet },
                    new SpriteComponent( bc4 ),
                    di3,
                    bc2
                )
                {
                    Category = CategoryEnum.spaceBody, type = typeEnum.planet, NetSync = Network.NetSync.Ocassionally
                };
            // Restores HP after construction, as for the other planets.
            current.HP.Restore( );
            entities.Add( (Entity)current );
            #endregion

            #region Arbitrary planets
            // Small planet model at scale .13. It spins at Vector3.Up * .56, much faster than the
            // large planets' .2. Besides alpha blending it sets the depth mode to DepthRead.
            ModelComponent fd = new ModelComponent( br.vc( 1083417373 ) );
            fd.Adjust = Info3D.FromScale( .13f );
            fd.Adjust.rotationSpeed = Vector3.Up * .56f;
            fd.SettingsCustom = fd.Settings;
            fd.Settings.Blend = BlendStateEnum.Alpha; fd.Settings.Depth = DepthStencilEnum.DepthRead;
            fd.Alpha = 1;
            // Smaller planet with mass 2e20, about half of 4.1e20, 400 HP and collision damage of
            // 50. Its radius 131.22227 follows the same 1009.4 × scale factor as the large
            // planets.
            current = (DefaultEntity)
                new Entity( br.vc( 1083417384 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    CompFactory.Mass( 2e20, true, false ),
                    CompFactory.HP( 400 ),
                    new SphereCollisionComponent( 131.22227f ) { Filter = new EntitySelector( new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.planet ) { Exclusion = true }, new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.wall ) { Exclusion = true } ) },
                    CompFactory.CollisionDamage( 50, true, true, null, null ),
                    new ForceComponent( ForceType.AwayHard ),
                    new DeathComponent( ) { EmitOnDeath = new EmitterComponent( entities[ br.vc( 1083376163 ) ], 0, 0 ) { AddObjectSpeed = false, EmitAcrossNetwork = false }, KillAchievement = Achievement.DestroyPlanet },
                    fd
                )
                {
                    // Same category, type and sync settings as the large planets, so the planet
                    // filters treat it identically.
                    Category = CategoryEnum.spaceBody, type = typeEnum.planet, NetSync = Network.NetSync.Ocassionally
                };
            current.HP.Restore( );
            entities.Add( (Entity)current );
            #endregion

            #region Black Hole
            // Black hole with mass 3.5e22, about 85 times a large planet, and a CompFactory sphere
            // of 350. Both particle templates use Radius 2800, eight times that sphere, and are
            // told apart by their Name values.
            current = (DefaultEntity)
                new Entity( br.vc( 1083379312 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    CompFactory.Mass( 3.5e22, true, false ),
                    CompFactory.Sphere( 350 ),
                    CompFactory.CollisionDamage( 50, true, true, null, null ),
                    new ForceComponent( ForceType.AwayHard ),
                    new ParticleTemplate( typeof( BlackHolePS ), new BlackHoleOptions( ) { Radius = 2800 } ) { Name = br.vc( 1083417383 ) },
                    new ParticleTemplate( typeof( BlackHoleCenterPS ), new BlackHoleOptions( ) { Radius = 2800 } ) { Name = br.vc( 1083417552 ) }
                )
                {
                    // typeEnum.blackHole is not one of the types the wall and planet filters
                    // exclude.
                    Category = CategoryEnum.spaceBody, type = typeEnum.blackHole
                };
            entities.Add( (Entity)current );
            #endregion

            #region Asteroid
            // Moving asteroid. It has no ImmovableComponent, and its Mass call passes true as the
            // third flag where the planets pass false. Its sphere radius 38 matches the IceTrail
            // Radius 38. Speed 100 matches BozoAI MinSpeed 100. Its death spawns the smaller
            // explosion, looked up by br.vc(1083416076), and grants DestroyAsteroid.
            current = (DefaultEntity)
                new Entity( br.vc( 1083417549 ),
                    CompFactory.World( ),
                    CompFactory.Mass( 250000d, true, true ),
                    CompFactory.HP( 10 ),
                    new SphereCollisionComponent( 38 ) { Filter = new EntitySelector( new PropertyEqualCriteria<Entity>( br.vc( 1083417895 ), CategoryEnum.Item ) { Exclusion = true } ) },
                    CompFactory.Speed( 100 ),
                    new BozoAIComponent( ) { MinSpeed = 100, AccelerateIgnoreRotation = true },
                    new BoundsComponent( ) { Effect = (LuaRunner)br.vc( 1083417596 ) },
                    CompFactory.CollisionDamage( 50, true, true, null, null ),
                    new DeathComponent( ) { EmitOnDeath = new EmitterComponent( entities[ br.vc( 1083416076 ) ], 0, 0 ) { AddObjectSpeed = false, EmitAcrossNetwork = false }, KillAchievement = Achievement.DestroyAsteroid },
                    new ModelComponent( br.vc( 1083417512 ) ) { Adjust = Info3D.FromScale( .016f ), SettingsCustom = new RenderSettings( ) { Blend = BlendStateEnum.Alpha, Depth = DepthStencilEnum.Default }, Alpha = 1 },
                    new ParticleTemplate( typeof( IceTrailPS ), new IceTrailPSOptions( ) { Radius = 38, MaxLife = 1f } ),
                    new RepulserComponent( )
                )
                {
                    // Typed asteroid rather than planet, so the planet-excluding filters elsewhere
                    // do not match it on type.
                    type = typeEnum.asteroid, Category = CategoryEnum.spaceBody
                };
            // Restores HP after construction so the stored asteroid holds its 10 HP state.
            current.HP.Restore( );
            entities.Add( (Entity)current );
            #endregion

            #region Arbitrary planets 2
            // Large immovable body made of three spheres. The 270 sphere has collisions off and is
            // used only for culling. The 196 and 195 spheres, offset to (-70, -50, 0) and (80, 34,
            // 0), do the colliding with culling off and carry the usual planet/wall filter. The
            // model is scaled by .16 and shifted to (0, -50, 0).
            current = (DefaultEntity)
                new Entity( br.vc( 1083417208 ),
                    CompFactory.World( ),
                    CompFactory.HP( 5000 ),
                    new SphereCollisionComponent( 270 ) { PerformCollisions = false },
                    new SphereCollisionComponent( 196 ) { Offset = new Vector3( -70, -50, 0 ), PerformCulling = false, Filter = new EntitySelector( new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.planet ) { Exclusion = true }, new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.wall ) { Exclusion = true } ) },
                    new SphereCollisionComponent( 195 ) { Offset = new Vector3( 80, 34, 0 ), PerformCulling = false, Filter = new EntitySelector( new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.planet ) { Exclusion = true }, new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.wall ) { Exclusion = true } ) },
                    CompFactory.CollisionDamage( 75, true, true, null, null ),
                    new ForceComponent( ForceType.AwayHard ),
                    new DeathComponent( ) { EmitOnDeath = new EmitterComponent( entities[ br.vc( 1083376163 ) ], 0, 0 ) { AddObjectSpeed = false, EmitAcrossNetwork = false } },
                    new ModelComponent( br.vc( 1083417512 ) ) { Adjust = Info3D.FromScale( .16f ) + Info3D.FromLocation( 0, -50, 0 ), SettingsCustom = new RenderSettings( ) { Blend = BlendStateEnum.Alpha, Depth = DepthStencilEnum.Default }, Alpha = 1 },
                    new ImmovableComponent( )
                )
                {
                    // Planet type with 5000 HP, ten times a large planet. Its death spawns the
                    // large explosion but sets no KillAchievement.
                    type = typeEnum.planet, Category = CategoryEnum.spaceBody, NetSync = Network.NetSync.Ocassionally
                };
            current.HP.Restore( );
            entities.Add( (Entity)current );

            // Single-sphere variant: radius 196, a different model offset by (20, -20, 0), and the
            // same 5000 HP and 75 collision damage.
            current = (DefaultEntity)
                new Entity( br.vc( 1083417196 ),
                    CompFactory.World( ),
                    CompFactory.HP( 5000 ),
                    new SphereCollisionComponent( 196 ) { Filter = new EntitySelector( new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.planet ) { Exclusion = true }, new PropertyEqualCriteria<Entity>( br.vc( 1083377859 ), typeEnum.wall ) { Exclusion = true } ) },
                    CompFactory.CollisionDamage( 75, true, true, null, null ),
                    new ForceComponent( ForceType.AwayHard ),
                    new DeathComponent( ) { EmitOnDeath = new EmitterComponent( entities[ br.vc( 1083376163 ) ], 0, 0 ) { AddObjectSpeed = false, EmitAcrossNetwork = false } },
                    new ModelComponent( br.vc( 1083417110 ) ) { Adjust = Info3D.FromLocation( 20, -20, 0 ), SettingsCustom = new RenderSettings( ) { Blend = BlendStateEnum.Alpha, Depth = DepthStencilEnum.Default }, Alpha = 1 },
                    new ImmovableComponent( )
                )
                {
                    type = typeEnum.planet, Category = CategoryEnum.spaceBody, NetSync = Network.NetSync.Ocassionally
                };
            current.HP.Restore( );
            entities.Add( (Entity)current );

            // Moving counterpart of the three-sphere body. Its collision spheres are 206 and 205,
            // slightly larger than 196 and 195, and have no filters. It uses mass 1e6 with the
            // movable flag, collision damage of only 1, a tuned RepulserComponent, SpeedComponent
            // 1000 with BozoAI MinSpeed 150, and the same bounds Lua key as the small asteroid.
            current = (DefaultEntity)
                new Entity( br.vc( 1083417310 ),
                    CompFactory.World( ),
                    CompFactory.Mass( 1e6, true, true ),
                    CompFactory.HP( 500 ),
                    new SphereCollisionComponent( 270 ) { PerformCollisions = false },
                    new SphereCollisionComponent( 206 ) { Offset = new Vector3( -70, -50, 0 ), PerformCulling = false },
                    new SphereCollisionComponent( 205 ) { Offset = new Vector3( 80, 34, 0 ), PerformCulling = false },
                    CompFactory.CollisionDamage( 1, true, true, null, null ),
                    new RepulserComponent( ) { RepulseForce = 10f, RepulseRemoteForce = .1f },
                    new DeathComponent( ) { KillAchievement = Achievement.DestroyAsteroid, EmitOnDeath = new EmitterComponent( entities[ br.vc( 1083376163 ) ], 0, 0 ) { AddObjectSpeed = false, EmitAcrossNetwork = false } },
                    new ModelComponent( br.vc( 1083417512 ) ) { Adjust = Info3D.FromScale( .16f ) + Info3D.FromLocation( 0, -50, 0 ), SettingsCustom = new RenderSettings( ) { Blend = BlendStateEnum.Alpha, Depth = DepthStencilEnum.Default }, Alpha = 1 },
                    new SpeedComponent( 1000 ),
                    new BozoAIComponent( ) { MinSpeed = 150, AccelerateIgnoreRotation = true },
                    new BoundsComponent( ) { Effect = (LuaRunner)br.vc( 1083417596 ) }
                )
                {
                    // Typed asteroid and grants DestroyAsteroid on death, even though its shape
                    // matches the planet above.
                    type = typeEnum.asteroid, Category = CategoryEnum.spaceBody, NetSync = Network.NetSync.Ocassionally
                };
            // Restores HP after construction so the stored template holds its 500 HP state.
            current.HP.Restore( );
            entities.Add( (Entity)current );
            #endregion

            #region backgrounds
            // Tiled backdrop: a 2048 × 2048 tiled sprite at alpha .9, plus a star field particle
            // template placed at z 225. Its 200 sphere has collisions and culling both off, and it
            // carries an EditorOverlayComponent like every background below.
            current = (DefaultEntity)
                new Entity( br.vc( 1083417280 ),
                    CompFactory.World( ),
                    new TiledSpriteComponent( ) { Alpha = .9f, AssetName = br.vc( 1083417328 ), Width = 2048, Height = 2048 },
                    new EditorOverlayComponent( ),
                    new SphereCollisionComponent( 200 ) { PerformCollisions = false, PerformCulling = false },
                    new ParticleTemplate( typeof( StarFieldPS ), new StarFieldOptions( ) ) { Adjust = Info3D.FromLocation( 0, 0, 225 ) }
                )
                {
                    Category = CategoryEnum.graphics, type = typeEnum.tileback
                };
            entities.Add( (Entity)current );

            // Each freeQuad repeats one pattern: an immovable sprite with an editor overlay and a
            // sphere with collisions off. Only the asset, the sphere radius (2000–3000) and the
            // scale vary.
            current = (DefaultEntity)
                new Entity( br.vc( 1083417316 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    new SpriteComponent( ) { AssetName = br.vc( 1083417225 ), Width = -1, Height = -1 },
                    new EditorOverlayComponent( ),
                    new SphereCollisionComponent( 2000 ) { PerformCollisions = false }
                )
                {
                    Category = CategoryEnum.graphics, type = typeEnum.freeQuad
                };
            // Location and scale go through the World component after construction. Every quad is
            // pushed back to z -700, and this one is scaled by 2.5.
            current.World.Location = new Vector3( 0, 0, -700 );
            current.World.Scale = new Vector3( 2.5f, 2.5f, 2.5f );
            entities.Add( (Entity)current );

            // The same freeQuad pattern with a 3000 sphere and scale 2.5.
            current = (DefaultEntity)
                new Entity( br.vc( 1083417276 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    new SpriteComponent( ) { AssetName = br.vc( 1083417249 ), Width = -1, Height = -1 },
                    new EditorOverlayComponent( ),
                    new SphereCollisionComponent( 3000 ) { PerformCollisions = false }
                )
                {
                    Category = CategoryEnum.graphics, type = typeEnum.freeQuad
                };
            current.World.Location = new Vector3( 0, 0, -700 );
            current.World.Scale = new Vector3( 2.5f, 2.5f, 2.5f );
            entities.Add( (Entity)current );

            current = (DefaultEntity)
                new Entity( br.vc( 1083416916 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    new SpriteComponent( ) { AssetName = br.vc( 1083416953 ), Width = -1, Height = -1 },
                    new EditorOverlayComponent( ),
                    new SphereCollisionComponent( 3000 ) { PerformCollisions = false }
                )
                {
                    Category = CategoryEnum.graphics, type = typeEnum.freeQuad
                };
            current.World.Location = new Vector3( 0, 0, -700 );
            current.World.Scale = new Vector3( 2.5f, 2.5f, 2.5f );
            entities.Add( (Entity)current );

            current = (DefaultEntity)
                new Entity( br.vc( 1083416940 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    new SpriteComponent( ) { AssetName = br.vc( 1083416847 ), Width = -1, Height = -1 },
                    new EditorOverlayComponent( ),
                    new SphereCollisionComponent( 2000 ) { PerformCollisions = false }
                )
                {
                    Category = CategoryEnum.graphics, type = typeEnum.freeQuad
                };
            current.World.Location = new Vector3( 0, 0, -700 );
            current.World.Scale = new Vector3( 2.5f, 2.5f, 2.5f );
            entities.Add( (Entity)current );

            // Sphere radius 2500, and the scale set below is 1 rather than 2.5.
            current = (DefaultEntity)
                new Entity( br.vc( 1083416864 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    new SpriteComponent( ) { AssetName = br.vc( 1083417033 ), Width = -1, Height = -1 },
                    new EditorOverlayComponent( ),
                    new SphereCollisionComponent( 2500 ) { PerformCollisions = false }
                )
                {
                    Category = CategoryEnum.graphics, type = typeEnum.freeQuad
                };
            current.World.Location = new Vector3( 0, 0, -700 );
            current.World.Scale = new Vector3( 1, 1, 1 );
            entities.Add( (Entity)current );

            // Same pattern with a 3000 sphere at scale 1.
            current = (DefaultEntity)
                new Entity( br.vc( 1083417064 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    new SpriteComponent( ) { AssetName = br.vc( 1083416977 ), Width = -1, Height = -1 },
                    new EditorOverlayComponent( ),
                    new SphereCollisionComponent( 3000 ) { PerformCollisions = false }
                )
                {
                    Category = CategoryEnum.graphics, type = typeEnum.freeQuad
                };
            current.World.Location = new Vector3( 0, 0, -700 );
            current.World.Scale = new Vector3( 1, 1, 1 );
            entities.Add( (Entity)current );

            // Same pattern, but the scale set below is .5, the smallest of the quads.
            current = (DefaultEntity)
                new Entity( br.vc( 1083417008 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    new SpriteComponent( ) { AssetName = br.vc( 1083416996 ), Width = -1, Height = -1 },
                    new EditorOverlayComponent( ),
                    new SphereCollisionComponent( 3000 ) { PerformCollisions = false }
                )
                {
                    Category = CategoryEnum.graphics, type = typeEnum.freeQuad
                };
            // Halves the quad while keeping the shared z -700 depth.
            current.World.Location = new Vector3( 0, 0, -700 );
            current.World.Scale = new Vector3( .5f, .5f, .5f );
            entities.Add( (Entity)current );

            // Same pattern with a 3000 sphere at scale 1.
            current = (DefaultEntity)
                new Entity( br.vc( 1083416698 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    new SpriteComponent( ) { AssetName = br.vc( 1083416675 ), Width = -1, Height = -1 },
                    new EditorOverlayComponent( ),
                    new SphereCollisionComponent( 3000 ) { PerformCollisions = false }
                )
                {
                    Category = CategoryEnum.graphics, type = typeEnum.freeQuad
                };
            current.World.Location = new Vector3( 0, 0, -700 );
            current.World.Scale = new Vector3( 1, 1, 1 );
            entities.Add( (Entity)current );

            // Same pattern with a 3000 sphere at scale 1.
            current = (DefaultEntity)
                new Entity( br.vc( 1083416578 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    new SpriteComponent( ) { AssetName = br.vc( 1083416620 ), Width = -1, Height = -1 },
                    new EditorOverlayComponent( ),
                    new SphereCollisionComponent( 3000 ) { PerformCollisions = false }
                )
                {
                    Category = CategoryEnum.graphics, type = typeEnum.freeQuad
                };
            current.World.Location = new Vector3( 0, 0, -700 );
            current.World.Scale = new Vector3( 1, 1, 1 );
            entities.Add( (Entity)current );

            // Same pattern with a 3000 sphere at scale 1.
            current = (DefaultEntity)
                new Entity( br.vc( 1083416768 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    new SpriteComponent( ) { AssetName = br.vc( 1083416809 ), Width = -1, Height = -1 },
                    new EditorOverlayComponent( ),
                    new SphereCollisionComponent( 3000 ) { PerformCollisions = false }
                )
                {
                    Category = CategoryEnum.graphics, type = typeEnum.freeQuad
                };
            current.World.Location = new Vector3( 0, 0, -700 );
            current.World.Scale = new Vector3( 1, 1, 1 );
            entities.Add( (Entity)current );

            // Same pattern with a 3000 sphere at scale 1.
            current = (DefaultEntity)
                new Entity( br.vc( 1083416756 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    new SpriteComponent( ) { AssetName = br.vc( 1083424605 ), Width = -1, Height = -1 },
                    new EditorOverlayComponent( ),
                    new SphereCollisionComponent( 3000 ) { PerformCollisions = false }
                )
                {
                    Category = CategoryEnum.graphics, type = typeEnum.freeQuad
                };
            current.World.Location = new Vector3( 0, 0, -700 );
            current.World.Scale = new Vector3( 1, 1, 1 );
            entities.Add( (Entity)current );

            // Last quad, back at scale 2.5 with a 3000 sphere.
            current = (DefaultEntity)
                new Entity( br.vc( 1083424539 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    new SpriteComponent( ) { AssetName = br.vc( 1083424527 ), Width = -1, Height = -1 },
                    new EditorOverlayComponent( ),
                    new SphereCollisionComponent( 3000 ) { PerformCollisions = false }
                )
                {
                    Category = CategoryEnum.graphics, type = typeEnum.freeQuad
                };
            current.World.Location = new Vector3( 0, 0, -700 );
            current.World.Scale = new Vector3( 2.5f, 2.5f, 2.5f );
            entities.Add( (Entity)current );
            #endregion

            #region zones
            // Box zone: the ZonePS box is 500 × 500 × 0 and the rectangle collision is 500 × 500,
            // so the visible box and the hit area match. Change both together. The same
            // br.vc(1083377738) argument names both the entity and the particle template.
            current = (DefaultEntity)
                new Entity( br.vc( 1083377738 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    new ParticleTemplate( br.vc( 1083377738 ), typeof( ZonePS ), new ZonePSOptions( ) { Color1 = Color.White, Color2 = Color.White, BoxSize = new Vector3( 500, 500, 0 ), Type = ZoneType.Box, Density = 1 } ),
                    new RectangleCollisionComponent( ) { Width = 500, Height = 500 },
                    new CollisionEffect<float>( )
                )
                {
                    // typeEnum.none keeps the zone out of every typeEnum comparison in the filters
                    // above.
                    Category = CategoryEnum.Zone, type = typeEnum.none
                };
            entities.Add( (Entity)current );

            // Waypoint zone: its 100 sphere filter matches entities that have a
            // WaypointAIComponent (no Exclusion), and those collisions run the Lua effect. The
            // minimap entry is suppressed.
            current = (DefaultEntity)
                new Entity( br.vc( 1083424548 ),
                    new ImmovableComponent( ),
                    CompFactory.World( ),
                    new SphereCollisionComponent( 100 ) { Filter = new EntitySelector( new HasComponentCriteria( typeof( WaypointAIComponent ) ) ) },
                    new EditorOverlayComponent( ),
                    new CollisionEffect<float>( ) { Effect = (LuaRunner)br.vc( 1083424727 ) },
                    new MinimapComponent( ) { Suppress = true }
                )
                {
                    Category = CategoryEnum.Zone
                };
            entities.Add( (Entity)current );

            // The two LinkedMessage components point at each other by name: the first's
            // NextMessage names the second, and the second's PreviousMessage names the first.
            // Renaming either Name breaks the ComponentReferencer on the other. No Category is
            // set.
            current = (DefaultEntity)
                new Entity( br.vc( 1083424759 ),
                    CompFactory.World( ),
                    new EditorOverlayComponent( ) { Color = Color.Red },
                    new SphereCollisionComponent( 200 ) { PerformCollisions = false, PerformCulling = false },
                    new LinkedMessage( ) { Name = br.vc( 1083424664 ), NextMessage = new ComponentReferencer<LinkedMessage>( br.vc( 1083424651 ) ) },
                    new LinkedMessage( ) { Name = br.vc( 1083424651 ), PreviousMessage = new ComponentReferencer<LinkedMessage>( br.vc( 1083424664 ) ) },
                    new ScriptComponent( ) { Code = (LuaRunner)br.vc( 1083424698 ) }
                );
            entities.Add( (Entity)current );

            // Player spawn area: a 600 × 600 rectangle with collisions and culling off, shown in
            // light green by the editor overlay.
            current = (DefaultEntity)
                new Entity( br.vc( 1083424316 ),
                    CompFactory.World( ),
                    new EditorOverlayComponent( ) { Color = Color.LightGreen },
                    new RectangleCollisionComponent( 600, 600 ) { PerformCollisions = false, PerformCulling = false },
                    new PlayerSpawnComponent( ),
                    new ImmovableComponent( )
                )
                {
                    Category = CategoryEnum.Zone
                };
            entities.Add( (Entity)current );
            #endregion
        }

        /// <summary>
        /// Builds the turret ships. It reads the large explosion entry and two weapon entries from
        /// entities, so it must be called after CreateObjects and after those weapon entries have
        /// been added.
        /// </summary>
        internal static void CreateTurrets( EntityList entities )
        {
            // Reused for both turrets. Ship gives access to HP, Power and GetComp for the setup
            // done after construction.
            Ship ship;

            #region Ship: turret
            // First turret: two stacked models, each scaled by .3 and rotated (0, 90, 90) degrees.
            // It has 150 HP, an immovable body with mass 406605, and power with a maximum of 80
            // fed by a generator of 15 targeting itself. It is the only turret with a
            // HUDComponent.
            ship = (Ship)
                new Entity( br.vc( 1083424301 ),
                    CompFactory.World( ),
                    CompFactory.Slots( ),
                    CompFactory.HP( 150 ),
                    new DeathComponent( ) { EmitOnDeath = new EmitterComponent( entities[ br.vc( 1083376163 ) ], 0, 0 ) { AddObjectSpeed = false, EmitAcrossNetwork = false }, KillAchievement = Achievement.DestroyEnemyShip },
                    CompFactory.AI( ),
                    CompFactory.Sphere( 120 ),
                    new ModelComponent( br.vc( 1083424456 ) ) { Adjust = Info3D.FromScale( .3f ) + Info3D.FromRotationDegrees( 0, 90, 90 ) },
                    new ModelComponent( br.vc( 1083424390 ) ) { Adjust = Info3D.FromScale( .3f ) + Info3D.FromRotationDegrees( 0, 90, 90 ) },
                    CompFactory.Mass( 406605d ),
                    new ImmovableComponent( ),
                    CompFactory.CurrentMax( CompNames.POWER, 80 ),
                    CompFactory.PowerGenerator( 15, EntitySelector.Self ),
                    new HUDComponent( )
                )
                {
                    // Although immovable, turrets use Category ship, so anything filtering on ship
                    // category or type matches them.
                    Category = CategoryEnum.ship, type = typeEnum.turret, NetSync = Network.NetSync.Ocassionally
                };
            // HP and Power are restored before the weapon is slotted and before the HP-based
            // damage-fire update is attached, so the stored turret starts from restored values.
            ship.HP.Restore( );
            ship.Power.Restore( );
            // Slots a fresh CreateInstance of the entry under br.vc(1083424121), not the stored
            // entry itself. That entry must already be in entities when this runs.
            ship.GetComp<SlotManager>( ).Add( entities[ br.vc( 1083424121 ) ].CreateInstance( ) );
            // Attached last, after HP is restored, because the update it adds is driven by HP.
            ShipTypes.AddShipDamageFire_HPBasedUpdate( ship );
            entities.Add( (Entity)ship );
            #endregion

            #region Ship: turret 2
            // Second turret: the same stats as the first, but with different models, no
            // HUDComponent and a different weapon key.
            ship = (Ship)
                new Entity( br.vc( 1083424096 ),
                    CompFactory.World( ),
                    CompFactory.Slots( ),
                    CompFactory.HP( 150 ),
                    new DeathComponent( ) { EmitOnDeath = new EmitterComponent( entities[ br.vc( 1083376163 ) ], 0, 0 ) { AddObjectSpeed = false, EmitAcrossNetwork = false }, KillAchievement = Achievement.DestroyEnemyShip },
                    CompFactory.AI( ),
                    CompFactory.Sphere( 120 ),
                    new ModelComponent( br.vc( 1083424009 ) ) { Adjust = Info3D.FromScale( .3f ) + Info3D.FromRotationDegrees( 0, 90, 90 ) },
                    new ModelComponent( br.vc( 1083424198 ) ) { Adjust = Info3D.FromScale( .3f ) + Info3D.FromRotationDegrees( 0, 90, 90 ) },
                    CompFactory.Mass( 406605d ),
                    new ImmovableComponent( ),
                    CompFactory.CurrentMax( CompNames.POWER, 80 ),
                    CompFactory.PowerGenerator( 15, EntitySelector.Self )
                )
                {
                    Category = CategoryEnum.ship, type = typeEnum.turret, NetSync = Network.NetSync.Ocassionally
                };
            ship.HP.Restore( );
            ship.Power.Restore( );
            // Slots a CreateInstance of the entry under br.vc(1083424184), which must already be
            // present in entities.
            ship.GetComp<SlotManager>( ).Add( entities[ br.vc( 1083424184 ) ].CreateInstance( ) );
            ShipTypes.AddShipDamageFire_HPBasedUpdate( ship );
            entities.Add( (Entity)ship );
            #endregion
        }
    }
}
