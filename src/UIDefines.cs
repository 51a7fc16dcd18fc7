/*
 * Static colours shared by menus: white for titles and items, with one custom colour used for both
 * title shadows and the selected item.
 */
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    public class UIDefines
    {
        public UIDefines()
        {
        }

        public static Color MenuTitleColor = Color.White;
        public static Color MenuTitleShadow = new Color(204, 65, 255);
        public static Color MenuItemColor = Color.White;
        /// <summary>
        /// Color is a struct, so this copies MenuTitleShadow's value when the type initialises.
        /// </summary>
        public static Color MenuItemSelectedColor = MenuTitleShadow;
    }
}
