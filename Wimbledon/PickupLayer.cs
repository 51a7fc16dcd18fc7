using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// The pickups lying in the level. The engine knows no pickup class, so the game gives the
    /// factory that makes one from its name.
    /// </summary>
    public class PickupLayer
    {
        public PickupLayer()
        {
            Pickups = new List<Pickup>();
        }

        public Func<Vector2, string, Pickup> PickupFactory { get; set; }
        public List<Pickup> Pickups { get; private set; }

        /// <summary>
        /// Makes the named pickup at the position; a name the factory does not know (null) adds
        /// nothing.
        /// </summary>
        public virtual void AddPickup(Vector2 pos, string pickupName)
        {
            Pickup pickup = PickupFactory(pos, pickupName);
            if (pickup != null)
                Pickups.Add(pickup);
        }

        /// <summary>
        /// Lets the heroes collect; a collected pickup leaves the list.
        /// </summary>
        public void Update()
        {
            foreach (Pickup pickup in Pickups.ToArray())
                pickup.Update();
            Pickups.RemoveAll(pickup => pickup.IsCollected);
        }
    }
}
