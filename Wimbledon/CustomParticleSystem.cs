using System;
using System.Globalization;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// A particle system whose settings are read from an effect file.
    /// </summary>
    public class CustomParticleSystem : ParticleSystem
    {
        public CustomParticleSystem(SceneManager sceneManager, Vector3 pos, Camera camera, int depth, string name)
            : base(sceneManager, pos, camera, depth, name)
        {
        }

        /// <summary>
        /// Degrees that the velocity of each new particle is turned by, so the emission can turn
        /// with the object it is attached to.
        /// </summary>
        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        /// <summary>
        /// Reads the settings from a &lt;ParticleSystem&gt; element and clears the particles.
        /// Besides the layer's Depth and Parallax, every attribute is optional (a missing one keeps
        /// its value): Texture, MaxParticles,
        /// Duration (seconds), ParticlesPerFrame, MinVelocity/MaxVelocity and Gravity ("x,y"),
        /// MinColor/MaxColor ("r,g,b" or "r,g,b,a", 0-255), MinStartSize, MaxStartSize,
        /// MinEndSize, MaxEndSize and Additive (true/false).
        /// </summary>
        public override void Import(XElement node)
        {
            base.Import(node);
            settings.TextureName = (string)node.Attribute("Texture") ?? settings.TextureName;
            settings.MaxParticles = (int)ReadFloat(node, "MaxParticles", settings.MaxParticles);
            settings.Duration = TimeSpan.FromSeconds(ReadFloat(node, "Duration", (float)settings.Duration.TotalSeconds));
            settings.ParticlesPerFrame = (int)ReadFloat(node, "ParticlesPerFrame", settings.ParticlesPerFrame);
            settings.MinVelocity = ReadVector(node, "MinVelocity", settings.MinVelocity);
            settings.MaxVelocity = ReadVector(node, "MaxVelocity", settings.MaxVelocity);
            settings.Gravity = new Vector3(ReadVector(node, "Gravity", new Vector2(settings.Gravity.X, settings.Gravity.Y)), 0);
            settings.MinColor = ReadColor(node, "MinColor", settings.MinColor);
            settings.MaxColor = ReadColor(node, "MaxColor", settings.MaxColor);
            settings.MinStartSize = ReadFloat(node, "MinStartSize", settings.MinStartSize);
            settings.MaxStartSize = ReadFloat(node, "MaxStartSize", settings.MaxStartSize);
            settings.MinEndSize = ReadFloat(node, "MinEndSize", settings.MinEndSize);
            settings.MaxEndSize = ReadFloat(node, "MaxEndSize", settings.MaxEndSize);
            settings.Additive = (bool?)node.Attribute("Additive") ?? settings.Additive;
            Reinitialize();
        }

        #region Attribute readers

        private static float[] ReadNumbers(XElement node, string name)
        {
            XAttribute attribute = node.Attribute(name);
            if (attribute == null)
            {
                return null;
            }
            string[] parts = attribute.Value.Split(',');
            float[] numbers = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                numbers[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
            }
            return numbers;
        }

        private static float ReadFloat(XElement node, string name, float value)
        {
            float[] numbers = ReadNumbers(node, name);
            return numbers == null ? value : numbers[0];
        }

        private static Vector2 ReadVector(XElement node, string name, Vector2 value)
        {
            float[] numbers = ReadNumbers(node, name);
            return numbers == null ? value : new Vector2(numbers[0], numbers[1]);
        }

        private static Color ReadColor(XElement node, string name, Color value)
        {
            float[] numbers = ReadNumbers(node, name);
            if (numbers == null)
            {
                return value;
            }
            return new Color((int)numbers[0], (int)numbers[1], (int)numbers[2], numbers.Length > 3 ? (int)numbers[3] : 255);
        }

        #endregion
    }
}
