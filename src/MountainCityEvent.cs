/*
 * Drives a level sequence keyed to the first hero's x position. A conversation starts at 160, and
 * a ship with fire and smoke appears from 860. When the ship reaches x 1416, a blast knocks loose
 * every box on BoxLayer and destroys enemies in view. Each box tile gets a collision rectangle in
 * the terrain and a random launch speed. ReceiveHit gives a tile a starting roll, and
 * UpdateObjects then moves only tiles whose roll is non-zero. Undo takes the rectangles out of the
 * terrain before the base undo.
 */
using System;
using Wimbledon;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Invasion
{
    public class MountainCityEvent : Event
    {
        #region Members

        protected TileLayer shipLayer;
        protected CustomParticleSystem[] layers;

        protected bool hasStartedConvo;
        protected bool shook;
        protected bool triggeredObjects;

        protected List<Tile> tiles;
        protected List<RectangleTerrain> rect;

        /// <summary>
        /// One speed per box, kept at the same index as tiles and rect.
        /// </summary>
        protected Vector2[] destructableSpeeds;

        #endregion

        public MountainCityEvent(Map ownerMap, ObjectLayer objectLayer, string eventName)
            : base(objectLayer, eventName)
        {
            layers = new CustomParticleSystem[4];

            shipLayer = ownerMap.FindLayer("ShipLayer") as TileLayer;
            layers[0] = ownerMap.FindLayer("Fire") as CustomParticleSystem;
            layers[1] = ownerMap.FindLayer("Smoke") as CustomParticleSystem;
            layers[2] = ownerMap.FindLayer("CloneOf_Fire") as CustomParticleSystem;
            layers[3] = ownerMap.FindLayer("CloneOf_Smoke") as CustomParticleSystem;

            InitBoxCrap();

            SetLayerVisible(false);
        }

        protected void InitBoxCrap()
        {
            TileLayer boxLayer = sceneManager.FindLayer("BoxLayer", true) as TileLayer;
            
            rect = new List<RectangleTerrain>();
            tiles = new List<Tile>();

            for (int i = 0; i < boxLayer.Tiles.Count; i++)
            {
                // Centring the origin makes the tile spin about its middle when Roll changes.
                boxLayer.Tiles[i].Origin = new Vector3(boxLayer.Tiles[i].Dimensions / 2f, 0);
                tiles.Add(boxLayer.Tiles[i]);

                rect.Add(new RectangleTerrain(1, new Vector2(boxLayer.Tiles[i].Width, 
                    boxLayer.Tiles[i].Height)));
                int ind = rect.Count - 1;
                rect[ind].Pos = boxLayer.Tiles[i].Pos;
                rect[ind].AttachTransformable(boxLayer.Tiles[i]);
                // Each rectangle obeys gravity in the terrain until the blast removes it.
                rect[ind].IsActive = true;
                rect[ind].IgnoreGravity = false;
                rect[ind].IsStatic = false;

                owner.Terrain.AddCollisionObject(rect[ind]);
            }

            destructableSpeeds = new Vector2[rect.Count];

            for (int i = 0; i < rect.Count; i++)
            {
                // X is a positive, rightward speed and Y is negative, so each box is thrown up and
                // to the right before gravity pulls it down.
                destructableSpeeds[i] = new Vector2(Gus.NextInt(24, 40), Gus.NextInt(-20, -8));
            }
        }

        protected void SetLayerVisible(bool value)
        {
            shipLayer.Visible = value;
            for (int i = 0; i < 4; i++)
                layers[i].Visible = value;
        }

        public override void Update()
        {
            if (!isActive)
                return;

            // hasStartedConvo, shook and triggeredObjects make each of their steps run only once.
            if (owner.Heroes[0].Character.PosX > 160 && !hasStartedConvo)
            {
                hasStartedConvo = true;
                
                Conversation.StartConversation(21, true);
            }

            if (owner.Heroes[0].Character.PosX > 860 && !shipLayer.Visible)
            {
                SetLayerVisible(true);
            }

            if (!shook && shipLayer.PosX > 1100)
            {
                shook = true;
                owner.ShakeScreen(false);
                SoundEngine.PlaySound("jetpass");
            }

            if (shipLayer.Visible)
            {
                // The ship and its four particle layers move together, at 60 units per unit of
                // TimeDelta.
                float shipStep = base.timeDelta * 60;
                shipLayer.PosX += shipStep;
                for (int i = 0; i < 4; i++)
                {
                    layers[i].PosX += shipStep;
                }

                if (shipLayer.PosX > 1416 && !triggeredObjects)
                {
                    triggeredObjects = true;

                    for (int i = 0; i < rect.Count; i++)
                    {
                        ReceiveHit(rect[i]);
                    }

                    owner.ShakeScreen(false);

                    // Only enemies overlapping the camera rectangle are destroyed.
                    RectangleF rectCam = camera.Rect;
                    List<TerrainObject> list = new List<TerrainObject>();
                    list = owner.Terrain.IsCollidingWithEnemies(rectCam);
                    if (list != null)
                    {
                        foreach (TerrainObject to in list)
                        {
                            to.OwnerCharacter.Destroy();
                        }
                    }
                }
            }

            UpdateObjects();
        }

        protected void UpdateObjects()
        {
            float gravity = base.timeDelta * 4.5f;
            
            for (int i = 0; i < tiles.Count; i++)
            {
                // Roll stays zero until ReceiveHit, so boxes that were not hit stay where they
                // are.
                if (tiles[i].Roll != 0)
                {
                    // Gravity adds 4.5 per unit of TimeDelta to the downward speed each update,
                    // while roll grows by a tenth of the X speed regardless of TimeDelta.
                    destructableSpeeds[i].Y += gravity;
                    tiles[i].Pos += destructableSpeeds[i] * base.timeDelta;

                    tiles[i].Roll += destructableSpeeds[i].X * 0.1f;
                }
            }
        }

        protected void ReceiveHit(TerrainObject source)
        {
            if (source != null)
            {
                // The rectangle's index in rect also indexes tiles and destructableSpeeds.
                int ind = rect.IndexOf(source as RectangleTerrain);

                tiles[ind].Roll += destructableSpeeds[ind].X * 0.5f;

                // Once the rectangle is out of the terrain, the tile moves only through
                // UpdateObjects.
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
            // Every rectangle is passed to RemoveRect, hit or not, before the base Undo runs.
            for (int i = 0; i < rect.Count; i++)
            {
                RemoveRect(rect[i]);
            }
            base.Undo();
        }
    }
}
