using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using XnaSoundEffect = Microsoft.Xna.Framework.Audio.SoundEffect;

namespace Shuggy
{
    /// <summary>
    /// A sound started by SoundMan, for its owner to pause, resume or stop. Once stopped, killed
    /// or finished it stays stopped and the calls do nothing.
    /// </summary>
    class SoundEffect
    {
        const float FADE_STEP = 0.1f;

        readonly SoundMan man;
        internal SoundEffectInstance instance;
        // Paused by its owner, so SoundMan's un-pause leaves it paused.
        internal bool held;
        internal bool positional;
        // Null while the owner has no position yet: not heard.
        internal Vector2? pos;
        // Volume factor; after Stop(false) it falls each update until the sound stops.
        internal float fade = 1.0f;
        internal bool release;

        internal SoundEffect(SoundMan man, SoundEffectInstance instance)
        {
            this.man = man;
            this.instance = instance;
        }

        /// <summary>
        /// True while the sound runs: not paused, stopped or finished.
        /// </summary>
        public bool Playing
        {
            get { lock (man.sync) { return instance != null && instance.State == SoundState.Playing; } }
        }

        /// <summary>
        /// Stops at once, or with false fades out over a few frames.
        /// </summary>
        public void Stop(bool immediate)
        {
            lock (man.sync)
            {
                if (instance == null)
                    return;
                if (immediate)
                    instance.Stop();
                else
                    release = true;
            }
        }

        public void Pause()
        {
            lock (man.sync)
            {
                held = true;
                if (instance != null)
                    instance.Pause();
            }
        }

        public void Resume()
        {
            lock (man.sync)
            {
                held = false;
                Wake();
            }
        }

        // Carries on after a pause unless the owner or SoundMan still holds it. The state test
        // matters: MonoGame starts a stopped instance again on Resume.
        internal void Wake()
        {
            if (instance != null && !held && !man.paused && instance.State == SoundState.Paused)
                instance.Resume();
        }

        // Returns false once the sound has ended; then it is let go.
        internal bool Update()
        {
            if (release && (fade -= FADE_STEP) <= 0)
                instance.Stop();
            if (instance.State != SoundState.Stopped)
                return true;
            Drop();
            return false;
        }

        internal void Drop()
        {
            instance.Dispose();
            instance = null;
        }
    }

    /// <summary>
    /// Plays the music (one looping track) and the sound effects, loaded by name from music/ and
    /// sound/ beside the exe. Scenes are set up on another thread, so every call takes the lock.
    /// </summary>
    class SoundMan
    {
        // A positional sound is at full volume up to NEAR tiles from the nearest ear and silent
        // from FAR on; it is fully to one side PAN_RANGE tiles across.
        const float NEAR = 4.0f;
        const float FAR = 20.0f;
        const float PAN_RANGE = 12.0f;

        // The effects that repeat until they are stopped or killed.
        static readonly string[] LOOPS =
        {
            "DungeonBG", "ClocktowerAmbience", "GalleryAmb", "GraveyardBG", "BoilerRoomBG", "Upstream",
            "LavaBG", "Rat", "wasp", "mozzy", "Spider", "ZombieMoan", "RobotChicklings", "CogsBig",
            "RopePulled", "StonePlatformMove"
        };

        internal readonly object sync = new object();
        internal bool paused;
        // No root directory, as Game1's: assets are read from the exe folder.
        ContentManager content = new ContentManager(new GameServiceContainer());
        List<SoundEffect> sounds = new List<SoundEffect>();
        // Listener position of players 0 and 1; null when not set.
        Vector2?[] ears = new Vector2?[2];
        SoundEffect music;
        string musicname;
        // The save's default of 128 until it sets its own.
        float musicvol = 128 / 255.0f;
        float soundvol = 128 / 255.0f;

        /// <summary>
        /// The current music track, or null before the first PlayMusic.
        /// </summary>
        public SoundEffect Music
        {
            get { lock (sync) { return music; } }
        }

        public bool Pause
        {
            set
            {
                lock (sync)
                {
                    paused = value;
                    foreach (SoundEffect s in sounds)
                    {
                        if (value)
                            s.instance.Pause();
                        else
                            s.Wake();
                    }
                }
            }
        }

