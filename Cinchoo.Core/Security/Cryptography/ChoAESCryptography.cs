using System;
using System.Security.Cryptography;
using System.Text;

namespace Cinchoo.Core.Security.Cryptography
{
    /// <summary>
    /// Encrypts and decrypts text with AES (CBC, PKCS7) under the configured key and vector.
    /// </summary>
    public class ChoAESCryptography : IDisposable
    {
        #region Instance Data Members

        private readonly Aes _aes = Aes.Create();

        #endregion

        #region Constructors

        public ChoAESCryptography()
        {
            ChoAESCryptoGraphySettings settings = new ChoAESCryptoGraphySettings();
            _aes.Mode = CipherMode.CBC;
            _aes.Padding = PaddingMode.PKCS7;
            _aes.Key = Convert.FromBase64String(settings.Key);
            _aes.IV = Convert.FromBase64String(settings.Vector);
        }

        #endregion

        #region Instance Members

        /// <summary>
        /// Returns the Base64 text of the cipher of the text's UTF-8 bytes.
        /// </summary>
        public string Encrypt(string text)
        {
            using (ICryptoTransform encryptor = _aes.CreateEncryptor())
            {
                byte[] plainBytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
            }
        }

        public string Decrypt(string text)
        {
            using (ICryptoTransform decryptor = _aes.CreateDecryptor())
            {
                byte[] cipherBytes = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
            }
        }

        public void Dispose()
        {
            _aes.Dispose();
        }

        #endregion

        #region Shared Members

        /// <summary>
        /// Returns a new random 256-bit key as Base64.
        /// </summary>
        public static string GenerateEncryptionKeyString()
        {
            using (Aes aes = Aes.Create())
            {
                aes.KeySize = 256;
                aes.GenerateKey();
                return Convert.ToBase64String(aes.Key);
            }
        }

        /// <summary>
        /// Returns a new random 128-bit vector as Base64.
        /// </summary>
        public static string GenerateEncryptionVectorString()
        {
            using (Aes aes = Aes.Create())
            {
                aes.GenerateIV();
                return Convert.ToBase64String(aes.IV);
            }
        }

        #endregion
    }
}
