using System;

namespace SlideCarGame
{
    /// <summary>
    /// Decryption of the lines of the level file Puzzles/map_secret. The file is AES-encrypted with
    /// a key this build does not hold (LMGKeyStore.SlideCarKey is empty and set nowhere), so no line
    /// is decoded.
    /// </summary>
    public static class AESCrytography
    {
        public static string AESDecrypt(string cipherText, string key)
        {
            throw new NotSupportedException("The slide-car level file Puzzles/map_secret is AES-encrypted with a key this build does not hold; its levels cannot be read.");
        }
    }
}
