using System;

namespace zaltanix.security
{
    /// <summary>
    /// Holds the place of the decoder of the ciphered server hash. It decodes nothing: the shipped
    /// settings leave the hash empty, so signing never asks for it.
    /// </summary>
    public static class StringCipher
    {
        public static string Decrypt(string cipherText, string passPhrase)
        {
            throw new NotSupportedException("The ciphered server hash is not decoded here.");
        }
    }
}
