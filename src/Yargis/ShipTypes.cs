/*
 * Builds the catalogue of player ship templates and appends them to a shared EntityList. Create
 * first stores that list in a static field, because CreateBasicShip and CreateCorpseType both read
 * the "Effect.BoomLarge" entry from it. Each ship's starting slot items are also looked up by name
 * from the same list, so those entries must already be in it. A ship is built in stages:
 * CreateBasicShip adds collision, HP, power, speed, death and physics components, then Create adds
 * a description and an Unlockable, and AddShipGraphics adds the HUD, model, trail, death script,
 * HP-driven damage fire and engine trail. CreateCorpseType later derives a burning wreck from such
 * a finished ship, reusing its model and collision radius.
 */
using System.Collections.Generic;
using XEL;
using DPSF;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Yargis.Components;
using Microsoft.Xna.Framework.Graphics;

namespace Yargis
{
    public static class ShipTypes
    {
        /// <summary>
        /// Assigned only in Create, so CreateBasicShip and CreateCorpseType must run after Create
        /// has set it, or their "Effect.BoomLarge" lookups hit a null list.
        /// </summary>
        static EntityList _list;

        #region Basic Ship Types
        /// <summary>The death script of a ship: the explosion where its model is (as AddShipGraphics appends it).</summary>
        public static readonly string DeathScript = @"Yargis.ShipExplosionScript(self.Graphics.ModelInstance.World.Translation, self);";

        /// <summary> works with any ship radius, positions the damage fire so that it begins burning shortly after the player is spawned </summary>
        public static readonly string HPChangeScriptDamageFire = "self.Powers.damageFire.currentSlots = math.floor(10 * (1 - self.HP.Ratio));";

        /// <summary>
        /// The wreck takes a copy of the ship's model, a death component built with 1.0f that emits
        /// the large explosion locally (no object speed, not across the network), a damage fire
        /// sized to the ship's radius, a white smoke trail and a zero turn rate. The ship must
        /// carry a ModelComponent and be a Ship with a sphere collision, or the Copy call and casts
        /// fail.
        /// </summary>
        public static Entity CreateCorpseType(Entity ship)
        {
            string corpseIdentifier = "corpse";
            // Declared outside the constructor call so the template assigned inline in the
            // argument list can be switched to full fire after construction.
            ParticleTemplate fire;
            Entity Corpse = new Entity(corpseIdentifier,
                CompFactory.World(),
                ship.GetComp<ModelComponent>().Copy(),
                new DeathComponent(1.0f) { EmitOnDeath = new EmitterComponent(_list["Effect.BoomLarge"], 0, 0) { AddObjectSpeed = false, EmitAcrossNetwork = false } },
                fire = CreateDamageFire((Ship)ship),
                new ParticleTemplate("Corpse.Trail", typeof(SmokePS),
                    new SmokePSOptions() { Color = Color.White * 0.66f, ParticlesPerSecond = 50, SizeMax = 50, SizeMin = 15 }), 
                CompFactory.TurnRate(0)
                );
            // This constructor overload takes no type argument, so the corpse type is set
            // afterwards.
            Corpse.type = typeEnum.corpse;

            (fire.Options as DamageFirePSOptions).SetFullFire();

            // Owner and Team are copied from the ship onto the wreck.
            Corpse.Owner = ship.Owner;
            Corpse.Team = ship.Team;
            return Corpse;
        }

        /// <summary>
        /// The template is named "damageFire", which is the name HPChangeScriptDamageFire addresses
        /// through self.Powers.damageFire. Its radius comes from casting Collision to
        /// SphereCollisionComponent.
        /// </summary>
        private static ParticleTemplate CreateDamageFire(Ship ship) 
        {
            ParticleTemplate fire = new ParticleTemplate("damageFire",
                                                        typeof(DamageFirePS),
                                                        new DamageFirePSOptions()
                                                        {
                                                            Radius = ((SphereCollisionComponent)ship.Collision).Radius,
                                                        });
            return fire;
        }

