/*
 * Moves and draws tile-sized sprites as one textured quad: four vertices and six indices form two
 * triangles, positions come from setVertexPositions, texture coordinates from a 40-by-10 tile
 * atlas, and setBuffers copies both into GPU buffers that draw renders, so an update must run
 * before anything appears. The map-aware updates move along X and then Y, undoing each axis step
 * that overlaps a tile rectangle, with gravity added to vertical speed first. The level update can
 * also clear some tile types hit from below, rebuild the maps and append to the caller's
 * breaking-block and pickup lists. AnimatedSprite2D advances a frame table before delegating to
 * these updates, and Llorona steers toward an assigned enemy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BorderDash
{
    class Sprite2D
    {
        private float gravity=1;
        private float drag=-0.2f;
        /// <summary>
        /// Edge length of the quad in pixels before tileScale. setVertexPositions lifts the quad by
        /// size-48, so with tileScale (1,1) the bottom edge stays at position.Y+48: size 64 spans
        /// position.Y-16 to position.Y+48.
        /// </summary>
        private int size=48;
        /// <summary>
        /// Random source for the drops chosen in the level update.
        /// </summary>
        private Random rand;
        /// <summary>
        /// Starts at 0 and changes only through Health and decHealth.
        /// </summary>
        int health;

        private Vector2 position;
        private Vector2 velocity;
        /// <summary>
        /// Collision box tested against tile rectangles; width and height are 90% of the scaled
        /// quad, 43 by 43 for size 48 at scale 1, and X and Y are position plus
        /// 0.5*bRectCompPercent*tileScale, 0.05 at scale 1.
        /// </summary>
        private Rectangle boundingRectangle;
        private Vector2 tileScale;

        private List<Rectangle> closeRects;

        /// <summary>
        /// Only stored here; setHealthBarWidth and setHealthBarPosition edit the front bar, while
        /// the back bar changes only through its property.
        /// </summary>
        private Rectangle healthBarRect;
        private Rectangle healthBarBackRect;
        private float bRectPercent=0.9f;
        private float bRectCompPercent=0.1f;

        private GraphicsDeviceManager graphics;
        /// <summary>
        /// Replaced on every setBuffers call and null until the first one, which is what draw
        /// checks.
        /// </summary>
        private DynamicVertexBuffer vertexBuffer;
        private DynamicIndexBuffer indexBuffer;
        /// <summary>
        /// CPU copies of the quad: vertex 0 is top-left, 1 bottom-right, 2 bottom-left, 3
        /// top-right, and the indices pair them as triangles 0-1-2 and 0-3-1.
        /// </summary>
        VertexPositionTexture[] vertices;
        int[] indices;

        /// <summary>
        /// Scratch vector reused by setVertexPositions for each corner; its Z is never set and
        /// stays 0, so the quad lies in the Z=0 plane.
        /// </summary>
        Vector3 tempVector=Vector3.Zero;

        /// <summary>
        /// Leaves graphics, vertices, indices and closeRects unset; derived sprites run this
        /// constructor implicitly and then fill those fields in their own SetUpDefaults, so a
        /// sprite built with it alone has no arrays for update to write.
        /// </summary>
        public Sprite2D()
        {
            rand = new Random();
        }

        //for creating enemies
        public Sprite2D(GraphicsDeviceManager g, Vector2 tS, float grav)
        {
            // Only gravity differs from the two-argument constructor; SetUpDefaults leaves it
            // unchanged.
            gravity = grav;
            SetUpDefaults(g, tS);
        }

        public Sprite2D(GraphicsDeviceManager g, Vector2 tS)
        {
            SetUpDefaults(g, tS);
        }

        /// <summary>
        /// tileScale is stored before setVertexPositions and the box sizing read it. The quad is
        /// built at the current position, (0,0) for a new sprite, but no buffers are made here, so
        /// draw skips the sprite until an update calls setBuffers.
        /// </summary>
        private void SetUpDefaults(GraphicsDeviceManager g, Vector2 tS)
        {
            graphics = g;
            velocity = new Vector2(0, 0);
            rand = new Random();
            tileScale = tS;
            closeRects = new List<Rectangle>();
            vertices = new VertexPositionTexture[4];
            indices = new int[6];
            setVertexPositions(position);
            boundingRectangle.Width = (int)(this.size*tileScale.X*bRectPercent);
            boundingRectangle.Height = (int)(this.size*tileScale.Y*bRectPercent);
            indices[0] = 0;
            indices[1] = 1;
            indices[2] = 2;
            indices[3] = 0;
            indices[4] = 3;
            indices[5] = 1;
        }

        //for level overlay
        public void update()
        {
            setVertexPositions(position);
            setBuffers();
        }

        /// <summary>
        /// Resolves X and Y separately so a blocked axis doesn't cancel the other: a sprite walking
        /// into a wall while falling still falls. Per axis, only the first overlapping rectangle in
        /// BoundingRectangles order is acted on.
        /// </summary>
        public void update(TileMap map)
        {
            float prevPos = position.X;
            //update horizontal
            position.X += velocity.X;
            // Both box coordinates are refreshed so the test uses the new X with the not-yet-moved
            // Y; values set through setBoundRectXY are overwritten here.
            boundingRectangle.X = (int)(position.X + (0.5f * (this.bRectCompPercent*tileScale.X)));
            boundingRectangle.Y = (int)(position.Y + (0.5f * (this.bRectCompPercent*tileScale.Y)));
            foreach (TileRectangle r in map.BoundingRectangles)
            {
                if (boundingRectangle.Intersects(r.BoundingRectangle))
                {
                    // A wall hit reverses horizontal speed and puts X back where it was, so
                    // walking sprites turn around; there is no snapping to the tile edge, so a gap
                    // smaller than one step can remain.
                    velocity.X *= -1;
                    position.X = prevPos;
                    break;
                }
            }
            
            prevPos = position.Y;
            //update vertical
            velocity.Y += gravity;
            position.Y += velocity.Y;
            boundingRectangle.X = (int)(position.X+(0.5f*(this.bRectCompPercent*tileScale.X)));
            boundingRectangle.Y = (int)(position.Y+(0.5f*(this.bRectCompPercent*tileScale.Y)));
            foreach (TileRectangle r in map.BoundingRectangles)
            {
                if (boundingRectangle.Intersects(r.BoundingRectangle))
                {
                    velocity.Y *= -1;
                    position.Y = prevPos;
                    // After a floor or ceiling hit vertical speed ends at 0 and Y is restored, so
                    // a sprite standing on a tile gets speed 1 next update, overlaps, and is put
                    // back each time.
                    velocity.Y = 0;
                    break;
                }
            }
            setVertexPositions(position);
            setBuffers();
        }

        /// <summary>
        /// Same movement as update(TileMap), plus breaking: returns true only when a tile of type
        /// 321 or 322 was removed during this call.
        /// </summary>
        public bool update(TileMap map, TileMap coinMap, List<BreakingBlock> animBlocks, List<PickUpObject> pickUps)
        {
            bool block=false;
            bool broke=false;
            float prevPos = position.X;
            //update horizontal
            position.X += velocity.X;
            boundingRectangle.X = (int)(position.X + (0.5f * (this.bRectCompPercent*tileScale.X)));
            boundingRectangle.Y = (int)(position.Y + (0.5f * (this.bRectCompPercent*tileScale.Y)));
            
            foreach (TileRectangle r in map.BoundingRectangles)
            {
                if (boundingRectangle.Intersects(r.BoundingRectangle))
                {
                    velocity.X *= -1;
                    // Records a horizontal hit in this update; it suppresses breaking in the
                    // vertical pass below.
                    block = true;
                    position.X = prevPos;
                    break;

                }
            }
            
            prevPos = position.Y;
            //update vertical
            velocity.Y += gravity;
            position.Y += velocity.Y;
            boundingRectangle.X = (int)(position.X+(0.5f*(this.bRectCompPercent*tileScale.X)));
            boundingRectangle.Y = (int)(position.Y+(0.5f*(this.bRectCompPercent*tileScale.Y)));
            foreach (TileRectangle r in map.BoundingRectangles)
            {
                if (boundingRectangle.Intersects(r.BoundingRectangle))
                {
                    // Breaking needs upward motion and no wall hit in this update; other tile
                    // types, or these types touched while falling, just stop the sprite as in
                    // update(TileMap).
                    if (!block && velocity.Y < 0.0f)
                    {
                        int val;
                        switch (r.BlockType)
                        {
                            case 321:                           //brick with coin
                                // Map is indexed [row, column] while Location holds (column, row)
                                // in tiles, hence Y first; writing 0 clears the tile from map.
                                map.Map[(int)r.Location.Y, (int)r.Location.X] = 0;
                                // Next(100) returns 0 to 99: 91 to 94 (4%) write 381, 95 to 99
                                // (5%) write 357, and 0 to 90 (91%) write 377 into the same cell
                                // of coinMap.
                                val = rand.Next(100);                      //random chance to get a coin

                                if (val > 90)
                                {
                                    if (val < 95)
                                    {
                                        coinMap.Map[(int)r.Location.Y, (int)r.Location.X] = 381;
                                    }
                                    else
                                    {
                                        coinMap.Map[(int)r.Location.Y, (int)r.Location.X] = 357;
                                    }
                                    
                                }
                                else
                                {
                                    coinMap.Map[(int)r.Location.Y, (int)r.Location.X] = 377;
                                }
                                // Both maps are rebuilt because both Map arrays were just edited.
                                map.BuildChunk();
                                coinMap.BuildChunk();
                                // Caps the caller's list at two entries: a further break still
                                // clears the tile and returns true, but adds no animation.
                                if (animBlocks.Count < 2)
                                {
                                    // Location is in tiles. Multiplying by the tile size gives
                                    // the pixel position.
                                    BreakingBlock b = new BreakingBlock(r.Location * TileMap.TILE_SIZE, graphics);
                                    animBlocks.Add(b);
                                }
                                broke = true;
                            break;
                            case 322:   //brick type 322
                                map.Map[(int)r.Location.Y, (int)r.Location.X] = 0;
                                map.BuildChunk();
                                if (animBlocks.Count < 2)
                                {
                                    BreakingBlock b = new BreakingBlock(r.Location * TileMap.TILE_SIZE, graphics);
                                    animBlocks.Add(b);
                                }
                                // Next(100) gives 0 to 99: 91 to 99 pick num 0 (9%), 41 to 90 num
                                // 1 (50%), 21 to 40 num 2 (20%), and 0 to 20 num 3 (21%).
                                int x=rand.Next(100);
                                int num;
                                if (x > 90)
                                    num = 0;
                                else if (x > 40)
                                    num = 1;
                                else if (x > 20)
                                    num = 2;
                                else
                                    num = 3;
                                // Each num selects its own run of four consecutive tile indices
                                // for the pickup's single animation row; num 2 gives 392 to 395,
                                // with frame delay 5 at scale 1.
                                int y=num*4;
                                PickUpObject p = new PickUpObject(graphics, num, new int[,]{{384+y, 385+y, 386+y, 387+y}}, 5, new Vector2(1,1) );
                                // The pickup starts at the broken block's pixel position with an
                                // upward speed of 15 and its own gravity of 0.8.
                                p.Gravity = 0.8f;
                                p.velocity.Y = -15;
                                p.Position = r.Location*TileMap.TILE_SIZE;
                                pickUps.Add(p);
                                broke = true;
                                break;
                        }
                        
                    }
                    // Any overlapping tile, broken or not, ends the vertical step here and stops
                    // the scan.
                    velocity.Y *= -1;
                    position.Y = prevPos;
                    velocity.Y = 0;
                    break;

                }
            }
            setVertexPositions(position);
            setBuffers();
            return broke;
        }

        /// <summary>
        /// For size 48, tileScale (1,1) and pos (100,200) the corners are top-left (100,200),
        /// bottom-right (148,248), bottom-left (100,248) and top-right (148,200); tileScale scales
        /// the extent, not the origin. The box X and Y move too, but not its size.
        /// </summary>
        public void setVertexPositions(Vector2 pos)
        {
            tempVector.X = pos.X;
            tempVector.Y = pos.Y-(size-48);
            vertices[0].Position = tempVector;

            tempVector.X = size * tileScale.X + pos.X;
            tempVector.Y = size * tileScale.Y + pos.Y-(size-48);
            vertices[1].Position = tempVector;

            tempVector.X = pos.X;
            tempVector.Y = size*tileScale.Y + pos.Y-(size-48);
            vertices[2].Position = tempVector;

            tempVector.X = size*tileScale.X + pos.X;
            tempVector.Y = pos.Y-(size-48);
            vertices[3].Position = tempVector;
            //update bounding rectangle based on position and tilescale
            boundingRectangle.X = (int)(pos.X + (0.5f * (this.bRectCompPercent*tileScale.X)));
            boundingRectangle.Y = (int)(pos.Y + (0.5f * (this.bRectCompPercent*tileScale.Y)));
            
        }

        /// <summary>
        /// Treats the texture as a 40-column, 10-row grid, each cell 0.025 wide and 0.1 high in
        /// texture space: tile 85 gives column 5, row 2, so u starts at 0.125 and v at 0.2, and
        /// tileScale 2 spans two cells each way. Only the CPU vertices change; setBuffers must run
        /// before draw shows it.
        /// </summary>
        public void setVertexTextureCoords(int tile)
        {
            int col = tile % 40;
            int row = tile / 40;
            float xTexPos = col / 40.0f;
            float yTexPos = row / 10.0f;

            
            vertices[0].TextureCoordinate = new Vector2(xTexPos+0.01f, yTexPos+0.01f);
            vertices[1].TextureCoordinate = new Vector2(xTexPos + 0.025f*tileScale.X, yTexPos + 0.1f*tileScale.Y);
            vertices[2].TextureCoordinate = new Vector2(xTexPos + 0.01f, yTexPos + 0.1f*tileScale.Y);
            vertices[3].TextureCoordinate = new Vector2(xTexPos + 0.025f*tileScale.X, yTexPos);
        }

        public void setBuffers()
        {
            // New GPU buffers are allocated on every call, that is, once per update per sprite,
            // and the old ones are released.
            if (vertexBuffer != null)
                vertexBuffer.Dispose();
            if (indexBuffer != null)
                indexBuffer.Dispose();
            // Sizes come from the current arrays and indices are 32-bit to match int[]; SetData
            // copies the arrays, so later edits to Vertices reach the GPU only on the next
            // setBuffers.
            vertexBuffer = new DynamicVertexBuffer(graphics.GraphicsDevice, typeof(VertexPositionTexture), vertices.Length, BufferUsage.None);
            indexBuffer = new DynamicIndexBuffer(graphics.GraphicsDevice, IndexElementSize.ThirtyTwoBits, indices.Length, BufferUsage.None);

            vertexBuffer.SetData<VertexPositionTexture>(vertices);
            indexBuffer.SetData<int>(indices);
        }

        /// <summary>
        /// Draws the quad from the buffers of the last update with the effect the caller has
        /// applied; nothing before the first update.
        /// </summary>
        public void draw()
        {
            if (vertexBuffer == null)
                return;

            graphics.GraphicsDevice.SetVertexBuffer(vertexBuffer);
            graphics.GraphicsDevice.Indices = indexBuffer;
            // Two triangles from the six indices, starting at index 0 and vertex 0.
            graphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 2);
        }

        //setters
        public void setBoundRectWidthHeight(int w, int h)
        {
            // Scales the given pixel size by tileScale, so tileScale must be set first; position
            // is untouched.
            boundingRectangle.Width = (int)(w*tileScale.X);
            boundingRectangle.Height = (int)(h*tileScale.Y);
        }

        public void setBoundRectXY(int x, int y)
        {
            // Raw pixel values; the next setVertexPositions or map update overwrites them from
            // position.
            boundingRectangle.X = x;
            boundingRectangle.Y = y;
        }

        //Getters, Setters
        public GraphicsDeviceManager Graphics
        {
            get { return this.graphics; }
            set { this.graphics = value; }
        }
        /// <summary>
        /// Setting position moves neither quad nor box until the next update or setVertexPositions.
        /// </summary>
        public Vector2 Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        public float PositionX
        {
            get { return this.position.X; }
            set { this.position.X = value; }
        }

        public float PositionY
        {
            get { return this.position.Y; }
            set { this.position.Y = value; }
        }

        public Vector2 Velocity
        {
            get { return this.velocity; }
            set { this.velocity = value; }
        }

        public float VelocityX
        {
            get { return this.velocity.X; }
            set { this.velocity.X = value; }
        }

        public float VelocityY
        {
            get { return this.velocity.Y; }
            set { this.velocity.Y = value; }
        }

        public float Gravity
        {
            get { return this.gravity; }
            set { this.gravity = value; }
        }

        public float Drag
        {
            get { return this.drag; }
            set { this.drag = value; }
        }

        public Rectangle BoundingRectangle
        {
            get { return this.boundingRectangle; }
            set { this.boundingRectangle = value; }
        }

        public int BoundRectangleX
        {
            get { return this.boundingRectangle.X; }
            set { this.boundingRectangle.X = value; }
        }

        public int BoundRectangleY
        {
            get { return this.boundingRectangle.Y; }
            set { this.boundingRectangle.Y = value; }
        }

        /// <summary>
        /// A buffer assigned here is disposed by the next setBuffers call.
        /// </summary>
        public DynamicVertexBuffer VertexBuffer
        {
            get { return this.vertexBuffer; }
            set { this.vertexBuffer = value; }
        }

        public DynamicIndexBuffer IndexBuffer
        {
            get { return this.indexBuffer; }
            set { this.indexBuffer = value; }
        }

        /// <summary>
        /// An array of another length changes the buffer size on the next setBuffers, while draw
        /// still renders two triangles.
        /// </summary>
        public VertexPositionTexture[] Vertices
        {
            get { return this.vertices; }
            set { this.vertices = value; }
        }

        public int[] Indices
        {
            get { return this.indices; }
            set { this.indices = value; }
        }

        /// <summary>
        /// Changing Size moves the quad's top edge, as setVertexPositions shows, but leaves the box
        /// size as it was.
        /// </summary>
        public int Size
        {
            get { return this.size; }
            set { this.size = value; }
        }

        public Vector2 TileScale
        {
            get { return this.tileScale; }
            set { this.tileScale = value; }
        }

        /// <summary>
        /// No clamping, so health can go below zero.
        /// </summary>
        public void decHealth(int h)
        {
            this.health -= h;
        }

        public int Health
        {
            get { return this.health; }
            set { this.health = value; }
        }

        public Rectangle HealthBarBackRect
        {
            get { return this.healthBarBackRect; }
            set { this.healthBarBackRect = value; }
        }

        public Rectangle HealthBarRect
        {
            get { return this.healthBarRect; }
            set { this.healthBarRect = value; }
        }

        public void setHealthBarWidth(int value)
        {
            this.healthBarRect.Width = value;
        }

        /// <summary>
        /// Places the bar 50 pixels above the given point; width and height stay as they are.
        /// </summary>
        public void setHealthBarPosition(Vector2 pos)
        {
            healthBarRect.X = (int)pos.X;
            healthBarRect.Y = (int)pos.Y-50;
        }
    }

    /// <summary>
    /// Shares the base quad and physics but takes texture coordinates from a frame table instead of
    /// a fixed tile.
    /// </summary>
    class AnimatedSprite2D : Sprite2D
    {
        /// <summary>
        /// Rows are animations, columns are frames, and each entry is an atlas tile index; as a
        /// rectangular array every row has the same frame count.
        /// </summary>
        private int[,] frameSequence;       //a multi dimensional array that holds the frames for each animation
        private int currentFrame;           //the current frame of the animation we are on
        /// <summary>
        /// A frame advances once the timer exceeds this value, every frameDelay+1 updates: delay 5
        /// gives a new frame every 6th update.
        /// </summary>
        private int frameDelay;              //how many updates we wait until the next frame
        private int frameTimer;              //used to count number of update cycles
        private int animType;               //the animation we are currently doing
        FacingDirection dir;

        /// <summary>
        /// The parameterless base constructor runs first and only creates rand; everything else the
        /// sprite needs is set in SetUpDefaults.
        /// </summary>
        public AnimatedSprite2D(GraphicsDeviceManager g, int[,] frSeq, int frDelay, Vector2 tS )
        {
            SetUpDefaults(g, frSeq, frDelay, tS );
        }

        public AnimatedSprite2D(GraphicsDeviceManager g, int[,] frSeq, int frDelay, Vector2 tS, float grav )
        {
            this.Gravity = grav;
            SetUpDefaults(g, frSeq, frDelay, tS );
        }

        /// <summary>
        /// frameSequence and TileScale must be stored before setVertexTextureCoords,
        /// setVertexPositions and setBoundRectWidthHeight, which read them.
        /// </summary>
        private void SetUpDefaults(GraphicsDeviceManager g, int[,] frSeq, int frDelay, Vector2 tS)
        {
            frameSequence = frSeq;
            frameDelay = frDelay;
            this.TileScale = tS;
            this.Velocity = new Vector2(0, 0);
            this.Graphics = g;
            this.Vertices = new VertexPositionTexture[4];
            this.Indices = new int[6];
            setVertexPositions(Position);
            setVertexTextureCoords();
            // 48*0.9 = 43.2 truncates to 43, and setBoundRectWidthHeight then scales it, giving
            // the same 43-by-43 box the base class computes at scale 1.
            int newVal = (int)(this.Size * 0.9f);
            this.setBoundRectWidthHeight(newVal, newVal);
            Indices[0] = 0;
            Indices[1] = 1;
            Indices[2] = 2;
            Indices[3] = 0;
            Indices[4] = 3;
            Indices[5] = 1;
            
        }

        /// <summary>
        /// Switching animation keeps currentFrame, so the new row starts at the same column, and
        /// the texture changes only at the next frame advance.
        /// </summary>
        public int AnimType
        {
            get { return this.animType; }
            set { this.animType = value; }
        }

        //update the sprite
        public void update(GameTime gameTime )
        {
            if ((this.frameTimer += 1) > this.frameDelay)
            {
                this.frameTimer = 0;
                this.currentFrame++;
                // The bound expression is the frame count per row: with 4 columns the frame runs
                // 0, 1, 2, 3, 0.
                if (this.currentFrame >= this.frameSequence.GetUpperBound(1) - this.frameSequence.GetLowerBound(1) + 1)
                {
                    this.currentFrame = 0;
                }
                this.setVertexTextureCoords();
            }
            // No physics here; the quad is redrawn at Position as the caller left it.
            this.update();
        }

        //update for test level
        public new void update(TileMap map)
        {
            // Declared new, so a call through a Sprite2D reference runs the base version and skips
            // the animation step.
            if ((this.frameTimer += 1) > this.frameDelay)
            {
                this.frameTimer = 0;
                this.currentFrame++;
                if (this.currentFrame >= this.frameSequence.GetUpperBound(1) - this.frameSequence.GetLowerBound(1) + 1)
                {
                    this.currentFrame = 0;
                }
                this.setVertexTextureCoords();
            }
            base.update(map);
        }

        //update for levels
        public bool update(GameTime gameTime, TileMap map, TileMap coinMap, List<BreakingBlock> animBlocks, List<PickUpObject> pickUps)
        {
            if ((this.frameTimer += 1) > this.frameDelay)
            {
                this.frameTimer = 0;
                this.currentFrame++;
                if (this.currentFrame >= this.frameSequence.GetUpperBound(1) - this.frameSequence.GetLowerBound(1) + 1)
                {
                    this.currentFrame = 0;
                }
                this.setVertexTextureCoords();
            }
            // Resolves to the inherited four-argument Sprite2D.update, so the bool reports whether
            // a tile was broken.
            return update(map, coinMap, animBlocks, pickUps);
        }

        public void setVertexTextureCoords()
        {
            // Same atlas math as Sprite2D.setVertexTextureCoords with a smaller 0.001 inset; an
            // animType outside the table's rows throws IndexOutOfRangeException.
            int col = frameSequence[animType, currentFrame] % 40;
            int row = frameSequence[animType, currentFrame] / 40;
            float xTexPos = col / 40.0f;
            float yTexPos = row / 10.0f;

            
            Vertices[0].TextureCoordinate = new Vector2(xTexPos+0.001f, yTexPos+0.001f);
            Vertices[1].TextureCoordinate = new Vector2(xTexPos + 0.025f*TileScale.X, yTexPos + 0.1f*TileScale.Y);
            Vertices[2].TextureCoordinate = new Vector2(xTexPos + 0.001f, yTexPos + 0.1f*TileScale.Y);
            Vertices[3].TextureCoordinate = new Vector2(xTexPos + 0.025f*TileScale.X, yTexPos + 0.001f);
        

        }

        public int CurrentFrame
        {
            get { return this.currentFrame; }
            set { this.currentFrame = value; }
        }

        public FacingDirection Direction
        {
            get { return this.dir; }
            set { this.dir = value; }
        }
    }
    
    /// <summary>
    /// Moves without tile collision: each update steps along the unit direction to closeEnemy, or
    /// left when none is set, then animates.
    /// </summary>
    class Llorona : AnimatedSprite2D
    {
        Enemy closeEnemy;
        /// <summary>
        /// Scales only horizontal movement; it is 0 until setScreenSpeed is called, which leaves
        /// horizontal movement at zero.
        /// </summary>
        float screenSpeed;
        Vector2 vel = new Vector2(0,0);

        public void setScreenSpeed(float sp)
        {
            this.screenSpeed = sp;
        }

        public Enemy getClosestEnemy()
        {
            return this.closeEnemy;
        }

        public void setCloseEnemy(Enemy e)
        {
            this.closeEnemy = e;
        }

        public Llorona(GraphicsDeviceManager g, int[,] frS, int frD, Vector2 tS, Vector2 pos) : base(g, frS, frD, tS)
        {
            this.Position = pos;
            this.Velocity = new Vector2(-2,0);
            
        }

        //move llorona toward enemy or move her off to the left if there are no enemies
        public new void update(GameTime gameTime) 
        {
            if (closeEnemy != null)
                vel = calcNormalizedSlope(Position, closeEnemy.Position);
            else
                vel = new Vector2(-1, 0);
            // The horizontal step is 4*screenSpeed times the direction and the vertical step 3
            // times it: a target straight to the right with screenSpeed 1.5 gives 6 pixels right
            // and 0 down.
            PositionX += 4*vel.X*screenSpeed;
            PositionY += 3*vel.Y;
            this.setBoundRectXY((int)PositionX, (int)PositionY);
            setVertexPositions(Position);
            setBuffers();
            // base.update advances the frame and then calls update(), whose setBuffers uploads the
            // new texture coordinates as well.
            base.update(gameTime);
        }

        /// <summary>
        /// Returns the unit vector from v1 toward v2; if both points are equal the length is zero
        /// and Normalize yields NaN components.
        /// </summary>
        public Vector2 calcNormalizedSlope(Vector2 v1, Vector2 v2)
        {
            Vector2 v = new Vector2(v2.X - v1.X, v2.Y - v1.Y);
            v.Normalize();
            return v;
        }

    }
}
