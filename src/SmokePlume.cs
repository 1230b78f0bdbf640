using Microsoft.Xna.Framework;

namespace Shuggy
{
    /// <summary>
    /// A column of smoke rising from a point, owned, updated and drawn by a boss. It starts with
    /// none; every Increase makes it thicker and taller.
    /// </summary>
    class SmokePlume
    {
        Vector2 pos;
        int level;
        Particles smoke;

        public SmokePlume(Vector2 pos)
        {
            this.pos = pos;
        }

        public void Increase()
        {
            level++;
            smoke = new Particles(pos, GfxMain.Effects.smoke, null);
            smoke.StartRandomness = new Vector2(0.2f, 0);
            smoke.ExplodeEm(20 * level, 1f, 2f + 2f * level, 0.02f, 0.04f);
            // Angle 0 is straight up, as for an upward vent.
            smoke.MinAngle = -0.3f;
            smoke.MaxAngle = 0.3f;
            smoke.MaxRotate = 0.02f;
            smoke.FadeInTime = 16;
            smoke.FadeOutTime = 64;
            smoke.Alpha = 0.5f;
            smoke.MinStartSize = 0.3f;
            smoke.MaxStartSize = 0.5f;
            smoke.MinEndSize = 1f;
            smoke.MaxEndSize = 1f + 0.5f * level;
            // Carries on as if it had been rising all along.
            smoke.Create(true);
        }

        public void Update(Map map)
        {
            if (smoke != null)
                smoke.Update(map, null);
        }

        public void Draw(Map map)
        {
            if (smoke != null)
                smoke.Draw(new RenderOpts(), map);
        }
    }
}
