/*
 * Holds Rodan's difficulty-scaled numbers: slash strength is 5 plus the difficulty value (diff 2
 * gives 7), and run speed is fixed at 0.75.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

using Wimbledon;

namespace Invasion
{
	public class RodanDiffVariable
	{
		public float slashStrength;
		public float runSpeed;

		public RodanDiffVariable(int diff)
		{
			SetVariables(diff);
		}

		public void SetVariables(int diff)
		{
			slashStrength = 5 + diff;
			runSpeed = 0.75f;

		}
	}
}
