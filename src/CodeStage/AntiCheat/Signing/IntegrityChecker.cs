/*
 * Decides whether the running game's assemblies match fingerprints stored in the "fn" text
 * resource. Valid skips the check where it is unavailable and otherwise calls AreAssembliesValid.
 * That method first verifies the checksum at the end of the file with SignaturesFileGenuine, then
 * rewinds the same stream and decodes each line into a map from assembly name to fingerprint. Each
 * loaded assembly named in the map is fingerprinted with Fingerprint.GetAssemblyFingerprint and
 * compared, and the first mismatch fails the check. Where Unity offers a genuine check, its result
 * is ANDed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using CodeStage.AntiCheat.Crypto;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace CodeStage.AntiCheat.Signing
{
    public class IntegrityChecker
    {
        private const string NEWLINE = "\r\n";
        private const string SPLIT_STRING = "=:::=";
        private const string CHECKSUMM_SALT = "CHECKSUMM_SALT_PLACEHOLDER";

        /// <summary>
        /// On the web player, WP8 and Flash the answer follows Application.genuineCheckAvailable;
        /// on every other platform it is true.
        /// </summary>
        public static bool IntegrityCheckAvailable()
        {
            if (Application.isWebPlayer || Application.platform == RuntimePlatform.WP8Player || Application.platform == RuntimePlatform.FlashPlayer)
            {
                return Application.genuineCheckAvailable;
            }

            return true;
        }

        public static bool Valid()
        {
            // An unavailable check counts as passing.
            if (!IntegrityCheckAvailable()) return true;

            bool assembliesOk = true;

			assembliesOk = AreAssembliesValid();

            if (Application.genuineCheckAvailable)
                return assembliesOk && Application.genuine;

            return assembliesOk;
        }

        private static bool AreAssembliesValid()
        {
            TextAsset signaturesTA = Resources.Load("fn", typeof(TextAsset)) as TextAsset;

            // A missing resource fails validation.
            if (signaturesTA == null)
            {
                return false;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(signaturesTA.text);

            Resources.UnloadAsset(signaturesTA);

            MemoryStream fileStream = new MemoryStream(bytes, false);
            TextReader tr = new StreamReader(fileStream);

			if (!SignaturesFileGenuine(tr))
            {
                return false;
            }

            // SignaturesFileGenuine read the stream to its end, so it is rewound and given a new
            // reader before the line parse.
            fileStream.Position = 0;
            tr = new StreamReader(fileStream);

            Dictionary<string, string> assemblyFingerprints = new Dictionary<string, string>();

            string line;
            // Parsing stops at the first empty line, which is the blank line that separates the
            // entries from the checksum.
            while ((line = ReadeLineFromTextReader(tr)) != string.Empty)
            {
                // Each line is URL-unescaped, then unscrambled with the key. The result must read
                // like "Name=:::=hash".
                line = Uri.UnescapeDataString(line);
                line = ObscuredString.EncryptDecrypt(line, "SIGNATURES_KEY_PLACEHOLDER");

                if (!line.Contains(SPLIT_STRING))
                {
                    return false;
                }

                var data = line.Split(new[] { SPLIT_STRING }, StringSplitOptions.RemoveEmptyEntries);

                string fileName = data[0];
                string md5 = data[1];

                // Add throws if the same assembly name appears twice.
                assemblyFingerprints.Add(fileName, md5);
            }

            tr.Close();
            fileStream.Close();

            tr.Dispose();
            fileStream.Dispose();

            bool allAssembliesValid = true;
                    
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (Assembly ass in assemblies)
            {
                string assName = ass.GetName().Name;
                // Assemblies that are not listed in the file are not checked.
                if (assemblyFingerprints.ContainsKey(assName))
                {
                    string checksum = Fingerprint.GetAssemblyFingerprint(ass);
                    if (checksum != assemblyFingerprints[assName])
                    {
                        allAssembliesValid = false;
                        break;
                    }
                }
            }

            return allAssembliesValid;
        }

        #region Utils

        /// <summary>
        /// Reads characters up to CR, LF or the end. A CR followed by LF consumes both, so "a\r\nb"
        /// yields "a" and then "b". A blank line gives "", and null comes only at the end with
        /// nothing read.
        /// </summary>
        private static string ReadeLineFromTextReader(TextReader tr)
        {
            int bt;
            StringBuilder sb = new StringBuilder();
            while ((bt = tr.Read()) != -1)
            {
                if (bt == 13 || bt == 10) break;
                sb.Append((char)bt);
            }

            if (bt == 13)
            {
                if (tr.Peek() == 10)
                    tr.Read();
            }

            if (bt == -1 && sb.Length == 0) return null;

            return sb.ToString();
        }

        /// <summary>
        /// The file ends with "\r\n\r\n", the checksum and "\r\n". The text before the last double
        /// CRLF, plus one CRLF, is hashed with MD5, scrambled with CHECKSUMM_SALT and URL-escaped,
        /// then compared with the stored checksum.
        /// </summary>
        private static bool SignaturesFileGenuine(TextReader tr)
        {
            bool genuine = false;

            string fileContent = tr.ReadToEnd();
            // For "L1\r\nL2\r\n\r\nC\r\n" the slice is "\r\n\r\nC\r\n". The content becomes
            // "L1\r\nL2\r\n", and trimming four characters from the front and two from the back
            // leaves "C".
            string checksumm = fileContent.Substring(fileContent.LastIndexOf(NEWLINE + NEWLINE, StringComparison.Ordinal));
            fileContent = fileContent.Replace(checksumm, string.Empty) + NEWLINE;

            checksumm = checksumm.Remove(0, NEWLINE.Length * 2);
            checksumm = checksumm.Remove(checksumm.Length - NEWLINE.Length, NEWLINE.Length);

            byte[] bytes = Encoding.UTF8.GetBytes(fileContent);
            MemoryStream checksummStream = new MemoryStream(bytes, false);

            string calcMD5 = MD5Tools.GetMD5(checksummStream);

            calcMD5 = Uri.EscapeDataString(ObscuredString.EncryptDecrypt(calcMD5, CHECKSUMM_SALT));

            checksummStream.Close();

            genuine = checksumm == calcMD5;

            return genuine;
        }

        #endregion
    }
}
