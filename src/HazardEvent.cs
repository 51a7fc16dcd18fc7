using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Level prop for a harmful area, such as spikes or acid: every half second (30 time units)
    /// that a hero stands in it, each hero inside takes its strength as damage. The first touch
    /// hurts at once.
    /// </summary>
    public class HazardEvent : Event
    {
        protected const float hazardInterval = 30;

        protected RectangleF rect;
        protected float strength;
        protected float counter;

        public HazardEvent(Vector2 pos, Vector2 dimensions, int hazardStrength, ObjectLayer objectLayer, string name)
            : base(objectLayer, name)
        {
            rect = new RectangleF(pos.X, pos.Y, dimensions.X, dimensions.Y);
            strength = hazardStrength;
            counter = hazardInterval;
        }

        public override void Update()
        {
            if (counter < hazardInterval)
            {
                counter += timeDelta;
                return;
            }

            foreach (Hero hero in owner.Heroes)
            {
                if (!hero.IsDead && hero.Character.IsColliding(rect))
                {
                    hero.TakeDamage(null, strength, true);
                    counter = 0;
                }
            }
        }
    }
}
