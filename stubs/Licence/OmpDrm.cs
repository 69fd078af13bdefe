// Stand-in for the player's licence (DRM) service: not the real service. It makes no key and
// refuses every request; a key given by the settings is kept as it is and unlocks nothing.
using System;
using System.Security.Cryptography;
using System.Text;

namespace OMP
{
    public static class OmpDrm
    {
        public static string DrmKey = "";
        public static string DrmUserName = "";

        /// <summary>
        /// Why the last key request failed; set once the request is answered.
        /// </summary>
        public static string LastError = "";

        /// <summary>
        /// Raised when a key request has been answered (always without a key).
        /// </summary>
        public static event EventHandler DrmKeyReceived;

        /// <summary>
        /// This machine's id: a hash of its name and the user's.
        /// </summary>
        public static string PCID
        {
            get
            {
                using (MD5 md5 = MD5.Create())
                {
                    byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    return BitConverter.ToString(hash).Replace("-", "");
                }
            }
        }

        /// <summary>
        /// Asks for a key for the shop account: the answer is always a refusal, and no key is set.
        /// </summary>
        public static void GetDrmKeyAsync(string mail, string pass)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                LastError = "The licence service refused the request.";
                EventHandler handler = DrmKeyReceived;
                if (handler != null) handler(null, EventArgs.Empty);
            });
        }
    }
}
