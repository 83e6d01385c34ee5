/*
 * Reads the current user's GameConfigStore registry data to find the first linked executable path
 * containing the Counter-Strike Source hl2.exe segment, then saves it as the CSSPath value under a
 * vendor key. Main creates or opens the destination key before the lookup runs, and any exception
 * is printed before waiting for a key press.
 */
using System;
using Microsoft.Win32;

namespace FindCSSPath
{
    internal static class Program
    {
        private const string ParentPath =
            @"System\GameConfigStore\Parents\64753325aa71fbb13b3a7299a86b676cbf41c6b5";
        private const string ChildrenPath = @"System\GameConfigStore\Children\";
        private static void Main()
        {
            try
            {
                var createSubKey= Registry.CurrentUser.CreateSubKey(@"SOFTWARE\SampleVendor");
                var path = GiveMeTheDamnPath();
                // An empty string is written when no child matches or the parent key is absent.
                createSubKey.SetValue("CSSPath", path);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.ReadKey();
            }
        }

        private static string GiveMeTheDamnPath()
        {
            var path = "";
            var openSubKey = Registry.CurrentUser.OpenSubKey(ParentPath);
            if (openSubKey == null)
            {
                return path;
            }

            // If the parent key lacks a Children value, the loop below throws, and Main's handler
            // reports it.
            var children = (string[])openSubKey.GetValue("Children");
            openSubKey.Close();
            foreach (var s in children)
            {
                var openChildSubKey = Registry.CurrentUser.OpenSubKey($"{ChildrenPath}{s}");
                if (openChildSubKey == null)
                {
                    continue;
                }

                var matchedExe = (string)openChildSubKey.GetValue("MatchedExeFullPath");
                openChildSubKey.Close();
                // Contains is an ordinal, case-sensitive match, and the loop stops at the first
                // matching child.
                if (matchedExe == null || !matchedExe.Contains(@"Counter-Strike Source\hl2.exe"))
                {
                    continue;
                }

                path = matchedExe;
                break;
            }

            return path;
        }
    }
}
