/*
 * Defines an enemy that cannot be brought down: each hit runs the normal damage handling and then
 * refills health to 1000. Its AI does nothing on reset, setup or update, and it ignores gravity.
 * As with other enemies, one imported template tile is shared and cloned per instance in LoadTile.
 */
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    public class TargetDummy : BipedalEnemy
    {
        protected const float targetDummyHealth = 1000f;
		
        protected static Tile baseTile;

        protected override float iceResistance
        {
            get { return 0; }
        }

        public TargetDummy(ObjectLayer objectLayer, int maximumHealth, int enemyLevel)
            : base(objectLayer, maximumHealth, enemyLevel)
        {
            health = maxHealth = targetDummyHealth;
            // The AI gets an empty variable path and all its overrides are empty, so the dummy
            // never acts on its own.
            ai = new TargetDummyAI(this, "");

            ignoreGravity = true;
            fadeSpeed = 4;

            LoadTile();
        }

        public void LoadTile()
        {
            if (baseTile == null)
            {
                string path = StringHelper.Home + "Characters\\\\Enemies\\\\Sentry.xml";
                node = WimbledonGlobal.GetRootNode(path);
                baseTile = new Tile(charLayer);
                baseTile.Import(node);
                // Last frames of animations 3 and 5 are held for 500, and every frame of animation
                // 1 is set to 80, before mirroring.
                baseTile.Animations[3].LastFrame.AnimLength = baseTile.Animations[5].LastFrame.AnimLength = 500;
				for (var j = 0; j < baseTile.Animations[1].Frames.Count; ++j)
				{
					baseTile.Animations[1].Frames[j].AnimLength = 80;
				}

                //Add mirrored animations
                for (int i = 0; i < baseTile.Animations.Count; i += 2)
                {
                    // Count must be even here, or i + 1 runs past the end.
                    FrameAnimation.SetMirrorAnimation(baseTile.Animations[i], baseTile.Animations[i + 1]);
                }

                //Apply deviation for left anims
                for (int i = 0; i < baseTile.Animations.Count; i += 2)
                {
                    baseTile.Animations[i].AddDeviation(new Vector2(4, 0));
                }
            }

            standardMaskInfo = new RectMaskInfo(new Vector2(20, 30), new Vector2(12, 14));
            tile = new Tile(charLayer);
            tile.CloneInfo(baseTile);
            standardMaskInfo = new RectMaskInfo(new Vector2(38, 44), new Vector2(12, 42));
            crawlMaskInfo = new RectMaskInfo(new Vector2(40, 64), new Vector2(12, 24));
			
            bodyMask = new RectangularMask(this, standardMaskInfo.dev, standardMaskInfo.dimensions);
            SetMaskCat();

            charLayer.AddTile(tile);
            tile.SetAnimation(0);
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public static void FreeStatics()
        {
            baseTile = null;
        }

        public override void Destroy()
        {
            base.Destroy();

        }

        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {
            // base.TakeDamage still runs its effects, but health is refilled afterwards and true
            // is returned whatever the base result, so health never stays below 1000 after a hit.
            base.TakeDamage(giver, damage, stun);
            health = targetDummyHealth;
            return true;
        }
    }

    public class TargetDummyAI : EnemyAI
    {
        public TargetDummyAI(BipedalEnemy ownerCharacter, string variablePath)
            : base(ownerCharacter, variablePath)
        {
        }

        public override void ResetAI()
        {
        }
        public override void SetVariables()
        {           
        }
        public override void Update()
        {
        }
    }
}
