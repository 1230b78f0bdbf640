/*
 * Holds one player's progress: best quest and co-op times, finished levels, seen tutorials, open
 * areas, volumes, match records and key bindings. It writes all of this to a versioned binary file
 * and reads it back. Most setters, Load and Save take one Mutex, so changes and file access from
 * different threads don't interleave. Getters read without it. WaitOne and Release let a caller
 * hold the same lock across several calls. Because a Mutex can be re-entered by the thread that
 * owns it, Load can call the volume setters while already holding the lock.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

using SpriteSheetRuntime;
#endregion

namespace Shuggy
{
    class SaveGame
    {
        public class MatchInfo
        {
            public int wins;
            public int losses;
            public int draws;
        }
        
        /// <summary>
        /// Each value indexes tutorialboxes, and that array is saved in index order. Reordering
        /// members would therefore change which saved flag each tutorial reads. Count must stay at
        /// or below MAX_TUTORIALS.
        /// </summary>
        public enum Tutorial
        {
            Initial,
            Challenge,
            Zombie,
            Shmoo,
            Teleport,
            TimeSlip,
            Rotate,
            Multiple,
            FloatJump,
            PushBlocks,
            MegaJump,
            MagicRope,
            Scaling,
            PickUp,
            ChallengeOpen,
            ChallengeDenied,
            MemoryUnitRemoved,
            CoOpInitial,
            HeadToHead,
            OverwriteSaveGame,
            ProfileMemoryUnitRemoved,
            Count
        }

        public enum LoadError
        {
            None,
            /// <summary>
            /// OK is another name for None, so both compare equal.
            /// </summary>
            OK = None,
            Failed,
            Corrupted,
            NotConnected,
            FileExists
        }
        
        /// <summary>
        /// This is written at the head of every save. ReadSave refuses files with a higher number
        /// and skips the sections that older numbers lack.
        /// </summary>
        private const uint SaveVersion = 7;
        /// <summary>
        /// Every best time starts here, so any finished run under 30 minutes replaces it. Times
        /// still at this value count as never beaten.
        /// </summary>
        public static TimeSpan defaulttime = new TimeSpan(0, 30, 0);
        public const int MAX_QUEST_LEVELS = 1024;
        public const int MAX_COOP_LEVELS = 60;
        public const int MAX_TUTORIALS = 256;
        /// <summary>
        /// These are only kept and carried through load and save unchanged.
        /// </summary>
        int spare0, spare1;
        Mutex mutex;

        long[] maintimes = new long[MAX_QUEST_LEVELS];
        long[] cooptimes = new long[MAX_COOP_LEVELS];
        bool[] playedlevs = new bool[MAX_QUEST_LEVELS];
        bool[] playedcoop = new bool[MAX_COOP_LEVELS];
        bool[] tutorialboxes = new bool[MAX_TUTORIALS];
        bool[] areaopen = new bool[5];
        /// <summary>
        /// This starts at 12 and is zeroed by UnlockAll.
        /// </summary>
        int doorpromptcount = 12;
        MatchInfo ranked = new MatchInfo();
        MatchInfo player = new MatchInfo();

        #region Settings
        byte musicvol = 128;
        byte soundvol = 128;

        /// <summary>
        /// This must be paired with Release on the same thread, since a Mutex may only be released
        /// by its owner.
        /// </summary>
        public void WaitOne() {
            mutex.WaitOne();
        }
        public void Release() {
            mutex.ReleaseMutex();
        }
        public byte MusicVol {
            get {
                return musicvol; 
            }
            set {
                // The new volume is pushed to the sound manager at once, under the lock, so
                // loading a save also applies it.
                mutex.WaitOne();
                musicvol = value; Global.soundman.SetMusicVolume(musicvol);
                mutex.ReleaseMutex();
            }
        }
        public byte SoundVol {
            get { 
                return soundvol; 
            }
            set {
                mutex.WaitOne();
                soundvol = value; Global.soundman.SetSoundVolume(soundvol);
                mutex.ReleaseMutex();
            }
        }
        #endregion


        public SaveGame()
        {           
            for (int a = 0; a < MAX_QUEST_LEVELS; a++)
                maintimes[a] = defaulttime.Ticks;
            for (int a = 0; a < MAX_COOP_LEVELS; a++)
                cooptimes[a] = defaulttime.Ticks;

            mutex = new Mutex();
        }

        /// <summary>
        /// The quest index must be below 1024 and the co-op index below 60, or the array access
        /// throws.
        /// </summary>
        public bool LevelDone(bool quest, int level) {
            if (quest)
                return playedlevs[level];
            return playedcoop[level];
        }

        /// <summary>
        /// This reads only this save's co-op flag.
        /// </summary>
        public bool LevelDoneCoop(SaveGame othersave, int level)
        {
            return playedcoop[level];
        }

        public TimeSpan LevelTime(bool quest, int level)
        {
            if (quest)
                return new TimeSpan(maintimes[level]);
            return new TimeSpan(cooptimes[level]);
        }

        /// <summary>
        /// time is in ticks, and only a smaller value replaces the stored best. With the 30-minute
        /// default, a 2-minute finish is kept, and a later 3-minute one leaves 2 minutes. The
        /// played flag is set either way.
        /// </summary>
        public void MarkLevelDone(bool quest, int level, long time)
        {
            mutex.WaitOne();
            if (quest)
            {
                if (maintimes[level] > time)
                    maintimes[level] = time;
                playedlevs[level] = true;
            }
            else
            {
                if (cooptimes[level] > time)
                    cooptimes[level] = time;
                playedcoop[level] = true;
            }
            mutex.ReleaseMutex();
        }

        public bool AreaOpen(int area)
        {
            return areaopen[area];
        }

        public void MarkAreaOpen(int area)
        {
            mutex.WaitOne();
            areaopen[area] = true;
            mutex.ReleaseMutex();
        }
        
        public bool TutDone(Tutorial tut)
        {
            return (tutorialboxes[(int)tut]);
        }

        public void MarkTutDone(Tutorial tut)
        {
            mutex.WaitOne();
            tutorialboxes[(int)tut] = true;
            mutex.ReleaseMutex();
        }

        public int NumComplete()
        {
            int cnt = 0;

            for (int a = 0; a < MAX_QUEST_LEVELS; a++)
                if (playedlevs[a]) cnt++;

            return cnt;
        }

        /// <summary>
        /// This counts the co-op flags of this save only.
        /// </summary>
        public int NumComplete(SaveGame othersave) {
            int cnt = 0;

            for (int a = 0; a < MAX_COOP_LEVELS; a++)
                if (playedcoop[a]) cnt++;

            return cnt;
        }

        /// <summary>
        /// The sum covers only the levels in the mode's level list, and unbeaten ones still add
        /// their 30-minute default. Three listed levels, two done in 1 minute each, give 62
        /// minutes.
        /// </summary>
        public TimeSpan TotalTime(bool quest)
        {
            List<int> levelList;
            long tt = 0;
            
            if (quest)
                levelList = Level_QuestMap.LevelList;
            else
                levelList = Level_CoOpMap.LevelList;

            for (int a = 0; a < levelList.Count; a++)
            {
                if (quest) 
                    tt += maintimes[levelList[a]];
                else
                    tt += cooptimes[levelList[a]];
            }

            return new TimeSpan(tt);
        }

        public void UnlockAll()
        {
            mutex.WaitOne();
            // Only listed levels are marked done. Their times stay at the default.
            List<int> levelList = Level_QuestMap.LevelList;
            for (int a = 0; a < levelList.Count; a++)
                playedlevs[levelList[a]] = true;
            levelList = Level_CoOpMap.LevelList;
            for (int a = 0; a < levelList.Count; a++)
                playedcoop[levelList[a]] = true;
            for (int a = 0; a < MAX_TUTORIALS; a++)
                tutorialboxes[a] = true;
            for (int a = 0; a < 5; a++)
                areaopen[a] = true;
            doorpromptcount = 0;
            mutex.ReleaseMutex();
        }

        /// <summary>
        /// This returns the live object, so changes to its counts go straight into the saved data.
        /// </summary>
        public MatchInfo GetMatchInfo(bool ranked)
        {
            if (ranked)
                return this.ranked;
            return player;
        }

        public void UnlockedFullGame()
        {
            // Quest level 74 being done earns MasterOfTime.
            if (LevelDone(true, 74))
                Achievements.Award(Achievements.AchievementsType.MasterOfTime, 1);

            for (int a = 0; a < MAX_QUEST_LEVELS; a++)
            {
                // Only levels whose time beat the 30-minute default are sent.
                if (maintimes[a] < defaulttime.Ticks)
                    UpdateLeaderboard(0, true, a);
            }
        }

        public void UpdateLeaderboard(int player, bool quest, int level)
        {
            int start, num;
            // In trial mode nothing is sent.
            if (Global.Trial)
                return;
            TimeSpan t = TotalTime(quest);
            // The last argument adds the level to a per-mode base. Quest level 3 sends 60 + 3 =
            // 63, and co-op level 3 sends 5 + 3 = 8. The player index is sent one higher.
            if (quest)
            {
                start = 0;
                num = MAX_COOP_LEVELS;
            }
            else
            {
                start = 2;
                num = 5;
            }
            LeaderboardService.SendMyScore(player + 1, t, start, LevelTime(quest, level), num + level);
        }

        public LoadError Load(StorageContainer container, string filename)
        {
            LoadError error = LoadError.None;

            // A missing file returns Failed before the lock is taken.
            if (!container.FileExists(filename))
                return LoadError.Failed;

            mutex.WaitOne();

            Stream stream = null;
            BinaryReader reader = null;

            try
            {
                // Open the file.
                stream = container.OpenFile(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                reader = new BinaryReader(stream);

                // ReadSave returns false only for a newer version. Any exception during reading,
                // such as a file that ends early, is reported as Corrupted. Fields are written as
                // they are read, so a failed read leaves the ones already read changed.
                if (!this.ReadSave(reader))
                    error = LoadError.Failed;
            }
            catch (Exception)
            {
                error = LoadError.Corrupted;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                if (stream != null)
                    stream.Close();
            }
            
            // The lock is released after the finally block, so it is released whether reading
            // succeeded or threw.
            mutex.ReleaseMutex();
            return error;
        }

        /// <summary>
        /// A write error is thrown on to the caller, as the file may be missing or cut short.
        /// FileMode.Create truncates an existing file first.
        /// </summary>
        public void Save(StorageContainer container, string filename) {
            mutex.WaitOne();
            Stream stream = null;
            BinaryWriter writer = null;

            try
            {
                // Open the file.
                stream = container.OpenFile(filename, FileMode.Create, FileAccess.Write, FileShare.Write);
                writer = new BinaryWriter(stream);

                this.WriteSave(writer);
            }
            finally
            {
                if (writer != null)
                    writer.Close();
                if (stream != null)
                    stream.Close();
                // The lock is released here in the finally block, so a failed write still frees it
                // before the exception reaches the caller.
                mutex.ReleaseMutex();
            }
        }

        private bool ReadSave(BinaryReader reader)
        {
            // Layout: a uint version, then 1024 quest entries as bool plus Int64 ticks, then 60
            // co-op entries in the same form. Next come 256 tutorial bools and 5 area bools, then
            // music and sound volume bytes. After those are three Int32s (door prompt count and
            // two spares), six Int32 match counts, and 3 sets of 6 Int32 key codes. Each section
            // is read only from the version that added it.
            uint version = reader.ReadUInt32();

            if (version > SaveVersion)
                return false;

            for (int a = 0; a < MAX_QUEST_LEVELS; a++) {
                playedlevs[a] = reader.ReadBoolean();
                // Files at version 3 or lower carry no times, so the 30-minute defaults stay.
                if (version > 3)
                    maintimes[a] = reader.ReadInt64();
            }

            if (version > 1)
            {
                for (int a = 0; a < MAX_COOP_LEVELS; a++)
                {
                    playedcoop[a] = reader.ReadBoolean();
                    if (version > 3)
                        cooptimes[a] = reader.ReadInt64();
                }
            }
            
            if (version > 0)
            {
                for (int a = 0; a < MAX_TUTORIALS; a++)
                    tutorialboxes[a] = reader.ReadBoolean();
            }

            if (version > 2)
            {
                for (int a = 0; a < 5; a++)
                    areaopen[a] = reader.ReadBoolean();
            }

            if (version > 3)
            {
                // This goes through the properties so the sound manager picks up the loaded
                // volumes. The properties re-enter the lock Load already holds.
                this.MusicVol = reader.ReadByte();
                this.SoundVol = reader.ReadByte();
            }

            if (version > 4)
            {
                this.doorpromptcount = reader.ReadInt32();
                this.spare0 = reader.ReadInt32();
                this.spare1 = reader.ReadInt32();
            }

            if (version > 5)
            {
                this.ranked.wins = reader.ReadInt32();
                this.ranked.losses = reader.ReadInt32();
                this.ranked.draws = reader.ReadInt32();
                this.player.wins = reader.ReadInt32();
                this.player.losses = reader.ReadInt32();
                this.player.draws = reader.ReadInt32();
            }

            if (version > 6)
            {
                for (int a = 0; a < 3; a++)
                {
                    // Three binding sets are restored, each in Left, Right, Up, Down, Jump,
                    // ActionPrimary order. WriteSave must keep that same order.
                    Input.SetMappedKey(Input.GameKey.Left, a, (Keys)reader.ReadInt32());
                    Input.SetMappedKey(Input.GameKey.Right, a, (Keys)reader.ReadInt32());
                    Input.SetMappedKey(Input.GameKey.Up, a, (Keys)reader.ReadInt32());
                    Input.SetMappedKey(Input.GameKey.Down, a, (Keys)reader.ReadInt32());
                    Input.SetMappedKey(Input.GameKey.Jump, a, (Keys)reader.ReadInt32());
                    Input.SetMappedKey(Input.GameKey.ActionPrimary, a, (Keys)reader.ReadInt32());
                }
            }
            return true;
        }

        private void WriteSave(BinaryWriter writer)
        {
            // This always writes the full current layout, in the order ReadSave expects for
            // SaveVersion.
            writer.Write(SaveGame.SaveVersion);
            
            for (int a = 0; a < MAX_QUEST_LEVELS; a++)
            {
                writer.Write(playedlevs[a]);
                writer.Write(maintimes[a]);
            }

            for (int a = 0; a < MAX_COOP_LEVELS; a++)
            {
                writer.Write(playedcoop[a]);
                writer.Write(cooptimes[a]);
            }

            for (int a = 0; a < MAX_TUTORIALS; a++)
                writer.Write(tutorialboxes[a]);

            for (int a = 0; a < 5; a++)
                writer.Write(areaopen[a]);

            writer.Write(musicvol);
            writer.Write(soundvol);

            writer.Write(doorpromptcount);
            writer.Write(spare0);
            writer.Write(spare1);

            writer.Write(ranked.wins);
            writer.Write(ranked.losses);
            writer.Write(ranked.draws);
            writer.Write(player.wins);
            writer.Write(player.losses);
            writer.Write(player.draws);

            for (int a = 0; a < 3; a++)
            {
                writer.Write((int)Input.GetMappedKey(Input.GameKey.Left, a));
                writer.Write((int)Input.GetMappedKey(Input.GameKey.Right, a));
                writer.Write((int)Input.GetMappedKey(Input.GameKey.Up, a));
                writer.Write((int)Input.GetMappedKey(Input.GameKey.Down, a));
                writer.Write((int)Input.GetMappedKey(Input.GameKey.Jump, a));
                writer.Write((int)Input.GetMappedKey(Input.GameKey.ActionPrimary, a));
            }
        }
    }
}
