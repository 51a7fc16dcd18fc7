/*
 * Models one reusable rocket. Launch places it and marks it active. Update runs every frame to
 * play the launch flame, move it through MissileUpdate, drop smoke and test collisions. Explode
 * turns it into an expanding fireball, which HandleExploded plays until the rocket goes inactive;
 * only then can the same object be launched again, since Launch ignores calls while active.
 * Subclasses change the flight through MissileUpdate and calcSmokePos, and the sprite template is
 * loaded once into a static shared by all rockets and cleared by FreeStatics.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Wimbledon;


namespace Invasion
{
    /*  This class defines the behavior of a rocket.  */

    public class Rocket
    {
        #region Constants

        /// <summary>
        /// Frames the explosion ring lasts before the rocket deactivates.
        /// </summary>
        protected const int flameLife = 50;
        /// <summary>
        /// Distance per unit of TimeDelta: 2.35 at the default RocketSpeed of 1, which Launch
        /// replaces with its speed argument.
        /// </summary>
        protected float missileSpeed {get{return 2.35f * RocketSpeed;}}
        /// <summary>
        /// Frames of launch-tube flame before isLaunched is set.
        /// </summary>
        protected const int launchTime = 20;
        /// <summary>
        /// Damage dealt to a character that is hit, passed without stun.
        /// </summary>
        protected const int missileDamage = 3;
        protected float RocketSpeed = 1f;
        protected const float fuel = 5;
        protected const float fuelBurn = .1f;

        #endregion Constants

        #region Properties

        public bool initialFaceRight = true;
        /// <summary>
        /// The location of the rocket after its launch. Once a rocket explodes, it marks the area where it exploded.
        /// </summary>
        public Vector3 Pos { get { return pos; } }
        /// <summary>
        /// The direction of the rocket after its launch. This represents the current trajectory.
        /// </summary>
        public Vector2 Dir { get { return new Vector2(dir.X, dir.Y); } }


        protected SceneManager sceneManager { get { return character.SceneManager; } }
        protected Camera camera { get { return character.ObjectLayer.LayerCamera; } }
        /// <summary>
        /// True from Launch until HandleExploded finishes the explosion.
        /// </summary>
        public bool IsActive { get { return isActive; } }
        public bool HasExploded { get { return hasExploded; } }
        public bool IsFromTubeLauncher = true;

        #endregion Properties

        #region Variables

        protected BipedalCharacter character;
        protected Vector3 pos;
        protected Vector3 dir;
        protected Vector3 launchPos;

        protected FireballParticleSystem fire;   //for explosion

        protected FireTrailParticleSystem rocket; //for body of rocket itself
        protected ProjectileTrailParticleSystem smoke;

        protected bool isActive;
        protected bool hasExploded;
        protected bool isLaunched;
        /// <summary>
        /// Counts Update calls; after Explode resets it to 0, it also sets the radius of the
        /// explosion ring.
        /// </summary>
        protected int launchCounter;

        protected Tile tile;
        protected Quad quad;
        protected Cue gasCue;
        protected static Tile baseTile;

        protected int launchFrames;
        /// <summary>
        /// Accumulated TimeDelta that limits smoke emission to about once per time unit.
        /// </summary>
        protected float Counter;

        #endregion Variables

        #region Methods

        public Rocket(ref FireballParticleSystem fireSystem, ref ProjectileTrailParticleSystem smokeSystem, ref FireTrailParticleSystem rocketSystem, BipedalCharacter c)
        {
            isActive = false;
            hasExploded = false;
            isLaunched = false;
            launchFrames = 0;
            fire = fireSystem;
            smoke = smokeSystem;
            rocket = rocketSystem;
            character = c;
            LoadTile();

            // The gas sound is started and paused at once so Launch can resume it and Explode can
            // pause it.
            gasCue = SoundEngine.GetCue("flamegas");
            gasCue.Play();
            gasCue.Pause();
        }

        void LoadTile()
        {
            if (baseTile == null)
            {
                string root = StringHelper.Home + "Characters\\\\Enemies\\\\rockets.xml";

                XElement node = WimbledonGlobal.GetRootNode(root);

                baseTile = new Tile(character.ObjectLayer.TileLayer);
                baseTile.Import(node);
                // Animations are stored as even/odd mirror pairs, so their count must be even.
                for (int i = 0; i < baseTile.Animations.Count; i += 2)
                {
                    FrameAnimation.SetMirrorAnimation(baseTile.Animations[i], baseTile.Animations[i + 1]);
                }
            }
            tile = new Tile(character.ObjectLayer.TileLayer);
            tile.CloneInfo(baseTile);
            character.ObjectLayer.TileLayer.AddTile(tile);
            tile.CurAnim = 0;
            // The tile stays hidden until Launch; the quad is the box CheckCollision tests with.
            tile.Visible = false;
            quad = new Quad(sceneManager, camera, Vector3.Zero, 12, 3, new Color(0, 100, 0, 100));
            character.ObjectLayer.PrimitiveLayer.AddObject(quad);
        }
        public static void FreeStatics()
        {
            baseTile = null;
        }
        /*
         *  The main launch method for a rocket. This takes in the position of a launcher, and the launchers bearings,
         * a rocket will be spawned with the received paramaters.
         */

        public virtual void Launch(Vector3 startPos, Vector3 startDir, BipedalCharacter hero, float speed)
        {
            // An active rocket, whether still flying or still showing its explosion, ignores new
            // launches.
            if (isActive) { return; }
            RocketSpeed = speed;
            hasExploded = false;
            isActive = true;
            isLaunched = false;
            // The facing at launch is kept for calcSmokePos overrides; the flame placement in
            // Update uses the firer's current facing instead.
            initialFaceRight = character.FaceRight;
            launchFrames = 0;
            dir = startDir;
            dir.Normalize();

            pos = startPos;
            launchPos = startPos;
            launchCounter = 0;
            Vector2 tilePos = Vector2.Zero;
            tilePos.X = pos.X;
            tilePos.Y = pos.Y;
            tile.Pos = tilePos;
            tile.CurAnim = 1;
            tile.Visible = true;

            SoundEngine.PlaySound("missilelaunch");
            gasCue.Resume();
        }

        public void Update()
        {
            if (!isActive) { return; }
            HandleExploded();
            // Incremented before the hasExploded return so the explosion ring keeps growing.
            launchCounter += 1;
            if (hasExploded) { return; }

            if (!isLaunched)
            {
                if (launchFrames > launchTime)
                {
                    isLaunched = true;
                }
                else
                {
                    if (IsFromTubeLauncher)
                    {
                        Vector3 particlePos = launchPos;
                        Vector3 particleDir;

                        if (character.FaceRight)
                        {
                            // The flame appears behind the launcher: 22 left of launchPos and
                            // aimed left when facing right, otherwise 41 right and aimed right.
                            particlePos += new Vector3(-22, 1, 0);
                            particleDir = new Vector3(-1, 0, 0);
                        }
                        else
                        {
                            particlePos += new Vector3(41, 1, 0);
                            particleDir = new Vector3(1, 0, 0);
                        }
                        fire.AddParticle(particlePos, particleDir);

                    }
                    launchFrames += 1;
                }
            }

            MissileUpdate();
            if (Counter > 1)
            {
                // Smoke only starts once the rocket is at least 12 units from launchPos when the
                // firer faces right, or 2 when facing left. Each emission adds two smoke and two
                // trail particles, with the trail velocity opposite dir times 10.
                float dist = character.FaceRight ? 12 : 2;
                if ((launchPos - Pos).Length() >= dist)
                {
                    Vector3 smokePos = calcSmokePos();
                    int l = 2;
                    for (int i = 0; i < l; i++)
                    {
                        smoke.AddParticle(smokePos, Vector3.Zero);
                        rocket.AddParticle(smokePos, -dir * 10);
                    }
                }
                Counter = 0;
            }
            Counter += character.ObjectLayer.TimeDelta;
            // Collision is tested after the move, against the new position.
            CheckCollision();        //collision test
        }

        public virtual Vector3 calcSmokePos()
        {
            Vector3 smokePos = pos;
            if (character.FaceRight)
            {
                smokePos.Y += 1;
            }
            else
            {
                smokePos.Y += 1;
                smokePos.X += 7;
            }
            return smokePos;
        }

        public virtual void MissileUpdate()
        {
            pos += dir * missileSpeed * character.ObjectLayer.TimeDelta;
            tile.Pos = new Vector2(Pos.X, Pos.Y);
        }

        public virtual void HandleExploded()
        {
            if (!hasExploded) { return; }

            Vector3 expandDir = new Vector3();

            // Eight directions 45 degrees apart, four particles each, give 32 particles per frame.
            // They are placed launchCounter units from pos, so the ring widens by one unit per
            // frame; after 50 frames the rocket turns inactive and can be launched again.
            for (int i = 0; i < 360; i += 45)
            {
                expandDir = new Vector3(MathFunctions.RotateFromOrigin(Vector2.UnitY, Vector2.Zero, i), 0);
                int l = 4;
                for (int j = 0; j < l; j++)
                {
                    fire.AddParticle(pos + expandDir * launchCounter, expandDir);
                }
            }
            if (launchCounter > flameLife)
            {
                hasExploded = false;
                isActive = false;
            }

        }

        public virtual void Explode()
        {
            // Repeat calls do nothing, so a second hit cannot restart the fireball.
            if (hasExploded) { return; }
            hasExploded = true;
            launchCounter = 0;
            tile.Visible = false;
            gasCue.Pause();
            SoundEngine.PlaySound("GrenadeLauncherExplosion");
            fire.SceneManager.Bloom.Reset();
        }
        // test for collision with terrain objects and characters
        public void CheckCollision()
        {
            if (hasExploded) { return; }

            quad.Pos = Pos;
            // The box is 12 by 5 with its corner at Pos, truncated to whole units.
            quad.Dimensions = new Vector2(12, 5);
            quad.MapVerts();
            Rectangle rect = new Rectangle((int)quad.Pos.X, (int)quad.Pos.Y, (int)quad.Dimensions.X, (int)quad.Dimensions.Y);
            List<Vector2> rectPos = MathFunctions.VertsFromRect(rect);
            foreach (TerrainObject t in character.ObjectLayer.Terrain.CollisionObjects)
            {
                // Skips hitboxes of the firer, of the tank driver's own tank, of fellow enemies
                // when fired by an enemy, of dead or inactive characters, and inactive terrain.
                if (t.AttachedToCharacter)
                {
                    if (t.OwnerCharacter == character) { continue; }
                    if (character is TankDriver)
                    {
                        TankDriver td = (TankDriver)character;
                        if (t.OwnerCharacter == td || t.OwnerCharacter == td.OwnerTank) { continue; }
                    }
                    if (character is BipedalEnemy && t.OwnerCharacter is BipedalEnemy) { continue; }
                    if (t.OwnerCharacter.IsDead || !t.OwnerCharacter.IsActive)
                    {
                        continue;
                    }
                }
                else if (!t.IsActive) { continue; }

                if (MathFunctions.IsColliding2(rectPos, t.Vertices))
                {
                    if (t.AttachedToCharacter)
                    {
                        // Only the first qualifying overlap is handled, since the loop breaks
                        // after it.
                        t.OwnerCharacter.TakeDamage(character, missileDamage, false);
                    }
                    else if (character is BasicHero)
                    {
                        continue;
                    }
                    // A character hit explodes the rocket, and so does terrain struck by a
                    // non-hero's rocket.
                    if (!hasExploded) { Explode(); }
                    break;
                }
            }
        }

        public bool CheckCollisionRay(List<Vector2> ray)
        {
            foreach (TerrainObject t in character.ObjectLayer.Terrain.CollisionObjects)
            {
                // Tests the given vertices against terrain objects not attached to characters,
                // whether active or not. It only reports an overlap, without dealing damage or
                // exploding.
                if (MathFunctions.IsColliding2(ray, t.Vertices) && !t.AttachedToCharacter)
                {
                    return true;
                }
            }
            return false;
        }

        public virtual void Dispose()
        {
            // Releases the sound cue and removes the tile and quad from their layers; the shared
            // base tile stays until FreeStatics.
            isActive = false;
            hasExploded = false;
            gasCue.Dispose();
            character.ObjectLayer.TileLayer.RemoveTile(tile);
            character.ObjectLayer.PrimitiveLayer.RemoveObject(quad);
        }

        #endregion Methods
    }
}
