/*
 * Encrypts and decrypts byte buffers with AES-128 in CBC mode with no padding, and builds a new
 * cipher object on every call. Encrypt and Decrypt use the same settings: the key comes from the
 * key string's ASCII bytes and the IV is a fixed 16-byte array, so Decrypt undoes Encrypt.
 * DecryptAESOld gets the same plaintext by streaming through a CryptoStream. Transform splits a
 * buffer into block-sized TransformBlock calls before the final block.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace TalsaTix.Classes
{
    public static class AESEncryptor
    {
        /// <summary>
        /// Encrypts the first length bytes of source in one TransformFinalBlock call. Padding is
        /// off, so length must be a multiple of 16: 32 bytes give 32 bytes of ciphertext, while 30
        /// bytes make the transform throw.
        /// </summary>
        public static byte[] Encrypt(byte[] source, int length, string key) {

            byte[] encryptedData;
            using (AesCryptoServiceProvider myAes = new AesCryptoServiceProvider()) {
                myAes.KeySize = 128;
                myAes.Padding = PaddingMode.None;
                myAes.Mode = CipherMode.CBC;
                myAes.BlockSize = 128;
                // Decrypt builds the same 16-byte IV, which lets it undo the CBC chaining that
                // Encrypt applies.
                myAes.IV = new byte[16];
                // A 16-character key gives the 128 bits set above, and a byte count that AES does
                // not accept makes the Key setter throw.
                myAes.Key = Encoding.ASCII.GetBytes(key);
                using (ICryptoTransform encryptor = myAes.CreateEncryptor()) {
                    encryptedData = encryptor.TransformFinalBlock(source, 0, length);
                }
            }
            return encryptedData;

        }

        /// <summary>
        /// Mirror of Encrypt: its settings must stay in step with Encrypt's, or the decrypted
        /// blocks come out garbled. Length again has to be a multiple of 16.
        /// </summary>
        public static byte[] Decrypt(byte[] source, int length, string key) {
            byte[] decryptedData;
            using (AesCryptoServiceProvider myAes = new AesCryptoServiceProvider()) {
                myAes.KeySize = 128;
                myAes.Padding = PaddingMode.None;
                myAes.Mode = CipherMode.CBC;
                myAes.BlockSize = 128;
                myAes.IV = new byte[16];
                myAes.Key = Encoding.ASCII.GetBytes(key);
                using (ICryptoTransform decryptor = myAes.CreateDecryptor()) {
                    decryptedData = decryptor.TransformFinalBlock(source, 0, length);
                }
            }
            return decryptedData;
        }

        /// <summary>
        /// Feeds input block by block through TransformBlock, finishes the remaining tail with
        /// TransformFinalBlock and joins both parts; blockSize counts bytes. For 40 bytes and
        /// blockSize 16, the loop handles offsets 0 and 16 and stops at 32 because it only runs
        /// while num &lt; 24. The final call then gets the last 8 bytes. Input of one block or less
        /// goes straight to TransformFinalBlock.
        /// </summary>
        private static byte[] Transform(ICryptoTransform cryptoTransform, byte[] input, int blockSize) {
            if (input.Length > blockSize) {
                // Sized for every full block before the last one: for 40 input bytes, (40 - 1) /
                // 16 * 16 = 32 bytes.
                byte[] array = new byte[(input.Length - 1) / blockSize * blockSize];
                int num = 0;
                int num2 = 0;
                for (num = 0; num < input.Length - blockSize; num += blockSize) {
                    // num2 grows by the count that TransformBlock reports rather than by
                    // blockSize, so array3 holds only bytes that were actually written.
                    num2 += cryptoTransform.TransformBlock(input, num, blockSize, array, num2);
                }
                byte[] array2 = cryptoTransform.TransformFinalBlock(input, num, input.Length - num);
                byte[] array3 = new byte[num2 + array2.Length];
                Array.Copy(array, 0, array3, 0, num2);
                Array.Copy(array2, 0, array3, num2, array2.Length);
                return array3;
            }
            return cryptoTransform.TransformFinalBlock(input, 0, input.Length);
        }

        /// <summary>
        /// Decrypts the whole source array through a CryptoStream, copying plaintext in 1024-byte
        /// reads into a MemoryStream until Read returns 0. Its cipher settings match Decrypt.
        /// </summary>
        public static byte[] DecryptAESOld(byte[] source, int length, string key) {

            byte[] decryptedData;
            using (AesCryptoServiceProvider myAes = new AesCryptoServiceProvider()) {
                myAes.KeySize = 128;
                myAes.Padding = PaddingMode.None;
                myAes.Mode = CipherMode.CBC;
                myAes.BlockSize = 128;
                myAes.IV = new byte[16];
                myAes.Key = Encoding.ASCII.GetBytes(key);
                ICryptoTransform decryptor = myAes.CreateDecryptor(myAes.Key, myAes.IV);
                using (MemoryStream msDecrypt = new MemoryStream(source))
                using (ICryptoTransform transform = myAes.CreateDecryptor())
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, transform, CryptoStreamMode.Read))
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter swDecrypt = new BinaryWriter(ms)) {
                    byte[] bytes = new byte[1024];
                    int count = csDecrypt.Read(bytes, 0, bytes.Length);
                    while (count > 0) {
                        swDecrypt.Write(bytes, 0, count);
                        count = csDecrypt.Read(bytes, 0, bytes.Length);
                    }
                    swDecrypt.Flush();
                    csDecrypt.Flush();
                    // ToArray comes after both flushes so that bytes buffered by the writer are
                    // already in ms.
                    decryptedData = ms.ToArray();
                }
            }
            return decryptedData;

        }
    }
}
