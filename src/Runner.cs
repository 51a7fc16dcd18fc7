/*
 * A walking enemy built on BipedalEnemy that can also be set up as a stationary gunner with a
 * turret or handed to a RunnerAI for its behaviour, and that breaks into six flying body pieces
 * when it dies. The constructor loads a tile cloned from one shared base tile, builds the body
 * masks and, for gunners, a turret tile plus a collision box, then creates the RunnerAI and a
 * SegmentedBodyExplosion. Update drives the body pieces before the base update. Destroy,
 * HandleDeath and Dispose work through the AI state, the body pieces, the burning cue and the
 * turret in turn.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Wimbledon;
using Wimbledon.Framework;

namespace Invasion {
    public class Runner : BipedalEnemy {
        #region Constants

        /// <summary>
        /// Each constant is the even index of an animation pair; LoadTile links index i to i + 1
        /// through SetMirrorAnimation, and callers pick the +1 partner by facing.
        /// </summary>
        public const int anim_Run = 0;
        public const int anim_Shoot = 2;
        public const int anim_ShootUp = 4;
        public const int anim_Wait = 6;
        public const int anim_Gunner = 8;

        #endregion

        #region Fields

        protected Cue burningCue;

        /// <summary>
        /// Pos setter: on the first assignment for a gunner it picks a facing from the spawn point
        /// and places the turret's collision box beside the body. For example, with FaceRight false
        /// and Pos (100, 200), the 40-wide turret box lands at (60, 232).
        /// </summary>
        protected int lastFrameFired;
        protected override float iceResistance { get { return 60f; } }

        protected static Tile baseTile;

        public bool IsRetard { get; set; }

        protected Tile turret;
        protected RectangleTerrain turretTerrain;
        public Tile Turret { get { return turret; } }

        private SegmentedBodyExplosion bodyExplosion;

        private bool isGunner, hasSetTurretPos;

        private bool disabledBullets;

        private float deathCounter;
        
        #endregion

        #region Properties

        public override Vector2 Pos {
            get {
                return base.Pos;
            }
            set {
                base.Pos = value;

                // hasSetTurretPos limits this to the first assignment, so later moves never shift
                // the turret.
                if (isGunner && !hasSetTurretPos) {
                    hasSetTurretPos = true;
                    ClosestHero();

                    bool canFaceRight = true;
                    // Without a current map the gunner keeps the default of facing right.
                    if (owner.CurrentMap != null) {
                        canFaceRight = owner.SpawnPoint.X > PosX;
                    }

                    tile.SetAnimation(canFaceRight ? anim_Gunner + 1 : anim_Gunner);
                    turret.MirrorHorizontal = !canFaceRight;

                    // Update turret pos.
                    value.X += FaceRight ?
                        rectMask.Dimensions.X : -turretTerrain.Dimensions.X;
                    value.Y += 32f;
                    turretTerrain.Pos = value;

                    RecalculateTileRect();
                }
            }
        }
        
        #endregion

        #region Methods

        public Runner(ObjectLayer objectLayer, int maximumHealth, int enemyLevel,
            bool isKamikaze, bool isGunner) : base(objectLayer, maximumHealth, enemyLevel) {

            // The maximumHealth argument is overridden: gunners and kamikazes get 3 health and
            // every other runner gets 1.
            health = maxHealth = isGunner || isKamikaze ? 3 : 1;
            // isGunner must be set before LoadTile, because LoadGunnerMask reads it to decide
            // whether to build the turret.
            this.isGunner = isGunner;

            // Load tile.
            LoadTile();

            this.deathAnim = anim_Wait;
            isUnflinching = true;
            // The AI is created after the tile exists, since RunnerAI's gunner setup recalculates
            // the tile rectangle.
            ai = new RunnerAI(this, false, isGunner);

            // Set facing tile.
            ClosestHero();
            // The wait pair's mirrored animation is used when the hero is to the right.
            tile.SetAnimation(dirFromHero.X > 0f ? anim_Wait + 1 : anim_Wait);

            // Segmented body explosion.
            bodyExplosion = new SegmentedBodyExplosion(this);

            IsRetard = false;
        }

        /// <summary>
        /// Returns false while IsRetard is set. A living runner in the Kamikaze or Gunner state
        /// always updates; anything else defers to the base rule.
        /// </summary>
        override public bool CanUpdateAI() {
            if (IsRetard) {
                return false;
            }

            if (!isDead) {
                if (((RunnerAI)ai).State == RunnerAI.RunnerAIStates.Kamikaze) {
                    return true;
                } else if (((RunnerAI)ai).State == RunnerAI.RunnerAIStates.Gunner) {
                    return true;
                }
            }
            return base.CanUpdateAI();
        }

        override protected void CompletelyFaded() {
            // Gunners return before base.CompletelyFaded, so the base completion never runs for
            // them.
            if (isGunner) { return; }
            
            base.CompletelyFaded();
        }

        override public void Dispose() {
            // The body pieces are removed from the tile layer first. The turret tile and its
            // collision box are removed after the base dispose, and only when a turret was built.
            bodyExplosion.RemoveTiles();
            ai.Dispose();
            base.Dispose();

            if (burningCue != null) {
                burningCue.Stop(AudioStopOptions.Immediate);
                burningCue.Dispose();
            }
            if (turret != null) {
                ObjectLayer.Terrain.RemoveCollisionObject(turretTerrain);
                charLayer.RemoveTile(turret);
            }
        }

        override public void Update() {
            bodyExplosion.Update();

            base.Update();
        }

        override public void SetVariables() {
            // Inverse is set before the jump file is read, and base.SetVariables runs last.
            jumping.Inverse = true;
            string dir = StringHelper.Home + "Variables\\Runner\\";

            // Jump.
            jumping.SetVariablesFromFile(dir + "jumping.txt");

            base.SetVariables();
        }

        /// <summary>
        /// baseTile is static, so the XML is imported and its animations adjusted once for all
        /// runners; each instance then clones it. FreeStatics clears it so that the next runner
        /// imports it again.
        /// </summary>
        protected void LoadTile() {
            // First time load.
            if (baseTile == null) {
                string nodeStr = StringHelper.Home + @"Characters\\Enemies\\Runner.xml";
                node = WimbledonGlobal.GetRootNode(nodeStr);
                baseTile = new Tile(charLayer);
                baseTile.Import(node);

                // The last frames of the mirrored shoot and shoot-up animations both get a length
                // of 220.
                baseTile.Animations[anim_Shoot + 1].LastFrame.AnimLength =
                    baseTile.Animations[anim_ShootUp + 1].LastFrame.AnimLength = 220;

                // Speeds things up a little.
                for (int i = 0; i < baseTile.Animations[anim_Run + 1].Frames.Count; i++) {
                    baseTile.Animations[anim_Run + 1].Frames[i].AnimLength = 80;
                }

                // Mirror.
                for (int i = 0; i < baseTile.Animations.Count; i += 2) {
                    FrameAnimation.SetMirrorAnimation(baseTile.Animations[i], baseTile.Animations[i + 1]);
                }

                // Deviation.
                for (int i = 0; i < baseTile.Animations.Count; i += 2) {
                    baseTile.Animations[i].AddDeviation(new Vector2(4f, 0f));
                }
            }
            
            // Load from baseTile.
            tile = new Tile(charLayer);
            tile.CloneInfo(baseTile);

            // Mask Info.
            standardMaskInfo = new RectMaskInfo(new Vector2(30f, 24f), new Vector2(12f, 42f));
            crawlMaskInfo = new RectMaskInfo(new Vector2(40f, 64f), new Vector2(12f, 24f));
            bodyMask = new RectangularMask(this, standardMaskInfo.dev, standardMaskInfo.dimensions, 100);
            SetMaskCat();

            // LoadGunnerMask reads tile.Texture, so it has to run after the tile is created above.
            LoadGunnerMask();

            // Add tile.
            charLayer.AddTile(tile);
        }

        /// <summary>
        /// For gunners, creates a 40 x 32 collision box and a turret tile cut from the runner's
        /// texture, attaches the tile to the box and registers the box with the terrain. Dispose
        /// undoes both registrations.
        /// </summary>
        protected void LoadGunnerMask() {
            if (isGunner) {
                turretTerrain = new RectangleTerrain(1, new Vector2(40f, 32f));
                turret = new Tile(charLayer, tile.Texture, new Rectangle(96, 144, 56, 48),
                    new Vector2(-8f, -16f), Vector3.Zero, Vector2.One, Vector3.Zero, !FaceRight, false);
                turretTerrain.AttachTransformable(turret);
                turretTerrain.IgnoreGravity = false;
                turretTerrain.IsStatic = false;
                ObjectLayer.Terrain.AddCollisionObject(turretTerrain);

                charLayer.AddTile(turret);
            }
        }

        public new static void FreeStatics() {
            baseTile = null;
        }

        override public void Destroy() {
            // The isDead guard stops a second call from replaying the sound, pickup and body
            // explosion.
            if (isDead) { return; }

            bool isBig = false;
            // A kamikaze death uses the larger limb speeds and forces the AI's explosion by
            // pushing its counter past the limit.
            if (((RunnerAI)ai).State == RunnerAI.RunnerAIStates.Kamikaze) {
                isBig = true;
                tile.Visible = false;
                ((RunnerAI)ai).TriggerExplosion();
            }

            SoundEngine.PlaySound("splat");
            AddPickup();

            hasFaded = true;
            IsRetard = false;
            bodyExplosion.Activate(isBig);
            tile.Visible = false;

            base.Destroy();

            // Animation.
            states.Clear();
            // After the state stack is cleared, the frame is reset and applied with a zero-time
            // update, then animation stops, so the tile stays on frame 0.
            tile.CurrentAnimation.CurFrame = 0;
            tile.Update(0f);
            tile.Animate = false;

            // Burning sound.
            if (burningCue != null) {
                burningCue.Play();
            }

            // The body mask's terrain object is removed so the corpse no longer collides.
            terrain.RemoveCollisionObject(BodyMask.TerrainObject);
        }

        protected override void HandleDeath() {
            // deathCounter adds timeDelta each frame. Blood is launched while it is below 10, and
            // once it passes 100 the AI's effects are disabled; disabledBullets makes that happen
            // only once.
            if (!isDead) { return; }

            // Body pieces fade out.
            deathCounter += timeDelta;
            // Six matches the size of the body explosion's tile array.
            for (int i = 0; i < 6; i++) {
                DeathFade(bodyExplosion.Tiles[i], Vector2.Zero);
            }
            if (deathCounter < 10f) {
                LaunchBlood(1f, CentrePos);
            }

            if (deathCounter > 100f && !disabledBullets) {
                disabledBullets = true;
                ai.DisableEffects();
            }

            base.HandleDeath();
        }

        /// <summary>
        /// Called from RunnerAI.HandleKamikaze while the AI is still in the Kamikaze state. The
        /// Destroy that follows therefore activates the pieces again with isBig true, and its limb
        /// speeds replace the ones drawn here.
        /// </summary>
        public void Explode() {
            bodyExplosion.Activate(false);
            tile.Visible = false;
            Destroy();
        }

        public override bool TakeDamage(IGiver giver, float damage, bool stun) {
            // No damage is taken while IsRetard is set.
            if (IsRetard) { return false; }

            return base.TakeDamage(giver, damage, stun);
        }

        #endregion
    }
}
