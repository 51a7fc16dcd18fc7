/*
 * Holds a menu label and the integer code screens compare against their response enums.
 */
using System;

namespace Invasion
{
    public class MenuEntry
    {
        public string Text;
        public int Index;

        public MenuEntry(string sText, int iIndex)
        {
            Text = sText;
            Index = iIndex;
        }
    }
}
