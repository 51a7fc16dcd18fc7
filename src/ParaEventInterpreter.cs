/*
 * Turns event props placed on a map into game event objects. If GameConfig.bDisableEvents is set,
 * nothing happens. Otherwise the base interpreter handles the prop first, and then the prop's
 * EventType selects one of six branches. Each branch reads its positional string parameters,
 * builds an event that carries the prop's position and name, and registers it with
 * sourceMap.AddEvent. The parameters are parsed strictly, so a missing index or badly formatted
 * text throws instead of skipping the prop.
 */
using System;
using Wimbledon;
using Microsoft.Xna.Framework.Graphics;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace Invasion
{
    public class ParaEventInterpreter : EventPropInterpreter
    {
        protected override void InterpretProp(ObjectLayer objectLayer, EventProp prop, Map sourceMap)
        {
            // This check comes before the base call, so disabling events also suppresses the base
            // interpreter's handling.
            if (GameConfig.bDisableEvents)
                return;

            base.InterpretProp(objectLayer, prop, sourceMap);

            // Parameter order: enemy type, level, quota, ends-level flag, pickup name. A missing
            // index or an unparsable value throws.
            if (prop.EventInfo.EventType == Wimbledon.EventType.AddEnemy)
            {
                // Enum.Parse is called with ignoreCase true, so the letter case of the type name
                // does not matter. A name with no matching member throws ArgumentException.
                EnemyType type = (EnemyType)Enum.Parse(typeof(EnemyType), prop.EventInfo.Parameters[0].Value, true);
                int enemyLevel = Convert.ToInt32(prop.EventInfo.Parameters[1].Value);
                int quota = Convert.ToInt32(prop.EventInfo.Parameters[2].Value);
                // Convert.ToBoolean accepts only "True" or "False" (in any case, with surrounding
                // spaces allowed).
                bool endsLevel = Convert.ToBoolean(prop.EventInfo.Parameters[3].Value);
                string pickupName = prop.EventInfo.Parameters[4].Value;

                // A pickup name of "BulletTime" is passed on as an empty string.
                if (pickupName.Equals("BulletTime"))
                    pickupName = "";

                AddEnemyEvent addEvent = new AddEnemyEvent(objectLayer, type, prop.Pos, enemyLevel, quota, endsLevel, prop.Name, pickupName);
                sourceMap.AddEvent(addEvent); ;
            }
            if (prop.EventInfo.EventType == EventType.AddPickup)
            {

                string pickupType = prop.EventInfo.Parameters[0].Value;

                // A BulletTime pickup produces no event here at all. The AddEnemy branch instead
                // keeps the enemy and only clears its pickup name.
                if (pickupType.Equals("BulletTime"))
                    return;

                AddPickupEvent pickupEvent = new AddPickupEvent(prop.Pos, objectLayer, pickupType, prop.Name);
                sourceMap.AddEvent(pickupEvent);
            }
            if (prop.EventInfo.EventType == EventType.AddActiveBlockade)
            {
                // Parameters are: 0 = quota (read as a Vector2), 1 = closed position, 2 =
                // velocity. The constructor takes velocity before quota, so its argument order
                // differs from the parameter order.
                Vector2 quota = MathFunctions.Vector2FromString(prop.EventInfo.Parameters[0].Value);
                Vector2 closedPos = MathFunctions.Vector2FromString(prop.EventInfo.Parameters[1].Value);
                Vector2 vel = MathFunctions.Vector2FromString(prop.EventInfo.Parameters[2].Value);

                BlockadeEvent blockadeEvent = new BlockadeEvent(objectLayer, prop.Pos, vel, quota, closedPos, prop.Name);
                sourceMap.AddEvent(blockadeEvent);
            }
            if (prop.EventInfo.EventType == EventType.NextAreaEvent)
            {
                // Parameters are: 0 = file, 1 = end speed, 2 = speed setting. The constructor
                // takes speedSetting before endSpeed, so swapping the arguments here would
                // exchange the two speeds.
                string file = prop.EventInfo.Parameters[0].Value;
                Vector2 endSpeed = MathFunctions.Vector2FromString(prop.EventInfo.Parameters[1].Value);
                Vector2 speedSetting = MathFunctions.Vector2FromString(prop.EventInfo.Parameters[2].Value);
                NextAreaEvent nextAreaEvent = new NextAreaEvent(objectLayer, prop.Pos, speedSetting, endSpeed, file, prop.Name);
                sourceMap.AddEvent(nextAreaEvent);
            }
            if (prop.EventInfo.EventType == EventType.AddHazard)
            {
                // The strength comes from parameter 1, while the dimensions come from parameter 0
                // two lines below.
                int hazardStrength = Convert.ToInt32(prop.EventInfo.Parameters[1].Value);
                Vector2 pos = prop.Pos;
                Vector2 dimensions = MathFunctions.Vector2FromString(prop.EventInfo.Parameters[0].Value);
                HazardEvent hazardEvent = new HazardEvent(pos, dimensions, hazardStrength, objectLayer, prop.Name);
                sourceMap.AddEvent(hazardEvent); ;
            }
            if (prop.EventInfo.EventType == EventType.AddActiveHazard)
            {
                // The invariant culture makes a period the decimal separator whatever the system
                // locale. The integer and boolean fields in the other branches use Convert, which
                // does not take this culture argument.
                float strength = float.Parse(prop.EventInfo.Parameters[0].Value, CultureInfo.InvariantCulture.NumberFormat);
                Vector2 pos = prop.Pos;
                float startTime = float.Parse(prop.EventInfo.Parameters[1].Value, CultureInfo.InvariantCulture.NumberFormat);
                float interval = float.Parse(prop.EventInfo.Parameters[2].Value, CultureInfo.InvariantCulture.NumberFormat);
                float magnitude = float.Parse(prop.EventInfo.Parameters[3].Value, CultureInfo.InvariantCulture.NumberFormat);
                bool stun = Convert.ToBoolean(prop.EventInfo.Parameters[4].Value);
                // Parameters are: 0 = strength, 1 = start time, 2 = interval, 3 = magnitude, 4 =
                // stun, 5 = radius, 6 = burns, 7 = destroys. Radius is read sixth but passed to
                // the constructor second.
                float radius = float.Parse(prop.EventInfo.Parameters[5].Value, CultureInfo.InvariantCulture.NumberFormat);
                bool burns = Convert.ToBoolean(prop.EventInfo.Parameters[6].Value);
                bool destroys = Convert.ToBoolean(prop.EventInfo.Parameters[7].Value);

                ActiveHazardEvent hazardEvent = new ActiveHazardEvent(pos, radius, strength, startTime, interval, magnitude, stun, burns, destroys, objectLayer, prop.Name);
                sourceMap.AddEvent(hazardEvent);
            }
        }
    }
}
