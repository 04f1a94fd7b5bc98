// Stand-in for the Anti-Cheat Toolkit's ObscuredBool: the value is held XORed with a crypto key.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredBool
	{
		private static byte cryptoKey = 215;

		// Each value keeps the key it was hidden with, so a new key leaves it readable.
		private byte currentCryptoKey;
		private byte hiddenValue;

		private ObscuredBool(bool value)
		{
			currentCryptoKey = cryptoKey;
			hiddenValue = (byte)((value ? 1 : 0) ^ cryptoKey);
		}

		public static void SetNewCryptoKey(byte newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredBool(bool value)
		{
			return new ObscuredBool(value);
		}

		public static implicit operator bool(ObscuredBool value)
		{
			return (value.hiddenValue ^ value.currentCryptoKey) != 0;
		}

		public override string ToString()
		{
			return ((bool)this).ToString();
		}
	}
}
