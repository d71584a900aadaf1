/*
 * Turns object graphs into JSON text and encrypts or decrypts strings with AES, carrying cipher
 * text as base64. JsonEncode recurses through nulls, strings and chars, bools, dictionaries, other
 * sequences and floating-point numbers, and writes any other value as invariant-culture text.
 * AES_decrypt returns an empty string instead of throwing when its input is not base64 or does not
 * decrypt.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

// 서버 통신용 JSON 인코딩과 AES 암호화 (서버와 같은 파일을 사용)
public class Encoder
{
    /// <summary>
    /// AES_encrypt and AES_decrypt both use this key and IV, so text round-trips only with the same
    /// pair.
    /// </summary>
    private static readonly byte[] _key = Encoding.UTF8.GetBytes("JumpWarriorAesKey0123456789abcde");
    private static readonly byte[] _iv = Encoding.UTF8.GetBytes("JumpWarriorIv016");

    public static string JsonEncode(object value)
    {
        StringBuilder builder = new StringBuilder();
        Write(builder, value);
        return builder.ToString();
    }

    private static void Write(StringBuilder builder, object value)
    {
        if (value == null)
        {
            builder.Append("null");
        }
        else if (value is string || value is char)
        {
            builder.Append('"');
            foreach (char c in value.ToString())
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ') builder.Append("\\u" + ((int)c).ToString("x4"));
                        else builder.Append(c);
                        break;
                }
            }
            builder.Append('"');
        }
        else if (value is bool)
        {
            builder.Append((bool)value ? "true" : "false");
        }
        else if (value is IDictionary)
        {
            IDictionary dictionary = (IDictionary)value;
            builder.Append('{');
            bool first = true;
            foreach (DictionaryEntry entry in dictionary)
            {
                if (!first) builder.Append(',');
                first = false;
                Write(builder, entry.Key.ToString());
                builder.Append(':');
                Write(builder, entry.Value);
            }
            builder.Append('}');
        }
        else if (value is IEnumerable)
        {
            builder.Append('[');
            bool first = true;
            foreach (object item in (IEnumerable)value)
            {
                if (!first) builder.Append(',');
                first = false;
                Write(builder, item);
            }
            builder.Append(']');
        }
        else if (value is float || value is double || value is decimal)
        {
            // Floats are widened to double before "R" formatting, so 0.1f is written as
            // 0.10000000149011612.
            builder.Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
        }
        else
        {
            builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }

    public static string AES_encrypt(string text)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = _key;
            aes.IV = _iv;
            byte[] plain = Encoding.UTF8.GetBytes(text);
            // Aes.Create defaults to CBC mode with PKCS7 padding, so the output length is a
            // multiple of 16 bytes before base64.
            return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
        }
    }

    public static string AES_decrypt(string text)
    {
        try
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = _key;
                aes.IV = _iv;
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }
        catch (FormatException)
        {
            return string.Empty;
        }
        catch (CryptographicException)
        {
            return string.Empty;
        }
    }
}
