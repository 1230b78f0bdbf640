/*
 * Defines single-bit direction flags and a holder for a masked sprite batch.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
	public enum Direction
	{
		None,
		Up,
		Right,
		Down = Right << 1,
		Left = Down << 1,
		Max = Left << 1
	};

	struct RenderOpts
	{
		public SpriteBatch masked;
	}
}
