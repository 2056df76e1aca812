using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BorderDash
{
    /// <summary>
    /// One solid tile of a map: its 48x48 rectangle in pixels, its tile number and its cell as
    /// (column, row).
    /// </summary>
    class TileRectangle
    {
        Rectangle boundingRectangle;
        int blockType;
        Vector2 location;

        public TileRectangle(Rectangle rect, int type, Vector2 loc)
        {
            boundingRectangle = rect;
            blockType = type;
            location = loc;
        }

        public Rectangle BoundingRectangle
        {
            get { return this.boundingRectangle; }
        }

        public int BlockType
        {
            get { return this.blockType; }
        }

        public Vector2 Location
        {
            get { return this.location; }
        }
    }

    /// <summary>
    /// A level layer of 48 pixel tiles. Map[row, column] holds tile numbers of the 40x10 tile
    /// atlas, 0 for an empty cell. BuildChunk must run after Map changes: it rebuilds the
    /// rectangles that sprites collide with and the buffers that draw the layer in one call.
    /// </summary>
    class TileMap
    {
        public const int TILE_SIZE = 48;

        int[,] map;
        List<TileRectangle> boundingRectangles = new List<TileRectangle>();
        GraphicsDeviceManager graphics;
        VertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;

        public TileMap(GraphicsDeviceManager g, int[,] m)
        {
            graphics = g;
            map = m;
            BuildChunk();
        }

        public int[,] Map
        {
            get { return this.map; }
        }

        public List<TileRectangle> BoundingRectangles
        {
            get { return this.boundingRectangles; }
        }

        public void BuildChunk()
        {
            boundingRectangles.Clear();
            List<VertexPositionTexture> vertices = new List<VertexPositionTexture>();
            List<int> indices = new List<int>();

            for (int row = 0; row < map.GetLength(0); row++)
            {
                for (int col = 0; col < map.GetLength(1); col++)
                {
                    int tile = map[row, col];
                    if (tile == 0)
                        continue;

                    Rectangle r = new Rectangle(col * TILE_SIZE, row * TILE_SIZE, TILE_SIZE, TILE_SIZE);
                    boundingRectangles.Add(new TileRectangle(r, tile, new Vector2(col, row)));

                    // Same quad layout and atlas lookup as Sprite2D: 0 top-left, 1 bottom-right,
                    // 2 bottom-left, 3 top-right.
                    float u = (tile % 40) / 40.0f;
                    float v = (tile / 40) / 10.0f;
                    int first = vertices.Count;
                    vertices.Add(new VertexPositionTexture(new Vector3(r.Left, r.Top, 0), new Vector2(u, v)));
                    vertices.Add(new VertexPositionTexture(new Vector3(r.Right, r.Bottom, 0), new Vector2(u + 0.025f, v + 0.1f)));
                    vertices.Add(new VertexPositionTexture(new Vector3(r.Left, r.Bottom, 0), new Vector2(u, v + 0.1f)));
                    vertices.Add(new VertexPositionTexture(new Vector3(r.Right, r.Top, 0), new Vector2(u + 0.025f, v)));
                    indices.AddRange(new int[] { first, first + 1, first + 2, first, first + 3, first + 1 });
                }
            }

            if (vertexBuffer != null)
            {
                vertexBuffer.Dispose();
                indexBuffer.Dispose();
                vertexBuffer = null;
                indexBuffer = null;
            }
            if (vertices.Count == 0)
                return;

            vertexBuffer = new VertexBuffer(graphics.GraphicsDevice, typeof(VertexPositionTexture), vertices.Count, BufferUsage.WriteOnly);
            vertexBuffer.SetData(vertices.ToArray());
            indexBuffer = new IndexBuffer(graphics.GraphicsDevice, IndexElementSize.ThirtyTwoBits, indices.Count, BufferUsage.WriteOnly);
            indexBuffer.SetData(indices.ToArray());
        }

        /// <summary>
        /// Draws the layer with the effect the caller has applied.
        /// </summary>
        public void draw()
        {
            if (vertexBuffer == null)
                return;

            graphics.GraphicsDevice.SetVertexBuffer(vertexBuffer);
            graphics.GraphicsDevice.Indices = indexBuffer;
            graphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, indexBuffer.IndexCount / 3);
        }
    }
}
