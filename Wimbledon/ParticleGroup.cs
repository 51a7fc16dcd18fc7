using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// Several particle systems that move, emit and show together, read from one effect file:
    /// a root element holding &lt;ParticleSystem&gt; children (each read by
    /// CustomParticleSystem.Import, plus an optional Name).
    /// </summary>
    public class ParticleGroup
    {
        protected ObjectLayer objectLayer;
        protected List<CustomParticleSystem> particles;

        public ParticleGroup(ObjectLayer objectLayer)
        {
            this.objectLayer = objectLayer;
            particles = new List<CustomParticleSystem>();
        }

        public List<CustomParticleSystem> Particles { get { return particles; } }

        /// <summary>
        /// True while any system emits; setting it switches every system.
        /// </summary>
        public bool AllAutoAdding
        {
            get { return particles.Exists(p => p.AutoAdding); }
            set
            {
                foreach (CustomParticleSystem p in particles)
                {
                    p.AutoAdding = value;
                }
            }
        }

        /// <summary>
        /// True while any system is shown; setting it shows or hides every system.
        /// </summary>
        public bool AllVisible
        {
            get { return particles.Exists(p => p.Visible); }
            set
            {
                foreach (CustomParticleSystem p in particles)
                {
                    p.Visible = value;
                }
            }
        }

        /// <summary>
        /// The first system's position; setting it moves every system there.
        /// </summary>
        public Vector2 AllPos
        {
            get { return particles[0].Pos; }
            set
            {
                foreach (CustomParticleSystem p in particles)
                {
                    p.Pos = value;
                }
            }
        }

        /// <summary>
        /// The lowest depth of the systems; setting it shifts every depth, keeping their order.
        /// </summary>
        public int LowestDepth
        {
            get
            {
                int lowest = int.MaxValue;
                foreach (CustomParticleSystem p in particles)
                {
                    lowest = Math.Min(lowest, p.Depth);
                }
                return lowest;
            }
            set
            {
                int shift = value - LowestDepth;
                foreach (CustomParticleSystem p in particles)
                {
                    p.Depth += shift;
                }
            }
        }

        /// <summary>
        /// Creates a system for every &lt;ParticleSystem&gt; child of node and adds them to the
        /// scene.
        /// </summary>
        public virtual void Import(XElement node)
        {
            foreach (XElement child in node.Elements("ParticleSystem"))
            {
                CustomParticleSystem system = new CustomParticleSystem(objectLayer.SceneManager, Vector3.Zero,
                    objectLayer.LayerCamera, 0, (string)child.Attribute("Name") ?? "Particle" + particles.Count);
                system.Import(child);
                particles.Add(system);
            }
            AddToScene();
        }

        /// <summary>
        /// Adds the systems that are not yet in the scene.
        /// </summary>
        public virtual void AddToScene()
        {
            SceneManager sceneManager = objectLayer.SceneManager;
            foreach (CustomParticleSystem p in particles)
            {
                if (!sceneManager.Layers.Contains(p))
                {
                    sceneManager.AddLayer(p);
                }
            }
        }

        public virtual void RemoveFromScene()
        {
            foreach (CustomParticleSystem p in particles)
            {
                objectLayer.SceneManager.RemoveLayer(p);
            }
        }

        /// <summary>
        /// Removes the systems from the scene and disposes them.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (CustomParticleSystem p in particles)
            {
                objectLayer.SceneManager.RemoveAndDisposeLayer(p);
            }
            particles.Clear();
        }

        public virtual void SetGravity(Vector3 gravity)
        {
            foreach (CustomParticleSystem p in particles)
            {
                p.Settings.Gravity = gravity;
            }
        }

        /// <summary>
        /// Sets every system's horizontal gravity to its size times multiplier, so the sign of
        /// multiplier picks the direction.
        /// </summary>
        public virtual void GravityXMultiplyAbsolute(float multiplier)
        {
            foreach (CustomParticleSystem p in particles)
            {
                Vector3 gravity = p.Settings.Gravity;
                p.Settings.Gravity = new Vector3(Math.Abs(gravity.X) * multiplier, gravity.Y, gravity.Z);
            }
        }
    }
}
