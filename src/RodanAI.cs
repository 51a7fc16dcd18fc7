using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// First boss. After each wait it either runs at the hero, vanishes in smoke and reappears
    /// behind the hero, or summons the collapsing lightning; close up it draws its sword and
    /// slashes. It cannot be hurt while vanished.
    /// </summary>
    public class RodanAI : EnemyAI
    {
        /// <summary>
        /// Animation pairs in rodan.xml; the odd one of each pair faces right.
        /// </summary>
        protected const int anim_Wait = 0;
        protected const int anim_Run = 2;
        protected const int anim_Slash = 4;
        protected const int anim_DrawSword = 6;
        protected const int anim_Summon = 8;

        protected const float waitLimit = 60;
        protected const float teleportLimit = 40;
        protected const float slashReach = 48;

        protected RodanDiffVariable diffVars;
        protected CollapsingLightning lightning;
        protected Cue electricCue;
        protected RectangleF slashMask;
        protected float counter;
        protected bool invincible;

        /// <summary>
        /// Played while the collapsing lightning runs; the lightning pauses it when done.
        /// </summary>
        public Cue ElectricCue
        {
            get { return electricCue; }
        }

        public bool Invincible
        {
            get { return invincible; }
        }

        public RodanAI(Rodan owner, string variablePath)
            : base(owner, variablePath)
        {
            lightning = new CollapsingLightning(owner);
            electricCue = SoundEngine.GetCue("lasercharge");
            electricCue.Play();
            electricCue.Pause();
            slashMask = new RectangleF(0, 0, slashReach, 32);
            SetWait();
        }

        /// <summary>
        /// Slash strength and run speed follow the difficulty.
        /// </summary>
        public override void SetVariables()
        {
            diffVars = new RodanDiffVariable((int)Parasitus.GameDifficulty);
        }

        /// <summary>
        /// The boss never flinches, so a reset only happens on activation.
        /// </summary>
        public override void ResetAI()
        {
            tile.Visible = true;
            invincible = false;
            SetWait();
        }

        public override void DisableEffects()
        {
            electricCue.Pause();
            invincible = false;
            base.DisableEffects();
        }

        public override void Dispose()
        {
            electricCue.Dispose();
            foreach (CollapsingLightning.Lightning bolt in lightning.Lightnings)
            {
                sceneManager.RemoveAndDisposeLayer(bolt.Particle);
            }
            base.Dispose();
        }

        private void SetState(int newState, int anim)
        {
            ClosestHero();
            state = newState;
            counter = 0;
            tile.SetAnimation(dirFromHero.X > 0 ? anim + 1 : anim);
        }

        protected void SetWait()
        {
            SetState(RodanStates.Wait, anim_Wait);
        }

        /// <summary>
        /// Picks the next move: a hero in reach gets a slash at once; otherwise a run, a smoke
        /// teleport or, while no lightning is running, the summon, with equal chance.
        /// </summary>
        protected void ChooseAttack()
        {
            if (Math.Abs(dirFromHero.X) < slashReach)
            {
                SetState(RodanStates.DrawSword, anim_DrawSword);
                return;
            }

            switch (Gus.NextInt(0, 3))
            {
                case 0:
                    SetState(RodanStates.Run, anim_Run);
                    break;
                case 1:
                    SetState(RodanStates.SmokeTeleport, anim_Wait);
                    invincible = true;
                    tile.Visible = false;
                    break;
                default:
                    if (lightning.IsActive)
                    {
                        SetState(RodanStates.Run, anim_Run);
                        break;
                    }
                    SetState(RodanStates.SummonUniverse, anim_Summon);
                    lightning.Start();
                    electricCue.Resume();
                    break;
            }
        }

        protected void HandleRun()
        {
            float speed = diffVars.runSpeed * timeDelta;
            Pos += WalkDir * (dirFromHero.X > 0 ? speed : -speed);

            if (Math.Abs(dirFromHero.X) < slashReach)
            {
                SetState(RodanStates.DrawSword, anim_DrawSword);
            }
        }

        /// <summary>
        /// After vanishing for 40 time units the boss reappears 64 pixels behind the hero and
        /// draws its sword.
        /// </summary>
        protected void HandleSmokeTeleport()
        {
            counter += timeDelta;
            if (counter < teleportLimit)
            {
                return;
            }

            BipedalCharacter hero = ClosestHero();
            if (hero != null)
            {
                PosX = hero.CentrePos.X + (hero.FaceRight ? -64 : 64) - rectMask.Dimensions.X / 2;
            }
            tile.Visible = true;
            invincible = false;
            SetState(RodanStates.DrawSword, anim_DrawSword);
        }

        /// <summary>
        /// The slash box reaches in front of the body at chest height; it hurts from the middle
        /// frame of the slash on.
        /// </summary>
        protected void HandleSlash()
        {
            RectangleF body = rectMask.MainRect;
            slashMask.X = FaceRight ? body.X2 : body.X - slashMask.Width;
            slashMask.Y = body.Y;

            if (tile.CurrentAnimation.CurFrame >= tile.CurrentAnimation.NumFrames / 2)
            {
                Character hero = terrain.IsCollidingWithHero(slashMask);
                if (hero != null)
                {
                    character.CheckAttack(hero.BodyMask.TerrainObject, diffVars.slashStrength);
                }
            }

            if (tile.CurrentAnimation.Finished)
            {
                character.FinishAttack();
                SetWait();
            }
        }

        public override void Update()
        {
            lightning.Update();

            switch (state)
            {
                case RodanStates.Wait:
                    counter += timeDelta;
                    if (counter > waitLimit)
                        ChooseAttack();
                    break;
                case RodanStates.Run:
                    HandleRun();
                    break;
                case RodanStates.SmokeTeleport:
                    HandleSmokeTeleport();
                    break;
                case RodanStates.DrawSword:
                    if (tile.CurrentAnimation.Finished)
                    {
                        SetState(RodanStates.Slash, anim_Slash);
                        SoundEngine.PlaySound("swipe");
                    }
                    break;
                case RodanStates.Slash:
                    HandleSlash();
                    break;
                case RodanStates.SummonUniverse:
                    if (tile.CurrentAnimation.Finished)
                        SetWait();
                    break;
            }
        }
    }
}
