/*
 * Keeps an offset from a tile and an 8-by-8 box that follows it; when the box touches static
 * terrain, the offset is scaled to bounce.
 */
using System;
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    public class VectorRect
    {
        public const float defaultDim = 8;

        public Vector2 Pos;
        protected Tile tile;
        public RectangleF Rect;

        public float X { get { return Pos.X; } set { Pos.X = value; } }
        public float Y { get { return Pos.Y; } set { Pos.Y = value; } }

        public VectorRect(float x, float y, Tile t)
        {
            Pos = new Vector2(x, y);
            Rect = new RectangleF(x - defaultDim / 2, y - defaultDim / 2, defaultDim, defaultDim);
            tile = t;
        }

        public void Update(Terrain terr)
        {
            // The box is moved to the tile position plus the offset before it is tested against
            // the terrain.
            Rect.Pos = tile.Pos + Pos;

            TerrainObject terrObj = terr.IsCollidingWithRest(Rect);
            if (terrObj != null)
            {
                // Collisions with non-static terrain leave the offset unchanged.
                if (terrObj.IsStatic == false)
                    return;

                // Y is halved and flipped in both cases. X is multiplied by the Gus.NextInt result
                // over -8, so a result of 4 gives -0.5; the range passed depends on whether the
                // terrain's PosY is above the box.
                if (terrObj.PosY < Rect.Y)
                {
                    Pos *= new Vector2(Gus.NextInt(1, 9) * (-1f / 8f), -.5f);
                }
                else
                {
                    Pos *= new Vector2(Gus.NextInt(-8, 9) * (-1f / 8f), -.5f);
                }

                // Components under 0.01 snap to zero so that repeated bounces settle.
                float e = .01f;
                if(Math.Abs(Pos.X) < e)
                    Pos.X = 0;
                if(Math.Abs(Pos.Y) < e)
                    Pos.Y = 0;
            }
        }
    }

}
