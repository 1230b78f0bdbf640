/*
 * Builds the front-end menu and turns a selection into the next scene. SetOptions fills the entry
 * list and records each entry's index in an opt_ field, adding an unlock entry only in trial mode;
 * Update keeps that entry greyed or selectable to match purchase availability, runs the base menu,
 * and maps a selection to a Result through SelectedOption. CheckTrialMode, run each Update and on
 * return from a child scene, rebuilds the list once the game stops being a trial.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    class MainMenu : MenuBase
    {
        /// <summary>
        /// Trial state as last seen; CheckTrialMode compares it with Global.Trial to act on the
        /// switch to the full game exactly once.
        /// </summary>
        private bool wastrial;
        /// <summary>
        /// Indexes into the entry list, set by SetOptions; an entry left at -1 is not in the list.
        /// </summary>
        int opt_single = -1;
        int opt_multi = -1;
        int opt_leader = -1;
        int opt_achieve = -1;
        int opt_help = -1;
        int opt_unlock = -1;
        int opt_othergames = -1;
        int opt_return = -1;

        public MainMenu()
        {
            SetOptions();
            toptype = TopperType.Main;
            PickNewDemo();
            Global.soundman.PlayMusic("Shuggy_Menu");
            wastrial = Global.Trial;
        }

        private void SetOptions()
        {
            List<string> menus = new List<string>();
            // Each index is read before its Add, so it equals that entry's position. Full game:
            // single 0, co-op 1, help 2, other games 3, return 4; trial inserts unlock at 3,
            // moving other games to 4 and return to 5.
            opt_single = menus.Count;
            menus.Add(TextMan.GetString("LOBBY_PLAY_GAME"));
            opt_multi = menus.Count;
            menus.Add(TextMan.GetString("LOCALMENU_COOP"));
            opt_help = menus.Count;
            menus.Add(TextMan.GetString("MAINMENU_HELPOPTS"));
            if (Global.Trial)
            {
                opt_unlock = menus.Count;
                menus.Add(TextMan.GetString("MAINMENU_UNLOCK"));
            }
            else
            {
                opt_unlock = -1;
            }
            opt_othergames = menus.Count;
            menus.Add(TextMan.GetString("MAINMENU_OTHERGAMES"));
            opt_return = menus.Count;
            menus.Add(TextMan.GetString("MAINMENU_RETURN"));
            // When the list shrinks after leaving trial, a selection past its end, such as 5 on a
            // five-entry list, resets to the first entry.
            if (selected >= menus.Count)
            {
                selected = 0;
            }
            Init(menus.ToArray());
        }

        public override Result Update()
        {
            ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.FrontEndMenu);

            if (Global.Trial)
            {

                if (ProfileSignInCheck.CanPurchaseContent())
                {
                    // While content can't be purchased the unlock entry is greyed, and a selection
                    // resting on it moves on to the next entry, other games.
                    options[opt_unlock].type = Option.Type.Normal;
                }
                else
                {
                    options[opt_unlock].type = Option.Type.GreyCantSelect;
                    if (selected == opt_unlock)
                    {
                        selected++;
                    }
                }
            }

            MenuOut res = UpdateMenu();
            Direction cheat = Direction.None;

            // Pause returns null at once, skipping CheckTrialMode and the base update this frame.
            if (res == MenuOut.Pause)
            {
                return null;
            }
            if (res == MenuOut.Selected || cheat != Direction.None)
            {
                if (cheat == Direction.None)
                {
                    // SelectedOption returns null for an entry it has no branch for, such as
                    // unlock, and Update then falls through to the trial check and base update.
                    Result opt = SelectedOption(selected);
                    if (opt != null)
                    {
                        return opt;
                    }
                }
                else
                {
                    CheckCheats(cheat);
                }
            }
            CheckTrialMode();

            return base.Update();
        }

        private Result SelectedOption(int selected)
        {
            if (selected == opt_single)
            {
                ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.PlayingSinglePlayer_dungeon);

                Level next = new Level_QuestMap("dungeon", -1);
                return new Result(next, Result.Transition.CircleOut, true);
            }

            if (selected == opt_multi)
            {
                // In trial, co-op stops sounds and opens an upsell screen; in the full game it
                // sets two-player mode, which BackToYou clears.
                if (Global.Trial)
                {
                    Global.soundman.KillSounds();
                    return new Result(new Upsell(1), Result.Transition.CircleOut, true);
                }
                else
                {
                    Global.twoplayer = true;
                    GameScene next = new CharacterSelect(CharacterSelect.WhereTo.CoOpMap);
                    return new Result(next, Result.Transition.None, true);
                }
            }

            if (selected == opt_leader)
            {
                if (!ProfileSignInCheck.ValidProfileForLeaderboardView(ProfileSignInCheck.XBLAGamer1))
                {
                    return new Result(new LeaderboardConnectSignInMenu(), Result.Transition.None, true);
                }
                else
                {
                    LeaderboardMenu next = new LeaderboardMenu(LeaderboardMenu.Type.Totals, 0, null);
                    return new Result(next, Result.Transition.None, true);
                }
            }

            if (selected == opt_help)
            {
                return new Result(new HelpOptions(), Result.Transition.None, true);
            }

            if (selected == opt_othergames)
            {
                return new Result(new OtherGames(), Result.Transition.None, true);
            }

            if (selected == opt_return)
            {
                if (Global.Trial)
                {
                    UpsellScreen next = new UpsellScreen(UpsellScreen.Type.OnQuit);
                    return new Result(next, Result.Transition.CircleIn, true);
                }
                else
                {
                    return new Result(new QuitToArcadeMenu(), Result.Transition.None, true);
                }
            }
            return null;
        }

        /// <summary>
        /// Up sets trial and Down sets full game, each replacing slot 0 with a fresh save; Left or
        /// Right unlocks everything in the current save. Every case picks a new demo and writes
        /// slot 0.
        /// </summary>
        private void CheckCheats(Direction cheat)
        {
            if(cheat == Direction.Up)
            {
                Global.Trial = true;
                PickNewDemo();
                savegame0 = new SaveGame();
                Save(0);
            }
            if (cheat == Direction.Down)
            {
                Global.Trial = false;
                PickNewDemo();
                savegame0 = new SaveGame();
                Save(0);
            }
            if (cheat == Direction.Left || cheat == Direction.Right)
            {
                PickNewDemo();
                savegame0.UnlockAll();
                Save(0);
            }
        }

        public override void DrawOver()
        {
            base.DrawOver();
            
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            ShugTex tex = GfxMenu.text_banner[0];
            Vector2 pos = Global.CentreScreen();
            // The banner sits 200 below screen centre, 48 further in trial. The prompt text ends
            // 32 left of and 10 above the banner centre, with the select key or button drawn 170
            // to the right of that point.
            pos.Y += 200;
            if (Global.Trial)
            {
                pos.Y += 48;
            }
            tex.Draw(batch, pos, Color.White, 0f, tex.Centre, 1f, SpriteEffects.None, 0);

            pos -= new Vector2(32, 10);
            TextMan.DrawText(batch, pos, TextMan.GetString("MENU_MAKESELECTION"), Color.Black, 0.8f, 0, TextMan.DrawFlags.XRight | TextMan.DrawFlags.YMid);
            pos.X += 170;
            // Keyboard users see the key mapped to menu select for player 0; otherwise the first
            // menu button texture is drawn.
            if (Input.keysused)
            {
                TextMan.DrawKey(batch, pos, Color.White, 0.5f, Input.GetMappedKey(Input.GameKey.MenuSelect, 0));
            }
            else
            {
                tex = GfxMenu.menu_buttons[0];
                tex.Draw(batch, pos, Color.White, 0f, tex.Centre, 1f, SpriteEffects.None, 0);
            }
            batch.End();
        }

        public override Result BackToYou()
        {
            CheckTrialMode();
            Global.twoplayer = false;
            return base.BackToYou();
        }

        private void CheckTrialMode()
        {
            // Acts once per switch: the save is marked as full game, the list is rebuilt without
            // the unlock entry, and pickstorage is set if no storage device is chosen.
            if (wastrial && !Global.Trial)
            {
                savegame0.UnlockedFullGame();
                SetOptions();
                wastrial = false;
                if (device0 == null)
                {
                    pickstorage = true;
                }
            }
        }
    }
}
