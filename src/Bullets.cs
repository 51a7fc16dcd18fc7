/*
 * Manages a fixed pool of reusable projectiles for one character, plus a single muzzle-flash
 * sprite shared by every shot. Bullets builds the pool from a particle effect file and recycles
 * inactive Bullet objects on each Launch instead of allocating new ones. It also positions and
 * rotates the flash, and hides it again in Update. Each Bullet moves its particle group itself,
 * deactivates when it leaves the camera area or hits something, and passes itself to TakeDamage as
 * the source of the hit. Owner code must call Update every frame for bullets to move and for the
 * flash to hide, and must call Dispose to remove particles and the flash from the scene.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Pool of Bullet objects owned by one BipedalCharacter; lastActiveBullet remembers the most
    /// recently launched slot so the search for a free slot starts just after it.
    /// </summary>
    public class Bullets
    {
        protected Tile muzzle;
        protected List<Bullet> bullets;
        protected BipedalCharacter owner;
        protected string effectPath;
        protected float speed;
        protected float muzzleCounter;
        protected int lastActiveBullet;
        protected string xmlEffectFile;

        /// <summary>
        /// When false, shots still fire and play their sound but the flash is never made visible.
        /// </summary>
        public bool MuzzleEnabled { get; set; }

        protected int size { get { return bullets.Count; } }

        public bool AnyActive { get { for (int i = 0; i < size; i++)if (bullets[i].IsActive)return true; return false; } }
        public bool AnyFree { get { for (int i = 0; i < size; i++)if (!bullets[i].IsActive)return true; return false; } }

        public Bullets(BipedalCharacter biCharacter, int numBullets)
        {
            // Uses the default enemy bullet effect (empty path), speed 2, no terrain collision and
            // strength 3.
            Initialise(biCharacter, numBullets, "", 2.0f, false, 3);
        }

        public Bullets(BipedalCharacter biCharacter, int numBullets, string xmlFile, float Speed, bool collideTerrain, int strength)
        {
            Initialise(biCharacter, numBullets, xmlFile, Speed, collideTerrain, strength);
        }

        private void Initialise(BipedalCharacter biCharacter, int numBullets, string xmlFile, float Speed, bool collideTerrain, int strength)
        {
            MuzzleEnabled = true;
            owner = biCharacter;
            bullets = new List<Bullet>();

            //load particles
            Texture2D tex = owner.SceneManager.Media.CreateTexture2DFromFile("muzzleflash.png");
            // The 46x32 source rectangle is the full flash frame; Launch uses the same width 46 to
            // shift the sprite left when it fires leftwards.
            muzzle = new Tile(owner.ObjectLayer.AdditiveLayer, tex, new Rectangle(0, 0, 46, 32),
                            Vector2.Zero, new Vector3(0,18, 0), Vector2.One, Vector3.Zero, false, false);
            owner.ObjectLayer.AdditiveLayer.AddTile(muzzle);
            muzzle.Visible = false;
            lastActiveBullet = 0;

            xmlEffectFile = xmlFile;
            speed = Speed;
            // Must run after xmlEffectFile and speed are stored, because Reset reads both when it
            // builds each bullet.
            Reset(numBullets, collideTerrain, strength);
        }

        /// <summary>
        /// Rebuilds the pool from scratch, so any bullets in flight are removed from the scene
        /// rather than kept.
        /// </summary>
        public void Reset(int numBullets, bool collideTerrain, int strength)
        {
            for (int i = 0; i < bullets.Count; i++)
                bullets[i].Dispose();

            bullets.Clear();
            for (int i = 0; i < numBullets; i++)
            {
                Bullet bul;
                // With the empty path every bullet keeps the default speed of 2 from
                // Bullet.Initialise, because Speed is assigned only in the else branch.
                if(xmlEffectFile.Equals(""))
                {
                    ParticleGroup effect = owner.SceneManager.Media.CreateParticleGroupInstance(@"Effects\\enemybullet.xml", owner.ObjectLayer);
                    bul = new Bullet(owner, effect, collideTerrain, strength);
                }
                else
                {
                    ParticleGroup effect = owner.SceneManager.Media.CreateParticleGroupInstance(xmlEffectFile, owner.ObjectLayer);
                    bul = new Bullet(owner, effect, collideTerrain, strength);
                    bul.Speed = speed;
                }
                bullets.Add(bul);
            }
        }

        public void Dispose()
        {
            for (int i = 0; i < bullets.Count; i++)
                bullets[i].Dispose();

            owner.ObjectLayer.AdditiveLayer.RemoveTile(muzzle);
            bullets.Clear();
        }

        /// <summary>
        /// muzzleCounter is advanced by the layer's TimeDelta even while the flash is hidden;
        /// Launch resets it when a new flash starts.
        /// </summary>
        public void Update()
        {
            muzzleCounter += owner.ObjectLayer.TimeDelta;
            // The flash stays on for just over 3 time units, counted from the shot that first made
            // it visible, because later shots do not reset the counter while it is showing.
            if (muzzle.Visible && muzzleCounter > 3)
            {
                muzzleCounter = 0;
                muzzle.Visible = false;
            }

            for (int i = 0; i < size; i++ )
                bullets[i].Update();
        }

        public void DeactivateAll()
        {
            for (int i = 0; i < bullets.Count; i++)
                bullets[i].Deactivate();
        }

        public bool Launch(Vector2 pos, Vector2 dir)
        {
            return Launch(pos, dir, Vector2.Zero);
        }

        /// <summary>
        /// Returns false when no slot is free in the searched range, and in that case only the
        /// flash position and rotation change. The flash is placed before it is known whether a
        /// bullet actually fires.
        /// </summary>
        public bool Launch(Vector2 pos, Vector2 dir, Vector2 gravityDir)
        {
            // The slot after the last launched one, wrapping to 0; for example, with 4 bullets and
            // lastActiveBullet 3, next is 0.
            int next = lastActiveBullet+1 >= size ? 0 : lastActiveBullet+1;

            muzzle.Pos = pos;
            muzzle.PosY -= 16;

            // Diagonal shots tilt the flash by 45 degrees; a leftward diagonal also needs an extra
            // offset so the rotated sprite meets the barrel.
            if (System.Math.Abs(dir.Y) > 0 && System.Math.Abs(dir.X) > 0)
            {
                if (dir.X < 0)
                {
                    muzzle.Roll = 45;
                    muzzle.PosX += 16;
                    muzzle.PosY -= 32;
                }
                else
                    muzzle.Roll = -45;
            }
            else if (dir.X == 0)
            {
                // A zero X direction counts as firing vertically, even if Y is also zero, and gets
                // a -90 roll with a 3 unit nudge when the owner faces left.
                if(!owner.FaceRight)
                    muzzle.PosX += 3;
                muzzle.Roll = -90;
            }
            else
                muzzle.Roll = 0;

            if (dir.X < 0)
            {
                // Mirroring flips the sprite around its own left edge, so it is moved back by its
                // full 46 unit width to stay in front of the gun.
                muzzle.PosX -= 46;
                muzzle.MirrorHorizontal = true;
            }
            else
                muzzle.MirrorHorizontal = false;

            if (bullets[next].IsActive == false)
            {
                bullets[next].Launch(pos, dir, gravityDir);
                lastActiveBullet = next;
                SoundEngine.PlaySound("gunshot");

                // Resetting only when the flash was hidden means rapid fire does not extend it.
                if (!muzzle.Visible)
                    muzzleCounter = 0;
                if(MuzzleEnabled)
                    muzzle.Visible = true;

                return true;
            }

            //loop from here to back finding inactive bullets
            for (int i = lastActiveBullet; i > -1; i--)
            {
                if (bullets[i].IsActive == false)
                {
                    bullets[i].Launch(pos, dir, gravityDir);
                    lastActiveBullet = i;
                    SoundEngine.PlaySound("gunshot");

                    if (!muzzle.Visible)
                        muzzleCounter = 0;
                    if(MuzzleEnabled)
                        muzzle.Visible = true;

                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// One projectile: a position, a direction and a particle group that draws it. While inactive,
    /// its particles are hidden and parked at float.MaxValue.
    /// </summary>
    public class Bullet : IGiver
    {
        protected Vector2 pos;
        protected Vector2 dir;
        protected Vector2 gravityDir;
        protected ParticleGroup particle;
        protected BipedalCharacter character;        
        protected bool isActive;
        protected bool isDeactivating;
        protected bool collideTerrain;
        protected float strength;
        protected float speed;
        protected float launchTime;
        protected float invisibleTime;
        protected string xmlEffectFile;
        protected RectangleF rect;

        /// <summary>
        /// Not referenced by any of the code below.
        /// </summary>
        protected int bulletLife = 160;

        public RectangleF MainRect { get { return rect; } }
        public Vector2 Pos { get { return pos; } }
        public Vector2 Dir { get { return new Vector2(dir.X, dir.Y); } }
        public bool IsActive { get { return isActive; } }
        public ParticleGroup Particles { get { return particle; } }

        protected ObjectLayer objectLayer { get { return character.ObjectLayer; } }
        protected bool belongsToHero { get { return character.IsHero; } }

        public float Speed { get { return speed; } set { speed = value; } }

        /// <summary>
        /// Builds its own particle group from an XML node, while the other constructor takes a
        /// group that already exists; both leave it hidden, not emitting and added to the scene.
        /// </summary>
        public Bullet(BipedalCharacter biCharacter, XElement xmlFile, bool collideTerrain, float bullStrength)
        {
            Initialise(biCharacter);
            InitParticles(xmlFile);
            this.collideTerrain = collideTerrain;
            strength = bullStrength;
        }

        public Bullet(BipedalCharacter biCharacter, ParticleGroup particleGroup, bool collideTerrain, float bullStrength)
        {
            Initialise(biCharacter);
            particle = particleGroup;
            particle.AllVisible = false;
            particle.AllAutoAdding = false;
            particle.AllPos = new Vector2(float.MaxValue, float.MaxValue);
            particle.LowestDepth = 2;
            particle.AddToScene();
            this.collideTerrain = collideTerrain;
            strength = bullStrength;
        }

        protected void Initialise(BipedalCharacter biCharacter)
        {
            launchTime = 0;
            speed = 2;
            isActive = false;
            character = biCharacter;
            rect = new RectangleF(0, 0, 4, 4);
        }

        protected virtual void InitParticles(XElement node)
        {
            particle = new ParticleGroup(objectLayer);
            particle.Import(node);
            particle.AllVisible = false;
            particle.AllAutoAdding = false;
            particle.AllPos = new Vector2(float.MaxValue, float.MaxValue);
            particle.LowestDepth = 2;
            particle.AddToScene();
        }

        /// <summary>
        /// Launching an active bullet does nothing, so a bullet that is already in flight is never
        /// restarted.
        /// </summary>
        public void Launch(Vector2 startPos, Vector2 direction, Vector2 gravityDirection)
        {
            if (isActive) return;

            gravityDir = gravityDirection;
            isActive = true;
            particle.AllVisible = true;
            particle.AllAutoAdding = true;
            // The particles' gravity follows the firing direction scaled by 48, so the trail
            // drifts along the line of flight.
            particle.SetGravity(new Vector3(direction * 48, 0));
            pos = startPos;
            dir = direction;
            launchTime = 0;
        }

        /// <summary>
        /// Stops the bullet and new particle emission but leaves the group visible, so particles
        /// already emitted can remain on screen.
        /// </summary>
        public void Deactivate()
        {
            isActive = false;
            particle.AllAutoAdding = false;
        }

        public virtual void Update()
        {
            if (!isActive)
            {
                // Keeps emission off on every idle frame while the group is still marked visible.
                if (particle.AllVisible)
                {
                    particle.AllAutoAdding = false;
                }
                return;
            }

            // Travel scales with TimeDelta, but launchTime grows by a fixed amount each frame, by
            // speed times the horizontal part of the direction.
            Vector2 moveVec = dir * speed * objectLayer.TimeDelta;
            launchTime += speed * System.Math.Abs(dir.X);

            pos += moveVec;
            // gravityDir is added as a velocity, not an acceleration, so it bends the path at a
            // constant rate; it is zero for the two-argument Bullets.Launch.
            pos += gravityDir * objectLayer.TimeDelta;
            particle.AllPos = pos;

            CheckCollision();
        }

        public void Dispose()
        {
            particle.RemoveFromScene();
        }

        public void CheckCollision()
        {
            // Bullets more than 384 units horizontally or 240 vertically from the camera position
            // are dropped without any hit test.
            if(System.Math.Abs(character.ObjectLayer.LayerCamera.PosX - pos.X) > 384 || System.Math.Abs(character.ObjectLayer.LayerCamera.PosY - pos.Y) > 240)
            {
                Deactivate();
                return;
            }

            //check collision with terrain
            rect.Pos = pos;
            // Centres the 4x4 hit box on the bullet's position.
            rect.X -= rect.Width / 2;
            rect.Y -= rect.Height / 2;
            if (collideTerrain)
            {
                TerrainObject coll = objectLayer.Terrain.IsCollidingWithRestNoNotSolid(rect);
                if (coll != null)
                {
                    Deactivate();
                    // A rectangle hit like an enemy is no wall: it is hit below, as an enemy is.
                    if (!(coll is RectangleTerrain && ((RectangleTerrain)coll).IsHitLikeEnemy))
                        return;
                }
            }

            if (belongsToHero)
            {
                // Each enemy touched in this frame takes the hit before the loop ends, so one
                // bullet can damage several enemies at once.
                List<TerrainObject> enemytypes = objectLayer.Terrain.IsCollidingWithEnemies(rect);
                foreach (TerrainObject t in enemytypes)
                {
                    bool hurting = t.OwnerCharacter.TakeDamage(this, strength, false);
                    if (hurting)
                        Deactivate();
                }
            }
            else
            {
                // The cast to BasicHero assumes that the hero collision query only returns that
                // type.
                BasicHero hero = (BasicHero)objectLayer.Terrain.IsCollidingWithHero(rect);
                if (hero != null)
                {
                    //first check if the hero can block this bullet
                    if (hero.TryBlock(pos, strength))
                    {
                        Deactivate();
                    }
                    else
                    {
                        bool hurting = hero.TakeDamage(this, strength, false);
                        if (hurting)
                        {
                            Deactivate();
                            return;
                        }
                    }
                }
            }
        }
    }
}
