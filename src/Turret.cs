/*
 * An enemy turret whose behaviour comes from a TurretAI made in either constructor. One
 * constructor loads its own tile and adds it to the character layer. The other reuses an existing
 * tile, marks the turret external, sets health and makes it unflinching. External turrets place
 * their mask from the tile and return before the base CompletelyFaded. On death a turret drifts
 * and spins along a random fallDir.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;

namespace Invasion
{
    public class Turret : BipedalEnemy
    {
        #region Member Variables

        protected Vector2 fallDir;
        bool isExternal;

        #endregion
        #region Properties
        public bool IsExternal { get { return isExternal; } }
        protected override float iceResistance { get { return 0.0f; } }

        #endregion
        #region Constructor(s)
        public Turret(ObjectLayer objectLayer, int maximumHealth, int enemyLevel)
            : base(objectLayer, maximumHealth, enemyLevel)
        {
            LoadTile();

            ai = new TurretAI(this);
        }

        public Turret(Tile sourceTile, ObjectLayer objectLayer, int maximumHealth, int enemyLevel)
            : base(objectLayer, maximumHealth, enemyLevel)
        {
            LoadDataFromUsedTile(sourceTile);

            isExternal = true;
            // Only this constructor sets health and maxHealth from maximumHealth here and sets
            // isUnflinching.
            health = maxHealth = maximumHealth;

            isUnflinching = true;

            ai = new TurretAI(this);
        }
        #endregion

        protected override void DamageBlood()
        {
        }

        public override void Dispose()
        {
            base.Dispose();
            ai.Dispose();
        }

        public override BipedalCharacter ClosestHero()
        {
            return base.ClosestHero();
        }

        protected void LoadTile()
        {
            Texture2D bodyText = SceneManager.Media.CreateTexture2DFromFile("turret.png");
            tile = new Tile(charLayer, bodyText, new Rectangle(0, 0, 32, 5), Vector2.Zero, new Vector3(32, 2.5f, 0), Vector2.One, Vector3.Zero, false, false);

            CreateMaskShit();
            base.SetMaskCat();
            charLayer.AddTile(tile);
        }

        protected void LoadDataFromUsedTile(Tile sourceTile)
        {
            tile = sourceTile;

            CreateMaskShit();
            base.SetMaskCat();
        }

        protected void CreateMaskShit()
        {
            standardMaskInfo = new RectMaskInfo(new Vector2(0, 0), new Vector2(16, 16));
            crawlMaskInfo = new RectMaskInfo(new Vector2(40, 64), new Vector2(12, 24));

            bodyMask = new RectangularMask(this, standardMaskInfo.dev, standardMaskInfo.dimensions, 100);
            ignoreGravity = true;

            bodyMask.TerrainObject.IsActive = false;
        }

        public override void Destroy()
        {
            // Bullets from the AI's pool are deactivated before the base destruction runs.
            ai.DisableEffects();
            fallDir = new Vector2(Gus.NextInt(-8, 7), Gus.NextInt(-5, 0));
            base.Destroy();
        }

        protected override void CompletelyFaded()
        {
            if (isExternal)
                return;
            base.CompletelyFaded();
        }

        protected override void HandleDeath()
        {
            if (!isDead)
                return;

            // fallDir.Y grows by 0.05 per time unit, so an upward start such as -4 turns downward
            // after 80 units.
            Pos += fallDir * timeDelta;
            fallDir.Y += 0.05f * timeDelta;
            float rotSpeed = timeDelta * 6;
            // The spin pushes the roll away from 90 at 6 per time unit: below 90 it keeps falling,
            // and at or above 90 it keeps rising.
            if (tile.Roll < 90)
            {
                tile.Roll -= rotSpeed;
            }
            else
            {
                tile.Roll += rotSpeed;
            }
            base.HandleDeath();
        }

        protected override void UpdateMaskPos()
        {
            // An external mask takes the tile's top-left corner: a centre of (100,50) with
            // dimensions (32,5) puts it at (84,47.5).
            if (isExternal)
            {
                bodyMask.Pos = tile.Centre;
                bodyMask.Pos -= tile.Dimensions / 2;
            }
            else
            {
                base.UpdateMaskPos();
            }
        }


        public override void Update()
        {
            base.Update();
        }
    }
}
