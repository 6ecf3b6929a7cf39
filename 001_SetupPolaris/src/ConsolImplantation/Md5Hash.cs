/*
 * Computes MD5 digests of byte arrays, array prefixes, streams or files and renders the 16-byte
 * result as lowercase hex text, with or without dashes between bytes; the HexaHash helpers chain
 * Hash into FormatHash.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace ConsolImplantation
{
    internal class Md5Hash
    {
        public static byte[] Hash(byte[] data)
        {
            MD5 Md = new MD5CryptoServiceProvider();
            return Md.ComputeHash(data);
        }
        public static byte[] Hash(byte[] data, int Length)
        {
            MD5 Md = new MD5CryptoServiceProvider();
            return Md.ComputeHash(data, 0, Length);
        }
        /// <summary>
        /// Reads from the stream's current position to its end and leaves the stream open for the
        /// caller.
        /// </summary>
        public static byte[] Hash(Stream Flux)
        {
            MD5 Md = new MD5CryptoServiceProvider();
            return Md.ComputeHash(Flux);
        }
        public static byte[] Hash(string Filename)
        {
            // FileShare.ReadWrite lets the file be hashed while other handles have it open for
            // writing; the finally block closes it even when hashing throws.
            Stream Flux = File.Open(Filename,
                FileMode.Open,
                FileAccess.Read,
                FileShare.ReadWrite);
            try
            {
                MD5 Md = new MD5CryptoServiceProvider();
                return Md.ComputeHash(Flux);
            }
            finally
            {
                Flux.Close();
            }
        }
        /// <summary>
        /// Each byte becomes two lowercase hex digits. With Separated, bytes {0x0A, 0xFF} give
        /// "0a-ff", because Substring(1) drops the leading dash the loop adds; otherwise they give
        /// "0aff".
        /// </summary>
        public static string FormatHash(byte[] Hash, bool Separated)
        {
            if (Separated)
            {
                string returnValue = "";
                foreach (byte b in Hash)
                {
                    returnValue += "-" + String.Format("{0:x2}", b);
                }
                return returnValue.Substring(1);
            }
            else
            {
                string returnValue = "";
                foreach (byte b in Hash)
                {
                    returnValue += String.Format("{0:x2}", b);
                }
                return returnValue;
            }
        }
        public static string HexaHash(byte[] data)
        {
            return Md5Hash.FormatHash(Md5Hash.Hash(data), false);
        }
        public static string HexaHash(byte[] data, int Len)
        {
            return Md5Hash.FormatHash(Md5Hash.Hash(data, Len), false);
        }
        public static string SeparatedHexaHash(byte[] data)
        {
            return Md5Hash.FormatHash(Md5Hash.Hash(data), true);
        }

    }//end Class
}//end ConsolImplantation
