/*
 * Keeps a stack of game scenes in a linked list whose first node is the active scene. Update runs
 * that scene and applies any returned result to the stack: quit, push or replace, back by a count,
 * or trim to the title or main menu. It then hands the result to the new top through OverToYou or
 * BackToYou, repeating until one returns null. A non-None transition snapshots the outgoing scene.
 * For 36 updates, Draw layers the current scene over that snapshot through a circle mask effect,
 * and scene results are ignored meanwhile.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Threading;

namespace Shuggy
{
	class SceneManager
	{
		LinkedList<GameScene> scenes = new LinkedList<GameScene>();
		SpriteBatch spritebatch;
		GameScene.Result.Transition transtype = GameScene.Result.Transition.None;
		Texture2D transTarget;
		int transcount;
		GameScene.Result result;
		bool pausescenes;

		public SceneManager(GameScene first, bool pausescenes)
		{
			spritebatch = new SpriteBatch(Global.graphics.GraphicsDevice);
			scenes.AddFirst(first);
			this.pausescenes = pausescenes;
		}

		GameScene CurrentScene
		{
			get
			{
				return scenes.First.Value;
			}
		}

		/// <summary>
		/// Calls YoureDone on every scene from the top down before removing it.
		/// </summary>
		public void Collapse()
		{
			while (scenes.Count > 0)
			{
				RemoveScene();
			}
		}

		/// <summary>
		/// Return true if still going, false if exiting game
		/// </summary>
		public bool Update()
		{
			// While waiting, neither the transition counter nor the scene advances, and Draw shows
			// oldscene.
			if (waitforscene)
			{
				return true;
			}
			if (transtype != GameScene.Result.Transition.None)
			{
				// Input is cleared on every transition frame, so the scene still updates but sees
				// no presses. Results returned before the count reaches 36 are discarded.
				if (++transcount == 36)
				{
					TransitionDone();
				}
				Input.Clear();
			}
			GameScene newscene = null;

			GameScene.Result newres = CurrentScene.Update();

			if (newres == null || transtype != GameScene.Result.Transition.None)
			{
				return true;
			}

			// Captured before the stack changes, so the outgoing scene can be snapshotted for the
			// transition.
			oldscene = CurrentScene;

			while (newres != null)
			{
				result = newres;
				// share our pad state with the next scene
				Input.Update();

				if (result.value == GameScene.Result.Value.Quit)
				{
					while (scenes.Count > 0)
					{
						RemoveScene();
					}
					return false;
				}

				if (result.value == GameScene.Result.Value.NewScene)
				{
					// Without nest, the current scene is replaced. With nest, it stays below the
					// new one.
					if (!result.nest)
					{
						RemoveScene();
					}
					scenes.AddFirst(result.next);
					// The new scene is initialised and updated once before it is given OverToYou.
					result.next.InitScene();
					result.next.Update();
				}
				if (result.value == GameScene.Result.Value.Back)
				{
					for (int i = 0; i < result.backcount; i++)
					{
						RemoveScene();
					}
				}
				if (result.value == GameScene.Result.Value.TitleScreen)
				{
					ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.FrontEndMenu);

					DemoScene.ForceNewDemo = true;
					// TitleScreen keeps only the bottom scene, and MainMenu keeps the bottom two.
					while (scenes.Count > 1)
					{
						RemoveScene();
					}
				}
				if (result.value == GameScene.Result.Value.MainMenu)
				{
					DemoScene.ForceNewDemo = true;
					while (scenes.Count > 2)
					{
						RemoveScene();
					}
				}
				newscene = scenes.First.Value;

				// if it's a new scene, pass this one's result on to the new scene's Update, otherwise
				// pass it onto the scene below.
				if (result.value == GameScene.Result.Value.NewScene)
				{
					newres = newscene.OverToYou();
				}
				else
				{
					newres = newscene.BackToYou();
				}
			}
			// When results chain, only the last one's transition is used.
			transtype = result.trans;
			transcount = 0;

			Texture2D tex;
			if (transtype != GameScene.Result.Transition.None)
			{
				oldscene.Draw(out tex);

				// This snapshot of the outgoing scene is drawn under the current scene for the
				// whole transition.
				transTarget = Global.DuplicateTexture(tex);

			}
			else
			{
				TransitionDone();
			}

			return true;
		}

		/// <summary>
		/// Requires a non-empty stack, since First is null on an empty list. A Back result's
		/// backcount must not exceed the number of scenes.
		/// </summary>
		private void RemoveScene()
		{
			scenes.First.Value.YoureDone();
			scenes.RemoveFirst();
		}


		static GameScene initscene;
		static bool waitforscene = false;
		Thread initthread;
		private GameScene oldscene;

		private static void InitScene()
		{
			initscene.InitScene();
			initscene.Update();
			waitforscene = false;
		}

		public void Draw()
		{
			Effect effect = GfxMain.Effects.circletrans;
			Texture2D tex = null;
			if (waitforscene)
			{
				oldscene.Draw(out tex);
			}
			else
			{
				CurrentScene.Draw(out tex);
			}
			if (transtype != GameScene.Result.Transition.None && !waitforscene)
			{
				//render old scene
				spritebatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
				spritebatch.Draw(transTarget, Vector2.Zero, Color.White);
				spritebatch.End();

				// do the mask
				if (transtype == GameScene.Result.Transition.CircleOut)
				{
					effect.CurrentTechnique = effect.Techniques["CircleOut"];
				}
				else
				{
					effect.CurrentTechnique = effect.Techniques["CircleIn"];
				}
				// The effect receives transcount, which runs from 0 to 35 during a transition.
				effect.Parameters["Time"].SetValue(transcount);
				spritebatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
				effect.CurrentTechnique.Passes[0].Apply();
				spritebatch.Draw(tex, Vector2.Zero, Color.White);
				spritebatch.End();
				return;
			}
			//otherwise just draw the main scene
			Global.graphics.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);
			spritebatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
			spritebatch.Draw(tex, Vector2.Zero, Color.White);
			spritebatch.End();

		}

		public void DrawOver()
		{
			CurrentScene.DrawOver();
		}

		private void TransitionDone()
		{
			transtype = GameScene.Result.Transition.None;
		}

	}
}
