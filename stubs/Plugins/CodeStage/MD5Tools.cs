// Stand-in for the Anti-Cheat Toolkit's MD5Tools: a real MD5, as lowercase hex.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CodeStage.AntiCheat.Crypto
{
	public class MD5Tools
	{
		public static string GetMD5(byte[] bytes)
		{
			return Convert.ToHexStringLower(MD5.HashData(bytes));
		}

		public static string GetMD5(string value)
		{
			return GetMD5(Encoding.UTF8.GetBytes(value));
		}

		public static string GetMD5(Stream stream)
		{
			return Convert.ToHexStringLower(MD5.HashData(stream));
		}
	}
}
