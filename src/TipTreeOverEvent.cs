using Wimbledon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Invasion
{
    /// <summary>
    /// Makes a tile into a tree that tips over after enough hits. The constructor places a
    /// rectangle collider the size of the tile at its position, which is hit like an enemy and
    /// calls ReceiveHit. Five hits remove the collider, lock the hero and start the fall. Update
    /// then speeds up the tile's roll until it reaches 90. There it thuds, shakes the screen,
    /// returns control and deactivates the event. Before the fall, moving past X 450 starts
    /// conversation 25 once.
    /// </summary>
    public class TipTreeOverEvent : Event
    {
        protected Tile tile;
        protected RectangleTerrain rect;
        protected bool tipOver;
        /// <summary>
        /// Hits left before the tree falls. Each call to ReceiveHit removes one.
        /// </summary>
        protected int health = 5;
        protected bool doneConvo;
        /// <summary>
        /// Roll speed in the fall. It grows by 0.7 times timeDelta per frame, capped at 20.
        /// </summary>
        protected float tipOverSpeed;

        public TipTreeOverEvent(ObjectLayer objectLayer, string eventName, Tile sourceTile)
            : base(objectLayer, eventName)
        {
            tile = sourceTile;
            rect = new RectangleTerrain(1, new Vector2(tile.Width, tile.Height));

            rect.Pos = tile.Pos;
            rect.IsHitLikeEnemy = true;
            rect.OnHitEvent = ReceiveHit;

            objectLayer.Terrain.AddCollisionObject(rect);
        }

        protected void ReceiveHit(TerrainObject source, TerrainObject resulter)
        {
            // On the fifth hit, health reaches 0 and the fall starts. The collider is then removed
            // so it takes no more hits.
            health--;
            if (health <= 0)
            {
                tipOver = true;
                owner.LockHeroControls();
                RemoveRect();
            }
        }

        protected void RemoveRect()
        {
            // Setting rect to null makes later calls do nothing, so Undo after a fall does not
            // remove the collider twice.
            if (rect != null)
            {
                owner.Terrain.RemoveCollisionObject(rect);
                rect = null;
            }
        }

        public override void Undo()
        {
            RemoveRect();
            base.Undo();
        }

        public override void Update()
        {
            if (!isActive)
            {
                return;
            }

            if (tipOver && isActive)
            {
                tipOverSpeed += timeDelta * 0.7f;
                if (tipOverSpeed > 20f)
                {
                    tipOverSpeed = 20f;
                }
                // Roll grows by the speed times timeDelta times 4. It is clamped at 90 so the tree
                // lands flat, and landing ends the event.
                tile.Roll += tipOverSpeed * timeDelta * 4f;
                if (tile.Roll >= 90)
                {
                    tile.Roll = 90;
                    SoundEngine.PlaySound("thud");
                    owner.ShakeScreen(true);
                    isActive = false;
                    owner.UnlockHeroControls();
                }
            }
            else if (owner.Heroes[0].Character.PosX > 450 && !doneConvo)
            {
                doneConvo = true;
                Conversation.StartConversation(25, true);
            }
        }
    }
}
