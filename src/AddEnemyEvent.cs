using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Wimbledon;

namespace Invasion
{
    public class AddEnemyEvent : Event
    {
        protected AddEnemyEvent()
        {
        }
        internal AddEnemyEvent(ObjectLayer objectLayer, EnemyType type, Vector2 pos, int enemyLevel, int quota, bool endsLevel, string name, string spawnX)
        {
        }
    }
}
