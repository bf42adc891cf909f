using System;
using DPSF;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using System.Collections.Generic;

namespace DPSF.ParticleSystems
{
	public struct NebulaPart
	{
		public Color StartMinColor;
		public Color StartMaxColor;
		public Color EndMinColor;
		public Color EndMaxColor;

		public BoundingSphere Area;

		/// <summary>
		/// Base distance from sphere center.
		/// </summary>
		public Vector3 Stretch;

		public float MinLife;
		public float MaxLife;

		/// <param name="offset">Offset from emitter.</param>
		/// <param name="maxStretch">Base distance from center.</param>
		public NebulaPart(Vector3 offset, float size, Vector3 maxStretch, float minLife, float maxLife,
		Color startMinColor, Color startMaxColor, Color endMinColor, Color endMaxColor)
		{
			Area = new BoundingSphere(offset, size);
			//Same vector used for X, Y and Z will produce disc-shaped offset from center.
			//Z is usualy enough, but setting stretch in all directions with different
			//lenght seemed more usefull.
			Stretch = maxStretch;
			MinLife = minLife;
			MaxLife = maxLife;

			StartMinColor = startMinColor;
			StartMaxColor = startMaxColor;

			EndMinColor = endMinColor;
			EndMaxColor = endMaxColor;
		}

		//This where magic happends
		public void InitParticle(DefaultSprite3DBillboardTextureCoordinatesParticle p)
		{
			//	So base particle position will be on different distance from            
			//  emitter's center, and will be stretched disc-shaped to
			//  it's max stretch distance and it's always in same, static direction
			p.Position = Area.Center + Rand.PointInsideSphere(Area.Radius) + Rand.Float3(Stretch);
			p.StartColor = Rand.Color(StartMinColor, StartMaxColor);
			p.EndColor = Rand.Color(EndMinColor, EndMaxColor);
			p.Lifetime = Rand.Float(MinLife, MaxLife);
		}
	}

	[Serializable]
	sealed partial class NebulaPS : DefaultSprite3DBillboardTextureCoordinatesParticleSystem
	{
		Rectangle[] texCoords;

		public List<NebulaPart> Parts = new List<NebulaPart>();

		public NebulaPS(Game game) : base(game)
		{
			// The only default part; InitParticle needs at least one entry in Parts to pick from.
			Parts.Add(new NebulaPart(Vector3.Zero, 100, new Vector3(22, 10, 15), 1f, 15f,
			Color.Blue, Color.Cyan, Color.Cyan, Color.Blue));
		}

		void SetUpCoordinates()
		{
			texCoords = new Rectangle[4];
			for (int i = 0; i < texCoords.Length; i++)
				texCoords[i] = new Rectangle(i * 1024, 0, 1024, 1024);
		}

		protected override void AfterInitialize()
		{
		}

		protected override void AfterDestroy()
		{
		}

		protected override void AfterUpdate(float elapsedTimeInSeconds)
		{
		}

		protected override void AfterDraw()
		{
		}

		//Auto or manual initializes this particle system.
		public override void AutoInitialize(GraphicsDevice graphicsDevice, ContentManager contentManager,
			SpriteBatch spriteBatch)
		{
			//Initialize our particle system
			InitializeSpriteParticleSystem(graphicsDevice, contentManager, 1000, 20000, "Sprites/BkgndPS/Nebula1_4x");

			SetUpCoordinates();

			RenderProperties.BlendState = BlendState.Additive;

			Name = "NebulaPS";

			LoadLogoEvents();
		}

		/// <summary>
		/// Nebula clouds drift slowly, turn, change size and colour and fade.
		/// </summary>
		public void LoadLogoEvents()
		{
			this.ParticleInitializationFunction = InitParticle;
			this.ParticleEvents.RemoveAllEvents();
			this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);
			this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
			this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
			this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
			this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);
		}

		/// <summary>
		/// Initializes a single particle;
		/// Marked public so it can be serialized through ToConfig().
		/// </summary>
		public void InitParticle(DefaultSprite3DBillboardTextureCoordinatesParticle p)
		{
			NebulaPart part = Parts[Rand.Index(Parts)];

			// Set on every spawn, so any rate set from outside is overwritten by the first
			// particle.
			Emitter.ParticlesPerSecond = 100;
			part.InitParticle(p);
			p.Position += this.Emitter.PositionData.Position;

			// With the default radius of 100, particles start at 40 to 200 and end at 10 to 100.
			p.StartSize = Rand.Float(part.Area.Radius * 0.4f, part.Area.Radius * 2);
			p.EndSize = Rand.Float(part.Area.Radius * 0.1f, part.Area.Radius * 1f);

			// The direction is random, scaled up to a tenth of the radius: at most 10 for the
			// default part.
			p.Velocity = Vector3.Normalize(Rand.Float3(-1, 1)) * Rand.Float(part.Area.Radius * 0.1f);
			p.Rotation = Rand.Angle();
			p.RotationalVelocity = Rand.Angle(-0.1f, 0.1f);

			p.Visible = true;

			var tc = texCoords[Rand.Index(texCoords)];
			p.SetTextureCoordinates(tc);
		}
	}
}
