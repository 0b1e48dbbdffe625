using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Sysworx.Security
{
    /// <summary>
    /// Encryption of the passwords stored in profilemanager.xml. The stored form is a marker
    /// followed by Base64 of a random IV and the AES-256-CBC cipher text of the UTF-8 password.
    /// profilemanager.xml is read by every user of the machine, so the key is the library's own
    /// and not bound to a user.
    /// </summary>
    public static class Utils
    {
        #region Private Class Variables
        private const string EncryptedPrefix = "enc1:";
        private const int BlockSize = 16;

        private static readonly byte[] m_key =
        {
            0x4E, 0x91, 0x2C, 0xD7, 0x6B, 0x03, 0xF8, 0x5A, 0xB4, 0x1E, 0x77, 0xC9, 0x30, 0xA6, 0x8D, 0x12,
            0xE5, 0x59, 0x0F, 0xBB, 0x24, 0x96, 0x71, 0xCE, 0x3A, 0x88, 0x05, 0xD1, 0x6F, 0xAB, 0x47, 0x9C
        };
        #endregion Private Class Variables

        #region Public Methods
        /// <summary>
        /// True for text in the form EncryptPassword gives: the marker and Base64 of an IV and at
        /// least one cipher block.
        /// </summary>
        public static bool IsEncrypted(string value)
        {
            return decodeStoredForm(value) != null;
        }

        public static string EncryptPassword(string password)
        {
            using (Aes aes = createAes())
            {
                aes.GenerateIV();
                using (MemoryStream stream = new MemoryStream())
                {
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(password);
                        crypto.Write(plain, 0, plain.Length);
                    }
                    return EncryptedPrefix + Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        public static string DecryptPassword(string encryptedPassword)
        {
            byte[] data = decodeStoredForm(encryptedPassword);
            if (data == null)
                throw new FormatException("The value is not an encrypted password.");

            using (Aes aes = createAes())
            {
                byte[] iv = new byte[BlockSize];
                Array.Copy(data, iv, BlockSize);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, BlockSize, data.Length - BlockSize);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
        #endregion Public Methods

        #region Private Methods
        private static Aes createAes()
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = m_key;
            return aes;
        }

        /// <summary>
        /// IV and cipher text of a stored value, or null when the value is not in the stored form.
        /// </summary>
        private static byte[] decodeStoredForm(string value)
        {
            if (value == null || !value.StartsWith(EncryptedPrefix, StringComparison.Ordinal))
                return null;

            byte[] data;
            try
            {
                data = Convert.FromBase64String(value.Substring(EncryptedPrefix.Length));
            }
            catch (FormatException)
            {
                return null;
            }
            return (data.Length >= 2 * BlockSize && data.Length % BlockSize == 0) ? data : null;
        }
        #endregion Private Methods
    }
}
