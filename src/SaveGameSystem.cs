using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Wimbledon;
using Wimbledon.Data;

namespace Invasion
{
    /// <summary>
    /// For management of a player's saved game on the Xbox 360.
    /// </summary>
    public class SaveGameSystem
    {
        /// <summary>
        /// Condition of the saved games load state.
        /// </summary>
        bool bSaveGamesLoaded;

        // there will only ever be two save games in this system
        /// <summary>
        /// Single player save game.
        /// </summary>
        SaveGame onePlayerSave;

        /// <summary>
        /// Coop save game.
        /// </summary>
        SaveGame twoPlayerSave;

        /// <summary>
        /// Sets which save file to use depending on the type
        /// of game being played.
        /// </summary>
        public enum GameType
        {
            SinglePlayer,
            TwoPlayer
        }

        /// <summary>
        /// Globally unlocked stages.
        /// </summary>
        SaveGame globalUnlocks;

        /// <summary>
        /// Game settings
        /// </summary>
        SaveGame gameSettings;

        Parasitus game;

        #region Properties

        /// <summary>
        /// Checks if this system has one player save game data.
        /// </summary>
        public bool HasOnePlayerSave
        {
            // This only starts the load if it has not finished yet. Until the callback runs,
            // Exists can still report false for a save that is on disk.
            get
            {
                // triggers an asynchronous save game load
                ReadSaveGames();

                return onePlayerSave.Exists;
            }
        }

        /// <summary>
        /// Checks if this system has two player save game data.
        /// </summary>
        public bool HasTwoPlayerSave
        {
            get
            {
                // triggers an asynchronous save game load
                ReadSaveGames();

                // indicate if a coop save game was loaded
                return twoPlayerSave.Exists;
            }
        }

        #endregion

        /// <summary>
        /// Public constructor, initialises members
        /// </summary>
        /// <param name="gameObj"></param>
        public SaveGameSystem(Parasitus gameObj)
        {
            bSaveGamesLoaded = false;
            game = gameObj;
            onePlayerSave = new SaveGame("savgam_1p.sav", 1, SaveGameVersion.VERSION_1_0);
            twoPlayerSave = new SaveGame("savgam_2p.sav", 2, SaveGameVersion.VERSION_1_0);
            globalUnlocks = new SaveGame("unlocks.sav", 1, SaveGameVersion.UNLOCKS_1_0);
            gameSettings = new SaveGame("settings.sav", 1, SaveGameVersion.SETTINGS_1_0);
        }

        /// <summary>
        /// Resets the save for the current game type and writes it out
        /// asynchronously once a storage device is available.
        /// </summary>
        public void NewGame()
        {
            SaveGame save;

            if (game.GameScreen.Is2PlayerGame)
                save = twoPlayerSave;
            else
                save = onePlayerSave;

            // reset the save
            save.Reset();

            // The reset save is written out once storage is ready, replacing the file for this
            // game type.
            game.RequestStorageDeviceAsync(new StorageReadyCallback(save.WriteSave), true);
        }

        /// <summary>
        /// Helper function for preparing to do an asynchronous save.  Wraps
        /// RequestStorageDevice in this class.  In this case, no action will be 
        /// taken if the save data is already loaded.
        /// </summary>
        private void ReadSaveGames()
        {
            if (!bSaveGamesLoaded)
            {
                game.RequestStorageDeviceAsync(new StorageReadyCallback(AsyncReadSaveGames), false);
            }
        }

        /// <summary>
        /// Called when an asynchronous save game request has been serviced.  Reads
        /// all save files from the container and syncs the global unlocks.
        /// </summary>
        /// <param name="container">The storage container to read from.</param>
        public void AsyncReadSaveGames(StorageContainer container)
        {
            onePlayerSave.sFilename = "savgam_1p.sav";
            twoPlayerSave.sFilename = "savgam_2p.sav";
            globalUnlocks.sFilename = "unlocks.sav";
            gameSettings.sFilename = "settings.sav";

            // All four files are read before syncing, so unlocks from both play saves fold into
            // the global list.
            onePlayerSave.ReadSave(container);
            twoPlayerSave.ReadSave(container);
            globalUnlocks.ReadSave(container);
            gameSettings.ReadSave(container);

            // Any stage unlocked in either the one- or two-player save is added to the global
            // unlocks. That marks them dirty without writing them here.
            SyncGlobalUnlockStagesWithSave(onePlayerSave);
            SyncGlobalUnlockStagesWithSave(twoPlayerSave);

            // indicate that the save game is now loaded
            bSaveGamesLoaded = true;
        }

