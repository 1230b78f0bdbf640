/*
 * A three-entry local multiplayer menu with co-op, challenge and head-to-head options, built on
 * MenuBase. The constructor greys entries according to the count of challenge levels and
 * Global.Trial. Update turns a selection into a CharacterSelect scene with the matching
 * destination and rich-presence state. The X button opens the tutorial for the highlighted entry.
 */
using Microsoft.Xna.Framework;

namespace Shuggy
{
    class LocalMenu : MenuBase
    {
        public LocalMenu()
        {
            string[] menus =
            {
                TextMan.GetString("LOCALMENU_COOP"),
                TextMan.GetString("LOCALMENU_CHALLENGE"),
                TextMan.GetString("LOCALMENU_HEADTOHEAD")
            };

            Init(menus);
            int challenge = Level_Map.GetChallengeLevels().Count;
            // With too few challenge levels the entry is drawn grey but can still be chosen, and
            // choosing it shows the ChallengeDenied tutorial instead of moving on.
            if (challenge < HexMap.LEVELS_NEEDED)
            {
                options[1].type = Option.Type.GreyCanSelect;
            }

            // This runs after the check above, so in trial mode both entries become
            // GreyCantSelect: the cursor skips them and selecting them returns nothing.
            if (Global.Trial)
            {
                options[1].type = Option.Type.GreyCantSelect;
                options[2].type = Option.Type.GreyCantSelect;
            }

            xstr = TextMan.GetString("INSTRUCTIONS");
        }

        public override Result Update()
        {
            MenuOut res = UpdateMenu();
            if (res == MenuOut.Pause)
            {
                // While UpdateMenu reports Pause, no menu input is handled this frame.
                return null;
            }
            if (res == MenuOut.Selected)
            {
                if(selected == 0)
                {
                    // Set before leaving for co-op; BackToYou clears it again.
                    Global.twoplayer = true;
                    ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.PlayingMultiPlayerCoop);
                    GameScene next = new CharacterSelect(CharacterSelect.WhereTo.CoOpMap);
                    return new Result(next, Result.Transition.None, true);
                }
                if(selected == 1)
                {
                    if(options[1].type == Option.Type.GreyCanSelect)
                    {
                        // There is no return here, so this frame continues into the X-button check
                        // and base.Update.
                        LaunchTutorial(SaveGame.Tutorial.ChallengeDenied, true, false);
                    }
                    else
                    {
                        ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.PlayingMultiPlayerChallenge);
                        GameScene next = new CharacterSelect(CharacterSelect.WhereTo.ChallengeOpts);
                        return new Result(next, Result.Transition.None, true);
                    }
                }
                if(selected == 2)
                {
                    ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.PlayingMultiPlayerHead);
                    GameScene next = new CharacterSelect(CharacterSelect.WhereTo.HeadToHead);
                    return new Result(next, Result.Transition.None, true);
                }
            }
            if(res == MenuOut.Back)
            {
                return new Result(Result.Value.Back, Result.Transition.None);
            }
            if (Input.GameKeyUp(player, Input.GameKey.XButton, true))
            {
                if (selected == 0)
                {
                    LaunchTutorial(SaveGame.Tutorial.CoOpInitial, true, false);
                }
                if (selected == 1)
                {
                    LaunchTutorial(SaveGame.Tutorial.Challenge, true, false);
                }
                if (selected == 2)
                {
                    LaunchTutorial(SaveGame.Tutorial.HeadToHead, true, false);
                }
            }
            // Reached only when no scene change is returned, so the presence goes back to the
            // front-end state while this menu stays open.
            ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.FrontEndMenu);
            return base.Update();
        }

        public override void DrawOver()
        {
            base.DrawOver();
            DrawNewButton(ButtonFlags.ABut, new Vector2(-200, 150f), false, BannerType.Normal);
            DrawNewButton(ButtonFlags.BBut, new Vector2(200, 150f), true, BannerType.Normal);
            DrawNewButton(ButtonFlags.XBut, new Vector2(0, 210f), true, BannerType.Large);
        }

        /// <summary>
        /// Returning with co-op still highlighted clears the two-player flag set when co-op was
        /// chosen.
        /// </summary>
        public override Result BackToYou()
        {
            if(selected == 0)
            {
                Global.twoplayer = false;
            }
            return base.BackToYou();
        }


    }
}
