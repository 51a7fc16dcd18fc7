using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Wimbledon
{
    /// <summary>
    /// Loads and keeps the scene's textures, and makes particle groups from effect files.
    /// </summary>
    public class MediaManager
    {
        readonly GraphicsDevice graphics;
        readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

        public MediaManager(GraphicsDevice graphics)
        {
            this.graphics = graphics;
            if (WhiteTexture == null || WhiteTexture.GraphicsDevice != graphics)
            {
                WhiteTexture = new Texture2D(graphics, 1, 1);
                WhiteTexture.SetData(new[] { Color.White });
            }
        }

        /// <summary>
        /// One white pixel, for plain coloured tiles.
        /// </summary>
        public static Texture2D WhiteTexture { get; private set; }

        /// <summary>
        /// A texture by file name: a bare name is looked up in the textures folder, ".png" is
        /// added to a name without an extension, and the case of the name need not match. Each
        /// file is loaded once.
        /// </summary>
        public virtual Texture2D CreateTexture2DFromFile(string textureName)
        {
            string path = Path.IsPathRooted(WimbledonGlobal.NormalisePath(textureName)) ? textureName : StringHelper.Textures2D + textureName;
            if (!Path.HasExtension(path))
                path += ".png";
            path = WimbledonGlobal.NormalisePath(path);

            Texture2D texture;
            if (!textures.TryGetValue(path, out texture))
            {
                if (!File.Exists(path))
                {
                    // Names are matched ignoring case, as on the platform the game was made for.
                    path = Directory.GetFiles(Path.GetDirectoryName(path))
                        .FirstOrDefault(f => string.Equals(Path.GetFileName(f), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase)) ?? path;
                }
                texture = Texture2D.FromFile(graphics, path);
                textures[path] = texture;
            }
            return texture;
        }

        /// <summary>
        /// The texture's pixels, row by row.
        /// </summary>
        public virtual Color[] GetTextureData(Texture2D texture)
        {
            Color[] data = new Color[texture.Width * texture.Height];
            texture.GetData(data);
            return data;
        }

        /// <summary>
        /// A particle group read from an effect file named relative to the content root.
        /// </summary>
        public virtual ParticleGroup CreateParticleGroupInstance(string xmlFile, ObjectLayer objectLayer)
        {
            ParticleGroup group = new ParticleGroup(objectLayer);
            group.Import(WimbledonGlobal.GetRootNode(StringHelper.Home + xmlFile));
            return group;
        }
    }
}
