// Stand-in for the Anti-Cheat Toolkit's ObscuredInt: the value is held XORed with a crypto key.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		private static int cryptoKey = 444444;

		// Each value keeps the key it was hidden with, so a new key leaves it readable.
		private int currentCryptoKey;
		private int hiddenValue;

		private ObscuredInt(int value)
		{
			currentCryptoKey = cryptoKey;
			hiddenValue = value ^ cryptoKey;
		}

		public static void SetNewCryptoKey(int newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.hiddenValue ^ value.currentCryptoKey;
		}

		public static ObscuredInt operator --(ObscuredInt input)
		{
			return new ObscuredInt((int)input - 1);
		}

		public override string ToString()
		{
			return ((int)this).ToString();
		}
	}
}
