/*
 * Runs one playable level as a game scene: it reads a versioned level file into a themed map and a
 * list of game objects, steps them once or twice per frame, and draws them in layers with post
 * effects. Update handles pausing and fast-forward, then calls UpdateInternal, which advances the
 * time-slip clock, checks for a win, updates every object against a GameObjects snapshot rebuilt
 * each frame, and then applies queued map rotations. A death or a win moves the level into a
 * finishing phase. In that phase popable objects burst outward in a widening ring, and a countdown
 * then returns Reload or Won. Subclasses call Init after construction and may override the win
 * test, death handling, rotation and overlay hooks.
 */
using System.Diagnostics;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Net;

namespace Shuggy
{
	internal class Level: GameScene
	{
		/// <summary>
		/// Chunk tags, each read as a ushort after the file version. A Map chunk takes its theme
		/// from whatever info is current, so an Info chunk must come before it. Objects read
		/// this.map, so the Map chunk must come before the Objects chunk.
		/// </summary>
		public enum FileChunks
		{ Map, Objects, Info }
		
		/// <summary>
		/// Bit flags combined with |=. Updraft and Lava are set while scanning the map. NoWin,
		/// NoAutoPause, TimeUp and TimeDown are tested by LevelWon, Update and DrawOverlay.
		/// </summary>
		protected enum Flags
		{ None = 0, NoWin = (1<<1), TimeDown = (1<<2), TimeUp = (1<<3), Updraft = (1<<4), Lava = (1<<5),
			NoAutoPause = (1<<6), DieAfterTime = (1<<7)}
	
		protected enum State
		{ Normal, Dying, Won }
	
		/// <summary>
		/// The base LevelWon only returns NotYet or Completed, and UpdateInternal treats any value
		/// other than NotYet as a win.
		/// </summary>
		protected enum LevelWonType
		{ NotYet, AutoWin, Completed }

		/// <summary>
		/// Each member's ordinal is the ushort type tag stored in level files, so reordering or
		/// inserting members changes how existing files are read. Rock has no case in
		/// CreateObjects, so no object is created for it.
		/// </summary>
		private enum ObjectId
		{ Gem, Player, Wasp, Platform, Shmoo, SpikeyDudeA, SpikeyDudeB, SpikeyDudeC, LavaBall, Switch,
		  Door, Rat, Spider, Friend, ConsumeMe, Block, Mozzy, SpikeBall, Rock, Goblin,
		  Decor, ZappyDoor, HotZone, BlockPlatform, LiftBlock, Sign, CogWheel, MiniCog, Rack, PowerUp,
		  RopeBlock, CurvePath, Valve, DigPoint, Zombie, Outlet, DecorGeneral, RedEyes, Chain, EvilRobot, 
			MapDoor, Painting, BigMapDoor, Torch}

		/// <summary>
		/// Update ends the scene on Reload, Won or Quit. JustWon only marks the frame the win
		/// began, and play continues through the finish animation.
		/// </summary>
		public enum UpdateAction
			{ None, Reload, JustWon, Won, Quit }
		private const ushort FILE_VERSION = 0;
		/// <summary>
		/// The number of frames the finish phase waits after the last popable object has burst
		/// before the scene ends.
		/// </summary>
		private const int FINISH_COUNT_WIN = 100;
		private const int FINISH_COUNT_LOSE = 100; 
		
		/// <summary>
		/// When supplied, Load places the view absolutely at mapcentre and mapscale instead of
		/// following the players, objects are flagged to reappear with StarAppear, and Init skips
		/// music and vibration.
		/// </summary>
		public class StartInfo
		{
			public Vector2 mapcentre = Vector2.Zero;
			public float mapscale = 1.0f;	
		}
		
		public Level.UpdateAction result;
		public Map map;
		public int levelnumber;
		public LevelInfo info;
		
		protected LevelData levdata = new LevelData();
		protected SpriteBatch batch;
		protected Effect_Blur blurring = new Effect_Blur();
		protected Effect_HeatHaze heathaze = new Effect_HeatHaze();
		/// <summary>
		/// One thin strip above each lava surface. It stays null when the map has no lava tops,
		/// which turns off the heat-haze pass in DrawLevel.
		/// </summary>
		protected Rectangle[] heathazes = null;
		/// <summary>
		/// Built on the first call to GetObjectsClass. Its idmap size is fixed from the largest
		/// object id present at that moment.
		/// </summary>
		protected GameObjects objectstore = null;
		protected Level.Flags flags = Level.Flags.None;
		protected TimeSpan timelimit = TimeSpan.Zero;
		/// <summary>
		/// Starts one frame negative so that the first Normal-state frame adds elapseTime and the
		/// timer reads zero.
		/// </summary>
		protected TimeSpan timetaken = -Global.elapseTime;
		protected int finishCount = FINISH_COUNT_WIN;
		/// <summary>
		/// Zero means no shockwave. LevelJustWon sets it to 0.01, and UpdateLevelFinish grows it by
		/// 0.02 each frame while the finish animation runs.
		/// </summary>
		protected float shockdist = 0.0f;
		protected float blurcount = 0.0f;
		protected StartInfo startinfo = null;
		protected SceneManager menuscenes = null;
		protected PauseMenu pausemenu = null;
		protected PauseMenu.Type pausemenutype = PauseMenu.Type.InGame;
		protected List<GameObject> objects = null;
		/// <summary>
		/// The objects still waiting to burst during the Dying or Won animation. It is rebuilt by
		/// CreatePopList whenever that phase starts.
		/// </summary>
		protected List<GameObject> poplist = null;
		/// <summary>
		/// The same list is handed to the map constructor in Load and to the GameObjects snapshot.
		/// UpdateRotates steps each entry and removes it once it reaches Done.
		/// </summary>
		protected List<MapRotation> rotates = null;
		protected List<Player> players = null;
		/// <summary>
		/// Index into players of the one player the single-player camera follows and the death ring
		/// is centred on.
		/// </summary>
		protected int curplay = 0;
		/// <summary>
		/// Set again by BackToYou, so the ambient loops restart on the next Update after another
		/// scene has returned control.
		/// </summary>
		private bool playbackground = true;
		protected Level.State state = Level.State.Normal;
		/// <summary>
		/// Radius of the bursting ring in world units. It grows by 2 per finishing frame.
		/// </summary>
		protected float deathradius = 0.0f;
		protected Clock clock = null;
		protected MagicRope rope = null;
		protected bool demo = false;
		/// <summary>
		/// Net quarter turns applied to the map, kept in 0..3 by masking.
		/// </summary>
		protected int rotatedAngle = 0;
		private SoundEffect tswarncue;
		/// <summary>
		/// Is true only while the rewind clock animation plays. levdata.timeslipping instead says
		/// whether the level uses time slip at all.
		/// </summary>
		protected bool timeslipping;
		
		public int GetRotatesCount
		{
			get
			{
				return this.rotates.Count;
			}
		}

		public int RotatedAngle
		{
			get
			{
				return this.rotatedAngle;
			}
		}

		/// <summary>
		/// Loads nothing itself. It resets the global object id counter and stops sounds so the new
		/// level starts fresh, and the subclass is expected to call Init.
		/// </summary>
		public Level(int level, Level.StartInfo info)
		{
			this.levelnumber = level;
			this.startinfo = info;
			
			GameObject.ResetID();
			Global.soundman.KillSounds();
		}
		
