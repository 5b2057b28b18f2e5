/*
 * Rebuilds the start-up state that each test needs. It copies the "default" folder beside the test
 * binaries into a new temporary directory, writes any override files, and makes that directory the
 * working directory. It then resets the statics and runs Program.LoadSettings. Reflection helpers
 * reach private fields, static fields and handlers. Because the working directory and statics are
 * shared, parallel test runs are disabled for the assembly.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MultiSearch.Tests
{
    /// <summary>
    /// Prepares what Program.Main prepares: a copy of the shipped profile in a temporary working
    /// directory, then Program.LoadSettings on it.
    /// </summary>
    static class Profile
    {
        public static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";

        public static string Load(params string[] fileAndContent)
        {
            // A new folder per call, so no test sees files written by another.
            string sDir = Path.Combine(Path.GetTempPath(), "multisearch-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(BinDir, "default"), Path.Combine(sDir, "default"));
            // Arguments come as name and content pairs; an odd count throws on the missing
            // content.
            for (int i = 0; i < fileAndContent.Length; i += 2)
                File.WriteAllText(Path.Combine(sDir, "default", fileAndContent[i]), fileAndContent[i + 1]);

            Directory.SetCurrentDirectory(sDir);
            // a new process: logging off until LoadSettings turns it on, the language file beside
            // the program
            SetStatic(typeof(lib_Log), "bLogDisabled", true);
            SetStatic(typeof(lib_Config), "gsGetExecPath", BinDir);
            lib_Config.gbPortableEdition = true;
            // Set after the portable flag and the working directory, so the log path lies inside
            // the new profile.
            lib_Log.gsLogFile = lib_Config.UserAppDataFile("global-log.csv");
            // Real fetches stay on until FeedPage switches them to a file.
            lib_Web.gbLoadFile = false;
            Assert.True(Program.LoadSettings());
            return Path.Combine(sDir, "default");
        }

        /// <summary>
        /// Makes every fetch read this page instead of the network.
        /// </summary>
        public static void FeedPage(string sContent)
        {
            // Each call makes a new temporary file, and earlier ones are left on disk.
            lib_Web.gsFileToSave = Path.GetTempFileName();
            File.WriteAllText(lib_Web.gsFileToSave, sContent);
            lib_Web.gbLoadFile = true;
        }

        public static void SetStatic(Type tType, string sField, object oValue)
        {
            tType.GetField(sField, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, oValue);
        }

        public static T Get<T>(object oTarget, string sField)
        {
            return (T)oTarget.GetType().GetField(sField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oTarget);
        }

        /// <summary>
        /// Takes the first non-public instance method with the right name and argument count, so
        /// overloads with equal counts can't be told apart. It throws MissingMethodException when
        /// none matches.
        /// </summary>
        public static object Call(object oTarget, string sMethod, params object[] oArgs)
        {
            foreach (MethodInfo mi in oTarget.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance))
                if (mi.Name == sMethod && mi.GetParameters().Length == oArgs.Length)
                    return mi.Invoke(oTarget, oArgs);
            throw new MissingMethodException(sMethod);
        }

        private static void Copy(string sFrom, string sTo)
        {
            Directory.CreateDirectory(sTo);
            foreach (string sFile in Directory.GetFiles(sFrom))
                File.Copy(sFile, Path.Combine(sTo, Path.GetFileName(sFile)));
            foreach (string sSub in Directory.GetDirectories(sFrom))
                Copy(sSub, Path.Combine(sTo, Path.GetFileName(sSub)));
        }
    }
}
