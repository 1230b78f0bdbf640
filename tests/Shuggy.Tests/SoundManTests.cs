using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Xunit;

namespace Shuggy.Tests
{
    // Needs music/*.xnb and sound/*.xnb (short placeholders) beside the test assembly and a sound
    // device: the null device that the test run sets up.
    public class SoundManTests
    {
        [Fact]
        public void LevelMusicAndLoopsStartAndStopAsTheGameCallsThem()
        {
            SoundMan soundman = new SoundMan();
            soundman.PlayMusic("title_screen_loop");
            SoundEffect title = soundman.Music;
            SoundEffect music = null, ambience = null, rat = null, cogs = null;

            // A level starts on another thread, as SceneManager's scene init: Level ctor, Init,
            // PlayBackground, objects.
            Task.Run(() =>
            {
                soundman.KillSounds();
                soundman.ClearEarPos();
                soundman.PlayMusic("Shuggy_Outdoors");
                music = soundman.Music;
                soundman.PlayMusic("Shuggy_Outdoors");
                ambience = soundman.PlaySound("DungeonBG");
                rat = soundman.PlaySound("Rat");
                soundman.SetDistance(rat, null);
                cogs = soundman.PlaySound("CogsBig");
                cogs.Pause();
            }).Wait();

            Assert.False(title.Playing);
            Assert.Same(music, soundman.Music);
            Assert.True(music.Playing);

            // Loops outlast their sound data, frame after frame.
            soundman.SetEarPos(0, new Vector2(3, 4));
            soundman.SetDistance(rat, new Vector2(5, 4));
            soundman.SetDistance(null, Vector2.Zero);
            for (int frame = 0; frame < 30; frame++)
            {
                soundman.Update();
                Thread.Sleep(16);
            }
            Assert.True(ambience.Playing);
            Assert.True(rat.Playing);
            Assert.False(cogs.Playing);

            // The pause menu holds the loops; closing it lets go only what its owner runs.
            soundman.Pause = true;
            soundman.Update();
            Assert.False(ambience.Playing);
            soundman.Pause = false;
            Assert.True(ambience.Playing);
            Assert.False(cogs.Playing);
            soundman.Pause = true;
            cogs.Resume();
            Assert.False(cogs.Playing);
            soundman.Pause = false;
            Assert.True(cogs.Playing);

            // A moving platform's sound ends with its handle.
            SoundEffect platform = soundman.PlaySound("StonePlatformMove");
            Assert.True(platform.Playing);
            platform.Stop(true);
            platform.Resume();
            Assert.False(platform.Playing);

            // Leaving the level kills every effect; the music plays on.
            soundman.KillSounds();
            Assert.False(ambience.Playing);
            Assert.False(rat.Playing);
            cogs.Resume();
            Assert.False(cogs.Playing);
            Assert.True(music.Playing);
        }
    }
}
