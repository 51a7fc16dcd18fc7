/*
 * An enemy behaviour that alternates between waiting and throwing one grenade. Update dispatches
 * on the inherited state. HandleWait switches to throwing once a random wait has passed and the
 * grenade is inactive, and HandleThrow launches when the throw animation ends and returns to
 * waiting. The grenade advances through IndependentUpdate. On Hard difficulty a blue flare emits
 * while waiting, and its emission flag doubles as the Invincible value that Sentry.TakeDamage
 * checks.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Wimbledon;
using System.Xml.Linq;

namespace Invasion
{
    public class GrenadeAI : EnemyAI
    {
        /// <summary>
        /// These values are stored in the inherited state field.
        /// </summary>
        public class GrenadeAIStates
        {            
            public const int Waiting = 0;
            public const int ThrowGrenade = 1;
        }
        protected float counter;
        protected int limit;
        protected bool playedSound;
        protected int waitLimit;
        protected RectangleF checkRect;
        protected Grenade grenade;
        protected CustomParticleSystem blueFlare;

        public override bool CanFlinch
        {
            get {return false;}
        }

        /// <summary>
        /// This is true only while the flare is emitting, which means waiting on Hard; SetThrow
        /// turns it off.
        /// </summary>
        public bool Invincible
        {
            get{return blueFlare.AutoAdding;}
        }

        public GrenadeAI(BipedalEnemy owner) : base(owner, StringHelper.Home + @"Variables\Sentry\GrenadeAI.txt")
        {
            // This 128x32 probe is used by FindAddAnim to look for terrain beside the character.
            checkRect = new RectangleF(0, 0, 128, 32);
            grenade = new Grenade(owner);
            string path = StringHelper.Home + "Effects\\\\doppelgangercharge.xml";
            XElement node = WimbledonGlobal.GetRootNode(path);
            blueFlare = new CustomParticleSystem(character.SceneManager, Vector3.Zero, objectLayer.LayerCamera, 0, character.Name + "Flare");
            blueFlare.Import(node);
            blueFlare.Settings.TextureName = "fireblue.png";
            blueFlare.Reinitialize();
            // Each flare channel ranges from 32 to 128, giving grey tints.
            byte min = 32, max = 128;
            blueFlare.Settings.MinColor = new Color(min, min, min);
            blueFlare.Settings.MaxColor = new Color(max, max, max);
            blueFlare.AutoAdding = false;
            blueFlare.Depth = 2;
            sceneManager.AddLayer(blueFlare);
        }

        public override void SetVariables()
        {
            List<string> strs = StringHelper.GetVariables(varPath);
            // Only the first line of the variable file is read, and it becomes the base wait
            // length.
            waitLimit = Convert.ToInt32(strs[0]);
        }

        public override void ResetAI()
        {

        }

        public override void Dispose()
        {
            grenade.Dispose();
            sceneManager.RemoveAndDisposeLayer(blueFlare);
            base.Dispose();
        }

        public override void IndependentUpdate()
        {
            // The grenade moves here, separately from the state handling in Update.
            grenade.Update();
        }

        public override void Update()
        {
            blueFlare.Pos = character.CentrePos;
            // The flare is centred horizontally and placed at the bottom of the mask.
            blueFlare.PosY = rectMask.MainRect.Y2;
            switch(state)
            {
                case GrenadeAIStates.Waiting:
                    HandleWait();
                    break;
                case GrenadeAIStates.ThrowGrenade:
                    HandleThrow();
                break;
            }
        }

        protected void SetWait()
        {
            state = GrenadeAIStates.Waiting;
            tile.SetAnimation(Sentry.anim_Wait + FindAddAnim());
            counter = 0;
            // The wait lies between waitLimit and 1.5 times it; for example, waitLimit 100 gives
            // NextInt(100, 150).
            limit = Gus.NextInt(waitLimit, waitLimit + waitLimit / 2);
            if(Parasitus.GameDifficulty == Difficulty.Hard)
                blueFlare.AutoAdding = true;
        }

        protected int FindAddAnim()
        {
            // The +1 variant is chosen when the hero is more than 1 unit to the right. A probe on
            // the chosen side flips the choice when it meets terrain whose PosY is over 64 from
            // the probe top. Because the second check runs after the first flip, blocked terrain
            // on both sides ends back at 0.
            int add = dirFromHero.X > 1 ? 1 : 0;
            checkRect.Y = character.CentrePos.Y - checkRect.Height / 2;
            if(add == 0)
            {
                checkRect.X = character.CentrePos.X - checkRect.Width;
                TerrainObject to = objectLayer.Terrain.IsCollidingWithRest(checkRect);
                if(to != null && Math.Abs(to.PosY - checkRect.Y) > 64)
                    add = 1;
            }
            if(add == 1)
            {
                checkRect.X = character.CentrePos.X;
                TerrainObject to = objectLayer.Terrain.IsCollidingWithRest(checkRect);
                if(to != null && Math.Abs(to.PosY - checkRect.Y) > 64)
                    add = 0;
            }
            return add;
        }

        protected void SetThrow()
        {
            character.RecalculateTileRect();
            // While the character is off screen the state stays Waiting. The counter is already
            // past the limit, so a throw is retried on every update.
            if(objectLayer.IsOutsideScreen(character.TileRect))
                return;
            state = GrenadeAIStates.ThrowGrenade;
            counter = 0;
            tile.SetAnimation(Sentry.anim_ThrowGrenade + FindAddAnim());
            blueFlare.AutoAdding = false;
            playedSound = false;
        }

        protected void HandleWait()
        {
            counter += timeDelta;
            if(counter > limit && !grenade.IsActive)
                SetThrow();
        }

        protected void HandleThrow()
        {
            // The swipe sound plays once, when the animation reaches frame 1.
            if(!playedSound && tile.CurrentAnimation.CurFrame == 1)
            {
                playedSound = true;
                SoundEngine.PlaySound("axeswipe");
            }
            if(tile.CurrentAnimation.Finished)
            {
                // Grenade.Launch takes its X sign from the owner's FaceRight, so the passed flag
                // only sets launchRight.
                grenade.Launch(character.CentrePos, FaceRight);
                SetWait();
            }
        }
    }
}
