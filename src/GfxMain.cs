/*
 * Loads the game's shared textures, sprite strips, shader effects, videos and input recordings
 * into public static fields, grouped into nested classes by area of the game.
 * GfxMain.LoadGraphicsContent drives the whole load. It first reads the main sprite sheet into
 * GfxMain.sheet, then calls each nested class's loader in a fixed order, then fills the top-level
 * fields, calling GfxLoad.UpdateProgress between batches. Most strips are cut from that one sheet,
 * so it must be assigned before any loader that reads it. Every field stays null until the load
 * has run, so nothing may draw from these fields before then.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SpriteSheetRuntime;

namespace Shuggy
{
	/// <summary>
	/// Only static members and nested classes, so all state here is global and shared by every
	/// caller.
	/// </summary>
	class GfxMain
	{
		public static Texture2D titlescreen;

		/// <summary>
		/// Filled near the end of GfxMain.LoadGraphicsContent, after every nested loader has run,
		/// and cut from GfxMain.sheet by region name.
		/// </summary>
		public static SpriteSheetStrip startimgs;
		public static SpriteSheetStrip actionimgs;

		public static SpriteSheetStrip platetex;
		public static SpriteSheetStrip bigplatetex;
		public static SpriteSheetStrip actionholdertex;

		/// <summary>
		/// Eleven comic pages, loaded in index order from gfx/comic/shug00 through
		/// gfx/comic/shug10.
		/// </summary>
		public static Texture2D[] comics;

		public static Texture2D upsellback;
		public static Texture2D upsellfore;
		public static SpriteSheetStrip[] upsellframes;

		public static SpriteSheetStrip guidearrow;
		public static SpriteSheetStrip timeachievement;
		public static SpriteSheetStrip charselect;
		public static SpriteSheetStrip charsel_shields;
		public static SpriteSheetStrip bigchars;
		public static SpriteSheetStrip challengechars;
		public static SpriteSheetStrip largekeys, smallkeys;
		public static SpriteSheetStrip blackedge;
		public static SpriteSheetStrip clock, clock_hand;

		/// <summary>
		/// Tile, hazard, decoration and edge graphics for the level map, mostly cut from
		/// GfxMain.sheet.
		/// </summary>
		public class Map
		{
			public static SpriteSheetStrip brick;
			public static SpriteSheetStrip invwall, invwall_editor;

			public static SpriteSheetStrip lava;
			public const int MINI_BRICKS = 1;
			public const int SLOPE_BRICKS = 16;
			public const int BLACK = 15;
			public const int LAVA_FRAMES = 8;

			public static SpriteSheetStrip spike;
			public static SpriteSheetStrip cagedgem;
			public static SpriteSheetStrip updraft;

			public static SpriteSheetStrip decor;

			/// <summary>
			/// Each member's numeric value is the index of its texture in edges, and SPACE, the
			/// last member, fixes the array length, so a new member must go before SPACE and needs
			/// a matching edge asset.
			/// </summary>
			public enum Edges
			{
				T, R, B, L, TL, TR, BL, BR, TLI, TRI, BLI, BRI, SPACE,
			}
			/// <summary>
			/// Indexed by an Edges value cast to int: edges[(int)Edges.T] is edge00, and
			/// edges[(int)Edges.SPACE] is edge12.
			/// </summary>
			public static Texture2D[] edges;
			public static SpriteSheetStrip fence;
			/// <summary>
			/// Six strips, pillars00 through pillars05, all built with the same two integer
			/// arguments.
			/// </summary>
			public static SpriteSheetStrip[] pillars;

			public static Texture2D heathazemap;

			/// <summary>
			/// Must run after GfxMain.sheet is assigned, which GfxMain.LoadGraphicsContent does
			/// before calling it; most strips here are read from that sheet by region name, while
			/// edges and heathazemap load as standalone textures.
			/// </summary>
			public static void LoadGraphicsContent(ContentManager content)
			{
				brick = new SpriteSheetStrip(content, GfxMain.sheet, "bricktiles", -4, -6);
				invwall = new SpriteSheetStrip(content, GfxMain.sheet, "invwall");
				invwall_editor = new SpriteSheetStrip(content, GfxMain.sheet, "invwall_editor");

				lava = new SpriteSheetStrip(content, GfxMain.sheet, "lavatiles", -4, -4);

				spike = new SpriteSheetStrip(content, GfxMain.sheet, "spike");
				cagedgem = new SpriteSheetStrip(content, GfxMain.sheet, "cagedgem_editor");

				updraft = new SpriteSheetStrip(content, GfxMain.sheet, "dust");

				// The strip receives these region names in this order, so adding, removing or
				// reordering one changes the position of every later name.
				string[] sheetnames = { "spiderweb", "cracksmall", "sign_pointright", "lavablock00", "lavablock01", "sign_pointdown", "sign_shmoo" };
				decor = new SpriteSheetStrip(content, GfxMain.sheet, sheetnames);

				// SPACE is the last of 13 members and has value 12, so this allocates 13 slots,
				// one per member.
				edges = new Texture2D[(int)Edges.SPACE + 1];
				// ToString("00") pads to two digits, so i = 4 loads gfx/map/edge04, the texture
				// for Edges.TL.
				for (int i = 0; i < edges.Length; i++) edges[i] = content.Load<Texture2D>("gfx/map/edge" + i.ToString("00"));

				fence = new SpriteSheetStrip(content, GfxMain.sheet, "fence", 1, 2);

				pillars = new SpriteSheetStrip[6];
				// The same zero-padded naming as the edges loop, giving pillars00 through
				// pillars05.
				for (int i = 0; i < pillars.Length; i++) pillars[i] = new SpriteSheetStrip(content, GfxMain.sheet, "pillars" + (i).ToString("00"), 2, 1);

				heathazemap = content.Load<Texture2D>("gfx/lava/heathazemap");
			}
		}

		/// <summary>
		/// Co-op ending graphics built from their own content assets under gfx/coop, not from
		/// GfxMain.sheet, so this loader does not depend on the sheet being loaded.
		/// </summary>
		public class CoOp
		{
			public static SpriteSheetStrip end_back;
			public static SpriteSheetStrip end_chars;
			public static SpriteSheetStrip end_hands;
			public static SpriteSheetStrip end_flash;

			public static void LoadGraphicsContent(ContentManager content)
			{
				end_back = new SpriteSheetStrip(content, "gfx/coop/coopend_back");
				end_chars = new SpriteSheetStrip(content, "gfx/coop/coopend_chars", 3, 2);
				end_hands = new SpriteSheetStrip(content, "gfx/coop/coopend_hands", 3, 2);
				end_flash = new SpriteSheetStrip(content, "gfx/coop/coopend_flash");
			}
		}

		/// <summary>
		/// Hex map screen graphics: three standalone textures from gfx/hexmap plus strips cut from
		/// GfxMain.sheet.
		/// </summary>
		public class HexMap
		{
			public static Texture2D mapbg;
			public static Texture2D playermarktex;
			public static Texture2D frametex;

			public static SpriteSheetStrip players;
			public static SpriteSheetStrip exits;
			public static SpriteSheetStrip bigdoors;
			public static SpriteSheetStrip bigdoorbits;
			public static SpriteSheetStrip doorbits;
			public static SpriteSheetStrip[] door_areas;

			public static SpriteSheetStrip hexbacks;
			public static SpriteSheetStrip hexjoins;
			public static SpriteSheetStrip hexes;
			public static SpriteSheetStrip capturedtiles;

			/// <summary>
			/// Reads GfxMain.sheet for every strip, so it must run after the sheet is assigned.
			/// </summary>
			public static void LoadGraphicsContent(ContentManager content)
			{
				mapbg = content.Load<Texture2D>("gfx/hexmap/background");
				players = new SpriteSheetStrip(content, GfxMain.sheet, "players", 3, 2);

				playermarktex = content.Load<Texture2D>("gfx/hexmap/player_shadow");
				frametex = content.Load<Texture2D>("gfx/hexmap/frame_enter");

				exits = new SpriteSheetStrip(content, GfxMain.sheet, "exits", 3, 2);
				bigdoors = new SpriteSheetStrip(content, GfxMain.sheet, "largedoors", 4, 5);
				bigdoorbits = new SpriteSheetStrip(content, GfxMain.sheet, "largedoorbits", 2, 2);
				doorbits = new SpriteSheetStrip(content, GfxMain.sheet, "doorbits", 2, 2);

				// Each slot holds one named door strip, dungeondoors at 0 through boilerdoors at
				// 4; changing the order of these assignments changes what each index selects.
				door_areas = new SpriteSheetStrip[5];
				door_areas[0] = new SpriteSheetStrip(content, GfxMain.sheet, "dungeondoors", 3, 3);
				door_areas[1] = new SpriteSheetStrip(content, GfxMain.sheet, "clockdoors", 3, 3);
				door_areas[2] = new SpriteSheetStrip(content, GfxMain.sheet, "gallerydoors", 3, 3);
				door_areas[3] = new SpriteSheetStrip(content, GfxMain.sheet, "graveyarddoors", 3, 3);
				door_areas[4] = new SpriteSheetStrip(content, GfxMain.sheet, "boilerdoors", 3, 3);


				hexbacks = new SpriteSheetStrip(content, GfxMain.sheet, "hexbacks", 2, 2);
				hexjoins = new SpriteSheetStrip(content, GfxMain.sheet, "hexjoins", 4, 3);
				hexes = new SpriteSheetStrip(content, GfxMain.sheet, "hexes", 4, 4);
				capturedtiles = new SpriteSheetStrip(content, GfxMain.sheet, "capturedtiles", 3, 2);
			}
		}

		/// <summary>
		/// Particle textures and compiled shader effects; nothing here reads GfxMain.sheet.
		/// </summary>
		public class Effects
		{
			public static Texture2D vacuumblob;
			public static Texture2D powerupblob;

			public static Texture2D raindrops;
			public static Texture2D explosion;
			public static Texture2D smoke;
			public static Texture2D sparkle;
			public static Texture2D whiteblob;

			public static Texture2D[] dusttex;

			public static Texture2D gemburstblob;

			public static SpriteSheetStrip steam;
			public static Texture2D dust;
			
			public static Texture2D lavablob;
			public static Texture2D timeblob;

			public static Texture2D[] greenblobs;

			public static Effect particles;
			public static Effect teleport;
			public static Effect vacuum;
			public static Effect powerup;
			public static Effect heathaze;
			public static Effect rain;
			public static Effect sparkletext;
			public static Effect sparkletextcircle;
			public static Effect sparkleline;
			public static Effect receiver;
			public static Effect textwave;
			public static Effect gemburst;
			public static Effect circletrans;
			public static Effect updraft;
			public static Effect lava;
			public static Effect hotzone;
			public static Effect shocktrans;

			/// <summary>
			/// Loads the textures first, then seventeen effects from the fx folder, and calls the
			/// Particles and VertexHeatHaze loaders last, after every field of Effects is assigned.
			/// </summary>
			public static void LoadGraphicsContent(ContentManager content)
			{
				vacuumblob = content.Load<Texture2D>("gfx/player/vacuumblob");
				powerupblob = content.Load<Texture2D>("gfx/player/powerupblob");

				raindrops = content.Load<Texture2D>("gfx/raindrops");
				explosion = content.Load<Texture2D>("gfx/objects/explosion");
				smoke = content.Load<Texture2D>("gfx/objects/smoke");
				sparkle = content.Load<Texture2D>("gfx/objects/sparkle");
				whiteblob = content.Load<Texture2D>("gfx/objects/whiteblob");

				// Two receiver dust textures, slot 0 from receiverdust and slot 1 from
				// receiverdust2.
				dusttex = new Texture2D[2];
				dusttex[0] = content.Load<Texture2D>("gfx/objects/receiverdust");
				dusttex[1] = content.Load<Texture2D>("gfx/objects/receiverdust2");

				gemburstblob = content.Load<Texture2D>("gfx/objects/star");

				// Steam is the only strip in this class and is built from its own asset, not from
				// GfxMain.sheet.
				steam = new SpriteSheetStrip(content, "gfx/objects/steam", 3, 2);
				dust = content.Load<Texture2D>("gfx/objects/dust");

				lavablob = content.Load<Texture2D>("gfx/lava/lavablob");
				timeblob = content.Load<Texture2D>("gfx/player/timeblob");

				// Standalone textures for the first two glowworm frames; Objects.glowworms cuts
				// regions with the same base names from the sheet separately.
				greenblobs = new Texture2D[2];
				greenblobs[0] = content.Load<Texture2D>("gfx/glowworm/glow_0000");
				greenblobs[1] = content.Load<Texture2D>("gfx/glowworm/glow_0001");

				particles = content.Load<Effect>("fx/particles");
				teleport = content.Load<Effect>("fx/teleport");
				vacuum = content.Load<Effect>("fx/vacuum");
				powerup = content.Load<Effect>("fx/powerup");
				heathaze = content.Load<Effect>("fx/heathaze");
				rain = content.Load<Effect>("fx/rain");
				sparkletext = content.Load<Effect>("fx/sparkletext");
				sparkletextcircle = content.Load<Effect>("fx/sparkletextcircle");
				sparkleline = content.Load<Effect>("fx/sparkleline");
				receiver = content.Load<Effect>("fx/receiver");
				textwave = content.Load<Effect>("fx/textwave");
				gemburst = content.Load<Effect>("fx/gemburst");
				circletrans = content.Load<Effect>("fx/circletrans");
				updraft = content.Load<Effect>("fx/updraft");
				lava = content.Load<Effect>("fx/lava");
				hotzone = content.Load<Effect>("fx/hotzone");
				// The asset name differs from the field name: shocktrans is read from
				// fx/shockwave.
				shocktrans = content.Load<Effect>("fx/shockwave");


				// Runs only after all textures and effects of this class are assigned.
				Particles.LoadGraphicsContent();
				VertexHeatHaze.LoadGraphicsContent();
			}
		}

		/// <summary>
		/// Sprite strips for in-level objects, creatures and players, nearly all cut from
		/// GfxMain.sheet; cage and magicrope come from standalone assets instead.
		/// </summary>
		public class Objects
		{
			public static SpriteSheetStrip bat;
			public static SpriteSheetStrip block;
			public static SpriteSheetStrip liftblock;
			public static SpriteSheetStrip rock;
			public static SpriteSheetStrip blockplatform;
			public static SpriteSheetStrip cage;
			public static SpriteSheetStrip consume;
			public static SpriteSheetStrip coop25platform;
			/// <summary>
			/// Allocated once when Objects is first used; the loader fills slots 0 to 2 rather than
			/// replacing the array, so this length must cover every index it writes.
			/// </summary>
			public static SpriteSheetStrip[] critters = new SpriteSheetStrip[3];
			public static SpriteSheetStrip curveicon;
			public static SpriteSheetStrip door;
			public static SpriteSheetStrip zappydoor;
			public static SpriteSheetStrip redeyes;
			public static SpriteSheetStrip friend;
			public static SpriteSheetStrip gem, gemsparkle;
			public static SpriteSheetStrip cagedgem;
			public static SpriteSheetStrip glowworms;
			public static SpriteSheetStrip goblin;
			public static SpriteSheetStrip hotzone;
			public static SpriteSheetStrip kickdust;
			public static SpriteSheetStrip lavafish;
			public static SpriteSheetStrip lavablob;
			public static SpriteSheetStrip lifehead;
			public static SpriteSheetStrip maincog;
			public static SpriteSheetStrip minicogs;
			public static SpriteSheetStrip rack;
			public static SpriteSheetStrip magicrope;
			public static SpriteSheetStrip mozzy;
			public static SpriteSheetStrip platform;
			/// <summary>
			/// Five slots, filled by the loader in index order from playeronetiles through
			/// playerfivetiles.
			/// </summary>
			public static SpriteSheetStrip[] players = new SpriteSheetStrip[5];
			public static SpriteSheetStrip powerups, powerupicons;
			public static SpriteSheetStrip rat;
			public static SpriteSheetStrip receiver;
			public static SpriteSheetStrip ropeblock;
			public static SpriteSheetStrip ropeblockcog;
			public static SpriteSheetStrip shmoo;
			public static SpriteSheetStrip selectring;
			public static SpriteSheetStrip signs;
			public static SpriteSheetStrip spider;
			public static SpriteSheetStrip spikeball, spikeyfaces, spikeyhands;
			public static SpriteSheetStrip swich, swichglow;
			public static SpriteSheetStrip wasp;

			/// <summary>
			/// Needs GfxMain.sheet to be assigned; apart from that sheet and the preallocated
			/// arrays, no assignment here reads another field, so their order among themselves does
			/// not matter.
			/// </summary>
			public static void LoadGraphicsContent(ContentManager content)
			{
				bat = new SpriteSheetStrip(content, GfxMain.sheet, "battiles", 2, 3);
				block = new SpriteSheetStrip(content, GfxMain.sheet, "block");
				blockplatform = new SpriteSheetStrip(content, GfxMain.sheet, "platformblock", 2, 1);
				cage = new SpriteSheetStrip(content, "gfx/objects/cage");
				cagedgem = new SpriteSheetStrip(content, GfxMain.sheet, "cagedgemtiles", 2, 1);

				consume = new SpriteSheetStrip(content, GfxMain.sheet, "consumetiles", 2, 1);

				// Three named regions handed to one strip in top, middle, bottom order.
				string[] pl25names = { "25top", "25middle", "25bottom" };
				coop25platform = new SpriteSheetStrip(content, GfxMain.sheet, pl25names);

				critters[0] = new SpriteSheetStrip(content, GfxMain.sheet, "critter0tiles", 2, 2);
				critters[1] = new SpriteSheetStrip(content, GfxMain.sheet, "critter1tiles", 2, 2);
				critters[2] = new SpriteSheetStrip(content, GfxMain.sheet, "critter2tiles", 2, 2);


				curveicon = new SpriteSheetStrip(content, GfxMain.sheet, "curveicon");
				door = new SpriteSheetStrip(content, GfxMain.sheet, "door");
				redeyes = new SpriteSheetStrip(content, GfxMain.sheet, "redeyes", 2, 4);
				friend = new SpriteSheetStrip(content, GfxMain.sheet, "friendtiles", 4, 3);

				gem = new SpriteSheetStrip(content, GfxMain.sheet, "gem", 2, 1);
				gemsparkle = new SpriteSheetStrip(content, GfxMain.sheet, "gemfxtiles", 2, 2);

				goblin = new SpriteSheetStrip(content, GfxMain.sheet, "goblintiles", 3, 3);
				hotzone = new SpriteSheetStrip(content, GfxMain.sheet, "hotzone");

				kickdust = new SpriteSheetStrip(content, GfxMain.sheet, "kickdust"); 

				// Six glowworm regions, glow_0000 through glow_0005, handed to one strip in this
				// order.
				string[] names = { "glow_0000", "glow_0001", "glow_0002", "glow_0003", "glow_0004", "glow_0005"};
				glowworms = new SpriteSheetStrip(content, GfxMain.sheet, names);

				lavafish = new SpriteSheetStrip(content, GfxMain.sheet, "fishtiles", 2, 2);
				lavablob = new SpriteSheetStrip(content, GfxMain.sheet, "lavablob");
				lifehead = new SpriteSheetStrip(content, GfxMain.sheet, "lifehead", 3, 3);
				liftblock = new SpriteSheetStrip(content, GfxMain.sheet, "liftblock");
				magicrope = new SpriteSheetStrip(content, "gfx/player/ropetiles", 2, 1);

				maincog = new SpriteSheetStrip(content, GfxMain.sheet, "cog00");
				string[] cognames = { "cog01", "cog02", "cog03" };
				minicogs = new SpriteSheetStrip(content, GfxMain.sheet, cognames);

				mozzy = new SpriteSheetStrip(content, GfxMain.sheet, "mozzytiles", 2, 2);
				// Uses the form taking a string and a count after the region name, not the
				// two-integer form used elsewhere; powerupicons below uses the same form with 7.
				platform = new SpriteSheetStrip(content, GfxMain.sheet, "platform", "00", 2);
				players[0] = new SpriteSheetStrip(content, GfxMain.sheet, "playeronetiles", 10, 10);
				players[1] = new SpriteSheetStrip(content, GfxMain.sheet, "playertwotiles", 10, 10);
				players[2] = new SpriteSheetStrip(content, GfxMain.sheet, "playerthreetiles", 10, 10);
				players[3] = new SpriteSheetStrip(content, GfxMain.sheet, "playerfourtiles", 10, 10);
				players[4] = new SpriteSheetStrip(content, GfxMain.sheet, "playerfivetiles", 10, 10);
				powerups = new SpriteSheetStrip(content, GfxMain.sheet, "poweruptiles", 3, 3);
				powerupicons = new SpriteSheetStrip(content, GfxMain.sheet, "bigicon", "00", 7);
				rack = new SpriteSheetStrip(content, GfxMain.sheet, "rack");
				rat = new SpriteSheetStrip(content, GfxMain.sheet, "rattiles", 2, 2);
				receiver = new SpriteSheetStrip(content, GfxMain.sheet, "receiver");
				rock = new SpriteSheetStrip(content, GfxMain.sheet, "rock");
				ropeblock = new SpriteSheetStrip(content, GfxMain.sheet, "ropeblockbase");
				ropeblockcog = new SpriteSheetStrip(content, GfxMain.sheet, "ropeblockcog");

				shmoo = new SpriteSheetStrip(content, GfxMain.sheet, "shmootiles", 2, 1);
				selectring = new SpriteSheetStrip(content, GfxMain.sheet, "selectring");

				string[] sheetnames = { "sign_seeme", "sign_hitme" };
				signs = new SpriteSheetStrip(content, GfxMain.sheet, sheetnames);

				spider = new SpriteSheetStrip(content, GfxMain.sheet, "spider");
				spikeball = new SpriteSheetStrip(content, GfxMain.sheet, "spikeball");
				spikeyfaces = new SpriteSheetStrip(content, GfxMain.sheet, "facetiles", 2, 2);
				spikeyhands = new SpriteSheetStrip(content, GfxMain.sheet, "handtiles", 2, 2);
				swich = new SpriteSheetStrip(content, GfxMain.sheet, "switch", 1, 2);
				swichglow = new SpriteSheetStrip(content, GfxMain.sheet, "switch_glow");
				wasp = new SpriteSheetStrip(content, GfxMain.sheet, "wasptiles", 2, 2);
				zappydoor = new SpriteSheetStrip(content, GfxMain.sheet, "zapdoortiles", 3, 1);
			}
		}

		public class Debug
		{
			public static Texture2D recordImg;

			public static void LoadGraphicsContent(ContentManager content)
			{
				recordImg = content.Load<Texture2D>("gfx/player/recording");
			}
		}

		/// <summary>
		/// Input recordings held in one Hashtable keyed by content path, filled by LoadRecordings
		/// and read back through Get.
		/// </summary>
		public class Recordings
		{
			/// <summary>
			/// Keys are the exact path strings given to AddRecording, backslash included, so Get
			/// must be passed the same string, such as recordings\demo_021_0.
			/// </summary>
			static System.Collections.Hashtable recordings = new System.Collections.Hashtable();

            /// <summary>
            /// Adds 37 recordings: the five level prefixes with counts 9, 11, 7, 2 and 2 give 31,
            /// and six demo recordings follow. Hashtable.Add rejects a duplicate key with
            /// ArgumentException, so a second call throws on its first name.
            /// </summary>
            public static void LoadRecordings()
            {
                string[] levels = { "0029_070_", "0030_000_", "0031_023_", "0031_024_", "0031_025_" };
                // Each count pairs by index with levels and is an exclusive bound: 9 for 0029_070_
                // gives suffixes 00 through 08.
                int[] maxlvl = { 9, 11, 7, 2, 2 };
                for (int i = 0; i < levels.Length; i++)
                {
                    for (int j = 0; j < maxlvl[i]; j++)
                    {
                        // For i = 1 and j = 10 this builds recordings\0030_000_10.
                        string name = "recordings\\" + levels[i] + j.ToString("00");
                        AddRecording(name);
                    }
                }

				AddRecording("recordings\\demo_021_0");
				AddRecording("recordings\\demo_091_0");
				AddRecording("recordings\\demo_101_0");
				AddRecording("recordings\\demo_108_0");
				AddRecording("recordings\\demo_121_0");
				AddRecording("recordings\\demo_125_0");
            }

			private static void AddRecording(string str)
			{
				// The same path serves as the table key and as the argument to the KeyRecording
				// constructor.
				recordings.Add(str, new KeyRecording(str));
			}

			/// <summary>
			/// Returns the one stored instance for the path after calling Start on it, so every
			/// caller asking for the same path shares and restarts the same object. The path must
			/// be one added by LoadRecordings; for any other string the as-cast yields null and the
			/// Start call throws NullReferenceException.
			/// </summary>
			public static KeyRecording Get(string str)
			{
				KeyRecording rec = recordings[str] as KeyRecording;
				rec.Start();
				return rec;
			}
		}

		/// <summary>
		/// A background texture and a video, both loaded from the gateways content folder rather
		/// than gfx.
		/// </summary>
		public class Gateways
		{
			public static Texture2D background;
			public static Microsoft.Xna.Framework.Media.Video video;

			public static void LoadContent(ContentManager content)
			{
				background = content.Load<Texture2D>("gateways/background");
				video = content.Load<Microsoft.Xna.Framework.Media.Video>("gateways/video");
			}
		}

		public class Videos
		{
			/// <summary>
			/// Fourteen slots; LoadContent takes its loop bound from this length and fills them
			/// from video/tutorial00 through video/tutorial13.
			/// </summary>
			public static Video[] tutorials = new Video[14];
			public static Video[] upsell = new Video[2];
			public static SpriteSheetStrip[][] upselloverlay = new SpriteSheetStrip[3][];
			public static SpriteSheetStrip upsellfullversion;

			public static void LoadContent(ContentManager content)
			{
				for (int i = 0; i < tutorials.Length; i++)
				{
					tutorials[i] = content.Load<Video>("video/tutorial" + i.ToString("00"));
				}
			}
		}

		/// <summary>
		/// Single entry point for the shared load. The sheet is assigned first because Map, HexMap,
		/// Objects and the top-level strips below all cut regions from it. GfxLoad.UpdateProgress
		/// is called four times: after the sheet, after the Map, CoOp, HexMap and Effects batch,
		/// after Objects, and at the end. Because it calls Recordings.LoadRecordings, running this
		/// method a second time throws on the duplicate recording keys.
		/// </summary>
		public static void LoadGraphicsContent(ContentManager content)
		{
			sheet = content.Load<SpriteSheet>("gfx/mainsheet");
			GfxLoad.UpdateProgress();

			Map.LoadGraphicsContent(content);
			CoOp.LoadGraphicsContent(content);
			HexMap.LoadGraphicsContent(content);
			Effects.LoadGraphicsContent(content);
			GfxLoad.UpdateProgress();

			Objects.LoadGraphicsContent(content);
			GfxLoad.UpdateProgress();

			Debug.LoadGraphicsContent(content);
			Recordings.LoadRecordings();

			Gateways.LoadContent(content);
			Videos.LoadContent(content);

			startimgs = new SpriteSheetStrip(content, sheet, "imgtiles", 6, 6);
			actionimgs = new SpriteSheetStrip(content, sheet, "actiontiles", 3, 3);

			platetex = new SpriteSheetStrip(content, sheet, "plate");
			bigplatetex = new SpriteSheetStrip(content, sheet, "bigplate");
			actionholdertex = new SpriteSheetStrip(content, sheet, "actionbutton_holder");

			// Eleven pages; i.ToString("00") gives shug00 through shug10.
			comics = new Texture2D[11];
			for (int i = 0; i < comics.Length; i++)
			{
				comics[i] = content.Load<Texture2D>("gfx/comic/shug" + i.ToString("00"));
			}

			guidearrow = new SpriteSheetStrip(content, sheet, "guidearrow");
			timeachievement = new SpriteSheetStrip(content, sheet, "timeachieve");
			charselect = new SpriteSheetStrip(content, sheet, "charselect", 1, 2);

			charsel_shields = new SpriteSheetStrip(content, sheet, "shields", 2, 1);
			bigchars = new SpriteSheetStrip(content, sheet, "bigchars", 3, 2);
			challengechars = new SpriteSheetStrip(content, sheet, "challengechars", 4, 3);
			largekeys = new SpriteSheetStrip(content, sheet, "largekeys", 3, 2);
			smallkeys = new SpriteSheetStrip(content, sheet, "smallkeys", 3, 2);
			blackedge = new SpriteSheetStrip(content, sheet, "blackedge");

			clock = new SpriteSheetStrip(content, sheet, "clock");
			clock_hand = new SpriteSheetStrip(content, sheet, "clock_pointer");
			GfxLoad.UpdateProgress();
		}

		/// <summary>
		/// The main sprite sheet shared by every strip built with GfxMain.sheet; it stays null
		/// until the first line of LoadGraphicsContent assigns it.
		/// </summary>
		public static SpriteSheet sheet;
	}
}
