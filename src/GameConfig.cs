/*
 * Holds game-wide settings as static fields filled from an XML file. Initialise creates the stage
 * list, resets some flags and calls LoadConfig. LoadConfig appends one GameStage per Stage element
 * and reads optional startup, debug and timing overrides. GetStageByName and GetStartupState read
 * the result afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Wimbledon;
using Microsoft.Xna.Framework;

namespace Invasion
{
    /// <summary>
    /// Class containing config values
    /// </summary>
    public class GameConfig
    {
        public static string sStartupLevelFile = "";
        public static string sStartupStage = "";
        public static Vector2 vStartupSpawn;
        /// <summary>
        /// aStages stays null until Initialise runs, so GetStageByName throws if called before it.
        /// </summary>
        public static List<GameStage> aStages = null;
        public static string sNewGameStage = "";

        public static bool bSplashScreen = true;
        public static bool bDisplayDebug = false;
        public static bool bDisableEnemies = false;
        public static bool bDisableEvents = false;
        public static bool bDisplayFPS = false;

        public static float fTimeMultiplier = 1;

        public static void Initialise()
        {
            // Initialise resets the splash, enemy, FPS and time settings. bDisplayDebug,
            // bDisableEvents and the startup strings keep their previous values unless the file
            // sets them.
            aStages = new List<GameStage>();

            bSplashScreen = true;
            bDisableEnemies = false;
            bDisplayFPS = false;
            fTimeMultiplier = 1;

            LoadConfig(WimbledonSettings.PathPrefix + "InvasionConfig.xml");
        }

        public static GameStage GetStageByName(string sName)
        {
            // Returns the first stage whose Name compares equal to sName, or null if none does;
            // String.CompareTo compares culture-aware.
            for (int n = aStages.Count, i = 0; i < n; ++i)
            {
                if (aStages[i].Name.CompareTo(sName) == 0)
                {
                    return aStages[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Return state that the game starts in when a new game is started
        /// </summary>
        /// <returns></returns>
        public static GameState GetStartupState()
        {
            // LoadConfig always sets bSplashScreen to true, so this returns Splash unless the flag
            // is changed after loading.
            if (bSplashScreen)
            {
                return GameState.Splash;
            }
            else
            {
                return GameState.MainGame;
            }
        }

        #region xml
        public static void LoadConfig(string path)
        {
            XDocument xDoc = new XDocument();
            // XDocument.Load throws if the file is missing or malformed; the empty document
            // created on the line above is discarded.
            xDoc = XDocument.Load(path);

            XElement gameXml = WimbledonGlobal.FirstElement(xDoc.Descendants("GameConfig"));
            // Without a GameConfig element nothing else is read, and the values set by Initialise
            // stay.
            if (gameXml == null)
            {
                return;
            }

            // Descendants also finds nested Stage elements. Stages are appended, so loading twice
            // lists each stage twice.
            foreach (XElement stage in gameXml.Descendants("Stage"))
            {
                GameStage gameStage = new GameStage();
                gameStage.Import(stage);

                aStages.Add(gameStage);
            }

            XElement xget = WimbledonGlobal.FirstElement(gameXml.Descendants("NewGameStage"));
            if (xget != null)
            {
                sNewGameStage = xget.Value;
            }

            xget = WimbledonGlobal.FirstElement(gameXml.Descendants("StartupOverride"));
            if (xget != null)
            {
                // The Stage attribute is required on StartupOverride. File and Spawn may be
                // absent, which gives an empty level file and a spawn of (0, 0).
                sStartupStage = xget.Attribute("Stage").Value;
                XAttribute lvlAtt = xget.Attribute("File");
                string lvlValue = "";
                if (lvlAtt != null)
                {
                    lvlValue = lvlAtt.Value;
                }
                sStartupLevelFile = lvlValue;

                XAttribute spawnAtt = xget.Attribute("Spawn");
                string spawnValue = "";
                if (spawnAtt != null)
                {
                    spawnValue = spawnAtt.Value;
                }
                if (spawnValue == "")
                {
                    vStartupSpawn = new Vector2(0, 0);
                }
                else
                {
                    vStartupSpawn = MathFunctions.Vector2FromString(spawnValue);
                }
            }

            // The splash flag is forced on whatever the file says.
            bSplashScreen = true;

            xget = WimbledonGlobal.FirstElement(gameXml.Descendants("DisplayDebug"));
            if (xget != null)
            {
                // Convert.ToBoolean accepts "true" or "false" in any letter case and throws on any
                // other text.
                bDisplayDebug = Convert.ToBoolean(xget.Value);
            }

            xget = WimbledonGlobal.FirstElement(gameXml.Descendants("DisableEnemies"));
            if (xget != null)
            {
                bDisableEnemies = Convert.ToBoolean(xget.Value);
            }

            xget = WimbledonGlobal.FirstElement(gameXml.Descendants("DisplayFPS"));
            if (xget != null)
            {
                bDisplayFPS = Convert.ToBoolean(xget.Value);
            }

            xget = WimbledonGlobal.FirstElement(gameXml.Descendants("TimeMultiplier"));
            if (xget != null)
            {
                // Parsing with the invariant culture means a value such as "0.5" reads the same
                // under any system locale.
                fTimeMultiplier =
                    float.Parse(xget.Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            }
        }
        #endregion // xml
    }
}
