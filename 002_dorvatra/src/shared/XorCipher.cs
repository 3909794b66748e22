/*
 * XORs bytes with the key's characters in turn, wrapping to the key's start when it runs out, so
 * reapplying from the same cursor position restores the input.
 */
using System;
using DBUtil;
using System.Security.Cryptography;
namespace dorvatra.shared
{
    class XorCipher : IDisposable
    {
        private string key;
        private int cursor;
        public XorCipher(string key)
        {
            this.key = key;
        }
        public byte Apply(byte input)
        {
            return (byte)(input ^ Advance());
        }
        public void ApplyInPlace(byte[] bothInAndOut)
        {
            for (int i = 0; i < bothInAndOut.Length; i++)
            {
                bothInAndOut[i] = Apply(bothInAndOut[i]);
            }
        }
        public void Dispose()
        {
            cursor = 0;
        }
        private byte Advance()
        {
            // Casting a char to byte keeps only its low 8 bits; an empty key throws here.
            byte result = (byte)key[cursor];
            cursor++;
            if (cursor == key.Length)
            {
                cursor = 0;
            }
            return result;
        }
    }
}
