using System.Collections.Generic;
using System.Globalization;

namespace Wimbledon
{
    /// <summary>
    /// A value that counts towards a target speed by a fixed step each update, or down from it
    /// when Inverse is set. The target and step come from a tuning file: first line the target
    /// speed, second line the step (Accel).
    /// </summary>
    public class CounterVariable
    {
        float value;

        public float TargetSpeed { get; set; }

        public float Accel { get; private set; }

        /// <summary>
        /// Counts down from the target instead of up to it.
        /// </summary>
        public bool Inverse { get; set; }

        public virtual void SetVariablesFromFile(string path)
        {
            List<string> lines = StringHelper.GetVariables(path);
            TargetSpeed = float.Parse(lines[0], CultureInfo.InvariantCulture);
            Accel = float.Parse(lines[1], CultureInfo.InvariantCulture);
            value = Inverse ? TargetSpeed : 0;
        }

        /// <summary>
        /// One step towards the end of the count.
        /// </summary>
        public virtual void Update()
        {
            value = Inverse ? System.Math.Max(0, value - Accel) : System.Math.Min(TargetSpeed, value + Accel);
        }
    }
}
