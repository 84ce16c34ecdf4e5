// Stand-in for Unity's ads service: an ad is always ready, and showing one prints a line in place
// of a placeholder ad.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool IsReady() { return true; }
        public static void Show() { Console.WriteLine("[ad] a placeholder ad was shown"); }
    }
}