        /// <summary>
        /// Parameters map directly onto components: maxHP to HP, maxPower and powerGen to the power
        /// pool and its self-targeted generator, then speed, sphere radius, mass and turn rate. The
        /// death component emits the large explosion locally and grants
        /// Achievement.DestroyEnemyShip on a kill.
        /// </summary>
        public static Ship CreateBasicShip(string name, float maxHP, float maxPower, float powerGen, float maxSpeed, float radius, float mass, float turnRate)
        {
            const CategoryEnum category = CategoryEnum.ship;
            const typeEnum type = typeEnum.ship;
            Ship ship = (Ship)new Entity(name, category, type,
                CompFactory.World(),
                CompFactory.Sphere(radius),
                CompFactory.HP(maxHP),
                CompFactory.CurrentMax(CompNames.POWER, maxPower),
                CompFactory.PowerGenerator(powerGen, EntitySelector.Self),
                CompFactory.Speed(maxSpeed),
                CompFactory.Slots(),
                new Booster(),
                new DeathComponent() { EmitOnDeath = new EmitterComponent(_list["Effect.BoomLarge"], 0, 0) { AddObjectSpeed = false, EmitAcrossNetwork = false }, KillAchievement = Achievement.DestroyEnemyShip },
                CompFactory.Mass(mass),
                new RepulserComponent(),
                CompFactory.TurnRate(turnRate)
                );
            // Called once every component exists, so the template starts with its HP and power
            // restored.
            ship.HP.Restore();
            ship.Power.Restore();
            return ship;
        }

        /// <summary>
        /// Adds the given Unlockable to the ship's components.
        /// </summary>
        public static void AddShipUnlockInfo(Ship s, Unlockable comp) { s.Components.Add(comp); }

        /// <summary>
        /// Must run after the HP component exists, because it sets the HP change script that drives
        /// the fire added here.
        /// </summary>
        public static void AddShipDamageFire_HPBasedUpdate(Ship s)
        {
            s.Components.Add(CreateDamageFire(s));

            // The script maps lost HP onto the fire's slots: ratio 1 gives floor(0) = 0 slots,
            // ratio 0.45 gives floor(5.5) = 5, and ratio 0 gives 10.
            s.HP.ChangeScript = HPChangeScriptDamageFire;
        }

        /// <summary>
        /// A positive distanceToSide_for2Jets gives two trail positions at plus and minus Up times
        /// that distance. Zero or a negative value, such as the -1 from AddShipGraphics, keeps a
        /// single jet. The template is returned so callers can adjust it further.
        /// </summary>
        public static ParticleTemplate AddShipEngineTrail(Ship s, IColor c1, IColor c2, float size, float distanceBack, float distanceToSide_for2Jets)
        {
            EngineTrailPSOptions EngineOption = new EngineTrailPSOptions() { RevertToIdle = true, State = EngineState.Active, StreamDirection = Vector3.Left };
            if (distanceToSide_for2Jets > 0) EngineOption.MultipleTrailPositions = new List<Vector3>() { Vector3.Up * distanceToSide_for2Jets, Vector3.Down * distanceToSide_for2Jets };
            EngineOption.StartColor = c1.ToXNA();
            EngineOption.EndColor = c2.ToXNA();
            EngineOption.MaxSize = size;
            // Options are filled in before the template is built, then name, offset and owner are
            // set on it.
            ParticleTemplate pt = new ParticleTemplate(typeof(EngineTrailPS), EngineOption);
            // Named CompNames.TRAIL so the trail can be fetched later by that name, as
            // ArmoredNeptune does in Create.
            pt.Name = CompNames.TRAIL;
            // Vector3.Left is (-1,0,0), so a distanceBack of 45 places the emitter at (-45,0,0) in
            // ship space.
            pt.Adjust = Info3D.FromLocation(Vector3.Left * distanceBack);
            s.Components.Add(pt);
            return pt;
        }

        /// <summary>
        /// With scale 0 the model is fitted to the collision radius through Types.ScaleAndCenter.
        /// Any other value sets a uniform scale on the model's Adjust, keeping the rotation given
        /// in modelTransform.
        /// </summary>
        public static void AddShipGraphics(Ship ship, string modelPath, Info3D modelTransform, IColor c1, IColor c2, float scale = 0)
        {
            var modelComp = new ModelComponent(modelPath) { Adjust = modelTransform };
            var radius = ((SphereCollisionComponent)ship.Collision).Radius;

            ship.Components.Add(CompFactory.ShipHUD());

            ship.Components.Add(modelComp);
            // The model component is added before scaling, and both branches edit the same Adjust
            // instance that modelComp holds.
            if (scale == 0)
                Types.ScaleAndCenter(modelComp, radius);
            else
                modelComp.Adjust.Scale = new Vector3(scale);

            // The trail's start colour is the HSL midpoint of c1 and c2, faded by -0.5, and it
            // tapers from height 52.5 to 1 over length 42. With radius 70 the offset is Forward*10
            // + Left*35, which is (-35, 0, -10).
            ship.Components.Add(new TrailComponent() { Trail = new XEL.Graphics.Trail() { StartColor = c1.ToHSL().Lerp(c2.ToHSL(), 0.5f).Fade(-0.5f), EndColor = HSL.Transparent, StartHeight = 52.5f, EndHeight = 1.0f, Length = 42 }, Adjust = Info3D.FromLocation(Vector3.Forward * 10 + radius * 0.5f * Vector3.Left) });

            // Appended with += so any death script already present still runs. It relies on the
            // DeathComponent that CreateBasicShip added.
            ship.Death.DeathScript += DeathScript;

            // Damage fire and its HP script are attached here, so every ship passed through
            // AddShipGraphics burns as it loses HP.
            AddShipDamageFire_HPBasedUpdate(ship);

            // Engine trail of max size 40, placed 45 units back, as a single jet.
            AddShipEngineTrail(ship, c1.ToHSL(), c2.ToHSL(), 40, 45, -1);
        }


