// Stand-in for the Anti-Cheat Toolkit's ObscuredFloat: the value's bits are held XORed with a crypto key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredFloat
	{
		private static int cryptoKey = 230887;

		// Each value keeps the key it was hidden with, so a new key leaves it readable.
		private int currentCryptoKey;
		private int hiddenValue;

		private ObscuredFloat(float value)
		{
			currentCryptoKey = cryptoKey;
			hiddenValue = BitConverter.SingleToInt32Bits(value) ^ cryptoKey;
		}

		public static void SetNewCryptoKey(int newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredFloat(float value)
		{
			return new ObscuredFloat(value);
		}

		public static implicit operator float(ObscuredFloat value)
		{
			return BitConverter.Int32BitsToSingle(value.hiddenValue ^ value.currentCryptoKey);
		}

		public override string ToString()
		{
			return ((float)this).ToString();
		}
	}
}
