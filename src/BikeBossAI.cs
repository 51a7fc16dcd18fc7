/*
 * A flying boss run as a state machine. Each Update applies a hover wobble, updates its bullets,
 * calls the handler for the current state and then updates its four bombs. It starts in Entry: it
 * rides in, raises the barrier layer and plays two conversations before the boss music starts.
 * After that it alternates between Wait, where it patrols and holds the next attack, and either
 * Charge or Strafe, each of which ends by calling SetWait. SetOpeningDoors, called from outside,
 * switches off two barrier objects and lowers the barrier layer before returning to Wait.
 */
using System;
using Microsoft.Xna.Framework;
using Wimbledon;
namespace Invasion
{
    public class BikeBossAI : EnemyAI
    {
        protected bool movingLeft;
        /// <summary>
        /// Shared timer for every state. SetWait, SetCharge, SetStrafe and SetEntry zero it.
        /// </summary>
        protected float counter;
        protected float limit;
        protected bool doneConvo;
        protected bool doneSecondConvo;
        protected bool playingSong;
        /// <summary>
        /// Holds Charge or Strafe once ChooseNextAttack runs; it starts as 2, which is Strafe.
        /// </summary>
        protected int nextAttack;
        /// <summary>
        /// Phase flags inside Charge and Strafe; settingPos is used only by Charge.
        /// </summary>
        protected bool descending;
        protected bool settingPos;

        protected float bulletCounter;
        protected float bombCounter;
        protected Bullets bullets;
        protected Vector2 bulletPos;
        protected Vector2 bulletDir;
        /// <summary>
        /// Four bombs reused in turn; curBomb indexes the next one to launch.
        /// </summary>
        protected BombShot[] bombs;
        protected int curBomb;
         
