/*
 * Builds the asteroid-field scenery entities and appends them to the given EntityList, returning
 * that same list. Seven entities are added in order: three destructible asteroid bodies, an
 * animated asteroid, two wall pieces and a portal. Each is assembled from a ModelComponent plus
 * collision, physics, force and death components passed to the Entity constructor, then given its
 * type and category, cast to DefaultEntity and added. The death effect of the destructible ones is
 * read from list by key during construction, before any new entity is added.
 */
using br=Yargis.ByteReplace;
using XEL;
namespace Yargis
{
    using DPSF.ParticleSystems;
    using Microsoft.Xna.Framework;
    using Components;

    static class EntityCreator
    {
        internal static EntityList CreateAsteroids(EntityList list)
        {
            SphereCollisionComponent sccMiddle;
            SphereCollisionComponent scc;
            SphereCollisionComponent scc2;
            SphereCollisionComponent scc3;
            DeathComponent deathc;
            Entity entity;
            SphereCollisionComponent scc_bottom_anim;
            DeathComponent deathanim;
            Entity animatedRock;
            Entity entity2;
            ModelComponent modelcomp;
            SphereCollisionComponent scc_anim2;
            Entity entity3;
            SphereCollisionComponent scc4;
            SphereCollisionComponent scc3_sphere;
            // Both criteria are exclusions on the type property, one for building and one for
            // wall. The finer collision shapes below all use this one shared filter.
            EntitySelector fleetFilter = new EntitySelector(
                new PropertyEqualCriteria<Entity>("type", typeEnum.building) { Exclusion = true },
                new PropertyEqualCriteria<Entity>("type", typeEnum.wall) { Exclusion = true });
            Entity wall, wall1, portal;

            #region ast1

            #region model

            modelcomp = new ModelComponent("Model/Planets/ast1");
            // Scale 1 with a 90 degree turn about X. The ast2, coreModel and ast_anim models start
            // from the same adjustment, while ast3 is scaled to 0.3 instead.
            modelcomp.Adjust = Info3D.FromScale(1) + Info3D.FromRotationDegrees(90, 0, 0);
            modelcomp.SettingsCustom = modelcomp.Settings;
            modelcomp.Settings.Blend = BlendStateEnum.Alpha;
            modelcomp.Alpha = 1;

            #endregion

            // The 300 radius sphere has collisions switched off. The three smaller spheres, 190 at
            // (0,-10,0), 110 at (180,0,0) and 110 at (-180,0,0), have culling switched off and use
            // fleetFilter, forming a row along X. The asteroid bodies share mass 4.1e18, HP 75,
            // collision damage 100, the AwayHard force and a death emitter that awards
            // DestroyPlanet.
            entity = new Entity("Model/Planets/ast1",
                 #region components
    (modelcomp as IEntityComponent),
    new ImmovableComponent(),
    CompFactory.World(),
    #region sphere collision
    CompFactory.Mass(4.1e18, true, false),
    CompFactory.HP(75),
    (scc = new SphereCollisionComponent(300) { PerformCollisions = false }),
    (sccMiddle = new SphereCollisionComponent(190)
    {
        PerformCulling = false,
        Offset = new Vector3(0, -10, 0),
        Filter = fleetFilter
    }),
    (scc2 = new SphereCollisionComponent(110)
    {
        PerformCulling = false,
        Offset = new Vector3(180, 0, 0),
        Filter = fleetFilter
    }),
    (scc3 = new SphereCollisionComponent(110)
    {
        PerformCulling = false,
        Offset = new Vector3(-180, 0, 0),
        Filter = fleetFilter
    }),
		#endregion
    new ParticleTemplate(typeof(FlashingLightPS), new FlashingLightPSOptions
    {
        ParticlesPerSecond = 1,
        Life = 1,
        Size = 400,
        Color = new Color(0, 255, 6, 255)
    }) { Adjust = Info3D.FromLocation(new Vector3(-47, -18, 296)) },
    CompFactory.CollisionDamage(100),
    new ForceComponent(Components.ForceType.AwayHard),
    (deathc = new DeathComponent()
    {
        EmitOnDeath = new EmitterComponent(list[br.vc(1083376163)], 0, 0) { AddObjectSpeed = false }, KillAchievement = Achievement.DestroyPlanet
    })
		#endregion
                );
            // Typed building with category spaceBody. NetSync Ocassionally is set only on the
            // three asteroid bodies, not on the animated asteroid, the walls or the portal.
            entity.type = typeEnum.building;
            entity.Category = CategoryEnum.spaceBody;
            entity.NetSync = Network.NetSync.Ocassionally;
            // HP.Restore is called on the DefaultEntity view after the entity was built with
            // CompFactory.HP(75). The same local is reused for every entity added below.
            DefaultEntity placeholder = (DefaultEntity)entity;
            placeholder.HP.Restore();
            list.Add(placeholder);

            #endregion

            #region ast2

            #region model

            modelcomp = new ModelComponent("Model/Planets/ast2");
            // Only this outer model spins, at Vector3.Up / 5 (0.2 about Y). The coreModel below has
            // no rotation speed.
            modelcomp.Adjust = Info3D.FromScale(1) + Info3D.FromRotationDegrees(90, 0, 0) + Info3D.FromRotationSpeed(Vector3.Up / 5);
            modelcomp.SettingsCustom = modelcomp.Settings;
            modelcomp.Settings.Blend = BlendStateEnum.Alpha;
            modelcomp.Alpha = 1;

            #endregion

            // A second model for the same entity with no rotation speed. Both models are passed to
            // the constructor, coreModel first.
            ModelComponent coreModel = new ModelComponent("Model/Planets/ast2_1");
            coreModel.Adjust = Info3D.FromScale(1) + Info3D.FromRotationDegrees(90, 0, 0);
            coreModel.SettingsCustom = coreModel.Settings;
            coreModel.Settings.Blend = BlendStateEnum.Alpha;
            coreModel.Alpha = 1;

            // Unlike ast1 and ast3, this body uses a single 400 radius sphere with fleetFilter and
            // no culling or collision flags, instead of a large sphere plus a chain of smaller
            // ones.
            entity2 = new Entity("Model/Planets/ast2",
                 #region components
    coreModel as IEntityComponent,
    modelcomp as IEntityComponent,
    new ImmovableComponent(),
    CompFactory.World(),
    CompFactory.Mass(4.1e18, true, false),
     CompFactory.HP(75),
    (scc_anim2 = new SphereCollisionComponent(400)
    {
        Filter = fleetFilter
    }),
    CompFactory.CollisionDamage(100),
    new ForceComponent(Components.ForceType.AwayHard),
    (deathc = new DeathComponent()
    {
        EmitOnDeath = new EmitterComponent(list[br.vc(1083376163)], 0, 0) { AddObjectSpeed = false }, KillAchievement = Achievement.DestroyPlanet
    })
		#endregion
                );
            entity2.type = typeEnum.building;
            entity2.Category = CategoryEnum.spaceBody;
            entity2.NetSync = Network.NetSync.Ocassionally;
            placeholder = (DefaultEntity)entity2;
            placeholder.HP.Restore();
            list.Add(placeholder);

            #endregion

            #region ast3

            #region model

            modelcomp = new ModelComponent("Model/Planets/ast3");
            modelcomp.Adjust = Info3D.FromScale(.3f) + Info3D.FromRotationDegrees(90, 0, 0);
            modelcomp.SettingsCustom = modelcomp.Settings;
            modelcomp.Settings.Blend = BlendStateEnum.Alpha;
            modelcomp.Alpha = 1;

            #endregion

            // Same layout as ast1 but along Y: a 370 sphere at (0,-30,0) with collisions off, and
            // three 150 spheres at Y offsets 180, -20 and -220 with culling off and fleetFilter.
            // The scc, sccMiddle and scc2 locals are reassigned here, so from now on they refer to
            // this entity's spheres.
            entity3 = new Entity("Model/Planets/ast3",
                 #region components
    (modelcomp as IEntityComponent),
    new ImmovableComponent(),
    CompFactory.World(),
    #region sphere collision
    CompFactory.Mass(4.1e18, true, false),
    CompFactory.HP(75),
    (scc3_sphere = new SphereCollisionComponent(370)
    {
        PerformCollisions = false,
        Offset = new Vector3(0, -30, 0)
    }),
    (scc = new SphereCollisionComponent(150)
    {
        PerformCulling = false,
        Offset = new Vector3(0, 180, 0),
        Filter = fleetFilter
    }),
    (sccMiddle = new SphereCollisionComponent(150)
    {
        PerformCulling = false,
        Offset = new Vector3(0, -20, 0),
        Filter = fleetFilter
    }),
    (scc2 = new SphereCollisionComponent(150)
    {
        PerformCulling = false,
        Offset = new Vector3(0, -220, 0),
        Filter = fleetFilter
    }),
		#endregion

    CompFactory.CollisionDamage(100),
    new ForceComponent(Components.ForceType.AwayHard),
    (deathc = new DeathComponent()
    {
        EmitOnDeath = new EmitterComponent(list[br.vc(1083376163)], 0, 0) { AddObjectSpeed = false }, KillAchievement = Achievement.DestroyPlanet
    })
		#endregion
                );
            entity3.type = typeEnum.building;
            entity3.Category = CategoryEnum.spaceBody;
            entity3.NetSync = Network.NetSync.Ocassionally;
            placeholder = (DefaultEntity)entity3;
            placeholder.HP.Restore();
            list.Add(placeholder);

            #endregion

            #region ast_anmi

            #region model

            modelcomp = new ModelComponent("Model/Planets/ast_anim");
            // Besides the 90 degree tilt, the model spins at 0.33 about Y and is shifted 200 along
            // Y. The single 600 radius sphere below has no offset.
            modelcomp.Adjust = Info3D.FromScale(1) + Info3D.FromRotationDegrees(90, 0, 0) + Info3D.FromRotationSpeed(new Vector3(0, 0.33f, 0)) + Info3D.FromLocation(0, 200, 0);
            modelcomp.SettingsCustom = modelcomp.Settings;
            modelcomp.Settings.Blend = BlendStateEnum.Alpha;
            modelcomp.Alpha = 1;

            #endregion

            animatedRock = new Entity("Model/Planets/ast_anim",
                 #region components
    modelcomp as IEntityComponent,
    new ImmovableComponent(),
    CompFactory.World(),
    CompFactory.Mass(4.1e18, true, false),
    CompFactory.HP(75),
    (scc_bottom_anim = new SphereCollisionComponent(600)
    {
        Filter = fleetFilter
    }),
    CompFactory.CollisionDamage(100),
    new ForceComponent(Components.ForceType.AwayHard),
    (deathanim = new DeathComponent()
    {
        EmitOnDeath = new EmitterComponent(list[br.vc(1083376163)], 0, 0) { AddObjectSpeed = false }, KillAchievement = Achievement.DestroyPlanet
    })
		#endregion
                );
            animatedRock.type = typeEnum.building;
            animatedRock.Category = CategoryEnum.spaceBody;
            placeholder = (DefaultEntity)animatedRock;
            placeholder.HP.Restore();
            list.Add(placeholder);

            #endregion

            #region ast3_anmi

            #region model

            modelcomp = new ModelComponent("Model/Planets/ast3_anim");
            // Non-uniform scale of 7 on X and 7.5 on Y and Z. The wall and portal models get no
            // SettingsCustom or blend settings, unlike the asteroid bodies.
            modelcomp.Adjust = Info3D.FromScale(7, 7.5f, 7.5f) + Info3D.FromRotationDegrees(90, 0, 0);
            modelcomp.Alpha = 1;

            #endregion

            // The wall carries no Mass, HP, CollisionDamage or DeathComponent, and HP.Restore is
            // not called for it. It uses a primitive collision of 750, 150, 540 with fleetFilter,
            // and a Reflect force instead of AwayHard.
            wall = new Entity("Model/Planets/ast3_anim",
                 #region components

                 modelcomp as IEntityComponent,
                 new ImmovableComponent(),
                 CompFactory.World(),
                 new BuiltInPrimitiveCollisionComponent(750, 150, 540) { Filter = fleetFilter },
               new ForceComponent(Components.ForceType.Reflect)
             #endregion

           );
            // Typed wall, which is one of the two types named by fleetFilter's criteria.
            wall.type = typeEnum.wall;
            wall.Category = CategoryEnum.spaceBody;
            placeholder = (DefaultEntity)wall;
            list.Add(placeholder);

            #region model

            modelcomp = new ModelComponent("Model/Planets/ast3_anim");
            // The same model is turned (0,90,90) instead of (90,0,0), and its collision values
            // below swap the first two numbers to 150, 750, 540.
            modelcomp.Adjust = Info3D.FromScale(7, 7.5f, 7.5f) + Info3D.FromRotationDegrees(0, 90, 90);
            modelcomp.Alpha = 1;

            #endregion

            wall1 = new Entity("Model/Planets/ast3_anim",
                 #region components

                 modelcomp as IEntityComponent,
                 new ImmovableComponent(),
                 CompFactory.World(),
                 new BuiltInPrimitiveCollisionComponent(150, 750, 540) { Filter = fleetFilter },
                 new ForceComponent(Components.ForceType.Reflect)
                 #endregion

               );
            wall1.type = typeEnum.wall;
            wall1.Category = CategoryEnum.spaceBody;
            placeholder = (DefaultEntity)wall1;
            list.Add(placeholder);

            #region model

            modelcomp = new ModelComponent("Model/Planets/ast3_portal");
            modelcomp.Adjust = Info3D.FromScale(5) + Info3D.FromRotationDegrees(0, 0, 90);
            modelcomp.Alpha = 1;

            #endregion

            // The portal's 600 sphere has collisions off, and the portal has no ForceComponent. It
            // is typed wall but categorised as graphics rather than spaceBody.
            portal = new Entity("Model/Planets/ast3_portal",
                 #region components

                 modelcomp as IEntityComponent,
                 new ImmovableComponent(),
                 CompFactory.World(),
                 (scc4 = new SphereCollisionComponent(600)
                 {
                     Filter = fleetFilter,
                     PerformCollisions = false
                 })
             #endregion

           );
            portal.type = typeEnum.wall;
            portal.Category = CategoryEnum.graphics;
            placeholder = (DefaultEntity)portal;
            list.Add(placeholder);

            #endregion

            // Returns the same list that was passed in, now holding its earlier contents plus the
            // seven added entities.
            return list;
        }
    }
}
