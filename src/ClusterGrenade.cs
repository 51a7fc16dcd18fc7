/*
 * Runs one owner's cluster grenade from a fixed pool of five grenades. Launch throws only the
 * first grenade. Once that grenade is active and has bounced, Update splits off two to four of the
 * others from it, once per launch. Update must be called every frame for grenades to move or
 * split, and Dispose releases the whole pool.
 */
using Microsoft.Xna.Framework;

using Wimbledon;

namespace Invasion
{
    public class ClusterGrenade
    {
        private const int minGrenades = 3;
        private const int maxGrenades = 5;

        private Grenade[] grenades;

        //cluster obj
        private bool bLaunchedCluster;

        public ClusterGrenade(BipedalCharacter ownerCharacter)
        {
            // The whole pool is created once here and reused for every launch.
            grenades = new Grenade[maxGrenades];
            for (int i = 0; i < maxGrenades; i++)
            {
                grenades[i] = new Grenade(ownerCharacter);
            }
        }

        public void Dispose()
        {
            for (int i = 0; i < maxGrenades; i++)
            {
                grenades[i].Dispose();
                grenades[i] = null;
            }
        }

        public bool AreGrenadesActive()
        {
            for (int i = 0; i < maxGrenades; i++)
            {
                if (grenades[i].IsActive == true)
                    return true;
            }

            return false;
        }

        public void Launch(Vector2 launchPos, Vector2 launchDir)
        {
            grenades[0].Launch(launchPos, launchDir);
            // Clearing the flag lets the next bounce of this launch set off a split.
            bLaunchedCluster = false;
        }

        public void Update(float fDT)
        {
            for (int i = 0; i < maxGrenades; i++)
            {
                // Every grenade is updated each frame, including those not yet split off.
                grenades[i].Update();
            }

            //cluster obj begin
            if (grenades[0].IsActive && grenades[0].HasBounced && !bLaunchedCluster)
            {
                // Loop runs from 1 to iMax - 1, and iMax is 3 to 5, so two to four grenades split
                // off.
                int iMax = Gus.NextInt(minGrenades, maxGrenades + 1);
                for (int i = 1; i < iMax; i++)
                    grenades[i].LaunchCluster(grenades[0]);

                // Without this flag the split would repeat on every frame while the first grenade
                // stays active and bounced.
                bLaunchedCluster = true;
            }

            //cluster obj end
        }
    }
}
