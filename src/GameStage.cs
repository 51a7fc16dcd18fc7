/*
 * Holds one stage's settings as read from an XML element: its name, the stage that follows it, a
 * default level, an optional menu background level, an unlock flag and an ordered list of playable
 * levels. Import reads the attributes and every Level element beneath the node, and passes each
 * usable level to AddLevel. AddLevel keeps three private lists in step, so a level's file, name
 * and spawn point share one index. GetLevelSpawn looks up a spawn point by level name, and MapList
 * and MapNameList return the files and names in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    public class GameStage : Xmlable
    {
        private string sName;
        public string Name { get { return sName; } set { sName = value; } }

        private string sNextStage;
        public string NextStage { get { return sNextStage; } set { sNextStage = value; } }

        private string sDefaultLevel;
        public string DefaultLevel { get { return sDefaultLevel; } set { sDefaultLevel = value; } }

        private string sBackgroundLevel;
        public string BackgroundLevel { get { return sBackgroundLevel; } set { sBackgroundLevel = value; } }

        private bool bCanUnlock;
        public bool CanUnlock { get { return bCanUnlock; } set { bCanUnlock = value; } }

        /// <summary>
        /// These three lists run in parallel: index i in each one describes the same level.
        /// AddLevel is the only method that appends to them, and it adds to all three together.
        /// </summary>
        private List<string> aMapFiles;
        private List<Vector2> aSpawns;
        private List<string> aMapNames;

        /// <summary>
        /// ToArray builds a new array, so callers cannot change the internal list through it.
        /// </summary>
        public string[] MapList { get { return aMapFiles.ToArray(); } }
        public string[] MapNameList { get { return aMapNames.ToArray(); } }
        
        public GameStage()
        {
            aMapFiles = new List<string>();
            aMapNames = new List<string>();
            aSpawns = new List<Vector2>();

            sName = "";
            sDefaultLevel = "";

            bCanUnlock = false;
        }

        /// <summary>
        /// This is a linear, case-insensitive match using the current culture. If two levels share
        /// a name, the first one wins. An unknown name returns (0,0), which looks the same as a
        /// real spawn point at the origin.
        /// </summary>
        public Vector2 GetLevelSpawn(string sLevelName)
        {
            for (int c = aMapNames.Count, d = 0; d < c; d++)
                if (aMapNames[d].Equals(sLevelName, StringComparison.CurrentCultureIgnoreCase))
                    return aSpawns[d];           

            return new Vector2(0, 0);
        }

        public void AddLevel(string sName, string sFile, Vector2 vSpawn)
        {
            aMapFiles.Add(sFile);
            aMapNames.Add(sName);
            aSpawns.Add(vSpawn);
        }

        public void Import(XElement node)
        {
            // Name, DefaultLevel and CanUnlock are required: if one is missing, Attribute returns
            // null and .Value throws. NextStage stays null when it is absent, because the
            // constructor never sets it.
            sName = node.Attribute("Name").Value;

            XAttribute nextStageAtt = node.Attribute("NextStage");

            if (nextStageAtt != null)
                sNextStage = nextStageAtt.Value;

            sDefaultLevel = node.Attribute("DefaultLevel").Value;
            
            if(node.Attribute("MenuBackgroundLevel") != null)
                sBackgroundLevel = node.Attribute("MenuBackgroundLevel").Value;
            else
                sBackgroundLevel = "";

            // bool.Parse accepts "true" or "false" in any letter case and throws on any other
            // text.
            bCanUnlock = bool.Parse(node.Attribute("CanUnlock").Value);

            // Descendants finds Level elements at any depth, not only direct children, and returns
            // them in document order.
            IEnumerable<XElement> LevelList = node.Descendants("Level");

            foreach (XElement level in LevelList)
            {
                string sFile = level.Attribute("File").Value;
                string sLevelName = level.Attribute("Name").Value;

                Vector2 SpawnPos = MathFunctions.Vector2FromString(level.Attribute("Spawn").Value);

                // A level with an empty File attribute is skipped completely, so its name and
                // spawn are not recorded either. For example, File "a.xml" is stored as
                // StringHelper.Home + "Stages\a.xml".
                if(sFile != "")
                    AddLevel(sLevelName, StringHelper.Home + "Stages\\" + sFile, SpawnPos);
            }
        }

        public void Export(XmlWriter writer)
        {
        }
    }
}
