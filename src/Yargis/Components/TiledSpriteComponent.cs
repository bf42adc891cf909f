using System;
using System.ComponentModel;
using System.Linq;

using Microsoft.Xna.Framework;

using XEL;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework.Graphics;


namespace Yargis.Components
{
	[ComponentDescriptor(
		ComponentCategory = ComponentCategory.Graphics,
		FriendlyName = "Tiled Sprite",
		Description="Renders a 2D image onto a tiled flat surface in 3D space via textured quad.")]
	public class TiledSpriteComponent : SpriteComponent
	{
		/// <summary>
		/// The world at which we most recently tiled the sprite.
		/// </summary>
		[IgnoreDataMember]
		Info3D tiledWorld;
		[IgnoreDataMember]
		bool dirtyTiles = true;
		[IgnoreDataMember]
		float tiledWidth = 0;
		[IgnoreDataMember]
		float tiledHeight = 0;

		/// <summary>
		/// The objects that are being drawn/adjusted/etc. when in tiled mode.
		/// </summary>
		Info3D[][] subPieces;

		public TiledSpriteComponent()
		{ }

		public TiledSpriteComponent(TiledSpriteComponent old)
			: this(old, false)
		{ }

		public TiledSpriteComponent(TiledSpriteComponent old, bool shallow)
			: base(old, shallow)
		{
			TiledHeight = old.TiledHeight;
			TiledWidth = old.TiledWidth;
			TileToCoverLevel = old.TileToCoverLevel;
		}

		/// <summary>
		/// Scaling width.
		/// </summary>
		[Category("Size")]
		public float TiledWidth
		{
			get { return tiledWidth; }
			set
			{
				tiledWidth = value;
				dirtyTiles = true;
			}
		}

		/// <summary>
		/// Scaling height.
		/// </summary>
		[Category("Size")]
		public float TiledHeight
		{
			get { return tiledHeight; }
			set
			{
				tiledHeight = value;
				dirtyTiles = true;
			}
		}

		/// <summary>
		/// If true, the component syncs its height and width (which will be overwritted!) with the current level's
		/// border width/height.
		/// </summary>
		[Category("Size")]
		public bool TileToCoverLevel
		{
			get { return tileToCoverLevel; }
			set
			{
				tileToCoverLevel = value;
				dirtyTiles = true;
			}
		}
		[IgnoreDataMember]
		bool tileToCoverLevel = true;

		/// <summary>
		/// Deep copies the component.
		/// </summary>
		/// <returns>The new sprite.</returns>
		public override IEntityComponent Copy()
		{
			return new TiledSpriteComponent(this);
		}

		/// <summary>
		/// Figures out how many tiles to repeat the texture for.
		/// </summary>
		/// <param name="objectWorld">World of the owning object.</param>
		/// <param name="neededSize">Size needed to cover in world units.</param>
		public void UpdateTiles(Info3D objectWorld, Vector2 neededSize)
		{
			//we always want an odd number of ceilings
			var tileSize = GetTileSize(objectWorld);
			// A zero tile size gives infinity and a NaN or huge int here, which is why negative
			// counts are clamped below.
			int tilesWidth = (int)Math.Ceiling(neededSize.X / tileSize.X);
			int tilesHeight = (int)Math.Ceiling(neededSize.Y / tileSize.Y);
			// Counts are forced odd so that, after centering, one tile sits exactly on the middle.
			// For example 4x3 tiles become 5x3.
			if (tilesWidth % 2 == 0)
			{
				tilesWidth++;
			}
			if (tilesHeight % 2 == 0)
			{
				tilesHeight++;
			}

			//now find the world matrices of the pieces AFTER determining the new size.
			Vector2 finalCoverSize = new Vector2(
				tilesWidth * tileSize.X, 
				tilesHeight * tileSize.Y);

			//step 1: middle
			Vector3 middle = (finalCoverSize / 2f).ToVector3();

			//step 2: orientations
			Quaternion betweenFlippedH = new Vector3(0, MathHelper.ToRadians(180), 0).ToQuaternion();
			Quaternion betweenFlippedV = new Vector3(MathHelper.ToRadians(180), 0, 0).ToQuaternion();

			//step 3: world creation
			if (tilesWidth < 0 || tilesHeight < 0)
			{
				tilesWidth = tilesHeight = 0;
			}

			//allocate arrays if needed
			if (subPieces == null || subPieces.Length != tilesWidth)
			{
				// Arrays are reused when the tile counts are unchanged, so redrawing the same
				// layout allocates nothing.
				subPieces = new Info3D[tilesWidth][];
			}
			for(int i=0; i<tilesWidth; i++)
			{
				if (subPieces[i] == null || subPieces[i].Length != tilesHeight)
				{
					subPieces[i] = new Info3D[tilesHeight];
				}
				for(int j=0; j<tilesHeight; j++)
				{
					//location of current piece
					Vector3 loc = new Vector3(i * tileSize.X + tileSize.X/2f, j * tileSize.Y + tileSize.Y/2f, 0) - middle;

					//orientation
					Quaternion ori = Quaternion.Identity;
					//alternate between x-flipped 180 if odd
					if (i % 2 == 0)
					{
						// Every other tile is mirrored so that neighboring edges meet the same
						// texels and seams do not show.
						ori *= betweenFlippedH;
					}
					//alternate between y-flipped 180 if odd
					if (j % 2 == 0)
					{
						ori *= betweenFlippedV;
					}

					//make the world
					Info3D newWorld = new Info3D(loc, ori);
					subPieces[i][j] = newWorld;
				}
			}
		}

