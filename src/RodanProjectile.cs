using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// A boss's elemental attack, one at a time: a fire stream that runs along the ground until it
    /// leaves the screen, or lightning that strikes down the columns laid out beforehand by
    /// SetupLightningDev. Each launch hurts a hero at most once.
    /// </summary>
    public class RodanProjectile
    {
        public enum ProjType
        {
            LightningDev,
            FireStream,
        }

        protected const int numBolts = 4;
        protected const int boltPoints = 6;
        /// <summary>
        /// A lightning strike lasts 30 time units.
        /// </summary>
        protected const float strikeTime = 30;
        protected const float streamSpeed = 4;
        protected const float damage = 4;

        protected BipedalCharacter owner;
        protected FireParticleSystem fire;
        protected Vector2[,] lightningDevs;
        protected ProjType projType;
        protected bool isActive;
        protected bool hasHit;
        protected float counter;
        protected float velocity;
        protected Vector2 pos;
        protected RectangleF mask;

        /// <summary>
        /// Points of each bolt, [bolt, point], from the top of the screen downward.
        /// </summary>
        public Vector2[,] LightningDevs
        {
            get { return lightningDevs; }
        }

        public RodanProjectile(BipedalCharacter owner)
        {
            this.owner = owner;
            fire = new FireParticleSystem(owner.SceneManager, Vector3.Zero, owner.ObjectLayer.LayerCamera, 2, owner.Name + "Projectile");
            fire.AutoAdding = false;
            owner.SceneManager.AddLayer(fire);
            lightningDevs = new Vector2[numBolts, boltPoints];
            mask = new RectangleF(0, 0, 16, 16);
        }

        /// <summary>
        /// Spreads the bolts evenly across the camera, each a zigzag of points up to 8 pixels
        /// either side of its column.
        /// </summary>
        public virtual void SetupLightningDev()
        {
            Camera camera = owner.ObjectLayer.LayerCamera;
            Vector2 topLeft = camera.TopLeftPos;
            Vector2 size = camera.BottomRightPos - topLeft;

            for (int i = 0; i < numBolts; i++)
            {
                float x = topLeft.X + size.X * (i + 0.5f) / numBolts;
                for (int j = 0; j < boltPoints; j++)
                {
                    lightningDevs[i, j] = new Vector2(x + Gus.NextInt(-8, 9), topLeft.Y + size.Y * j / (boltPoints - 1));
                }
            }
        }

        /// <summary>
        /// A fire stream from the given point.
        /// </summary>
        public virtual void Launch(Vector2 pos)
        {
            Launch(ProjType.FireStream, pos);
        }

        /// <summary>
        /// A zero position starts a fire stream at the owner's feet, heading the way it faces.
        /// </summary>
        public virtual void Launch(ProjType projType, Vector2 pos)
        {
            this.projType = projType;
            isActive = true;
            hasHit = false;
            counter = 0;

            if (projType == ProjType.FireStream)
            {
                this.pos = pos == Vector2.Zero ? new Vector2(owner.CentrePos.X, owner.MainRect.Y2 - mask.Height / 2) : pos;
                velocity = owner.FaceRight ? streamSpeed : -streamSpeed;
                fire.Pos = this.pos;
                fire.AutoAdding = true;
            }
        }

        public virtual void Update()
        {
            if (!isActive)
            {
                return;
            }

            float timeDelta = owner.timeDelta;
            counter += timeDelta;

            if (projType == ProjType.FireStream)
            {
                pos.X += velocity * timeDelta;
                fire.Pos = pos;
                mask.X = pos.X - mask.Width / 2;
                mask.Y = pos.Y - mask.Height / 2;
                HitHero(mask);

                if (owner.ObjectLayer.IsOutsideScreen(mask))
                {
                    fire.AutoAdding = false;
                    isActive = false;
                }
                return;
            }

            for (int i = 0; i < numBolts; i++)
            {
                for (int j = 0; j < boltPoints; j++)
                {
                    fire.AddParticle(new Vector3(lightningDevs[i, j], 0), Vector3.Zero);
                }

                Vector2 top = lightningDevs[i, 0];
                HitHero(new RectangleF(top.X - 8, top.Y, 16, lightningDevs[i, boltPoints - 1].Y - top.Y));
            }

            if (counter > strikeTime)
            {
                isActive = false;
            }
        }

        protected void HitHero(RectangleF rect)
        {
            if (hasHit)
            {
                return;
            }

            Character hero = owner.Terrain.IsCollidingWithHero(rect);
            if (hero != null)
            {
                hasHit = hero.TakeDamage(owner, damage, true);
            }
        }

        /// <summary>
        /// Safe to call twice: a boss may dispose its projectile on death and again on removal.
        /// </summary>
        public virtual void Dispose()
        {
            isActive = false;
            if (fire != null)
            {
                owner.SceneManager.RemoveAndDisposeLayer(fire);
                fire = null;
            }
        }
    }
}
