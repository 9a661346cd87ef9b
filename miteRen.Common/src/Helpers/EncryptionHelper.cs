/*
 * Encrypts and decrypts UTF-8 text with AES-256 in CBC mode. The password is first hashed with
 * SHA-256 and then stretched with PBKDF2 over a salt into both the key and the IV. The public text
 * methods convert between strings and Base64, use a fixed default salt when none is given, and
 * pass the work to the private AES routines. The random-salt variant hands its salt back, and the
 * caller must supply that salt again to decrypt. A separate routine encrypts certificate passwords
 * with a key and IV built from constants, and a small method builds a phrase by interleaving two
 * strings.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace miteRen.Common.Helpers;

/**
 * Helper for en- and decrypting texts with AES
 */
public static class EncryptionHelper
{
    private const string DCK1 = "<key-part-1>";
    private const string DCK2 = "<key-part-2>";
    private const string DCK3 = "<key-part-3>";
    private const string DCK4 = "<key-part-4>";
    private const string DCK5 = "<key-part-5>";

    /// <summary>
    /// Fills a new 8-byte salt from the cryptographic random generator and encrypts with it. Eight
    /// bytes is the minimum AES_Encrypt accepts, and the salt is returned through the out parameter
    /// because decryption cannot succeed without it.
    /// </summary>
    private static byte[] AES_EncryptRandomSalt(byte[] bytesToBeEncrypted, byte[] passwordBytes, out byte[] salt)
    {
        // Set a random salt
        salt = new byte[8];
        using (var rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(salt);
        }

        return AES_Encrypt(bytesToBeEncrypted, passwordBytes, salt);
    }

    /// <summary>
    /// Derives the key and IV from the password and salt, then encrypts. AES_Decrypt repeats the
    /// same derivation, so the ciphertext carries no IV and decrypts only with the identical
    /// password bytes and salt.
    /// </summary>
    private static byte[] AES_Encrypt(byte[] bytesToBeEncrypted, byte[] passwordBytes, byte[] saltBytes)
    {
        // Set a salt
        if (saltBytes.Length < 8)
        {
            throw new ArgumentException("Salt must have at least 8 bytes");
        }

        var encryptedBytes = Array.Empty<byte>();
        using (var ms = new MemoryStream())
        {
            using (var aes = Aes.Create())
            {
                aes.KeySize = 256; // Set to 256 bits (AES256)
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;

                // Set key and IV derived from password
                var keySizeBytes = aes.KeySize / 8;
                var ivSizeBytes = aes.BlockSize / 8;
                // The buffer holds 48 bytes: 256/8 = 32 key bytes followed by 128/8 = 16 IV bytes,
                // all filled by the one PBKDF2 call below.
                var keyIv = new byte[keySizeBytes + ivSizeBytes];
                // derive using recommended Rfc2898DeriveBytes.Pbkdf2 (AesCryptoServiceProvider.DeriveBytes is legacy and not supported anymore)
                Rfc2898DeriveBytes.Pbkdf2(passwordBytes, saltBytes, keyIv, 1000, HashAlgorithmName.SHA1);
                // The first 32 bytes become the key and bytes 32 to 47 become the IV; array ranges
                // produce copies, so keyIv is not shared with the Aes instance.
                aes.Key = keyIv[..keySizeBytes];
                aes.IV = keyIv[keySizeBytes..(keySizeBytes + ivSizeBytes)];

                using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
                    // Writes the final padded block before the buffer is read. With the default
                    // PKCS7 padding the output is the input length rounded up to the next multiple
                    // of 16, so 5 bytes give 16 and exactly 16 bytes give 32.
                    cs.FlushFinalBlock();
                    encryptedBytes = ms.ToArray();
                }
            }
        }

