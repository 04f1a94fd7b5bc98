// Stand-in for the Anti-Cheat Toolkit's ObscuredCheatingDetector. The obscured types here keep no
// plain copy to compare with, so no mismatch is ever found and the callback is only kept.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
	public class ObscuredCheatingDetector : MonoBehaviour
	{
		internal static Action onCheatingDetected;

		public static void StartDetection(Action callback)
		{
			onCheatingDetected = callback;
		}
	}
}
