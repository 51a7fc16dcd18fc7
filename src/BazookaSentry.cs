/*
 * A rocket-firing enemy whose health is set by game difficulty and whose sprite is copied from one
 * tile that is loaded once and shared by every instance. The constructor loads that tile, attaches
 * a BazookaSentryAI to do the shooting, and creates a SegmentedBodyExplosion that Update drives
 * each frame. Destroy and Explode hide the sprite and set off the body explosion. HandleDeath then
 * fades the first six pieces and sprays blood for the first 10 time units. FreeStatics drops the
 * shared tile so the next instance reloads it from file.
 */
using Microsoft.Xna.Framework;
using Wimbledon;
namespace Invasion
{
    /// <summary>
    /// A long range attacker, BazookaSentrys fire rockets at the enemy.
    /// </summary>
    public class BazookaSentry : BipedalEnemy
    {
        /// <summary>
        /// Animation ids are even; the id plus one is the mirrored copy paired up in LoadTile,
        /// which is why the constructor adds one to face the other way.
        /// </summary>
        public const int anim_WalkShoot = 0;
        public const int anim_DuckShoot = 2;
        public const int anim_ShootUp = 4;
        public const int anim_Wait = 6;
        protected int lastFrameFired;
        protected float deathCounter;
        /// <summary>
        /// Set by the first LoadTile call and shared by all instances; each instance draws with its
        /// own clone in tile.
        /// </summary>
        protected static Tile baseTile;

        SegmentedBodyExplosion bodyExplosion;
        protected override float iceResistance { get { return 60.0f; } }
        public BazookaSentry(ObjectLayer objectLayer, int maximumHealth, int enemyLevel)
            : base(objectLayer, maximumHealth, enemyLevel)
        {
            // Health comes from difficulty alone: 1 on Easy, 6 on Hard, 3 otherwise. Both health
            // and maxHealth get this value.
            int maxHealth = 3;
            if (Parasitus.GameDifficulty == Difficulty.Easy)
                maxHealth = 1;
            if (Parasitus.GameDifficulty == Difficulty.Hard)
                maxHealth = 6;

            health = maxHealth;
            this.maxHealth = maxHealth;
            
            LoadTile();


            this.deathAnim = anim_Wait;
            isUnflinching = true;
            ai = new BazookaSentryAI(this, false);
            ClosestHero();
            // Picks the mirrored wait animation (odd id) when dirFromHero.X is positive;
            // ClosestHero is called just before dirFromHero is read.
            tile.SetAnimation(dirFromHero.X > 0.0f ? anim_Wait + 1 : anim_Wait);
            bodyExplosion = new SegmentedBodyExplosion(this);
            
        }
        public override void Dispose()
        {
            // The explosion pieces' tiles are removed and the AI is disposed before the base class
            // disposes the rest.
            bodyExplosion.RemoveTiles();
            ai.Dispose();
            base.Dispose();
        }
        public override void Update()
        {
            bodyExplosion.Update();
            base.Update();
        }
        public override void SetVariables()
        {
            base.SetVariables();
        }
        protected override void HandleDeath()
        {
            // Acts only after death. deathCounter grows by timeDelta each call, so blood stops
            // once 10 time units have passed.
            if (!isDead) return;
            deathCounter += timeDelta;
            for (int i = 0; i < 6; i++)
            {
                // Indexes 0 to 5, so the body explosion must hold at least six tiles.
                DeathFade(bodyExplosion.Tiles[i], Vector2.Zero);
            }
            if (deathCounter < 10.0f)
                LaunchBlood(1, CentrePos);
            base.HandleDeath();
        }
        protected void LoadTile()
        {
            if (baseTile == null)
            {
                string tilePath = StringHelper.Home + "Characters\\\\Enemies\\\\BazookaSentry.xml";
                node = WimbledonGlobal.GetRootNode(tilePath);
                baseTile = new Tile(charLayer);
                baseTile.Import(node);
                // Changes frame timings on the odd, mirrored variants: the last frame of
                // duck-shoot and shoot-up lasts 500, and every walk-shoot frame lasts 80.
                baseTile.Animations[anim_DuckShoot + 1].LastFrame.AnimLength = baseTile.Animations[anim_ShootUp + 1].LastFrame.AnimLength = 500;
                for (int i = 0; i < baseTile.Animations[anim_WalkShoot+1].Frames.Count; i++)
                    baseTile.Animations[anim_WalkShoot + 1].Frames[i].AnimLength = 80;
                // Pairs each even animation with the odd one after it. The animation count must be
                // even, or i + 1 runs past the end.
                for (int i = 0; i < baseTile.Animations.Count; i += 2)
                    FrameAnimation.SetMirrorAnimation(baseTile.Animations[i], baseTile.Animations[i + 1]);
                // Shifts only the even animations by 4 along X.
                for (int i = 0; i < baseTile.Animations.Count; i += 2)
                    baseTile.Animations[i].AddDeviation(new Vector2(4.0f, 0.0f));
            }
            tile = new Tile(charLayer);
            // Each sentry draws with its own clone, so Visible, the current frame and Animate are
            // set on the instance's tile and not on baseTile.
            tile.CloneInfo(baseTile);
            standardMaskInfo = new RectMaskInfo(new Vector2(38.0f, 52.0f), new Vector2(12.0f, 36.0f));
            crawlMaskInfo = new RectMaskInfo(new Vector2(40.0f, 64.0f), new Vector2(12.0f, 24.0f));
            bodyMask = new RectangularMask(this, standardMaskInfo.dev, standardMaskInfo.dimensions, 100);
            SetMaskCat();
            charLayer.AddTile(tile);
        }
        public static void FreeStatics()
        {
            baseTile = null;
        }
        public override void Destroy()
        {
            // Does nothing when isDead is already true, so a repeated Destroy or Explode has no
            // further effect.
            if (isDead) return;
            SoundEngine.PlaySound("splat");
            ai.DisableEffects();
            bodyExplosion.Activate(true);
            this.tile.Visible = false;
            base.Destroy();
            // After base.Destroy, states are cleared, the animation is pinned to frame 0 and
            // frozen, and the body leaves terrain collision.
            states.Clear();
            tile.CurrentAnimation.CurFrame = 0;
            tile.Update(0);
            tile.Animate = false;
            terrain.RemoveCollisionObject(BodyMask.TerrainObject);
        }
        public void Explode()
        {
            bodyExplosion.Activate(true);
            this.tile.Visible = false;
            Destroy();
        }
        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {
            return base.TakeDamage(giver, damage, stun);
        }
    }
}
