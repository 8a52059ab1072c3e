/*
 * Turns 2D entities into textured quads and draws them in batches that share one material.
 * RenderGUI sorts the entities by depth and then by texture id. It builds view-space quads for
 * sprites, text glyphs and rectangles, and passes each one to AddQuad. AddQuad drops off-screen
 * quads, maps their local UVs into the texture's atlas rectangle, and flushes the batch whenever
 * the atlas page changes. RenderAllBatchedQuads packs the batch into one reused mesh, draws it
 * immediately, and clears the material's texture so the next quad rebinds it. Start must run
 * first, because it creates the mesh and the material.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIRenderer {
    /// <summary>
    /// Corners are given in view space: vertex1 at (-x,-y), vertex2 at (+x,-y), vertex3 at (-x,+y)
    /// and vertex4 at (+x,+y) of the source shape; the UV bounds start as texture-local values and
    /// AddQuad rewrites them in place as atlas values.
    /// </summary>
    protected class Quad {
        public Vector3 m_vertex1;
        public Vector3 m_vertex2;
        public Vector3 m_vertex3;
        public Vector3 m_vertex4;

        public float m_uMin;
        public float m_uMax;
        public float m_vMin;
        public float m_vMax;

        public Color m_colour;
    };

    /// <summary>
    /// Shared by every batch; it is rebuilt only when the quad count changes.
    /// </summary>
    protected Mesh m_mesh;
    protected Material m_material;
    /// <summary>
    /// Pending quads, all meant to be drawn with the texture currently set on m_material; 100 is
    /// only the starting capacity.
    /// </summary>
    protected List<Quad> m_allBatchedQuads = new List<Quad>( 100 );

	/// <summary>
	/// The placeholder 800x480 quad gives the mesh four vertices, so a first flush of exactly one
	/// quad reuses these arrays instead of clearing.
	/// </summary>
	public void Start() {

        m_mesh = new Mesh();

        int windowWidth = 800;
        int windowHeight = 480;

        m_mesh.vertices = new Vector3[] {new Vector3( 0, 0, 0 ), 
                                         new Vector3( 0, windowHeight, 0 ),
                                         new Vector3( windowWidth, windowHeight, 0 ),
                                         new Vector3( windowWidth, 0, 0 )};

        m_mesh.uv = new Vector2[] {new Vector2( 0, 0 ), 
                                   new Vector2( 0, 1 ),
                                   new Vector2( 1, 1 ),
                                   new Vector2( 1, 0 )};

        m_mesh.triangles = new int[] {0, 1, 2,
                                      0, 2, 3};

        m_mesh.colors = new Color[] {Color.white, Color.white, Color.white, Color.white};

		m_material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
	}

    /// <summary>
    /// Each quad takes 4 vertices and 6 indices, so 3 quads need 12 vertices and 18 indices; an
    /// empty batch returns before drawing or touching the material.
    /// </summary>
    protected void RenderAllBatchedQuads() {

        int numberOfQuads = m_allBatchedQuads.Count;

        if( numberOfQuads == 0)
            return;

        Vector3[] vertices = null;
        Vector2[] uvs = null;
        int[] indices = null;
        Color[] colours = null;

        // Create the mesh if it's not the right size.  Otherwise re-use it.
        if( m_mesh.vertices.Length != numberOfQuads * 4 ) {
            // Clearing first lets differently sized arrays be assigned without the old triangle
            // list pointing at vertices that no longer exist.
            m_mesh.Clear();

            vertices = new Vector3[numberOfQuads * 4];
            uvs = new Vector2[numberOfQuads * 4];
            indices = new int[numberOfQuads * 6];
            colours = new Color[numberOfQuads * 4];
        }
        else {
            // Stale contents do not matter here, because the loop below overwrites every slot.
            vertices = m_mesh.vertices;
            uvs = m_mesh.uv;
            indices = m_mesh.triangles;
            colours = m_mesh.colors;
        }

        // Counts quads, not triangles: the quad at position 2 fills vertices 8 to 11 and indices
        // 12 to 17.
        int indexTriangle = 0;
        foreach( Quad quadInfo in m_allBatchedQuads ) {

            vertices[indexTriangle * 4 + 0] = quadInfo.m_vertex1;
            vertices[indexTriangle * 4 + 1] = quadInfo.m_vertex2;
            vertices[indexTriangle * 4 + 2] = quadInfo.m_vertex3;
            vertices[indexTriangle * 4 + 3] = quadInfo.m_vertex4;

            // Triangle 1
            indices[indexTriangle * 6 + 0] = indexTriangle * 4 + 0;
            indices[indexTriangle * 6 + 1] = indexTriangle * 4 + 1;
            indices[indexTriangle * 6 + 2] = indexTriangle * 4 + 2;

            // Triangle 2
            indices[indexTriangle * 6 + 3] = indexTriangle * 4 + 2;
            indices[indexTriangle * 6 + 4] = indexTriangle * 4 + 1;
            indices[indexTriangle * 6 + 5] = indexTriangle * 4 + 3;

            colours[indexTriangle * 4 + 0] = quadInfo.m_colour;
            colours[indexTriangle * 4 + 1] = quadInfo.m_colour;
            colours[indexTriangle * 4 + 2] = quadInfo.m_colour;
            colours[indexTriangle * 4 + 3] = quadInfo.m_colour;

            // UV corners follow the vertex layout, with vertex1 taking (uMin,vMin) and vertex4
            // taking (uMax,vMax).
            uvs[indexTriangle * 4 + 0] = new Vector2( quadInfo.m_uMin, quadInfo.m_vMin );
            uvs[indexTriangle * 4 + 1] = new Vector2( quadInfo.m_uMax, quadInfo.m_vMin );
            uvs[indexTriangle * 4 + 2] = new Vector2( quadInfo.m_uMin, quadInfo.m_vMax );
            uvs[indexTriangle * 4 + 3] = new Vector2( quadInfo.m_uMax, quadInfo.m_vMax );

            indexTriangle++;
        }

        m_mesh.vertices = vertices;
        m_mesh.uv = uvs;
        m_mesh.triangles = indices;
        m_mesh.colors = colours;

       // Draws at once with whatever pass AddQuad last set through SetPass.
       Graphics.DrawMeshNow( m_mesh, Vector3.zero, Quaternion.identity );
        
        m_allBatchedQuads.Clear();

        // Don't set the material too often.  Only when a new texture is needed.
        m_material.mainTexture = null;
    }

    /// <summary>
    /// Tests the quad's pixel bounding box against the screen; a quad that is only partly visible
    /// is kept, while one with xMax of -1 or xMin equal to Screen.width is dropped.
    /// </summary>
    protected bool IsQuadOffScreen( Quad quad ) {

        float xMin = Mathf.Min( Mathf.Min( quad.m_vertex1.x, quad.m_vertex2.x ), Mathf.Min( quad.m_vertex3.x, quad.m_vertex4.x ) );
        float xMax = Mathf.Max( Mathf.Max( quad.m_vertex1.x, quad.m_vertex2.x ), Mathf.Max( quad.m_vertex3.x, quad.m_vertex4.x ) );
        float yMin = Mathf.Min( Mathf.Min( quad.m_vertex1.y, quad.m_vertex2.y ), Mathf.Min( quad.m_vertex3.y, quad.m_vertex4.y ) );
        float yMax = Mathf.Max( Mathf.Max( quad.m_vertex1.y, quad.m_vertex2.y ), Mathf.Max( quad.m_vertex3.y, quad.m_vertex4.y ) );

        bool offScreen = (xMax < 0) || (xMin >= Screen.width) || (yMax < 0) || (yMin >= Screen.height);

        return offScreen;
    }

    /// <summary>
    /// The order matters: pending quads are flushed before the new texture is bound, because their
    /// UVs were mapped into the old atlas page.
    /// </summary>
    protected void AddQuad( TextureManager textureAtlasManager, Texture2D texture, Quad quad ) {

        if( IsQuadOffScreen( quad ) ) {
            return;
        }

        // The lookup gives the atlas page (m_mainTexture) and the texture's sub-rectangle on it
        // (m_uvRect).
        TextureManager.TextureData textureData = textureAtlasManager.GetTextureData( texture );

        if( m_material.mainTexture != null &&
            m_material.mainTexture != textureData.m_mainTexture ) {
            RenderAllBatchedQuads();
        }

        if( m_material.mainTexture == null ) {
            m_material.mainTexture = textureData.m_mainTexture;
            m_material.color = Color.white;
            m_material.SetPass( 0 );
        }

        // Maps local UVs into the atlas rectangle; with xMin 0.5 and xMax 0.75, a local u of 0.2
        // becomes 0.5 + 0.2 * 0.25 = 0.55.
        quad.m_uMin = textureData.m_uvRect.xMin + quad.m_uMin * (textureData.m_uvRect.xMax - textureData.m_uvRect.xMin);
        quad.m_vMin = textureData.m_uvRect.yMin + quad.m_vMin * (textureData.m_uvRect.yMax - textureData.m_uvRect.yMin);
        quad.m_uMax = textureData.m_uvRect.xMin + quad.m_uMax * (textureData.m_uvRect.xMax - textureData.m_uvRect.xMin);
        quad.m_vMax = textureData.m_uvRect.yMin + quad.m_vMax * (textureData.m_uvRect.yMax - textureData.m_uvRect.yMin);

        m_allBatchedQuads.Add( quad );
    }

    /// <summary>
    /// Draws nothing while the active camera's soul is in FPS mode; otherwise it sorts, builds the
    /// quads and flushes the last batch at the end.
    /// </summary>
    public void RenderGUI( World world, TextureManager textureAtlasManager ) {

		if( ( world.ActiveCamera != null ) && 
		    ( world.ActiveCamera.Soul != null ) && 
			world.ActiveCamera.Soul.CameraFPSMode ) {
			return;
		}

        // Sort all entities based on z-depth/texture

        SortAllEntities2D( world.AllRenderableEntities2DList );

        foreach( Entity entity in world.AllRenderableEntities2DList ) {
            if( entity is Sprite2D ) {
                Sprite2D sprite = entity as Sprite2D;

                // Invisible sprites are skipped; visible ones use sprite.Colour as it is, without
                // applying Alpha on top.
                if( sprite.Alpha <= 0.0f ) {
                    continue;
                }

                Quad quadInfo = new Quad();

                Matrix4x4 matrixSpriteToView = sprite.GetMatrixObjectToView();

                // Centres the quad on the sprite's origin before the matrix moves it into view
                // space.
                float hw = sprite.Width * 0.5f;
                float hh = sprite.Height * 0.5f;

                quadInfo.m_vertex1 = matrixSpriteToView.MultiplyPoint( new Vector3( -hw, -hh, 0 ) );
                quadInfo.m_vertex2 = matrixSpriteToView.MultiplyPoint( new Vector3( hw, -hh, 0 ) );
                quadInfo.m_vertex3 = matrixSpriteToView.MultiplyPoint( new Vector3( -hw, hh, 0 ) );
                quadInfo.m_vertex4 = matrixSpriteToView.MultiplyPoint( new Vector3( hw, hh, 0 ) );

                quadInfo.m_colour = sprite.Colour;

                quadInfo.m_uMin = 0.0f;
                quadInfo.m_vMin = 0.0f;
                quadInfo.m_uMax = 1.0f;
                quadInfo.m_vMax = 1.0f;

                AddQuad( textureAtlasManager, sprite.Texture, quadInfo );

            }
            else if( entity is Text ) {
                Text text = entity as Text;

                AngelFont font = text.Font;
                AngelFont.CharsetInfo charsetInfo = font.Charset;
                string message = text.Value;

                float textWidth = text.Width;
                float textHeight = text.Height;
                float textWidthHalf = -textWidth * 0.5f;
                float textHeightHalf = -textHeight * 0.5f;

                AngelFont.LineInfo lineInfo = font.ProcessSingleLineInfo( message, 1.0f );

                // Scales font metrics so that the line, measured at scale 1, fills text.Width by
                // text.Height; for a lineWidth of 200 and a Width of 100, wScale is 0.5 and a
                // glyph advance of 20 moves the pen by 10.
                float wScale = textWidth / (float)lineInfo.lineWidth;
                float hScale = textHeight / (float)lineInfo.lineHeight;
                
                // Starting the pen at minus half the size centres the line on the text's origin.
                float currXOffset = textWidthHalf;
                float currYOffset = textHeightHalf;

                // Collect all quads
                Matrix4x4 matrixTextToView = text.GetMatrixObjectToView();

                for( int i = 0; i < message.Length; i++ ) {
                    char chValue = message[i];

                    // Newlines, carriage returns and tabs are drawn as spaces, so the message
                    // always stays on one line.
                    if( ( message[i] == '\n' ) || ( message[i] == '\r' ) || ( message[i] == '\t' ) ) {
                        chValue = ' ';
                    }

                    // Characters beyond the font's table are skipped and do not advance the pen.
                    if( chValue < font.Chars.Length ) {
                        AngelFont.Character hChar = font.Chars[(int)chValue];

                        float xOffset = (float)hChar.xoffset * wScale;
                        float yOffset = (float)hChar.yoffset * hScale;
                        float xAdvance = (float)hChar.xadvance * wScale;

                        float charWidth = (float)hChar.width * wScale;
                        float charHeight = (float)hChar.height * hScale;

                        float charWidthHalf = charWidth * 0.5f;
                        float charHeightHalf = charHeight * 0.5f;

                        Quad quadInfo = new Quad();

                        // The y value is negated so that offsets measured downward in the font end
                        // up below the pen; vertex3 and vertex4 lie charHeight below vertex1 and
                        // vertex2.
                        quadInfo.m_vertex1 = matrixTextToView.MultiplyPoint( new Vector3( currXOffset + xOffset, -(currYOffset + yOffset), 0 ) );
                        quadInfo.m_vertex2 = matrixTextToView.MultiplyPoint( new Vector3( currXOffset + xOffset + charWidth, -(currYOffset + yOffset), 0 ) );
                        quadInfo.m_vertex3 = matrixTextToView.MultiplyPoint( new Vector3( currXOffset + xOffset, -(currYOffset + yOffset + charHeight), 0 ) );
                        quadInfo.m_vertex4 = matrixTextToView.MultiplyPoint( new Vector3( currXOffset + xOffset + charWidth, -(currYOffset + yOffset + charHeight), 0 ) );

                        quadInfo.m_colour = text.Colour;

                        // UVs come from the glyph's pixel rectangle on the charset page; for x 10,
                        // width 8 and a page width of 256, u runs from 0.0390625 to 0.0703125.
                        quadInfo.m_uMin = (float)hChar.x / (float)charsetInfo.width;
                        quadInfo.m_vMin = (float)hChar.y / (float)charsetInfo.height;
                        quadInfo.m_uMax = (float)(hChar.x + hChar.width) / (float)charsetInfo.width;
                        quadInfo.m_vMax = (float)(hChar.y - hChar.height) / (float)charsetInfo.height;

                        AddQuad( textureAtlasManager, text.Texture, quadInfo );

                        // Only the horizontal pen moves; currYOffset stays the same for the whole
                        // message.
                        currXOffset += xAdvance;
                    }
                }
            }
            else if( entity is Rectangle2D ) {
                Rectangle2D rectangle = entity as Rectangle2D;

                if( rectangle.Alpha <= 0.0f ) {
                    continue;
                }

                Quad quadInfo = new Quad();

                Matrix4x4 matrixSpriteToView = rectangle.GetMatrixObjectToView();

                float hw = rectangle.Width * 0.5f;
                float hh = rectangle.Height * 0.5f;

                quadInfo.m_vertex1 = matrixSpriteToView.MultiplyPoint( new Vector3( -hw, -hh, 0 ) );
                quadInfo.m_vertex2 = matrixSpriteToView.MultiplyPoint( new Vector3( hw, -hh, 0 ) );
                quadInfo.m_vertex3 = matrixSpriteToView.MultiplyPoint( new Vector3( -hw, hh, 0 ) );
                quadInfo.m_vertex4 = matrixSpriteToView.MultiplyPoint( new Vector3( hw, hh, 0 ) );

                // The rectangle's Alpha replaces the alpha of its colour.
                quadInfo.m_colour = new Color( rectangle.Colour.r, rectangle.Colour.g, rectangle.Colour.b, rectangle.Alpha );

                TextureManager.TextureData textureData = textureAtlasManager.GetTextureData( textureAtlasManager.WhiteTexture );

                // Insets the UVs by one texel on each side; for a 4x4 white texture that gives
                // 0.25 to 0.75, which keeps samples away from the edges of its atlas region.
                float uAdjust = 1.0f / (float)textureData.m_nWidth;
                float vAdjust = 1.0f / (float)textureData.m_nHeight;

                quadInfo.m_uMin = 0.0f + uAdjust;
                quadInfo.m_vMin = 0.0f + vAdjust;
                quadInfo.m_uMax = 1.0f - uAdjust;
                quadInfo.m_vMax = 1.0f - vAdjust;

                AddQuad( textureAtlasManager, textureAtlasManager.WhiteTexture, quadInfo );
            }
        }

        // Draws the quads still pending after the last entity.
        RenderAllBatchedQuads();
    }

    /// <summary>
    /// Orders entities by Depth ascending and breaks ties by native texture id, so sprites that
    /// share a texture sit next to each other and batch together; entities that are not sprites
    /// compare as id 0. List.Sort is not stable, so entities that are equal on both keys may swap
    /// places.
    /// </summary>
    protected void SortAllEntities2D( List<Entity2D> entListToSort ) {
        entListToSort.Sort( new System.Comparison<Entity2D>(
            (entityA, entityB) => {
                if( entityA.Depth != entityB.Depth ) {
                    return entityA.Depth - entityB.Depth;
                }

                int textureIdA = 0;
                if( entityA is Sprite2D ) {
                    textureIdA = ( entityA as Sprite2D ).Texture.GetNativeTextureID();
                }

                int textureIdB = 0;
                if( entityB is Sprite2D ) {
                    textureIdB = ( entityB as Sprite2D ).Texture.GetNativeTextureID();
                }

                return textureIdA - textureIdB;
            } ) );
    }

}
