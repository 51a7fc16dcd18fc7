/*
 * Gives one tile of a ship its own destructible hit box: each hit costs one health and dims the
 * tile to alpha 100, and Update restores full alpha once more than 10 time units pass. At zero
 * health the box leaves the terrain, the tile turns invisible, and an explosion and sound fire;
 * Update must keep being called to run the explosion, and Dispose removes box and explosion.
 */
using Wimbledon;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace Invasion
{
    public class ShipSegmentMask
    {
        protected int health;
        protected Explosion explosion;
        RectangleTerrain rect;
        public RectangleTerrain Rect
        {
            get { return rect; }
        }
        protected BipedalCharacter ownerCharacter;
        protected bool isDestroyed;
        public bool IsDestroyed
        {
            get { return isDestroyed; }
        }
        bool takingDamage;
        float counter;

        protected Tile relatedTile;

        public Tile RelatedTile
        {
            get { return relatedTile; }
        }
        public ShipSegmentMask(BipedalCharacter owner, Tile tile, int maxHealth, Vector2 maskDimensions)
        {
            // The explosion is created and added to the scene up front so Destroy only has to
            // trigger it.
            explosion = new Explosion(owner);
            explosion.AddToScene();
            ownerCharacter = owner;
            relatedTile = tile;
            health = maxHealth;
            rect = new RectangleTerrain(1, maskDimensions);
            // The box is flagged to be hit like an enemy, and every hit calls TakeDamage.
            rect.IsHitLikeEnemy = true;
            rect.OnHitEvent = new HitEvent(TakeDamage);
        }

        /// <summary>
        /// Takes the mask out of the terrain (its ship added it there) and the explosion out of
        /// the scene.
        /// </summary>
        public void Dispose()
        {
            ownerCharacter.Terrain.RemoveCollisionObject(rect);
            explosion.Dispose();
        }

        public void TakeDamage(TerrainObject source, TerrainObject cause)
        {
            // Each hit costs exactly one health, whatever its source.
            health--;
            takingDamage = true;
            if (health <= 0)
                Destroy();
            else
            {
                relatedTile.SetAlpha(100);
            }
        }

        protected void Destroy()
        {
            isDestroyed = true;
            ownerCharacter.Terrain.RemoveCollisionObject(rect);
            relatedTile.SetAlpha(0);
            explosion.Trigger(new Vector3(rect.MainRect.Centre, 0));
            SoundEngine.PlaySound("GrenadeLauncherExplosion");
        }

        public void Update(float timeDelta)
        {
            if (takingDamage && !isDestroyed)
            {
                counter += (timeDelta);
                // Full alpha returns once the damage flash has lasted more than 10 time units.
                if (counter > 10)
                {
                    takingDamage = false;
                    counter = 0;
                    relatedTile.SetAlpha(255);
                }
            }
            if (isDestroyed)
                explosion.Update();
        }
    }
}
