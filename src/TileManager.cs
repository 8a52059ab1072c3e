/*
 * Holds a campaign map of numbered tiles, each owned by a side, and picks the edges along which
 * GameSide can move from its own tiles into tiles it doesn't own. Tiles 0 to 19 are expected to be
 * added with AddTile, then positioned by SetupTilePositions, then linked by SetupAdjacentTiles.
 * Each Node built there reads both tiles' positions from MapTiles for its rotation, so a missing
 * tile throws and an unpositioned one gives a rotation of zero. PathFrom then finds the chosen
 * edge into a given tile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TileManager
{
    /// <summary>
    /// Spacing for the rows-of-five layout, read from the screen size once when the class is first
    /// used, so later resolution changes don't alter it.
    /// </summary>
    protected static Vector2 m_vMapTileDist = new Vector2( Screen.width / 3.2f, Screen.height / 2.2f );

    public Dictionary<int, Tile> MapTiles
    {
        get;
        set;
    }

    public List<Node> AdjacentTiles
    {
        get;
        set;
    }

    public TileManager( ESide eSide )
    {
        GameSide = eSide;
        MapTiles = new Dictionary<int, Tile>();
        AdjacentTiles = new List<Node>();
    }

    public ESide GameSide
    {
        get;
        set;
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if tileNum is already present, so each tile number
    /// can be added only once.
    /// </summary>
    public void AddTile( int tileNum, ESide tileSide )
    {
        MapTiles.Add( tileNum, new Tile( tileNum, tileSide ) );
    }

    /// <summary>
    /// Matches on the destination, not the source: returns the first AdjacentTiles edge whose To
    /// equals nToTile, or null when none leads there. SetupAdjacentTiles uses the null result to
    /// tell whether a destination is already covered.
    /// </summary>
    public Node PathFrom( int nToTile )
    {
        foreach ( Node n in AdjacentTiles )
        {
            if ( n.To == nToTile )
            {
                return n;
            }
        }

        return null;
    }

    /// <summary>
    /// nTileNum / 5 picks the row and nTileNum % 5 the column. For tile 7 that is row 1, column 2,
    /// giving x = (width - 4*dx)/2 + 2*dx and y = 2.5*dy, with dx and dy taken from m_vMapTileDist.
    /// </summary>
    protected Vector2 GetDefaultTilePos( int nTileNum )
    {
        int nLine = nTileNum / 5;
        int nScale = nTileNum % 5;

        return new Vector2((Screen.width - 4.0f * m_vMapTileDist.x)/2 + nScale*m_vMapTileDist.x, (nLine+1.5f)*m_vMapTileDist.y);
    }

    /// <summary>
    /// Each neighbouring pair is listed once in each direction, so an edge exists whichever of the
    /// two tiles GameSide holds. Every tile from 0 to 19 must be in MapTiles before this list is
    /// built, since each Node constructor reads both end positions.
    /// </summary>
    public void SetupAdjacentTiles()
    {
        List<Node> adjacentTiles = new List<Node>()
        {
            new Node( this, 0, 1 ), // tile #0
            new Node( this, 0, 2 ),
            new Node( this, 0, 3 ),

            new Node( this, 1, 0 ), // tile #1
            new Node( this, 1, 3 ),
            new Node( this, 1, 4 ),

            new Node( this, 2, 0 ), // tile #2
            new Node( this, 2, 3 ),
            new Node( this, 2, 5 ),

            new Node( this, 3, 0 ), // tile #3
            new Node( this, 3, 1 ),
            new Node( this, 3, 2 ),
            new Node( this, 3, 4 ),
            new Node( this, 3, 5 ),
            new Node( this, 3, 6 ),

            new Node( this, 4, 1 ), // tile #4
            new Node( this, 4, 3 ),
            new Node( this, 4, 6 ),
            new Node( this, 4, 8 ),

            new Node( this, 5, 2 ), // tile #5
            new Node( this, 5, 3 ),
            new Node( this, 5, 6 ),
            new Node( this, 5, 7 ),

            new Node( this, 6, 3 ), // tile #6
            new Node( this, 6, 4 ),
            new Node( this, 6, 5 ),
            new Node( this, 6, 7 ),
            new Node( this, 6, 8 ),

            new Node( this, 7, 5 ), // tile #7
            new Node( this, 7, 6 ),
            new Node( this, 7, 8 ),
            new Node( this, 7, 10 ),
            new Node( this, 7, 11 ),

            new Node( this, 8, 4 ), // tile #8
            new Node( this, 8, 6 ),
            new Node( this, 8, 7 ),
            new Node( this, 8, 9 ),
            new Node( this, 8, 10 ),

            new Node( this, 9, 8 ), // tile #9
            new Node( this, 9, 10 ),
            new Node( this, 9, 12 ),

            new Node( this, 10, 7 ), // tile #10
            new Node( this, 10, 8 ),
            new Node( this, 10, 9 ),
            new Node( this, 10, 11 ),
            new Node( this, 10, 12 ),

            new Node( this, 11, 7 ), // tile #11
            new Node( this, 11, 10 ),
            new Node( this, 11, 12 ),
            new Node( this, 11, 13 ),

            new Node( this, 12, 9 ), // tile #12
            new Node( this, 12, 10 ),
            new Node( this, 12, 11 ),
            new Node( this, 12, 13 ),
            new Node( this, 12, 14 ),

            new Node( this, 13, 11 ), // tile #13
            new Node( this, 13, 12 ),
            new Node( this, 13, 14 ),
            new Node( this, 13, 15 ),

            new Node( this, 14, 12 ), // tile #14
            new Node( this, 14, 13 ),
            new Node( this, 14, 15 ),
            new Node( this, 14, 16 ),
            new Node( this, 14, 17 ),

            new Node( this, 15, 13 ), // tile #15
            new Node( this, 15, 14 ),
            new Node( this, 15, 16 ),
            new Node( this, 15, 18 ),

            new Node( this, 16, 14 ), // tile #16
            new Node( this, 16, 15 ),
            new Node( this, 16, 17 ),
            new Node( this, 16, 18 ),
            new Node( this, 16, 19 ),

            new Node( this, 17, 14 ), // tile #17
            new Node( this, 17, 16 ),
            new Node( this, 17, 19 ),

            new Node( this, 18, 15 ), // tile #18
            new Node( this, 18, 16 ),
            new Node( this, 18, 19 ),

            new Node( this, 19, 16 ), // tile #19
            new Node( this, 19, 17 ),
            new Node( this, 19, 18 ),
        };

        // The loop adds an edge only when it leaves a GameSide tile for a tile of another side and
        // PathFrom finds no edge to its destination; otherwise the new edge can only replace the
        // stored one. AdjacentTiles isn't cleared first, so edges from earlier calls stay unless
        // replaced.
        foreach ( Node node in adjacentTiles )
        {
            if ( MapTiles[node.From].Side == GameSide && MapTiles[node.To].Side != GameSide )
            {
                // With an edge already stored for this destination, the stored edge is swapped for
                // the new one only when IsPos1CloserToTargetPos returns false for the stored
                // source position, the new source position and the destination position. For
                // example, if GameSide holds tiles 0 and 3 but not 1, edge 0 to 1 comes first and
                // is stored, then 3 to 1 is tested against it.
                if ( PathFrom( node.To ) == null )
                {
                    AdjacentTiles.Add( node );
                }
                else if ( !Global.Math.IsPos1CloserToTargetPos( MapTiles[PathFrom( node.To ).From].Position, MapTiles[node.From].Position, MapTiles[node.To].Position ) )
                {
                    AdjacentTiles.Remove( PathFrom( node.To ) );
                    AdjacentTiles.Add( node );
                }
            }
        }
    }

    public void SetupTilePositions()
    {
        float fScale = Global.Consts.CampaignMaps.Tile.ScaleNormal;

        foreach ( KeyValuePair<int, Tile> entry in MapTiles )
        {
            entry.Value.Position = new Vector2( Screen.width/2f, Screen.height/2f );
        }

		// MapTiles[n] is a dictionary read here, so each of tiles 0 to 19 must already exist or a
		// KeyNotFoundException is thrown. Any other tile keeps the screen centre set just above.
		MapTiles[0].Position = new Vector2( 157.5f, 355.0f );
		MapTiles[1].Position = new Vector2( 235.5f, 198.5f );
		MapTiles[2].Position = new Vector2( 202.5f, 514.0f );
		MapTiles[3].Position = new Vector2( 374.0f, 346.0f );
		MapTiles[4].Position = new Vector2( 561.0f, 199.0f );
		MapTiles[5].Position = new Vector2( 471.0f, 499.5f );
		MapTiles[6].Position = new Vector2( 642.0f, 362.5f );
		MapTiles[7].Position = new Vector2( 830.5f, 480.0f );
		MapTiles[8].Position = new Vector2( 860.5f, 253.5f );
		MapTiles[9].Position = new Vector2( 1162.5f, 212.5f );
		MapTiles[10].Position = new Vector2( 1110f, 379.5f );
		MapTiles[11].Position = new Vector2( 1192f, 513f );
		MapTiles[12].Position = new Vector2( 1390f, 293f );
		MapTiles[13].Position = new Vector2( 1489.5f, 496f );
		MapTiles[14].Position = new Vector2( 1658f, 270.5f );
		MapTiles[15].Position = new Vector2( 1687.5f, 460f );
		MapTiles[16].Position = new Vector2( 1810.5f, 328f );
		MapTiles[17].Position = new Vector2( 2016.5f, 195f );
		MapTiles[18].Position = new Vector2( 2002.5f, 508.5f );
		MapTiles[19].Position = new Vector2( 2082f, 366.5f );

        // Each axis is multiplied by the stage factor and ScaleNormal. With FixX and FixY of 0.5
        // and a scale of 1, tile 0 moves from (157.5, 355) to (78.75, 177.5).
        foreach ( KeyValuePair<int, Tile> entry in MapTiles )
        {
            entry.Value.Position = new Vector2( entry.Value.Position.x * Stage.FixX * fScale, entry.Value.Position.y * Stage.FixY * fScale );
        }
	}

    public class Tile
    {
        public Tile( int nTileNum, ESide eTileSide )
        {
            Number = nTileNum;
            Side = eTileSide;
        }

        public bool Selected
        {
            get;
            set;
        }

        public int Number
        {
            get;
            set;
        }

        public ESide Side
        {
            get;
            set;
        }

        public Vector2 Position
        {
            get;
            set;
        }
    }

    public class Node
    {
        private TileManager tileManager;

        public Node( TileManager tileManager, int nFrom, int nTo )
        {
            this.tileManager = tileManager;

            From = nFrom;
            To = nTo;

            Vector2 vPath = tileManager.MapTiles[To].Position - tileManager.MapTiles[From].Position;
            // Atan2 gives the angle in radians of the vector from source to destination, between
            // minus pi and pi: a destination straight along +x gives 0, straight along +y gives
            // pi/2, and two zero positions give 0.
            Rotation = Mathf.Atan2( vPath.y, vPath.x );
        }

        /// <summary>
        /// Takes the rotation as given, so unlike the other constructor it reads neither tile from
        /// MapTiles.
        /// </summary>
        public Node( TileManager tileManager, int nFrom, int nTo, float fRotation )
        {
            this.tileManager = tileManager;

            From = nFrom;
            To = nTo;
            Rotation = fRotation;
        }

        public int From
        {
            get;
            set;
        }

        public int To
        {
            get;
            set;
        }

        public float Rotation
        {
            get;
            set;
        }
    }
}