        /// <summary>
        /// Ships are built in a fixed order, and each one is added to types only after its slots
        /// are filled. Every slot name, such as "Depth1", "PowerShield1" or "Burstfire2", must
        /// already be in types when this runs.
        /// </summary>
        public static EntityList Create(EntityList types)
        {
            _list = types;

            Ship ship;
            // Argument order, for example: HP 210, power 20, generation 5, speed 900, radius 70,
            // mass 306605, turn rate 1.0.
            ship = CreateBasicShip("Ship.RedSteel", 210, 20, 5, 900, 70, 306605, turnRate: 1.0f);
            ship.Description = "Ship.RedSteel.Desc";
            ship.Components.Add(new Unlockable(5000, plyLv: 5));
            // Every call in Create passes a nonzero scale, so each model is sized by the given
            // factor rather than fitted to the radius.
            AddShipGraphics(ship, "Ship.RedSteel.Path", Info3D.FromRotationDegrees(90, 0, 0), HSL.Blue, HSL.Cyan, 0.331435132f);
            // Each slot gets its own instance created from the named template, not the template
            // itself.
            ship.Slots.Add(types["Depth1"].CreateInstance());
            ship.Slots.Add(types["PowerShield1"].CreateInstance());
            types.Add(ship);

            // The power generation is written as 5 + 2.50f, which gives 7.5.
            ship = CreateBasicShip("Ship.FlyingStingray", 200, 25, 5 + 2.50f, 950, 70, 306605, turnRate: 0.7f);
            ship.Description = "Ship.FlyingStingray.Desc";
            ship.Components.Add(new Unlockable(14000, new UnlockReqs(playerLv: 15)));
            AddShipGraphics(ship, "Ship.FlyingStingray.Path", Info3D.FromLocation(-28, 0, 0) + Info3D.FromRotationDegrees(180, 90, 90), HSL.Blue, HSL.Cyan, 0.1753881f);
            ship.Slots.Add(types["Shotgun1"].CreateInstance());
            ship.Slots.Add(types["PowerShield1"].CreateInstance());
            types.Add(ship);

            ship = CreateBasicShip("Ship.HiEnergySpike", 250, 30, 5, 900, 70, 306605, turnRate: 0.8f);
            ship.Description = "Ship.HiEnergySpike.Desc";
            ship.Components.Add(new Unlockable(20000, new UnlockReqs(playerLv: 15)));
            AddShipGraphics(ship, "Ship.HiEnergySpike.Path", Info3D.FromRotationDegrees(180, 270, -90), HSL.Red, HSL.Rose, 2.123275f);
            ship.Slots.Add(types["Shotgun1"].CreateInstance());
            ship.Slots.Add(types["PowerShield1"].CreateInstance());
            types.Add(ship);

            ship = CreateBasicShip("Ship.ScorpionStriker", 275, 22, 5, 900, 60, 356605, turnRate: 1.2f);
            ship.Description = "Ship.ScorpionStriker.Desc";
            ship.Components.Add(new Unlockable(17000, new UnlockReqs(playerLv: 8)));
            AddShipGraphics(ship, "Ship.ScorpionStriker.Path", Info3D.FromRotationDegrees(180, 270, -90), HSL.Red, HSL.Rose, 0.6472579f);
            ship.Slots.Add(types["FlakArtillery1"].CreateInstance());
            ship.Slots.Add(types["PowerShield1"].CreateInstance());
            types.Add(ship);

            ship = CreateBasicShip("Ship.GargoylePlane", 250, 20, 5, 900, 70, 306605, turnRate: 1.0f);
            ship.Description = "Ship.GargoylePlane.Desc";
            ship.Components.Add(new Unlockable(22500, new UnlockReqs(playerLv: 17)));
            AddShipGraphics(ship, "Ship.GargoylePlane.Path", Info3D.FromRotationDegrees(180, 270, -90), HSL.Blue, HSL.Cyan, 1.0025111f);
            ship.Slots.Add(types["Burstfire1"].CreateInstance());
            ship.Slots.Add(types["PowerShield1"].CreateInstance());
            types.Add(ship);

            ship = CreateBasicShip("Ship.Potato3", 200, 20, 5, 1100, 60, 306605, turnRate: 1.2f);
            ship.Description = "Ship.Potato3.Desc";
            ship.Components.Add(new Unlockable(23000, new UnlockReqs(playerLv: 23)));
            AddShipGraphics(ship, "Ship.Potato3.Path", Info3D.FromRotationDegrees(180, 270, -90), HSL.Blue, HSL.Cyan, 0.6188756f);
            ship.Slots.Add(types["FlakArtillery1"].CreateInstance());
            ship.Slots.Add(types["PowerShield1"].CreateInstance());
            types.Add(ship);

            ship = CreateBasicShip("Ship.BladedStriker", 250, 20, 5, 900, 70, 306605, turnRate: 1.0f);
            ship.Description = "Ship.BladedStriker.Desc";
            ship.Components.Add(new Unlockable(12500, new UnlockReqs(playerLv: 10)));
            AddShipGraphics(ship, "Ship.BladedStriker.Path", Info3D.FromRotationDegrees(180, 270, -90), HSL.Red, HSL.Rose, 0.7822229f);
            ship.Slots.Add(types["Autocannon"].CreateInstance());
            ship.Slots.Add(types["PowerShield1"].CreateInstance());
            types.Add(ship);

            ship = CreateBasicShip("Ship.ButchDart", 220, 22, 5, 900, 70, 306605, turnRate: 1.2f);
            ship.Description = "Ship.ButchDart.Desc";
            ship.Components.Add(new Unlockable(12500, new UnlockReqs(playerLv: 7)));
            AddShipGraphics(ship, "Ship.ButchDart.Path", Info3D.FromRotationDegrees(180, 270, -90), HSL.Red, HSL.Rose, 0.813313842f);
            ship.Slots.Add(types["FlakCannon1"].CreateInstance());
            ship.Slots.Add(types["PowerShield1"].CreateInstance());
            types.Add(ship);

            ship = CreateBasicShip("Ship.TorpedoClaw", 200, 20, 5 + 2.50f, 1200, 75, 200605, turnRate: 1.0f);
            ship.Description = "Ship.TorpedoClaw.Desc";
            ship.Components.Add(new Unlockable(10000, new UnlockReqs(playerLv: 5)));
            AddShipGraphics(ship, "Ship.TorpedoClaw.Path", Info3D.FromRotationDegrees(180, 0 - 90, 90), HSL.Blue, HSL.Cyan, 0.71005833f);
            ship.Slots.Add(types["FlakCannon1"].CreateInstance());
            ship.Slots.Add(types["PowerShield1"].CreateInstance());
            types.Add(ship);

            ship = CreateBasicShip("Ship.CrystalFly", 200, 20, 5 + 2.50f, 1200, 75, 200605, turnRate: 1.1f);
            ship.Description = "Ship.CrystalFly.Desc";
            ship.Components.Add(new Unlockable(25000, new UnlockReqs(playerLv: 40)));
            AddShipGraphics(ship, "Ship.CrystalFly.Path", Info3D.FromRotationDegrees(0, 0 + 90, 90), HSL.Blue, HSL.Cyan, 0.4879991f);
            // This runs after AddShipGraphics, so it replaces the scale 0.4879991 set there with a
            // scale of 1 on every axis.
            ship.Components.Get<ModelComponent>().Adjust.Scale = Vector3.One;
            ship.Slots.Add(types["Depth2"].CreateInstance());
            ship.Slots.Add(types["PowerShield1"].CreateInstance());
            types.Add(ship);

            ship = CreateBasicShip("Ship.ProngOfAttack", 200, 20, 5, 900, 70, 250605, turnRate: 1.1f);
            ship.Description = "Ship.ProngOfAttack.Desc";
            ship.Components.Add(new Unlockable(10000, 14));
            AddShipGraphics(ship, "Ship.ProngOfAttack.Path", Info3D.FromRotationDegrees(0, 0 + 90, 90), HSL.Red, HSL.Rose, 0.03854941f);
            ship.Slots.Add(types["Burstfire2"].CreateInstance());
            ship.Slots.Add(types["PowerShield1"].CreateInstance());
            types.Add(ship);

            ship = CreateBasicShip("Ship.ArmoredNeptune", 220, 24, 6, 1000, 70, 200605, turnRate: 1.1f);
            ship.Description = "Ship.ArmoredNeptune.Desc";
            ship.Components.Add(new Unlockable(31000, 16));
            AddShipGraphics(ship, "Ship.ArmoredNeptune.Path", Info3D.FromRotationDegrees(0, 0 + 90, 90), HSL.Blue, HSL.Cyan, 0.7238384f);
            // The engine trail is fetched by the CompNames.TRAIL name that AddShipEngineTrail
            // assigned, and its template offset is mutated in place.
            var ASTrail = ship.GetComp<ParticleTemplate>(CompNames.TRAIL);
            // This moves the emitter from the default (-45,0,0) further back to (-55,0,0).
            ASTrail.Adjust.Location = new Vector3(-55, 0, 0);
            var ASTrailOpt = (EngineTrailPSOptions)ASTrail.Options;
            // Replaces the single jet with three: 41 up, 5 toward Left in the centre, and 41 down.
            ASTrailOpt.MultipleTrailPositions = new List<Vector3>() { Vector3.Up * 41, Vector3.Left * 5, Vector3.Down * 41 };
            ship.Slots.Add(types["Shotgun2"].CreateInstance());
            ship.Slots.Add(types["Autocannon2"].CreateInstance());
            ship.Slots.Add(types["PowerShield1"].CreateInstance());
            types.Add(ship);

            ship = CreateBasicShip("Ship.CarefulSturdy", 200, 20, 5, 900, 70, 250605, turnRate: 0.90f);
            ship.Description = "Ship.CarefulSturdy.Desc";
            ship.Components.Add(new Unlockable(10000, 6));
            AddShipGraphics(ship, "Ship.CarefulSturdy.Path", Info3D.FromRotationDegrees(0, 0 + 90, 90), HSL.Red, HSL.Rose, 0.23414262f);
            ship.Slots.Add(types["Autocannon"].CreateInstance());
            ship.Slots.Add(types["PowerShield1"].CreateInstance());
            types.Add(ship);

            ship = CreateBasicShip("Ship.HornedGargoyle", 200, 20, 5, 900, 70, 300605, turnRate: 1.0f);
            ship.Description = "Ship.HornedGargoyle.Desc";
            ship.Components.Add(new Unlockable(40000, 50));
            AddShipGraphics(ship, "Ship.HornGoyle.Path", Info3D.FromRotationDegrees(0, 0 + 90, 90), HSL.Red, HSL.Rose, 0.17f);
            ship.Slots.Add(types["Surge"].CreateInstance());
            ship.Slots.Add(types["PowerShield1"].CreateInstance());
            types.Add(ship);

            ship = CreateBasicShip("Ship.FastYet", 200, 20, 5, 900, 70, 250605, turnRate: 1.2f);
            ship.Description = "Ship.FastYet.Desc";
            ship.Components.Add(new Unlockable(0, 1));
            AddShipGraphics(ship, "Ship.FastYet.Path", Info3D.FromRotationDegrees(0, 0 + 0, 0), HSL.Blue, HSL.Cyan, 5.591694f);
            ship.Slots.Add(types["Burstfire2"].CreateInstance());
            ship.Slots.Add(types["PowerShield1"].CreateInstance());
            types.Add(ship);

            ship = CreateBasicShip("Ship.RidgedSword", 200, 20, 5, 900, 70, 250605, turnRate: 0.75f);
            ship.Description = "Ship.RidgedSword.Desc";
            ship.Components.Add(new Unlockable(50000, 70));
            AddShipGraphics(ship, "Ship.RidgedSword.Path", Info3D.FromRotationDegrees(0, 0 + 90, 90), HSL.Blue, HSL.Cyan, 0.8870081f);
            ship.Slots.Add(types["Depth1"].CreateInstance());
            ship.Slots.Add(types["Autocannon2"].CreateInstance());
            ship.Slots.Add(types["PowerShield1"].CreateInstance());
            types.Add(ship);

            // The ship a new player starts with (PlayerSetup.CreateDefaultShip): free from level 1,
            // with the stats and gear of the other starting ship.
            ship = CreateBasicShip("Arcas", 200, 20, 5, 900, 70, 250605, turnRate: 1.2f);
            ship.Components.Add(new Unlockable(0, 1));
            AddShipGraphics(ship, "Arcas", Info3D.FromRotationDegrees(0, 0 + 0, 0), HSL.Blue, HSL.Cyan, 1f);
            ship.Slots.Add(types["Burstfire2"].CreateInstance());
            ship.Slots.Add(types["PowerShield1"].CreateInstance());
            types.Add(ship);

            // Returns the same list that was passed in, with all ships appended after its existing
            // entries.
            return types;
        }
        #endregion
    }
}