        protected Microsoft.Xna.Framework.Audio.Cue motorCue;
        protected TileLayer barrier;
        protected bool hasEntered;
        public BombShot[] Bombs { get { return bombs; } }
        /// <summary>
        /// State ids compared against the inherited state field.
        /// </summary>
        public class BikeBossState
        {
            public const int Wait = 0;
            public const int Charge = 1;
            public const int Strafe = 2;
            public const int Entry = 3;
            public const int OpenDoors = 4;

        }
        public BikeBossAI(BipedalEnemy ownerCharacter, string variablePath)
            : base(ownerCharacter, variablePath)
        {
            nextAttack = 2;
            bullets = new Bullets(character, 12);
            SetEntry();
            // The cue is played and paused at once so HandleEntry can Resume it when the boss
            // arrives.
            motorCue = SoundEngine.GetCue("bikecruising");
            motorCue.Play();
            motorCue.Pause();
            SoundEngine.PlaySound("startup");
            bulletPos = Vector2.Zero;
            bulletDir = Vector2.Zero;
            bombs = new BombShot[4];
            for (int i = 0; i < bombs.Length; i++)
                bombs[i] = new BombShot(ownerCharacter);
            curBomb = 0;

            // Moved up during entry and back down when the doors open.
            barrier = (TileLayer)objectLayer.CurrentMap.FindLayer("Blockade");
        }
        public override void ResetAI()
        {
        }
        public override void SetVariables()
        {
        }
        public void Detonate()
        {
            // Loops over a fixed 4, matching the array built in the constructor; only bombs in
            // flight that have not yet exploded are set off.
            for (int i = 0; i < 4; i++)
            {
                if (bombs[i].IsActive && !bombs[i].HasExploded) 
                    bombs[i].Explode();
            }
        }
        public override void Dispose()
        {
            for (int i = 0; i < bombs.Length; i++)
                bombs[i].Dispose();
            bullets.Dispose();
            motorCue.Dispose();
            base.Dispose();
        }
        public override void DisableEffects()
        {
            base.DisableEffects();
            bullets.DeactivateAll();
        }
        /// <summary>
        /// True only in the final pass of a charge, not while the boss dives off-screen or moves
        /// back into place.
        /// </summary>
        public bool CanHurtWithBike { get { return state == BikeBossState.Charge && !descending && !settingPos; } }
        public override void Update()
        {
            Hover();
            bullets.Update();
            switch(state)
            {
                case BikeBossState.Wait: HandleWait(); break;
                case BikeBossState.Charge: HandleCharge(); break;
                case BikeBossState.Strafe: HandleStrafe(); break;
                case BikeBossState.Entry: HandleEntry(); break;
                case BikeBossState.OpenDoors: HandleOpeningDoors(); break;
            }
            // Bombs update in every state, so ones already launched keep going after the boss
            // leaves Wait.
            for (int i = 0; i < bombs.Length; i++)
                bombs[i].Update();
        }
        protected void Hover()
        {
            // The wobble per call is at most range times timeDelta. Wait uses a wider 0.5 range
            // and a slower 0.001 factor.
            float range = 0.1f;
            float speed = 0.01f;
            if (state == BikeBossState.Wait)
            {
                range = 0.5f;
                speed = 0.001f;
            }
            PosY += (float)Math.Sin(TimeHelper.GetRandTicks * speed) * range * timeDelta;
        }
        protected void SetWait()
        {
            counter = 0.0f;
            // A boss left of x 160 faces and moves left; otherwise it moves right.
            tile.MirrorHorizontal = PosX < 160;
            movingLeft = tile.MirrorHorizontal;
            // Called before state becomes Wait, so ChooseNextAttack compares against the attack
            // that just ended.
            ChooseNextAttack();
            state = BikeBossState.Wait;
        }
        protected void SetCharge()
        {
            counter = 0.0f;
            state = BikeBossState.Charge;
            descending = true;
            settingPos = false;
        }
        protected void SetStrafe()
        {
            counter = 0.0f;
            bulletCounter = 0.0f;
            float speed = 3.0f;
            // Bullet velocity is fixed from the facing at the start of the strafe: 3 units toward
            // that side.
            bulletDir.X = (FaceRight ? speed : -speed);
            state = BikeBossState.Strafe;
            descending = true;
        }
        protected void SetEntry()
        {
            counter = 0.0f;
            descending = true;
            state = BikeBossState.Entry;
            // Hero controls stay locked until the first conversation starts in HandleEntry.
            objectLayer.LockHeroControls();
        }
        protected void ChooseNextAttack()
        {
            nextAttack = Gus.NextInt(BikeBossState.Charge, BikeBossState.Strafe + 1);
            // Rerolls once when the pick equals the current state, so the same attack twice in a
            // row is less likely but can still happen.
            if (nextAttack == state) nextAttack = Gus.NextInt(BikeBossState.Charge, BikeBossState.Strafe + 1);
        }
        protected void HandleEntry()
        {
            counter += timeDelta;
            // Waits 200 time units, then rides right at 5 per unit until past x 32.
            if (!hasEntered && counter > 200.0f)
            {
                PosX += timeDelta * 5.0f;
                if (PosX > 32.0f)
                {
                    hasEntered = true;
                    motorCue.Resume();
                    SoundEngine.PlaySound("barrierclose");
                    counter = 0.0f;
                }
            }
            if (hasEntered)
            {
                // counter is also advanced at the top of the method, so after entry it rises by
                // twice timeDelta per call, and the 50 threshold takes about 25 time units.
                counter += timeDelta;
                if (counter > 50.0f)
                {
                    // Raises the barrier 2 per unit until it reaches y -64, then moves on to the
                    // conversations.
                    if (barrier.PosY > -64.0f)
                        barrier.PosY -= timeDelta * 2;
                    else
                    {

                        if(!doneConvo)
                        {
                            doneConvo = true;
                            objectLayer.UnlockHeroControls();
                            Conversation.StartConversation((int)ConversationNum.BikeBoss1, true);
                        }
                        else if (Conversation.Expired)
                        {
                            // doneSecondConvo is only set further down, so Wait begins on a later
                            // call, after the second conversation has also expired.
                            if (doneSecondConvo) SetWait();
                            if(!playingSong)
                            {
                                SoundEngine.SetBGM("inva_boss");
                                SoundEngine.PlayBGM();
                                playingSong = true;
                                // Restarting counter at 50 delays the second conversation until
                                // counter passes 100, about 25 time units at the doubled rate.
                                counter = 50.0f;
                            }
                            if (!doneSecondConvo && counter > 100.0f)
                            {
                                doneSecondConvo = true;
                                Conversation.StartConversation((int)ConversationNum.BikeBoss2, true);
                            }
                        }
                    }
                }
            }
            
        }
        protected void HandleWait()
        {
            float speed = timeDelta * 1.5f;
            // Climbs back toward y 112 at 1.5 per unit while lower down.
            if (PosY > 112.0f)
                PosY -= speed;
            counter += timeDelta;
            // Below a third of max health it drops a bomb every 50 time units. With MaxHealth 30,
            // that starts once health is under 10.
            if (character.Health < character.MaxHealth / 3.0f)
            {
                bombCounter += timeDelta;
                if (bombCounter > 50.0f)
                {
                    bombCounter = 0.0f;
                    Vector2 bombPos = character.CentrePos;
                    bombPos.Y += 8.0f;
                    // Offsets the bomb 16 left when facing right and 48 right when facing left,
                    // toward the back in both cases.
                    bombPos.X += (FaceRight ? -16.0f : 48.0f);
                    bombs[curBomb].Launch(bombPos);
                    curBomb++;
                    // Wraps at Length, so the four bombs are launched in turn.
                    if (curBomb >= bombs.Length)
                        curBomb = 0;

                }
            }
            speed = timeDelta * 3.0f;
            // Patrols at 3 per unit, turning around at x -80 and x 400.
            PosX += (movingLeft ? -speed : speed);
            if (PosX < -80.0f && movingLeft)
            {
                movingLeft = false;
                tile.MirrorHorizontal = false;
            }
            if (PosX > 400.0f && !movingLeft)
            {
                movingLeft = true;
                tile.MirrorHorizontal = true;
            }
            // A charge needs more than 500 time units of waiting and x within 32 of 128, that is
            // between 96 and 160.
            if (nextAttack == BikeBossState.Charge && counter > 500.0f && Math.Abs(PosX - 128.0f) < 32.0f)
            {
                SetCharge();
            }
            if (nextAttack == BikeBossState.Strafe && counter > 300.0f)
            {
                // A strafe needs more than 300 units, with x in 64 to 96 facing right or 320 to
                // 352 facing left.
                if ((PosX > 64.0f && PosX < 96.0f && FaceRight) || (PosX > 320.0f && PosX < 352.0f && !FaceRight))
                {
                    SetStrafe();
                }
            }

        }
        protected void HandleCharge()
        {
            float speed = 4.5f * timeDelta;
            // Dive phase: tilts up to 15 toward travel, moves at 4.5 per unit and sinks to y 224
            // until off-screen past x 400 or -100.
            if (descending)
            {
                float rollSpeed = 0.5f * timeDelta;
                if (FaceRight)
                {
                    if (tile.Roll > -15.0f)
                        tile.Roll -= rollSpeed;
                }
                else
                {
                    if (tile.Roll < 15.0f)
                        tile.Roll += rollSpeed;
                }
                PosX += (FaceRight ? speed : -speed);
                if (PosY < 224.0f)
                    PosY += timeDelta * 3.0f;
                if ((FaceRight && PosX > 400.0f) || (!FaceRight && PosX < -100.0f))
                {
                    descending = false;
                    settingPos = true;
                    tile.Roll = 0.0f;
                    tile.MirrorHorizontal = !tile.MirrorHorizontal;
                }
            }
            else
            {
                if (settingPos)
                {
                    // Moves in at the same speed until inside the edge (below 344 facing left,
                    // above 32 facing right), then holds until counter passes 100. counter is
                    // still near 0 here because the dive does not add to it.
                    if ((PosX < 344.0f && !FaceRight) || (PosX > 32.0f && FaceRight))
                    {
                        counter += timeDelta;
                        if (counter > 100.0f)
                            settingPos = false;
                    }
                    else
                        PosX += (FaceRight ? speed : -speed);

                }
                else
                {
                    // The final pass runs 1.4 times faster, 6.3 per unit.
                    speed *= 1.4f;
                    PosX += (FaceRight ? speed : -speed);
                    counter += timeDelta;
                    // counter carries on from the hold, so Wait starts once it passes 500 with the
                    // boss between x 96 and 160.
                    if (counter > 500.0f && Math.Abs(PosX - 128.0f) < 32.0f)
                    {
                        SetWait();
                    }

                    if (FaceRight && PosX > 500.0f || !FaceRight && PosX < -200.0f)
                    {
                        // Past x 500 or -200, the boss snaps to the first hero's height and turns,
                        // so each further pass lines up with that hero.
                        PosY = objectLayer.Heroes[0].Character.CentrePos.Y;
                        tile.MirrorHorizontal = !tile.MirrorHorizontal;
                    }
                }
            }
        }
        protected void HandleStrafe()
        {
            float rollSpeed = 1.5f * timeDelta;
            // Dive phase: sinks at 1.5 per unit to y 240, tilting up to 15 in the opposite
            // direction to a charge.
            if (descending)
            {
                if (PosY < 240.0f)
                {
                    if (!FaceRight)
                    {
                        if (tile.Roll > -15.0f)
                            tile.Roll -= rollSpeed;
                    }
                    else
                    {
                        if (tile.Roll < 15.0f)
                            tile.Roll += rollSpeed;
                    }
                    PosY += timeDelta * 1.5f;
                }
                else
                {
                    // At the bottom the tilt eases back five times faster. Once it crosses zero it
                    // snaps to 0, and the climb begins after counter passes 100.
                    rollSpeed *= 5.0f;
                    counter += timeDelta;
                    if ((FaceRight && tile.Roll < 0.0f) || (!FaceRight && tile.Roll > 0.0f))
                    {
                        tile.Roll = 0.0f;
                        if (counter > 100.0f)
                            descending = false;
                    }
                    else
                        tile.Roll += (FaceRight ? -rollSpeed : rollSpeed);
                }
            }
            else
            {
                // Climbs at 1 per unit until y drops below 96, firing every 10 units from 40 ahead
                // of centre and 16 up.
                if (PosY < 96.0f)
                    SetWait();
                else
                {
                    PosY -= timeDelta * 1.0f;
                    int xDev = 40;
                    bulletCounter += timeDelta;
                    if (bulletCounter > 10.0f)
                    {
                        bulletPos = character.CentrePos;
                        bulletPos.X += (FaceRight ? xDev : -xDev);
                        bulletPos.Y += -16.0f;
                        bullets.Launch(bulletPos, bulletDir);
                        bulletCounter = 0.0f;

                    }
                }
            }

        }
        public void SetOpeningDoors()
        {
            state = BikeBossState.OpenDoors;
            // Barrier1 and Barrier2 are deactivated and the motor goes quiet; the barrier layer
            // then descends in HandleOpeningDoors.
            objectLayer.CurrentMap.FindObject("Barrier1").IsActive = false;
            objectLayer.CurrentMap.FindObject("Barrier2").IsActive = false;
            motorCue.Pause();
            SoundEngine.PlaySound("GrenadeLauncherExplosion");
        }
        protected void HandleOpeningDoors()
        {
            // Uses objectLayer.TimeDelta. The layer moves 2 per unit until its y passes 0, undoing
            // the rise from entry.
            barrier.PosY += objectLayer.TimeDelta * 2.0f;
            if (barrier.PosY > 0.0f)
            {
                SetWait();
            }
        }
    }
}
