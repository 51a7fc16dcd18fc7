using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Wimbledon
{
    public interface Hero
    {
        BipedalCharacter Character { get; }
        GameControls Controls { get; }
        int EnemiesKilled { get; }
        int FullCharges { get; }
        float Health { get; }
        bool IsDead { get; }
        int Lives { get; }
        PlayerDevice PlayerDevice { get; }
        bool TakeDamage(IGiver giver, float damage, bool stun);
    }
}
