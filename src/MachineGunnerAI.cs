/*
 * Drives the machine gunner: it walks for a random distance, then fires a burst of level bullets
 * if it faces the hero within 224 units horizontally. Otherwise it turns around and walks again.
 * State, counters and movement fields come from ShooterAI, which is configured by the animation
 * indices and variables file passed to its constructor.
 */
using Microsoft.Xna.Framework;
using Wimbledon;


namespace Invasion
{
    public class MachineGunnerAI : ShooterAI
    {
        protected MachineGunner Gunner { get { return (MachineGunner)character; } }

        #region Constructors

        public MachineGunnerAI(BipedalEnemy owner)
            : base(owner, MachineGunner.anim_Walk, MachineGunner.anim_Shoot,MachineGunner.anim_Wait, StringHelper.Home + "Variables\\MachineGunner\\ShooterAI.txt")
        {
            
            shootAndLeave = false;
            yShotDev = -8f;
        }

        #endregion Constructors

        #region Methods

        
        protected override void InitBullets()
        {
            bullets = new Bullets(character, 32, "Effects\\\\enemybulletsmall.xml", 1f, true,3);
        }

        protected override void LaunchShot()
        {
            Vector2 pos = character.CentrePos;
            pos.X += FaceRight ? xShotDev : -xShotDev;
            pos.Y += yShotDev;
            float speed = 3.00f;
            // Bullets start at CentrePos shifted xShotDev forward and 8 up, and fly level at speed
            // 3 in the facing direction.
            Vector2 dir = new Vector2(FaceRight ? speed : -speed, 0);
            bullets.Launch(pos, dir);
        }

        protected override void HandleShoot()
        {
            counter += timeDelta;

            // The first shot waits until counter reaches 100; later shots come each time counter
            // passes 10, and SetWait is requested once shotsFired reaches shotsToFire.
            if (shotsFired == 0 && counter < 100)
            {
                return;
            }

            if (counter > 10)
            {

                if (shotsFired >= shotsToFire)
                {
                    SetWait();
                }
                LaunchShot();
                counter = 0;
                shotsFired++;
            }
        }

        protected override void HandleRunIn()
        {
            float lateralSpeed = runSpeed * timeDelta;

            if (!FaceRight) { lateralSpeed *= -1; }
            Pos += WalkDir * lateralSpeed;

            counter += timeDelta * runSpeed * WalkDir.X;

            if (counter > limit)
            {
                // Out of range or facing away, SetRunIn restarts the walk; because the state is
                // already RunningIn, it turns the gunner the other way.
                if (character.isFacingHero && System.Math.Abs(dirFromHero.X) < 224f)
                {
                    SetShoot();
                    return;
                }
                else
                {
                    SetRunIn();
                }
            }

        }


        /// <summary>
        /// The walk animation faces the hero, but if already walking (RunningIn) it turns to the
        /// other side.
        /// </summary>
        protected override void SetRunIn()
        {
            int anim = (dirFromHero.X > 0) ? runAnim + 1 : runAnim;
            if (state == ShooterAIStates.RunningIn)
            {
                anim = !FaceRight ? runAnim + 1 : runAnim;
            }
            state = ShooterAIStates.RunningIn;
            tile.SetAnimation(anim);
            counter = 0;
            // The next walk limit is drawn from Gus.NextInt between walkLimit and walkLimit plus
            // half of it; for example, walkLimit 40 gives a draw between 40 and 60.
            limit = Gus.NextInt(walkLimit, walkLimit + walkLimit / 2);
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public void TriggerExplosion()
        {
            // Pushes counter past limit so the next HandleRunIn check ends the current walk at
            // once.
            counter = limit + 1;
        }

        #endregion Methods
    }
}
