using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// A boss's rack of mines: enemy grenades with a long fuse that hurt the heroes when they go
    /// off. PrepareLaunch readies MinesInUse mines and LaunchMine throws them one by one.
    /// </summary>
    public class MineLauncher
    {
        #region Fields
        protected const int numMines = 6;

        protected Mine[] mines;
        protected int minesInUse;
        protected int nextMine;
        /// <summary>
        /// Single mode readies one mine a launch, spread mode half the rack.
        /// </summary>
        protected bool spread;
        #endregion

        #region Properties
        /// <summary>
        /// Readies the whole rack on every launch, whatever the mode.
        /// </summary>
        public bool ForceUseAll { get; set; }

        /// <summary>
        /// Drops the mines from the launch point with a little sideways drift instead of tossing
        /// them up in an arc.
        /// </summary>
        public bool StraightDown { get; set; }

        public int MinesInUse { get { return minesInUse; } }
        #endregion

        /// <summary>
        /// A grenade that can also be taken out of play before it has gone off.
        /// </summary>
        protected class Mine : Grenade
        {
            public Mine(BipedalCharacter ownerCharacter)
                : base(ownerCharacter)
            {
            }

            public void Remove()
            {
                Deactivate();
                tile.Visible = false;
            }
        }

        public MineLauncher(BipedalCharacter ownerCharacter)
        {
            mines = new Mine[numMines];
            for (int i = 0; i < numMines; i++)
            {
                mines[i] = new Mine(ownerCharacter);
            }
        }

        public virtual void SwitchModes()
        {
            spread = !spread;
        }

        /// <summary>
        /// Takes back the mines still out and readies the next volley.
        /// </summary>
        public virtual void PrepareLaunch()
        {
            DeactivateAll();
            nextMine = 0;
            if (ForceUseAll)
                minesInUse = numMines;
            else
                minesInUse = spread ? numMines / 2 : 1;
        }

        /// <summary>
        /// Throws the next readied mine from pos, towards the right or the left. Each mine of a
        /// volley goes a little further out than the one before.
        /// </summary>
        public virtual void LaunchMine(Vector3 pos, bool faceRight)
        {
            if (nextMine >= minesInUse)
                return;
            float reach = 0.5f + 0.25f * nextMine;
            Vector2 dir = StraightDown ? new Vector2(reach, 0) : new Vector2(1.5f + reach, -4);
            if (!faceRight)
                dir.X = -dir.X;
            mines[nextMine].Launch(new Vector2(pos.X, pos.Y), dir);
            nextMine++;
        }

        public virtual void Update()
        {
            foreach (Mine mine in mines)
            {
                mine.Update();
            }
        }

        public virtual void DeactivateAll()
        {
            foreach (Mine mine in mines)
            {
                mine.Remove();
            }
        }
    }
}
