/*
 * Plays a scripted scene in three states. Approach pans the camera left while a scripted Ninja
 * walks in. Reveal blows Bateman apart at a fixed time and puts the hidden first hero where the
 * blast happens, and Switch runs two conversations while the Ninja walks away. A looping fire
 * sound and an enlarged explosion tied to Bateman last for the whole event and are disposed in
 * Undo. The event switches itself off once the last conversation has expired.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

using Wimbledon;
using System.Diagnostics;

namespace Invasion
{
    public class HangarRuinsEvent : Event
    {
        public enum SegueState
        {
            Approach,
            Reveal,
            Switch,            
        }

        private Bateman bateman;
        private RectangleTerrain endRect;
        private Ninja ninja;

        private SegueState state;        
        private Map map;

        private Explosion explosion;
        private Limb heart;
        private Cue burning;

        private bool movingNinja;
        private float counter;

        public HangarRuinsEvent(Map sourceMap, ObjectLayer objectLayer, string eventName)
            : base(objectLayer, eventName)
        {
            this.map = sourceMap;
            ninja = new Ninja(owner, 1, PlayerDevice.Keyboard, true);
            ninja.Controls.Enable = false;
            // The Ninja is driven by fed input rather than a player, walking left from x 750 until
            // HandleApproach stops it.
            ninja.Controls.Keys("Left").FeedInput();
            ninja.PosX = 750;
            ninja.PosY = 170;
            owner.AddCharacter(ninja);

            bateman = new Bateman(owner, 100, 1);
            bateman.Pos = new Vector2(260, 76);
            bateman.ResetAI();

            explosion = new Explosion(bateman);
            explosion.AddToScene();
            // Scales the explosion's fire end sizes, the maximum by 5 and the minimum by 3.
            explosion.Fire.Settings.MaxEndSize *= 5;
            explosion.Fire.Settings.MinEndSize *= 3;
            

            bateman.IsActive = true;
            bateman.Visible = true;

            bateman.IsChaser = true;
            // The heart limb's visibility marks whether the blast has happened; HandleReveal tests
            // it.
            heart = bateman.Actor.FindLimb("heart");

            burning = SoundEngine.GetCue("fireloop");
            burning.Play();

            owner.AddCharacter(bateman);
            SetApproach();

            endRect = new RectangleTerrain(1, new Vector2(32, 256));

        }

        public override void Update()
        {
            // The explosion is updated every frame, in every state, with a fixed value of 8.
            explosion.Update(8f);
            
            switch (state)
            {                
                case SegueState.Approach:
                    HandleApproach();
                    break;
                case SegueState.Reveal:
                    HandleReveal();
                    break;
                case SegueState.Switch:
                    HandleSwitch();
                    break;
            }
        }

        public override void Undo()
        {
            base.Undo();
            burning.Dispose();
            explosion.Dispose();

        }
    

        protected void SetApproach()
        {
            this.camera.PosX = 646;
            this.camera.PosY = 134;

            state = SegueState.Approach;
            owner.LockHeroControls();
        }

        protected void HandleApproach()
        {
            // This block runs only on the first frame where the camera is locked, since it clears
            // the lock: the first hero is hidden and the view restricted to one player.
            if (camera.LockedControls)
            {
                camera.LockedControls = false;
                owner.Heroes[0].Character.Tile.Visible = false;
                owner.LayerCamera.RestrictTo1PView = true;
            }

            float speed = timeDelta * 8;
            camera.PosX -= speed;

            // The camera pans left by 8 per unit of time; below x 450 the reveal starts.
            if (camera.PosX < 450)
            {
                SetReveal();
            }

            if (ninja.PosX < 520)
            {
                ninja.Controls.Keys("Left").UnfeedInput();
            }
        }

        protected void SetReveal()
        {
            state = SegueState.Reveal;            
        }

        protected void HandleReveal()
        {
            counter += timeDelta;
            // After 40 counter units the blast fires once, because hiding the heart fails this
            // test from then on; the hero is shown at the blast point (360, 128) and Bateman is
            // killed.
            if (counter > 40 && heart.Visible)
            {
                explosion.Trigger(new Vector3(360, 128, 0));
                heart.Visible = false;
                owner.Heroes[0].Character.Tile.Visible = true;               
                owner.Heroes[0].Character.Pos = new Vector2(360, 128);
                (owner.Heroes[0].Character as InvasionTrooper).SetFlip(false);
                bateman.ForceDeath();
            }

            // Blood keeps spraying from the heart's centre each frame until counter reaches 50.
            if (!heart.Visible && counter < 50)
            {
                bateman.LaunchBlood(4, heart.Centre);
            }

            if (bateman.IsCompletelyFaded)
            {
                SetSwitch();
            }
        }

        protected void SetSwitch()
        {
            state = SegueState.Switch;
            owner.UnlockHeroControls();
            

            // Hero controls are unlocked for the length of conversation 18.
            Conversation.StartConversation(18, true);
        }


        protected void HandleSwitch()
        {
            // Once conversation 18 has expired, the Ninja starts walking off and the heroes are
            // locked; movingNinja keeps this from repeating.
            if (Conversation.Expired && !movingNinja)
            {
                if (ninja != null)
                {
                    movingNinja = true;
                    ninja.Controls.Keys("Left").FeedInput();
                    owner.LockHeroControls();
                }
            }
            if (ninja != null)
            {
                // Past x 100 the Ninja is disposed and taken out of both Characters and Heroes,
                // then conversation 19 starts.
                if (ninja.PosX < 100)
                {
                    ninja.Dispose();
                    owner.Characters.Remove(ninja);
                    owner.Heroes.Remove(ninja);
                    ninja = null;

                    Conversation.StartConversation(19, true);
                }
            }

            // The event ends only after the Ninja is gone and the final conversation has expired:
            // controls return, the camera locks and the town music starts.
            if (Conversation.Expired && ninja == null)
            {
                owner.UnlockHeroControls();
                camera.LockedControls = true;
                SoundEngine.SetBGM("inva_townruins");
                SoundEngine.PlayBGM();

                isActive = false;
            }

        }
    }
}
