/*
 * Builds the game's item, projectile and mine entity definitions and adds them to an EntityList
 * that the caller passes in and gets back. Load first creates three component objects: a walk
 * hint, an AI target rule and a pickup collision effect. It hands those same instances to most
 * item entities, then builds each entity in its own block and appends it with list.Add. Later
 * blocks depend on earlier ones, because weapon items fetch their projectile from the list by
 * name, so each projectile must be added before the item that fires it. PickupGlow supplies the
 * glow particle template that most pickups carry.
 */
using br=Yargis.ByteReplace;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XEL;
using DPSF;
using DPSF.ParticleSystems;
using Yargis.Components;

namespace Yargis
{
    /// <summary>
    /// Holds no state; all the work happens inside Load, and PickupGlow is its only helper.
    /// </summary>
    static class ItemList
    {
        /// <summary>
        /// Makes the glow particle template for a pickup; every call in Load passes a scale of 110
        /// and changes only the colour.
        /// </summary>
        static ParticleTemplate PickupGlow(float scale, Color color)
        {
            // The two colours come from Add with +0.2 and -0.2 on the given colour, so each pickup
            // glows in a pair of shades around its base colour; the final 1.5f is the same on
            // every call.
            var template = new ParticleTemplate(br.vc(2158), typeof(GlowPS), new GlowPSOptions(
                color.Add(0.2f),
                color.Add(-0.2f),
                scale,
                1.5f
            ));
            // A new template is returned on each call, so no two pickups share a glow object.
            return template;
        }

