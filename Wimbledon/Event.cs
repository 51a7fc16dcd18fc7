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
    public class Event
    {
        protected Event()
        {
        }
        public Event(ObjectLayer objectLayer, string eventName)
        {
        }
        protected Camera camera;
        protected bool isActive;
        protected ObjectLayer owner;
        protected SceneManager sceneManager;
        protected float timeDelta;
        public virtual void Undo()
        {
        }
        public virtual void Update()
        {
        }
    }
}
