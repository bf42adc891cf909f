using br=Yargis.ByteReplace;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Yargis.Components;

namespace Yargis
{
    /// <summary>
    /// The starting gear of the ship types, which ShipTypes takes by name: the weapons with their
    /// projectiles, the power shield and the large explosion a ship leaves when it dies. Every
    /// weapon is built like the basic bolt weapon of WeaponCatalog, with the same stats.
    /// </summary>
    public static class Weapons
    {
        /// <summary>
        /// Appends the death effect, the shield and each weapon after its projectile to the given
        /// list and returns that same list. It must run before ShipTypes.Create.
        /// </summary>
        public static EntityList Create(EntityList list)
        {
            // Same scale as WeaponCatalog: every mass is this factor times a small multiplier.
            float massScale = 150F;
            // Same exclusions as the projectiles of WeaponCatalog: items spawned as pickups and
            // zones are not hit.
            EntitySelector bulletFilter = new EntitySelector(new ICriteria<Entity>[] { new PropertyEqualCriteria<Entity>(br.vc(1083410448), br.vc(1083410448)){Exclusion=true}, new HasComponentCriteria(CompNames.SPAWN_AS_ITEM){Exclusion=true}, new PropertyEqualCriteria<Entity>(br.vc(1083417895), CategoryEnum.Zone){Exclusion=true} });

            // The death effect of ships and wrecks, built like the death effects of
            // _CreateObj.CreateObjects: an explosion where the ship was that pushes and damages
            // what is around it for one second.
            list.Add(new Entity("Effect.BoomLarge",
                CompFactory.World(),
                CompFactory.Death(1),
                CompFactory.CollisionDamage(25, true, true, null, null),
                new ImmovableComponent() { CollideWithImmovable = true },
                new ForceComponent(ForceType.Away, 40, Vector3.Zero) { CanWalk = true },
                new SphereCollisionComponent(400) { Filter = new EntitySelector(new HasComponentCriteria(typeof(ImmovableComponent)) { Exclusion = true }), IgnoreWhenReprocessing = true },
                new ParticleActivator(typeof(ExplosionPS), br.vc(1083418278), 200, 1, 12)
                ));

            // Built like the Shield Generator of comps: a utility part that holds its own power.
            list.Add(new Entity("PowerShield1", CategoryEnum.Utility, typeEnum.shieldGenerator,
                new ModelComponent("PowerShield1"),
                CompFactory.CurrentMax(CompNames.POWER, 20f),
                new Unlockable(0, new UnlockReqs(1)),
                CompFactory.Mass(80*massScale)
                ));

            foreach (string name in new[] { "Depth1", "Depth2", "Shotgun1", "Shotgun2", "FlakCannon1", "FlakArtillery1",
                "Burstfire1", "Burstfire2", "Autocannon", "Autocannon2", "Surge" })
            {
                AddWeapon(list, name, bulletFilter, massScale);
            }
            return list;
        }

        /// <summary>
        /// Adds a plasma bolt projectile named after the weapon with ".Shot", then the weapon that
        /// fires it while its input is held.
        /// </summary>
        static void AddWeapon(EntityList list, string name, EntitySelector bulletFilter, float massScale)
        {
            Entity projectile = new Entity(name + ".Shot", CategoryEnum.bullet, typeEnum.pulse,
                CompFactory.Death(3),
                CompFactory.CollisionDamage(5),
                CompFactory.Trail(45, 1, 10, Color.IndianRed * .8F, Color.Magenta * .8F),
                new BoundsComponent(),
                CompFactory.WorldUpdatedDirectionToVelocity(),
                CompFactory.PlasmaBoltBlaster(10, Color.Red, (Color)XEL.HSL.Violet),
                new SphereCollisionComponent(10) { Filter = bulletFilter },
                CompFactory.Mass(8*massScale));
            list.Add(projectile);

            WeaponFire fire = new WeaponFire(projectile);
            list.Add(new Entity(name, CategoryEnum.Weapon, typeEnum.pulseWeapon,
                fire,
                new ValueComponent<float>(CompNames.SPEED, 800),
                new ValueComponent<float>(CompNames.COOLDOWN, 0.27F),
                new PowerCost(10),
                new Unlockable(0, new UnlockReqs(1)),
                CompFactory.InputWhileDown(fire),
                new ModelComponent(name),
                CompFactory.Mass(80*massScale)));
        }
    }
}
