/*
 * Builds a random maze on a grid sized from a Borders rectangle and turns its interior walls into
 * wall entities. The constructor fills a [y, x] grid of fully walled cells, each marked with which
 * sides lie on the grid's outer edge. GenerateMaze must run before GetLines or the Create methods;
 * otherwise every interior edge comes out as a wall. GetLines emits wall segments in grid units,
 * ConvertX and ConvertY map them to world units centered on zero, and the Create methods shift
 * them by center and clone one wall entity per segment.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Yargis.Components;
using XEL;
using Melnovia.Components;

namespace Yargis
{
	public class MazeGenerator
	{
		/// <summary>
		/// Indexes into each cell's four-element walls and borders arrays; up points toward row 0,
		/// which ConvertY places at the top in world space.
		/// </summary>
		public const int up = 0;
		public const int down = 1;
		public const int left = 2;
		public const int right = 3;
		
        /// <summary>
        /// walls[d] stays 1 while the side in direction d is closed; borders[d] is 1 when that side
        /// is on the grid's outer edge, so neighbor lookups do not step off the array.
        /// </summary>
        public class MazeCell
		{
			public int x;
			public int y;
			public int[] backTrack = new int[4];
			public int[] solution = new int[4];
			public int[] walls = new int[4];
			public int[] borders = new int[4];
			
            public MazeCell( int _x, int _y, int width, int height )
			{
				x = _x;
				y = _y;
				
				for( int i = 0; i < 4; i++ )
				{
					walls[i] = 1;
					borders[i] = 0;
					backTrack[i] = 0;
					solution[i] = 0;
				}
				
				// A cell in a 1-wide grid gets both the left and right borders.
				CreateRectangularBorders( width, height );
			}
			
			public void CreateRectangularBorders( int width, int height )
			{
				if( x == 0 )
				{
					borders[ left ] = 1;
				}
				if( x == width - 1 )
				{
					borders[ right ] = 1;
				}
				if( y == 0 )
				{
					borders[ up ] = 1;
				}
				if( y == height - 1 )
				{
					borders[ down ] = 1;
				}
			}
			
			/// <summary>
			/// A cell with all four walls has not been carved into yet, so GenerateMaze uses this
			/// as its unvisited test instead of a separate flag.
			/// </summary>
			public bool HasAllWalls()
			{
				if( walls[0] == 1 && walls[1] == 1 && walls[2] == 1 && walls[3] == 1 )
				{
					return true;
				}
				return false;
			}
			
			/// <summary>
			/// Opens the shared side in both cells. The two cells should differ in one coordinate
			/// only; for example, cell1 at (3,2) and cell2 at (3,1) clears cell1's up wall and
			/// cell2's down wall.
			/// </summary>
			public static void RemoveWallsBetween( MazeCell cell1, MazeCell cell2 )
			{
				if( cell1.x < cell2.x )
				{
					cell1.walls[ right ] = 0;
					cell2.walls[ left ] = 0;
				}
				if( cell1.x > cell2.x )
				{
					cell1.walls[ left ] = 0;
					cell2.walls[ right ] = 0;
				}
				
				if( cell1.y > cell2.y )
				{
					cell1.walls[ up ] = 0;
					cell2.walls[ down ] = 0;
				}
				if( cell1.y < cell2.y )
				{
					cell1.walls[ down ] = 0;
					cell2.walls[ up ] = 0;
				}
			}
		}
		
		public MazeCell[,] maze;
		public Borders gameBorders;
		public Vector2 center;
        public int width = 20;
        public int height = 15;
        public int cellSize = 200;

        public MazeGenerator(Borders borders, int size) : this(borders, size, Vector2.Zero) { }
        public MazeGenerator( Borders borders, int size, Vector2 start )
		{
			gameBorders = borders;
            this.cellSize = size;
            this.center = start;
			
			// Integer division truncates: a span of 4100 with cellSize 500 gives 8 cells, and a
			// cellSize of 0 throws DivideByZeroException.
			height = Math.Abs( gameBorders.top - gameBorders.bottom );
			height = height / cellSize;
			
			width = Math.Abs( gameBorders.left - gameBorders.right );
			width = width / cellSize;
			
			maze = new MazeCell[height,width];
			
			for( int y = 0; y < height; y++ )
			{
				for( int x = 0; x < width; x++ )
				{
					maze[y,x] = new MazeCell( x, y, width, height );
				}
			}
		}
		
        /// <summary>
        /// Depth-first backtracking: it carves into a random neighbor that is still walled and
        /// pushes the current cell, or pops back when no such neighbor remains, until every cell
        /// has been entered. The random start cell counts as already visited.
        /// </summary>
        public void GenerateMaze()
        {
            MazeCell currentCell;
            Stack<MazeCell> stack = new Stack<MazeCell>();
            int totalCells;
            List<MazeCell> neighbors;
            MazeCell chosenCell;

            totalCells = width * height;
            int visitedCells = 1;

            // A grid with zero rows or columns throws here, because Next(0) returns 0.
            currentCell = maze[LevelGenerator.LevelGeneratorRandom.Next(height), LevelGenerator.LevelGeneratorRandom.Next(width)];

            while (visitedCells < totalCells)
            {
                neighbors = GetNeighborsWithAllWalls(currentCell);
                if (neighbors.Count > 0)
                {
                    chosenCell = neighbors[LevelGenerator.LevelGeneratorRandom.Next(neighbors.Count)];

                    MazeCell.RemoveWallsBetween(currentCell, chosenCell);

                    stack.Push(currentCell);

                    currentCell = chosenCell;
                    visitedCells++;
                    continue;
                }
                else if (stack.Count > 0)
                {
                    currentCell = stack.Pop();
                }
            }
        }
		
		/// <summary>
		/// The borders flags keep the indexes in range; for example, a cell at x = 0 has
		/// borders[left] set, so x - 1 is never read.
		/// </summary>
		public List<MazeCell> GetNeighbors( MazeCell cell )
		{
			List<MazeCell> neighbors = new List<MazeCell>();
			
			if( cell.borders[left] == 0 )
			{
				neighbors.Add( maze[ cell.y, cell.x - 1 ] );
			}
			if( cell.borders[up] == 0 )
			{
				neighbors.Add( maze[ cell.y - 1, cell.x ] );
			}
			if( cell.borders[right] == 0 )
			{
				neighbors.Add( maze[ cell.y, cell.x + 1 ] );
			}
			if( cell.borders[down] == 0 )
			{
				neighbors.Add( maze[ cell.y + 1, cell.x ] );
			}
			
			return neighbors;
		}
		
		public List<MazeCell> GetNeighborsWithAllWalls( MazeCell cell )
		{
			List<MazeCell> neighbors = GetNeighbors( cell );
			
			// Walks backwards so that RemoveAt does not shift an unchecked item into an index the
			// loop has already passed.
			for( int i = neighbors.Count - 1; i > -1; i-- )
			{
				if( !neighbors[i].HasAllWalls() )
				{
					neighbors.RemoveAt( i );
				}
			}
			
			return neighbors;
		}
		
		/// <summary>
		/// Point (j, i) is the grid corner at column j, row i. Both passes start at 1, so the outer
		/// boundary is never emitted.
		/// </summary>
		public List<Line> GetLines()
		{
			List<Line> lines = new List<Line>();
			
			Vector2 startPos = new Vector2( float.NaN );
			Vector2 endPos = new Vector2( float.NaN );
			
			int i, j;
			for( i = 1; i < height; i++ )
			{
				for( j = 0; j < width;  j++ )
				{
					// A closed up wall of cell (row i, column j) becomes the segment (j, i)-(j+1,
					// i). Start and end are both set in the same iteration, so each segment covers
					// exactly one cell edge.
					if( float.IsNaN( startPos.X ) && maze[ i, j ].walls[ up ] == 1 )
					{
						startPos = new Vector2( j, i );
					}
					if( !float.IsNaN( startPos.X ) && float.IsNaN( endPos.X ) )
					{
						endPos = new Vector2( j+1, i );
					}

					if( !float.IsNaN( startPos.X ) && !float.IsNaN ( endPos.X ) )
					{
						lines.Add( new Line( startPos, endPos ) );
						startPos = new Vector2( float.NaN );
						endPos = new Vector2( float.NaN );
					}
				}
			}
		
			// Vertical pass: a closed left wall of cell (row j, column i) becomes the segment (i,
			// j)-(i, j+1).
			for( i = 1; i < width; i++ )
			{
				startPos = new Vector2( float.NaN );
				endPos = new Vector2( float.NaN );
				for( j = 0; j < height; j++ )
				{
					if( float.IsNaN( startPos.X ) && maze[ j, i ].walls[ left ] == 1 )
					{
						startPos = new Vector2( i, j );
					}
					if( !float.IsNaN( startPos.X ) && float.IsNaN( endPos.X ) )
					{
						endPos = new Vector2( i, j+1 );
					}

					if( !float.IsNaN( startPos.X ) && !float.IsNaN( endPos.X ) )
					{
						lines.Add( new Line( startPos, endPos ) );
						startPos = new Vector2( float.NaN );
						endPos = new Vector2( float.NaN );
					}
				}
			}
			
			return lines;
		}
		
		/// <summary>
		/// wallType must create a DefaultEntity that carries a WallManager, because each copy gets
		/// its endpoints through that component.
		/// </summary>
		public EntityList CreateWallsFromLines( Entity wallType )
		{
			EntityList list = new EntityList();

			List<Line> lines = GetLines();
			
			Vector3 offset = new Vector3( this.center, 0f );

			for( int i = 0; i < lines.Count; i++ )
			{
                Vector3 l1 = new Vector3(ConvertX(lines[i].start.X), ConvertY(lines[i].start.Y), 0f);
                Vector3 l2 = new Vector3(ConvertX(lines[i].end.X), ConvertY(lines[i].end.Y), 0f);

				DefaultEntity wall = (DefaultEntity)wallType.CreateInstance();
				var wm = wall.Components.Get<WallManager>( );
                wm.P1 = l1 + offset;
                wm.P2 = l2 + offset;
                wm.UpdateWorld();
                list.Add(wall);
			}

			return list;
		}

        public EntityList CreateColoredWallsFromLines( Entity wallType, HSL topLeft, HSL bottomRight )
		{
			EntityList list = new EntityList();

			List<Line> lines = GetLines();

			for( int i = 0; i < lines.Count; i++ )
			{
                Vector3 l1 = new Vector3(ConvertX(lines[i].start.X), ConvertY(lines[i].start.Y), 0f);
                Vector3 l2 = new Vector3(ConvertX(lines[i].end.X), ConvertY(lines[i].end.Y), 0f);
                Vector3 offset = new Vector3( this.center, 0f );

				DefaultEntity wall = (DefaultEntity)wallType.CreateInstance();
				var wm = wall.Components.Get<WallManager>( );
                wm.P1 = l1 + offset;
                wm.P2 = l2 + offset;
                wm.UpdateWorld();

                // Walls are tinted only when they have a "backface" Primitive3D; "colorlit" is
                // checked only in that case.
                var prim = wall.Components.Get<Primitive3D>("backface" );
                if (prim != null)
                {
                    // These are Manhattan distances from the wall's center to the top-left and
                    // bottom-right corners of gameBorders.
                    float fromTopLeft = Math.Abs(wm.Center.X - this.gameBorders.Left) + Math.Abs(wm.Center.Y - this.gameBorders.Top);
                    float fromBottomRight = Math.Abs(wm.Center.X - this.gameBorders.Right) + Math.Abs(wm.Center.Y - this.gameBorders.Bottom);
                    // A wall at the top-left corner gets amount = 1, one at the bottom-right corner
                    // gets 0, and one midway gets 0.5.
                    float amount = fromBottomRight / (fromTopLeft + fromBottomRight);
                    HSL color = HSL.Lerp(topLeft, bottomRight, amount);
                    prim.Color = color;
                    var prim2 = wall.Components.Get<Primitive3D>("colorlit");
                    if (prim2 != null)
                    {
                        // The gradient color is passed through Lighten(0.25f) and converted to an
                        // XNA Color.
                        prim2.Color = color.Lighten(0.25f).ToXNA();
                    }
                }
                list.Add(wall);
			}

			return list;
		}
		
		/// <summary>
		/// The top line has two underscores per column plus one, so a 2-wide grid gives "_____".
		/// Each row starts with '|', and each cell then adds "__" or two spaces for its down wall
		/// and '|' or a space for its right wall.
		/// </summary>
		public override string ToString()
		{
			string endResult = string.Empty;
			for( int i = 0; i < width; i++ )
			{
				endResult += "__";
			}
			endResult += "_\n";
			
			for( int i = 0; i < height; i++ )
			{
				endResult += "|";
				for( int j = 0; j < width; j++ )
				{
					if( maze[i,j].walls[down] == 1 )
					{
						endResult += "__";
					}
					else
					{
						endResult += "  ";
					}
					if( maze[i,j].walls[right] == 1 )
					{
						endResult += "|";
					}
					else
					{
						endResult += " ";
					}
				}
				endResult += "\n";
			}

			return endResult;
		}

        /// <summary>
        /// With width 8 and cellSize 500, x = 0 gives -2000 and x = 8 gives 2000.
        /// </summary>
        public float ConvertX( float x )
		{
			float newx = x * cellSize - (width / 2f) * cellSize;
			return newx;
		}
		
		/// <summary>
		/// Flips the axis: with height 6 and cellSize 500, y = 0 gives 1500 and y = 6 gives -1500.
		/// </summary>
		public float ConvertY( float y )
		{
            float newy = -y * cellSize + (height / 2f) * cellSize;
			return newy;
        }
        
    }
}
