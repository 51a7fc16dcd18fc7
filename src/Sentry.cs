/*
 * A Sentry enemy whose behaviour is fixed at construction as either a grenade thrower or a
 * shooter. Health depends on difficulty and overrides the maximum passed in. Animation constants
 * index pairs, with +1 as the partner variant. On death, Destroy hides the tile, fires a segmented
 * body explosion and removes the body collision. HandleDeath then fades six explosion tiles and
 * launches blood for the first 10 units of the death counter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;
using System.Xml.Linq;

namespace Invasion
{
    public class Sentry : BipedalEnemy
    {
        /// <summary>
        /// Each constant steps by 2 because each animation takes a pair of slots; for example,
        /// anim_Wait is 14 and its partner is 15.
        /// </summary>
        public const int anim_Walk = 0;
        public const int anim_Shoot = anim_Walk + 2;
        public const int anim_ShootWalk = anim_Walk + 4;
        public const int anim_ShootDuck = anim_Walk + 6;
        public const int anim_Roll = anim_Walk + 8;
        public const int anim_ThrowGrenade = anim_Walk + 10;
        public const int anim_ShootUp = anim_Walk + 12;
        public const int anim_Wait = anim_Walk + 14;
        protected int lastFrameFired;
        protected float deathCounter;
        protected static Tile baseTile;
        protected SegmentedBodyExplosion explosion;

        protected override float iceResistance
        {
            get { return 60; }
        }

        public Sentry(ObjectLayer objectLayer, int maximumHealth, int enemyLevel, bool isGrenader) : base(objectLayer, maximumHealth, enemyLevel)
        {
            // Health is 1 on Easy, 6 on Hard and 3 otherwise.
            int maxHealth = 3;
            if(Parasitus.GameDifficulty == Difficulty.Easy)
                maxHealth = 1;
            if(Parasitus.GameDifficulty == Difficulty.Hard)
                maxHealth = 6;
            this.health = this.maxHealth = maxHealth;
            LoadTile();
            deathAnim = anim_Wait;
            isUnflinching = true;
            if(isGrenader)
                ai = new GrenadeAI(this);
            else
                ai = new SentryAI(this);
            explosion = new SegmentedBodyExplosion(this);
            ClosestHero();
            // The starting pose faces the hero and uses slot 7 when the hero is to the right.
            tile.SetAnimation(dirFromHero.X > 0 ? anim_ShootDuck + 1 : anim_ShootDuck);
        }

        public override bool CanUpdateAI()
        {
            return base.CanUpdateAI();
        }

        public override void Dispose()
        {
            explosion.RemoveTiles();
            ai.Dispose();
            base.Dispose();
        }

        public override void Update()
        {
            explosion.Update();
            base.Update();
        }

        public override void SetVariables()
        {
            // The jumping values are loaded after Inverse is set.
            jumping.Inverse = true;
            string dir = StringHelper.Home + @"Variables\Sentry\";
            jumping.SetVariablesFromFile(dir + "jumping.txt");
            base.SetVariables();
        }

        protected void LoadTile()
        {
            if(baseTile == null)
            {
                string path = StringHelper.Home + @"Characters\\Enemies\\Sentry.xml";
                node = WimbledonGlobal.GetRootNode(path);
                baseTile = new Tile(charLayer);
                baseTile.Import(node);
                // The last frames of animations 3 and 5 last 500. The first frame of animation 11
                // lasts eight times its imported length. Every frame of animation 1 lasts 80.
                baseTile.Animations[anim_Walk + 3].LastFrame.AnimLength = baseTile.Animations[anim_Walk + 5].LastFrame.AnimLength = 500;
                baseTile.Animations[anim_ThrowGrenade + 1].Frames[0].AnimLength *= 8;
                for(int i = 0; i < baseTile.Animations[anim_Walk + 1].Frames.Count; i++)
                {
                    baseTile.Animations[anim_Walk + 1].Frames[i].AnimLength = 80;
                }
                for(int i = 0; i < baseTile.Animations.Count; i += 2)
                {
                    // Pairs are passed even-index first, the opposite order to Praxus.
                    FrameAnimation.SetMirrorAnimation(baseTile.Animations[i], baseTile.Animations[i + 1]);
                }
                for(int i = 0; i < baseTile.Animations.Count; i += 2)
                {
                    // Only even-index animations get the 4 unit X deviation.
                    baseTile.Animations[i].AddDeviation(new Vector2(4, 0));
                }
            }
            tile = new Tile(charLayer);
            tile.CloneInfo(baseTile);
            standardMaskInfo = new RectMaskInfo(new Vector2(38, 44), new Vector2(12, 42));
            crawlMaskInfo = new RectMaskInfo(new Vector2(40, 64), new Vector2(12, 24));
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
            // The isDead guard keeps a second call from repeating the explosion and teardown.
            if(isDead)
                return;
            SoundEngine.PlaySound("splat");
            explosion.Activate(false);
            tile.Visible = false;
            ai.DisableEffects();
            base.Destroy();
            // After the base teardown, states are cleared, the animation is frozen on frame 0 and
            // the body mask leaves the terrain.
            states.Clear();
            tile.CurrentAnimation.CurFrame = 0;
            tile.Update(0);
            tile.Animate = false;
            terrain.RemoveCollisionObject(BodyMask.TerrainObject);
        }

        protected override void HandleDeath()
        {
            if(!isDead)
                return;
            deathCounter += timeDelta;
            // This assumes the segmented explosion holds at least six tiles.
            for(int i = 0; i < 6; i++)
            {
                DeathFade(explosion.Tiles[i], Vector2.Zero);
            }
            if(deathCounter < 10)
            {
                LaunchBlood(1, CentrePos);
            }
            base.HandleDeath();
        }

        public void Explode()
        {
            tile.Visible = false;
            Destroy();
        }

        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {
            // While the grenade AI is invincible, hits are ignored entirely.
            if(ai is GrenadeAI && (ai as GrenadeAI).Invincible)
                return false;
            bool oldDead = isDead;
            bool hit = base.TakeDamage(giver, damage, stun);
            // Explode runs only when this hit moves the Sentry from alive to dead and the giver is
            // a BipedalCharacter. Grenade blasts pass a null giver, so they do not trigger it.
            if(!oldDead && isDead && giver is BipedalCharacter)
                Explode();
            return hit;
        }
    }
}
