using Microsoft.Xna.Framework;

namespace Shuggy
{
    /// <summary>
    /// A one-off burst of fire particles, owned, updated and drawn by a boss; Start again to reuse
    /// it.
    /// </summary>
    class Explosion
    {
        Particles blast;

        public void Start(Vector2 pos)
        {
            blast = new Particles(pos, GfxMain.Effects.explosion, null);
            blast.StartRandomness = new Vector2(0.3f, 0.3f);
            blast.ExplodeEm(150, 0.5f, 3f, 0.1f, 0.2f);
            blast.FadeOutTime = 32;
            blast.MinSize = 0.5f;
            blast.MaxSize = 1.5f;
            blast.MaxRotate = 0.05f;
            // Everything is thrown out in the first 10 updates; it ends once they have all faded.
            blast.Timer = 10;
            blast.Create(false);
        }

        public void Update(Map map)
        {
            if (blast != null && blast.Update(map, null) == GameObject.UpdateAction.Remove)
                blast = null;
        }

        public void Draw(Map map)
        {
            if (blast != null)
                blast.Draw(new RenderOpts(), map);
        }
    }
}
