/*
 * Leaves a fading afterimage trail behind a source tile by cycling through a fixed pool of cloned
 * tiles. Start stamps one copy, and after that a copy is stamped each time more than sep time
 * units pass. The stamp copies the source's position, transform, animation and frame, then the
 * ring index moves on. Update fades the tile at the ring index, which is the oldest copy and the
 * next to be reused. It runs only while the trail is active, and Disable hides every copy.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;

namespace Invasion
{
    public class Trails
    {
        protected List<Tile>    tiles;
        protected Tile          source;
        protected int           sep;
        protected int           currentTile;
        protected float         counter;
        protected bool          isActive;
        protected ObjectLayer   owner;

        public Trails(ObjectLayer objectLayer, Tile sourceTile, int numTrails, int separation)
        {
            isActive = false;
            sep = separation;
            owner = objectLayer;
            source = sourceTile;
            tiles = new List<Tile>();
            for (int i = 0; i < numTrails; i++)
            {
                // Each copy clones the source at half alpha, frozen so its frame is set only when
                // stamped.
                Tile newTile = new Tile(sourceTile.Owner);
                newTile.CloneInfo(sourceTile);
                tiles.Add(newTile);
                newTile.Visible = false;
                newTile.SetVertColour(-1, new Color(255, 255, 255, 128));
                newTile.Animate = false;
            }
            for (int i = numTrails - 1; i > -1; i--)
            {
                objectLayer.TileLayer.AddTile(tiles[i]);
            }
        }

        public void Start()
        {
            SetCurrentTile(0);
            isActive = true;
        }

        public void Dispose()
        {
            for (int i = 0; i < tiles.Count; i++)
            {
                owner.TileLayer.RemoveTile(tiles[i]);
            }
        }

        public void Disable()
        {
            isActive = false;
            foreach (Tile tile in tiles)
            {
                tile.Visible = false;
            }
        }

        protected void SetCurrentTile(int index)
        {
            // The index argument is not read; the stamp always goes to the ring position, and the
            // alpha goes back to 128.
            tiles[currentTile].Visible = true;
            tiles[currentTile].Pos = source.Pos;
            tiles[currentTile].Transform = source.Transform;
            tiles[currentTile].CurAnim = source.CurAnim;
            tiles[currentTile].CurrentAnimation.CurFrame = source.CurrentAnimation.CurFrame;
            tiles[currentTile].SetVertColour(-1, new Color(255, 255, 255, 128));
            // With 3 tiles the stamps go to 0, 1, 2, 0 and so on.
            currentTile++;
            if (currentTile >= tiles.Count)
            {
                currentTile = 0;
            }
            counter = 0;
        }

        public void Update()
        {            
            if (!isActive)
            {
                return;
            }
            // Counter never exceeds sep here, so alpha runs from 128 down to 0: with sep 10 and
            // counter 5 it is 64.
            byte alpha = (byte)(128 - (counter / sep) * 128);
            tiles[currentTile].SetAlpha(alpha);
            tiles[currentTile].ComputeVertices();
            counter += owner.TimeDelta;
            if (counter > sep)
            {
                SetCurrentTile(0);
            }
        }
    }
}