        /// <summary>
        /// Appends every definition to the given list and returns that same list. The order of the
        /// Add calls matters, because Get and the indexer further down look up entries that must
        /// already have been added.
        /// </summary>
        internal static EntityList Load(EntityList list)
        {
            // The negative WalkScore lives on one object, and that one instance is placed in each
            // item entity below.
            var walkHint = new AIWalkHintComponent()
            {
                WalkScore = -10
            };

            // Shared AI target rule for pickups: a score of 1, with a Lua condition deciding
            // whether a given item may be targeted.
            var itemTarget = new AITargetComponent()
            {
                TargetScore = 1,
                CanTargetFilter = new EntitySelector(new LuaCriteria<Entity>(br.vc(2163))) // canItemBeAttacked
            };

            // One collision effect instance is reused by every pickup item. TargetCollidedOnly
            // together with the filter means it reacts only to entities whose compared property
            // equals typeEnum.ship.
            var pickup = new CollisionEffect<float>(br.vc(2161), null)
            {
                Name = br.vc(2164), // pickup

                TargetCollidedOnly = true,
                CollideFilter = new EntitySelector(new PropertyEqualCriteria<Entity>(br.vc(612), typeEnum.ship)),
            };

            // Declared outside the powerup block so it stays in scope; the bounce wall and trap
            // deployer blocks further down refer to this same instance.
            EffectComponent<float> randomEffect;

            // powerups
            {
                // invincible
                {
                    var invParticle = PickupGlow(110, Color.LightGreen);
                    // The effect is registered under the slot activate name, and
                    // EntitySelector.Parent makes its Lua script act on the entity's parent, the
                    // holder, rather than on the item itself.
                    var invEff = new EffectComponent<float>(CompNames.SLOT_ACTIVATE, 0.3f, new LuaRunner(br.vc(2160)), EntitySelector.Parent);

                    // This array sets the pattern the other pickups repeat. It holds an immovable
                    // body spinning about the up axis, the use effect, and the shared pickup, walk
                    // hint and target rule. It also has an input binding that presses the effect,
                    // a glow, the SPAWN_AS_ITEM flag, a 90-radius sphere filtered to ships, and a
                    // model scaled and turned 90 degrees on its first axis.
                    var ent = new Entity(br.vc(2159), new IEntityComponent[]
                    {
                        new ImmovableComponent(),
                        new WorldComponent(new Info3D() { RotationSpeed = Vector3.Up }),

                        invEff,

                        pickup,

                        walkHint,

                        itemTarget,

                        CompFactory.InputOnPress(invEff),

                        invParticle,

                        new ValueComponent<bool>(CompNames.SPAWN_AS_ITEM, true),

                        // collision for mouse
                        new SphereCollisionComponent(90) { Filter = new EntitySelector(new PropertyEqualCriteria<Entity>(br.vc(612), typeEnum.ship)) },

                        // model
                        new ModelComponent(br.vc(2162))
                        {
                            Adjust = Info3D.FromScale(9f) + Info3D.FromRotationDegrees(90, 0, 0)
                        }
                    })
                    {
                        // Category Item together with a distinct typeEnum value is what tells this
                        // entry apart from the other pickups built from the same components.
                        Category = CategoryEnum.Item,
                        type = typeEnum.invincibility
                    };
                    list.Add(ent);
                }
                // health
                {
                    // Health uses the same 0.3f setting as invincibility, with its own Lua script.
                    var healthEff = new EffectComponent<float>(CompNames.SLOT_ACTIVATE, 0.3f, new LuaRunner(br.vc(2166)), EntitySelector.Parent);
                    var healthParticle = PickupGlow(110, Color.Red);
                    // Same layout as the invincibility pickup; only the effect script, glow
                    // colour, model and type differ.
                    var ent = new Entity(br.vc(2165), new IEntityComponent[]
                    {
                        new ImmovableComponent(),
                        new WorldComponent(new Info3D() { RotationSpeed = Vector3.Up }),

                        healthEff,

                        pickup,

                        walkHint,

                        itemTarget,

                        CompFactory.InputOnPress(healthEff),

                        healthParticle,

                        new ValueComponent<bool>(CompNames.SPAWN_AS_ITEM, true),

                        // collision for mouse
                        new SphereCollisionComponent(90) { Filter = new EntitySelector(new PropertyEqualCriteria<Entity>(br.vc(612), typeEnum.ship)) },

                        // model
                        new ModelComponent(br.vc(2168))
                        {
                            Adjust = Info3D.FromScale(9f) + Info3D.FromRotationDegrees(90, 0, 0)
                        }
                    })
                    {
                        Category = CategoryEnum.Item,
                        type = typeEnum.health
                    };
                    list.Add(ent);
                }
                // energy
                {
                    // Energy is the one powerup whose effect uses 0.5f instead of 0.3f.
                    var energyEff = new EffectComponent<float>(CompNames.SLOT_ACTIVATE, 0.5f, new LuaRunner(br.vc(2170)), EntitySelector.Parent);
                    var particle = PickupGlow(110, Color.LightBlue);
                    // The model scale here is 15, against 9 for the health and invincibility
                    // pickups.
                    var ent = new Entity(br.vc(2169), new IEntityComponent[]
                    {
                        new ImmovableComponent(),
                        new WorldComponent(new Info3D() { RotationSpeed = Vector3.Up }),

                        energyEff,

                        pickup,

                        walkHint,

                        itemTarget,

                        CompFactory.InputOnPress(energyEff),

                        particle,

                        new ValueComponent<bool>(CompNames.SPAWN_AS_ITEM, true),

                        // collision for mouse
                        new SphereCollisionComponent(90) { Filter = new EntitySelector(new PropertyEqualCriteria<Entity>(br.vc(612), typeEnum.ship)) },

                        // model
                        new ModelComponent(br.vc(2172))
                        {
                            Adjust = Info3D.FromScale(15f) + Info3D.FromRotationDegrees(90, 0, 0)
                        }
                    })
                    {
                        Category = CategoryEnum.Item,
                        type = typeEnum.energy
                    };
                    list.Add(ent);
                }
                // RANDOM
                {
                    // Assigns the outer variable instead of a local, so this exact component is
                    // the one later handed to InputOnPress by other item blocks.
                    randomEffect = new EffectComponent<float>(CompNames.SLOT_ACTIVATE, 0.3f, new LuaRunner(br.vc(2174)), EntitySelector.Parent);
                    var particle = PickupGlow(110, Color.Violet);
                    // Unlike the other powerups, this array places the glow before the input
                    // binding, and its model scale is 22.
                    var ent = new Entity(br.vc(2173), new IEntityComponent[]
                    {
                        new ImmovableComponent(),
                        new WorldComponent(new Info3D() { RotationSpeed = Vector3.Up }),

                        randomEffect,

                        pickup,

                        walkHint,

                        itemTarget,

                        particle,

                        CompFactory.InputOnPress(randomEffect),

                        new ValueComponent<bool>(CompNames.SPAWN_AS_ITEM, true),

                        // collision for mouse
                        new SphereCollisionComponent(90) { Filter = new EntitySelector(new PropertyEqualCriteria<Entity>(br.vc(612), typeEnum.ship)) },

                        // model
                        new ModelComponent(br.vc(2176))
                        {
                            Adjust = Info3D.FromScale(22) + Info3D.FromRotationDegrees(90, 0, 0)
                        }
                    })
                    {
                        Category = CategoryEnum.Item,
                        type = typeEnum.Random
                    };
                    list.Add(ent);
                }
            }

            // bullet
            {
                // shooty bullets
                {
                    // The spiral template uses a rainbow colour set and gets its name through
                    // Name, not through the name-taking constructor that PickupGlow uses.
                    var particle = new ParticleTemplate(typeof(SpiralPS), new SpiralPSOptions()
                    {
                        Colors = SpiralPSOptions.CreateRainbow()
                    })
                    {
                        Name = br.vc(2177)
                    };

                    // A projectile, not a pickup: it has death, collision damage 44, a lifetime of
                    // 360, a hard push-away force skipped on reprocessing, mass 10 and a sound.
                    // Its 120-radius sphere filter excludes any entity carrying a SPAWN_AS_ITEM
                    // component, which every pickup in this method has, so the blast passes over
                    // items. It also excludes entities matched by the property check.
                    var ent = new Entity( br.vc(2178),
                        CompFactory.Death(5.5f),
                        CompFactory.CollisionDamage(44),
                        CompFactory.Lifetime(360),
                        new ForceComponent(ForceType.AwayHard) { IgnoreWhenReprocessing = true },

                        CompFactory.World(),

                        new SphereCollisionComponent(120)
                        {
                            Filter = new EntitySelector(new PropertyEqualCriteria<Entity>(br.vc(268), br.vc(268)){ Exclusion = true},
                                                        new HasComponentCriteria(CompNames.SPAWN_AS_ITEM) { Exclusion = true })
                        },

                        CompFactory.Mass(10),

                        CompFactory.Sound(br.vc(2179)),

                        particle
                    )
                    {
                        // Category bullet marks this as something fired, not collected.
                        Category = CategoryEnum.bullet,
                        type = typeEnum.galaxyBlast
                    };
                    // Must be added before the galaxy cannon block, which fetches it with list.Get
                    // under the same name.
                    list.Add(ent);
                }

                // galaxy cannon
                {
                    // The emitter fires the blast template fetched from the list just above and
                    // charges power to the parent through PowerCostToParent(10, false); the
                    // remaining constructor values are passed as given.
                    var emitter = new EmitterComponent(list.Get(br.vc(2178)), CompFactory.PowerCostToParent(10, false), br.vc(2180), 600, 0.35f)
                    {
                        // Registered under the WEAPON_FIRE component name; PostFire holds a
                        // separate Lua script.
                        Name = CompNames.WEAPON_FIRE,
                        PostFire = new LuaRunner(br.vc(2181))
                    };
                    // The cannon is a pickup like the powerups, but its input binding presses the
                    // emitter directly instead of an effect component, and it also gets mass 10.
                    var ent = new Entity(br.vc(2177),
                        new ImmovableComponent(),
                        new WorldComponent(new Info3D() { RotationSpeed = Vector3.Up }),
                        pickup,
                        walkHint,
                        itemTarget,
                        emitter,
                        CompFactory.Mass(10),

                        PickupGlow(110, Color.White),

                        // on pressed
                        CompFactory.InputOnPress(emitter),

                        new ValueComponent<bool>(CompNames.SPAWN_AS_ITEM, true),

                        // collision for mouse
                        new SphereCollisionComponent(90) { Filter = new EntitySelector(new PropertyEqualCriteria<Entity>(br.vc(612), typeEnum.ship)) },

                        // model
                        new ModelComponent(br.vc(2174))
                        {
                            Adjust = Info3D.FromScale(7) + Info3D.FromRotationDegrees(90, 0, 0)
                        }
                    )
                    {
                        Category = CategoryEnum.Item,
                        type = typeEnum.galaxyCannon
                    };
                    list.Add(ent);
                }
            }

            // AUTO BOLT
            {
                {
                    // The bolt's two yellow shades come from lightening the HSL yellow by +0.2 and
                    // -0.2 and converting each to an XNA colour.
                    var particle = new ParticleTemplate(typeof(PlasmaBoltPS), new PlasmaBoltPSOptions()
                    {
                        Radius = 25,
                        StartColor = HSL.Yellow.Lighten(0.2f).ToXNA(),
                        EndColor = HSL.Yellow.Lighten(-0.2f).ToXNA()
                    })
                    {
                        Name = br.vc(2183)
                    };

                    // A seeking projectile with speed 1100, lifetime 75, collision damage 8, a
                    // death value of 12 and rotation. Its 25-radius sphere uses the same exclusion
                    // filter as the galaxy blast, so it skips pickups carrying SPAWN_AS_ITEM.
                    var ent = new Entity( br.vc(2182),
                        CompFactory.Death(12),
                        CompFactory.CollisionDamage(8),
                        CompFactory.Lifetime(75),
                        CompFactory.Rotate(),
                        CompFactory.World(),
                        CompFactory.Speed(1100),
                        new SeekingComponent(),
                        new SphereCollisionComponent(25)
                        {
                            Filter = new EntitySelector(new PropertyEqualCriteria<Entity>(br.vc(268), br.vc(268)) { Exclusion = true},
                                                        new HasComponentCriteria(CompNames.SPAWN_AS_ITEM) { Exclusion = true })
                        },
                        CompFactory.Sound(br.vc(2184)),

                        particle
                    )
                    {
                        Category = CategoryEnum.bullet,
                        type = typeEnum.autoBolt
                    };
                    // Added here so the box cannon block can retrieve it with list.Get.
                    list.Add(ent);
                }

                // box cannon
                {
                    // Using this item runs this Lua effect on the parent; the weapon fire below is
                    // a separate component.
                    var effect = new EffectComponent<float>(CompNames.SLOT_ACTIVATE, 0.3f, new LuaRunner(br.vc(2186)), EntitySelector.Parent);
                    // WeaponFire holds the auto bolt template but starts disabled and does not
                    // fire across the network; nothing in this method turns Enabled on.
                    var fire = new WeaponFire(list.Get(br.vc(2182))) { Name = br.vc(2187), Enabled = false, FireAcrossNetwork = false };

                    // Same pickup layout as the powerups, carrying both the weapon fire and the
                    // effect, with an orange glow and a model scale of 10.
                    var ent = new Entity(br.vc(2185),
                        new ImmovableComponent(),
                        new WorldComponent(new Info3D() { RotationSpeed = Vector3.Up }),
                        pickup,
                        walkHint,
                        itemTarget,
                        fire,
                        effect,

                        // on pressed
                        CompFactory.InputOnPress(effect),

                        PickupGlow(110, Color.Orange),

                        new ValueComponent<bool>(CompNames.SPAWN_AS_ITEM, true),

                        // collision for mouse
                        new SphereCollisionComponent(90) { Filter = new EntitySelector(new PropertyEqualCriteria<Entity>(br.vc(612), typeEnum.ship)) },

                        // model
                        new ModelComponent(br.vc(2188))
                        {
                            Adjust = Info3D.FromScale(10) + Info3D.FromRotationDegrees(90, 0, 0)
                        }
                    )
                    {
                        Category = CategoryEnum.Item,
                        type = typeEnum.damage
                    };
                    list.Add(ent);
                }
            }

            // BOUNCE WALL
            {
                {
                    // Bounce wall use effect, a Lua script run against the parent like the other
                    // pickups.
                    var effect = new EffectComponent<float>(CompNames.SLOT_ACTIVATE, 0.3f, new LuaRunner(br.vc(2190)), EntitySelector.Parent);
                    var particle = PickupGlow(110, Color.Gray);

                    // Built like the powerups, with a gray glow and a model scale of 5.
                    var ent = new Entity(br.vc(2189),
                        new ImmovableComponent(),
                        new WorldComponent(new Info3D() { RotationSpeed = Vector3.Up }),

                        effect,

                        pickup,

                        walkHint,

                        itemTarget,

                        particle,

                        CompFactory.InputOnPress(randomEffect),

                        new ValueComponent<bool>(CompNames.SPAWN_AS_ITEM, true),

                        // collision for mouse
                        new SphereCollisionComponent(90) { Filter = new EntitySelector(new PropertyEqualCriteria<Entity>(br.vc(612), typeEnum.ship)) },

                        // model
                        new ModelComponent(br.vc(2191))
                        {
                            Adjust = Info3D.FromScale(5) + Info3D.FromRotationDegrees(90, 0, 0)
                        }
                    )
                    {
                        // Typed wallDrop under the Item category.
                        Category = CategoryEnum.Item,
                        type = typeEnum.wallDrop
                    };

                    list.Add(ent);
                }
            }

            // ELECTRONET
            {
                {
                    // Lua script that the net's collision effect runs.
                    var effect = new LuaRunner(br.vc(2193));
                    // Handed as the constructor argument to the DeathComponent below.
                    var lifetime = 5;

                    // This radius-180 ball is the particle attached to the net entity.
                    var electroBallParticle = new ParticleTemplate(br.vc(2192), typeof(SparkBallPS), new PlasmaBallOptions
                    {
                        Radius = 180
                    });
                    var electroBoldParticle = new ParticleTemplate(br.vc(2197), typeof(SparkBallPS), new PlasmaBallOptions
                    {
                        Radius = 120
                    });


                    // A bullet-category entity: immovable, with a Lua collision effect, a sound
                    // and a death component. Its 120-radius sphere is filtered to ships, so only
                    // ships trigger the effect.
                    var ent = new Entity(br.vc(2199),
                        new ImmovableComponent(),
                        new WorldComponent(),
                        new CollisionEffect<float>() { Effect = effect },
                        CompFactory.Sound(br.vc(2195)),
                        new DeathComponent(lifetime),
                        new SphereCollisionComponent(120) { Filter = new EntitySelector(new PropertyEqualCriteria<Entity>(br.vc(612), typeEnum.ship)) },

                        electroBallParticle
                    )
                    {
                        Category = CategoryEnum.bullet,
                        type = typeEnum.electroNet
                    };
                    list.Add(ent);
                }
            }

            // TRAPMINE
            {
                // A single collision effect for the mine. Its selector excludes entities matched
                // by the first property check and requires the second property to equal
                // typeEnum.ship before the Lua script applies.
                var mineEffect = new CollisionEffect<float>(new LuaRunner(br.vc(2206)), new EntitySelector(new PropertyEqualCriteria<Entity>(br.vc(276), br.vc(276)) { Exclusion = true },
                                                                                                    new PropertyEqualCriteria<Entity>(br.vc(612), typeEnum.ship)));
                {
                    // The mine is a world body, not an item. It has 80 HP with friendly fire
                    // forced on, an 80-radius sphere, a minimap marker of size 40 and an AI target
                    // rule with score 5. Its death component grants the DestroyMine achievement
                    // and emits another list entry without adding object speed. That entry is
                    // fetched with the list indexer at this point, so it must already be in the
                    // list when this line runs.
                    var mine = new Entity(br.vc(2204),
                        new ImmovableComponent(),
                        new HPComponent(80) { ForceFriendlyFireOn = true },
                        new WorldComponent(),
                        mineEffect,
                        new DeathComponent() { KillAchievement = Achievement.DestroyMine, EmitOnDeath = new EmitterComponent(list[br.vc(2208)], 0, 0) { AddObjectSpeed = false } },
                        new SphereCollisionComponent(80),
                        new MinimapComponent() { Size = 40 },
                        new ModelComponent(br.vc(2209)),
                        new AITargetComponent()
                        {
                            CanTargetFilter = new EntitySelector(new PropertyEqualCriteria<Entity>() { UseObject = true, ObjectPropertyName = br.vc(276), PropertyName = br.vc(276), Exclusion = true }),
                            TargetScore = 5
                        }
                    )
                    {
                        // Unlike the other entries, the mine also gets a Description.
                        Category = CategoryEnum.spaceBody,
                        type = typeEnum.trapMine,
                        Description = br.vc(2210)
                    };
                    // The ModelComponent was created without an Adjust, so its scale is set
                    // afterwards through GetComp on the finished entity.
                    mine.GetComp<ModelComponent>().Adjust.Scale = new Vector3(15.88758f);
                    // Restore is called once all components are attached, after the HP component
                    // was built with 80.
                    mine.GetComp<HPComponent>().Restore();

                    list.Add(mine);
                }

                {
                    // Deployer pickup; its use effect runs a Lua script against the holder.
                    var effect = new EffectComponent<float>(CompNames.SLOT_ACTIVATE, 0.3f, new LuaRunner(br.vc(2215)), EntitySelector.Parent);

                    // Built like the powerups, with a yellow glow and the smallest model scale in
                    // this method, 2.7.
                    var ent = new Entity(br.vc(2214),
                        new ImmovableComponent(),
                        new WorldComponent(new Info3D() { RotationSpeed = Vector3.Up }),

                        effect,

                        pickup,

                        walkHint,

                        itemTarget,

                        PickupGlow(110, Color.Yellow),

                        CompFactory.InputOnPress(randomEffect),

                        new ValueComponent<bool>(CompNames.SPAWN_AS_ITEM, true),

                        // collision for mouse
                        new SphereCollisionComponent(90) { Filter = new EntitySelector(new PropertyEqualCriteria<Entity>(br.vc(612), typeEnum.ship)) },

                        // model
                        new ModelComponent(br.vc(2216))
                        {
                            Adjust = Info3D.FromScale(2.7f) + Info3D.FromRotationDegrees(90, 0, 0)
                        }
                    )
                    {
                        Category = CategoryEnum.Item,
                        type = typeEnum.trapDeployer
                    };
                    list.Add(ent);
                }
            }


            // FLAG
            {
                // One key serves as the Name of the lift script, the attack effect and both AI
                // target rules, so all four share it.
                var flagID = br.vc(1613);

                // Its code is the Lua function named flagLift; the flag's scripts are given as
                // literal names.
                var liftAction = new ScriptComponent() { Name = flagID, Code = new LuaRunner("flagLift") };

                // Built with only a script, with no slot name or parent selector, unlike the
                // pickups' effects.
                var flagEnableAttack = new EffectComponent<float>(new LuaRunner("flagEnableAttack")) { Name = flagID };
                // The flag can move: it has no ImmovableComponent, and its friction is 0.975 for
                // both speed and rotation, with a speed cutoff of 1. It carries an item bubble and
                // a collision effect that runs flagUseItem on ships. Its death timer of 15 runs
                // flagDeath. Its two same-named AI target rules split by faction, one matching
                // ENEMY and the other PLAYER, each with its own Lua condition.
                var ent = new Entity(br.vc(2211),
                    new ItemBubbleComponent(),
                    new CollisionEffect<float>(new LuaRunner("flagUseItem"), null) { TargetCollidedOnly = true, CollideFilter = new EntitySelector(new PropertyEqualCriteria<Entity>(br.vc(612), typeEnum.ship)) },
                    flagEnableAttack,
                    CompFactory.InputOnPress(flagEnableAttack),

                    new DeathComponent() { DeathTimer = 15, DeathScript = new LuaRunner("flagDeath")},
                    new SphereCollisionComponent(90) { Filter = new EntitySelector(new PropertyEqualCriteria<Entity>(br.vc(612), typeEnum.ship)) },

                    new ModelComponent(br.vc(2212))
                    {
                        Adjust = Info3D.FromScale(9) + Info3D.FromRotationDegrees(90, 0, 0)
                    },

                    CompFactory.World(),

                    new FrictionComponent() { FrictionCoeff = 0.975f, RotationSpeedFriction = 0.975f, SpeedCutoff = 1 },

                    new AITargetComponent() { Name = flagID, CanTargetFilter = new EntitySelector(new PropertyEqualCriteria<Entity>() { PropertyName = br.vc(276), EqualityCheck = Faction.ENEMY }, new LuaCriteria<Entity>() { Condition = new LuaRunner(br.vc(2213)) }) },
                    new AITargetComponent() { Name = flagID, CanTargetFilter = new EntitySelector(new PropertyEqualCriteria<Entity>() { PropertyName = br.vc(276), EqualityCheck = Faction.PLAYER }, new LuaCriteria<Entity>() { Condition = new LuaRunner(br.vc(2214)) }) }
                )
                {
                    Category = CategoryEnum.Item,
                    type = typeEnum.flag
                };
                // The flag is the last entry added.
                list.Add(ent);
            }

            // This is the same list object that came in, now holding every entry added above.
            return list;
        }
    }
}
