/*
 * Each test builds one SearchSite from a '|'-split site row, the way the main window builds it.
 * Callbacks collect found rows in glFound and thread-end exceptions in glEnds. One page is fed
 * through Profile.FeedPage, and SearchPages runs on the test thread, so everything has finished
 * when it returns. The rows pass the site name, start, step, search URL, next-page URL, word
 * filter, option code and extraction settings in that order. Assertions compare rows as "title
 * url" strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace MultiSearch.Tests
{
    /// <summary>
    /// SearchSite built from a site-file row as frmMain builds it, its pages read from a file.
    /// </summary>
    public class SearchSiteTests
    {
        /// <summary>
        /// The path has a folder, so relative links resolve against /dir/.
        /// </summary>
        private const string Base = "http://search.example/dir/find?q=${SEARCH}";
        /// <summary>
        /// Instance fields start empty for every test, since xUnit creates a new instance per test.
        /// </summary>
        private readonly List<string[]> glFound = new List<string[]>();
        private readonly List<Exception> glEnds = new List<Exception>();

        /// <summary>
        /// Runs one search like frmMain: a URL already listed answers 1, a new one 2.
        /// </summary>
        private SearchSite Search(string sRow, string sPage, List<string[]> lsExclSites = null, List<string[]> lsExclTitles = null)
        {
            Profile.FeedPage(sPage);
            // The found callback compares column 5 with the rows already kept. The thread-end
            // callback stores the exception, or null on a normal end.
            SearchSite site = new SearchSite(sRow.Split('|'),
                r => { if (glFound.Any(f => f[5] == r[5])) return 1; glFound.Add(r); return 2; },
                s => { }, (c, e) => glEnds.Add(e), 0,
                lsExclSites ?? new List<string[]>(), lsExclTitles ?? new List<string[]>(), 100);
            site.SearchPages(new object[] { new lib_Log(), "solar power" });
            return site;
        }

        private string[] Rows()
        {
            return glFound.Select(r => r[0] + " " + r[1]).ToArray();
        }

        private static string Links(params string[] hrefAndTitle)
        {
            string s = "<html><body>";
            for (int i = 0; i < hrefAndTitle.Length; i += 2)
                s += "<p><a href=\"" + hrefAndTitle[i] + "\">" + hrefAndTitle[i + 1] + "</a></p>\n";
            return s + "</body></html>";
        }

        /// <summary>
        /// Sends the log to a fresh temporary file for one search. It then sets the private flag
        /// back, so later tests don't log.
        /// </summary>
        private static string Logged(Action aSearch)
        {
            lib_Log.gsLogFile = Path.GetTempFileName();
            new lib_Log().EnableLogging(true);
            aSearch();
            string sLog = File.ReadAllText(lib_Log.gsLogFile);
            Profile.SetStatic(typeof(lib_Log), "bLogDisabled", true);
            return sLog;
        }

        [Fact]
        public void FiveColumnRowReadsOnePageAndEndsOnce()
        {
            // The second link has an empty title.
            Search("Five|0|10|" + Base + "|", Links("http://a.example/one", "One", "http://b.example/two", ""));

            // no next-page URL: one page; an empty title is dropped without option 64
            Assert.Equal(new[] { "One http://a.example/one" }, Rows());
            Assert.Equal("Five", glFound[0][(int)SearchSite.geResultCol.Source]);
            Assert.Equal("1", glFound[0][(int)SearchSite.geResultCol.Rank]);
            // A single null entry means the thread ended once and without an error.
            Assert.Equal(new Exception[] { null }, glEnds);
        }

        [Fact]
        public void NextPageUrlComesFromPageNumbersAndPostOptionSendsPost()
        {
            // Option 2 logs "URL(post)". Start -10 and step 10 give the first page the plain
            // search URL and the next page start=10. The URL is the fourth CSV field of each log
            // line.
            string sLog = Logged(() => Search("Next|-10|10|" + Base + "|" + Base + "&start=${PAGE}||2",
                Links("http://a.example/one", "One")));

            // page 2 starts at -10 + 2 x 10; the same page again brings nothing new and ends it
            Assert.Equal(new[] { "URL(post): http://search.example/dir/find?q=solar+power",
                "URL(post): http://search.example/dir/find?q=solar+power&start=10" },
                sLog.Split('\n').Where(l => l.Contains("URL(")).Select(l => l.Split(',')[3]));
        }

        [Fact]
        public void SiteOnlyFilterKeepsUrlsHoldingEveryWord()
        {
            // Every word of "keep me" must occur in the URL, ignoring case. b.example lacks "me",
            // while the upper-case c.example URL is kept.
            Search("Filter|0|10|" + Base + "||keep me", Links(
                "http://a.example/keep/me", "Both", "http://b.example/keep", "One word", "http://c.example/KEEP/ME", "Upper case"));

            Assert.Equal(new[] { "Both http://a.example/keep/me", "Upper case http://c.example/KEEP/ME" }, Rows());
        }

        [Fact]
        public void ResultParameterGivesUrlAndMissingProtocolIsCompleted()
        {
            Search("Param|0|10|" + Base + "|||0|u=|ftp", Links(
                "/go?u=http%3A%2F%2Fa.example%2Fone", "Full",
                "/go?u=www.b.example%2Ftwo", "Www",
                "/go?u=files.example%2Fthree", "Default",
                "/go?x=1", "No parameter"));

            Assert.Equal(new[] { "Full http://a.example/one", "Www http://www.b.example/two",
                "Default ftp://files.example/three", "No parameter http://search.example/go?x=1" }, Rows());
        }

        [Fact]
        public void CustomMarkersAndShiftsExtractUnescapedUrlsTitledByLastSegment()
        {
            // URLs are taken between "go(" and ")", with "\/" turned into "/". The empty go()
            // gives nothing. Titles come from the last path segment, decoded (%20 becomes a space)
            // and ignoring a trailing slash, while the URL keeps %20.
            Search("Script|0|10|" + Base + "|||96|||go(|)|4|1",
                "<script>go('http:\\/\\/a.example\\/dir\\/Solar%20One'); go('http:\\/\\/b.example\\/two\\/'); go();</script>");

            Assert.Equal(new[] { "Solar One http://a.example/dir/Solar%20One", "two http://b.example/two/" }, Rows());
        }

        [Fact]
        public void AutoNameTitleNeedsEveryParameter()
        {
            // Column 13 names the parameters whose values form the title, joined with ", ".
            // b.example lacks lang= and keeps its anchor text. c.example's empty title= value is
            // left out, giving "fr".
            Search("Auto|0|10|" + Base + "||||||||||title= lang=", Links(
                "http://a.example/p?title=Solar%20Power&lang=en", "Anchor",
                "http://b.example/p?title=Only", "Kept anchor",
                "http://c.example/p?title=&lang=fr", "Empty one"));

            Assert.Equal(new[] { "Solar Power, en http://a.example/p?title=Solar%20Power&lang=en",
                "Kept anchor http://b.example/p?title=Only", "fr http://c.example/p?title=&lang=fr" }, Rows());
        }

        [Fact]
        public void RelativeLinksAreResolvedAgainstThePage()
        {
            // "/top" resolves against the host root, and "rel/page" against /dir/.
            Search("Rel|0|10|" + Base + "|", Links("/top", "Absolute path", "rel/page", "Relative", "https://a.example/x", "Absolute"));

            Assert.Equal(new[] { "Absolute path http://search.example/top", "Relative http://search.example/dir/rel/page",
                "Absolute https://a.example/x" }, Rows());
        }

        [Fact]
        public void EmbeddedUrlIsUnwrapped()
        {
            Search("Embedded|0|10|" + Base + "|||1", Links("http://redirect.example/r?to=http%3A//target.example/a%20b&id=1", "Target"));

            Assert.Equal(new[] { "Target http://target.example/a b&id=1" }, Rows());
        }

        [Fact]
        public void ExcludedSitesMatchByMode()
        {
            List<string[]> lsExcl = new List<string[]> {
                new[] { "a.example" }, new[] { "http://b.", "1" }, new[] { "/c-end", "2" }, new[] { "http://d.example/exact", "3" } };
            SearchSite site = Search("Excl|0|10|" + Base + "|", Links(
                "http://www.a.example/p", "Contains", "http://b.example/p", "Starts",
                "http://x.example/c-end", "Ends", "http://x.example/c-end/more", "Not ending",
                "http://d.example/exact", "Exact", "http://d.example/exact/more", "Not exact"), lsExcl);

            Assert.Equal(new[] { "Not ending http://x.example/c-end/more", "Not exact http://d.example/exact/more" }, Rows());
            Assert.Equal(4, site.gnBlockedUrl);
        }

        [Fact]
        public void ExcludedTitlesMatchByModeAndCase()
        {
            // The domain column matches the site's URL, since all results are on a.example.
            // Without a code, "Exact" matches only the same text and case, so "exact" stays. Code
            // 7 finds "spam" in "Buy SPAM now". Code 2 blocks "Ad: one" but not "ad: two", and
            // code 4 matches the text at the end.
            List<string[]> lsExcl = new List<string[]> {
                new[] { "search.example", "Exact" }, new[] { "search.example", "spam", "7" },
                new[] { "search.example", "Ad:", "2" }, new[] { "search.example", "(sponsored)", "4" } };
            SearchSite site = Search("Excl|0|10|" + Base + "|", Links(
                "http://a.example/1", "Exact", "http://a.example/2", "exact", "http://a.example/3", "Buy SPAM now",
                "http://a.example/4", "Ad: one", "http://a.example/5", "ad: two", "http://a.example/6", "Offer (sponsored)"),
                null, lsExcl);

            Assert.Equal(new[] { "exact http://a.example/2", "ad: two http://a.example/5" }, Rows());
            Assert.Equal(4, site.gnBlockedUrl);
        }

        [Fact]
        public void UnterminatedQuotedHrefAbandonsThePage()
        {
            // The second href has no closing quote. The rest of the page is dropped, including the
            // well-formed third link.
            Search("Broken|0|10|" + Base + "|",
                "<a href=\"http://a.example/1\">One</a> <a href=\"http://b.example/2>Two</a> <a href=\"http://c.example/3\">Three</a>");

            Assert.Equal(new[] { "One http://a.example/1" }, Rows());
        }

        [Fact]
        public void ImageLinkTakesItsAltTextAsTitle()
        {
            // The alt text is read whether quoted or not. The paragraph before the links does not
            // become a row.
            Search("Image|0|10|" + Base + "|", "<html><body><p>Some text before the results of this page.</p>" +
                "<a href=\"http://a.example/1\"><img src=\"1.png\" alt=\"First picture\"></a>" +
                "<a href=\"http://b.example/2\"><img src=2.png alt=Second></a></body></html>");

            Assert.Equal(new[] { "First picture http://a.example/1", "Second http://b.example/2" }, Rows());
            Assert.Equal(new Exception[] { null }, glEnds);
        }

        [Fact]
        public void EmptyTitleFallsBackToUrlWhenAllowed()
        {
            // Option 64 lets an empty or tag-only title fall back to the URL: the path without its
            // trailing slash, or the whole URL when there is no path.
            Search("Empty|0|10|" + Base + "|||64", Links("http://a.example/dir/page/", "", "http://b.example", " <b></b> "));

            Assert.Equal(new[] { "dir/page http://a.example/dir/page/", "http://b.example http://b.example" }, Rows());
        }

        [Fact]
        public async Task PostSendsTheParametersAsItsBody()
        {
            // Binding port 0 gets a free port, which is released at once so HttpListener can take
            // it.
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            string sUrl = "http://127.0.0.1:" + ((IPEndPoint)tcp.LocalEndpoint).Port + "/";
            tcp.Stop();
            HttpListener server = new HttpListener();
            server.Prefixes.Add(sUrl);
            server.Start();
            try
            {
                Task<string> tBody = Task.Run(() =>
                {
                    HttpListenerContext ctx = server.GetContext();
                    string sBody = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    byte[] abAnswer = Encoding.UTF8.GetBytes("answer");
                    ctx.Response.OutputStream.Write(abAnswer, 0, abAnswer.Length);
                    ctx.Response.Close();
                    return sBody;
                });
                lib_Web.gbLoadFile = false;

                // The query of the given URL is sent as the POST body, and the answer text is
                // returned.
                Assert.Equal("answer", lib_Web.FetchUrlPost(new CookieContainer(), sUrl + "search?q=solar+power", null, null, Encoding.UTF8));
                Assert.Equal("q=solar+power", await tBody);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void FailingFetchReachesThreadEndWithItsException()
        {
            // The first run, on an empty page, adds a null end. Deleting the fed file makes the
            // second run's fetch fail, and its end receives the FileNotFoundException.
            SearchSite site = Search("Fail|0|10|" + Base + "|", "");
            File.Delete(lib_Web.gsFileToSave);
            site.SearchPages(new object[] { new lib_Log(), "solar" });

            Assert.IsType<FileNotFoundException>(glEnds[1]);
            Assert.Equal(2, glEnds.Count);
            Assert.False(site.gbRunning);
        }
    }
}
