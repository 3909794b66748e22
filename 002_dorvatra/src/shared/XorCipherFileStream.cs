/*
 * Writes text to a file as two bytes per character, XOR-ciphered with a cipher built from a key,
 * and reads such a file back. Writing ciphers each character's byte pair in a shared two-byte
 * buffer before it goes to the stream. Reading loads the whole file, ciphers all bytes at once,
 * then joins each byte pair into one character. ConverterEx does the splitting and joining through
 * a struct that overlays a char with two bytes.
 */
using System;
using System.IO;

namespace dorvatra.shared
{
    internal class XorCipherFileStream : IDisposable
    {
        private FileStream fs;
        private XorCipher cipher;
        /// <summary>
        /// Reused by every Write(char) call, so each character is split and ciphered in place
        /// without a new allocation.
        /// </summary>
        private byte[] buffer = new byte[2];


        public XorCipherFileStream(string filePath, FileMode mode, string key)
        {
            fs = new FileStream(filePath, mode);
            cipher = new XorCipher(key);
        }

        public void Dispose()
        {
            fs.Close();
        }

        public void Write(char c)
        {
            ConverterEx.ToTwoBytes(c, buffer);
            cipher.ApplyInPlace(buffer);
            fs.Write(buffer, 0, 2);
        }

        public void Write(string str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                Write(str[i]);
            }
        }
        
        public void WriteLine(string str)
        {
            Write(str);
            // The line end is a single '\n' character, written as two ciphered bytes like any
            // other character.
            Write('\n');
        }

        public static string ReadAllText(string filePath, string key)
        {
            byte[] bytes = File.ReadAllBytes(filePath);
            XorCipher cipher = new XorCipher(key);
            cipher.ApplyInPlace(bytes);

            return ReinterpretBytesAsString(bytes);
        }

        private static string ReinterpretBytesAsString(byte[] bytes)
        {
            // Each char takes two bytes, so 6 bytes give 3 chars.
            char[] resultArray = new char[bytes.Length / 2];

            for (int i = 0, j = 0; i < bytes.Length; j++)
            {
                char reinterpreted = ConverterEx.ToChar(bytes[i], bytes[i + 1]);
                resultArray[j] = reinterpreted;
                i += 2;
            }

            return new string(resultArray);
        }
    }

    internal static class ConverterEx
    {
        /// <summary>
        /// Explicit layout puts the char and byte_1 at offset 0 and byte_2 at offset 1. On a
        /// little-endian machine, 'A' (0x0041) splits into byte_1 = 0x41 and byte_2 = 0x00.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
        private struct Union__Char_Bytes
        {
            [System.Runtime.InteropServices.FieldOffset(0)]
            public char character;

            [System.Runtime.InteropServices.FieldOffset(0)]
            public byte byte_1;

            [System.Runtime.InteropServices.FieldOffset(1)]
            public byte byte_2;
        }

        public static void ToTwoBytes(char input, out byte byte_1, out byte byte_2)
        {
            Union__Char_Bytes union = new Union__Char_Bytes();
            union.character = input;
            byte_1 = union.byte_1;
            byte_2 = union.byte_2;
        }

        public static void ToTwoBytes(char input, byte[] outBuffer)
        {
            Union__Char_Bytes union = new Union__Char_Bytes();
            union.character = input;
            outBuffer[0] = union.byte_1;
            outBuffer[1] = union.byte_2;
        }

        public static char ToChar(byte byte_1, byte byte_2)
        {
            Union__Char_Bytes union = new Union__Char_Bytes();
            union.byte_1 = byte_1;
            union.byte_2 = byte_2;
            return union.character;
        }
    }
}
