using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Shuggy
{
    /// <summary>
    /// The boiler room boss: a furnace 4 wide and 5 high standing over the start of the sparks.
    /// Every Valve the player turns raises its pressure (the dial's hand, the furnace glow, the
    /// smoke from its top) and heats its spark; when all the valves are turned the hand reaches
    /// the end of the dial and the boiler bursts, putting out the sparks. Complete once the
    /// burst has died down.
    /// </summary>
    class Set4Boss_Boiler : GameObject
    {
        const float PRESSURE_SPEED = 0.005f;
        const int BURST_TIME = 120;
        const int BURST_FRAME = 12;

        enum State
        {
            Heating,
            Bursting,
            Dead
        }

        State state;
        Set4Boss_Spark spark;
        List<Valve> valves = new List<Valve>();
        int turned;
        float pressure;
        int burstcount = BURST_TIME;
        int ticks;
        Explosion explosion = new Explosion();
        SmokePlume smoke;

        public override bool Popable { get { return false; } }

        public Set4Boss_Boiler(Set4Boss_Spark spark, LevelData levdata) : base(levdata)
        {
            ab |= Flags.BackGround;
            this.spark = spark;
            texstrip = GfxSet4.Boss.furnace;
            NormalSize = new Vector2(4, 5);
            // The spark starts at the furnace's lower right corner.
            pos = spark.Pos + new Vector2(-3, -4);
            smoke = new SmokePlume(TopCentre);
        }

        public override void Init(Map map, GameObjects objects)
        {
            foreach (GameObject obj in objects.all)
            {
                if (obj is Valve)
                    valves.Add(obj as Valve);
            }
            base.Init(map, objects);
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            ticks++;
            int count = 0;
            foreach (Valve valve in valves)
            {
                if (valve.Turned)
                    count++;
            }
            if (count > turned)
            {
                turned = count;
                map.ShakeIt(20, 0.3f);
                smoke.Increase();
            }

            // The hand creeps up to the share of valves turned.
            float target = valves.Count == 0 ? 1 : (float)turned / valves.Count;
            pressure = Math.Min(target, pressure + PRESSURE_SPEED);
            spark.Heat = pressure;

            if (state == State.Heating)
            {
                frame = (int)(pressure * (BURST_FRAME - 1));
                if (pressure >= 1)
                {
                    state = State.Bursting;
                    frame = BURST_FRAME;
                    Global.soundman.PlaySound("BombExplode");
                    map.ShakeIt(60, 1f);
                    explosion.Start(Centre);
                    smoke.Increase();
                    foreach (GameObject obj in objects.all)
                    {
                        if (obj is Set4Boss_Spark)
                            obj.Die = true;
                    }
                }
            }
            else if (state == State.Bursting && --burstcount == 0)
            {
                state = State.Dead;
            }

            explosion.Update(map);
            smoke.Update(map);
            return base.Update(map, objects);
        }

        public bool Complete()
        {
            return state == State.Dead;
        }

        public override void Draw(RenderOpts render, Map map)
        {
            DrawOverBox(render, map, Color.White);
            if (state != State.Heating)
                return;

            // Flames in the fire door, growing with the pressure.
            ShugTex tex = GfxSet4.Boss.fire[(ticks / 4) % 4];
            Map.RenderArgs args = new Map.RenderArgs(render.masked, tex, pos + new Vector2(2, 4), tex.Centre);
            args.scale = new Vector2(1 + pressure);
            map.DrawOnMap(ref args);

            // The dial's hand sweeps 270 degrees from empty to bursting.
            Vector2 dialpos = pos + new Vector2(2, 1.25f);
            tex = GfxSet4.Boss.furnace_dial[0];
            args = new Map.RenderArgs(render.masked, tex, dialpos, tex.Centre);
            map.DrawOnMap(ref args);
            tex = GfxSet4.Boss.furnace_hand[0];
            args = new Map.RenderArgs(render.masked, tex, dialpos, new Vector2(tex.Width / 2, tex.Height));
            args.angle = (pressure - 0.5f) * MathHelper.Pi * 1.5f;
            map.DrawOnMap(ref args);
        }

        public override void DrawForeGround(RenderOpts render, Map map, bool overlay)
        {
            if (overlay == false)
            {
                smoke.Draw(map);
                explosion.Draw(map);
            }
        }
    }
}
