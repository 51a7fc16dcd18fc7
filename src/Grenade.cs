/*
 * A thrown projectile owned by a bipedal character. It launches with a random sideways spread,
 * falls under a capped pull, bounces off terrain, then hides its tile and starts a particle burst
 * once its fuse counter reaches the explode time. While it stays in the exploded state it damages
 * the opposing side through a terrain rectangle. The constructor registers the tile, the particle
 * layers and the explosion rectangle with the owner's layers, and Dispose removes them. Update
 * returns at once until Launch or LaunchCluster activates the grenade, then runs movement,
 * CheckBounce and HandleExplosion in that order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;
using System.Xml.Linq;

namespace Invasion
{
    public class Grenade
    {
        /// <summary>
        /// Fuse lengths in the same units as the summed timeDelta: enemy owners use 300 and others
        /// use 80. The burst starts at explodeTime and the grenade deactivates at 1.25 times that,
        /// so 375 for enemies and 100 for others.
        /// </summary>
        protected const float enemyExplodeTime = 300;
        protected const float heroExplodeTime = 80;
        protected Tile tile;
        protected BipedalCharacter owner;
        protected Vector2 vParticleOffset = Vector2.Zero;
        protected RectangleF rect;
        protected XElement node;
        protected ParticleSystem flame, sparks;
        protected RectangleTerrain explosion;
        /// <summary>
        /// explodeTime starts at the enemy value, and the constructor always overwrites it by owner
        /// type.
        /// </summary>
        protected float launchCounter, explodeTime = enemyExplodeTime;
        protected bool isActive, hasExploded, launchRight;
        /// <summary>
        /// bouncePos and bounceDir keep the position and direction from just before the latest
        /// bounce, and LaunchCluster copies them into another grenade.
        /// </summary>
        protected Vector2 pos, dir, bouncePos, bounceDir, gravity;
        protected bool hasBounced;

        public bool HasBounced
        {
            get{return hasBounced;}
        }

        public bool IsActive
        {
            get{return isActive;}
        }
        
        protected SceneManager SceneManager
        {
            get{return owner.SceneManager;}
        }

        protected Camera camera
        {
            get{return owner.ObjectLayer.LayerCamera;}
        }

        protected float timeDelta
        {
            get{return owner.ObjectLayer.TimeDelta;}
        }

        public Grenade(BipedalCharacter ownerCharacter)
        {
            owner = ownerCharacter;
            Texture2D tex = owner.SceneManager.Media.CreateTexture2DFromFile("Sentry.png");
            TileLayer tl = owner.ObjectLayer.TileLayer;
            // The tile uses a 4x6 region of the sheet and stays hidden until a launch.
            tile = new Tile(tl, tex, new Rectangle(704, 352, 4, 6), Vector2.Zero, new Vector3(2, 3, 0), Vector2.One, Vector3.Zero, false, false);
            tl.AddTile(tile);
            tile.Visible = false;
            isActive = false;
            gravity = Vector2.Zero;
            // rect is sized to the tile, and Update moves it so pos is its centre.
            rect = new RectangleF(0, 0, tile.Dimensions.X, tile.Dimensions.Y);
            if(ownerCharacter is BipedalEnemy)
            {
                node = WimbledonGlobal.GetRootNode(StringHelper.Home + "Effects\\grenadeflare.xml");
                // The first two ParticleSystem elements in document order feed flame and then
                // sparks. The enumerator results are not checked, so the code relies on the file
                // holding at least two.
                IEnumerable<XElement> ces = node.Descendants("ParticleSystem");
                flame = new CustomParticleSystem(SceneManager, Vector3.Zero, camera, 0, owner.Name + "_GrenadeFlareFlame");
                sparks = new CustomParticleSystem(SceneManager, Vector3.Zero, camera, 0, owner.Name + "_GrenadeFlareSparks");
                IEnumerator<XElement> e;
                e = ces.GetEnumerator();
                e.MoveNext();
                flame.Import(e.Current);
                e.MoveNext();
                sparks.Import(e.Current);
                // Both imported effects are cut to a third of their tick duration.
                flame.Settings.Duration = new TimeSpan((int)(flame.Settings.Duration.Ticks / 3f));
                sparks.Settings.Duration = new TimeSpan((int)(sparks.Settings.Duration.Ticks / 3f));
                flame.Depth = sparks.Depth = 2;
                SceneManager.AddLayer(flame);
                SceneManager.AddLayer(sparks);
                // Emission stays off until HandleExplosion turns sparks on.
                flame.AutoAdding = sparks.AutoAdding = false;
                explodeTime = enemyExplodeTime;
                // The emitters sit at the tile position minus this offset, which is 32 lower in Y
                // than the tile.
                vParticleOffset.Y = 32;
            }
            else
            {
                flame = new ExplosionParticleSystem(SceneManager, Vector3.Zero, camera, 0, owner.Name + "_GrenadeExplosion");
                flame.Settings.Duration = new TimeSpan((int)(flame.Settings.Duration.Ticks / 2f));
                // sparks refers to the same system as flame, so turning on sparks.AutoAdding
                // drives the single explosion effect, and the same layer is added twice.
                sparks = flame;
                flame.Depth = sparks.Depth = 2;
                SceneManager.AddLayer(flame);
                SceneManager.AddLayer(sparks);
                flame.AutoAdding = sparks.AutoAdding = false;
                explodeTime = heroExplodeTime;
            }
            // A 32x32 terrain rectangle is registered inactive, and CheckCollision repositions it
            // and queries with its MainRect.
            explosion = new RectangleTerrain(20, new Vector2(32, 32));
            explosion.Name = "sentrygrenadeexplosion";
            ownerCharacter.ObjectLayer.Terrain.AddCollisionObject(explosion);
            explosion.IsActive = false;
        }

        /// <summary>
        /// The base velocity is (1.5, -4), and the X part gains NextInt(-5, 8) * 0.15; a draw of -5
        /// gives 0.75. The sign comes from owner.FaceRight, while throwRight only sets launchRight.
        /// The counter starts at a random value up to a quarter of explodeTime, at most 75 for
        /// enemies, which shortens the fuse.
        /// </summary>
        public void Launch(Vector2 launchPos, bool throwRight)
        {
            launchRight = throwRight;
            // The current frame is flagged as changed and the tile runs a zero-time update before
            // it is made visible.
            tile.CurrentFrame.IsChanged = true;
            tile.Update(0);
            float xVal = 1.5f;
            float yVal = -4;
            xVal += Gus.NextInt(-5, 8) * 0.15f;
            dir = new Vector2(owner.FaceRight ? xVal : -xVal, yVal);
            pos = launchPos;
            launchCounter = Gus.NextInt(0, (int)explodeTime / 4);
            hasExploded = false;
            isActive = true;
            hasBounced = false;
            tile.Visible = true;
        }

        /// <summary>
        /// launchDir is used as given, and the same random X spread is added whichever way X
        /// points.
        /// </summary>
        public void Launch(Vector2 launchPos, Vector2 launchDir)
        {            
            launchRight = launchDir.X > 0;
            tile.CurrentFrame.IsChanged = true;
            tile.Update(0);
            float xVal = launchDir.X;
            float yVal = launchDir.Y;
            xVal += Gus.NextInt(-5, 8) * 0.15f;
            dir = new Vector2(xVal, yVal);
            pos = launchPos;
            launchCounter = Gus.NextInt(0, (int)explodeTime / 4);
            hasExploded = false;
            isActive = true;
            hasBounced = false;
            tile.Visible = true;
        }

        /// <summary>
        /// This starts from the base grenade's last bounce, so it is only meaningful once
        /// HasBounced is true. It copies the base grenade's fuse counter, so both explode together.
        /// </summary>
        public void LaunchCluster(Grenade baseGrenade)
        {
            launchRight = baseGrenade.launchRight;
            pos = baseGrenade.bouncePos;
            dir = baseGrenade.bounceDir;
            launchCounter = baseGrenade.launchCounter;
            hasBounced = false;
            hasExploded = false;
            isActive = true;
            tile.Visible = true;
        }

        public void Dispose()
        {
            SceneManager.RemoveAndDisposeLayer(flame);
            SceneManager.RemoveAndDisposeLayer(sparks);
            owner.ObjectLayer.TileLayer.RemoveTile(tile);
        }

        public void Update()
        {
            if(!isActive)
                return;
            // Gravity adds 0.1 per time unit and caps the fall speed at 5. For example, a launch Y
            // of -4 peaks after 40 time units.
            dir.Y += timeDelta * 0.1f;
            if(dir.Y > 5)
                dir.Y = 5;
            pos += dir * timeDelta;
            rect.Pos = pos - tile.Dimensions / 2;
            tile.Pos = rect.Pos;
            tile.Roll += dir.X * timeDelta * 10;
            CheckBounce();
            // The counter grows only after the explosion test, so each test sees the previous
            // update's count.
            HandleExplosion();
            launchCounter += timeDelta;
        }

        protected void HandleExplosion()
        {
            // Requiring both !hasExploded and a visible tile makes the burst fire once per launch,
            // and Launch resets both.
            if(!hasExploded && launchCounter >= explodeTime && tile.Visible)
            {
                tile.Visible = false;
                flame.Pos = sparks.Pos = tile.Pos - vParticleOffset;
                sparks.AutoAdding = true;
                hasExploded = true;
                SoundEngine.PlaySound("GrenadeLauncherExplosion");
            }
            // Deactivation comes a quarter fuse after the burst. When an enemy owner is already
            // dead, the grenade disposes its own layers and tile here.
            if(launchCounter >= explodeTime* 1.25f)
            {
                Deactivate();
                if(owner is BipedalEnemy)
                {
                    if(owner.IsDead)
                        Dispose();
                }
            }
            // hasExploded is not cleared by Deactivate, so collision also runs on the deactivating
            // update. Damage is applied on every update while the grenade is exploded.
            if(hasExploded)
            {
                CheckCollision();
            }
        }

        protected void CheckBounce()
        {
            TerrainObject to = null;
            // Falling grenades use IsCollidingWithRest, and rising ones use the NoNotSolid
            // variant.
            if(dir.Y > 0)
                to = owner.Terrain.IsCollidingWithRest(rect);
            else
                to = owner.Terrain.IsCollidingWithRestNoNotSolid(rect);
            if(to != null)
            {
                hasBounced = true;
                bouncePos = pos;
                bounceDir = dir;
                // Y is always reversed and halved, so a fall at 4 becomes -2. When the hit
                // object's PosY is less than pos.Y, X is scaled by a negative factor from
                // NextInt(1, 9) * -0.125; a draw of 4 gives -0.5. Otherwise the draw range spans
                // zero, so X may keep or flip its sign.
                if(to.PosY < pos.Y)
                    dir *= new Vector2(Gus.NextInt(1, 9) * -0.125f, -0.5f);
                else
                    dir *= new Vector2(Gus.NextInt(-8, 9) * -0.125f, -0.5f);
                // One step along the new direction moves the grenade off the surface before the
                // next test.
                pos += dir;
            }
        }

        public void Deactivate()
        {            
            isActive = false;
            // Emission stops and the fuse resets, but tile visibility and hasExploded are left for
            // Launch to reset.
            flame.AutoAdding = false;
            sparks.AutoAdding = false;
            launchCounter = 0;
        }

        public void CheckCollision()
        {
            explosion.Pos = flame.Pos;
            // The damage rectangle sits at the emitter position shifted 16 to the left.
            explosion.PosX -= 16;
            // Hero owners hit every overlapping enemy, and other owners hit the hero found. Each
            // hit deals 5 damage with no stun and a null giver.
            if(owner is BasicHero)
            {
                List<TerrainObject> collidedEnemies = owner.ObjectLayer.Terrain.IsCollidingWithEnemies(explosion.MainRect);
                foreach(TerrainObject obstacle in collidedEnemies)
                    obstacle.OwnerCharacter.TakeDamage(null, 5, false);
            }
            else
            {
                Character bh = owner.ObjectLayer.Terrain.IsCollidingWithHero(explosion.MainRect);
                if(bh != null)
                    bh.TakeDamage(null, 5, false);
            }
        }
    }
}
