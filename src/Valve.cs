using Microsoft.Xna.Framework;

namespace Shuggy
{
    /// <summary>
    /// A wheel valve the player turns by standing against it for a second. Once turned it stays
    /// open and activates its targets every update; the boiler boss watches every valve.
    /// </summary>
    class Valve : Activator
    {
        const int TURN_TIME = 60;

        int turn;

        public override bool Popable { get { return false; } }

        public bool Turned { get { return turn == TURN_TIME; } }

        public Valve(LevelReader reader, LevelData levdata) : base(reader, levdata)
        {
            texstrip = GfxSet4.Boss.valve;
            NormalSize = new Vector2(1, 1);
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            if (Turned)
                Activate(objects);
            // The nine frames show one full turn of the wheel.
            frame = turn * 8 / TURN_TIME;
            return base.Update(map, objects);
        }

        public override HitAction PlayerHit()
        {
            if (!Turned && ++turn == TURN_TIME)
                Global.soundman.PlaySound("SwitchDown", Centre);
            return HitAction.None;
        }

        public override void Draw(RenderOpts render, Map map)
        {
            DrawOverBox(render, map, Color.White);
        }
    }
}
