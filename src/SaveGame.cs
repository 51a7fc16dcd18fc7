/*
 * Reads and writes one binary save file whose body layout is chosen by a version byte. Every file
 * starts with a 16-bit game id followed by that byte. VERSION_1_0 then holds each player's lives
 * and two weapon ids, the difficulty and a semicolon-joined list of unlocked stages. UNLOCKS_1_0
 * holds only the stage list, and SETTINGS_1_0 holds the rumble and vsync flags. ReadSave falls
 * back to a reset, absent save on I/O errors, and it rewrites the file when the stored version
 * differs from this instance's own version. WriteSave clears IsDirty once the file has been
 * written.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using Wimbledon;
using Wimbledon.Data;

namespace Invasion
{
    public class SaveGameVersion
    {
        /// <summary>
        /// First value of every file; a mismatch on read marks the save as absent.
        /// </summary>
        public const ushort INVASION_ID = 0xE3C4;

        /// <summary>
        /// The version byte after the id picks the file's layout: full game state, stage unlocks
        /// only, or settings only.
        /// </summary>
        public const byte VERSION_1_0 = 0x01;
        public const byte UNLOCKS_1_0 = 0x31;
        public const byte SETTINGS_1_0 = 0x51;
    }

    public class SaveGame
    {
        /// <summary>
        /// Set by a read that passes the id check or by any write; cleared by a failed read or by
        /// Delete.
        /// </summary>
        private bool bSaveExists;
        
        /// <summary>
        /// Get if this save game is dirty and needs to be written out
        /// </summary>
        public bool IsDirty { get; set; }

        public bool Exists
        {
            get { return bSaveExists; }
        }

        /// <summary>
        /// The layout this instance writes; ReadSave accepts any of the three.
        /// </summary>
        private byte saveVersion;

        public int numPlayers;
        public PlayerSaveState[] playerData;
        public int gameDifficulty;

        public List<string> stagesUnlocked;

        /// <summary>
        /// Indicates whether the game vibrates
        /// </summary>
        public bool rumbleOn = true;

        public bool vsyncOn;

        public string sFilename = "";

        public SaveGame(string filename, int noPlayers, byte version)
        {
            bSaveExists = false;
            IsDirty = false;
            numPlayers = noPlayers;
            stagesUnlocked = new List<string>();
            saveVersion = version;
            sFilename = filename;

            // Reset sizes playerData from numPlayers, so the fields above must be set first.
            Reset();
        }

        public void Reset()
        {
            playerData = new PlayerSaveState[numPlayers];
            InitPlayerData();
            stagesUnlocked.Clear();
        }

        private void InitPlayerData()
        {
            for (int i = 0; i < numPlayers; i++)
            {
                // A fresh save gives each player 3 lives; weapons stay at their defaults.
                playerData[i].numLives = 3;
            }
        }

        public void ReadSave(StorageContainer container)
        {
            try
            {
                using Stream stream = container.OpenFile(sFilename, FileMode.Open);
                BinaryReader reader = new BinaryReader(stream);
                // Set before the id check, so a foreign file ends up marked absent; that path
                // returns without Reset and keeps the earlier fields.
                bSaveExists = true;

                UInt16 invasionId = reader.ReadUInt16();
                if (invasionId != SaveGameVersion.INVASION_ID)
                {
                    bSaveExists = false;
                    return;
                }

                byte version = reader.ReadByte();
                // A version byte that matches no case reads no body, and the save still counts as
                // existing.
                switch (version)
                {
                    case SaveGameVersion.VERSION_1_0:
                        readSaveVersion_1_0(reader);
                        break;
                    case SaveGameVersion.UNLOCKS_1_0:
                        readUnlocksVersion_1_0(reader);
                        break;
                    case SaveGameVersion.SETTINGS_1_0 :
                        readSettingsVersion_1_0(reader);
                        break;
                }
                reader.Close();

                // Example: a one-player instance built with VERSION_1_0 that reads a file tagged
                // UNLOCKS_1_0 keeps the stage list it read and at once rewrites the file in the
                // full VERSION_1_0 layout.
                if (version != saveVersion)
                {
                    // if we have a new save file, write it out now
                    WriteSave(container);
                }
            }
            catch (FileNotFoundException)
            {
                // if the file doesn't exist yet , fall back to setting up new save
                Reset();
                // Reset leaves bSaveExists alone, hence this line. EndOfStreamException covers a
                // truncated file; it, FileNotFoundException and FileLoadException all derive from
                // IOException, so the last handler also catches other I/O failures.
                bSaveExists = false;
            }
            catch (EndOfStreamException)
            {
                // if the file doesn't exist yet , fall back to setting up new save
                Reset();
                bSaveExists = false;
            }
            catch (FileLoadException)
            {
                // if the file doesn't exist yet , fall back to setting up new save
                Reset();
                bSaveExists = false;
            }
            catch (IOException)
            {
                // if the file doesn't exist yet , fall back to setting up new save
                Reset();
                bSaveExists = false;
            }
        }

        private void readSaveVersion_1_0(BinaryReader reader)
        {
            // The player count stored in the file replaces the constructor's count, and playerData
            // is reallocated to match.
            numPlayers = reader.ReadUInt16();
            playerData = new PlayerSaveState[numPlayers];
            for (int i = 0; i < numPlayers; i++)
            {
                playerData[i].numLives = reader.ReadUInt16();
                playerData[i].primaryWeapon = reader.ReadUInt16();
                playerData[i].secondaryWeapon = reader.ReadUInt16();
            }

            // Written as UInt16 and read as Int16; values from 0 to 32767 come back unchanged.
            gameDifficulty = reader.ReadInt16();

            stagesUnlocked.Clear();
            string unlockList = reader.ReadString();
            // The list is written with a trailing separator, so "a;b;" splits into "a", "b" and an
            // empty token, which the check below drops. ReadString reads the length-prefixed form
            // that BinaryWriter.Write(string) produces.
            string[] tokens = unlockList.Split(';');
            for (int i = 0; i < tokens.Length; i++)
            {
                if (tokens[i] != "" && tokens[i] != null)
                {
                    stagesUnlocked.Add(tokens[i]);
                }
            }
        }

        public void readUnlocksVersion_1_0(BinaryReader reader)
        {
            stagesUnlocked.Clear();
            string unlockList = reader.ReadString();
            string[] tokens = unlockList.Split(';');
            for (int i = 0; i < tokens.Length; i++)
            {
                if (tokens[i] != "" && tokens[i] != null)
                {
                    stagesUnlocked.Add(tokens[i]);
                }
            }
        }

        private void readSettingsVersion_1_0(BinaryReader reader)
        {
            rumbleOn = reader.ReadBoolean();
            vsyncOn = reader.ReadBoolean();

            // Loading settings applies them to the engine straight away.
            WimbledonSettings.Input.Rumble = rumbleOn;
            WimbledonSettings.Display.VSync = vsyncOn;
        }

        public void WriteSave(StorageContainer container)
        {
            try
            {
                using Stream stream = container.OpenFile(sFilename, FileMode.OpenOrCreate, FileAccess.Write);
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(SaveGameVersion.INVASION_ID);
                // Writes this instance's own version, whatever version was last read.
                writer.Write(saveVersion);
                switch (saveVersion)
                {
                    case SaveGameVersion.VERSION_1_0:
                        writeSaveVersion_1_0(writer);
                        break;
                    case SaveGameVersion.UNLOCKS_1_0:
                        writeUnlocksVersion_1_0(writer);
                        break;
                    case SaveGameVersion.SETTINGS_1_0:
                        writeSettingsVersion_1_0(writer);
                        break;
                }

                writer.Close();
                // Reached only when every write succeeds; any exception is dropped by the empty
                // handler and leaves IsDirty as it was.
                IsDirty = false;
            }
            catch (Exception)
            {
            }
        }

        private void writeSaveVersion_1_0(BinaryWriter writer)
        {
            // Counts and weapon ids are narrowed to UInt16, the width that ReadUInt16 expects.
            writer.Write((UInt16)numPlayers);

            for (int i = 0; i < numPlayers; i++)
            {
                writer.Write((UInt16)playerData[i].numLives);
                writer.Write((UInt16)playerData[i].primaryWeapon);
                writer.Write((UInt16)playerData[i].secondaryWeapon);
            }

            writer.Write((UInt16)gameDifficulty);
            string unlockList = "";
            for (int i = 0; i < stagesUnlocked.Count; i++)
            {
                unlockList += stagesUnlocked[i] + ";";
            }
            writer.Write(unlockList);
            bSaveExists = true;
        }

        private void writeUnlocksVersion_1_0(BinaryWriter writer)
        {
            string unlockList = "";
            for (int i = 0; i < stagesUnlocked.Count; i++)
            {
                unlockList += stagesUnlocked[i] + ";";
            }
            writer.Write(unlockList);
            bSaveExists = true;
        }

        private void writeSettingsVersion_1_0(BinaryWriter writer)
        {
            writer.Write(rumbleOn);
            writer.Write(vsyncOn);
            bSaveExists = true;
        }

        public void Delete(StorageContainer container)
        {
            if (bSaveExists)
            {
                // The file is deleted only if a save was read or written; the in-memory data is
                // reset either way.
                container.DeleteFile(sFilename);
            }
            Reset();
            bSaveExists = false;
        }
    }
}
