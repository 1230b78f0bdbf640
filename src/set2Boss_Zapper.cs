/*
 * Watches the four level switches. When three are on but the one at index unused is off, it zaps a
 * random standing painting every 11 updates for the ghost to notice. When that condition breaks,
 * it calls the ghost's StopZap. On a kill reported by CheckHit, it picks a new unused switch and
 * marks the ghost's finished row of paintings dead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Shuggy
{
    /// <summary>
    /// An object that checks if switches are active.  If too many are active the Ghost Boss starts zapping a painting.
    /// </summary>
    class Set2Boss_Zapper : GameObject
    {
        /// <summary>
        /// Object ids of the twelve paintings, four per ghost row.
        /// </summary>
        public static int[] FRAMES = new int[] { 6, 7, 8, 9, 10, 11, 12, 13, 4, 3, 2, 5 };
        /// <summary>
        /// Object ids of the level switches watched here.
        /// </summary>
        static int[] SWITCHES = new int[] { 14, 15, 16, 17 };
        Switcher[] switchers;
        Set2Boss_Ghost ghost;
        int zapcount;
        int unused;

        public Set2Boss_Zapper(Set2Boss_Ghost ghost,LevelData levdata) : base(levdata)
        {
            switchers = new Switcher[SWITCHES.Length];
            for (int i = 0; i < SWITCHES.Length; i++)
            {
                switchers[i] = new Switcher(levdata);
            }
            this.ghost = ghost;

            // Index of the switch that must stay off; it is rerolled after each kill.
            unused = Global.rnd.Next(SWITCHES.Length);
        }

        public override void Init(Map map, GameObjects objects)
        {
            for (int i = 0; i < SWITCHES.Length; i++)
            {
                int switchp = objects.idmap[SWITCHES[i]];
                Switch sw = objects.all[switchp] as Switch;
                // Each switch drives its own Switcher, which is then added to the object list.
                sw.SetActivated(switchers[i]);
                objects.all.Add(switchers[i]);
            }
            base.Init(map, objects);
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            if (Active())
            {
                // Post-decrement with a reset to 10 gives one zap every 11 updates. Resetting to 0
                // when inactive makes the next activation zap at once.
                if (zapcount-- == 0)
                {
                    int painting;
                    GameObject p;
                    Set2Boss_Painting pic;
                    do
                    {

                        // Rerolls until it finds a painting that is neither falling nor dead.
                        painting = Global.rnd.Next(FRAMES.Length);
                        p = objects.GetObj(FRAMES[painting]);
                        pic = p as Set2Boss_Painting;

                    } while (pic.Falling || pic.Dead);
                    pic.Zap = true;
                    zapcount = 10;
                }
            }
            else
            {
                ghost.StopZap(objects);
                zapcount = 0;
            }

            if (ghost.CheckHit()) //ghost hit! fade out the row of paintings
            {
                int newswitch=unused;

                // Ensures the new index differs from the old one.
                while (unused == newswitch)
                {
                    unused = Global.rnd.Next(SWITCHES.Length);
                }


                for (int i = 0; i < 4; i++)
                {
                    // Row was already advanced by the kill, so Row-1 is the row just cleared;
                    // after the first kill, for example, this marks ids 6 to 9.
                    int paint = FRAMES[(ghost.Row-1) * 4 + i];
                    Set2Boss_Painting pic = objects.all[objects.idmap[paint]] as Set2Boss_Painting;
                    pic.Dead = true;
                }
            }

            return base.Update(map, objects);
        }

        public bool Active()
        {
            int activesw = 0;

            if (ghost.IsDead())
                return false;

            for (int i = 0; i < SWITCHES.Length; i++)
            {
                if (switchers[i].Active)
                    activesw++;
            }

            // Needs at least three switches on and the one at index unused off, which means
            // exactly the other three.
            if (activesw < 3)
                return false;

            return !switchers[unused].Active;
        }

        /// <summary>
        /// Draws nothing.
        /// </summary>
        public override void Draw(RenderOpts render, Map map)
        {
        }

        class Switcher : Activated 
        {
            public Switcher(LevelData levdata) : base(levdata)
            {
            }

            public bool Active
            {
                get { return active; }
            }
        }

    }
}
