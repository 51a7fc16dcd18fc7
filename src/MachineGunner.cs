/*
 * Defines an armored enemy that walks and fires under MachineGunnerAI, with a separate head sprite
 * that follows the body while alive. On death the head pops upward and, when it slows, bursts
 * through a gravity-free explosion created in the constructor. LoadTile imports the sprite once
 * into a static tile shared by all gunners, which FreeStatics clears. Each instance clones that
 * tile and adds its own body and head tiles to the character layer.
 */
using Microsoft.Xna.Framework;
using Wimbledon;


namespace Invasion
{
    public class MachineGunner : BipedalEnemy
    {
        protected override float iceResistance { get { return 60; } }
        /// <summary>
        /// Upward speed of the head after death; HandleDeath lowers it each update until it drops
        /// below 1 and triggers the burst.
        /// </summary>
        private float headVelY = 4f;

        #region Animations
        public const int anim_Wait = 0;
        public const int anim_Walk = 2;
        public const int anim_Shoot = 4;
        #endregion

        #region Vars

        protected int lastFrameFired;
        protected static Tile baseTile;
        protected Tile head;
        protected Explosion explosion;
        #endregion

        #region Methods


        public MachineGunner(ObjectLayer objectLayer, int maximumHealth, int enemyLevel)
            : base(objectLayer, maximumHealth, enemyLevel)
        {
            isUnflinching = true;
            // Health is fixed at 25 here, whatever maximumHealth was passed to the base
            // constructor.
            maxHealth = health = 25f;
            LoadTile();
            deathAnim = anim_Wait;
            ai = new MachineGunnerAI(this);
            ClosestHero();
            explosion = new Explosion(this);
            explosion.DisableGravity = true;
            explosion.AddToScene();
        }
        protected override void HandleDeath()
        {
            if (!isDead) { return; }
            // With headVelY starting at 4 and falling by 0.08 per unit of timeDelta, the head
            // rises for about 37.5 time units before the speed drops under 1. The burst fires only
            // once, at the head position plus (4,4), because the head is hidden at the same
            // moment.
            head.PosY -= timeDelta * headVelY;
            headVelY -= timeDelta * .08f;
            if (headVelY < 1f && !explosion.IsActive && head.Visible) { explosion.Trigger(new Vector3(head.Pos + new Vector2(4), 0)); head.Visible = false; }
            if (explosion.IsActive) { explosion.Update(); }
            base.HandleDeath();
        }

        protected override void FindTerrainDir()
        {
            if (IsAnim(anim_Walk))
            {
                // Frames 0 and 3 of the walk cycle clear both terrain directions and skip the base
                // computation.
                if (tile.CurrentAnimation.CurFrame == 3 || tile.CurrentAnimation.CurFrame == 0)
                {
                    leftDir = rightDir = Vector2.Zero;
                    return;
                }
            }
            base.FindTerrainDir();
        }

        public override void Dispose()
        {
            ai.Dispose();
            charLayer.RemoveTile(head);
            explosion.Dispose();
            base.Dispose();
        }


        public override void SetVariables()
        {
            base.SetVariables();
        }


        protected void LoadTile()
        {
            if (baseTile == null)
            {
                string path = StringHelper.Home + "Characters\\\\Enemies\\\\armor.xml";

                node = WimbledonGlobal.GetRootNode(path);

                baseTile = new Tile(thisCharLayer);
                baseTile.Import(node);
                // Every frame of animation anim_Walk+1 gets a length of 80 before mirroring.
                // Animations are treated as even/odd mirror pairs, so their count must be even,
                // and each even one is shifted 16 to the left.
                for (int i = 0; i < baseTile.Animations[anim_Walk + 1].Frames.Count; i++)
                {
                    baseTile.Animations[anim_Walk + 1].Frames[i].AnimLength = 80;
                }
                for (int i = 0; i < baseTile.Animations.Count; i += 2)
                {
                    FrameAnimation.SetMirrorAnimation(baseTile.Animations[i], baseTile.Animations[i + 1]);
                }
                for (int i = 0; i < baseTile.Animations.Count; i += 2)
                {
                    baseTile.Animations[i].AddDeviation(new Vector2(-16, 0));
                }
            }
            tile = new Tile(thisCharLayer);
            tile.CloneInfo(baseTile);
            // The head uses a 9 by 6 region of armor.png; Update sets its position each frame
            // while the gunner is alive.
            head = new Tile(thisCharLayer, sceneManager.Media.CreateTexture2DFromFile(StringHelper.Textures2D +  "armor.png"), new Rectangle(288, 128, 9, 6), Vector2.Zero, new Vector3(4, 6, 0));



            standardMaskInfo = new RectMaskInfo(new Vector2(28, 44), new Vector2(12, 44));
            crawlMaskInfo = new RectMaskInfo(new Vector2(40, 64), new Vector2(12, 24));
            bodyMask = new RectangularMask(this, standardMaskInfo.dev, standardMaskInfo.dimensions, 100);
            SetMaskCat();

            charLayer.AddTile(tile);
            charLayer.AddTile(head);
        }

        /// <summary>
        /// Clears the shared tile so the next gunner constructed imports it again.
        /// </summary>
        public static void FreeStatics()
        {
            baseTile = null;
        }

        public override void Destroy()
        {
            ai.DisableEffects();
            base.Destroy();
            states.Clear();
            // Freezes the body on frame 0, stops its animation and removes its body collision
            // object from the terrain.
            tile.CurrentAnimation.CurFrame = 0;
            tile.Update(0);
            tile.Animate = false;
            terrain.RemoveCollisionObject(BodyMask.TerrainObject);
        }

        public void Explode()
        {
            tile.Visible = false;
            Destroy();
        }

        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {

            bool wasDead = isDead;
            bool hit = base.TakeDamage(giver, damage, stun);
            // Only the hit that takes the gunner from alive to dead, when dealt by a
            // BipedalCharacter, hides the body and destroys it at once; other killing givers do
            // not trigger Explode.
            if (!wasDead && isDead)
            {
                if (giver is BipedalCharacter)
                {
                    Explode();
                }
            }

            return hit;
        }

        public override void Update()
        {
            if (!isDead)
            {
                // While alive, the head is pinned 30 above CentrePos and moved 4 left when facing
                // left; after death it is no longer repositioned here, so HandleDeath's motion
                // takes over.
                head.Pos = CentrePos;
                head.MirrorHorizontal = !FaceRight;
                head.PosY -= 30;
                head.PosX -= FaceRight ? 0 : 4;
            }
            base.Update();
        }

        #endregion
    }
}