		/// <summary>
		/// Figures out how much space the texture could cover per tile, factoring in its size on the level.
		/// </summary>
		/// <param name="objectWorld">World of the object.</param>
		/// <returns>Size covered (width/height, x/y axis).)</returns>
		public Vector2 GetTileSize(Info3D objectWorld)
		{
			//x,y = width,height
			return GetWorld(objectWorld).Scale.ToVector2() * 2; //x2 because we need to be double quad, not just size
		}

		/// <summary>
		/// True if the provided tile should be culled from drawing for being unseen.
		/// </summary>
		/// <param name="objectWorld">The base coordinate system of the entity.</param>
		/// <param name="tile">World of the tile.</param>
		/// <returns>True if the tile should not be rendered.</returns>
		protected bool ShouldCullTileFromDrawing(Info3D objectWorld, Info3D tile)
		{
			//projected 3d to 2d
			Vector3 p3 = tile.location;

			//safety check if something went wrong
			var tileSize = GetTileSize(objectWorld);
			var maxSide = Math.Max(tileSize.X, tileSize.Y);
			if (maxSide <=0)
			{
				// A zero or negative size cannot be seen, so the tile is culled.
				return true;
			}

			//hit test the camera's frustum
			if (!Global.Camera.Frustum.Intersects(new BoundingSphere(p3, maxSide)))
			{
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Renders the textured quad to the display.
		/// </summary>
		/// <param name="w">The view object coordinate location at time of drawing.</param>
		/// <param name="v">The view.</param>
		/// <param name="p">The projection.</param>
		public override void Draw(Info3D w, Matrix v, Matrix p)
		{
			// A size still at -1 means no texture has been loaded yet, so nothing is drawn.
			if (Width == -1 || Height == -1)
			{
				return;
			}

			//if needed, recalculate the dimensions of the object
			if (dirtyTiles || tiledWorld != DrawingWorld)
			{
				//update sizes
				if (TileToCoverLevel && Global.Session != null && Global.Session.Level != null)
				{
					// Level borders look like half-extents, so doubling them gives the full width
					// and height to cover.
					TiledWidth = Global.Session.Level.Borders.Width * 2;
					TiledHeight = Global.Session.Level.Borders.Height * 2;
				}

				//figure out tiles to cover new size
				UpdateTiles(DrawingWorld, new Vector2(TiledWidth, TiledHeight));

				//no longer dirty
				dirtyTiles = false;
				tiledWorld = DrawingWorld;
			}


			//draw everything
			int i, j;
			bool Drawn = false;
			bool DidTry=false;
			for (i=0; i<subPieces.Length; i++)
			{
				DidTry = false;
				bool lastTryWorked = false;
				for (j = 0; j < subPieces[i].Length; j++)
				{
					if (Yargis.Global.Settings.GraphicsPerformCulling && ShouldCullTileFromDrawing(DrawingWorld, DrawingWorld + subPieces[i][j]) == true)
					{
						Yargis.DrawCounts.CullCount++;
						//so optimized convenent culling
						if (lastTryWorked)
						{
						break;
					}
						else
						{
							continue;
						}
					}
					else
					{
						lastTryWorked = true;
					}
					DidTry = true;
					Drawn = true;
					base.Draw(w + subPieces[i][j], v,p);
				}
				// A column with no visible tile after earlier columns drew ends the loop, assuming
				// the visible columns are contiguous too.
				if (Drawn && !DidTry)
				{
					break;
				}
			}
		}
	}
}
