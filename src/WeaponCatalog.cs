/*
 * Builds the game's weapon catalog. AddWeapons appends sixteen weapons to the given EntityList,
 * adding each projectile entity just before the weapon entity that fires it, and then returns that
 * same list. Each weapon's WeaponFire or MultiWeaponFire is built around the projectile just
 * created, so a projectile must always be built before its weapon. The locals entity, weapon,
 * fire, multiFire, components and collisionDamage are reused for every weapon, so each step relies
 * on them having been reassigned just before. Model scale and rotation are set after construction
 * by fetching the ModelComponent back out of the finished entity.
 */
using br=Yargis.ByteReplace;
using Yargis;
using Yargis.Components;
using Microsoft.Xna.Framework;
using DPSF.ParticleSystems;
using XEL;

/// <summary>
/// Static holder with no state of its own, so every call to AddWeapons creates new entity and
/// component instances.
/// </summary>
static class WeaponCatalog
{
	/// <summary>
	/// Adds thirty-two entities to list as projectile/weapon pairs and returns the list argument
	/// itself. This method does no duplicate check, so calling it twice on the same list adds every
	/// entry again.
	/// </summary>
	internal static EntityList AddWeapons(EntityList list)
	{
		// Reused slots: entity usually holds the projectile being built and then the weapon being
		// adjusted, while weapon receives each newly built weapon before it is copied into entity.
		Entity entity, weapon;
		// Each entity gets its own array, because components is reassigned to a new array literal
		// before every Entity constructor call.
		IEntityComponent[] components;
		// The same fire instance goes into the weapon's component array and into
		// CompFactory.InputWhileDown, so the input binding and the weapon share one firing object.
		WeaponFire fire;
		// Used instead of fire for the multi-shot weapons, and passed to InputWhileDown in the
		// same way.
		MultiWeaponFire multiFire;
		// Used only by the three stationary projectiles, and rebuilt for each one, so each gets
		// its own damage component before its CollideFilter is set.
		CollisionEffect<float> collisionDamage;
		// Multiplier for every Mass value below. For example, 8*massScale = 1200 for most
		// projectiles and 80*massScale = 12000 for the first launcher.
		float massScale = 150F;
		// Collision selector built from three criteria, each flagged Exclusion: a property
		// equality whose key and value are the same br.vc entry, the presence of
		// CompNames.SPAWN_AS_ITEM, and a category equal to CategoryEnum.Zone. This one value is
		// passed as Filter to every moving projectile's SphereCollisionComponent and as
		// CollideFilter to the three stationary projectiles' damage components.
		EntitySelector bulletFilter = new EntitySelector(new ICriteria<Entity>[] { new PropertyEqualCriteria<Entity>(br.vc(1083410448), br.vc(1083410448)){Exclusion=true}, new HasComponentCriteria(CompNames.SPAWN_AS_ITEM){Exclusion=true}, new PropertyEqualCriteria<Entity>(br.vc(1083417895), CategoryEnum.Zone){Exclusion=true} });
		// First projectile: Death(3), CollisionDamage(5), a 10-unit collision sphere and mass
		// 1200. The trail colors are scaled by .8F, which in XNA multiplies all four channels, so
		// IndianRed (205,92,92,255) becomes about (164,74,74,204). XEL.HSL.Violet is cast to Color
		// so it can be passed alongside the XNA colors.
		components = new IEntityComponent[] { CompFactory.Death(3), CompFactory.CollisionDamage(5), CompFactory.Trail(45, 1, 10, Microsoft.Xna.Framework.Color.IndianRed * .8F, Microsoft.Xna.Framework.Color.Magenta * .8F), new BoundsComponent(), CompFactory.WorldUpdatedDirectionToVelocity(), CompFactory.PlasmaBoltBlaster(10, Microsoft.Xna.Framework.Color.Red, (Microsoft.Xna.Framework.Color)XEL.HSL.Violet), new SphereCollisionComponent(10){Filter=bulletFilter}, CompFactory.Mass(8*massScale), CompFactory.Sound(br.vc(1083430488)) };
		{
			Entity created;
			created = new Entity(br.vc(1083430827), components);
			// Category bullet and type pulse are shared by every projectile here except the
			// missile, which uses typeEnum.missile.
			created.Category = CategoryEnum.bullet;
			created.type = typeEnum.pulse;
			entity = created;
		}
		// The projectile is added before its weapon, so each weapon's projectile comes just ahead
		// of it in the list.
		list.Add(entity);
		// WeaponFire takes the projectile just built; the weapon then holds this fire instance
		// both directly and through InputWhileDown.
		fire = new WeaponFire(entity);
		// Starter weapon: SPEED 800, COOLDOWN 0.27, PowerCost 10 and Unlockable(0,
		// UnlockReqs(-1)); -1 is the only negative requirement in the catalog. Its mass is 80*150
		// = 12000.
		components = new IEntityComponent[] { fire, new ValueComponent<float>(CompNames.SPEED, 800), new ValueComponent<float>(CompNames.COOLDOWN, 0.27F), new PowerCost(10), new Unlockable(0, new UnlockReqs(-1)), CompFactory.InputWhileDown(fire), new ModelComponent(br.vc(1083430472)), CompFactory.Mass(80*massScale) };
		{
			Entity created;
			created = new Entity(br.vc(1083424184), components);
			created.Category = CategoryEnum.Weapon;
			created.type = typeEnum.pulseWeapon;
			// Description is set only on weapons; projectiles get just Category and type.
			created.Description = br.vc(1083430511);
			weapon = created;
		}
		// entity is pointed at the weapon so that the model block below adjusts the weapon, not
		// the projectile.
		entity = weapon;
		{
			ModelComponent model;
			// GetComp fetches the ModelComponent from the component array, so this must run after
			// construction. Scale 11.90351 on all axes with zero rotation is used every time model
			// br.vc(1083430472) appears on a launcher.
			model = entity.GetComp<ModelComponent>();
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(11.90351F);
			model.Adjust.RotationInDegrees = Microsoft.Xna.Framework.Vector3.Zero;
		}
		list.Add(entity);
		// Second projectile follows the first but with a larger bolt (22.5), a 15-unit sphere and
		// damage 15. Its trail swaps the first trail's colors, running Magenta to IndianRed.
		components = new IEntityComponent[] { CompFactory.Death(4), CompFactory.CollisionDamage(15), CompFactory.Trail(45, 1, 10, Microsoft.Xna.Framework.Color.Magenta * .8F, Microsoft.Xna.Framework.Color.IndianRed * .8F), new BoundsComponent(), CompFactory.WorldUpdatedDirectionToVelocity(), CompFactory.PlasmaBoltBlaster(22.5F, Microsoft.Xna.Framework.Color.Green, Microsoft.Xna.Framework.Color.Cyan), new SphereCollisionComponent(15){Filter=bulletFilter}, CompFactory.Mass(8*massScale), CompFactory.Sound(br.vc(1083430400)) };
		{
			Entity created;
			created = new Entity(br.vc(1083378601), components);
			created.Category = CategoryEnum.bullet;
			created.type = typeEnum.pulse;
			entity = created;
		}
		list.Add(entity);
		fire = new WeaponFire(entity);
		// Upgraded starter: SPEED 900, COOLDOWN 0.25, lower PowerCost 8, and UnlockReqs(1) with a
		// zero first Unlockable argument.
		components = new IEntityComponent[] { fire, new ValueComponent<float>(CompNames.SPEED, 900), new ValueComponent<float>(CompNames.COOLDOWN, 0.25F), new PowerCost(8), new Unlockable(0, new UnlockReqs(1)), CompFactory.InputWhileDown(fire), new ModelComponent(br.vc(1083430472)), CompFactory.Mass(80*massScale) };
		{
			Entity created;
			created = new Entity(br.vc(1083425844), components);
			created.Category = CategoryEnum.Weapon;
			created.type = typeEnum.pulseWeapon;
			created.Description = br.vc(1083430435);
			weapon = created;
		}
		entity = weapon;
		{
			ModelComponent model;
			model = entity.GetComp<ModelComponent>();
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(11.90351F);
			model.Adjust.RotationInDegrees = Microsoft.Xna.Framework.Vector3.Zero;
		}
		list.Add(entity);
		// Missile projectile: it has its own model and three particle templates, each placed by an
		// Info3D offset. A red flashing light sits at Vector3.Right*43 = (43,0,0); an engine trail
		// and smoke sit at Vector3.Left*44 = (-44,0,0), with the trail streaming toward -X. It
		// uses new DeathComponent(6) directly rather than CompFactory.Death, and a 50-unit sphere.
		components = new IEntityComponent[] { new DeathComponent(6), CompFactory.CollisionDamage(30), CompFactory.Trail(25, 1, 10, Microsoft.Xna.Framework.Color.OrangeRed * .8F, Microsoft.Xna.Framework.Color.Orange * .8F), new BoundsComponent(), CompFactory.WorldUpdatedDirectionToVelocity(), new SphereCollisionComponent(50){Filter=bulletFilter}, CompFactory.Mass(20*massScale), new ModelComponent(br.vc(1083430654)), new ParticleTemplate(typeof(DPSF.ParticleSystems.FlashingLightPS), new FlashingLightPSOptions(){ParticlesPerSecond=3,Life=.33F,Size=400,Color=Microsoft.Xna.Framework.Color.Red}){Adjust=Info3D.FromLocation(Microsoft.Xna.Framework.Vector3.Right*43)}, new ParticleTemplate(typeof(DPSF.ParticleSystems.EngineTrailPS), new EngineTrailPSOptions(){RevertToIdle=false,State=DPSF.ParticleSystems.EngineState.Active,StreamDirection=Microsoft.Xna.Framework.Vector3.Left,StartColor=Microsoft.Xna.Framework.Color.Red,EndColor=Microsoft.Xna.Framework.Color.Yellow,MaxSize=25}){Adjust=Info3D.FromLocation(Microsoft.Xna.Framework.Vector3.Left*44)}, new ParticleTemplate(typeof(DPSF.ParticleSystems.SmokePS), new SmokePSOptions(){VelocityMax=new Microsoft.Xna.Framework.Vector3(5),VelocityMin=new Microsoft.Xna.Framework.Vector3(-5),LifetimeMax=3.33F,LifetimeMin=1,SizeMax=30,SizeMin=15,ParticlesPerSecond=150}){Adjust=Info3D.FromLocation(Microsoft.Xna.Framework.Vector3.Left*44)}, CompFactory.Sound(br.vc(1083430557)) };
		{
			Entity created;
			created = new Entity(br.vc(1083430604), components);
			created.Category = CategoryEnum.bullet;
			// The only projectile typed missile; its weapon is the only missileWeapon.
			created.type = typeEnum.missile;
			entity = created;
		}
		{
			ModelComponent model;
			// Scale 2.316201 with rotation (180,0,-90) degrees. The seeking projectile later
			// reuses model br.vc(1083430654) with these exact values.
			model = entity.GetComp<ModelComponent>();
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(2.316201F);
			model.Adjust.RotationInDegrees = new Microsoft.Xna.Framework.Vector3(180, 0, -90);
		}
		list.Add(entity);
		fire = new WeaponFire(entity);
		// Missile launcher: SPEED 700, COOLDOWN 0.36, PowerCost 30, Unlockable(1000,
		// UnlockReqs(2)) and mass 200*150 = 30000. Its model br.vc(1083430529) is shared with the
		// seeking launcher.
		components = new IEntityComponent[] { fire, new ValueComponent<float>(CompNames.SPEED, 700), new ValueComponent<float>(CompNames.COOLDOWN, 0.36F), new PowerCost(30), new Unlockable(1000, new UnlockReqs(2)), CompFactory.InputWhileDown(fire), new ModelComponent(br.vc(1083430529)), CompFactory.Mass(200*massScale) };
		{
			Entity created;
			created = new Entity(br.vc(1083424121), components);
			created.Category = CategoryEnum.Weapon;
			created.type = typeEnum.missileWeapon;
			created.Description = br.vc(1083430236);
			weapon = created;
		}
		entity = weapon;
		{
			ModelComponent model;
			model = entity.GetComp<ModelComponent>();
			// Scale 1.929909 with a -90 degree Z rotation, the same values the seeking launcher
			// gives this model.
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(1.929909F);
			model.Adjust.RotationInDegrees = new Microsoft.Xna.Framework.Vector3(0, 0, -90);
		}
		list.Add(entity);
		// Small projectile using CompFactory.World() rather than
		// CompFactory.WorldUpdatedDirectionToVelocity(). It has a 5-unit sphere, its own model,
		// and white smoke at Vector3.Left*6 = (-6,0,0) with lifetimes from 0.13 to 0.23.
		components = new IEntityComponent[] { CompFactory.Death(8), CompFactory.CollisionDamage(8), CompFactory.Trail(45, 1, 10, Microsoft.Xna.Framework.Color.Orange * .8F, Microsoft.Xna.Framework.Color.DarkOrange * .8F), new BoundsComponent(), CompFactory.World(), new SphereCollisionComponent(5){Filter=bulletFilter}, CompFactory.Mass(10*massScale), new ModelComponent(br.vc(1083430145)), CompFactory.Sound(br.vc(1083430183)), new ParticleTemplate(typeof(DPSF.ParticleSystems.SmokePS), new SmokePSOptions(){VelocityMax=new Microsoft.Xna.Framework.Vector3(5),VelocityMin=new Microsoft.Xna.Framework.Vector3(-5),LifetimeMax=.23F,LifetimeMin=.13F,SizeMax=15,SizeMin=7,ParticlesPerSecond=50,Color=Microsoft.Xna.Framework.Color.White}){Adjust=Info3D.FromLocation(Microsoft.Xna.Framework.Vector3.Left*6)} };
		{
			Entity created;
			created = new Entity(br.vc(1083430173), components);
			created.Category = CategoryEnum.bullet;
			created.type = typeEnum.pulse;
			entity = created;
		}
		{
			ModelComponent model;
			model = entity.GetComp<ModelComponent>();
			// Rotated -90 degrees about Y at scale 1.984708.
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(1.984708F);
			model.Adjust.RotationInDegrees = new Microsoft.Xna.Framework.Vector3(0, -90, 0);
		}
		list.Add(entity);
		fire = new WeaponFire(entity);
		// Rapid-fire weapon: COOLDOWN 0.1 with SPEED 1000, PowerCost 10, Unlockable(2000,
		// UnlockReqs(4)) and mass 100*150 = 15000.
		components = new IEntityComponent[] { fire, new ValueComponent<float>(CompNames.SPEED, 1000), new ValueComponent<float>(CompNames.COOLDOWN, 0.1F), new PowerCost(10), new Unlockable(2000, new UnlockReqs(4)), CompFactory.InputWhileDown(fire), new ModelComponent(br.vc(1083430338)), CompFactory.Mass(100*massScale) };
		{
			Entity created;
			created = new Entity(br.vc(1083426917), components);
			created.Category = CategoryEnum.Weapon;
			created.type = typeEnum.pulseWeapon;
			created.Description = br.vc(1083430369);
			weapon = created;
		}
		entity = weapon;
		{
			ModelComponent model;
			model = entity.GetComp<ModelComponent>();
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(4.72351F);
			model.Adjust.RotationInDegrees = new Microsoft.Xna.Framework.Vector3(0, 0, 0);
		}
		list.Add(entity);
		// Heavy projectile: damage 60, a 50-unit sphere, and a FireBallPS template with Radius 75
		// instead of a model or bolt. It has no ModelComponent, so it gets no model block.
		components = new IEntityComponent[] { CompFactory.Death(4), CompFactory.CollisionDamage(60), CompFactory.Trail(45, 1, 10, Microsoft.Xna.Framework.Color.OrangeRed * .8F, Microsoft.Xna.Framework.Color.Orange * .8F), new BoundsComponent(), CompFactory.WorldUpdatedDirectionToVelocity(), new SphereCollisionComponent(50){Filter=bulletFilter}, CompFactory.Mass(10*massScale), CompFactory.Sound(br.vc(1083429974)), new ParticleTemplate(typeof(DPSF.ParticleSystems.FireBallPS), new FireBallPSOptions(){Radius=75}) };
		{
			Entity created;
			created = new Entity(br.vc(1083430304), components);
			created.Category = CategoryEnum.bullet;
			created.type = typeEnum.pulse;
			entity = created;
		}
		list.Add(entity);
		fire = new WeaponFire(entity);
		// Longest cooldown of the moving weapons: SPEED 600, COOLDOWN 0.75, PowerCost 60,
		// Unlockable(3000, UnlockReqs(6)).
		components = new IEntityComponent[] { fire, new ValueComponent<float>(CompNames.SPEED, 600), new ValueComponent<float>(CompNames.COOLDOWN, 0.75F), new PowerCost(60), new Unlockable(3000, new UnlockReqs(6)), CompFactory.InputWhileDown(fire), new ModelComponent(br.vc(1083429958)), CompFactory.Mass(200*massScale) };
		{
			Entity created;
			created = new Entity(br.vc(1083426539), components);
			created.Category = CategoryEnum.Weapon;
			created.type = typeEnum.pulseWeapon;
			created.Description = br.vc(1083429912);
			weapon = created;
		}
		entity = weapon;
		{
			ModelComponent model;
			model = entity.GetComp<ModelComponent>();
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(4.208899F);
			// Rotation (180,180,0) degrees at scale 4.208899.
			model.Adjust.RotationInDegrees = new Microsoft.Xna.Framework.Vector3(180, 180, 0);
		}
		list.Add(entity);
		// Seeking projectile: same layout as the missile, but with DeathComponent(10), damage 25,
		// mass 11*150 = 1650, a green flashing light and a SeekingComponent added last. It is
		// typed pulse, not missile.
		components = new IEntityComponent[] { new DeathComponent(10), CompFactory.CollisionDamage(25), CompFactory.Trail(25, 1, 10, Microsoft.Xna.Framework.Color.OrangeRed * .8F, Microsoft.Xna.Framework.Color.Orange * .8F), new BoundsComponent(), CompFactory.WorldUpdatedDirectionToVelocity(), new SphereCollisionComponent(50){Filter=bulletFilter}, CompFactory.Mass(11*massScale), new ModelComponent(br.vc(1083430654)), CompFactory.Sound(br.vc(1083430557)), new ParticleTemplate(typeof(DPSF.ParticleSystems.FlashingLightPS), new FlashingLightPSOptions(){ParticlesPerSecond=3,Life=.33F,Size=400,Color=Microsoft.Xna.Framework.Color.Green}){Adjust=Info3D.FromLocation(Microsoft.Xna.Framework.Vector3.Right*43)}, new ParticleTemplate(typeof(DPSF.ParticleSystems.EngineTrailPS), new EngineTrailPSOptions(){RevertToIdle=false,State=DPSF.ParticleSystems.EngineState.Active,StreamDirection=Microsoft.Xna.Framework.Vector3.Left,StartColor=Microsoft.Xna.Framework.Color.Red,EndColor=Microsoft.Xna.Framework.Color.Yellow,MaxSize=25}){Adjust=Info3D.FromLocation(Microsoft.Xna.Framework.Vector3.Left*44)}, new ParticleTemplate(typeof(DPSF.ParticleSystems.SmokePS), new SmokePSOptions(){VelocityMax=new Microsoft.Xna.Framework.Vector3(5),VelocityMin=new Microsoft.Xna.Framework.Vector3(-5),LifetimeMax=3.33F,LifetimeMin=1,SizeMax=30,SizeMin=15,ParticlesPerSecond=150}){Adjust=Info3D.FromLocation(Microsoft.Xna.Framework.Vector3.Left*44)}, new SeekingComponent() };
		{
			Entity created;
			created = new Entity(br.vc(1083430142), components);
			created.Category = CategoryEnum.bullet;
			created.type = typeEnum.pulse;
			entity = created;
		}
		{
			ModelComponent model;
			model = entity.GetComp<ModelComponent>();
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(2.316201F);
			model.Adjust.RotationInDegrees = new Microsoft.Xna.Framework.Vector3(180, 0, -90);
		}
		list.Add(entity);
		fire = new WeaponFire(entity);
		// Reuses the missile launcher's model and mass of 30000, with SPEED 500, COOLDOWN 0.4,
		// PowerCost 40 and Unlockable(4000, UnlockReqs(8)).
		components = new IEntityComponent[] { fire, new ValueComponent<float>(CompNames.SPEED, 500), new ValueComponent<float>(CompNames.COOLDOWN, 0.4F), new PowerCost(40), new Unlockable(4000, new UnlockReqs(8)), CompFactory.InputWhileDown(fire), new ModelComponent(br.vc(1083430529)), CompFactory.Mass(200*massScale) };
		{
			Entity created;
			created = new Entity(br.vc(1083425617), components);
			created.Category = CategoryEnum.Weapon;
			created.type = typeEnum.pulseWeapon;
			created.Description = br.vc(1083430115);
			weapon = created;
		}
		entity = weapon;
		{
			ModelComponent model;
			model = entity.GetComp<ModelComponent>();
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(1.929909F);
			model.Adjust.RotationInDegrees = new Microsoft.Xna.Framework.Vector3(0, 0, -90);
		}
		list.Add(entity);
		// Plasma-ball projectile: damage 45, a 40-unit sphere, the lowest projectile Mass here
		// (5*150 = 750), and a PlasmaBallPS template of Radius 60 shading Yellow to Cyan instead
		// of a model.
		components = new IEntityComponent[] { CompFactory.Death(5), CompFactory.CollisionDamage(45), CompFactory.Trail(45, 1, 10, Microsoft.Xna.Framework.Color.Yellow * .8F, Microsoft.Xna.Framework.Color.Cyan * .8F), new BoundsComponent(), CompFactory.WorldUpdatedDirectionToVelocity(), new SphereCollisionComponent(40){Filter=bulletFilter}, CompFactory.Mass(5*massScale), CompFactory.Sound(br.vc(1083429749)), new ParticleTemplate(typeof(DPSF.ParticleSystems.PlasmaBallPS), new PlasmaBallOptions(){Radius=60,MinColor=Microsoft.Xna.Framework.Color.Yellow,MaxColor=Microsoft.Xna.Framework.Color.Cyan}) };
		{
			Entity created;
			created = new Entity(br.vc(1083429702), components);
			created.Category = CategoryEnum.bullet;
			created.type = typeEnum.pulse;
			entity = created;
		}
		list.Add(entity);
		fire = new WeaponFire(entity);
		// SPEED 650, COOLDOWN 0.5, PowerCost 50, Unlockable(5000, UnlockReqs(10)); its model below
		// uses scale 10.1527 with rotation (180,180,90).
		components = new IEntityComponent[] { fire, new ValueComponent<float>(CompNames.SPEED, 650), new ValueComponent<float>(CompNames.COOLDOWN, 0.5F), new PowerCost(50), new Unlockable(5000, new UnlockReqs(10)), CompFactory.InputWhileDown(fire), new ModelComponent(br.vc(1083429733)), CompFactory.Mass(50*massScale) };
		{
			Entity created;
			created = new Entity(br.vc(1083426736), components);
			created.Category = CategoryEnum.Weapon;
			created.type = typeEnum.pulseWeapon;
			created.Description = br.vc(1083429693);
			weapon = created;
		}
		entity = weapon;
		{
			ModelComponent model;
			model = entity.GetComp<ModelComponent>();
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(10.1527F);
			model.Adjust.RotationInDegrees = new Microsoft.Xna.Framework.Vector3(180, 180, 90);
		}
		list.Add(entity);
		// First stationary projectile. The damage component comes from the longer factory overload
		// with null final arguments, and bulletFilter is given to it afterwards as CollideFilter.
		collisionDamage = CompFactory.CollisionDamage(40, true, true, null, null);
		collisionDamage.CollideFilter = bulletFilter;
		// Instead of bounds and mass it has an ImmovableComponent, a 1000-unit sphere marked
		// IgnoreWhenReprocessing, and a RepulserComponent with force 20 and acceleration +150.
		// That repulser's TargetFilter holds only the first of bulletFilter's three criteria. Its
		// trail length is 160.
		components = new IEntityComponent[] { CompFactory.Death(3), collisionDamage, CompFactory.Trail(160, 1, 10, Microsoft.Xna.Framework.Color.Purple *.6F, Microsoft.Xna.Framework.Color.DeepSkyBlue), new RepulserComponent(){RepulseForce=20,RepulseAcceleration=150,RepulseRequireRepulse=false, TargetFilter = new EntitySelector(new ICriteria<Entity>[] {new PropertyEqualCriteria<Entity>(br.vc(1083410448), br.vc(1083410448)){Exclusion=true}})}, new ImmovableComponent(), CompFactory.World(), new SphereCollisionComponent(1000){IgnoreWhenReprocessing=true}, CompFactory.Sound(br.vc(1083429784)) };
		{
			Entity created;
			created = new Entity(br.vc(1083429879), components);
			created.Category = CategoryEnum.bullet;
			created.type = typeEnum.pulse;
			entity = created;
		}
		// Stationary projectiles have no BoundsComponent or Mass, but like every projectile they
		// still enter the list before their weapon.
		list.Add(entity);
		fire = new WeaponFire(entity);
		// SPEED 0 pairs with the immovable projectile. COOLDOWN 9, PowerCost 50, Unlockable(6000,
		// UnlockReqs(12)) and mass 250*150 = 37500.
		components = new IEntityComponent[] { fire, new ValueComponent<float>(CompNames.SPEED, 0), new ValueComponent<float>(CompNames.COOLDOWN, 9), new PowerCost(50), new Unlockable(6000, new UnlockReqs(12)), CompFactory.InputWhileDown(fire), new ModelComponent(br.vc(1083429470)), CompFactory.Mass(250*massScale) };
		{
			Entity created;
			created = new Entity(br.vc(1083429821), components);
			created.Category = CategoryEnum.Weapon;
			created.type = typeEnum.pulseWeapon;
			created.Description = br.vc(1083429489);
			weapon = created;
		}
		entity = weapon;
		{
			ModelComponent model;
			model = entity.GetComp<ModelComponent>();
			// All three area weapons use model br.vc(1083429470) at scale 5.069425. This one and
			// the third also set an OverrideColor, Purple here.
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(5.069425F);
			model.Adjust.RotationInDegrees = new Microsoft.Xna.Framework.Vector3(0, 0, 0);
			model.OverrideColor = Microsoft.Xna.Framework.Color.Purple.ToRGB();
		}
		list.Add(entity);
		collisionDamage = CompFactory.CollisionDamage(40, true, true, null, null);
		collisionDamage.CollideFilter = bulletFilter;
		// Second stationary projectile: adds a ShockwavePS ParticleActivator (Azure, 1000F, 1),
		// has a RepulserComponent of force 10 and acceleration 200 with no TargetFilter, and uses
		// trail length 120.
		components = new IEntityComponent[] { CompFactory.Death(3), collisionDamage, CompFactory.Trail(120, 1, 10, Microsoft.Xna.Framework.Color.DarkRed, Microsoft.Xna.Framework.Color.LightCyan), new ParticleActivator(typeof(DPSF.ParticleSystems.ShockwavePS), br.vc(1083418278), Microsoft.Xna.Framework.Color.Azure, 1000F, 1), new RepulserComponent(){RepulseForce=10,RepulseAcceleration=200,RepulseRequireRepulse=false}, new ImmovableComponent(), CompFactory.World(), new SphereCollisionComponent(1000){IgnoreWhenReprocessing=true}, CompFactory.Sound(br.vc(1083429784)) };
		{
			Entity created;
			created = new Entity(br.vc(1083429427), components);
			created.Category = CategoryEnum.bullet;
			created.type = typeEnum.pulse;
			entity = created;
		}
		Types.ScaleAndCenter(entity.GetComp<ModelComponent>(), 2000);
		list.Add(entity);
		fire = new WeaponFire(entity);
		// Same values as the first area weapon except PowerCost 60, and it sets no OverrideColor.
		components = new IEntityComponent[] { fire, new ValueComponent<float>(CompNames.SPEED, 0), new ValueComponent<float>(CompNames.COOLDOWN, 9), new PowerCost(60), new Unlockable(6000, new UnlockReqs(12)), CompFactory.InputWhileDown(fire), new ModelComponent(br.vc(1083429470)), CompFactory.Mass(250*massScale) };
		{
			Entity created;
			created = new Entity(br.vc(1083425972), components);
			created.Category = CategoryEnum.Weapon;
			created.type = typeEnum.pulseWeapon;
			created.Description = br.vc(1083429408);
			weapon = created;
		}
		entity = weapon;
		{
			ModelComponent model;
			model = entity.GetComp<ModelComponent>();
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(5.069425F);
			model.Adjust.RotationInDegrees = new Microsoft.Xna.Framework.Vector3(0, 0, 0);
		}
		list.Add(entity);
		collisionDamage = CompFactory.CollisionDamage(40, true, true, null, null);
		collisionDamage.CollideFilter = bulletFilter;
		// Third stationary projectile: RepulseAcceleration is -150, the sign flip of the first
		// one's +150, with the same force 20 and TargetFilter. Its trail call takes an extra true
		// argument.
		components = new IEntityComponent[] { CompFactory.Death(3), collisionDamage, CompFactory.Trail(80, 1, 10, Microsoft.Xna.Framework.Color.DarkRed * .8F, Microsoft.Xna.Framework.Color.PaleVioletRed * .8F, true), new RepulserComponent(){RepulseForce=20,RepulseAcceleration=-150,RepulseRequireRepulse=false, TargetFilter = new EntitySelector(new ICriteria<Entity>[] {new PropertyEqualCriteria<Entity>(br.vc(1083410448), br.vc(1083410448)){Exclusion=true}})}, new ImmovableComponent(), CompFactory.World(), new SphereCollisionComponent(1000){IgnoreWhenReprocessing=true}, CompFactory.Sound(br.vc(1083429784)) };
		{
			Entity created;
			created = new Entity(br.vc(1083429605), components);
			created.Category = CategoryEnum.bullet;
			created.type = typeEnum.pulse;
			// This projectile is stored in weapon, not entity, so the Add and WeaponFire calls
			// below use weapon; entity still refers to the previous weapon here.
			weapon = created;
		}
		list.Add(weapon);
		fire = new WeaponFire(weapon);
		// COOLDOWN 8, PowerCost 20 and Unlockable(7000, UnlockReqs(75)), the highest requirement
		// in the catalog. The block below overwrites weapon only after the list and fire already
		// hold the projectile.
		components = new IEntityComponent[] { fire, new ValueComponent<float>(CompNames.SPEED, 0), new ValueComponent<float>(CompNames.COOLDOWN, 8), new PowerCost(20), new Unlockable(7000, new UnlockReqs(75)), CompFactory.InputWhileDown(fire), new ModelComponent(br.vc(1083429470)), CompFactory.Mass(250*massScale) };
		{
			Entity created;
			created = new Entity(br.vc(1083429515), components);
			created.Category = CategoryEnum.Weapon;
			created.type = typeEnum.pulseWeapon;
			created.Description = br.vc(1083429546);
			weapon = created;
		}
		entity = weapon;
		{
			ModelComponent model;
			model = entity.GetComp<ModelComponent>();
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(5.069425F);
			model.Adjust.RotationInDegrees = new Microsoft.Xna.Framework.Vector3(0, 0, 0);
			model.OverrideColor = Microsoft.Xna.Framework.Color.Pink.ToRGB();
		}
		list.Add(entity);
		// Projectile for the three-speed weapon: damage 20, with a DeepPink to Blue trail and
		// bolt.
		components = new IEntityComponent[] { CompFactory.Death(5), CompFactory.CollisionDamage(20), CompFactory.Trail(45, 1, 10, Microsoft.Xna.Framework.Color.DeepPink * .8F, Microsoft.Xna.Framework.Color.Blue * .8F), new BoundsComponent(), CompFactory.WorldUpdatedDirectionToVelocity(), CompFactory.PlasmaBoltBlaster(22.5F, Microsoft.Xna.Framework.Color.DeepPink, Microsoft.Xna.Framework.Color.Blue), new SphereCollisionComponent(15){Filter=bulletFilter}, CompFactory.Mass(8*massScale), CompFactory.Sound(br.vc(1083429240)) };
		{
			Entity created;
			created = new Entity(br.vc(1083429205), components);
			created.Category = CategoryEnum.bullet;
			created.type = typeEnum.pulse;
			entity = created;
		}
		list.Add(entity);
		// MultiWeaponFire with count 3 and one speed per shot: 1000, 2000 and 3000. The list has
		// exactly count entries, and its first entry equals the weapon's SPEED value of 1000.
		multiFire = new MultiWeaponFire(entity, 3){SpeedPerBullet=new System.Collections.Generic.List<float>(){1000,2000,3000}};
		// MultiWeaponFire takes the place of WeaponFire both in the array and in InputWhileDown.
		// COOLDOWN 0.19, PowerCost 30, Unlockable(28000, UnlockReqs(55)) and mass 275*150 = 41250.
		components = new IEntityComponent[] { multiFire, new ValueComponent<float>(CompNames.SPEED, 1000), new ValueComponent<float>(CompNames.COOLDOWN, 0.19F), new PowerCost(30), new Unlockable(28000, new UnlockReqs(55)), CompFactory.InputWhileDown(multiFire), new ModelComponent(br.vc(1083430472)), CompFactory.Mass(275*massScale) };
		{
			Entity created;
			created = new Entity(br.vc(1083429224), components);
			created.Category = CategoryEnum.Weapon;
			created.type = typeEnum.pulseWeapon;
			created.Description = br.vc(1083429138);
			weapon = created;
		}
		entity = weapon;
		{
			ModelComponent model;
			model = entity.GetComp<ModelComponent>();
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(11.90351F);
			model.Adjust.RotationInDegrees = Microsoft.Xna.Framework.Vector3.Zero;
			model.OverrideColor = Microsoft.Xna.Framework.Color.MediumPurple.ToRGB();
		}
		list.Add(entity);
		// Twin-shot projectile: Death(2), damage 10, and a PlasmaBoltBlaster with extra arguments
		// 2, false, true.
		components = new IEntityComponent[] { CompFactory.Death(2), CompFactory.CollisionDamage(10), CompFactory.Trail(45, 1, 10, Microsoft.Xna.Framework.Color.Orange * .8F, Microsoft.Xna.Framework.Color.DarkOrange * .8F), new BoundsComponent(), CompFactory.WorldUpdatedDirectionToVelocity(), CompFactory.PlasmaBoltBlaster(22.5F, Microsoft.Xna.Framework.Color.Orange, Microsoft.Xna.Framework.Color.DarkOrange, 2, false, true), new SphereCollisionComponent(15){Filter=bulletFilter}, CompFactory.Mass(8*massScale), CompFactory.Sound(br.vc(1083429333)) };
		{
			Entity created;
			created = new Entity(br.vc(1083429165), components);
			created.Category = CategoryEnum.bullet;
			created.type = typeEnum.pulse;
			entity = created;
		}
		list.Add(entity);
		// Count 2 with one position offset per shot, (0,30,0) and (0,-30,0), so the two shots
		// start 60 units apart on Y.
		multiFire = new MultiWeaponFire(entity, 2){PositionOffsets=new System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3>(){new Microsoft.Xna.Framework.Vector3(0, 30, 0), new Microsoft.Xna.Framework.Vector3(0, -30, 0)}};
		// SPEED 1500, COOLDOWN 0.13, PowerCost 7, Unlockable(12000, UnlockReqs(20)) and mass
		// 300*150 = 45000.
		components = new IEntityComponent[] { multiFire, new ValueComponent<float>(CompNames.SPEED, 1500), new ValueComponent<float>(CompNames.COOLDOWN, 0.13F), new PowerCost(7), new Unlockable(12000, new UnlockReqs(20)), CompFactory.InputWhileDown(multiFire), new ModelComponent(br.vc(1083430472)), CompFactory.Mass(300*massScale) };
		{
			Entity created;
			created = new Entity(br.vc(1083426166), components);
			created.Category = CategoryEnum.Weapon;
			created.type = typeEnum.pulseWeapon;
			created.Description = br.vc(1083429344);
			weapon = created;
		}
		entity = weapon;
		{
			ModelComponent model;
			model = entity.GetComp<ModelComponent>();
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(11.90351F);
			model.Adjust.RotationInDegrees = Microsoft.Xna.Framework.Vector3.Zero;
			model.OverrideColor = Microsoft.Xna.Framework.Color.Orange.ToRGB();
		}
		list.Add(entity);
		components = new IEntityComponent[] { CompFactory.Death(4), CompFactory.CollisionDamage(10), CompFactory.Trail(45, 1, 10, Microsoft.Xna.Framework.Color.Blue * .8F, Microsoft.Xna.Framework.Color.LightBlue * .8F), new BoundsComponent(), CompFactory.WorldUpdatedDirectionToVelocity(), CompFactory.PlasmaBoltBlaster(22.5F, Microsoft.Xna.Framework.Color.Blue, Microsoft.Xna.Framework.Color.LightBlue), new SphereCollisionComponent(15){Filter=bulletFilter}, CompFactory.Mass(8*massScale), CompFactory.Sound(br.vc(1083428946)) };
		{
			Entity created;
			created = new Entity(br.vc(1083429295), components);
			created.Category = CategoryEnum.bullet;
			created.type = typeEnum.pulse;
			entity = created;
		}
		list.Add(entity);
		// Count 3 with Z rotation offsets of +7, 0 and -7, so the outer shots differ by 14. The
		// middle entry is a zero Vector3.
		multiFire = new MultiWeaponFire(entity, 3){RotationOffsets=new System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3>(){new Microsoft.Xna.Framework.Vector3(0, 0, 7), new Microsoft.Xna.Framework.Vector3(), new Microsoft.Xna.Framework.Vector3(0, 0, -7)}};
		// SPEED 1200, COOLDOWN 0.19, PowerCost 7, Unlockable(22000, UnlockReqs(45)) and mass
		// 325*150 = 48750, the heaviest weapon here.
		components = new IEntityComponent[] { multiFire, new ValueComponent<float>(CompNames.SPEED, 1200), new ValueComponent<float>(CompNames.COOLDOWN, 0.19F), new PowerCost(7), new Unlockable(22000, new UnlockReqs(45)), CompFactory.InputWhileDown(multiFire), new ModelComponent(br.vc(1083430472)), CompFactory.Mass(325*massScale) };
		{
			Entity created;
			created = new Entity(br.vc(1083426209), components);
			created.Category = CategoryEnum.Weapon;
			created.type = typeEnum.pulseWeapon;
			created.Description = br.vc(1083428968);
			weapon = created;
		}
		entity = weapon;
		{
			ModelComponent model;
			model = entity.GetComp<ModelComponent>();
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(11.90351F);
			model.Adjust.RotationInDegrees = Microsoft.Xna.Framework.Vector3.Zero;
			model.OverrideColor = Microsoft.Xna.Framework.Color.LightBlue.ToRGB();
		}
		list.Add(entity);
		// Green projectile: CompFactory.World() with a FrictionComponent of coefficient .96, a
		// 30-unit sphere, bolt size 45 and damage 7.
		components = new IEntityComponent[] { CompFactory.Death(5), CompFactory.CollisionDamage(7), CompFactory.Trail(45, 1, 10, Microsoft.Xna.Framework.Color.Yellow * .8F, Microsoft.Xna.Framework.Color.ForestGreen * .8F), new BoundsComponent(), CompFactory.World(), CompFactory.PlasmaBoltBlaster(45, Microsoft.Xna.Framework.Color.DarkGreen, Microsoft.Xna.Framework.Color.Green, 2, false, true), new SphereCollisionComponent(30){Filter=bulletFilter}, CompFactory.Mass(8*massScale), CompFactory.Sound(br.vc(1083428908)), new FrictionComponent(){FrictionCoeff=.96F} };
		{
			Entity created;
			created = new Entity(br.vc(1083428927), components);
			created.Category = CategoryEnum.bullet;
			created.type = typeEnum.pulse;
			entity = created;
		}
		list.Add(entity);
		fire = new WeaponFire(entity);
		// Highest SPEED in the catalog at 1800, with COOLDOWN 0.1, PowerCost 3 and
		// Unlockable(26000, UnlockReqs(50)). Its model br.vc(1083429058) is scaled 12.21506 below.
		components = new IEntityComponent[] { fire, new ValueComponent<float>(CompNames.SPEED, 1800), new ValueComponent<float>(CompNames.COOLDOWN, 0.1F), new PowerCost(3), new Unlockable(26000, new UnlockReqs(50)), CompFactory.InputWhileDown(fire), new ModelComponent(br.vc(1083429058)), CompFactory.Mass(250*massScale) };
		{
			Entity created;
			created = new Entity(br.vc(1083426609), components);
			created.Category = CategoryEnum.Weapon;
			created.type = typeEnum.pulseWeapon;
			created.Description = br.vc(1083429091);
			weapon = created;
		}
		entity = weapon;
		{
			ModelComponent model;
			model = entity.GetComp<ModelComponent>();
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(12.21506F);
			model.Adjust.RotationInDegrees = new Microsoft.Xna.Framework.Vector3(0, 0, 0);
			model.OverrideColor = Microsoft.Xna.Framework.Color.Green.ToRGB();
		}
		list.Add(entity);
		// Red counterpart of the friction projectile: friction .95 instead of .96, damage 13,
		// Death(2), and bolt arguments 5, false, false.
		components = new IEntityComponent[] { CompFactory.Death(2), CompFactory.CollisionDamage(13), CompFactory.Trail(45, 1, 10, Microsoft.Xna.Framework.Color.Yellow * .8F, Microsoft.Xna.Framework.Color.IndianRed * .8F), new BoundsComponent(), CompFactory.World(), CompFactory.PlasmaBoltBlaster(45, Microsoft.Xna.Framework.Color.Red, Microsoft.Xna.Framework.Color.Orange, 5, false, false), new SphereCollisionComponent(30){Filter=bulletFilter}, CompFactory.Mass(8*massScale), CompFactory.Sound(br.vc(1083429039)), new FrictionComponent(){FrictionCoeff=.95F} };
		{
			Entity created;
			created = new Entity(br.vc(1083429054), components);
			created.Category = CategoryEnum.bullet;
			created.type = typeEnum.pulse;
			entity = created;
		}
		list.Add(entity);
		fire = new WeaponFire(entity);
		// SPEED 1600, COOLDOWN 0.1, PowerCost 4 and Unlockable(55000, UnlockReqs(65)); 55000 is
		// the largest first Unlockable argument here.
		components = new IEntityComponent[] { fire, new ValueComponent<float>(CompNames.SPEED, 1600), new ValueComponent<float>(CompNames.COOLDOWN, 0.1F), new PowerCost(4), new Unlockable(55000, new UnlockReqs(65)), CompFactory.InputWhileDown(fire), new ModelComponent(br.vc(1083430472)), CompFactory.Mass(250*massScale) };
		{
			Entity created;
			created = new Entity(br.vc(1083436876), components);
			created.Category = CategoryEnum.Weapon;
			created.type = typeEnum.pulseWeapon;
			created.Description = br.vc(1083436915);
			weapon = created;
		}
		entity = weapon;
		{
			ModelComponent model;
			model = entity.GetComp<ModelComponent>();
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(11.90351F);
			model.Adjust.RotationInDegrees = Microsoft.Xna.Framework.Vector3.Zero;
			model.OverrideColor = Microsoft.Xna.Framework.Color.DarkRed.ToRGB();
		}
		list.Add(entity);
		// Projectile for the seven-shot spread: damage 5, Death(2), and bolt size 22.5 with
		// arguments 1, false, true.
		components = new IEntityComponent[] { CompFactory.Death(2), CompFactory.CollisionDamage(5), CompFactory.Trail(45, 1, 10, Microsoft.Xna.Framework.Color.Purple * .8F, Microsoft.Xna.Framework.Color.MediumPurple * .8F), new BoundsComponent(), CompFactory.World(), CompFactory.PlasmaBoltBlaster(22.5F, Microsoft.Xna.Framework.Color.Purple, Microsoft.Xna.Framework.Color.DarkGray, 1, false, true), new SphereCollisionComponent(15){Filter=bulletFilter}, CompFactory.Mass(8*massScale), CompFactory.Sound(br.vc(1083436857)) };
		{
			Entity created;
			created = new Entity(br.vc(1083436809), components);
			created.Category = CategoryEnum.bullet;
			created.type = typeEnum.pulse;
			entity = created;
		}
		list.Add(entity);
		// Count 7 with two matching lists of seven. Shot i (0 to 6) is offset by Y = 30 - 10*i and
		// rotated about Z by 9 - 3*i. So shot 0 sits at (0,30,0) turned 9, shot 3 has no offset or
		// rotation, and shot 6 sits at (0,-30,0) turned -9.
		multiFire = new MultiWeaponFire(entity, 7){PositionOffsets=new System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3>(){new Microsoft.Xna.Framework.Vector3(0, 30, 0), new Microsoft.Xna.Framework.Vector3(0, 20, 0), new Microsoft.Xna.Framework.Vector3(0, 10, 0), new Microsoft.Xna.Framework.Vector3(0, 0, 0), new Microsoft.Xna.Framework.Vector3(0, -10, 0), new Microsoft.Xna.Framework.Vector3(0, -20, 0), new Microsoft.Xna.Framework.Vector3(0, -30, 0)}, RotationOffsets=new System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3>(){new Microsoft.Xna.Framework.Vector3(0, 0, 9), new Microsoft.Xna.Framework.Vector3(0, 0, 6), new Microsoft.Xna.Framework.Vector3(0, 0, 3), new Microsoft.Xna.Framework.Vector3(), new Microsoft.Xna.Framework.Vector3(0, 0, -3), new Microsoft.Xna.Framework.Vector3(0, 0, -6), new Microsoft.Xna.Framework.Vector3(0, 0, -9)}};
		// SPEED 1200, COOLDOWN 0.1 and the lowest PowerCost in the catalog, 2, with
		// Unlockable(50000, UnlockReqs(60)).
		components = new IEntityComponent[] { multiFire, new ValueComponent<float>(CompNames.SPEED, 1200), new ValueComponent<float>(CompNames.COOLDOWN, 0.1F), new PowerCost(2), new Unlockable(50000, new UnlockReqs(60)), CompFactory.InputWhileDown(multiFire), new ModelComponent(br.vc(1083430472)), CompFactory.Mass(250*massScale) };
		{
			Entity created;
			created = new Entity(br.vc(1083437013), components);
			created.Category = CategoryEnum.Weapon;
			created.type = typeEnum.pulseWeapon;
			created.Description = br.vc(1083436996);
			weapon = created;
		}
		entity = weapon;
		{
			ModelComponent model;
			model = entity.GetComp<ModelComponent>();
			model.Adjust.Scale = new Microsoft.Xna.Framework.Vector3(11.90351F);
			model.Adjust.RotationInDegrees = Microsoft.Xna.Framework.Vector3.Zero;
			// Like the other launchers on this shared model from the three-speed weapon onward, it
			// sets its own OverrideColor, OrangeRed here.
			model.OverrideColor = Microsoft.Xna.Framework.Color.OrangeRed.ToRGB();
		}
		list.Add(entity);
		// Returns the list argument itself rather than a new list.
		return list;
	}
}
