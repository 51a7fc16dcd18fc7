using System;
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Level prop for a wall that shuts the heroes in until they have fought their way out. The
    /// wall waits open at its position; once its closed position is on screen it slides there at
    /// its velocity's speed, and when the heroes have killed the quota of enemies since (the
    /// quota's X in one-player games, its Y in two-player games) it slides back and is gone.
    /// </summary>
    public class BlockadeEvent : Event
    {
        public class BlockadeStates
        {
            public const int Open = 0;
            public const int Closing = 1;
            public const int Closed = 2;
            public const int Opening = 3;
        }

        protected static readonly Vector2 wallDimensions = new Vector2(32, 256);

        protected Vector2 openPos;
        protected Vector2 closedPos;
        protected float speed;
        protected Vector2 quota;
        protected RectangleTerrain wall;
        protected int state;
        protected int killsAtClosing;

        public BlockadeEvent(ObjectLayer objectLayer, Vector2 pos, Vector2 vel, Vector2 quota, Vector2 closedPos, string name)
            : base(objectLayer, name)
        {
            openPos = pos;
            this.closedPos = closedPos;
            speed = vel.Length();
            this.quota = quota;

            wall = new RectangleTerrain(1, wallDimensions);
            wall.IsStatic = true;
            wall.IgnoreGravity = true;
            wall.Pos = pos;
            objectLayer.Terrain.AddCollisionObject(wall);
        }

        protected int HeroKills()
        {
            int kills = 0;
            foreach (Hero hero in owner.Heroes)
            {
                kills += hero.EnemiesKilled;
            }
            return kills;
        }

        /// <summary>
        /// Moves the wall toward a point; true once it is there.
        /// </summary>
        protected bool MoveWall(Vector2 target)
        {
            Vector2 toTarget = target - wall.Pos;
            float step = speed * timeDelta;
            if (toTarget.Length() <= step)
            {
                wall.Pos = target;
                return true;
            }
            wall.Pos += Vector2.Normalize(toTarget) * step;
            return false;
        }

        public override void Update()
        {
            switch (state)
            {
                case BlockadeStates.Open:
                    if (camera.Rect.X < closedPos.X && closedPos.X < camera.Rect.X2)
                    {
                        killsAtClosing = HeroKills();
                        state = BlockadeStates.Closing;
                    }
                    break;
                case BlockadeStates.Closing:
                    if (MoveWall(closedPos))
                        state = BlockadeStates.Closed;
                    break;
                case BlockadeStates.Closed:
                    if (HeroKills() - killsAtClosing >= (owner.Is2Player ? quota.Y : quota.X))
                        state = BlockadeStates.Opening;
                    break;
                case BlockadeStates.Opening:
                    if (MoveWall(openPos))
                        Undo();
                    break;
            }
        }

        /// <summary>
        /// Takes the wall out of the terrain.
        /// </summary>
        public override void Undo()
        {
            owner.Terrain.RemoveCollisionObject(wall);
            base.Undo();
        }
    }
}
