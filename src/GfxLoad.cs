/*
 * Tracks loading progress by stage: Start resets the stage index, UpdateProgress advances it, and
 * Progress interpolates within the current stage by Smooth.
 */
using System;

namespace Shuggy
{
	class GfxLoad
	{
		static float[] times = new float[] { 0.05f, 0.29f, 0.82f, 0.90f, 0.90f, 0.91f, 0.92f, 0.94f, 0.95f, 0.95f, 0.95f, 0.96f, 0.96f, 0.96f, 0.98f, 1.00f };

		private static int current;
		private static float smooth;

		public static float Smooth { set { smooth = value; } }

		public static float Progress
		{
			get
			{	
				float a = 0.0f;
				float b = 1.0f;
				if(current > 0) a = times[current-1];
				if(current < times.Length) b = times[current];
				// For example, stage 1 with smooth 0.5 gives 0.05 + (0.29-0.05)*0.5 = 0.17.
				return a + (b-a)*smooth;
			}
		}

		public static void Start()
		{
			current = 0;
		}

		public static void UpdateProgress()
		{
			++current;
		}

		public static void End()
		{
		}
	}

}
