/*
 * Loads the shipped profile through Profile.Load and calls lib_Config and lib_FileCsv directly on
 * temporary files. Settings and language texts are static, so each load replaces what an earlier
 * test left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace MultiSearch.Tests
{
    /// <summary>
    /// The shipped profile through Program.LoadSettings, and the lib_Config and lib_FileCsv rules
    /// it rests on.
    /// </summary>
    public class SettingsTests
    {
        private static string TempFile(string sContent)
        {
            string sFile = Path.GetTempFileName();
            File.WriteAllText(sFile, sContent);
            return sFile;
        }

        [Fact]
        public void ShippedProfileLoadsSearchTypesLanguageAndUserAgent()
        {
            string sProfile = Profile.Load();

            // The shipped profile has two types, and the second has "1" in its fourth column.
            Assert.Equal(new[] { "Web", "Web, one engine at a time" }, Program.glsSearchType.Select(t => t[0]));
            Assert.Equal("1", Program.glsSearchType[1][3]);
            Assert.Equal('|', Program.gcConfigSeparator);
            Assert.Equal("Search", lib_Config.GetLocaleString("formButtonSearch"));
            Assert.Equal("Mozilla/5.0 (compatible; MultiSearch)", lib_Web.gsUserAgent);
            // Backslashes are normalised so the path compares equal on any platform.
            Assert.Equal(Path.Combine(sProfile, "exports", "MultiSearch-${SEARCH}.csv"), Program.gsExportFilename.Replace('\\', '/'));
        }

        [Fact]
        public void EveryKeyTheCodeAsksForHasAText()
        {
            Profile.Load();
            string sSrc = Profile.BinDir;
            // Walks up from the binary folder to the source tree. Past the root, GetDirectoryName
            // returns null and Path.Combine throws.
            while (!File.Exists(Path.Combine(sSrc, "src", "frmMain.cs")))
                sSrc = Path.GetDirectoryName(sSrc.TrimEnd('/'));

            // Only literal keys written as GetLocaleString("key" are found. The count of 64 must
            // change whenever such a key is added or removed.
            string[] lsKeys = Directory.GetFiles(Path.Combine(sSrc, "src"), "*.cs")
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "GetLocaleString\\( *\"(\\w+)\"").Cast<Match>())
                .Select(m => m.Groups[1].Value).Distinct().ToArray();
            Assert.Equal(64, lsKeys.Length);
            Assert.DoesNotContain(lsKeys, k => lib_Config.GetLocaleString(k) == "<missingLanguageItem>");
        }

        [Fact]
        public void ReadConfigKeepsRowsWithEnoughColumnsAndANonEmptyFirstOne()
        {
            // With 3 columns required, "short|x", the row with an empty first column and the blank
            // line are dropped. "trailing|sep|" counts three columns, with the last one empty.
            string sFile = TempFile("a|b|c\nshort|x\n|empty|first\n\ntrailing|sep|\n");

            Assert.Equal(new[] { "a|b|c", "trailing|sep|" },
                lib_Config.ReadConfig(sFile, 3, '|').Select(r => string.Join("|", r)));
        }

        [Fact]
        public void SettingsSplitAtTheFirstSeparatorAndTheFirstKeyWins()
        {
            // Each line splits at its first ';'. The ";comment" line has an empty key, so its
            // lookup misses. The first "flag" wins. "true" reads as false. "12x" and a value past
            // int range return the default, but a long read accepts 3000000000.
            lib_Config.LoadSettings(TempFile("list;a;b\n;comment;x\nflag;1\nflag;0\nyes;true\nnumber;12x\nbig;3000000000\nnoseparator\n"));

            Assert.Equal("a;b", lib_Config.GetSettings("list", ""));
            Assert.Equal("default", lib_Config.GetSettings(";comment", "default"));
            Assert.True(lib_Config.GetSettings("flag", false));
            Assert.False(lib_Config.GetSettings("yes", true));
            Assert.True(lib_Config.GetSettings("missing", true));
            Assert.Equal(7, lib_Config.GetSettings("number", 7));
            Assert.Equal(7, lib_Config.GetSettings("big", 7));
            Assert.Equal(3000000000L, lib_Config.GetSettings("big", 7L));
        }

        [Fact]
        public void LanguageFilesMergeInListOrderWithTheLocale()
        {
            string sDir = Path.GetDirectoryName(TempFile(""));
            string sName = Guid.NewGuid().ToString("N");
            // The locale file is named with the culture's three-letter code, which replaces
            // ${LOCALE}. Its "\n" becomes a line break, and ${1} takes the first argument.
            File.WriteAllText(Path.Combine(sDir, sName + "_" + Application.CurrentCulture.ThreeLetterISOLanguageName + ".conf"),
                "hello;Local ${1}\\nline\n");
            File.WriteAllText(Path.Combine(sDir, sName + "_base.conf"), "hello;Base\nbye;Bye\n");

            // The missing file in the middle is skipped. "hello" comes from the earlier locale
            // file, and "bye" only exists in base.
            Assert.True(lib_Config.LoadLangConfig(new[] {
                Path.Combine(sDir, sName + "_${LOCALE}.conf"), Path.Combine(sDir, sName + "_none.conf"), Path.Combine(sDir, sName + "_base.conf") }));
            Assert.Equal("Local you\nline", lib_Config.GetLocaleString("hello", new[] { "you" }));
            Assert.Equal("Bye", lib_Config.GetLocaleString("bye"));

            // no file found: the loaded texts stay
            Assert.False(lib_Config.LoadLangConfig(new[] { Path.Combine(sDir, sName + "_none.conf") }));
            Assert.Equal("Bye", lib_Config.GetLocaleString("bye"));
        }

        [Fact]
        public void PortableProfilePathsLieInTheWorkingDirectory()
        {
            string sProfile = Profile.Load();

            Assert.Equal(Path.Combine(sProfile, "x.conf"), lib_Config.UserAppDataFile("x.conf").Replace('\\', '/'));
            // A rooted path is returned unchanged.
            Assert.Equal("/rooted/x.conf", lib_Config.UserAppDataFile("/rooted/x.conf"));
            Assert.True(File.Exists(lib_Config.UserAppDataFile("searchTypes.conf")));
        }

        [Fact]
        public void CsvCellsAreQuotedOnTheirFullText()
        {
            Assert.Equal("plain", lib_FileCsv.ProtectCell("plain", -1));
            Assert.Equal("\"a,b\"", lib_FileCsv.ProtectCell("a,b", -1));
            Assert.Equal("\"say \"\"hi\"\"\"", lib_FileCsv.ProtectCell("say \"hi\"", -1));
            Assert.Equal("\"two\nlines\"", lib_FileCsv.ProtectCell("two\nlines", -1));
            // A limit of 2 cuts the text to "ab" but still quotes it, because the comma in the
            // full text decides. -1 means no limit, and null gives an empty cell.
            Assert.Equal("\"ab\"", lib_FileCsv.ProtectCell("ab,cd", 2));
            Assert.Equal(string.Empty, lib_FileCsv.ProtectCell(null, -1));
        }
    }
}
