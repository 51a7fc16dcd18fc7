using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Enemy drawn as a tween actor of limbs instead of one animated tile. The subclass builds the
    /// actor and adds it to the scene; this class keeps it on the body mask, plays its animations
    /// and fades its limbs on death.
    /// </summary>
    public abstract class SegmentedEnemy : BipedalEnemy
    {
        protected TweenActor actor;

        public TweenActor Actor
        {
            get
            {
                return actor;
            }
        }

        /// <summary>
        /// True once every limb has faded out after death.
        /// </summary>
        public bool IsCompletelyFaded
        {
            get
            {
                return completelyFaded;
            }
        }

        public override bool FaceRight
        {
            get
            {
                return actor.FaceRight;
            }
        }

        public SegmentedEnemy(ObjectLayer objectLayer, int maximumHealth, int enemyLevel)
            : base(objectLayer, maximumHealth, enemyLevel)
        {
        }

        public virtual void SetFaceRight(bool value)
        {
            actor.FaceRight = value;
        }

        public override void SetAnimation(int anim)
        {
            actor.SetAnimation(anim);
        }

        public override bool IsAnim(int anim)
        {
            return actor.CurrentAnimIndex == anim;
        }

        /// <summary>
        /// Asleep, the actor is hidden.
        /// </summary>
        public override void SetInActive()
        {
            IsActive = false;
            actor.Visible = false;
        }

        /// <summary>
        /// The actor has no tile to fade in, so it simply appears and its AI starts.
        /// </summary>
        public override void SetActive()
        {
            if (IsActive)
            {
                return;
            }

            ai.ResetAI();
            actor.Visible = true;
            IsActive = true;
            ai.SetActive();
        }

        /// <summary>
        /// The actor is drawn in the body mask's world transform, offset back by the mask's
        /// deviation.
        /// </summary>
        protected override void UpdateMaskPos()
        {
            base.UpdateMaskPos();
            if (actor != null)
            {
                actor.Pos = -bodyMask.Deviation;
                actor.Transform = bodyMask.TerrainObject.World;
            }
        }

        /// <summary>
        /// On the first call the body stops colliding; every call fades each limb a little
        /// further, by 3 per time unit.
        /// </summary>
        public override void Die(Vector2 dev, Vector2 rand)
        {
            if (states.Count > 0)
            {
                states.Clear();
                terrain.RemoveCollisionObject(BodyMask.TerrainObject);
                hasFaded = false;
            }

            fade -= 3f * timeDelta;
            if (fade < 0)
            {
                fade = 0;
            }

            foreach (Limb limb in actor.Limbs)
            {
                DeathFade(limb, rand);
            }
        }
    }
}
