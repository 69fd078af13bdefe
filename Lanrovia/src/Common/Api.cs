using System;
using System.Security.Cryptography;
using System.Text;

namespace Lanrovia.Common
{
    public static partial class Api
    {
        /// <summary>
        /// MD5 of the text's UTF-8 bytes as 32 lower-case hex digits. The song-file cipher is keyed
        /// with it, so this form must never change.
        /// </summary>
        public static string GetMD5String(string str)
        {
            return GetMD5String(Encoding.UTF8.GetBytes(str));
        }

        public static string GetMD5String(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(data))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 処理時間の記録 (to the debug output).
        /// </summary>
        public static void PerformanceWrite(string message)
        {
            System.Diagnostics.Debug.WriteLine("[Performance] " + message);
        }
    }
}
