/*
 * Encrypts and decrypts strings with RijndaelManaged at its default settings, returning the
 * ciphertext as Base64. The key and IV both come from the password through Rfc2898DeriveBytes with
 * a fixed salt and 1000 iterations. Because of this, the same text and password always give the
 * same Base64 output. Encrypt and Decrypt use the static Password and catch every exception:
 * Encrypt then returns an empty string, and Decrypt returns its input unchanged.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace Utilities
{
    public class CipherClass
    {
        private static string password = "PASSWORD_PLACEHOLDER";
        /// <summary>
        /// Public copy of the private field, read on every Encrypt/Decrypt call, so assigning it
        /// changes the key for all later calls; the private field itself is not read again.
        /// </summary>
        public static string Password = password;
        public static string Encrypt(string text)
        {
            try
            {
                return EncryptString(text, Password);
            }
            catch
            {
                // An empty result can only mean failure: even an empty string encrypts to one
                // padded 16-byte block, which is 24 Base64 characters.
                return string.Empty;
            }
        }
        public static string Decrypt(string text)
        {
            try
            {
                return DecryptString(text, Password);
            }
            catch
            {
                // Text that is not valid Base64, or does not decrypt under this password, is
                // returned exactly as passed in.
                return text;
            }
        }

        public static string EncryptString(string sourceString, string password)
        {
            //RijndaelManagedオブジェクトを作成
            RijndaelManaged rijndael = new RijndaelManaged();

            //パスワードから共有キーと初期化ベクタを作成
            byte[] key, iv;
            // With the default KeySize of 256 and BlockSize of 128, this yields a 32-byte key and
            // a 16-byte IV.
            GenerateKeyFromPassword(password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
            rijndael.Key = key;
            rijndael.IV = iv;

            byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(sourceString);
            //対称暗号化オブジェクトの作成
            ICryptoTransform encryptor = rijndael.CreateEncryptor();
            //バイト配列を暗号化する
            byte[] encBytes = encryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
            //閉じる
            encryptor.Dispose();

            //バイト配列文字列に変換
            return Convert.ToBase64String(encBytes);
        }

        /// <summary>
        /// Reverses EncryptString, so it must be given the same password; bad Base64 or padding
        /// makes it throw.
        /// </summary>
        public static string DecryptString(string sourceString, string password)
        {
            //RijndaelManagedオブジェクトを作成
            RijndaelManaged rijndael = new RijndaelManaged();

            //パスワードから共有キーと初期化ベクタを作成
            byte[] key, iv;
            GenerateKeyFromPassword(password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
            rijndael.Key = key;
            rijndael.IV = iv;

            byte[] strBytes = System.Convert.FromBase64String(sourceString);
            //対称暗号化オブジェクトの作成
            ICryptoTransform decryptor = rijndael.CreateDecryptor();
            //バイト配列を復号する
            byte[] decBytes = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
            //閉じる
            decryptor.Dispose();

            //バイト配列文字列に変換
            return System.Text.Encoding.UTF8.GetString(decBytes);
        }

        /// <summary>
        /// The key and the IV are consecutive reads from one derived byte stream: first keySize/8
        /// bytes, then blockSize/8. Swapping the two GetBytes calls, or changing the salt or the
        /// iteration count, changes both values, and text encrypted earlier no longer decrypts.
        /// </summary>
        private static void GenerateKeyFromPassword(string password, int keySize, out byte[] key, int blockSize, out byte[] iv)
        {
            //パスワードから共有鍵と初期化ベクタを作成
            //saltを決める
            byte[] salt = System.Text.Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");
            //Rfc2898DeriveBytesオブジェクトを作成する
            Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, salt);
            //反復処理回数を指定する デフォルトで1000回
            deriveBytes.IterationCount = 1000;

            //共有鍵を作成
            key = deriveBytes.GetBytes(keySize / 8);
            //初期化ベクタを作成
            iv = deriveBytes.GetBytes(blockSize / 8);
        }
    }
}
