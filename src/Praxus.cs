/*
 * An enemy that stays dormant until the hero comes within 128 units on both axes, after which its
 * AI may update. It ignores damage while its AI is in the Switch state and drops stun from every
 * hit. Its animation set is loaded into a shared static tile on first use and cloned per instance,
 * and FreeStatics clears that tile.
 */
using Wimbledon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Invasion
{
    class Praxus : BipedalEnemy
    {
        protected static Tile baseTile;
        protected bool seenEnemy;

        protected override float iceResistance
        {
            get{return 0;}
        }

        /// <summary>
        /// SetDifficultyParams runs both before and after the AI is created. Both runs set health
        /// to the difficulty maximum, overriding the maximumHealth passed to the base.
        /// </summary>
        public Praxus(ObjectLayer objectLayer, int maximumHealth, int enemyLevel): base(objectLayer, maximumHealth, enemyLevel)
        {
            LoadTile();
            SetDifficultyParams();
            ai = new PraxusAI(this);
            SetDifficultyParams();
            useFire = true;
            seenEnemy = false;
        }

        public override void Dispose()
        {
            base.Dispose();
            ai.Dispose();
        }

        protected override void RecoverFromDamage()
        {
            takingDamage = false;
        }

        public override void Update()
        {
            base.Update();
            CheckSeenEnemy();
        }

        public static void FreeStatics()
        {
            baseTile = null;
        }

        public override bool CanUpdateAI()
        {
            // seenEnemy is only ever set to true, so once the hero has come close the AI updates
            // whenever the character is not frozen, down, standing up or dead.
            return !isFrozen && !fallenDown && !standingUp && !isDead && seenEnemy;
        }

        protected virtual void CheckSeenEnemy()
        {
            // The X test reads the DirFromHero property and the Y test reads the dirFromHero
            // field.
            if(!seenEnemy && System.Math.Abs(DirFromHero.X) < 128 && System.Math.Abs(dirFromHero.Y) < 128)
                seenEnemy = true;
        }

        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {
            // Immune to damage while switching, and stun from hits is always dropped.
            if(ai.State == PraxusAI.PraxusStates.Switch)
                return false;
            return base.TakeDamage(giver, damage, false);
        }

        protected override void HandleDeath()
        {
            if(!isDead)
                return;
            Die(CentrePos, new Vector2(18, 32));
        }

        protected override void SetDeathAnimation()
        {
            // The cast relies on the constructor having assigned a PraxusAI.
            base.SetDeathAnimation();
            (ai as PraxusAI).DestroyParticles();
        }

        protected override void SetDifficultyParams()
        {
            // Maximum health is 20 on Easy, 50 on Hard and 30 otherwise.
            float maxHealth = 30;
            if(Parasitus.GameDifficulty == Difficulty.Easy)
                maxHealth = 20;
            if(Parasitus.GameDifficulty == Difficulty.Hard)
                maxHealth = 50;
            this.health = this.maxHealth = maxHealth;
        }

        protected void LoadTile()
        {
            if(baseTile == null)
            {
                string path = StringHelper.Home + @"Characters\\Enemies\\praxus.xml";
                node = WimbledonGlobal.GetRootNode(path);
                baseTile = new Tile(charLayer);
                baseTile.Import(node);
                // Animations are handled in adjacent pairs, and the loop assumes an even count.
                // Each odd-index animation then gets a 14 unit X deviation.
                for(int i = 0; i < baseTile.Animations.Count; i += 2)
                {
                    FrameAnimation.SetMirrorAnimation(baseTile.Animations[i + 1], baseTile.Animations[i]);
                }
                for(int i = 0; i < baseTile.Animations.Count; i++)
                {
                    if(i % 2 != 0)
                        baseTile.Animations[i].AddDeviation(new Vector2(14, 0));
                }
            }
            tile = new Tile(charLayer);
            tile.CloneInfo(baseTile);
            standardMaskInfo = new RectMaskInfo(new Vector2(36, 36), new Vector2(12, 64));
            crawlMaskInfo = new RectMaskInfo(new Vector2(40, 64), new Vector2(12, 24));
            // The body mask is built from the standard mask offset and size.
            bodyMask = new RectangularMask(this, standardMaskInfo.dev, standardMaskInfo.dimensions, 100);
            SetMaskCat();
            charLayer.AddTile(tile);
        }
    }
}
