using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// The shell the sword hero's launcher fires: it flies straight ahead and bursts on the first
    /// wall or enemy it meets, hurting every enemy in the blast. Only one shell flies at a time.
    /// </summary>
    public class LauncherShell
    {
        #region Fields
        protected const float speed = 6f;
        protected const float blastSize = 96f;
        protected const float blastStrength = 5f;

        protected BasicHero owner;
        protected Tile tile;
        protected Explosion explosion;
        protected RectangleF rect;
        protected Vector2 pos, dir;
        protected bool isActive;
        #endregion

        public LauncherShell(BasicHero ownerCharacter)
        {
            owner = ownerCharacter;
            // The shell is the grenade sprite of the sentry sheet, turned to face its flight.
            Texture2D tex = owner.SceneManager.Media.CreateTexture2DFromFile("Sentry.png");
            TileLayer tl = owner.ObjectLayer.TileLayer;
            tile = new Tile(tl, tex, new Rectangle(704, 352, 4, 6), Vector2.Zero, new Vector3(2, 3, 0), Vector2.One, Vector3.Zero, false, false);
            tile.Roll = 90;
            tile.Visible = false;
            tl.AddTile(tile);
            rect = new RectangleF(0, 0, 6, 4);

            // The blast only shows the fire; the damage is dealt here, so it never hurts the hero.
            explosion = new Explosion(owner);
            explosion.Harmless = true;
            explosion.AddToScene();
        }

        public virtual void Launch(Vector3 shellPos, bool faceRight)
        {
            if (isActive)
                return;
            pos = new Vector2(shellPos.X, shellPos.Y);
            dir = new Vector2(faceRight ? speed : -speed, 0);
            tile.Visible = true;
            isActive = true;
        }

        public virtual void Update(float timeDelta)
        {
            explosion.Update();
            if (!isActive)
                return;

            pos += dir * timeDelta;
            rect.X = pos.X - rect.Width / 2;
            rect.Y = pos.Y - rect.Height / 2;
            tile.Pos = pos;

            if (owner.ObjectLayer.IsOutsideScreen(rect))
            {
                Deactivate();
                return;
            }
            if (owner.Terrain.IsCollidingWithRestNoNotSolid(rect) != null ||
                owner.Terrain.IsCollidingWithEnemies(rect).Count > 0)
            {
                Burst();
            }
        }

        protected void Burst()
        {
            Deactivate();
            SoundEngine.PlaySound("GrenadeLauncherExplosion");
            explosion.Trigger(new Vector3(pos, 0));

            RectangleF blast = new RectangleF(pos.X - blastSize / 2, pos.Y - blastSize / 2, blastSize, blastSize);
            List<TerrainObject> enemies = owner.Terrain.IsCollidingWithEnemies(blast);
            foreach (TerrainObject ter in enemies)
            {
                ter.OwnerCharacter.TakeDamage(owner, blastStrength, false);
            }
        }

        protected void Deactivate()
        {
            isActive = false;
            tile.Visible = false;
        }
    }
}
