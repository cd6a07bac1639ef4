/*
 * Wraps Newtonsoft Json for any T and layers byte formats on top of it. SerializeToBytes encodes
 * to UTF-8, then optionally GZips, then optionally encrypts, and TryToDeserialize undoes those
 * steps in reverse. Reading with no mode tries encrypted, compressed and plain in that order,
 * treating any exception or null result as the wrong format. The AES key is derived from the same
 * constant inputs on every call, so every save and read uses the same key.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

/// <summary>
/// Json (de)serialization of the game's data plus the byte formats of the save files:
/// Plain = UTF-8 Json, Compressed = GZip of it, CompressedAndEncrypted = AES-CBC (random IV first)
/// of the compressed bytes. Reading with ConversionMode.None tries the formats in turn.
/// </summary>
public static class FENLAREXSerializator<T>
{
    /// <summary>
    /// These are the inputs to the key derivation in CreateAes. Changing either one makes existing
    /// encrypted saves unreadable.
    /// </summary>
    private const string PASSPHRASE = "FENLAREX.SaveGame";
    private const string SALT = "Reborn.Gladiators";

    public static string Serialize(T _object, TypeNameHandling? _typeNameHandling = null)
    {
        // Reference loops are ignored, and type names are written only when a handling is passed.
        return JsonConvert.SerializeObject(_object, GetSettings(_typeNameHandling));
    }

    public static T Deserialize(string _json, TypeNameHandling? _typeNameHandling = null)
    {
        return JsonConvert.DeserializeObject<T>(_json, GetSettings(_typeNameHandling));
    }

    public static T Deserialize(byte[] _bytes)
    {
        // Reading with any format, with the success flag discarded, so unreadable bytes give
        // default(T).
        bool success;
        return TryToDeserialize(_bytes, out success, ConversionMode.None);
    }

    public static byte[] SerializeToBytes(T _object, ConversionMode _mode)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(Serialize(_object));
        // Encryption runs on the GZip output, so both Compressed and CompressedAndEncrypted
        // compress first.
        if (_mode == ConversionMode.Compressed || _mode == ConversionMode.CompressedAndEncrypted)
        {
            bytes = Compress(bytes);
        }
        if (_mode == ConversionMode.CompressedAndEncrypted)
        {
            bytes = Encrypt(bytes);
        }
        return bytes;
    }

    /// <summary>
    /// Reads bytes written by SerializeToBytes in the given mode (None: any mode); on failure
    /// returns default(T) with _success false.
    /// </summary>
    public static T TryToDeserialize(byte[] _bytes, out bool _success, ConversionMode _mode)
    {
        _success = false;
        // Null or empty input fails at once, without trying any format.
        if (_bytes == null || _bytes.Length == 0)
        {
            return default(T);
        }

        // A specific mode is tried alone. With None, each format in turn gets the original bytes
        // until one parses to a non-null result.
        ConversionMode[] modes = _mode == ConversionMode.None
            ? new ConversionMode[] { ConversionMode.CompressedAndEncrypted, ConversionMode.Compressed, ConversionMode.Plain }
            : new ConversionMode[] { _mode };

        for (int i = 0; i < modes.Length; i++)
        {
            try
            {
                // Each attempt restarts from the untouched input, never from a previous attempt's
                // partial output.
                byte[] bytes = _bytes;
                if (modes[i] == ConversionMode.CompressedAndEncrypted)
                {
                    bytes = Decrypt(bytes);
                }
                // Both non-plain formats are decompressed, the encrypted one after decryption.
                if (modes[i] != ConversionMode.Plain)
                {
                    bytes = Decompress(bytes);
                }
                T result = Deserialize(Encoding.UTF8.GetString(bytes));
                // A null result counts as failure, such as Json text null for a reference type, so
                // the next format is tried.
                if (result != null)
                {
                    _success = true;
                    return result;
                }
            }
            catch (Exception)
            {
                // Not in this format; the next one is tried.
            }
        }
        return default(T);
    }

    private static JsonSerializerSettings GetSettings(TypeNameHandling? _typeNameHandling)
    {
        JsonSerializerSettings settings = new JsonSerializerSettings();
        settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
        if (_typeNameHandling.HasValue)
        {
            settings.TypeNameHandling = _typeNameHandling.Value;
        }
        return settings;
    }

    private static byte[] Compress(byte[] _data)
    {
        using (MemoryStream output = new MemoryStream())
        {
            // The GZip stream is disposed before ToArray, so its final block and trailer reach
            // output.
            using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
            {
                gzip.Write(_data, 0, _data.Length);
            }
            return output.ToArray();
        }
    }

    private static byte[] Decompress(byte[] _data)
    {
        using (MemoryStream input = new MemoryStream(_data))
        using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
        using (MemoryStream output = new MemoryStream())
        {
            gzip.CopyTo(output);
            return output.ToArray();
        }
    }

    private static Aes CreateAes()
    {
        Aes aes = Aes.Create();
        // PBKDF2 with SHA-256 and 1000 iterations yields a 32-byte key, which makes the cipher
        // AES-256.
        aes.Key = Rfc2898DeriveBytes.Pbkdf2(PASSPHRASE, Encoding.UTF8.GetBytes(SALT), 1000, HashAlgorithmName.SHA256, 32);
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        return aes;
    }

    private static byte[] Encrypt(byte[] _data)
    {
        using (Aes aes = CreateAes())
        {
            // A fresh random IV is made for each encryption and written in front of the
            // ciphertext: 16 IV bytes, then the cipher bytes, which is the layout Decrypt reads.
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(_data, aes.IV);
            byte[] result = new byte[aes.IV.Length + cipher.Length];
            Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
            Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
            return result;
        }
    }

    private static byte[] Decrypt(byte[] _data)
    {
        using (Aes aes = CreateAes())
        {
            // 16 is the AES block size, matching the IV Encrypt prepends. Input shorter than 16
            // bytes throws in BlockCopy, which TryToDeserialize treats as the wrong format.
            byte[] iv = new byte[16];
            Buffer.BlockCopy(_data, 0, iv, 0, iv.Length);
            byte[] cipher = new byte[_data.Length - iv.Length];
            Buffer.BlockCopy(_data, iv.Length, cipher, 0, cipher.Length);
            // A wrong key or damaged bytes typically fail the PKCS7 padding check and throw here.
            return aes.DecryptCbc(cipher, iv);
        }
    }
}