		/// <summary>
		/// gameFrame starts at -1 so the first UpdateInternal increment makes it 0. ScanForObjects
		/// needs the loaded map, so it only runs when a level file was named. The Clock is created
		/// after Load because Load decides levdata.timeslipping.
		/// </summary>
		protected void Init(string levelstr, string label)
		{
			this.levdata.gameFrame = -1;
			this.InitCreate();
			if (levelstr != null)
			{
				this.Load(levelstr, null, this.startinfo, label);
			}
			Global.soundman.ClearEarPos();
			
			if (this.startinfo == null && this.demo == false)
			{
				this.PlayMusic();
				Input.Vibration = true;
			}
			
			if (levdata.timeslipping)
			{
				this.clock = new Clock();
			}
			if (levelstr != null)
			{
				this.ScanForObjects();
			}
		}

		/// <summary>
		/// Allocates fresh containers and a SpriteBatch, and resets editor ids. Load relies on this
		/// default LevelInfo if the file's Info chunk comes late.
		/// </summary>
		private void InitCreate()
		{
			this.info = new LevelInfo();
			this.objects = new List<GameObject>();
			this.rotates = new List<MapRotation>();
			this.players = new List<Player>();
			this.batch = new SpriteBatch(Global.graphics.GraphicsDevice);

			EditorObject.nextid = 0;
		}

		/// <summary>
		/// A fixed set of level numbers takes priority over the theme. Otherwise themes 1 to 5 each
		/// pick a track, and any other theme falls back to the outdoor track.
		/// </summary>
		protected void PlayMusic()
		{
			switch (levelnumber)
			{
				case 138:
				case 64:
				case 26:
				case 137:
					Global.soundman.PlayMusic("shuggy_bosses");
					return;
			}
			if (this.info.gfxtheme == 1)
			{
				Global.soundman.PlayMusic("clock_tower");
				return;
			}
			if (this.info.gfxtheme == 2)
			{
				Global.soundman.PlayMusic("gallery");
				return;
			}
			if (this.info.gfxtheme == 3)
			{
				Global.soundman.PlayMusic("graveyard");
				return;
			}
			if (this.info.gfxtheme == 4)
			{
				Global.soundman.PlayMusic("boiler_room");
				return;
			}
			if (this.info.gfxtheme == 5)
			{
				Global.soundman.PlayMusic("Shuggy_Indoors");
				return;
			}
			Global.soundman.PlayMusic("Shuggy_Outdoors");
		}

		/// <summary>
		/// Each of the first four switch ids drives one handle of the block platform, in the order
		/// up, down, left, right. The ids are resolved through objectstore.idmap, so
		/// GetObjectsClass must already have run with these objects in the list.
		/// </summary>
		protected void LinkBlockPlatform(GameObjects objectstore, int blockid, params int[] switchids)
		{
			BlockPlatform blockplatform = objects[objectstore.idmap[blockid]] as BlockPlatform;
			Activator[] activator = new Activator[4];
			activator[0] = objects[objectstore.idmap[switchids[0]]] as Activator;
			activator[1] = objects[objectstore.idmap[switchids[1]]] as Activator;
			activator[2] = objects[objectstore.idmap[switchids[2]]] as Activator;
			activator[3] = objects[objectstore.idmap[switchids[3]]] as Activator;
			activator[0].SetActivated(blockplatform.GetHandle(Direction.Up));
			activator[1].SetActivated(blockplatform.GetHandle(Direction.Down));
			activator[2].SetActivated(blockplatform.GetHandle(Direction.Left));
			activator[3].SetActivated(blockplatform.GetHandle(Direction.Right));
		}
		
		/// <summary>
		/// All five steps read the loaded map and append to objects, so they run after Load.
		/// Updraft and lava scans also set the flags PlayBackground later checks.
		/// </summary>
		protected void ScanForObjects()
		{
			this.ScanForUpdrafts();
			this.ScanForCages();
			this.ScanForLava();
			this.CreateGlowWorms();
			this.CreateCritters();
		}
		
		/// <summary>
		/// Updraft sizes come from a parallel array with the same index as the positions. The
		/// Updraft flag is set whenever the map returns a position array, even an empty one.
		/// </summary>
		private void ScanForUpdrafts()
		{
			Vector2[] mapupdrafts;
			int[] mapupdraftsize;
			this.map.FindUpdrafts(out mapupdrafts, out mapupdraftsize);
			if (mapupdrafts != null)
			{
				for (int i = 0; i < mapupdrafts.Length; i++)
				{
					this.objects.Add(new Updraft(mapupdrafts[i], mapupdraftsize[i], this.levdata));
				}
				this.flags |= Level.Flags.Updraft;
			}
		}

		private void ScanForCages()
		{
			// One CagedGem per map cell carrying this tile id. LevelWon refuses the win while any
			// CagedGem remains in objects.
			Vector2[] idlist = this.map.GetIdList(55);
			if (idlist != null)
			{
				for (int i = 0; i < idlist.Length; i++)
				{
					this.objects.Add(new CagedGem(idlist[i], this.levdata));
				}
			}
		}

		private void ScanForLava()
		{
			// FindLava gives whole lava rectangles that become Lava objects. FindLavaTop gives one
			// row per surface that the heat-haze strips use.
			Rectangle[] mapLava = this.map.FindLava();
			int[,] mapLavaTop = this.map.FindLavaTop();
			if (mapLava != null)
			{
				for (int i = 0; i < mapLava.Length; i++)
				{
					Vector2 lavaPos = new Vector2((float)mapLava[i].Left, (float)mapLava[i].Top);
					this.objects.Add(new Lava(lavaPos, mapLava[i].Width, mapLava[i].Height, this.levdata));
				}
				this.flags |= Level.Flags.Lava;
			}
			if (mapLavaTop != null)
			{
				int lavanum = mapLavaTop.GetLength(0);
				this.heathazes = new Rectangle[lavanum];
				for (int i = 0; i < lavanum; i++)
				{
					// Each row holds left, top and width. The strip is 4 units tall and sits
					// directly above the surface, so a top of 100 gives a strip from 96 to 100.
					this.heathazes[i] = new Rectangle(mapLavaTop[i, 0], mapLavaTop[i, 1] - 4, mapLavaTop[i, 2], 4);
				}
			}
		}
		
		/// <summary>
		/// Only Map_Theme0 maps get glow worms. One worm is placed at a random spot per 40 cells of
		/// map area, rounding up, so a 30×20 map gets 15 and a 30×21 map gets 16.
		/// </summary>
		private void CreateGlowWorms()
		{
			int mapwidth = this.map.MapWidth;
			int mapheight = this.map.MapHeight;
			int area = mapwidth * mapheight;
			Vector2 pos = Vector2.Zero;
			if (!(this.map is Map_Theme0))
			{
				return;
			}
			while (area > 0)
			{
				pos.X = (float)(mapwidth * Global.rnd.NextDouble());
				pos.Y = (float)(mapheight * Global.rnd.NextDouble());
				this.objects.Add(new GlowWorm(pos, this.levdata));
				area -= 40;
			}
		}

		/// <summary>
		/// Skipped for Map_Theme3. Critters live in two columns two units wide, starting at the
		/// left tendril and three units left of the right tendril. Each critter is bounded between
		/// offset and offset + 2.
		/// </summary>
		private void CreateCritters()
		{
			if (this.map is Map_Theme3)
			{
				return;
			}
			for (int i = 0; i < 2; i++)
			{
				int offset;
				if (i == 0)
				{
					offset = (int)this.map.LeftTendrilPos;
				}
				else
				{
					offset = (int)this.map.RightTendrilPos - 3;
				}
				// The count per side is a random 0 or 1 more than a base of one per 8 rows of
				// height, so a 40-row map gets 5 or 6 on each side.
				int critters = this.map.MapHeight / 8 + Global.rnd.Next(2);
				for (int j = 0; j < critters; j++)
				{
					float x = (float)(offset + 2.0 * Global.rnd.NextDouble());
					float y = (float)(this.map.MapHeight * Global.rnd.NextDouble());
					this.objects.Add(new Critter(new Vector2(x, y), offset, offset + 2, this.levdata));
				}
			}
		}