        /// <summary>
        /// Checks a stageName against the global list of stages the player
        /// has played through
        /// </summary>
        /// <param name="stageName"></param>
        /// <returns></returns>
        public bool IsStageUnlocked(string stageName)
        {
            SaveGame save = globalUnlocks;

            bool found = false;
            for(int i = 0; i < save.stagesUnlocked.Count; i++)
            {
                if (save.stagesUnlocked[i].Equals(stageName, StringComparison.OrdinalIgnoreCase))
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Retrieves the first stage the player should play based on the 
        /// currently loaded save data.
        /// </summary>
        /// <returns></returns>
        public GameStage GetStartStage()
        {
            // find which save we are playing
            SaveGame save;

            if (game.GameScreen.Is2PlayerGame)
                save = twoPlayerSave;
            else
                save = onePlayerSave;

            // start at the first stage in the linked list
            GameStage curStage = GameConfig.GetStageByName(GameConfig.sNewGameStage);
            // This walks the stage chain from the new-game stage while stages are unlocked in this
            // save. It returns the first locked stage, or the last stage if the chain ends.
            while (save.stagesUnlocked.Contains(curStage.Name))
            {
                // find the next stage
                GameStage next = GameConfig.GetStageByName(curStage.NextStage);
                if(next == null)
                    break;
                curStage = next;
            }

            // return the last stage we found
            return curStage;
        }

        /// <summary>
        /// Save the current state of the game
        /// </summary>
        public void SaveGame()
        {
            // find which save we are playing
            ObjectLayer objectLayer = game.GameScreen.ObjectLayer;
            SaveGame save;
            int noPlayers = 0;

            if (game.GameScreen.Is2PlayerGame)
            {
                save = twoPlayerSave;
                noPlayers = 2;
            }
            else
            {
                save = onePlayerSave;
                noPlayers = 1;
            }

            save.IsDirty = true;
            save.numPlayers = noPlayers;
            for (int i = 0; i < noPlayers; i++)
            {
                // The first noPlayers entries of Heroes are assumed to be the players, in save
                // slot order.
                BasicHero h = (BasicHero)objectLayer.Heroes[i].Character;
                save.playerData[i].numLives = h.Lives;

                if (h is InvasionTrooper)
                {
                    InvasionTrooper trooper = (InvasionTrooper)h;
                    bool swapped = false;

                    // When the plasma rifle is held as the secondary weapon, the weapons are
                    // swapped briefly so the rifle is saved as primary. The second swap restores
                    // the hero's loadout.
                    if (!(trooper.MainWeapon is PlasmaRifle))
                    {
                        trooper.SwitchWeapon();
                        swapped = true;
                    }
                    save.playerData[i].primaryWeapon = DetermineWeaponType(trooper.MainWeapon);
                    save.playerData[i].secondaryWeapon = DetermineWeaponType(trooper.SecondaryWeapon);

                    if (swapped)
                    {
                        trooper.SwitchWeapon();
                    }
                }
            }

            save.gameDifficulty = (int)Parasitus.GameDifficulty;


            // find out the next stage to unlock
            GameStage curStage = game.GameScreen.CurrentStage;
            // don't do anything if it's locked
            if (!curStage.CanUnlock) return;

            GameStage restart = GameConfig.GetStageByName(GameConfig.sNewGameStage);
            // Every unlockable stage before the current one in the chain is unlocked in both this
            // save and the global list. The loop also stops if the chain ends first.
            while (!restart.Name.Equals(curStage.Name, StringComparison.OrdinalIgnoreCase))
            {
                if (restart.CanUnlock)
                {
                    if (!save.stagesUnlocked.Contains(restart.Name))
                    {
                        save.stagesUnlocked.Add(restart.Name);
                    }
                    if (!globalUnlocks.stagesUnlocked.Contains(restart.Name))
                    {
                        globalUnlocks.stagesUnlocked.Add(restart.Name);
                        globalUnlocks.IsDirty = true;
                    }
                }
                restart = GameConfig.GetStageByName(restart.NextStage);
                if(restart == null)
                    break;
            }

            // add the current stage to both save files
            if (!save.stagesUnlocked.Contains(curStage.Name))
            {
                save.stagesUnlocked.Add(curStage.Name);
            }

             if (!globalUnlocks.stagesUnlocked.Contains(curStage.Name))
            {
                globalUnlocks.stagesUnlocked.Add(curStage.Name);
                globalUnlocks.IsDirty = true;
            }

            // request a storage device
            game.RequestStorageDeviceAsync(new StorageReadyCallback(AsyncWriteSaves), true);
        }

        /// <summary>
        /// Weapon codes are 0 for plasma, 1 for rocket, 2 for flak and 3 for anything else.
        /// SwitchPrimaryWeaponTo and SwitchSecondaryWeaponTo take the same codes on load.
        /// </summary>
        private int DetermineWeaponType(Weapon weapon)
        {
            if (weapon is PlasmaRifle)
                return TrooperWeaponID.PLASMARIFLE;
            if (weapon is RocketRifle)
                return TrooperWeaponID.ROCKETRIFLE;
            if (weapon is FlakRifle)
                return TrooperWeaponID.FLAKRIFLE;
            return TrooperWeaponID.GRENADELAUNCHER;
        }

        /// <summary>
        /// Perform the actual save of save game and unlock data
        /// </summary>
        /// <param name="container"></param>
        private void AsyncWriteSaves(StorageContainer container)
        {
            // Only dirty files are written, so one storage request can flush any mix of the three
            // saves.
            if (onePlayerSave.IsDirty)
            {
                onePlayerSave.WriteSave(container);
            }

            if (twoPlayerSave.IsDirty)
            {
                twoPlayerSave.WriteSave(container);
            }

            // also save the globalUnlocks as well
            if (globalUnlocks.IsDirty)
            {
                globalUnlocks.WriteSave(container);
            }
        }

        public void SaveSettings()
        {
            gameSettings.rumbleOn = WimbledonSettings.Input.Rumble;
            gameSettings.vsyncOn = WimbledonSettings.Display.VSync;

            // request a storage device
            game.RequestStorageDeviceAsync(new StorageReadyCallback(gameSettings.WriteSave), true);
        }

        public void CheckSaveUnlocks()
        {
        }

        /// <summary>
        /// Apply the save game data the current in game data
        /// </summary>
        public void ApplySaveGame()
        {
            // find which save we are playing
            ObjectLayer objectLayer = game.GameScreen.ObjectLayer;
            SaveGame save;
            int noPlayers = 0;

            if (game.GameScreen.Is2PlayerGame)
            {
                save = twoPlayerSave;
                noPlayers = 2;
            }
            else
            {
                save = onePlayerSave;
                noPlayers = 1;
            }

            save.numPlayers = noPlayers;
            for (int i = 0; i < noPlayers; i++)
            {
                BasicHero h = (BasicHero)objectLayer.Heroes[i].Character;
                // Loading never gives a hero fewer than 3 lives. A saved 1 becomes 3.
                h.Lives = save.playerData[i].numLives < 3 ? 3 : save.playerData[i].numLives;

                if (h is InvasionTrooper)
                {
                    InvasionTrooper trooper = (InvasionTrooper)h;
                    trooper.SwitchPrimaryWeaponTo(save.playerData[i].primaryWeapon);
                    trooper.SwitchSecondaryWeaponTo(save.playerData[i].secondaryWeapon);
                }
            }
        }

        /// <summary>
        /// Make sure that the unlocked stages in the given save data are
        /// synced with the unlocked stages in the global save data
        /// </summary>
        /// <param name="s"></param>
        private void SyncGlobalUnlockStagesWithSave(SaveGame s)
        {
            // start at the first stage in the linked list
            GameStage curStage = GameConfig.GetStageByName(GameConfig.sNewGameStage);
            // The loop ends when GetStageByName returns null for the last stage's NextStage.
            while (curStage != null)
            {
                // find the next stage
                GameStage next = GameConfig.GetStageByName(curStage.NextStage);
                
                if (!globalUnlocks.stagesUnlocked.Contains(curStage.Name) &&
                    s.stagesUnlocked.Contains(curStage.Name))
                {
                    globalUnlocks.stagesUnlocked.Add(curStage.Name);
                    globalUnlocks.IsDirty = true;
                }

                // go to the next stage
                curStage = next;
            }
        }

        /// <summary>
        /// Clear save game data for all loaded save games
        /// </summary>
        public void ClearSavedData()
        {
            // request a storage device and clear the saved data
            game.RequestStorageDeviceAsync(new StorageReadyCallback(AsyncClearSavedData), true);
        }

        private void AsyncClearSavedData(StorageContainer c)
        {
            onePlayerSave.Delete(c);
            twoPlayerSave.Delete(c);
            // The settings file is not cleared here.
            globalUnlocks.Delete(c);
            Parasitus.CurrentUnlockedCombo = RifleCombos.NoCombo;
        }
    }
}
