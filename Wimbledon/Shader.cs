using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework.Graphics;

namespace Wimbledon
{
    /// <summary>
    /// Stand-in for an effect pass. MonoGame cannot compile the game's .fx effects here (its
    /// effect compiler needs Wine), so a Shader only keeps its effect's name, current technique
    /// and parameter values, and the scene draws with SpriteBatch's default. The parameters are
    /// real EffectParameters, made through MonoGame's internal constructors, so callers set and
    /// read them as on an effect.
    /// </summary>
    public class Shader
    {
        private const BindingFlags Internal = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// The parameters each effect declares, with their starting values.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, float[]>> declarations =
            new Dictionary<string, Dictionary<string, float[]>>(StringComparer.OrdinalIgnoreCase)
            {
                { "onelight", new Dictionary<string, float[]> { { "lightPos", new float[2] }, { "lightSize", new float[1] } } },
                { "saturate", new Dictionary<string, float[]> { { "saturation", new[] { 1f } } } },
            };

        public Shader(string effectFile, string technique)
        {
            EffectFile = effectFile;
            Technique = technique;
            List<EffectParameter> parameters = new List<EffectParameter>();
            Dictionary<string, float[]> declared;
            if (declarations.TryGetValue(effectFile, out declared))
                foreach (KeyValuePair<string, float[]> pair in declared)
                    parameters.Add(CreateParameter(pair.Key, (float[])pair.Value.Clone()));
            Parameters = CreateCollection(parameters.ToArray());
        }

        public string EffectFile { get; private set; }

        public string Technique { get; private set; }

        public EffectParameterCollection Parameters { get; private set; }

        public virtual void SetCurrentTechnique(string technique)
        {
            Technique = technique;
        }

        private static EffectParameterCollection CreateCollection(EffectParameter[] parameters)
        {
            return (EffectParameterCollection)Activator.CreateInstance(typeof(EffectParameterCollection), Internal, null, new object[] { parameters }, null);
        }

        /// <summary>
        /// A float (one value) or float vector parameter.
        /// </summary>
        private static EffectParameter CreateParameter(string name, float[] value)
        {
            EffectAnnotationCollection annotations = (EffectAnnotationCollection)Activator.CreateInstance(
                typeof(EffectAnnotationCollection), Internal, null, new object[] { new EffectAnnotation[0] }, null);
            EffectParameterClass kind = value.Length == 1 ? EffectParameterClass.Scalar : EffectParameterClass.Vector;
            return (EffectParameter)Activator.CreateInstance(typeof(EffectParameter), Internal, null,
                new object[] { kind, EffectParameterType.Single, name, 1, value.Length, "", annotations,
                    CreateCollection(new EffectParameter[0]), CreateCollection(new EffectParameter[0]), value }, null);
        }
    }
}