		/// <summary>
		/// Matches objects by Id against every entry in ids. The i-- after RemoveAt keeps the outer
		/// loop from skipping the object that slides into the freed slot.
		/// </summary>
		protected void RemoveIds(int[] ids)
		{
			for (int i = 0; i < this.objects.Count; i++)
			{
				GameObject gameObject = this.objects[i];
				for (int j = 0; j < ids.Length; j++)
				{
					if (gameObject.Id == ids[j])
					{
						this.objects.RemoveAt(i--);
					}
				}
			}
		}

		/// <summary>
		/// The file is a ushort version followed by tagged chunks until the stream ends. Any
		/// version other than FILE_VERSION, or any unknown chunk tag, throws.
		/// </summary>
		protected void Load(string filename, List<EditorObject> objects, Level.StartInfo info, string label)
		{
			LevelReader levelstream = LevelStore.GetLevel(filename);
			ushort version = levelstream.ReadUInt16();
			if (version != FILE_VERSION)
			{
				throw new Exception("File version (" + version + ") unknown");
			}
			while (levelstream.PeekChar() != -1)
			{
				Level.FileChunks type = (Level.FileChunks)levelstream.ReadUInt16();
				switch (type)
				{
					case Level.FileChunks.Map:
					{
						// Themes 0 to 4 have their own map classes, and every other value builds a
						// head-to-head map.
						switch (this.info.gfxtheme)
						{
							case 0:
								this.map = new Map_Theme0(levelstream, this.rotates);
								break;
							case 1:
								this.map = new Map_Theme1(levelstream, this.rotates);
								break;
							case 2:
								this.map = new Map_Theme2(levelstream, this.rotates);
								break;
							case 3:
								this.map = new Map_Theme3(levelstream, this.rotates);
								break;
							case 4:
								this.map = new Map_Theme4(levelstream, this.rotates);
								break;
							default:
								this.map = new Map_ThemeHeadToHead(levelstream, this.rotates);
								break;
						} break;
					}
					case Level.FileChunks.Objects:
						// A non-null StartInfo marks this as a reload, which tells CreateObjects
						// to set StarAppear on popable objects.
						this.CreateObjects(levelstream, info != null);
						break;
					case Level.FileChunks.Info:
						this.info = new LevelInfo(levelstream, label, this.levelnumber, true);
						this.info.SetTargetPos(Global.screenHeight / 2, LevelInfo.PlateOrigin.Centre);
						// This copies the TimeSlip bit from the file into the shared level data,
						// which Init reads to decide whether to create the Clock.
						this.levdata.timeslipping = ((this.info.flags & LevelInfo.Flags.TimeSlip) != LevelInfo.Flags.None);
						break;
					default:
						throw new Exception("Unrecognised chunk in map file.");
				}
			}
			levelstream.Close();
			// With StartInfo, the view is restored absolutely to the saved centre and scale.
			// Otherwise it is snapped onto the players.
			if (info != null)
			{
				this.map.SetViewPos(info.mapcentre, info.mapscale, true);
				return;
			}
			this.SetViewPos(true);
		}

		/// <summary>
		/// Reads a ushort count, then for each object a ushort ObjectId tag followed by data the
		/// matching constructor consumes. Objects are appended in file order, which is also their
		/// update and draw order.
		/// </summary>
		private void CreateObjects(LevelReader reader, bool reload)
		{
			int count = reader.ReadUInt16();
			for (int j = 0; j < count; j++)
			{
				Level.ObjectId type = (Level.ObjectId)reader.ReadUInt16();
				switch (type)
				{
					case Level.ObjectId.Gem:
						{
							Gem gem = new Gem(reader, this.levdata);
							this.objects.Add(gem);
							continue;
						}
					case Level.ObjectId.Player:
						{
							Player player = new Player(reader, this.levdata);
							// Jump and teleport abilities are level-wide. They come from the Info
							// chunk, so they only apply if that chunk was read before this one.
							if ((this.info.flags & LevelInfo.Flags.SuperJump) != LevelInfo.Flags.None)
							{
								player.SuperJump = true;
							}
							if ((this.info.flags & LevelInfo.Flags.MegaJump) != LevelInfo.Flags.None)
							{
								player.MegaJump = true;
							}
							if ((this.info.flags & LevelInfo.Flags.PowerJump) != LevelInfo.Flags.None)
							{
								player.PowerJump = true;
							}
							if ((this.info.flags & LevelInfo.Flags.Teleport) != LevelInfo.Flags.None)
							{
								player.Teleportable = true;
							}
							this.players.Add(player);
							this.objects.Add(player);
							continue;
						}
					case Level.ObjectId.Wasp:
						this.objects.Add(new Wasp(reader, this.levdata));
						continue;
					case Level.ObjectId.Platform:
						this.objects.Add(new Platform(reader, this.levdata));
						continue;
					case Level.ObjectId.Shmoo:
						// Level 10 alone gets the scared variant of the shmoo. Every other level
						// gets the sticky one.
						if (this.levelnumber == 10)
						{
							this.objects.Add(new ScaredyShmoo(reader, this.levdata));
							continue;
						}
						this.objects.Add(new StickyShmoo(reader, this.levdata));
						continue;
					case Level.ObjectId.SpikeyDudeA:
						this.objects.Add(new SpikeyDudeA(reader, this.levdata));
						continue;
					case Level.ObjectId.SpikeyDudeB:
						this.objects.Add(new SpikeyDudeB(reader, this.levdata));
						continue;
					case Level.ObjectId.SpikeyDudeC:
						this.objects.Add(new SpikeyDudeC(reader, this.levdata));
						continue;
					case Level.ObjectId.LavaBall:
						this.objects.Add(new LavaFish(reader, this.levdata));
						continue;
					case Level.ObjectId.Switch:
						this.objects.Add(new Switch(reader, this.levdata));
						continue;
					case Level.ObjectId.Door:
						this.objects.Add(new Door(reader, this.levdata));
						continue;
					case Level.ObjectId.Rat:
						this.objects.Add(new Rat(reader, this.levdata));
						continue;
					case Level.ObjectId.Spider:
						this.objects.Add(new Spider(reader, this.map, this.levdata));
						continue;
					case Level.ObjectId.Friend:
						this.objects.Add(new Friend(reader, this.levelnumber, this.levdata));
						continue;
					case Level.ObjectId.ConsumeMe:
						this.objects.Add(new ConsumeMe(reader, this.levdata));
						continue;
					case Level.ObjectId.Block:
						this.objects.Add(new Block(reader, this.levdata));
						continue;
					case Level.ObjectId.Mozzy:
						this.objects.Add(new Mozzy(reader, this.levdata));
						continue;
					case Level.ObjectId.SpikeBall:
						this.objects.Add(new SpikeBall(reader, this.levdata));
						continue;
					case Level.ObjectId.Goblin:
						this.objects.Add(new Goblin(reader, this.levdata));
						continue;
					case Level.ObjectId.Decor:
						this.objects.Add(new Decor(reader, false, this.levdata));
						continue;
					case Level.ObjectId.ZappyDoor:
						this.objects.Add(new ZappyDoor(reader, this.levdata));
						continue;
					case Level.ObjectId.HotZone:
						this.objects.Add(new HotZone(reader, this.levdata));
						continue;
					case Level.ObjectId.BlockPlatform:
						{
							int blockidtype = 0;
							// Maps with GfxSet 1 use the alternate block-platform graphics, type
							// 1.
							if (this.map.GfxSet == 1)
							{
								blockidtype = 1;
							}
							this.objects.Add(new BlockPlatform(reader, this.levdata, blockidtype));
							continue;
						}
					case Level.ObjectId.LiftBlock:
						this.objects.Add(new LiftBlock(reader, this.levdata));
						continue;
					case Level.ObjectId.Sign:
						this.objects.Add(new Sign(reader, this.levdata));
						continue;
					case Level.ObjectId.CogWheel:
						this.objects.Add(new CogWheel(reader, this.levdata));
						continue;
					case Level.ObjectId.MiniCog:
						this.objects.Add(new MiniCog(reader, this.levdata));
						continue;
					case Level.ObjectId.Rack:
						this.objects.Add(new Rack(reader, this.levdata));
						continue;
					case Level.ObjectId.PowerUp:
						this.objects.Add(new PowerUp(reader, this.levdata));
						continue;
					case Level.ObjectId.RopeBlock:
						this.objects.Add(new RopeBlock(reader, this.levdata));
						continue;
					case Level.ObjectId.CurvePath:
						this.objects.Add(new CurvePath(reader, this.levdata));
						continue;
					case Level.ObjectId.Valve:
						this.objects.Add(new Valve(reader, this.levdata));
						continue;
					case Level.ObjectId.DigPoint:
						this.objects.Add(new Set3Boss_DigPoint(reader, this.levdata));
						continue;
					case Level.ObjectId.Zombie:
						this.objects.Add(new Zombie(reader, this.levdata));
						continue;
					case Level.ObjectId.Outlet:
						this.objects.Add(new Outlet(reader, this.levdata));
						continue;
					case Level.ObjectId.DecorGeneral:
						this.objects.Add(new Decor(reader, true, this.levdata));
						continue;
					case Level.ObjectId.RedEyes:
						this.objects.Add(new RedEyes(reader, this.levdata));
						continue;
					case Level.ObjectId.Chain:
						this.objects.Add(new Chain(reader, this.levdata));
						continue;
					case Level.ObjectId.EvilRobot:
						this.objects.Add(new EvilRobot(reader, this.levdata));
						continue;
					case Level.ObjectId.MapDoor:
						MapDoor mapdoor = new MapDoor(reader, savegame0, savegame1, this.levdata);
						this.objects.Add(mapdoor);
						continue;
					case Level.ObjectId.Painting:
						Set2Boss_Painting painting = new Set2Boss_Painting(reader, this.levdata);
						this.objects.Add(painting);
						continue;
					case Level.ObjectId.BigMapDoor:
						BigMapDoor bigmapdoor = new BigMapDoor(reader, savegame0, savegame1, this.levdata);
						this.objects.Add(bigmapdoor);
						continue;
					case Level.ObjectId.Torch:
						this.objects.Add(new Torch(reader, this.levdata));
						continue;
				}
				continue;
			}
			// In two-player mode every loaded player is active. Otherwise only players[curplay]
			// is, which throws if the file held no player.
			if (Global.twoplayer)
			{
				foreach (Player current in this.players)
				{
					current.Active = true;
				}
			}
			else
			{
				this.players[this.curplay].Active = true;
			}
			if (reload)
			{
				foreach (GameObject current2 in this.objects)
				{
					if (current2.Popable)
					{
						current2.StarAppear = true;
					}
				}
			}
		}

