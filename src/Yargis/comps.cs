/*
 * Builds the utility part catalogue by appending five entity templates to the caller's list and
 * returning that same list. Each template is put together from components: a model with scale and
 * rotation adjustments, a power or health generator, an unlock cost with requirements, and a mass
 * given as a multiple of massUnit. The shield generator wires three cooperating components: a
 * radius effect that a Lua script applies to the parent, a Lua interceptor that routes through the
 * HP component, and a remote interceptor that passes the children's "Outside" interceptors to this
 * entity's HP. The final entry reuses the Engine name and type, but has a different model and a
 * negative mass.
 */
#region

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Yargis.Components;

#endregion

namespace Yargis
{
    internal static class comps
    {
        internal static EntityList defaults(EntityList entities)
        {
            //*       Utility entities
            Entity part;
            // Masses are multiples of this unit. For example, 200 units gives 50000, 150 gives
            // 37500, and -200 gives -50000.
            float massUnit = 250f;

            //-shield generator, engine, power storage, health

            string shieldScript = "ShieldThreshold.lua";

            // The script file name is converted to a LuaRunner by the cast. The 25 radius value is
            // targeted at the parent entity.
            var shieldRadius = new EffectComponent<float>("ShieldRadius", 25f, //m
                                                          (LuaRunner) "CollRadiusIncrease.lua", EntitySelector.Parent,
                                                          true);

            //then it will initiate the shield
            var shieldInterceptor = new LuaInterceptorComponent<float>("Outside", .8f, //v
                                                                       (LuaRunner) shieldScript,
                                                                       new ComponentSelector(CompNames.HP, typeof (HPComponent)),
                                                                       EntitySelector.Self, false, true);

            //makes sure children have to be inside the parent
            var outsideInterceptor = new RemoteInterceptorComponent("Outside",
                                                                    new ComponentSelector("Outside", typeof (IInterceptorComp)),
                                                                    EntitySelector.Children,
                                                                    new ComponentSelector(CompNames.HP, typeof (HPComponent)),
                                                                    EntitySelector.Self, false, true);

            // The shield generator needs 20 power at its current maximum, costs 5000 to unlock
            // with requirement level 5, and weighs 50000.
            part =
                new Entity("Shield Generator", CategoryEnum.Utility, typeEnum.shieldGenerator,
                           new ModelComponent("Generator")
                               {
                                   Adjust = {Scale = new Vector3(30f*0.16935715f)}
                               },
                           CompFactory.CurrentMax(CompNames.POWER, 20f),
                           //power required to shield
                           new Unlockable(5000, new UnlockReqs(5)),
                           shieldRadius,
                           shieldInterceptor,
                           outsideInterceptor,
                           // super heavy..
                           CompFactory.Mass(200*massUnit));

            part.Description =
                "The Shield Generator absorbs incoming damage by appending it's strength to the entity's Health.\nIts effec redius scales with amount of power available(constant at max already).\nThe sheild radius depends on the entity radius. Entities only take damage on contact with the shield every 1 second.";
            // part is reassigned for every template, so each entity must be added before the
            // variable is overwritten.
            entities.Add(part);

            // The Reactor model is rotated 90 degrees about X. The generator supplies 1.5 power to
            // the parent entity.
            part =
                new Entity("Engine", CategoryEnum.Utility, typeEnum.engine,
                           new ModelComponent("Reactor")
                               {
                                   Adjust =
                                       {Scale = new Vector3(9.054069f), RotationInDegrees = new Vector3(90, 0, 0)}
                               },
                           CompFactory.PowerGenerator(1.5f, EntitySelector.Parent),
                           new Unlockable(2000, new UnlockReqs(4)),
                           CompFactory.Mass(200*massUnit)
                           );
            part.Description =
                "The Eninge generates 1.5W of PowerGen and provides the chassis of the Entity. Increases Mass by 2t.";
            entities.Add(part);

            // The value name is "extra", then a space, then CompNames.POWER, with a value of 100.
            part =
                new Entity("Power Storage", CategoryEnum.Utility, typeEnum.powerStorage,
                           new ModelComponent("Storage")
                               {
                                   Adjust = {Scale = new Vector3(18.10824f)}
                               },
                           new ValueComponent<float>("extra" + " " + CompNames.POWER, 100f),
                           new Unlockable(2000, new UnlockReqs(4)),
                           CompFactory.Mass(200*massUnit));
            part.Description =
                "The Power Storage Device allows storage of up to 100 Watts of Power throughout the flight. Increases Mass by 2t.";
            entities.Add(part);

            // The health part has no ModelComponent, only an HP generator of 3 for the parent, an
            // unlock of 10000 at requirement 10, and 37500 mass.
            part =
                new Entity("Health", CategoryEnum.Utility, typeEnum.health,
                           CompFactory.HPGenerator(3, EntitySelector.Parent), new Unlockable(10000, new UnlockReqs(10)),
                           CompFactory.Mass(150*massUnit)
                           );
            part.Description = "The Health Generator supplies the Entity with 3hp. Increases Mass by 1.5t.";
            entities.Add(part);

            // The description is set here by an object initializer instead of a separate
            // assignment. The mass is -50000, so it lowers the total.
            part = new Entity("Engine", CategoryEnum.Utility, typeEnum.engine,
                              new ModelComponent("ServerStand")
                                  {
                                      Adjust =
                                          {
                                              RotationInDegrees = new Vector3(0, 0, 180),
                                              Scale = new Vector3(0.3540188f)
                                          }
                                  },
                              // negative for mass
                              CompFactory.Mass(-200*massUnit), new Unlockable(12000, new UnlockReqs(12))
                              )
                       {
                           Description = "Reduces Mass by 2t - cannot be installed but gives hint."
                       };
            entities.Add(part);

            // The caller's list is changed in place and returned. A null list throws at the first
            // Add.
            return entities;
        }
    }
}
