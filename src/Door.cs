using Microsoft.Xna.Framework;

namespace Shuggy
{
    /// <summary>
    /// A door 1 wide and 2 high that is open while its activator (a Switch, HotZone or Valve)
    /// keeps activating it: a Continual switch that is on, or a FiveSecond switch for a while
    /// after release. It slides up into the ceiling as it opens and is solid until fully open.
    /// </summary>
    class Door : Activated
    {
        const float OPEN_SPEED = 0.05f;

        /// <summary>
        /// 0 closed to 1 fully open.
        /// </summary>
        protected float opening;
        protected string opensound = "UnlockDoor";
        protected bool slide = true;
        bool seen;

        public override bool Popable { get { return false; } }

        public Door(LevelReader reader, LevelData levdata) : base(reader, levdata)
        {
            // Drawn behind the map, so the tiles above hide the door as it slides up.
            ab |= Flags.Solid | Flags.BackGround;
            texstrip = GfxMain.Objects.door;
            NormalSize = new Vector2(1, 2);
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            // An activation seen since the last update, whichever side of the activator this
            // door is updated on.
            bool on = seen || active;
            seen = active = false;

            // It won't shut on anyone standing in the doorway.
            if (!on && opening > 0)
            {
                foreach (GameObject obj in objects.all)
                {
                    if (obj is GameCharacter && obj.Hit(startpos, Size))
                        on = true;
                }
            }
            if (on && opening == 0)
                Global.soundman.PlaySound(opensound, Centre);

            opening = MathHelper.Clamp(opening + (on ? OPEN_SPEED : -OPEN_SPEED), 0, 1);
            if (slide)
                pos.Y = startpos.Y - opening * Size.Y;
            if (opening < 1)
                ab |= Flags.Solid;
            else
                ab &= ~Flags.Solid;

            return base.Update(map, objects);
        }

        public override void PostUpdate(Map map, GameObjects objects)
        {
            seen |= active;
            active = false;
            base.PostUpdate(map, objects);
        }

        public override void Draw(RenderOpts render, Map map)
        {
            // A door that doesn't slide fades out instead.
            DrawOverBox(render, map, slide ? Color.White : Color.White * (1 - opening));
        }
    }
}
