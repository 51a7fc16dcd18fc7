/*
 * Runs a hero's sword block: holding the block control starts the block animation, attacks are
 * tested against timing and facing, and blocked hits push the hero back. Update must run each
 * frame; it first applies push-back, then either drops the block and regenerates blockCounter or
 * starts blocking. TryBlock handles an incoming attack. A hit on the animation's second-to-last
 * frame is a parry that clears blockCounter. A frontal hit after the animation ends adds its
 * strength to blockCounter, and blocks fail once the counter reaches blockLimit.
 */
using System;
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    public class Block
    {
        BasicHero hero;

        protected int blockLimit;
        protected int blockAnim;
        protected float blockCounter;
        protected float pushBackSpeed;

        protected bool isBlocking;

        public bool IsBlocking { get { return isBlocking; } }

        protected bool isPushedBack;

        public bool IsPushedBack { get { return isPushedBack; } }

        protected bool perfectBlock;

        public float BlockCounter { get { return blockCounter; } }

        public int BlockLimit { get { return blockLimit; } }

        protected float timeDelta { get { return hero.ObjectLayer.TimeDelta; } }

        public Block(BasicHero ownerHero, int blockAnimation)
        {
            hero = ownerHero;
            blockAnim = blockAnimation;
            blockCounter = 0f;
            blockLimit = 20; // 20 block hits
        }

        public bool TryBlock(Vector2 attackPos, float attackStrength)
        {
            if (isBlocking)
            {
                // if it is perfect block timing, try parry
                if ((hero.Tile.CurrentAnimation.CurFrame == hero.Tile.CurrentAnimation.NumFrames - 2) 
                    && !hero.Tile.CurrentAnimation.Finished )
                {
                    blockCounter = 0f;
                    SoundEngine.PlaySound("swordblock");
                    return true;
                }
                else if(hero.Tile.CurrentAnimation.Finished) // otherwise try a basic block
                {
                    // decipher if the attack is in front of the player
                    Vector2 deltaPos = attackPos - hero.CentrePos;

                    // test if this enemy is attacking in front of the player
                    if ((deltaPos.X < 0 && !hero.FaceRight) ||
                        (deltaPos.X > 0 && hero.FaceRight))
                    {
                        // Example: a counter of 15 plus a strength of 8 gives 23, which reaches
                        // the limit of 20, so the counter is held at 20 and the hit gets through
                        // with no push-back. An attack at exactly the hero's centre X passes
                        // neither facing test and is not blocked.
                        blockCounter += attackStrength;
                        if (blockCounter >= blockLimit)
                        {
                            blockCounter = blockLimit;
                            return false;
                        }
                        else
                        {
                            
                            // otherwise block
                            SoundEngine.PlaySound("swordblock");
                            PushBack(attackStrength);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void PushBack(float attackStrength)
        {
            // A push-back already under way keeps its speed, and further blocked hits do not add
            // to it.
            if (isPushedBack)
                return;

            isPushedBack = true;
            pushBackSpeed = hero.FaceRight ? -attackStrength : attackStrength;
        }

        protected void HandlePushBack()
        {
            if (!isPushedBack)
                return;

            // increase push back deceleration
            float deceleration = timeDelta * 0.5f;
            // Deceleration has the facing's sign and the speed has the opposite sign, so the speed
            // moves toward zero and push-back ends once it crosses over. Example: facing right
            // with strength 6 and TimeDelta 1, the speed starts at -6, rises by 0.5 per update and
            // ends on the 13th update at 0.5.
            deceleration *= (hero.FaceRight ? 1 : -1);
            hero.PosX += pushBackSpeed * timeDelta;
            pushBackSpeed += deceleration;

            // check if push back finished
            if (pushBackSpeed < 0f && !hero.FaceRight ||
                pushBackSpeed > 0f && hero.FaceRight)
            {
                isPushedBack = false;
            }


        }

        public void Update()
        {
            HandlePushBack();
            if (!hero.Controls["block", true] ||
                    hero.States.Contains(BasicHero.HeroStates.Climbing) ||
                    hero.Controls["SecondAlternateFire", true] ||
                    hero.Controls["Fire", true] ||
                    hero.IsAttacking ||
                    hero.IsFlipping)
            {
                isBlocking = false;
                RegenerateBlock();
                return;
            }

            if (hero.isAirborne || hero.IsTakingDamage || hero.IsDead || isBlocking)
                return;
            
            // Other hero states are cleared so the block animation takes over.
            hero.States.Clear();
            isBlocking = true;
            hero.SetAnimation(blockAnim);
        }

        public void RegenerateBlock()
        {

            // At TimeDelta 1 this drains 0.025 per update, so a full counter of 20 empties in 800
            // updates; a small negative overshoot is set to zero on the next call.
            float regenRate = timeDelta * 0.025f;
            if (blockCounter > 0f)
            {
                blockCounter -= regenRate;
            }
            else
            {
                blockCounter = 0f;
            }
        }
    }
}