		/// <summary>
		/// Rebuilt every frame by UpdateInternal. idmap maps an object id to its current index in
		/// objects, with -1 for absent ids. An object whose id is larger than the size fixed on the
		/// first call is left out of the map.
		/// </summary>
		protected GameObjects GetObjectsClass()
		{
			int maxid;
			if (this.objectstore == null)
			{
				this.objectstore = new GameObjects();

				maxid = 0;
				for (int i = 0; i < this.objects.Count; i++)
				{
					if (maxid < this.objects[i].Id)
					{
						maxid = this.objects[i].Id;
					}
				}
				// Sized so the largest id is a valid index, so a largest id of 12 gives 13 slots.
				this.objectstore.idmap = new int[maxid + 1];
			}
			else
			{
				maxid = this.objectstore.idmap.Length - 1;
			}
			this.objectstore.all = this.objects;
			this.objectstore.solid = new List<GameObject>();
			this.objectstore.rotates = this.rotates;
			this.objectstore.players = this.players;

			// Every slot is cleared before remapping, because indices shift as objects are added
			// and removed between frames.
			for (int i = 0; i <= maxid; i++)
			{
				this.objectstore.idmap[i] = -1;
			}

			for (int i = 0; i < this.objects.Count; i++)
			{
				if (this.objects[i].Id != -1 && this.objects[i].Id <= maxid)
				{
					this.objectstore.idmap[this.objects[i].Id] = i;
				}
			}

			// The solid list is a fresh subset for this frame, taken in objects order.
			foreach (GameObject gameObject in this.objects)
			{
				if (gameObject.Solid == true)
				{
					this.objectstore.solid.Add(gameObject);
				}
			}
			return this.objectstore;
		}
		
		/// <summary>
		/// Any gem not yet collected, or any CagedGem still present, blocks the win. With neither
		/// left, the level is Completed. NoWin levels never win through this test.
		/// </summary>
		protected virtual Level.LevelWonType LevelWon()
		{
			bool won = true;
			if ((this.flags & Level.Flags.NoWin) != Level.Flags.None)
			{
				return Level.LevelWonType.NotYet;
			}
			Gem gem;
			CagedGem cagem;
			foreach (GameObject gameObject in this.objects)
			{
				gem = (gameObject as Gem);
				cagem = (gameObject as CagedGem);
				if ((gem != null && !gem.CollectedAtSomePoint) || cagem != null)
				{
					won = false;
				}
			}
			if (won)
			{
				return Level.LevelWonType.Completed;
			}
			return Level.LevelWonType.NotYet;
		}

		/// <summary>
		/// Starts the same burst and reload sequence as a death, but without the death sound.
		/// </summary>
		public void Restart()
		{
			this.state = Level.State.Dying;
			this.CreatePopList();
		}
		
