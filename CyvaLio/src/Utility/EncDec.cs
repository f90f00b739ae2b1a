/*
 * Encrypts and decrypts whole files with Rijndael, using a key and IV derived from a password and
 * a fixed ASCII salt. Both methods derive the same key and IV for the same password, so Decrypt
 * reverses Encrypt. Each method streams the input in 4096-byte blocks through a CryptoStream and
 * writes the result to a new or overwritten output file. A single shared instance is created on
 * first access.
 */
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace CyvaLio.Utility
{
    public class EncDec : ObservableObject
    {
        private static EncDec _instance = null;

        public static EncDec Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new EncDec();
                }
                return _instance;
            }
        }

        # region Common Functions

        #region Encryption Utilities

        public void Encrypt(string fileIn, string fileOut, string Password)
        {
            FileStream fsInput = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
            FileStream fsEncrypted = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
            PasswordDeriveBytes keyPass = new PasswordDeriveBytes(Password, 
                Encoding.ASCII.GetBytes("<SALT_PLACEHOLDER>"));
            Rijndael RMCrypto = Rijndael.Create();
            // The key is the first 32 derived bytes (256 bits) and the IV the next 16, which match
            // the 128-bit block size, so the IV differs from the key.
            RMCrypto.Key = keyPass.GetBytes(32);
            RMCrypto.IV = keyPass.GetBytes(16);
            CryptoStream cs = new CryptoStream(fsEncrypted, RMCrypto.CreateEncryptor(), CryptoStreamMode.Write);
            int bufferLen = 4096;
            byte[] buffer = new byte[bufferLen];
            int bytesRead;
            // The loop stops after a read returns 0, and that last write has no data.
            do
            {
                bytesRead = fsInput.Read(buffer, 0, bufferLen);
                cs.Write(buffer, 0, bytesRead);
            } while (bytesRead != 0);
            // Closing the CryptoStream writes the final padded block and also closes the output
            // file stream.
            cs.Close();
            fsInput.Close();
        }

        /// <summary>
        /// Must get the same password as Encrypt; a different password yields a different key, and
        /// the CryptoStream then throws on the padding check.
        /// </summary>
        public void Decrypt(string fileIn, string fileOut, string Password)
        {
            FileStream fsInput = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
            FileStream fsEncrypted = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
            PasswordDeriveBytes keyPass = new PasswordDeriveBytes(Password,
                Encoding.ASCII.GetBytes("<SALT_PLACEHOLDER>"));
            Rijndael RMCrypto = Rijndael.Create();
            RMCrypto.Key = keyPass.GetBytes(32);
            RMCrypto.IV = keyPass.GetBytes(16);
            CryptoStream cs = new CryptoStream(fsEncrypted, RMCrypto.CreateDecryptor(), CryptoStreamMode.Write);
            int bufferLen = 4096;
            byte[] buffer = new byte[bufferLen];
            int bytesRead;
            do
            {
                bytesRead = fsInput.Read(buffer, 0, bufferLen);
                cs.Write(buffer, 0, bytesRead);
            } while (bytesRead != 0);
            cs.Close();
            fsInput.Close();
        }

        #endregion

        #endregion

    }
}
