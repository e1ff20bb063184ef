/*
 * Signs request strings by MD5-hashing them with the server hash from CoreServerSettings appended.
 * It checks a signature by recomputing it and comparing the two.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using Zenject;

namespace zaltanix.coreserver.engine
{
	public class CallSecuritySigner : zaltanix.security.ISecuritySigner
	{
		[Inject]
		private CoreServerSettings serverSettings;

		public bool Check(string sourceString, string sign)
		{
			// The comparison is ordinal and case-sensitive, so an uppercase hex signature does not
			// match.
			if (Sign(sourceString) != sign)
				return false;
			else
				return true;
		}
		public string Md5(string sourceString)
		{
			byte[] stringBytes = new UTF8Encoding().GetBytes(sourceString);
			byte[] hashBytes = new MD5CryptoServiceProvider().ComputeHash(stringBytes);
			string bCryptedString = "";
			for (int i = 0; i < hashBytes.Length; ++i)
				bCryptedString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
			return bCryptedString.PadLeft(32, '0');
		}
		public string Sign(string stringToSign)
		{
			byte[] bytes = new UTF8Encoding().GetBytes((stringToSign + serverSettings.serverHash));
			byte[] bCrypt = new MD5CryptoServiceProvider().ComputeHash(bytes);
			// Each byte becomes two lowercase hex digits: 0x0A gives "a", which is padded to "0a".
			// Sixteen bytes give 32 characters, so the final PadLeft changes nothing.
			string hash = "";
			for (int i = 0; i < bCrypt.Length; ++i)
				hash += Convert.ToString(bCrypt[i], 16).PadLeft(2, '0');
			return hash.PadLeft(32, '0');
		}
	}
}
