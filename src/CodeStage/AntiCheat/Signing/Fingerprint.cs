/*
 * Computes a fingerprint string for an assembly. It collects the raw IL bytes of every method body
 * declared in each type of each module and hashes them with MD5. The hex digest is then mixed with
 * ASSEMBLY_SALT through ObscuredString.EncryptDecrypt and hashed again, so the result depends on
 * both the code and the salt.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CodeStage.AntiCheat.Crypto;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace CodeStage.AntiCheat.Signing
{
	internal class Fingerprint
	{
		private const string ASSEMBLY_SALT = "ASSEMBLY_SALT_PLACEHOLDER";

		internal static string GetAssemblyFingerprint(Assembly ass)
		{
			// On Flash, the web players and WP8 the method logs a warning and returns an empty
			// string without reflecting over the assembly.
			if (Application.platform == RuntimePlatform.FlashPlayer
				|| Application.platform == RuntimePlatform.OSXWebPlayer
				|| Application.platform == RuntimePlatform.WindowsWebPlayer
				|| Application.platform == RuntimePlatform.WP8Player)
			{
				Debug.LogWarning("Sorry, assembly fingerprint is not supported in WebPlayer, Flash Player and WP8 Player.");
				return string.Empty;
			}

			int instructionsCount = 0;
			List<byte> methodBodyILBytes = new List<byte>();

			Module[] modules = ass.GetModules();

			for (int i = 0; i < modules.Length; i++)
			{
				Type[] types = modules[i].GetTypes();

				for (int j = 0; j < types.Length; j++)
				{
					// DeclaredOnly keeps inherited methods from being hashed again under every
					// derived type. Constructors are not returned by GetMethods, so their IL is
					// not part of the fingerprint.
					MethodInfo[] methods = types[j].GetMethods(
						BindingFlags.Public
						| BindingFlags.NonPublic
						| BindingFlags.Static
						| BindingFlags.Instance
						| BindingFlags.DeclaredOnly
						);

					foreach (MethodInfo mi in methods)
					{
    					MethodBody methodBody = mi.GetMethodBody();
						
						// Abstract and extern methods have no body and contribute no bytes.
						if (methodBody == null) continue;
						
						byte[] methodBodyILasByteArray = methodBody.GetILAsByteArray();
						methodBodyILBytes.AddRange(methodBodyILasByteArray);
						
					    instructionsCount++;
					}
				}
			}

			string assemblyFingerprint;

			string il = MD5Tools.GetMD5(methodBodyILBytes.ToArray());
			methodBodyILBytes.Clear();

			assemblyFingerprint = MD5Tools.GetMD5(ObscuredString.EncryptDecrypt(il, ASSEMBLY_SALT));

			return assemblyFingerprint;
		}
	}
}
