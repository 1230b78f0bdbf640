using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace ContentGen
{
    // Writes every placeholder content file the game loads into args[0].
    // Images are one flat colour each; sizes follow 32 px = one tile. "name00-06:WxH" stands for
    // name00 ... name06, each WxH.
    class Program
    {
        /// <summary>
        /// One entry may hold several space-separated specs. The entries are joined before
        /// expanding, so how they are broken across lines carries no meaning. Names are paths under
        /// args[0], without ".xnb".
        /// </summary>
        static readonly string[] Textures =
        {
            "gfx/map/edge00-12:32x32",
            "gfx/lava/heathazemap:128x128 gfx/lava/lavablob:32x32",
            "gfx/hexmap/background:1280x720 gfx/hexmap/player_shadow:64x64 gfx/hexmap/frame_enter:128x128",
            "gfx/player/vacuumblob:32x32 gfx/player/powerupblob:32x32 gfx/player/timeblob:32x32 gfx/player/recording:128x32",
            "gfx/player/ropetiles:32x16 gfx/raindrops:32x32 gfx/glowworm/glow_0000-0001:32x32",
            "gfx/objects/explosion:64x64 gfx/objects/smoke:64x64 gfx/objects/sparkle:32x32 gfx/objects/whiteblob:32x32",
            "gfx/objects/receiverdust:32x32 gfx/objects/receiverdust2:32x32 gfx/objects/star:32x32 gfx/objects/dust:32x32",
            "gfx/objects/steam:96x64 gfx/objects/cage:64x64",
            "gateways/background:1280x720",
            // ComicView's panel rectangles are in page pixels (up to 1679,2408): an A4 page at 150 dpi.
            "gfx/comic/shug00-09:1754x2480 gfx/comic/shug10:640x1080",
            "gfx/map/set0/lightshaft:64x64 gfx/map/set0/minibrick:8x8 gfx/map/set0/minispace:8x8",
            "gfx/map/set1/edgetl:8x8 gfx/map/set1/edget:8x8 gfx/map/set1/edgetr:8x8 gfx/map/set1/edgebl:8x8",
            "gfx/map/set1/edgeb:8x8 gfx/map/set1/edgebr:8x8 gfx/map/set1/edgelstep0-2:8x8 gfx/map/set1/edgerstep0-2:8x8",
            "gfx/map/set2/edgetl:8x8 gfx/map/set2/edget:8x8 gfx/map/set2/edgetr:8x8 gfx/map/set2/edgebl:8x8",
            "gfx/map/set2/edgeb:8x8 gfx/map/set2/edgebr:8x8",
            "gfx/coop/coopend_back:1280x720 gfx/coop/coopend_chars:384x512 gfx/coop/coopend_hands:384x256 gfx/coop/coopend_flash:64x64",
            "gfx/bosses/graveyard/crossglow:64x64 gfx/bosses/graveyard/ghostparticles:96x64",
            // Loaded by LoadingScreen: the title and the trial's offer screens.
            "gfx/titlescreen:1280x720 gfx/upsell/back:1280x720 gfx/upsell/fore:1280x720 gfx/upsell/frames0-2:768x224",
            "gfx/upsell/overlay00-01:640x96 gfx/upsell/overlay10-11:640x96 gfx/upsell/overlay20-21:640x96 gfx/upsell/fullversion:384x128",
        };

        // Every region of a sheet starts at (0,0): the texture is one colour, so regions may overlap.
        static readonly Dictionary<string, string> Sheets = new Dictionary<string, string>
        {
            ["gfx/mainsheet"] =
                // bricktiles and lavatiles are padded grids: 34 px cells give 32 px frames.
                "bricktiles:136x204 invwall:32x32 invwall_editor:32x32 lavatiles:136x136 spike:32x32 cagedgem_editor:32x32 dust:32x32 " +
                "spiderweb:64x64 cracksmall:32x32 sign_pointright:64x64 lavablock00-01:32x32 sign_pointdown:64x64 sign_shmoo:64x64 " +
                "fence:256x128 pillars00-05:128x256 players:192x128 exits:192x128 " +
                // Door origins: largedoors (96,130), largedoorbits y 158, doorbits y 120.
                "largedoors:768x800 largedoorbits:384x384 doorbits:256x256 dungeondoors:384x384 clockdoors:384x384 " +
                "gallerydoors:384x384 graveyarddoors:384x384 boilerdoors:384x384 " +
                "hexbacks:256x256 hexjoins:256x192 hexes:512x512 capturedtiles:384x256 battiles:128x192 block:32x32 " +
                "platformblock:64x32 cagedgemtiles:64x32 consumetiles:64x32 25top:128x32 25middle:128x32 25bottom:128x32 " +
                "critter0tiles:64x64 critter1tiles:64x64 critter2tiles:64x64 curveicon:32x32 door:32x64 redeyes:64x128 " +
                "friendtiles:256x192 gem:64x32 gemfxtiles:64x64 goblintiles:192x192 hotzone:64x64 kickdust:32x32 " +
                "glow_0000-0005:32x32 fishtiles:64x64 lavablob:32x32 lifehead:192x192 liftblock:64x32 cog00:128x128 " +
                "cog01-03:64x64 mozzytiles:64x64 platform00-01:96x32 playeronetiles:640x640 playertwotiles:640x640 " +
                "playerthreetiles:640x640 playerfourtiles:640x640 playerfivetiles:640x640 poweruptiles:96x96 " +
                "bigicon00-06:64x64 rack:64x64 rattiles:64x64 receiver:64x64 rock:32x32 ropeblockbase:64x64 " +
                "ropeblockcog:64x64 shmootiles:128x64 selectring:64x64 sign_seeme:64x64 sign_hitme:64x64 spider:64x64 " +
                "spikeball:64x64 facetiles:128x128 handtiles:64x64 switch:32x64 switch_glow:32x32 wasptiles:64x64 " +
                "zapdoortiles:96x96 imgtiles:576x576 actiontiles:288x288 plate:640x340 bigplate:720x420 " +
                "actionbutton_holder:146x146 guidearrow:64x64 timeachieve:64x64 charselect:256x256 shields:128x64 " +
                "bigchars:768x512 challengechars:256x192 largekeys:384x256 smallkeys:96x64 blackedge:32x32 " +
                "clock:128x128 clock_pointer:16x64",
            ["gfx/menusheet"] =
                // border_back and border_fore: 32 px cells (the box unit); border: 64 px cells (HelpBox).
                "border_back:96x96 border_back_alt:1024x640 border_fore:96x96 menu_selected:32x48 topper_exit:384x96 " +
                "topper_help:384x96 topper_main:384x96 topper_pause:384x96 topper_general:384x96 " +
                "topper_leaderboard:384x96 text_banner:512x64 cantfind_banner:512x64 button_banner:384x192 " +
                "buttons:96x144 volumebar:24x32 volumeicons:64x32 tab:256x192 heads:192x128 numbers:96x64 " +
                "divider:512x8 timer:64x64 waiting:128x64 linebreaker:512x32 tickbox_empty:32x32 " +
                "tickbox_selected:32x32 tickbox_tick:32x32 border:192x192 stick_left:36x36 button_a:36x36 " +
                "trigger_left:36x36 trigger_right:36x36 button_b:36x36 button_x:36x36 button_y:36x36 " +
                "button_back:36x36 button_start:36x36 controller:512x320 keys:512x320 key:64x64 volumeblob:24x24 " +
                "volumebracket:16x32 startplate:512x128 levelselect:256x192 gameplay:256x192 crediticons:256x128 " +
                "creditplate:512x96 shuggy_tutorial:256x256",
            ["gfx/set0sheet"] =
                "platformtex:128x128 brickdark:256x256 tendril:32x64 dungeon:64x32 walllight:64x128 spiderweb:64x64 " +
                "boards:96x32 crackbig:64x64 cracksmall:32x32 beam:128x32 beamsupport:32x64 bgornament00:64x64 " +
                "fgornament00:64x64 gap00-02:32x32 grunge00-05:64x64 window:64x64 venttentacle00-05:32x64 " +
                "gaptentacle00-01:32x64 pipes:128x128 vents:128x64 chain:32x32",
            ["gfx/set1sheet"] =
                "platformtex:128x128 brickdark:256x256 tendril:32x64 clocktower:64x32 bgcog:256x256 clockface:128x128 " +
                "bar:128x16 wiremast:32x128 wire:64x16 grunge00-01:64x64 raven00-01:32x32 fence:128x64 " +
                "crack00-02:32x32 cog00-01:64x64 cage:64x64 hangwire:16x64 hooks:96x32 signs:128x128 brackets:64x64 " +
                "bigboards:256x32 smallboards:128x64 vent00-01:64x64 pipe00-02:64x64 bighand:64x256 smallhand:64x192 " +
                "bighandflash:64x256 smallhandflash:64x192 bomb:64x64 robot:320x320 chuck:512x768 chuckbits:256x256 " +
                "chuckcog0-1:64x64",
            ["gfx/set2sheet"] =
                "platformtex:128x128 background:256x256 tendril:32x64 gallery:64x32 bust00-03:64x64 crack00-01:32x32 " +
                "frame00-05:64x64 shelf00-02:96x32 spiderweb00-03:64x64 frameblack0-2:64x64 framewhite0-1:64x64 " +
                "rope00-05:16x64 paintings:384x512 zapps:64x96 rush:384x512 peekup:384x384 peekdown:384x384 " +
                "zapped:384x384 fall:384x256",
            ["gfx/set3sheet"] =
                "platformtex:128x128 background:256x256 tendril:32x64 graveyard:64x32 tree00:128x192 bones00:64x32 " +
                "hand:32x32 grass0-3:64x32 bones01-03:64x32 tree01:128x192 box00-02:64x64 fog00-05:128x64 " +
                "roots00-05:64x64 stone00-03:64x64 torch00-04:32x64 digger:768x768 cross:128x96 moon:128x128 " +
                "zombie1-3:384x320 spawnsoil:64x32",
            ["gfx/set4sheet"] =
                "platformtex:128x128 background:256x256 tendril:32x64 boilerroom:64x32 pipes:160x160 door:64x96 " +
                "fan00-01:64x64 gap00-03:32x32 shelf00-03:96x32 sign00-01:64x64 vent00-01:64x64 pipe00-02:64x64 " +
                "vent02:64x64 furnace00-12:256x256 dial:64x64 hand:16x48 spark:256x192 flameblob:32x32 fire:128x128 " +
                "firehead:192x128 valve:192x192",
            ["gfx/headtoheadsheet"] =
                // winner_back, winner_num and winner_head share one frame size (256x128).
                "platformtex:128x128 background:256x256 tendril:32x64 headtohead:64x32 banner00-01:64x128 " +
                "outlet00-03:64x64 rip00-02:64x64 splat00-02:64x64 winner_back:512x384 winner_num:256x256 " +
                "winner_head:512x384 electrocute:192x192",
        };

        // Asset, techniques, parameters (name:m matrix, :t texture, :v2/:v4 vector, else a float).
        static readonly string[,] Effects =
        {
            { "particles", "Particle", "Projection:m Texture:t Scale Time MaxTime Alpha FadeInTime FadeOutTime StopTime Starting" },
            { "teleport", "Wobble", "Projection:m Texture:t Rotation Width Alpha TexMinX TexMaxX TexMinY TexMaxY HorScale" },
            { "vacuum", "Vacuum", "Projection:m Texture:t Time Fade" },
            { "powerup", "PowerUp", "Projection:m Texture:t Time Color:v4" },
            { "heathaze", "HeatHaze", "Projection:m DispMap:t Background:t UpOffset Fadey0 Fadey1 Fadexl0 Fadexl1 Fadexr0 Fadexr1" },
            { "rain", "Rain", "Projection:m Map:t RainDrops:t MapWidth MapHeight RainStep MaxStep XMove" },
            { "sparkletext", "SparkleText", "Projection:m Texture:t Scale Angle Alpha" },
            { "sparkletextcircle", "SparkleTextCircle", "Projection:m Texture:t TextTex:t Scale TextWidth TextHeight YOffset Angle Alpha" },
            { "sparkleline", "SparkleLine", "Projection:m" },
            { "receiver", "Dust", "Projection:m Texture:t Time" },
            { "textwave", "TextWave", "Projection:m" },
            { "gemburst", "GemBurst", "Projection:m Texture:t Scale Time Alpha" },
            { "circletrans", "CircleOut CircleIn", "Texture:t Time" },
            { "updraft", "Updraft", "Projection:m Texture:t Time" },
            { "lava", "Lava", "Projection:m Texture:t Time" },
            { "hotzone", "HotZone", "Projection:m Texture:t Time Alpha" },
            { "shockwave", "Shockwave", "Texture:t center0:v2 center1:v2 shocks width mag" },
        };

        /// <summary>
        /// Names are split on single spaces. A doubled space would give an empty name and a file
        /// "music/.xnb".
        /// </summary>
        static readonly string Music = "title_screen_loop Shuggy_Menu shuggy_bosses clock_tower gallery graveyard boiler_room Shuggy_Indoors Shuggy_Outdoors";

        /// <summary>
        /// The same single-space rule applies here.
        /// </summary>
        static readonly string Sounds =
            "back_in_time BoilerRoomBG BombBounce BombExplode ClocktowerAmbience CogsBig collecting_gem death DigUpZombie " +
            "drop_reciever DungeonBG flip_screen GalleryAmb get_big get_small GhostZapped GraveyardBG jump KeyFound_zoomin " +
            "KeyFound_zoomout kick_box land LavaBG LevelComplete MenuMove MenuSelect Mine_Hit mozzy PictureBounce Rat " +
            "RobotChicken_Die RobotChicken_SpawnRobot RobotChickenHit RobotChicklings Rope_Burst Rope_PickUp RopePulled " +
            "ScareZombie_bounce ScareZombie_Dying shmoo_breaks_cage shmoo_hit Spider Spikey_Fall StonePlatformMove " +
            "SwapShuggy SwitchDown SwitchUp teleport Teleporter_Plant TimeTravel_Warning UnlockDoor Upstream wasp ZapGhost " +
            "Zombie_HitByCross ZombieMoan StoneBlock_Lift StoneBlock_Place Cross_PickUp Cross_Plant";

        static void Main(string[] args)
        {
            // args[0] is required; without it this throws before anything is written.
            var xnb = new Xnb(args[0]);

            foreach (var (name, w, h) in Expand(string.Join(" ", Textures)))
                xnb.Texture(name, w, h);

            foreach (var sheet in Sheets)
            {
                // Every region sits at (0,0), so the sheet only has to be as wide as its widest
                // region and as tall as its tallest, taken separately. For gfx/mainsheet that is
                // 768 wide (largedoors, bigchars) and 800 tall (largedoors).
                var regions = Expand(sheet.Value);
                int w = 0, h = 0;
                foreach (var r in regions) { w = Math.Max(w, r.w); h = Math.Max(h, r.h); }
                xnb.SpriteSheet(sheet.Key, w, h, regions);
            }

            // Each row gives the asset name under fx/, its space-separated techniques and its
            // parameters.
            for (int i = 0; i < Effects.GetLength(0); i++)
                xnb.Effect("fx/" + Effects[i, 0], Effects[i, 1], Effects[i, 2]);

            // Tutorial cards leave a video at most 256 px wide (HelpBox.Create_Rotate) and 160 high
            // (Create_Zombie); the "Other Games" video is drawn at (650,180).
            for (int i = 0; i < 14; i++)
                xnb.Video("video/tutorial" + i.ToString("00"), 256, 144, 3000);
            // A video carries only width, height and length in milliseconds, so these values only
            // have to fit where the game draws them.
            xnb.Video("gateways/video", 480, 360, 5000);
            xnb.Video("video/upsell00", 640, 360, 9000);
            xnb.Video("video/upsell01", 640, 360, 9000);

            // Music tracks are one second of silence; sound effects are a quarter second.
            foreach (var name in Music.Split(' '))
                xnb.Sound("music/" + name, 1000);
            foreach (var name in Sounds.Split(' '))
                xnb.Sound("sound/" + name, 250);
        }

        // "a:WxH b00-02:WxH" -> (a,W,H), (b00,W,H), (b01,W,H), (b02,W,H)
        static List<(string name, int w, int h)> Expand(string spec)
        {
            var list = new List<(string, int, int)>();
            foreach (var item in spec.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                // The name group is lazy, so the digits before '-' go to the first bound:
                // "overlay10-11" gives name "overlay" with bounds 10 and 11. A name that ends in
                // digits without a range, such as "cog00", stays whole.
                var m = Regex.Match(item, @"^(.+?)(?:(\d+)-(\d+))?:(\d+)x(\d+)$");
                // An item without ":WxH" does not match. Its groups are then empty, so int.Parse
                // throws and the run stops.
                int w = int.Parse(m.Groups[4].Value), h = int.Parse(m.Groups[5].Value);
                if (!m.Groups[2].Success) { list.Add((m.Groups[1].Value, w, h)); continue; }
                // Each number is zero-padded to the digit count of the first bound.
                // "glow_0000-0001" gives glow_0000 and glow_0001, and "zombie1-3" gives zombie1 to
                // zombie3. A first bound above the last adds nothing.
                string first = m.Groups[2].Value;
                for (int i = int.Parse(first); i <= int.Parse(m.Groups[3].Value); i++)
                    list.Add((m.Groups[1].Value + i.ToString(new string('0', first.Length)), w, h));
            }
            return list;
        }
    }
}
