/*
 * A falling crate that breaks into fading debris, drawn with three tiles cut from one texture and
 * added hidden to the owner's tile layer. Launch shows the crate at a start point. Each Update
 * then speeds it downward and tests a rectangle against terrain and heroes, and either hit swaps
 * it for debris through PrepareDebris. While the crate tile is hidden, Update moves the small
 * piece, fades both pieces and clears IsActive once the fade drops below zero. Before Launch,
 * Update does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;

namespace Invasion
{
    public class BreakableCrate
    {
        protected Tile              crate;
        protected Tile              smallSegment;
        protected Tile              bigSegment;
        protected RectangleF        checkRect;        
        protected BipedalCharacter  owner;
        protected Vector2           pos;        
        protected Vector2           debrisSpeed;
        /// <summary>
        /// Debris alpha, counted down from 255.
        /// </summary>
        protected float             fade;
        protected float             fallSpeed;
        protected bool              fading;

        public bool IsActive
        {
            get;
            private set;
        }        

        protected ObjectLayer objectLayer
        {
            get
            {
                return owner.ObjectLayer;
            }
        }

        public BreakableCrate(BipedalCharacter ownerCharacter)
        {
            owner = ownerCharacter;
            Texture2D tex = ownerCharacter.SceneManager.Media.CreateTexture2DFromFile("cityforest3.png");
            crate = new Tile(ownerCharacter.ObjectLayer.TileLayer,
                             tex,
                             new Rectangle(416, 96, 40, 32),
                             Vector2.Zero,
                             new Vector3(20, 16, 0),
                             Vector2.One,
                             Vector3.Zero,
                             false,
                             false);
            smallSegment = new Tile(ownerCharacter.ObjectLayer.TileLayer,
                             tex,
                             new Rectangle(416, 32, 22, 16),
                             Vector2.Zero,
                             new Vector3(11, 8, 0),
                             Vector2.One,
                             Vector3.Zero,
                             false,
                             false);
            bigSegment = new Tile(ownerCharacter.ObjectLayer.TileLayer,
                             tex,
                             new Rectangle(448, 32, 40, 32),
                             Vector2.Zero,
                             new Vector3(20, 16, 0),
                             Vector2.One,
                             Vector3.Zero,
                             false,
                             false);
            // The hit rectangle has the crate's size and takes its corner from pos.
            checkRect = new RectangleF(0, 0, crate.Width, crate.Height);
            ownerCharacter.ObjectLayer.TileLayer.AddTile(crate);
            ownerCharacter.ObjectLayer.TileLayer.AddTile(smallSegment);
            ownerCharacter.ObjectLayer.TileLayer.AddTile(bigSegment);
            crate.Visible = smallSegment.Visible = bigSegment.Visible = false;
        }

        /// <summary>
        /// Alpha and fall speed are reset here so the same crate can be launched again.
        /// </summary>
        public void Launch(Vector2 startPos)
        {
            crate.Visible = true;
            IsActive = true;
            smallSegment.Visible = bigSegment.Visible = false;
            smallSegment.SetAlpha(255);
            bigSegment.SetAlpha(255);
            crate.Pos = startPos;
            pos = startPos;
            fallSpeed = 0;
        }

        public void Update()
        {
            if (!IsActive)
            {
                return;
            }
            float timeDelta = objectLayer.TimeDelta;
            if (crate.Visible)
            {
                // Speed grows 0.1 per time unit, so after 10 units the crate falls 1 unit per time
                // unit.
                fallSpeed += 0.1f * timeDelta;
                pos.Y += timeDelta * fallSpeed;
                crate.Pos = pos;
                checkRect.X = pos.X;
                checkRect.Y = pos.Y;
                TerrainObject terrainObj = objectLayer.Terrain.IsCollidingWithRest(checkRect);
                // Terrain with its bottom edge at y 64 or above is ignored, so the crate falls
                // through it and breaks only on lower terrain.
                if (terrainObj != null && (terrainObj as RectangleTerrain).MainRect.BottomRight.Y > 64)
                {
                    PrepareDebris();
                    return;
                }
                Character heroChar = objectLayer.Terrain.IsCollidingWithHero(checkRect);
                if (heroChar != null)
                {
                    // A hero hit takes 4 damage with stun, and the crate breaks.
                    heroChar.TakeDamage(owner, 4, true);
                    PrepareDebris();
                    return;
                }
                return;
            }
            // Fading at 2.5 per time unit takes about 102 time units to go from 255 to below zero.
            fade -= timeDelta * 2.5f;
            debrisSpeed.Y += timeDelta * 0.15f;
            // Debris gravity is 0.15 per time unit, with the falling speed capped at 8.
            if (debrisSpeed.Y > 8)
            {
                debrisSpeed.Y = 8;
            }
            // Only the small piece moves and spins, at a roll rate equal to its x speed; the big
            // piece stays where the crate broke.
            smallSegment.Pos += debrisSpeed * timeDelta;
            smallSegment.Roll += timeDelta * debrisSpeed.X;
            if (fade < 0)
            {
                bigSegment.Visible = false;
                smallSegment.Visible = false;
                IsActive = false;
                return;
            }
            // Fade is between 0 and 255 here, so the byte cast keeps its value.
            byte a = (byte)fade;            
            bigSegment.SetAlpha(a);
            smallSegment.SetAlpha(a);
        }

        protected void PrepareDebris()
        {
            crate.Visible = false;
            fade = 255;
            smallSegment.Pos = crate.Pos;
            smallSegment.Roll = 0;
            bigSegment.Pos = crate.Pos;
            smallSegment.Visible = bigSegment.Visible = true;
            // X speed is a multiple of 0.5 from the range the call returns. Y speed is negative,
            // so the piece first rises, then gravity pulls it down.
            debrisSpeed = new Vector2(Gus.NextInt(-5, 6) * 0.5f, Gus.NextInt(-5,-1));
	        SoundEngine.PlaySound( "thud" );
        }

        /// <summary>
        /// Takes the three tiles out of the layer.
        /// </summary>
        public void Dispose()
        {
            owner.ObjectLayer.TileLayer.RemoveTile(crate);
            owner.ObjectLayer.TileLayer.RemoveTile(bigSegment);
            owner.ObjectLayer.TileLayer.RemoveTile(smallSegment);            
        }
    }
}
