/*
 * Records and replays inputs as run-length periods. Each Snap call samples the current key flags
 * and either adds them as a new period or lengthens the last one. Save writes the periods, and the
 * constructor reads them back in the same layout. For replay, Start resets the cursor, and then
 * GetNext hands back one period's keys per call until every period is used up.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.IO;

namespace Shuggy {
	/// <summary>
	/// A way to re-create a sequence of keypresses at an exact framerate
	/// </summary>
	class KeyRecording {
		/// <summary>
		/// Index of the period that GetNext is replaying; it equals keylist.Count once replay has
		/// run out.
		/// </summary>
		int section;
		/// <summary>
		/// Number of calls already spent on the current period; it resets to 0 on each advance.
		/// </summary>
		int time;
		
		class KeyRecPeriod {
			public GameCharacter.Movement keys;
			public int duration;
			public KeyRecPeriod() {}
			public KeyRecPeriod(GameCharacter.Movement keys) {
				this.keys = keys;
				this.duration = 1;
			}
		};

		List<KeyRecPeriod> keylist = new List<KeyRecPeriod>();

        public KeyRecording(string filename) {
			// A null name leaves the list empty, so after Start, Finished is true and GetNext
			// returns None.
			if (filename == null)
				return;

            // Backslashes become the platform separator, so paths written with them still open on
            // other platforms.
            FileStream inputfile = new FileStream(filename.Replace('\\', System.IO.Path.DirectorySeparatorChar), FileMode.Open, FileAccess.Read, FileShare.Read);
            BinaryReader input = new BinaryReader(inputfile);

			// The count read here sets Capacity, and that value bounds the loop, so exactly that
			// many periods are read.
			keylist.Capacity = input.ReadInt32();

			for (int i = 0; i < keylist.Capacity; ++i) {
				KeyRecPeriod keyPeriod = new KeyRecPeriod();
				keyPeriod.keys = (GameCharacter.Movement)input.ReadInt32();
				keyPeriod.duration = input.ReadInt32();
				keylist.Add(keyPeriod);
			}
            input.Close();
            inputfile.Close();
        }

		public void Start() {
			section = 0;
			time = 0;
		}

		public GameCharacter.Movement GetNext() {
			if (section == keylist.Count) 
				return GameCharacter.Movement.None;

			GameCharacter.Movement gc = keylist[section].keys;
			// Advances after duration calls: with the periods (Left,3) and (None,1), calls return
			// Left, Left, Left, None, and then None with Finished true.
			if (++time == keylist[section].duration) {
				section++;
				time = 0;
			}
			
			return gc;
		}

		public bool Finished() {
			return (section == keylist.Count);
		}

		public void Snap() {
			GameCharacter.Movement move = GameCharacter.Movement.None;
			if (Input.GameKeyDown(0, Input.GameKey.Left)) move |= GameCharacter.Movement.Left;
			if (Input.GameKeyDown(0, Input.GameKey.Right)) move |= GameCharacter.Movement.Right;
			if (Input.GameKeyDown(0, Input.GameKey.Up)) move |= GameCharacter.Movement.Up;
			if (Input.GameKeyDown(0, Input.GameKey.Down)) move |= GameCharacter.Movement.Down;
			if (Input.GameKeyDown(0, Input.GameKey.Jump)) move |= GameCharacter.Movement.Jump;
			if (Input.GameKeyDown(0, Input.GameKey.ActionPrimary)) move |= GameCharacter.Movement.ActionPrimary;
			if (Input.GameKeyDown(0, Input.GameKey.ActionSecondary)) move |= GameCharacter.Movement.ActionSecondary;

			// Run-length step: flags equal to the last period's lengthen it, so Left held for
			// three snaps and then released for one gives (Left,3) and (None,1).
			if (keylist.Count == 0 || keylist[keylist.Count-1].keys != move) {
				keylist.Add(new KeyRecPeriod(move));
			} else {
				keylist[keylist.Count-1].duration++;
			}
		}

        public void Save(string filename) {
            FileStream outputfile = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Write);
            BinaryWriter output = new BinaryWriter(outputfile);

			// Layout: an int32 count, then an int32 keys value and an int32 duration for each
			// period, which the constructor reads back in that order.
			output.Write(keylist.Count);
			for (int i = 0; i < keylist.Count; ++i) {
				output.Write((int) keylist[i].keys);
				output.Write(keylist[i].duration);
			}

            output.Close();
            outputfile.Close();
		}
	}
}