        /// <summary>
        /// Switches to the named looping track; the one already playing carries on.
        /// </summary>
        public void PlayMusic(string name)
        {
            lock (sync)
            {
                if (name == musicname)
                    return;
                if (music != null)
                    music.Drop();
                music = Create("music/" + name, true);
                musicname = name;
                music.instance.Volume = musicvol;
                music.instance.Play();
            }
        }

        public SoundEffect PlaySound(string name)
        {
            return Play(name, false, null);
        }

        /// <summary>
        /// Plays a sound heard from pos (tile units) by the nearest ear.
        /// </summary>
        public SoundEffect PlaySound(string name, Vector2 pos)
        {
            return Play(name, true, pos);
        }

        /// <summary>
        /// Moves a positional sound; null silences it until a position comes.
        /// </summary>
        public void SetDistance(SoundEffect effect, Vector2? pos)
        {
            if (effect == null)
                return;
            lock (sync)
            {
                effect.positional = true;
                effect.pos = pos;
                if (effect.instance != null)
                    Apply(effect);
            }
        }

        public void SetEarPos(int player, Vector2 pos)
        {
            lock (sync)
            {
                ears[player] = pos;
            }
        }

        public void ClearEarPos()
        {
            lock (sync)
            {
                ears[0] = ears[1] = null;
            }
        }

        /// <summary>
        /// Stops every effect, loops too; the music plays on.
        /// </summary>
        public void KillSounds()
        {
            lock (sync)
            {
                foreach (SoundEffect s in sounds)
                    s.Drop();
                sounds.Clear();
            }
        }

        public void SetMusicVolume(byte vol)
        {
            lock (sync)
            {
                musicvol = vol / 255.0f;
                if (music != null)
                    music.instance.Volume = musicvol;
            }
        }

        public void SetSoundVolume(byte vol)
        {
            lock (sync)
            {
                soundvol = vol / 255.0f;
                foreach (SoundEffect s in sounds)
                    Apply(s);
            }
        }

        /// <summary>
        /// Once a frame: lets ended sounds go, fades, and follows the ears.
        /// </summary>
        public void Update()
        {
            lock (sync)
            {
                // Hands MonoGame's voices of ended sounds back; Game.Tick does it too, tests don't.
                FrameworkDispatcher.Update();
                for (int i = sounds.Count - 1; i >= 0; i--)
                {
                    if (sounds[i].Update())
                        Apply(sounds[i]);
                    else
                        sounds.RemoveAt(i);
                }
            }
        }

        SoundEffect Play(string name, bool positional, Vector2? pos)
        {
            lock (sync)
            {
                SoundEffect s = Create("sound/" + name, Array.IndexOf(LOOPS, name) >= 0);
                s.positional = positional;
                s.pos = pos;
                Apply(s);
                s.instance.Play();
                sounds.Add(s);
                return s;
            }
        }

        SoundEffect Create(string asset, bool loop)
        {
            SoundEffectInstance instance = content.Load<XnaSoundEffect>(asset).CreateInstance();
            instance.IsLooped = loop;
            return new SoundEffect(this, instance);
        }

        void Apply(SoundEffect s)
        {
            float pan = 0;
            float vol = soundvol * Math.Max(s.fade, 0);
            if (s.positional)
                vol *= Hear(s.pos, ref pan);
            // Only on a change: each setting is a call into the sound device.
            if (s.instance.Volume != vol)
                s.instance.Volume = vol;
            if (s.instance.Pan != pan)
                s.instance.Pan = pan;
        }

        // Loudness 0-1 at the nearest ear, and the pan seen from it; with no ear set, full.
        float Hear(Vector2? pos, ref float pan)
        {
            if (pos == null)
                return 0;
            float best = -1;
            foreach (Vector2? ear in ears)
            {
                if (ear == null)
                    continue;
                Vector2 d = pos.Value - ear.Value;
                float v = MathHelper.Clamp((FAR - d.Length()) / (FAR - NEAR), 0, 1);
                if (v > best)
                {
                    best = v;
                    pan = MathHelper.Clamp(d.X / PAN_RANGE, -1, 1);
                }
            }
            return best < 0 ? 1 : best;
        }
    }
}
