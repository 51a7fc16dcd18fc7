using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Wimbledon;

namespace Invasion
{
    public class GameScreen
    {
        protected GameScreen()
        {
        }
        public GameStage CurrentStage { get; set; }
        public GameMode GameMode { get; set; }
        public bool Is2PlayerGame { get; set; }
        public ObjectLayer ObjectLayer { get; set; }
        public GameControls Player1MenuControls { get; set; }
        public GameControls Player2MenuControls { get; set; }
        public SaveGameSystem SaveGameSystem { get; set; }
        public SceneManager SceneManger { get; set; }
        public GameControls ScreenControls { get; set; }
        public static void ChangeStage(string stage)
        {
        }
        public static void ChangeStage(string stage, bool save)
        {
        }
        public virtual void CloseBuyGameScreen()
        {
        }
        public virtual void ContinueGame(bool fromSave)
        {
        }
        public virtual void GameOver()
        {
        }
        public virtual void StageOverCheckScores()
        {
        }
        public virtual void StartNewGame()
        {
        }
        public virtual void StopCurrentMusic()
        {
        }
    }
}
