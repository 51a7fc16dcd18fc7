/*
 * Turns every tile of the "BoxLayer" tile layer into a breakable box, each with a movable
 * collision rectangle that calls ReceiveHit when struck and its own start velocity. The lists
 * tiles and rect and the array destructableSpeeds share one index per box. A hit makes the tile's
 * Roll non-zero; from then on Update flings the tile under gravity, spins it, and switches it off
 * once it falls below y 200. Undo takes the rectangles out of the terrain before the base undo
 * runs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

using Wimbledon;

public class BikeEscapeEvent : Event
{
    protected List<Tile> tiles;
    protected List<RectangleTerrain> rect;
    protected Vector2[] destructableSpeeds;

    public BikeEscapeEvent(ObjectLayer objectLayer, string eventName)
        : base(objectLayer, eventName)
    {
       
       TileLayer destructables = sceneManager.FindLayer("BoxLayer", true) as TileLayer;

       rect = new List<RectangleTerrain>();
       tiles = new List<Tile>();


        for (int k = 0; k < destructables.Tiles.Count; k++)
        {
            // Centring the origin makes the tile spin about its middle when Roll changes.
            destructables.Tiles[k].Origin = new Vector3(destructables.Tiles[k].Dimensions / 2, 0);

            tiles.Add(destructables.Tiles[k]);
            rect.Add(new RectangleTerrain(1, new Vector2(destructables.Tiles[k].Width, destructables.Tiles[k].Height)));
            tiles[k].IsActive = true;
            // This index always equals k, which keeps rect aligned with tiles and, later, with
            // destructableSpeeds.
            int ind = rect.Count - 1;
            rect[ind].Pos = destructables.Tiles[k].Pos;
            rect[ind].AttachTransformable(destructables.Tiles[k]);
            rect[ind].IsHitLikeEnemy = true;
            rect[ind].IsActive = true;
            
            rect[ind].IgnoreGravity = false;
            rect[ind].IsStatic = false;
            rect[ind].OnHitEvent = new HitEvent(ReceiveHit);
            objectLayer.Terrain.AddCollisionObject(rect[ind]);
        }

        this.destructableSpeeds = new Vector2[rect.Count];
        for (int q = 0; q < rect.Count; q++)
        {
            // The negative Y pushes a struck box against gravity, which UpdateObjects then
            // reverses.
            destructableSpeeds[q] = new Vector2(Gus.NextInt(24, 40), Gus.NextInt(-20, -8));

        }
        
    }

    protected void UpdateObjects()
    {
        float gravity = timeDelta * 4.5f;
        for (int q = 0; q < tiles.Count; q++)
        {
            if (tiles[q].IsActive)
            {
                // A box collides only while it lies between 40 units left of the camera's left
                // edge and the camera's right edge.
                rect[q].IsActive = (rect[q].PosX > (camera.TopLeftPos.X - 40) 
                    && rect[q].PosX < camera.BottomRightPos.X);
            }

            // For example, speed (30, -10) with timeDelta 1 becomes (30, -5.5), the tile moves by
            // that, and Roll grows by 3 each frame.
            if (tiles[q].Roll != 0 && tiles[q].IsActive)
            {
                destructableSpeeds[q].Y += gravity;
                tiles[q].Pos += destructableSpeeds[q] * timeDelta;
                tiles[q].Roll += destructableSpeeds[q].X * 0.1f;
                
                if (tiles[q].PosY > 200)
                {
                    tiles[q].IsActive = false;
                    rect[q].IsActive = false;
                }
            }
        }
    }

    protected void ReceiveHit(TerrainObject source, TerrainObject result)
    {
        if (source != null)
        {
            // The source must be one of the rect entries so its index finds the matching tile and
            // speed. A resting box's Roll jumps to 12 to 20, which starts its flight in
            // UpdateObjects.
            int ind = rect.IndexOf((RectangleTerrain)source);
            tiles[ind].Roll += destructableSpeeds[ind].X * 0.5f;

            owner.Terrain.RemoveCollisionObject(source);

            source = null;
        }
    }

    protected void RemoveRect(TerrainObject source)
    {
        if (source != null)
        {
            owner.Terrain.RemoveCollisionObject(source);
            source = null;
        }
    }

    public override void Undo()
    {
        for (int q = 0; q < rect.Count; q++)
        {
            RemoveRect(rect[q]);
        }

        base.Undo();
    }

    public override void Update()
    {
        if (!isActive)
        {
            return;
        }
        UpdateObjects();
    }

}
