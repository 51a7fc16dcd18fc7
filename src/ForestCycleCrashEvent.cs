/*
 * Scripts a one-off crash scene. Once any hero passes x 1180, the first hero is made to crawl and
 * a conversation starts, then a state machine runs Waiting, BikeCrash and WhiteFade in order.
 * Waiting counts 20 time units after the conversation ends, with hero controls locked. BikeCrash
 * drops the burning cycle along a curving path until it falls below y 156, then sets off a
 * BikeExplosion and starts the fire and smoke. WhiteFade lets the pieces fly for 40 units, then
 * shows the wreck, restores controls and starts a second conversation.
 */
using System;
using Wimbledon;
using Microsoft.Xna.Framework;

namespace Invasion
{
    public class ForestCycleCrashEvent : Event
    {
        private enum CycleCrashState
        {
            Waiting,
            BikeCrash,
            WhiteFade
        }

        CycleCrashState state;
        private Map map;
        private Tile cycleTile;
        private CustomParticleSystem particle;
        private float counter;
        /// <summary>
        /// Velocity of the falling cycle; its Y grows each frame, which bends the path downward.
        /// </summary>
        private Vector2 dir;
        private BikeExplosion explosion;

        Runner[] runner;

        private bool triggered;

        public ForestCycleCrashEvent(Map ownerMap, ObjectLayer objectLayer, string eventName)
            : base(objectLayer, eventName)
        {
            map = ownerMap;
            cycleTile = map.FindObject("CycleTile") as Tile;
            particle = map.FindObject("CometFire") as CustomParticleSystem;
            
            isActive = true;
            triggered = false;

            // BikeExplosion takes the CrashedCycle layer's tiles and hides them at once, so the
            // wreck stays unseen until the explosion.
            explosion = new BikeExplosion(objectLayer, map, cycleTile);

            // Fire and smoke emit nothing until the crash turns AutoAdding back on.
            CustomParticleSystem sys = map.FindLayer("BikeFire") as CustomParticleSystem;            sys.AutoAdding = false;
            sys = map.FindLayer("BikeSmoke") as CustomParticleSystem;            sys.AutoAdding = false;

            state = CycleCrashState.Waiting;

            runner = new Runner[2];
            runner[0] = new Runner(objectLayer, 1, 1, false, false);
            runner[0].Pos = new Vector2(1316, 130);
            runner[0].IsRetard = true;
            runner[1] = new Runner(objectLayer, 1, 1, false, false);
            runner[1].Pos = new Vector2(1346, 130);
            runner[1].IsRetard = true;
            
            // The second runner starts in its Fall animation; both runners are destroyed when the
            // cycle explodes.
            runner[1].Tile.SetAnimation((int)Runner.RetardAnims.Fall);

            objectLayer.AddCharacter(runner[0]);
            objectLayer.AddCharacter(runner[1]);
            
            dir = new Vector2(2.5f, 0.8f);
        }

        protected void Trigger()
        {
            triggered = true;
            InvasionTrooper trooper = owner.Heroes[0].Character as InvasionTrooper;
            owner.Heroes[0].Controls.Keys("Crawl").FeedInput();
            trooper.ToggleQuestionMark();

            Wimbledon.Conversation.StartConversation(8, true);
        }

        public override void Update()
        {
            if (!isActive)
                return;

            // Until triggered, each update only checks hero positions and returns, so the state
            // machine does not run.
            if (!triggered)
            {
                foreach (Wimbledon.Hero hero in owner.Heroes)
                {
                    if (hero.Character.PosX > 1180)
                    {
                        Trigger();
                        break;
                    }
                }
                return;
            }
            
            switch (state)
            {
                case CycleCrashState.Waiting:

                    HandleWaiting();
                    
                    break;
                case CycleCrashState.BikeCrash:

                    HandleCrash();
                
                    break;
                case CycleCrashState.WhiteFade:
                    HandleWhiteFade();
                    break;
            }
        }

        protected void HandleWaiting()
        {
            if (Wimbledon.Conversation.Expired)
            {
                // counter starts at 0, so the sound and the control lock happen once, on the first
                // update after the conversation expires.
                if (counter == 0)
                {
                    SoundEngine.PlaySound("jetpass");
                    // Lock the player
                    owner.LockHeroControls();
                }
                        
                counter += timeDelta;

                if (counter > 20)
                {
                    state = CycleCrashState.BikeCrash;
                    counter = 0;
                }
            }
        }

        protected void HandleCrash()
        {
            dir.Y += 0.03f * timeDelta;
            // With the starting dir of (2.5, 0.8) and a TimeDelta of 1, the cycle first moves 40
            // right and about 12.8 down per update.
            Vector2 actualLoc = dir * 16 * timeDelta;
            cycleTile.Pos += actualLoc;
            particle.Pos += actualLoc;

            // The particle rotation gets the same wobble as the tile's Roll, so the flames tilt
            // with the cycle.
            float wobble = (float)Math.Sin(TimeHelper.GetRandTicks * 0.05f) * 0.5f * timeDelta;
            cycleTile.Roll += wobble;
            particle.Rotation += wobble;
                    
            if (cycleTile.PosY > 156)
            {
                // Time to stop, and explode!
                state = CycleCrashState.WhiteFade;
                counter = 0;
                explosion.Activate(false);
                        
                cycleTile.Visible = false;
                particle.Visible = false;
                        
                // Emission is switched on here; the layers' Visible flags are only set at the end
                // of HandleWhiteFade.
                CustomParticleSystem sys = map.FindLayer("BikeFire") as CustomParticleSystem;             sys.AutoAdding = true;
		        sys = map.FindLayer("BikeSmoke") as CustomParticleSystem;                                  sys.AutoAdding = true;
                
                runner[0].Destroy();
                runner[1].Destroy();

                SoundEngine.PlaySound("GrenadeLauncherExplosion");
            }
        }

        protected void HandleWhiteFade()
        {
            explosion.Update();
                    
            counter += timeDelta;
            if (counter > 40)
            {
                // After this, isActive is false and Update returns early, so the explosion pieces
                // stop moving.
                cycleTile.Visible = false;
                particle.Visible = false;

                TileLayer crashedCycle = map.FindLayer("CrashedCycle") as TileLayer; 
                crashedCycle.Visible = true;
                CustomParticleSystem sys = map.FindLayer("BikeFire") as CustomParticleSystem; 
                sys.Visible = true;
                
                sys = map.FindLayer("BikeSmoke") as CustomParticleSystem; 
                sys.Visible = true;
                        
                isActive = false;

                owner.UnlockHeroControls();
                foreach (Hero hero in owner.Heroes)
                {
                    hero.Controls.Enable = true;
                }

                // Releases the Crawl input that Trigger fed, so the hero no longer crawls.
                owner.Heroes[0].Controls.Keys("Crawl").UnfeedInput();

                InvasionTrooper trooper = owner.Heroes[0].Character as InvasionTrooper;
                trooper.ToggleExclamationMark();
                Conversation.StartConversation(20, true);
            }
        }
    }
}
