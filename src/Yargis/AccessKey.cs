/*
 * Stores a hash of an access key once and checks other keys against it. SetKey may run only once
 * and stores null for a blank key. IsKeyValid compares the string's SHA1() results only when a
 * hash is stored and Global.NoGraphics is true.
 */
using br=Yargis.ByteReplace;
using System;

namespace Yargis
{
    internal static class AccessKey
    {
        private static bool isInitialized;

        private static string keyHash;

        internal static void SetKey(string key)
        {
            // A second call throws even when the first call stored no hash.
            if (isInitialized)
            {
                throw new InvalidOperationException(br.vc(1083423946));
            }
            if (string.IsNullOrWhiteSpace(key))
            {
                keyHash = null;
            }
            else
            {
                keyHash = key.SHA1();
            }
            isInitialized = true;
        }

        internal static bool IsKeyEnabled()
        {
            return Global.NoGraphics && keyHash != null;
        }

        internal static bool IsKeyValid(string key)
        {
            if (!IsKeyEnabled())
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(key))
            {
                return false;
            }
            var hash = key.SHA1();
            return keyHash == hash;
        }
    }
}