		/// <summary>
		/// Returns null to stay in this scene, or a Back result once the level reloads, is won or
		/// quits. The pause menu runs inside this scene through menuscenes. Outside live
		/// multiplayer the game freezes while it is open. In live multiplayer play continues with
		/// player input blocked.
		/// </summary>
		public override GameScene.Result Update()
		{
			if (playbackground == true)
			{
				playbackground = false;
				PlayBackground();
			}
			if (demo == false)
			{
				// The base scene may consume the frame. Demo levels skip this.
				if (this.UpdateBase())
				{
					return null;
				}
			}

			if (this.menuscenes != null)
			{
				// A false return means the menu has closed. Its chosen action is read before the
				// references are cleared, and Resume is used when there was no PauseMenu.
				if (this.menuscenes.Update() == false)
				{
					PauseMenu.Action action = PauseMenu.Action.Resume;
					if (this.pausemenu != null)
					{
						action = this.pausemenu.action;
					}
					this.pausemenu = null;
					this.menuscenes = null;
					Global.soundman.Pause = false;

					if (action == PauseMenu.Action.Restart)
					{
						this.Restart();
					}
					if (action == PauseMenu.Action.Quit)
					{
						return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.CircleIn);
					}
					if (action == PauseMenu.Action.MainMenu)
					{
						// Records the match as a quit by this player before leaving the ranked
						// session.
						this.SaveMatchResultAndSendToLeaderboard(false, true, false, false);
						MultiplayerService.QuitRankedMatch();
						MultiplayerService.Shutdown();

						if (MultiplayerService.inviteJoinAcceptedSeq != 0)
						{
							MultiplayerService.inviteJoinAcceptedSeq = 0;
							MultiplayerService.inviteJoinTrigger = false;
							return new GameScene.Result(GameScene.Result.Value.TitleScreen, GameScene.Result.Transition.None);
						}

						return new GameScene.Result(GameScene.Result.Value.MainMenu, GameScene.Result.Transition.None);
					}
				}
				// Pressing Pause again closes the menu directly, and Input.Clear stops the same
				// press from reopening it.
				if (Input.GameKeyUp(DemoScene.Player, Input.GameKey.Pause, true))
				{
					this.menuscenes.Collapse();
					this.pausemenu = null;
					this.menuscenes = null;
					Global.soundman.Pause = false;
					Input.Clear();
				}
				if (!MultiplayerService.liveMultiPlayer)
				{
					return null;
				}
				for (int index = 0; index < this.players.Count; index++)
				{
					this.players[index].BlockInput = true;
				}
			}
			int numupdates = 1;
			if (demo == false)
			{
				for (int i = 0; i < this.players.Count; i++)
				{
					bool pause = false;
					// Auto-pause applies only outside live multiplayer and when the level allows
					// it. It triggers when the guide is open for the first player or when any
					// player's controller is disconnected. A Pause press works in every mode.
					if ((this.flags & Level.Flags.NoAutoPause) == Level.Flags.None
						&& !MultiplayerService.liveMultiPlayer
						&& !MultiplayerService.iAmOrWasTheClient1
						)
					{
						if (Global.GuideVisible && i == 0)
						{
							pause = true;
						}
						if (!Input.IsConnected(this.players[i].PlayerNumber))
						{
							pause = true;
						}
					}
					if (Input.GameKeyUp(this.players[i].PlayerNumber, Input.GameKey.Pause, true))
					{
						pause = true;
					}
					// The menu opens only during normal play, never during the death or win
					// animation, and it belongs to the player who caused it.
					if (pause == true && this.state == Level.State.Normal)
					{
						Global.soundman.Pause = true;
						this.pausemenu = new PauseMenu(this.pausemenutype, this.players[i].PlayerNumber);
						this.menuscenes = new SceneManager(this.pausemenu, true);
						return null;
					}
				}
				// On fast-forward levels, holding Action (both players' buttons in two-player
				// mode) runs two updates in this frame.
				if ((this.info.flags & LevelInfo.Flags.FastForward) != LevelInfo.Flags.None)
				{
					if (Global.twoplayer)
					{
						if (Input.GameKeyDown(0, Input.GameKey.Action, false) && Input.GameKeyDown(1, Input.GameKey.Action, false))
						{
							numupdates += 1;
						}
					}
					else if (Input.GameKeyDown(this.players[0].PlayerNumber, Input.GameKey.Action, false))
					{
						numupdates += 1;
					}
				}
			}
			// JustWon and None keep the scene running. The other results end it at once, even if a
			// second fast-forward update was due.
			while (numupdates > 0)
			{
				this.result = this.UpdateInternal();
				if (this.result == Level.UpdateAction.Quit || this.result == Level.UpdateAction.Won ||
					this.result == Level.UpdateAction.Reload)
				{
					return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.CircleIn);
				}
				numupdates--;
			}
			return null;
		}

		/// <summary>
		/// Ambient loops are chosen by the map's graphics set, with extra loops when updrafts or
		/// lava were found during the scan.
		/// </summary>
		private void PlayBackground()
		{
			if (this.map.GfxSet == 0)
			{
				Global.soundman.PlaySound("DungeonBG");
			}
			else if (this.map.GfxSet == 1)
			{
				Global.soundman.PlaySound("ClocktowerAmbience");
			}
			else if (this.map.GfxSet == 2)
			{
				Global.soundman.PlaySound("GalleryAmb");
			}
			else if (this.map.GfxSet == 3)
			{
				Global.soundman.PlaySound("GraveyardBG");
			}
			else if (this.map.GfxSet == 4)
			{
				Global.soundman.PlaySound("BoilerRoomBG");
			}
			if ((this.flags & Level.Flags.Updraft) != Level.Flags.None)
			{
				Global.soundman.PlaySound("Upstream");
			}
			if ((this.flags & Level.Flags.Lava) != Level.Flags.None)
			{
				Global.soundman.PlaySound("LavaBG");
			}
		}

		/// <summary>
		/// Order matters here. The time slip can swallow the whole frame. The win check runs before
		/// objects move. The finish animation may end the scene before anything else updates.
		/// Objects update in list order against a snapshot built at the start. Rotations are
		/// skipped while dying.
		/// </summary>
		protected virtual Level.UpdateAction UpdateInternal()
		{
			GameObject.UpdateAction action;
			Level.UpdateAction result = Level.UpdateAction.None;

			if (levdata.timeslipping && this.UpdateTimeSlip())
			{
				return Level.UpdateAction.None;
			}
			// Counts frames within the current time-slip period. It is reset to -1 when a rewind
			// completes.
			levdata.gameFrame++;
			if (this.state == Level.State.Normal && this.LevelWon() != Level.LevelWonType.NotYet)
			{
				result = Level.UpdateAction.JustWon;
				this.LevelJustWon();
			}

			if (this.state == Level.State.Dying || this.state == Level.State.Won)
			{
				Level.UpdateAction tempresult = this.UpdateLevelFinish();
				if (tempresult != Level.UpdateAction.None)
				{
					return tempresult;
				}
			}
			else
			{
				// Time only accrues during normal play, so the timers freeze during the finish
				// animation.
				this.timetaken += Global.elapseTime;
			}
			this.map.Update();
			this.SetViewPos(false);
			GameObjects objectsclass = this.GetObjectsClass();
			for (int i = 0; i < this.objects.Count; i++)
			{
				if (MultiplayerService.liveMultiPlayer)
				{
					MultiplayerMessages.WasThereAMessageForThisBeastie(this.objects[i], objectsclass, this.levdata);
				}
				
				// While dying, only objects marked AlwaysUpdate keep moving.
				if (this.state != Level.State.Dying || this.objects[i].AlwaysUpdate)
				{
					GameObject updated = this.objects[i];
					action = updated.Update(this.map, objectsclass);
					// Checked before the Remove handling, while index i still refers to the
					// updated object.
					if ((action & GameObject.UpdateAction.NetworkDeathMessageReceived) != GameObject.UpdateAction.None)
					{
						this.PlayerDied(this.objects[i] as Player, true, objectsclass);
					}
					if ((action & GameObject.UpdateAction.Remove) != GameObject.UpdateAction.None)
					{
						// Index i now refers to the next object; the Death and GemBlobs checks
						// below still apply to the object that was updated.
						this.objects.RemoveAt(i--);
					}
					// Only the first death counts, because PlayerDied switches the state away from
					// Normal. Non-player objects reach PlayerDied as a null Player.
					if ((action & GameObject.UpdateAction.Death) != GameObject.UpdateAction.None &&
						this.state == Level.State.Normal)
					{
						this.PlayerDied(updated as Player, false, objectsclass);
					}
					// The burst is appended at the end, so it is updated later in this same loop.
					if ((action & GameObject.UpdateAction.GemBlobs) != GameObject.UpdateAction.None)
					{
						this.objects.Add(new GemBurst(updated, GemBurst.Type.SmallBurst, this.levdata));
						this.blurring.Boost();
					}
				}
			}

			if (MultiplayerService.liveMultiPlayer)
			{
				MultiplayerMessages.AnyOtherMessagesForBeasties(objectsclass, this.levdata);
			}
			
			// A player that drops its rope hands it to the level, which keeps it until Finish
			// reports it done.
			for (int i = 0; i < this.players.Count; i++)
			{
				MagicRope playerrope = this.players[i].LoseRope(false);
				if (playerrope != null)
				{
					this.rope = playerrope;
				}
			}
			if (this.rope != null && this.rope.Finish(this.levdata))
			{
				this.rope = null;
			}

			for (int i = 0; i < this.objects.Count; i++)
			{
				// While dying, only gem bursts get their post-update.
				if (this.state != Level.State.Dying || this.objects[i] is GemBurst)
				{
					this.objects[i].PostUpdate(this.map, objectsclass);
				}
			}

			// The clock fades while any player's screen position overlaps it.
			if (this.clock != null)
			{
				this.clock.fade = false;
				for (int i = 0; i < this.players.Count; i++)
				{
					Vector2 playerpos = this.map.WorldToScreen(this.players[i].Centre);
					if (this.clock.OverlapsClock(playerpos))
					{
						this.clock.fade = true;
					}
				}
				// The hand makes one full turn per time-slip period, so halfway through the period
				// it points at π.
				this.clock.handangle = MathHelper.TwoPi * this.levdata.gameFrame / Global.TIMESLIP_LENGTH;
				this.clock.Update();
			}
			this.blurring.Update();
			this.heathaze.Update();
			if (this.state == Level.State.Dying)
			{
				return result;
			}
			this.UpdateRotates();
			return result;
		}

		/// <summary>
		/// The base version ignores which player died and whether the message came from the
		/// network. It always runs KillPlayer.
		/// </summary>
		protected virtual void PlayerDied(Player play, bool networkDeathMessage, GameObjects gameObjects)
		{
			KillPlayer();
		}
		
		protected void KillPlayer()
		{
			Global.soundman.PlaySound("death");
			this.state = Level.State.Dying;
			this.CreatePopList();
		}
		
		/// <summary>
		/// In two-player mode the camera centres on the box around both players, and zooms out to
		/// fit it plus a 15-unit margin at 32 pixels per unit, capped at 0.8. For example, at 1280
		/// wide with players 25 units apart, 1280/(40×32) gives 1.0, which is then capped to 0.8.
		/// In single-player mode it follows players[curplay] with zoom scaled to the viewport
		/// height.
		/// </summary>
		private void SetViewPos(bool absolute)
		{
			Vector2 objpos = Vector2.Zero;
			if (this.players.Count == 0)
			{
				return;
			}
			float scale;
			if (Global.twoplayer)
			{
				// The starting corners are inverted (1024 and 0) so the first player's position
				// replaces both of them.
				Vector2 topleft = new Vector2(1024f);
				Vector2 botright = new Vector2(0f);
				for (int i = 0; i < this.players.Count; i++)
				{
					Vector2 playerpos = this.players[i].Centre;
					if (topleft.X > playerpos.X)
					{
						topleft.X = playerpos.X;
					}
					if (topleft.Y > playerpos.Y)
					{
						topleft.Y = playerpos.Y;
					}
					if (botright.X < playerpos.X)
					{
						botright.X = playerpos.X;
					}
					if (botright.Y < playerpos.Y)
					{
						botright.Y = playerpos.Y;
					}
				}
				if (topleft.X < 0.0f)
				{
					topleft.X = 0.0f;
				}
				if (topleft.Y < 0.0f)
				{
					topleft.Y = 0.0f;
				}
				if (botright.X > this.map.MapWidth)
				{
					botright.X = (float)this.map.MapWidth;
				}
				if (botright.Y > this.map.MapHeight)
				{
					botright.Y = (float)this.map.MapHeight;
				}
				float difx = botright.X - topleft.X;
				float dify = botright.Y - topleft.Y;
				float txscale = (float)Global.screenWidth / ((15.0f + difx) * 32.0f);
				float tyscale = (float)Global.screenHeight / ((15.0f + dify) * 32.0f);
				if (txscale > tyscale)
				{
					scale = tyscale;
				}
				else
				{
					scale = txscale;
				}
				if (scale > 0.8f)
				{
					scale = 0.8f;
				}
				objpos.X = topleft.X + difx / 2.0f;
				objpos.Y = topleft.Y + dify / 2.0f;
			}
			else
			{
				// A player Scale of 1 gives 1.0 before height scaling, and a 720-pixel viewport
				// then gives about 0.70.
				scale = 0.5f + 0.5f / this.players[this.curplay].Scale;
				scale *= (float)Global.graphics.GraphicsDevice.Viewport.Height / 1024.0f;
				objpos = this.players[this.curplay].Centre;
			}
			this.map.SetViewPos(objpos, scale, absolute);
		}

		/// <summary>
		/// Taken from objects at the moment the death or win starts, so objects added later, such
		/// as bats and bursts, are not popped.
		/// </summary>
		private void CreatePopList()
		{
			this.poplist = new List<GameObject>();
			for (int i = 0; i < this.objects.Count; i++)
			{
				if (this.objects[i].Popable == true)
				{
					this.poplist.Add(this.objects[i]);
				}
			}
		}

		/// <summary>
		/// Returns true to freeze the rest of the frame. When gameFrame reaches the last frame of
		/// the period in normal play, the rewind starts. The hand winds back 0.2 radians per frame
		/// until the clock zooms in. Then gameFrame is reset to -1, and the frame continues so it
		/// becomes 0. After that, frames freeze again until the zoom-out finishes.
		/// </summary>
		private bool UpdateTimeSlip()
		{
			if (timeslipping)
			{
				// Once the period has restarted at frame 0, the hand snaps to zero as soon as it
				// is within 0.2 of it.
				if (this.levdata.gameFrame != 0 || FltCmp.GT(this.clock.handangle, 0.2f))
				{
					this.clock.handangle = Global.AngleInRange(this.clock.handangle - 0.2f);
				}
				else
				{
					this.clock.handangle = 0.0f;
				}
				Clock.UpdateAction clockAction = this.clock.Update();
				if (clockAction == Clock.UpdateAction.ZoomedIn)
				{
					this.clock.Zoom(false);
					this.levdata.gameFrame = -1;
				}
				else if (clockAction == Clock.UpdateAction.ZoomedOut)
				{
					this.timeslipping = false;
				}
				else
				{
					return true;
				}
			}
			if (this.levdata.gameFrame + 1 == Global.TIMESLIP_LENGTH && this.levdata.timeslipping && this.state == Level.State.Normal)
			{
				if (tswarncue != null)
				{
					tswarncue.Stop(false);
				}
				Global.soundman.PlaySound("back_in_time");
				this.timeslipping = true;
				this.clock.Zoom(true);
				return true;
			}
			// The warning cue is kept so the rewind can stop it if it is still playing.
			if (this.levdata.gameFrame == Global.TIMESLIP_LENGTH - Global.TIMESLIP_WARN)
			{
				tswarncue = Global.soundman.PlaySound("TimeTravel_Warning");
			}
			return false;
		}

		/// <summary>
		/// The shockwave, once started, widens by 0.02 per frame. The burst ring widens by 2 units
		/// per frame around players[curplay]. Each popable object inside the ring bursts: a player
		/// becomes 30 bats and anything else becomes a gem burst. Once none remain, finishCount
		/// counts down to end the scene.
		/// </summary>
		private Level.UpdateAction UpdateLevelFinish()
		{
			if (this.shockdist > 0.0f)
			{
				this.shockdist += 0.02f;
			}
			this.deathradius += 2f;
			for (int i = 0; i < this.poplist.Count; i++)
			{
				// With no players there is no centre, so every remaining object pops at once.
				if (this.players.Count == 0 || Vector2.Distance(this.players[this.curplay].Pos, this.poplist[i].Pos) < this.deathradius)
				{
					if (this.poplist[i] is Player)
					{
						for (int j = 0; j < 30; j++)
						{
							this.objects.Add(new Bat(this.poplist[i].Centre, this.poplist[i].Scale, this.levdata));
						}
					}
					else
					{
						this.objects.Add(new GemBurst(this.poplist[i], GemBurst.Type.SmallBurst, this.levdata));
					}
					this.poplist[i].Popped();
					this.objects.Remove(this.poplist[i]);
					this.poplist.RemoveAt(i);
				}
			}
			// The countdown only starts after the last pop, because the decrement sits behind the
			// emptiness check. It ends the level FINISH_COUNT_WIN frames later with Reload after a
			// death and Won otherwise.
			if (this.poplist.Count == 0 && --this.finishCount == 0)
			{
				if (this.state == Level.State.Dying)
				{
					return Level.UpdateAction.Reload;
				}
				return Level.UpdateAction.Won;
			}
			return Level.UpdateAction.None;
		}

		/// <summary>
		/// Every player is taken out of objects and replaced by 30 bats carrying the player's
		/// velocity. CreatePopList runs afterwards, so players are not in the pop list. Up to two
		/// shockwave centres are placed at players whose screen position is inside a margin of 0.2
		/// screen around the view, as fractions of the screen size.
		/// </summary>
		private void LevelJustWon()
		{
			Global.soundman.PlaySound("LevelComplete");
			// Only the first player's rope is kept, and it fades out.
			this.rope = this.players[0].LoseRope(true);
			if (this.rope != null)
			{
				this.rope.DeadFade = true;
			}
			this.state = Level.State.Won;
			this.finishCount = FINISH_COUNT_WIN;
			foreach (Player current in this.players)
			{
				for (int i = 0; i < 30; i++)
				{
					this.objects.Add(new Bat(current.Centre, current.Vector, current.Scale, this.levdata));
				}
				this.objects.Remove(current);
			}
			this.CreatePopList();
			int shocks = 0;
			for (int j = 0; j < this.players.Count; j++)
			{
				Vector2 res = this.map.WorldToScreen(this.players[j].Centre);
				res.X /= (float)Global.screenWidth;
				res.Y /= (float)Global.screenHeight;
				if (res.X >= -0.2f && res.X < 1.2f && res.Y >= -0.2f && res.Y < 1.2f && shocks < 2)
				{
					GfxMain.Effects.shocktrans.Parameters["center" + shocks].SetValue(res);
					shocks++;
				}
			}
			GfxMain.Effects.shocktrans.Parameters["shocks"].SetValue(shocks);
			this.shockdist = 0.01f;
		}

		/// <summary>
		/// The Start state pre-rotates every object. The FlipMap state rotates the map, then every
		/// object again, and updates rotatedAngle. A Done rotation is removed, with i-- so the next
		/// entry is not skipped.
		/// </summary>
		protected virtual void UpdateRotates()
		{
			for (int i = 0; i < this.rotates.Count; i++)
			{
				MapRotation rot = this.rotates[i];
				MapRotation.State state;
				state = rot.Update();
				switch (state)
				{
					case MapRotation.State.Start:
						foreach (GameObject current in this.objects)
						{
							current.Rotate(rot, true);
						}
						break;
					case MapRotation.State.FlipMap:
						this.map.Rotate(rot);
						foreach (GameObject current2 in this.objects)
						{
							current2.Rotate(rot, false);
						}
						if (rot.Clockwise == true)
						{
							rotatedAngle++;
						}
						else
						{
							rotatedAngle--;
						}
						// An anticlockwise turn from 0 gives -1, and -1 & 3 is 3 in two's
						// complement, so the value wraps correctly.
						rotatedAngle = rotatedAngle & 3; // keeps [0..3]						
						break;
					case MapRotation.State.Done:
						if (MultiplayerService.liveMultiPlayer)
						{
							MultiplayerService.rotateCompleted = true;
						}
						
						this.rotates.RemoveAt(i--);
						break;
				}
			}
		}

		/// <summary>
		/// Every pass draws into the next free render target. The finished frame is handed back
		/// through target, and true tells the caller a frame was produced.
		/// </summary>
		public override bool Draw(out Texture2D target)
		{
			target = null;
			this.SwitchTarget();
			Global.graphics.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0f, 0);
			this.DrawLevel();
			this.DrawWithEffect();
			this.DrawOverlay();
			if (this.menuscenes != null)
			{
				this.menuscenes.DrawOver();
			}
			base.DrawBase();
			Global.graphics.GraphicsDevice.SetRenderTarget(null);
			target = RenderTargetMan.GetTarget(RenderTargetMan.Type.Current);
			return true;
		}

		/// <summary>
		/// Layers go back to front: map background, object backgrounds, map, heat haze, rope,
		/// object midgrounds, map foreground, object foregrounds. Each object layer is drawn in two
		/// batches, first with false and then with true, so the second pass always lands over the
		/// first.
		/// </summary>
		protected void DrawLevel()
		{
			RenderOpts opts;
			opts.masked = this.batch;
			// Level 85 alone passes true to the background draw.
			this.map.DrawBackGround(opts, this.levelnumber == 85);
			Global.graphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
			this.batch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
			foreach (GameObject current in this.objects)
			{
				current.DrawBackGround(opts, this.map, false);
			}
			this.batch.End();
			this.batch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
			foreach (GameObject current2 in this.objects)
			{
				current2.DrawBackGround(opts, this.map, true);
			}
			this.batch.End();
			this.map.Draw(opts);
			// The scene drawn so far is copied into a fresh target, and each haze strip then
			// distorts it using that copy as its source.
			if (this.heathazes != null)
			{
				Texture2D target = this.SwitchTarget();
				this.batch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
				this.batch.Draw(target, Vector2.Zero, Color.White);
				this.batch.End();
				for (int i = 0; i < this.heathazes.Length; i++)
				{
					this.heathaze.Draw(target, this.map, this.heathazes[i]);
				}
			}
			if (this.rope != null)
			{
				this.rope.Draw(this.map);
			}
			this.batch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
			foreach (GameObject current3 in this.objects)
			{
				current3.DrawMidGround(opts, this.map, false);
			}
			this.batch.End();
			this.batch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
			foreach (GameObject current4 in this.objects)
			{
				current4.DrawMidGround(opts, this.map, true);
			}
			this.batch.End();
			this.map.DrawForeground(opts);
			this.batch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
			foreach (GameObject current5 in this.objects)
			{
				current5.DrawForeGround(opts, this.map, false);
			}
			this.batch.End();
			this.batch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
			foreach (GameObject current6 in this.objects)
			{
				current6.DrawForeGround(opts, this.map, true);
			}
			this.batch.End();
		}

		/// <summary>
		/// While a shockwave is active, the scene is redrawn through the shockwave technique. Its
		/// ring widens as shockdist grows, while its strength falls from 3 toward 0 as shockdist
		/// nears 1. For example, at shockdist 0.81, width is 0.6075 and mag is 0.57.
		/// </summary>
		protected void DrawWithEffect()
		{
			if (this.shockdist > 0f)
			{
				Texture2D target = this.SwitchTarget();
				Effect shocktrans = GfxMain.Effects.shocktrans;
				this.batch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
				shocktrans.CurrentTechnique = shocktrans.Techniques["Shockwave"];
				shocktrans.Parameters["width"].SetValue(this.shockdist * 0.75f);
				shocktrans.Parameters["mag"].SetValue(3f - this.shockdist * 3f);
				shocktrans.CurrentTechnique.Passes[0].Apply();
				this.batch.Draw(target, Vector2.Zero, Color.White);
				this.batch.End();
			}
			// The frame is marked as the finished scene before the overlay, then copied forward so
			// the overlay draws on top of a copy.
			RenderTargetMan.MarkCurrentAsScene();

			Texture2D sceneTexture = this.SwitchTarget();
			this.batch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
			this.batch.Draw(sceneTexture, Vector2.Zero, Color.White);
			this.batch.End();
		}

		protected virtual void DrawOverlay()
		{
			this.batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			if (this.clock != null)
			{
				Color colour = Color.White;
				// When the first player has used the maximum number of echoes, the clock flashes
				// pink. The tint toggles every 8 frames as bit 3 of gameFrame flips.
				if (this.players[0].NumEchoes == Global.TIMESLIP_MAX && (this.levdata.gameFrame & 8) == 0)
				{
					colour = new Color(255, 128, 128, 255);
				}
				this.clock.Draw(this.batch, colour);
			}

			this.batch.End();

			// The elapsed timer sits at y 50, and the countdown sits 40 below it when both are
			// shown.
			float timeYpos = 50f;
			if ((this.flags & Level.Flags.TimeUp) != Level.Flags.None)
			{
				this.DrawTime(timeYpos, false);
				timeYpos += 40.0f;
			}
			if ((this.flags & Level.Flags.TimeDown) != Level.Flags.None)
			{
				this.DrawTime(timeYpos, true);
			}
		}

		/// <summary>
		/// Directs drawing to the next free target and returns the previous current one, so its
		/// contents can be drawn back in as a texture.
		/// </summary>
		private Texture2D SwitchTarget()
		{
			RenderTarget2D cur = RenderTargetMan.GetTarget(RenderTargetMan.Type.Current);
			RenderTarget2D nextfree = RenderTargetMan.GetTarget(RenderTargetMan.Type.NextFree);
			Global.graphics.GraphicsDevice.SetRenderTarget(nextfree);
			if (cur != null)
				return cur;
			else
				return null;
		}

		private void DrawTime(float ypos, bool timeleft)
		{
			Vector2 timerPos = Vector2.Zero;
			this.batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			TimeSpan time;
			if (timeleft)
			{
				time = GetTimeLeft();
			}
			else
			{
				time = timetaken;
			}
			// In live multiplayer, a non-host shows the minutes and seconds synced over the
			// network instead of its local timer.
			if (MultiplayerService.liveMultiPlayer && !MultiplayerService.AmITheHost())
			{
				time = new TimeSpan(0, MultiplayerService.timeLeftMins, MultiplayerService.timeLeftSecs);
			}
			timerPos.X = Global.screenWidth / 2.0f;
			timerPos.Y = ypos;
			TimeSpan? text = null;
			Color colour = Color.Red;
			// A countdown at zero passes no time value and keeps the red colour. Anything else is
			// drawn in the game's green.
			if (!timeleft || time.Ticks > 0L)
			{
				text = new Nullable<TimeSpan>(time);
				colour = Global.shuggygreen;
			}
			TextMan.DrawTime(this.batch, timerPos, text, colour, TextMan.DrawFlags.HorCentre);
			this.batch.End();
		}

		/// <summary>
		/// Clamped so the countdown never shows a negative value.
		/// </summary>
		protected TimeSpan GetTimeLeft()
		{
			TimeSpan rvalue = (timelimit - timetaken);
			if (rvalue.TotalMilliseconds > 0)
			{
				return rvalue;
			}

			return TimeSpan.Zero;
		}

		public TimeSpan GetTimeTaken()
		{
			return this.timetaken;
		}
		
		/// <summary>
		/// Re-arms the ambient loops, which YoureDone or another scene may have stopped.
		/// </summary>
		public override GameScene.Result BackToYou()
		{
			this.playbackground = true;
			return base.BackToYou();
		}
		
		public override void YoureDone()
		{
			Global.soundman.KillSounds();
			if (this.pausemenu != null)
			{
				this.pausemenu.YoureDone();
			}
			base.YoureDone();
		}
		
		/// <summary>
		/// Only ranked sessions with match info are recorded. The record keeps a pessimistic loss:
		/// prematch books a loss in advance and sets matchAdjustedScores. A later result or quit
		/// settles that loss once, which clears the flag. For example, 5 wins and 3 losses become 5
		/// and 4 before the match, and 6 and 3 after a win.
		/// </summary>
		public void SaveMatchResultAndSendToLeaderboard(bool p1win, bool i_quit, bool you_quit, bool prematch)
		{
			SaveGame.MatchInfo minfo = null;
			if (MultiplayerService.XBLASessionType == NetworkSessionType.Ranked)
			{
				minfo = savegame0.GetMatchInfo(true);
			}
			if (minfo == null) {
				return;
			}

			Trace.WriteLine(string.Format("SaveMatchResultAndSendToLeaderboard {0} {1} {2} {3}", p1win, i_quit, you_quit, prematch));
			
			if (prematch == true)
			{
				MultiplayerService.matchAdjustedScores = true;
				
				minfo.losses++;
			}
			else if (i_quit == true)
			{
				// If this player quits, the pre-booked loss stands. Without a pending adjustment
				// there is nothing to settle.
				if (MultiplayerService.matchAdjustedScores == false)
				{
					return;
				}
				MultiplayerService.matchAdjustedScores = false;
			}
			else if (you_quit == true)
			{
				// If the opponent quits, the pre-booked loss is taken back, so the match counts as
				// neither a win nor a loss.
				if (MultiplayerService.matchAdjustedScores == false)
				{
					return;
				}
				MultiplayerService.matchAdjustedScores = false;

				minfo.losses--;
			}
			else
			{
				// With a real result, the host wins when p1win is true and the client wins
				// otherwise. The loser keeps the pre-booked loss.
				MultiplayerService.matchAdjustedScores = false;
				
				bool iamhost = true;
				if (MultiplayerService.AmITheClient())
				{
					iamhost = false;
				}

				if (p1win == true)
				{
					if (iamhost == true)
					{
						minfo.wins++;
						minfo.losses--; // undo the end of match bump since we have a result
					}
				}
				else // other player won
				{
					if (iamhost == false)
					{
						minfo.wins++;
						minfo.losses--; // undo the end of match bump since we have a result
					}
				}
			}

			// send this result for end of match
			if (prematch == false)
			{
				// Only settled results are posted. The prematch loss stays local until the match
				// ends.
				LeaderboardService.SendMyScore(1, minfo.wins, minfo.losses);
			}
			
			// ... and save the result ...
			if (i_quit == false)
			{
				// A player who quit is not saved here. Otherwise the save happens only when no
				// achievement save is already in progress.
				if (Achievements.saveDataStarted == false)
				{
					Save(0);
				}
			}
		}
	}
}
