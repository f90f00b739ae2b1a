using System;
using System.Buffers.Binary;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CyvaLio.Utility
{
    /// <summary>
    /// Encrypts and decrypts the .crypt, .ecls and .vdb files. An encrypted file is: "FCR1", an int32 LE
    /// length n, n bytes of a random AES-256 key sealed with RSA-OAEP-SHA256, a 16-byte IV, then the
    /// plain file in AES-256-CBC with PKCS7 padding. Encrypting needs the public key; decrypting needs
    /// the key pair, which exists only where InitCryptoKey made it.
    /// </summary>
    public class FileCrypt
    {
        static FileCrypt _instance = null;

        public static FileCrypt Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new FileCrypt();

                return _instance;
            }
        }

        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("FCR1");
        private const string KeyFileName = "GarvavanCryptoKey.key";

        private static string AppDataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Garvavan International Srl", "CyvaLio");

        // This machine's key pair, written by InitCryptoKey.
        private static string KeyPairFile => Path.Combine(AppDataFolder, "settings", "GarvavanCryptoKeyPair.key");

        // The public key is exported to the Temp folder and installed beside the program.
        private static string ExportedKeyFile => Path.Combine(AppDataFolder, "Temp", KeyFileName);

        private static string InstalledKeyFile => Path.Combine(AppContext.BaseDirectory, KeyFileName);

        private RSA _rsa;

        /// <summary>
        /// Makes a new RSA-2048 key pair, keeps it in this machine's key file and uses it from now on.
        /// </summary>
        public void InitCryptoKey()
        {
            _rsa = RSA.Create(2048);
            Directory.CreateDirectory(Path.GetDirectoryName(KeyPairFile));
            File.WriteAllText(KeyPairFile, _rsa.ToXmlString(true));
        }

        public void ExportPublicKey()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ExportedKeyFile));
            File.WriteAllText(ExportedKeyFile, _rsa.ToXmlString(false));
        }

        /// <summary>
        /// Loads this machine's key pair if InitCryptoKey made one, else the installed public key; with
        /// neither, no key is loaded and EncryptFile and DecryptFile fail.
        /// </summary>
        public void ImportPublicKey()
        {
            string keyFile = File.Exists(KeyPairFile) ? KeyPairFile : InstalledKeyFile;
            if (!File.Exists(keyFile))
                return;

            _rsa = RSA.Create();
            _rsa.FromXmlString(File.ReadAllText(keyFile));
        }

        public void EncryptFile(string plainFile, string cryptFile)
        {
            if (_rsa == null)
                throw new CryptographicException("No crypto key imported");

            using Aes aes = Aes.Create();
            aes.KeySize = 256;
            byte[] sealedKey = _rsa.Encrypt(aes.Key, RSAEncryptionPadding.OaepSHA256);
            byte[] data = aes.EncryptCbc(File.ReadAllBytes(plainFile), aes.IV);

            using BinaryWriter writer = new BinaryWriter(File.Create(cryptFile));
            writer.Write(Magic);
            writer.Write(sealedKey.Length);
            writer.Write(sealedKey);
            writer.Write(aes.IV);
            writer.Write(data);
        }

        /// <summary>
        /// Returns the path of a decrypted copy in the temp folder (the caller deletes it),
        /// "NO_CRYPTED" when the file is not encrypted (read it as it is), or an empty string on failure.
        /// </summary>
        public string DecryptFile(string cryptFile)
        {
            try
            {
                byte[] file = File.ReadAllBytes(cryptFile);
                if (file.Length < 8 || !file.AsSpan(0, 4).SequenceEqual(Magic))
                    return "NO_CRYPTED";

                int keyLength = BinaryPrimitives.ReadInt32LittleEndian(file.AsSpan(4));
                using Aes aes = Aes.Create();
                aes.Key = _rsa.Decrypt(file.AsSpan(8, keyLength).ToArray(), RSAEncryptionPadding.OaepSHA256);
                byte[] plain = aes.DecryptCbc(file.AsSpan(8 + keyLength + 16), file.AsSpan(8 + keyLength, 16));

                string plainFile = Path.GetTempFileName();
                File.WriteAllBytes(plainFile, plain);
                return plainFile;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
