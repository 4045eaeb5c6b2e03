/*
 * Stores one password per terminal as a file named by its IMEI in the info folder beside the
 * executable, encrypted with a key derived from that IMEI. Saving pads the IMEI into a passphrase,
 * derives key and IV with Rfc2898DeriveBytes and the class salt, encrypts with Rijndael and
 * Base64-encodes the result. Reading reverses these steps with the same IMEI. Failures are logged
 * and turned into empty strings or false instead of exceptions.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace ZalveNix
{
    public static class CryptUtils
    {
        private static void checkPasswordsDirectory()
        {
            if (!Directory.Exists(passwordsDirectory))
                Directory.CreateDirectory(passwordsDirectory);
        }

        /// <summary>
        /// Returns an empty string when the file is missing, empty or unreadable, or when it fails
        /// to decrypt, so callers cannot tell these cases apart from a terminal that has no stored
        /// password.
        /// </summary>
        public static string GetPasswordForTerminal(string imei)
        {
            string result = string.Empty;
            try
            {
                checkPasswordsDirectory();
                string filePath = Path.Combine(passwordsDirectory, imei);
                if (!File.Exists(filePath))
                    return result;
                string text = File.ReadAllText(filePath);
                if (string.IsNullOrEmpty(text))
                    return result;
                result = GetDecryptString(text, imei);
            }
            catch(Exception e)
            {
                MainForm.wrtiteToLogFile("Ошибка получения пароля: " + e.ToString());
            }
            return result;
        }

        public static bool SavePasswordForTerminal(string imei, string password)
        {
            bool result = true;
            try
            {
                checkPasswordsDirectory();
                string filePath = Path.Combine(passwordsDirectory, imei);
                if (File.Exists(filePath))
                    File.Delete(filePath);
                // If encryption fails, GetEncryptString returns an empty string, an empty file is
                // written and the method still returns true; GetPasswordForTerminal later reads
                // that file as no password.
                string text = GetEncryptString(password, imei);
                File.WriteAllText(filePath, text);
            }
            catch(Exception e)
            {
                MainForm.wrtiteToLogFile("Ошибка сохранения пароля: " + e.ToString());
                result = false;
            }
            return result;
        }

        private static string GetPasswordFromIMEI(string imei)
        {
            // Left-pads to 32 characters: a 15-digit IMEI gets 17 leading underscores. Strings of
            // 32 or more characters pass unchanged.
            return imei.PadLeft(32,'_');
        }
        private static RijndaelManaged NewRijndaelManaged(string password)
        {
            var salt = System.Text.Encoding.ASCII.GetBytes(CryptUtils.salt);
            var key = new Rfc2898DeriveBytes(password, salt);
            var aesAlg = new RijndaelManaged();
            // Key and IV come from consecutive bytes of one derivation stream. With Rijndael's
            // default 256-bit key and 128-bit block, the first 32 bytes are the key and the next
            // 16 are the IV. Swapping these lines or changing the sizes changes both, and existing
            // files no longer decrypt.
            aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
            aesAlg.IV = key.GetBytes(aesAlg.BlockSize / 8);
            return aesAlg;
        }


        private static string EncryptRijndael(string text, string imei)
        {
            var aesAlg = NewRijndaelManaged(GetPasswordFromIMEI(imei));
            var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
            var msEncrypt = new MemoryStream();
            using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
            using (var swEncrypt = new StreamWriter(csEncrypt))
            {
                swEncrypt.Write(text);
            }
            // ToArray is taken only after the writers are disposed, since disposing the
            // CryptoStream writes the final padded block.
            var buf = msEncrypt.ToArray();
            return Convert.ToBase64String(buf);
        }

        private static string DecryptRijndael(string cipherText, string imei)
        {
            string plaintext;
            var aesAlg = NewRijndaelManaged(GetPasswordFromIMEI(imei));
            var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
            // Invalid Base64 throws here; GetDecryptString catches it, logs it and returns an
            // empty string.
            var cipher = Convert.FromBase64String(cipherText);
            using (var msDecrypt = new MemoryStream(cipher))
            using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
            using (var srDecrypt = new StreamReader(csDecrypt))
            {
                plaintext = srDecrypt.ReadToEnd();
            }
            return plaintext;
        }

        public static string GetEncryptString(string data, string imei)
        {
            string result = "";
            try
            {
                result = EncryptRijndael(data, imei);
            }
            catch (Exception e)
            {
                MainForm.wrtiteToLogFile("Ошибка при шифровании пароля: " + e.ToString());
                result = "";
            }
            return result;
        }

        public static string GetDecryptString(string data, string imei)
        {
            string result = "";
            try
            {
                result = DecryptRijndael(data, imei);
            }
            catch (Exception e)
            {
                MainForm.wrtiteToLogFile("Ошибка при расшифровке пароля: " + e.ToString());
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Changing the salt changes every derived key, so files saved earlier can no longer be
        /// read.
        /// </summary>
        private static string salt = "SALT_PLACEHOLDER";
        private static string passwordsDirectory = Path.Combine(Application.StartupPath, "info");
    }
}
