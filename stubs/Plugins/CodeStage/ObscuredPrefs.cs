// Stand-in for the Anti-Cheat Toolkit's ObscuredPrefs: values are kept in PlayerPrefs under a
// hidden key, XORed with the crypto key, with a hash that shows whether anything else changed them.
using System;
using System.Globalization;
using System.Text;
using CodeStage.AntiCheat.Crypto;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		public delegate void OnAlterationDetected();

		// Called each time a read finds a value that was changed outside ObscuredPrefs.
		public static OnAlterationDetected onAlterationDetected;

		private static string encryptionKey = "e806f6";

		public static void SetNewCryptoKey(string newKey)
		{
			encryptionKey = newKey;
		}

		public static void SetInt(string key, int value)
		{
			SetValue(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static int GetInt(string key, int defaultValue)
		{
			int result;
			string value = GetValue(key);
			return value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			SetValue(key, value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string key, float defaultValue)
		{
			float result;
			string value = GetValue(key);
			return value != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			SetValue(key, value);
		}

		public static string GetString(string key, string defaultValue)
		{
			string value = GetValue(key);
			return value != null ? value : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return PlayerPrefs.HasKey(HideKey(key));
		}

		public static void Save()
		{
			PlayerPrefs.Save();
		}

		private static string HideKey(string key)
		{
			return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(key)));
		}

		private static void SetValue(string key, string value)
		{
			string hidden = Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(value)));
			PlayerPrefs.SetString(HideKey(key), hidden + ":" + Hash(key, value));
		}

		// The plain value, or null when the key is absent or its value fails the hash check.
		private static string GetValue(string key)
		{
			string hiddenKey = HideKey(key);
			if (!PlayerPrefs.HasKey(hiddenKey)) return null;

			string[] parts = PlayerPrefs.GetString(hiddenKey).Split(':');
			if (parts.Length == 2)
			{
				try
				{
					string value = Encoding.UTF8.GetString(Xor(Convert.FromBase64String(parts[0])));
					if (parts[1] == Hash(key, value)) return value;
				}
				catch (FormatException)
				{
				}
			}

			if (onAlterationDetected != null) onAlterationDetected();
			return null;
		}

		private static byte[] Xor(byte[] data)
		{
			byte[] keyBytes = Encoding.UTF8.GetBytes(encryptionKey);
			for (int i = 0; i < data.Length; i++)
			{
				data[i] ^= keyBytes[i % keyBytes.Length];
			}
			return data;
		}

		private static string Hash(string key, string value)
		{
			return MD5Tools.GetMD5(key + value + encryptionKey);
		}
	}
}
