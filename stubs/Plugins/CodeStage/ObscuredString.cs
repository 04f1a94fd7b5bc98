// Stand-in for the Anti-Cheat Toolkit's ObscuredString: only its static XOR cipher is used.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public sealed class ObscuredString
	{
		private static string cryptoKey = "4441";

		public static void SetNewCryptoKey(string newKey)
		{
			cryptoKey = newKey;
		}

		// XORs each char with the key's chars in turn, so a second call restores the value. An
		// empty key means the key set by SetNewCryptoKey.
		public static string EncryptDecrypt(string value, string key)
		{
			if (string.IsNullOrEmpty(value)) return string.Empty;
			if (string.IsNullOrEmpty(key)) key = cryptoKey;

			char[] result = new char[value.Length];
			for (int i = 0; i < value.Length; i++)
			{
				result[i] = (char)(value[i] ^ key[i % key.Length]);
			}
			return new string(result);
		}
	}
}