        return encryptedBytes;
    }

    /// <summary>
    /// Mirrors AES_Encrypt: it rebuilds the same 32-byte key and 16-byte IV from the password and
    /// salt, then runs the decryptor.
    /// </summary>
    private static byte[] AES_Decrypt(byte[] bytesToBeDecrypted, byte[] passwordBytes, byte[] saltBytes)
    {
        // Set a salt
        if (saltBytes.Length < 8)
        {
            throw new ArgumentException("Salt must have at least 8 bytes");
        }

        var decryptedBytes = Array.Empty<byte>();
        using (var ms = new MemoryStream())
        {
            using (var aes = Aes.Create())
            {
                aes.KeySize = 256; // Set to 256 bits (AES256)
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;

                // Set key and IV
                var keySizeBytes = aes.KeySize / 8;
                var ivSizeBytes = aes.BlockSize / 8;
                var keyIv = new byte[keySizeBytes + ivSizeBytes];
                // derive using recommended Rfc2898DeriveBytes.Pbkdf2 (AesCryptoServiceProvider.DeriveBytes is legacy and not supported anymore)
                Rfc2898DeriveBytes.Pbkdf2(passwordBytes, saltBytes, keyIv, 1000, HashAlgorithmName.SHA1);
                aes.Key = keyIv[..keySizeBytes];
                aes.IV = keyIv[keySizeBytes..(keySizeBytes + ivSizeBytes)];

                using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);
                    // Strips the padding from the last block. A wrong password or salt, or input
                    // that is not a multiple of 16 bytes, usually makes this call throw a
                    // CryptographicException instead of returning bytes.
                    cs.FlushFinalBlock();
                    decryptedBytes = ms.ToArray();
                }
            }
        }

        return decryptedBytes;
    }

    /// <summary>
    /// Returns the ciphertext as Base64 so it can be stored as text; DecryptText with the same
    /// password and salt reverses it.
    /// </summary>
    public static string EncryptText(string input, string password, byte[] salt = null)
    {
        var encrypted = EncryptString(input, password, salt);
        return Convert.ToBase64String(encrypted);
    }

    /// <summary>
    /// Null input is encrypted as an empty string, which still yields one 16-byte padding block; a
    /// null password makes the UTF-8 conversion throw.
    /// </summary>
    public static byte[] EncryptString(string input, string password, byte[] salt = null)
    {
        // Get the bytes of the string
        var bytesToBeEncrypted = Encoding.UTF8.GetBytes(input ?? "");
        var passwordBytes = Encoding.UTF8.GetBytes(password);

        // Hash the password with SHA256
        passwordBytes = SHA256.HashData(passwordBytes);

        // Without a salt, the fixed eight-byte sequence 1 to 8 is used, the same default as in
        // DecryptString, so both sides must either omit the salt or pass the same one.
        return AES_Encrypt(bytesToBeEncrypted, passwordBytes, salt ?? new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
    }

    public static string DecryptText(string input, string password, byte[] salt = null)
    {
        // An empty string returns empty at once; any other value must be valid Base64 or
        // FromBase64String throws.
        if (input == "") return "";
        var decrypted = DecryptString(Convert.FromBase64String(input), password, salt);
        return decrypted;
    }

    /// <summary>
    /// Applies the same SHA-256 password hashing and default salt as EncryptString, then decodes
    /// the plaintext bytes as UTF-8.
    /// </summary>
    public static string DecryptString(byte[] bytesToBeDecrypted, string password, byte[] salt = null)
    {
        var passwordBytes = Encoding.UTF8.GetBytes(password);

        // Hash the password with SHA256
        passwordBytes = SHA256.HashData(passwordBytes);

        var bytesDecrypted = AES_Decrypt(bytesToBeDecrypted, passwordBytes, salt ?? new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
        return Encoding.UTF8.GetString(bytesDecrypted);
    }

    /// <summary>
    /// Same steps as EncryptText but with a new random 8-byte salt on each call, so encrypting the
    /// same text twice gives different Base64. The caller has to keep salt and pass it to
    /// DecryptText.
    /// </summary>
    public static string EncryptTextRandomSalt(string input, string password, out byte[] salt)
    {
        // Get the bytes of the string
        var bytesToBeEncrypted = Encoding.UTF8.GetBytes(input ?? "");
        var passwordBytes = Encoding.UTF8.GetBytes(password);

        // Hash the password with SHA256
        passwordBytes = SHA256.HashData(passwordBytes);

        var encrypted = AES_EncryptRandomSalt(bytesToBeEncrypted, passwordBytes, out salt);
        return Convert.ToBase64String(encrypted);
    }

    /// <summary>
    /// Builds a phrase by taking characters alternately from the two constants, starting with key1;
    /// inputs AB and CD would give ACBD.
    /// </summary>
    public static string CommonKeyPhrase()
    {
        const string key1 = "PAEODRE";
        const string key2 = "LCHLEKY";

        var a1 = key1.ToCharArray();
        var a2 = key2.ToCharArray();
        var chars = new char[a1.Length + a2.Length];

        for (var i = 0; i < a1.Length; i++)
        {
            chars[(i * 2)] = a1[i];
            // The bounds check lets key2 be shorter than key1, in which case unfilled slots stay
            // as null characters; characters of key2 past key1's length are never copied.
            if (a2.Length > i) chars[(i * 2) + 1] = a2[i];
        }

        return new string(chars);
    }

    /// <summary>
    /// Null or empty passwords return null instead of ciphertext; otherwise the UTF-8 bytes are
    /// encrypted with the Aes defaults and returned as Base64.
    /// </summary>
    public static string EncryptCertificatePass(string pass)
    {
        if (pass is null || pass.Length == 0)
            return null;

        using var aes = Aes.Create();
        // Stretches the composed key string with 2048 PBKDF2 iterations and takes 32 bytes, which
        // makes the key 256 bits.
        using var key = new Rfc2898DeriveBytes(TorvirioCertKey(), 0, 2048);
        var keyBytes = key.GetBytes(32);
        // The IV is the fixed 16-byte table, matching the 128-bit AES block.
        using var encryptor = aes.CreateEncryptor(keyBytes, TorvirioCertIV());
        using var ms = new MemoryStream();
        using var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
        var plainTextManagerBytes = System.Text.Encoding.UTF8.GetBytes(pass);
        cs.Write(plainTextManagerBytes, 0, plainTextManagerBytes.Length);
        cs.FlushFinalBlock();
        return Convert.ToBase64String(ms.ToArray());
    }

    /// <summary>
    /// Joins the five constants with hyphens into the password string used for certificate key
    /// derivation.
    /// </summary>
    private static string TorvirioCertKey()
    {
        return $"{DCK1}-{DCK2}-{DCK3}-{DCK4}-{DCK5}";
    }

    /// <summary>
    /// Returns a new 16-byte array on each call, the length AES requires for an IV.
    /// </summary>
    private static byte[] TorvirioCertIV()
    {
        return [
            0x01, 0xFF, 0x02, 0xFE, 0x03, 0xFD, 0x04, 0xFC, 0x05, 0xFB, 0x06, 0xFA, 0x07, 0xF9, 0x08, 0xF8
        ];
    }
}
