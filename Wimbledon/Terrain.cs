using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// The physics world of a level: every terrain object, the gravity that pulls the moving ones
    /// and the hit tests that characters, weapons and events ask of it. Inactive objects take no
    /// part in anything. World units are pixels, y grows downward; time is counted in the object
    /// layer's TimeDelta, frames of 1/60 s.
    /// </summary>
    public class Terrain
    {
        /// <summary>
        /// The highest step a walking object climbs, or drops down without falling.
        /// </summary>
        protected const float stepHeight = 8;
        protected const float touch = 0.01f;

        public Terrain()
        {
            CollisionObjects = new List<TerrainObject>();
            Gravity = 0.3f;
            MaxGravity = 8;
        }

        public List<TerrainObject> CollisionObjects { get; private set; }

        /// <summary>
        /// How much the fall speed grows per unit of time, per unit of time.
        /// </summary>
        public float Gravity { get; set; }

        /// <summary>
        /// The fastest fall, per unit of time.
        /// </summary>
        public float MaxGravity { get; set; }

        public virtual void AddCollisionObject(TerrainObject obj)
        {
            if (!CollisionObjects.Contains(obj))
            {
                obj.lastRect = obj.MainRect;
                CollisionObjects.Add(obj);
            }
        }

        public virtual void RemoveCollisionObject(TerrainObject obj)
        {
            CollisionObjects.Remove(obj);
        }

        #region Physics

        /// <summary>
        /// Moves attached objects with their tiles, and every other moving object by gravity (and
        /// by the surface it stands on), then pushes it out of the static objects it now overlaps
        /// and records what it touched.
        /// </summary>
        public virtual void Update(float timeDelta)
        {
            foreach (TerrainObject obj in CollisionObjects.ToArray())
            {
                if (!obj.IsActive)
                    continue;
                obj.Update();
                if (!obj.IsStatic && obj.attachedTile == null)
                    Move(obj, timeDelta);
            }
        }

        protected void Move(TerrainObject obj, float timeDelta)
        {
            CollisionInfo col = obj.Collisions;
            bool wasOnGround = col.Bottom;
            bool falls = obj.Mass > 0 && !obj.IgnoreGravity;
            RectangleF last = obj.lastRect;

            if (wasOnGround && obj.standingOn != null)
                obj.Pos += obj.standingOn.SurfaceDirection * timeDelta;
            if (falls)
            {
                float maxFall = obj.Gravity > 0 ? obj.Gravity : MaxGravity;
                obj.fallSpeed = Math.Min(obj.fallSpeed + Gravity * timeDelta, maxFall);
                obj.Pos += new Vector2(0, obj.fallSpeed * timeDelta);
            }
            else
            {
                obj.fallSpeed = 0;
            }
            col.Reset();
            obj.standingOn = null;

            foreach (TerrainObject wall in CollisionObjects)
            {
                if (Blocks(obj, wall) && RectangleF.IsCollision(obj.MainRect, wall.MainRect))
                    PushOut(obj, wall, last, wasOnGround);
            }

            // Walking off a low step keeps the object on the ground.
            if (!col.Bottom && wasOnGround && falls && obj.MainRect.Y2 >= last.Y2)
            {
                RectangleF probe = obj.MainRect;
                probe.Y = probe.Y2;
                probe.Height = stepHeight;
                TerrainObject step = FindBlocker(obj, probe);
                if (step != null)
                {
                    Land(obj, step);
                    col.Hill = true;
                }
            }
            obj.lastRect = obj.MainRect;
        }

        /// <summary>
        /// Pushes the object out of the wall on the side it came from: down onto a floor it was
        /// above, below a ceiling it was under, beside a wall it was beside (stepping onto a low
        /// one while on the ground), or, when it was already inside, by the shortest way out.
        /// </summary>
        protected void PushOut(TerrainObject obj, TerrainObject wall, RectangleF last, bool wasOnGround)
        {
            RectangleF r = obj.MainRect, w = wall.MainRect;
            CollisionInfo col = obj.Collisions;
            float up = r.Y2 - w.Y, down = w.Y2 - r.Y, left = r.X2 - w.X, right = w.X2 - r.X;
            float climb = up;

            if (last.Y2 <= w.Y + touch)
                left = right = down = float.MaxValue;
            else if (wall.notSolid)
                return;
            else if (last.Y >= w.Y2 - touch)
                left = right = up = float.MaxValue;
            else if (last.X2 <= w.X + touch)
                right = up = down = float.MaxValue;
            else if (last.X >= w.X2 - touch)
                left = up = down = float.MaxValue;

            float least = Math.Min(Math.Min(up, down), Math.Min(left, right));
            if (least == up)
            {
                Land(obj, wall);
            }
            else if (least != down && wasOnGround && climb <= stepHeight)
            {
                Land(obj, wall);
                col.Hill = true;
            }
            else if (least == down)
            {
                obj.Pos = new Vector2(r.X, w.Y2);
                col.Top = true;
            }
            else if (least == left)
            {
                obj.Pos = new Vector2(w.X - r.Width, r.Y);
                col.Right = true;
                col.RightObject = wall;
            }
            else
            {
                obj.Pos = new Vector2(w.X2, r.Y);
                col.Left = true;
                col.LeftObject = wall;
            }
        }

        protected void Land(TerrainObject obj, TerrainObject floor)
        {
            obj.Pos = new Vector2(obj.Pos.X, floor.MainRect.Y - obj.Dimensions.Y);
            obj.fallSpeed = 0;
            obj.standingOn = floor;
            obj.Collisions.Bottom = true;
        }

        /// <summary>
        /// Whether the wall stops the moving object: active static terrain that is not hit like an
        /// enemy, unless the object ignores platforms or everything not climbable.
        /// </summary>
        protected bool Blocks(TerrainObject obj, TerrainObject wall)
        {
            return wall != obj && wall.IsActive && wall.IsStatic && !IsHitLike(wall) &&
                !(obj.IgnoreNotSolid && wall.notSolid) && !(obj.IgnoreNotClimbable && !wall.CanClimb);
        }

        protected TerrainObject FindBlocker(TerrainObject obj, RectangleF rect)
        {
            return CollisionObjects.Find(wall => Blocks(obj, wall) && RectangleF.IsCollision(rect, wall.MainRect));
        }

        #endregion

        #region Hit tests

        static bool IsHitLike(TerrainObject obj)
        {
            RectangleTerrain rect = obj as RectangleTerrain;
            return rect != null && rect.IsHitLikeEnemy;
        }

        static bool IsHero(TerrainObject obj)
        {
            return obj.CollisionCategory == CollisionCategory.Hero && obj.OwnerCharacter != null;
        }

        static bool IsRest(TerrainObject obj)
        {
            return obj.OwnerCharacter == null && !obj.AttachedToCharacter;
        }

        protected TerrainObject FindActive(RectangleF rect, Predicate<TerrainObject> match)
        {
            return CollisionObjects.Find(obj => obj.IsActive && match(obj) && RectangleF.IsCollision(rect, obj.MainRect));
        }

        /// <summary>
        /// The enemy masks in the rectangle, also those switched off from the terrain (a flying
        /// enemy's, so it passes through walls). Active hit-like-enemy rectangles in it are hit
        /// (their OnHitEvent is raised) but not returned, as they have no character to damage.
        /// </summary>
        public virtual List<TerrainObject> IsCollidingWithEnemies(RectangleF rect)
        {
            List<TerrainObject> enemies = new List<TerrainObject>();
            List<RectangleTerrain> hit = new List<RectangleTerrain>();
            foreach (TerrainObject obj in CollisionObjects)
            {
                if (!RectangleF.IsCollision(rect, obj.MainRect))
                    continue;
                if (IsHitLike(obj))
                {
                    if (obj.IsActive)
                        hit.Add((RectangleTerrain)obj);
                }
                else if (obj.CollisionCategory == CollisionCategory.Enemy && obj.OwnerCharacter != null)
                    enemies.Add(obj);
            }
            foreach (RectangleTerrain obj in hit)
            {
                if (obj.OnHitEvent != null)
                    obj.OnHitEvent(obj, null);
            }
            return enemies;
        }

        /// <summary>
        /// The hero whose mask overlaps the rectangle, or null.
        /// </summary>
        public virtual Character IsCollidingWithHero(RectangleF rect)
        {
            TerrainObject mask = FindActive(rect, IsHero);
            return mask == null ? null : mask.OwnerCharacter;
        }

        /// <summary>
        /// The mask of a hero that overlaps the object, or null.
        /// </summary>
        public virtual TerrainObject IsCollidingWithHero(TerrainObject obj)
        {
            return FindActive(obj.MainRect, mask => mask != obj && IsHero(mask));
        }

        /// <summary>
        /// The first terrain object (no character's mask) in the rectangle, platforms included.
        /// </summary>
        public virtual TerrainObject IsCollidingWithRest(RectangleF rect)
        {
            return FindActive(rect, IsRest);
        }

        /// <summary>
        /// The first terrain object other than obj (and no character's mask) that the polygon
        /// touches.
        /// </summary>
        public virtual TerrainObject IsCollidingWithRest(TerrainObject obj, List<Vector2> verts)
        {
            return CollisionObjects.Find(other => other != obj && other.IsActive && IsRest(other) &&
                MathFunctions.IsColliding(verts, other.Vertices));
        }

        /// <summary>
        /// As IsCollidingWithRest, leaving out platforms (shots fly through them).
        /// </summary>
        public virtual TerrainObject IsCollidingWithRestNoNotSolid(RectangleF rect)
        {
            return FindActive(rect, obj => IsRest(obj) && !obj.notSolid);
        }

        #endregion
    }
}
