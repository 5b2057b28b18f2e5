/*
 * Each test builds a fresh profile with Start, opens a new main window and drives it by calling
 * its private handlers through reflection instead of clicking. Start merges the fixed search-type
 * and exclusion files with any overrides the test passes, and points every fetch at the one canned
 * page. Results are read back from the results list box, private fields, the window title and the
 * files left in the profile folder. Profile changes the working directory and static state, so
 * these tests depend on the assembly-wide ban on parallel runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MultiSearch.Tests
{
    /// <summary>
    /// What the main window does, driven through its handlers on a copy of the shipped profile,
    /// every fetch reading one page file.
    /// </summary>
    public class MainWindowTests : IDisposable
    {
        /// <summary>
        /// File name and content pairs, written over the copied shipped profile. "Test" has one
        /// site and "Other" has two. The title rule drops the "Spam" link on pages from
        /// search.example sites. The fourth column "1" on "Other" is the value
        /// SequentialTypeGivesTheSameRows also sets on "Test", and that test expects the same rows.
        /// </summary>
        private static readonly string[] gsTestProfile = {
            "searchTypes.conf", "Test|test.conf|\nOther|other.conf||1\n",
            "searchTypes/test.conf", "Test|0|10|http://search.example/find?q=${SEARCH}|\n",
            "searchTypes/other.conf", "First|0|10|http://first.example/?q=${SEARCH}|\nSecond|0|10|http://second.example/?q=${SEARCH}|\n",
            "excludedSites.conf", "blocked.example\n",
            "excludedTitles.conf", "search.example|Spam\n" };

        /// <summary>
        /// Traced with max 10, four rows remain: One, Three, Four and Five. "One again" repeats the
        /// first URL and is skipped without being counted as blocked. blocked.example (site rule)
        /// and "Spam" (title rule) make the 2 blocked links. Tests that ask for fewer results see
        /// only the first rows of that order.
        /// </summary>
        private const string gsPage = "<html><body>\n" +
            "<a href=\"http://a.example/one\">One</a>\n<a href=\"http://a.example/one\">One again</a>\n" +
            "<a href=\"http://blocked.example/x\">Blocked</a>\n<a href=\"http://b.example/two\">Spam</a>\n" +
            "<a href=\"ftp://files.example/three\">Three</a>\n<a href=\"http://c.example/four/\">Four</a>\n" +
            "<a href=\"http://d.example/five\">Five</a>\n</body></html>";

        /// <summary>
        /// The profile's "default" folder returned by Profile.Load; ProfileLines reads the files
        /// written there.
        /// </summary>
        private string gsProfile;
        private frmMain gfMain;

        /// <summary>
        /// The order matters. Load resets the fetch switch, so FeedPage must come after it. The
        /// window is created last so it reads the loaded settings and the fed page.
        /// </summary>
        private frmMain Start(params string[] fileAndContent)
        {
            // Closes a window left by an earlier Start, so one test can start twice, as
            // SearchIsLoggedUnlessDisabled does.
            Dispose();
            gsProfile = Profile.Load(gsTestProfile.Concat(fileAndContent).ToArray());
            Profile.FeedPage(gsPage);
            gfMain = new frmMain();
            gfMain.Show();
            return gfMain;
        }

        private T Get<T>(string sField)
        {
            return Profile.Get<T>(gfMain, sField);
        }

        /// <summary>
        /// Rows are read as soon as the click handler returns; the assertions rely on the search
        /// having filled the list by then.
        /// </summary>
        private object[] Search(string sText, int nMax)
        {
            Get<TextBox>("txbSearch").Text = sText;
            Get<TextBox>("txbNbMaxResults").Text = nMax.ToString();
            // Profile.Call picks the private method by name and argument count, so passing two
            // arguments selects the (sender, EventArgs) handler.
            Profile.Call(gfMain, "bttSearch_Click", null, EventArgs.Empty);
            return Rows();
        }

        private object[] Rows()
        {
            return Get<ListBox>("lsbResults").Items.Cast<object>().ToArray();
        }

        private string[] ProfileLines(string sFile)
        {
            return File.ReadAllLines(Path.Combine(gsProfile, sFile));
        }

        /// <summary>
        /// xUnit creates a class instance per test and disposes it afterwards, so this also closes
        /// each test's window.
        /// </summary>
        public void Dispose()
        {
            if (gfMain != null && !gfMain.IsDisposed)
                gfMain.Dispose();
        }

        [Fact]
        public void StartShowsLanguageTextsAndTheFirstTypeSites()
        {
            // Uses the shipped profile unchanged and without FeedPage, since only the start state
            // is checked. The shipped searchTypes.conf has two types, and the first type's site
            // file has three sites.
            Profile.Load();
            gfMain = new frmMain();
            gfMain.Show();

            Assert.Equal("Search", Get<Button>("bttSearch").Text);
            Assert.Equal("&File", Get<ToolStripMenuItem>("tsmiHeaderFile").Text);
            Assert.Equal(2, Get<ComboBox>("cmbSearchTypes").Items.Count);
            Assert.Equal(3, Get<List<SearchSite>>("glsSearchSite").Count);
        }

        [Fact]
        public void ChoosingASearchTypeLoadsItsSites()
        {
            Start();
            // Setting SelectedIndex raises the selection change itself; no handler is called
            // directly. "Other" has two sites, and the count is shown in the title.
            Get<ComboBox>("cmbSearchTypes").SelectedIndex = 1;

            Assert.Equal(2, Get<List<SearchSite>>("glsSearchSite").Count);
            Assert.EndsWith(" - 2 sites loaded", gfMain.Text);
        }

        [Fact]
        public void SearchListsFilteredRowsUpToTheMaximum()
        {
            Start();
            // while the search runs, neither the type nor the settings can be changed under it
            List<bool> lbChangeable = new List<bool>();
            // Records, for every title change that contains "Searching", whether either control
            // was enabled. The single false entry expected below proves the title said "Searching"
            // exactly once, with both controls disabled at that moment.
            gfMain.TextChanged += (s, e) => { if (gfMain.Text.Contains("Searching"))
                lbChangeable.Add(Get<ComboBox>("cmbSearchTypes").Enabled || Get<ToolStripMenuItem>("tsmiItemReloadSettings").Enabled); };

            Assert.Equal(new object[] { "One (a.example/one)", "Three (ftp://files.example/three)", "Four (c.example/four)" },
                Search("  solar power ", 3));
            Assert.EndsWith(" - Search completed: 3 results found, 2 links blocked", gfMain.Text);
            Assert.Equal("solar power", Get<TextBox>("txbSearch").Text);
            Assert.Equal(new[] { false }, lbChangeable);
            Assert.True(Get<ComboBox>("cmbSearchTypes").Enabled);
        }

        [Fact]
        public void SequentialTypeGivesTheSameRows()
        {
            // Replaces searchTypes.conf so only "Test" remains, now with 1 in its fourth column.
            Start("searchTypes.conf", "Test|test.conf||1\n");

            Assert.Equal(new object[] { "One (a.example/one)", "Three (ftp://files.example/three)", "Four (c.example/four)" },
                Search("solar", 3));
            Assert.EndsWith(" - Search completed: 3 results found, 2 links blocked", gfMain.Text);
        }

        [Fact]
        public void MoreAddsTenAndSearchesAgain()
        {
            Start();
            Search("solar", 1);
            // Max goes from 1 to 1 + 10 = 11. The new search then lists all four rows the page
            // allows.
            Profile.Call(gfMain, "bttPlus_Click", null, EventArgs.Empty);

            Assert.Equal("11", Get<TextBox>("txbNbMaxResults").Text);
            Assert.Equal(4, Rows().Length);
        }

        [Fact]
        public void ResultsAfterStopAreDropped()
        {
            Start();
            Search("solar", 10);
            Profile.Call(gfMain, "bttStop_Click", null, EventArgs.Empty);
            // Once stopped, ResultFound on a site returns 0 and clears gbContinue, and the list
            // keeps its four rows.
            SearchSite site = Get<List<SearchSite>>("glsSearchSite")[0];

            Assert.Equal(0, site.ResultFound("Late", "http://late.example/", "http://late.example/"));
            Assert.False(site.gbContinue);
            Assert.Equal(4, Rows().Length);
        }

        [Fact]
        public void DoubleClickOpensOnlyWebAddresses()
        {
            Start();
            Search("solar", 10);
            ListBox lsb = Get<ListBox>("lsbResults");
            string sReason() { return Profile.Get<string>(Program.glGlobal, "sErrorReason"); }

            Program.glGlobal.CheckCall(true);
            // Row 1 is the ftp address; per the test's name it is not opened, so no error reason
            // is set.
            lsb.SelectedIndex = 1;
            Profile.Call(gfMain, "lsbResults_DoubleClick", null, EventArgs.Empty);
            Assert.Null(sReason());

            // Mono cannot hand a web address to the desktop: OpenDocument logs the failure
            lsb.SelectedIndex = 0;
            // Row 0 is the http address of "One".
            Profile.Call(gfMain, "lsbResults_DoubleClick", null, EventArgs.Empty);
            Assert.StartsWith("Win32Exception", sReason());
        }

        [Fact]
        public void ExcludeUrlAppendsTextAndMode()
        {
            Start();
            // The third option writes the address up to the host, with mode 1. In SearchSiteTests,
            // mode 1 matches addresses that start with the text.
            frmExcludeUrl form = new frmExcludeUrl();
            form.InitParameters("http://www.a.example/dir/page");
            form.Show();
            Profile.Get<RadioButton>(form, "rbnCase3").Checked = true;
            Profile.Call(form, "btnOk_Click", null, EventArgs.Empty);

            Assert.Equal(new[] { "blocked.example", "http://www.a.example/|1" }, ProfileLines("excludedSites.conf"));
            Assert.True(form.IsDisposed);

            // the domain with its first folder is found anywhere in an address
            form = new frmExcludeUrl();
            form.InitParameters("http://www.a.example/dir/page");
            form.Show();
            Profile.Get<RadioButton>(form, "rbnCase2").Checked = true;
            Profile.Call(form, "btnOk_Click", null, EventArgs.Empty);
            // Index 2 is the line after the earlier rbnCase3 entry. The second option drops the
            // leading "www" and writes no mode, which is the contains mode in SearchSiteTests.
            Assert.Equal(".a.example/dir", ProfileLines("excludedSites.conf")[2]);
        }

        [Fact]
        public void ExcludeLabelAppendsDomainLabelAndCode()
        {
            Start();
            frmExcludeLabel form = new frmExcludeLabel();
            form.InitParameters("http://search.example/find?q=${SEARCH}", "one");
            form.Show();
            // Match mode index 3 with the case box ticked is stored as code 7. The stored rule
            // starts with the site's scheme-less host, and the new rule keeps "One" out of the
            // next search even though the case differs.
            Profile.Get<ComboBox>(form, "cbxMatchMode").SelectedIndex = 3;
            Profile.Get<CheckBox>(form, "cbxIgnoreCase").Checked = true;
            Profile.Call(form, "btnOk_Click", null, EventArgs.Empty);

            Assert.Equal(new[] { "search.example|Spam", "://search.example/|one|7" }, ProfileLines("excludedTitles.conf"));
            Assert.DoesNotContain("One (a.example/one)", Search("solar", 10));
        }

        [Fact]
        public void ExportWritesHeadersAndRowsToTheProtectedFileName()
        {
            Start();
            // Max 2 gives ranks 1 and 2 from source "Test". The ';' in the terms becomes a space
            // in the export file name.
            Search("solar;power", 2);
            Profile.Call(gfMain, "MenuItem_ExportResults");

            Assert.Equal(new[] { "Title,URL,Source,Rank", "One,http://a.example/one,Test,1", "Three,ftp://files.example/three,Test,2" },
                ProfileLines("exports/MultiSearch-solar power.csv"));
            // The default name is returned when " ;.hidden" is passed.
            Assert.Equal("Default", Profile.Call(gfMain, "ProtectFilename", " ;.hidden", "Default"));
        }

        [Fact]
        public void ReloadSettingsReadsTheChangedSearchTypes()
        {
            Start();
            // The type is added after the window has opened, so only the reload can make it appear
            // in the list.
            File.AppendAllText(Path.Combine(gsProfile, "searchTypes.conf"), "Third|test.conf|\n");
            // Passing one argument selects the one-parameter overload of the menu handler.
            Profile.Call(gfMain, "msMainMenu_ItemClicked", Get<ToolStripMenuItem>("tsmiItemReloadSettings"));

            Assert.Equal(new object[] { "Test", "Other", "Third" }, Get<ComboBox>("cmbSearchTypes").Items.Cast<object>());
        }

        [Fact]
        public void QuitClosesTheMainWindow()
        {
            Start();
            Profile.Call(gfMain, "msMainMenu_ItemClicked", Get<ToolStripMenuItem>("tsmiItemQuit"));

            Assert.True(gfMain.IsDisposed);
        }

        [Fact]
        public void SearchIsLoggedUnlessDisabled()
        {
            Start();
            Search("solar power", 2);
            string sLog = string.Join("\n", ProfileLines("global-log.csv"));
            // CSV quoting doubles the inner quotes, so "type: "Test"" appears as shown.
            Assert.Contains("newSearch,\"type: \"\"Test\"\"\"", sLog);
            Assert.Contains("newSearch,\"terms: \"\"solar power\"\"\"", sLog);
            // ${SEARCH} is filled with the terms, and the space is encoded as '+'.
            Assert.Contains("newSearch,URL(get): http://search.example/find?q=solar+power,", sLog);

            // errors collected earlier are logged with their own time
            ErrList elErrors = new ErrList();
            elErrors.TrackMessage("late ${1}", new[] { "error" }, null);
            DateTime dtUtc = new DateTime(2001, 2, 3, 4, 5, 6, DateTimeKind.Utc);
            // The entry's time is stored as local time, but the logged line shows it as UTC. ${1}
            // is replaced by "error", and the trailing commas are the empty columns.
            elErrors.gloErrors[0][0] = dtUtc.ToLocalTime();
            Assert.False(new lib_Log("check", "").TrackMessage(elErrors));
            Assert.Equal(dtUtc.ToShortDateString() + "," + dtUtc.ToLongTimeString() + ",check,late error,,,", ProfileLines("global-log.csv").Last());

            // The disableLog line is put before the shipped settings; SettingsTests shows the
            // first key wins. Start makes a new profile folder, so no log file exists from the
            // earlier run.
            Start("settings.conf", "disableLog;1\n" + File.ReadAllText(Path.Combine(Profile.BinDir, "default", "settings.conf")));
            Search("solar power", 2);
            Assert.False(File.Exists(Path.Combine(gsProfile, "global-log.csv")));
        }

        [Fact]
        public void ShortUrlsWhenShowFullUrlIsOff()
        {
            // With full URLs off, only the host is shown, and ftp addresses keep their scheme.
            Start("settings.conf", "showFullURL;0\n" + File.ReadAllText(Path.Combine(Profile.BinDir, "default", "settings.conf")));

            Assert.Equal(new object[] { "One (a.example)", "Three (ftp://files.example)" }, Search("solar", 2));
        }
    }
}
