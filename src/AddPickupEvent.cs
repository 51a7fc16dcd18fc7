using System;
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Level prop that puts one pickup at its position when its map starts. This class also holds
    /// the game's only mapping from pickup names to pickup classes, which the pickup layer uses
    /// for enemy drops as well.
    /// </summary>
    public class AddPickupEvent : Event
    {
        protected Vector2 pos;
        protected string pickupType;

        public AddPickupEvent(Vector2 pos, ObjectLayer objectLayer, string pickupType, string name)
            : base(objectLayer, name)
        {
            this.pos = pos;
            this.pickupType = pickupType;
            UsePickupFactory(objectLayer);
        }

        /// <summary>
        /// A pickup name is its class name without "Pickup", in any case: "Barrier", "BulletTime",
        /// "ExtraLife", "FlakRifle", "GrenadeRifle", "Jetpack", "MaxCharge", "PlasmaRifle",
        /// "RocketRifle" or "Turbo". Any other name gives null.
        /// </summary>
        public static Pickup CreatePickup(Vector2 pos, string pickupName, ObjectLayer objectLayer)
        {
            switch (pickupName.ToLowerInvariant())
            {
                case "barrier": return new BarrierPickup(pos, objectLayer);
                case "bullettime": return new BulletTimePickup(pos, objectLayer);
                case "extralife": return new ExtraLifePickup(pos, objectLayer);
                case "flakrifle": return new FlakRiflePickup(pos, objectLayer);
                case "grenaderifle": return new GrenadeRiflePickup(pos, objectLayer);
                case "jetpack": return new JetpackPickup(pos, objectLayer);
                case "maxcharge": return new MaxChargePickup(pos, objectLayer);
                case "plasmarifle": return new PlasmaRiflePickup(pos, objectLayer);
                case "rocketrifle": return new RocketRiflePickup(pos, objectLayer);
                case "turbo": return new TurboPickup(pos, objectLayer);
                default: return null;
            }
        }

        /// <summary>
        /// Hands the name mapping to the layer's pickup layer, so AddPickup can build game pickups.
        /// </summary>
        public static void UsePickupFactory(ObjectLayer objectLayer)
        {
            objectLayer.PickupLayer.PickupFactory = (pos, pickupName) => CreatePickup(pos, pickupName, objectLayer);
        }

        public override void Update()
        {
            owner.PickupLayer.AddPickup(pos, pickupType);
            isActive = false;
        }
    }
}
