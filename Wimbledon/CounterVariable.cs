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
    public class CounterVariable
    {
        public CounterVariable()
        {
        }
        public float Accel { get; set; }
        public bool Inverse { get; set; }
        public float TargetSpeed { get; set; }
        public virtual void SetVariablesFromFile(string path)
        {
        }
        public virtual void Update()
        {
        }
    }
}
