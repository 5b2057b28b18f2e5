using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace MultiSearch
{
	/// <summary>
	/// Runs one configured search engine: fetches its result pages in turn, extracts links and
	/// titles, filters them, and hands each kept result to the gfResultFound delegate.
	/// </summary>
	internal class SearchSite
	{
		// delegate for gfResultFound: add a result to a list
		// return 0 stop search, 1 result blocked, 2 result added
		public delegate int gdResultFound(string[] srElement);
		public delegate void gdThreadEnd(string[] lsConfig, Exception eFailure);
        public delegate void gdUpdateStatus(string sNewStatus);

		/// <summary>
		/// These values index the string[] built by ResultFound. Its length is taken from this
		/// enum, so a new member gets a slot automatically.
		/// </summary>
		public enum geResultCol
		{
			Title = 0,
			Url,
			Source,
			Rank,
			BaseUrl,
			LowUrl
		};

		/// <summary>
		/// These values index glsConfig, the engine's configuration row. Reordering them changes
		/// which column each setting is read from.
		/// </summary>
		public enum geConf
		{
			Source = 0,
			PageNumA,
			PageNumB,
			UrlBasePage,
			UrlNextPage,
			SiteOnlyFilter,
			Options,
			UrlExtractor,
			DefaultProtocol,
			JsUrlStart,
			JsUrlEnd,
			JsStartShift,
			JsEndShift,
			AttributsAutoName
		};
		/// <summary>
		/// These values index the gbOption flags. Their order must match the order in which the
		/// flags are filled.
		/// </summary>
		private enum geOption
		{
			EmbeddedUrl = 0,
			PostRequest,
			EncodeDefault,
			EncodeAsHtml,
			CustExtrDecodeUrl,
			CustExtrUnescapeJava,
			AllowEmptyTitle
		};

		/// <summary>
		/// CheckExcludedSite tests these as bits. ExactMatch (3) contains the bits of both
		/// StartsWith and EndsWith, so it must be tested first.
		/// </summary>
		public enum geExclSiteOpt
		{
			Contains = 0,
			StartsWith = 1,
			EndsWith = 2,
			ExactMatch = 3,
		};

		/// <summary>
		/// CheckExcludedTitle tests these as bits. IgnoreCase (1) can be combined with the others,
		/// and Contains (6) = StartsWith|EndsWith is tested before either of them.
		/// </summary>
		public enum geExclTitleOpt
		{
			ExactMatch = 0,
			IgnoreCase = 1,
			StartsWith = 2,
			EndsWith = 4,
			Contains = 6,
		};

		private int gnFirstResult;
		private int gnResultsPerPage;
		private string[] glsSiteOnlyFilter;
		private string gsResultParameter;
		private string gsDefaultAutoCompleteProtocol;
		private bool gbCustomExtract;
		private string gsCustomExtractStart;
		private int gnCustomRemoveStart;
		private string gsCustomExtractEnd;
		private int gnCustomRemoveEnd;
		private string[] gsParamAutoName;
		private bool[] gbOption;

		public int gnBlockedUrl;
		public bool gbRunning;
		public bool gbContinue;

		private gdThreadEnd gfThreadEnd;
		private gdResultFound gfResultFound;
		private gdUpdateStatus gfUpdateStatus;

		private int gnMsecBetweenRequests;
		private List<string[]> glsExcludedSite;
		private List<string[]> glsExcludedTitle;

		private int gnMaxResultsPerSite;
		private int gnNbResults;
		private string[] glsConfig;

		#region Ctor and result function

		/// <summary>
		/// Reads one row of a site file, columns in geConf order. frmMain guarantees only 5
		/// columns: the missing ones are empty or 0. A column that is not a number throws a
		/// FormatException, which frmMain reports as an incorrect file format.
		/// </summary>
		public SearchSite(string[] lsConfig, gdResultFound fResultFound, gdUpdateStatus fUpdateStatus, gdThreadEnd fThreadEnd,
			int nMsecBetweenRequests, List<string[]> lsExcludedSite, List<string[]> lsExcludedTitle, int nMaxResultsPerSite)
		{
			glsConfig = lsConfig;
			gfResultFound = fResultFound;
			gfUpdateStatus = fUpdateStatus;
			gfThreadEnd = fThreadEnd;
			gnMsecBetweenRequests = nMsecBetweenRequests;
			glsExcludedSite = lsExcludedSite;
			glsExcludedTitle = lsExcludedTitle;
			gnMaxResultsPerSite = nMaxResultsPerSite;

			gnFirstResult = GetConfNumber(geConf.PageNumA);
			gnResultsPerPage = GetConfNumber(geConf.PageNumB);
			glsSiteOnlyFilter = GetConfString(geConf.SiteOnlyFilter).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

			// bit i of the options column sets geOption i
			int nOptions = GetConfNumber(geConf.Options);
			gbOption = new bool[Enum.GetNames(typeof(geOption)).Length];
			for (int i = 0; i < gbOption.Length; i++)
				gbOption[i] = (nOptions & (1 << i)) != 0;

			gsResultParameter = GetConfString(geConf.UrlExtractor);
			gsDefaultAutoCompleteProtocol = GetConfString(geConf.DefaultProtocol);
			if (gsDefaultAutoCompleteProtocol.Length == 0)
				gsDefaultAutoCompleteProtocol = "http";

			gsCustomExtractStart = GetConfString(geConf.JsUrlStart);
			gsCustomExtractEnd = GetConfString(geConf.JsUrlEnd);
			gbCustomExtract = gsCustomExtractStart.Length > 0 && gsCustomExtractEnd.Length > 0;
			gnCustomRemoveStart = GetConfNumber(geConf.JsStartShift);
			gnCustomRemoveEnd = GetConfNumber(geConf.JsEndShift);
			gsParamAutoName = GetConfString(geConf.AttributsAutoName).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		}

		private string GetConfString(geConf eColumn)
		{
			if ((int)eColumn >= glsConfig.Length)
				return string.Empty;
			return glsConfig[(int)eColumn];
		}

		private int GetConfNumber(geConf eColumn)
		{
			string sValue = GetConfString(eColumn).Trim();
			if (sValue.Length == 0)
				return 0;
			return int.Parse(sValue);
		}

		/// <summary>
		/// Wraps one result with its engine source and base URL and passes it on. Rank is 1-based,
		/// so the first kept result has rank gnNbResults+1 = 1.
		/// </summary>
		public int ResultFound(string sTitle, string sUrl, string sLowUrl)
		{
			string[] lsResult = new string[Enum.GetNames(typeof(SearchSite.geResultCol)).Length];
			lsResult[(int)SearchSite.geResultCol.Title] = sTitle;
			lsResult[(int)SearchSite.geResultCol.Url] = sUrl;
			lsResult[(int)SearchSite.geResultCol.Source] = glsConfig[(int)geConf.Source];
			lsResult[(int)SearchSite.geResultCol.Rank] = (gnNbResults+1).ToString();
			lsResult[(int)SearchSite.geResultCol.BaseUrl] = glsConfig[(int)SearchSite.geConf.UrlBasePage];
			lsResult[(int)SearchSite.geResultCol.LowUrl] = sLowUrl;
			return gfResultFound(lsResult);
		}

		#endregion

		#region WritePage

		private void WritePage(string sContent)
		{
			StreamWriter w = new StreamWriter("temp.html");
			if (w == null) return;
			try
			{
				w.Write(sContent);
			}
			finally
			{
				w.Close();
			}
		}

		#endregion

		#region SearchPages

		/// <summary>
		/// Thread function to manage main process.
		/// Get list of search url pages, then get results from search results pages and call delegate function for each found result.
		/// Will stop search after gnMaxResultsPerSite, or if all pages have already been fetched, or if user has click on "Cancel search" button.
		/// </summary>
		/// <param name="oParameter">object[2] : lib_Log to write the url being requested / string to search</param>
		public void SearchPages(object oParameter)
		{
			// The parameter arrives as object so this method can serve as a
			// ParameterizedThreadStart. Any array that is not exactly two items ends the call
			// without notifying gfThreadEnd.
			object[] soParameter = (object[])oParameter;
			
			if (soParameter.Length != 2) return;

			lib_Log log = (lib_Log)soParameter[0];
			string sSearch = (string)soParameter[1];

			try
			{
				gbRunning = true;
				gbContinue = true;

				CookieContainer cookies = new CookieContainer();

				// convert [search] url to search parameters
				string sUrl = GetSearchUrl(sSearch);
				string sReferer = null;
				gnNbResults = 0;
				gnBlockedUrl = 0;
				string sPageContent;

				Encoding encoding = Encoding.UTF8;	// use UTF8 as default for url encoding
				if (gbOption[(int)geOption.EncodeDefault])	// site uses default encoding
					encoding = Encoding.Default;

				// page counter
				int nPageCount = 1;
				int nPrevNbResults = 0;

				// get base url of search page
				string[] sBaseUrl = new string[2];
				int nStart = sUrl.IndexOf("://");
				if (nStart > -1)
				{
					nStart = sUrl.IndexOf('/', nStart + 3);
					if (nStart > -1)
					{
						sBaseUrl[0] = sUrl.Substring(0, nStart);
						nStart = sUrl.LastIndexOf('/');
						if (nStart > -1)
						{
							sBaseUrl[1] = sUrl.Substring(0, nStart + 1);
						}
					}
				}

				// process response page(s)
				while (gbContinue)
				{
					// update search progress
					gfUpdateStatus(lib_Config.GetLocaleString("statusSearching", new string[] { glsConfig[(int)SearchSite.geConf.Source], nPageCount.ToString()}));
					// gbContinue can be cleared from another thread while a status update or fetch
					// runs. It is re-checked after every blocking step so a cancel takes effect
					// promptly.
					if (!gbContinue) break;
					
					// send request, post or get
					if (gbOption[(int)geOption.PostRequest])
					{
						log.TrackMessage("URL(post): " + sUrl);
						sPageContent = lib_Web.FetchUrlPost(cookies, sUrl, sReferer, null, encoding);
					}
					else
					{
						log.TrackMessage("URL(get): " + sUrl);
						sPageContent = lib_Web.FetchUrlGet(cookies, sUrl, sReferer, null, encoding);
					}
					if (!gbContinue) break;
					
					// suppress \0 chars
					sPageContent = sPageContent.Replace("\0", string.Empty);
					string sLowPageContent = sPageContent.ToLower();
					GetSearchResults(sBaseUrl, sPageContent, sLowPageContent);
					
					// no more result found?
					if (nPrevNbResults == gnNbResults)
						break;
					
					nPrevNbResults = gnNbResults;

					// The search also stops at the per-site limit, or when the engine has no
					// next-page URL template.
					if (gnNbResults >= gnMaxResultsPerSite || glsConfig[(int)geConf.UrlNextPage].Length == 0)
						break;
					
					// increment page counter
					nPageCount++;

					// build request url
					sReferer = sUrl;
					// The previous page becomes the Referer for the next request.
					sUrl = GetNextPage(sSearch, nPageCount);
					if (!gbContinue) break;
					
					// wait between requests
					Thread.Sleep(gnMsecBetweenRequests);
				}

				// gfThreadEnd is called exactly once per run, with null on normal completion or
				// with the exception on failure. gbRunning is reset afterwards in both cases.
				gfThreadEnd(glsConfig, null);	// if we reach here, no search exception
			}
			catch (Exception ex)
			{
				gfThreadEnd(glsConfig, ex);
			}
			finally
			{
				// thread has finished
				gbRunning = false;
			}
		}

		/// <summary>
		/// Build 'get' url to request first page for the 'base url'
		/// </summary>
		/// <param name="sSearch">search terms to be encoded in the url, using ${SEARCH} in url base</param>
		/// <returns>final url to the first search results page</returns>
		private string GetSearchUrl(string sSearch)
		{
			return glsConfig[(int)geConf.UrlBasePage].Replace("${SEARCH}", EncodeTerms(sSearch));
		}

		/// <summary>
		/// Build 'get' url for the 'next page' to be requested. Replace ${PAGE} in the 'next page' url by first result id
		/// </summary>
		/// <param name="sSearch">search terms to be encoded in the url, using ${SEARCH} in url base</param>
		/// <param name="nPageId">numero of the page</param>
		/// <returns>final url to the next search results page</returns>
		private string GetNextPage(string sSearch, int nPageId)
		{
			string sNextUrl = glsConfig[(int)geConf.UrlNextPage].Replace("${SEARCH}", EncodeTerms(sSearch));
			// ${PAGE} is the index of the first result on that page, not the page number. For
			// example, with gnFirstResult = 0 and 10 results per page, page 2 gives 0 + 2*10 = 20.
			return sNextUrl.Replace("${PAGE}", HttpUtility.UrlEncode((gnFirstResult + (nPageId * gnResultsPerPage)).ToString()));
		}

		/// <summary>
		/// Encode search terms to be inserted inside search urls
		/// </summary>
		/// <param name="sSearch"></param>
		/// <returns>encoded terms</returns>
		private string EncodeTerms(string sSearch)
		{
			// HTML encoding, when enabled, is applied before URL encoding, so entities are
			// URL-encoded as well.
			if (gbOption[(int)geOption.EncodeAsHtml])
				sSearch = HttpUtility.HtmlEncode(sSearch);

			if (gbOption[(int)geOption.EncodeDefault])
				return HttpUtility.UrlEncode(sSearch, Encoding.Default);
			else
				return HttpUtility.UrlEncode(sSearch, Encoding.UTF8);
		}

		/// <summary>
		/// In a response page, search and add each result found, title and url.
		/// Can use default algorithm to detect hyperlinks '&lt;a href="url"&gt;title&lt;/a&gt;' and '&lt;a href=url&gt;title&lt;/a&gt;',
		/// or a custom 'extract between' algorithm that can be setup for each search engine.
		/// </summary>
		/// <param name="sBaseUrl">string[2] : Calculated base url to be inserted before relative urls</param>
		/// <param name="sPageContent">content of the page</param>
		/// <param name="sLowPageContent">lower case content of the page</param>
		private void GetSearchResults(string[] sBaseUrl, string sPageContent, string sLowPageContent)
		{
			int nFrom;		//' search in code from this position
			int nStart; //' start of the result code in the page
			int nEnd;		//' end of the result code in the page
			int nTagEnd;		//' end of the opening link tag, then of the img tag
			int nAltRead;		//' result of reading the img tag's alt attribute

			// search
			nFrom = 0;
			int nMaxLen = sPageContent.Length;
			// Each pass extracts at most one candidate link. nFrom only moves forward, to the end
			// of the current match, so the loop always ends at the page end or at the result
			// limit.
			while (gbContinue && gnNbResults < gnMaxResultsPerSite)
			{
				string sFoundTitle = string.Empty;
				string sFoundUrl;

				if (gbCustomExtract)		// Search using To and From zones
				{
					// find start tag
					nStart = sPageContent.IndexOf(gsCustomExtractStart, nFrom);

					if (nStart == -1)
						return;

					// find end tag
					nEnd = sPageContent.IndexOf(gsCustomExtractEnd, nStart);
					if (nEnd == -1)
						return;

					nFrom = nEnd;							// start next search from here.
					
					// The configured character counts are trimmed off both ends of the text
					// between the markers. When the remainder would be empty or negative, the
					// match is skipped and scanning goes on from nEnd.
					nStart += gnCustomRemoveStart;

					if (nStart >= nMaxLen || (nEnd - nStart - gnCustomRemoveEnd) < 0)
						continue;

					// remove (n) char from start & end of url
					sFoundUrl = sPageContent.Substring(nStart, nEnd - nStart - gnCustomRemoveEnd);

					if (gbOption[(int)geOption.CustExtrDecodeUrl])
						sFoundUrl = HttpUtility.UrlDecode(sFoundUrl);

					if (gbOption[(int)geOption.CustExtrUnescapeJava])
						sFoundUrl = sFoundUrl.Replace("\\/", "/");
				}
				else
				{
					nStart = sLowPageContent.IndexOf("<a ", nFrom);

					if (nStart == -1)
						return;

					nEnd = sLowPageContent.IndexOf("</a>", nStart);
					if (nEnd == -1)
						return;

					nFrom = nEnd;							// start next search from here.

					nTagEnd = sLowPageContent.IndexOf('>', nStart);		//' end of opening link tag

					// GetTagAttributeValue returns 1 when the tag has no href, and that link is
					// skipped. It returns 2 when a quoted value is unterminated, and the rest of
					// the page is abandoned.
					int nRead = GetTagAttributeValue(nStart, nTagEnd, "href", 4, sPageContent, sLowPageContent, out sFoundUrl);
					if (nRead == 1)									//' this is not a link
						continue;
										
					if (nRead == 2)									//' this is not a valid value (no end found)
						return;

					// The title is the raw inner HTML between the end of the opening tag and
					// "</a>". Tags and entities are removed later.
					sFoundTitle = sPageContent.Substring(nTagEnd + 1, nEnd - nTagEnd - 1);
				}

				// The title filter runs on this raw text, before tags are removed and before the
				// title can be replaced by URL parameters.
				if (!CheckExcludedTitle(sFoundTitle))
				{
					gnBlockedUrl++;
					continue;
				}

				string sFoundUrl2 = sFoundUrl.Trim();		// remove excess spaces
				if (sFoundUrl2.Length == 0) continue;
				
				// relative url?
				int nFirstSlash = sFoundUrl2.IndexOf('/');

				// A leading "/" is resolved against the scheme and host. A link with no "://", or
				// with a "/" before the "://", is resolved against the page's directory.
				if (nFirstSlash == 0)		// absolute path: add proto & host
				{
					sFoundUrl2 = sBaseUrl[0] + sFoundUrl2;
				}
				else
				{
					int nProto = sFoundUrl2.IndexOf("://");
				
					if (nProto == -1 || nFirstSlash < nProto)		// no proto:// found, or / < proto, add base url
					{
						sFoundUrl2 = sBaseUrl[1] + sFoundUrl2;
					}
				}

				string sLowFoundUrl = sFoundUrl2.ToLower();
				// ignore if url does not contain all filter strings
				if (glsSiteOnlyFilter != null)
				{
					bool bValid = true;
					foreach (string sFilter in glsSiteOnlyFilter)
					{
						// Every non-empty filter string must appear in the lower-cased URL.
						// Filters are compared as stored, so they only match if they are lower
						// case.
						if (sFilter.Length > 0 && !sLowFoundUrl.Contains(sFilter) == true)
						{
							bValid = false;
							break;
						}
					}
					if (!bValid)
					{
						continue;
					}
				}

				// check for an embedded encoded url
				if (gbOption[(int)geOption.EmbeddedUrl])
				{
					// search for %3A://
					int nFound = sLowFoundUrl.LastIndexOf("%3a//");
					if (nFound > -1)
					{
						// find first char before proto
						for (int n = nFound - 1; n > -1; n--)
						{
							if (!char.IsLetter(sLowFoundUrl, n))
							{
								sFoundUrl2 = sFoundUrl2.Substring(n + 1);
								sFoundUrl2 = HttpUtility.UrlDecode(sFoundUrl2);
								sLowFoundUrl = sFoundUrl2.ToLower();
								break;
							}
						}
					}
				}

				// use a parameter value instead of default url value
				if (gsResultParameter.Length > 0)
				{
					string sParameter = GetUrlParamValue(sFoundUrl2, gsResultParameter);
					if (sParameter != null && sParameter.Length > 0)
					{
						sFoundUrl2 = AutoCompleteProto(sParameter);
						sLowFoundUrl = sFoundUrl2.ToLower();
					}
				}

				// The site exclusion list is checked against the final URL, after any unwrapping
				// or parameter substitution.
				if (!CheckExcludedSite(sLowFoundUrl))
				{
					gnBlockedUrl++;
					continue;
				}

				// look for title in url parameters
				int nTagStart;
				if (gsParamAutoName.Length > 0)
				{
					string sTitle = string.Empty;
					int nGotParam = 0;
					for (int n = 0; n < gsParamAutoName.Length; n++)
					{
						string sParameter = GetUrlParamValue(sFoundUrl2, gsParamAutoName[n]);
						if (sParameter != null)
						{
							sParameter = sParameter.Trim();
							if (sParameter.Length > 0)
							{
								if (sTitle.Length == 0)
									sTitle = sParameter;
								else
									sTitle += ", " + sParameter;
							}
							nGotParam++;
						}
					}
					// A title built from URL parameters is used only when every listed parameter
					// is present, although some of them may be empty. The non-empty values are
					// joined with ", ".
					if (nGotParam == gsParamAutoName.Length && sTitle.Length > 0)
						sFoundTitle = sTitle;
				}

				// default from page title
				string sTitleContent = sFoundTitle;
				// Tags are stripped first and entities decoded afterwards, so a decoded "&lt;" is
				// not mistaken for a tag.
				sFoundTitle = HttpUtility.HtmlDecode(RemoveTags(sFoundTitle)).Trim();
				
				// next, try looking for an 'alt' attribute in an <img> tag in case of an image created title
				if (sFoundTitle.Length == 0)
				{
					// search downwards from tagstart
					string sLowTitleContent = sTitleContent.ToLower();
					// An image-only link gets its title from the alt attribute of the first img
					// tag inside the link text.
					nTagStart = sLowTitleContent.IndexOf("<img ", 0);

					if (nTagStart > -1)
					{
						nTagEnd = sLowTitleContent.IndexOf('>', nTagStart);		//' end of the img tag

						nAltRead = GetTagAttributeValue(nTagStart, nTagEnd, "alt", 3, sTitleContent, sLowTitleContent, out sFoundTitle);

						if (nAltRead == 1)									//' this is not a link
							continue;
						
						if (nAltRead == 2)									//' this is not a valid value (no end found)
							return;
					}
				}
				sTitleContent = null;

				// cannot find a title from href
				if (sFoundTitle.Length == 0)
				{
					if (!gbOption[(int)geOption.AllowEmptyTitle])		// empty title are forbidden
					{
						continue;
					}

					// When empty titles are allowed, a custom-extracted link takes its last path
					// segment as the title. A single trailing "/" is ignored, so ".../name/" gives
					// "name".
					if (gbCustomExtract)
					{
						// get last element of url
						int nLastElementStart = sFoundUrl2.LastIndexOf('/');
						if (nLastElementStart == (sFoundUrl2.Length - 1))
							nLastElementStart = sFoundUrl2.LastIndexOf('/', nLastElementStart - 1);
						if (nLastElementStart > -1)
							sFoundTitle = HttpUtility.UrlDecode(sFoundUrl2.Substring(nLastElementStart + 1));
					}
					// The final fallback is the URL without its scheme and host, or the whole URL
					// when it has no path.
					if (sFoundTitle.Length == 0)
					{
						// no last element found (not sure if this can happen..)
						int nElementStart = sFoundUrl2.IndexOf("://");
						if (nElementStart > -1)
						{
							nElementStart = sFoundUrl2.IndexOf('/', nElementStart + 3);
							if (nElementStart > -1)
								sFoundTitle = sFoundUrl2.Substring(nElementStart + 1);
							else
								sFoundTitle = sFoundUrl2;
						}
						else
							sFoundTitle = sFoundUrl2;
					}

					// remove last char from title if '/'
					if (sFoundTitle.EndsWith("/"))
						sFoundTitle = sFoundTitle.Substring(0, (sFoundTitle.Length - 1));
				}

				int nReturn = ResultFound(sFoundTitle, sFoundUrl2, sLowFoundUrl);

				if (nReturn == 2)
				{
					gnNbResults++;
				}
				else if (nReturn == 0) // Stop search now
				{
					gbContinue = false;
				}
			} // while (gbContinue)
		}

		#endregion

		#region Tools functions

		/// <summary>
		/// From HTML page code, extract value of attribute
		/// </summary>
		/// <param name="nStart">Position in string where to start the search</param>
		/// <param name="nEnd">Position of the end of the tag, the attribute must be found before it</param>
		/// <param name="sLowAttribute">The attribute name to be searched, must be lower case</param>
		/// <param name="nAttributeLen">Length of the attribute</param>
		/// <param name="sPageContent">Page content to be searched</param>
		/// <param name="sLowPageContent">Page content in lower case of sPageContent</param>
		/// <param name="sValue">The value found</param>
		/// <returns>0 if success, 1 if not found, 2 if not closed</returns>
		int GetTagAttributeValue(int nStart, int nEnd, string sLowAttribute, int nAttributeLen, string sPageContent, string sLowPageContent, out string sValue)
		{
			// Positions are found in the lower-case copy but the value is cut from the original
			// text. Both strings must therefore have the same length.
			sValue = string.Empty;
			int nAttribute = sLowPageContent.IndexOf(sLowAttribute + "=", nStart);		//' start of opening link tag

			if (nAttribute == -1 || nAttribute > nEnd)					//' this is not a link
				return 1;	// continue

			int nAttributeEnd;
			// url could be encapsulated or not: <a href=url> title </a> or <a href="url"> title </a>
			string sNextChar = sLowPageContent.Substring(nAttribute + nAttributeLen + 1, 1);
			if (sNextChar == "\"" || sNextChar == "'")	//' url in quotes/'s - get closing quote/'
			{
				// This skips the attribute name, "=" and the opening quote. For example, for
				// href="x", nAttributeLen is 4, so the value starts 4+2 characters after the "h".
				nAttribute += nAttributeLen + 2;
				nAttributeEnd = sLowPageContent.IndexOf(sNextChar, nAttribute);
				if (nAttributeEnd == -1 || nAttributeEnd > nEnd)					//' this is not a valid link
					return 2;	// return

				sValue = sPageContent.Substring(nAttribute, nAttributeEnd - nAttribute);
			}
			else	//' no quotes - get first space, or end of tag
			{
				// An unquoted value ends at the first space, or at nEnd (the ">") when no space
				// comes before it.
				nAttribute += nAttributeLen + 1;
				nAttributeEnd = sLowPageContent.IndexOf(' ', nAttribute);
				if (nAttributeEnd == -1 || nAttributeEnd > nEnd)					//' no space found
					nAttributeEnd = nEnd;	// use end of tag (the '>' char)

				sValue = sPageContent.Substring(nAttribute, (nAttributeEnd - nAttribute));
			}
			sValue = HttpUtility.HtmlDecode(sValue);
			return 0;
		}

		/// <summary>
		/// Get the decoded value of a parameter of the url
		/// </summary>
		/// <param name="sUrl"></param>
		/// <param name="sLowParameter">lower string of param searched</param>
		/// <returns>null if param not found</returns>
		private string GetUrlParamValue(string sUrl, string sLowParameter)
		{
			int nQM = sUrl.IndexOf('?');
			if (nQM == -1) return null;
			string sParams = sUrl.Substring(nQM + 1);
			string[] saParam = sParams.Split('&');
			foreach (string sParam in saParam)
			{
				string sLow = sParam.ToLower();
				// The value is everything after the matched prefix. The configured name therefore
				// needs its trailing "=" ("q=" on "q=abc" gives "abc"), and it must be lower case
				// to match.
				if (sLow.StartsWith(sLowParameter) == true)
				{
					string sValue = HttpUtility.UrlDecode(sParam.Substring(sLowParameter.Length));
					return sValue;
				}
			}
			return null;
		}

		/// <summary>
		/// Add http:// if there is no protocol
		/// </summary>
		/// <param name="sUrl"></param>
		/// <returns></returns>
		private string AutoCompleteProto(string sUrl)
		{
			int nProto = sUrl.IndexOf("://");
			if (nProto > -1) return sUrl;
			
			// table of (Found in url begin, replace with)
			string[] sa =
				{
					"www.", "http"
					, "ftp.", "ftp"
				};
			string sLow = sUrl.ToLower();
			// The table is read as pairs of (URL prefix, protocol), so nLoop advances by 2.
			for (int nLoop = 0; nLoop < sa.Length; nLoop += 2)
			{
				if (sLow.StartsWith(sa[nLoop]) == true)
				{
					return sa[nLoop + 1] + "://" + sUrl;
				}
			}
			return gsDefaultAutoCompleteProtocol + "://" + sUrl;		// If url matched nothing in table, add a default protocol
		}

		private bool CheckExcludedSite(string sLowUrl)
		{
			foreach (string[] saExcl in glsExcludedSite)
			{
				int nOpt = 0;
				if (saExcl.Length > 1) int.TryParse(saExcl[1], out nOpt);	// unparsable value gives 0
				// Exclusion entries are compared unchanged with a lower-cased URL, so only
				// lower-case entries can match.
				string sLowExcl = saExcl[0];
				// 3 - exact match
				if ((nOpt & (int)geExclSiteOpt.ExactMatch) == (int)geExclSiteOpt.ExactMatch)
				{
					if (sLowUrl == sLowExcl) return false;
					continue;
				}
				// 1 - starts with
				if ((nOpt & (int)geExclSiteOpt.StartsWith) == (int)geExclSiteOpt.StartsWith)
				{
					if (sLowUrl.StartsWith(sLowExcl)) return false;
					continue;
				}
				// 2 - ends with
				if ((nOpt & (int)geExclSiteOpt.EndsWith) == (int)geExclSiteOpt.EndsWith)
				{
					if (sLowUrl.EndsWith(sLowExcl)) return false;
					continue;
				}
				// 0 - contains
				if (sLowUrl.Contains(sLowExcl)) return false;
			}
			return true;
		}

		private bool CheckExcludedTitle(string sTitle)
		{
			// default exact match
			string sLowTitle = sTitle.ToLower();
			foreach (string[] saExcl in glsExcludedTitle)
			{
				int nOpt = 0;
				// Column 1 holds the excluded text and column 2 the option bits. A missing or
				// unparsable option means an exact, case-sensitive match.
				if (saExcl.Length > 2) int.TryParse(saExcl[2], out nOpt);	// unparsable value gives 0

				string sTitleTmp;
				string sCaseExcl;
				if ((nOpt & (int)geExclTitleOpt.IgnoreCase) == (int)geExclTitleOpt.IgnoreCase)	// ignore case
				{
					sTitleTmp = sLowTitle;
					sCaseExcl = saExcl[1].ToLower();
				}
				else
				{
					sTitleTmp = sTitle;
					sCaseExcl = saExcl[1];
				}

				// 6 - contains
				if ((nOpt & (int)geExclTitleOpt.Contains) == (int)geExclTitleOpt.Contains)
				{
					if (sTitleTmp.Contains(sCaseExcl)) return false;
					continue;
				}
				// 2 - starts with
				if ((nOpt & (int)geExclTitleOpt.StartsWith) == (int)geExclTitleOpt.StartsWith)
				{
					if (sTitleTmp.StartsWith(sCaseExcl)) return false;
					continue;
				}
				// 4 - ends with
				if ((nOpt & (int)geExclTitleOpt.EndsWith) == (int)geExclTitleOpt.EndsWith)
				{
					if (sTitleTmp.EndsWith(sCaseExcl)) return false;
					continue;
				}
				// 0 - exact match
				if (sTitleTmp == sCaseExcl) return false;
			}
			return true;
		}

		/// <summary>
		/// This repeatedly removes the first "&lt;...&gt;" span. A "&lt;" with no closing "&gt;"
		/// after it is left in place and ends the loop.
		/// </summary>
		private string RemoveTags(string sHtml)
		{
			int nTagStart = sHtml.IndexOf('<');
			int nTagEnd = -1;
			if (nTagStart > -1)
				nTagEnd = sHtml.IndexOf('>', nTagStart);
			while (nTagStart > -1 && nTagEnd > -1)
			{
				sHtml = sHtml.Substring(0, nTagStart) + sHtml.Substring(nTagEnd + 1);
				nTagStart = sHtml.IndexOf('<');
				if (nTagStart > -1)
					nTagEnd = sHtml.IndexOf('>', nTagStart);
			}
			return sHtml;
		}

		private string RemoveSymbols(string sHtml)
		{
			int nTagStart = sHtml.IndexOf('&');
			int nTagEnd = -1;
			if (nTagStart > -1)
				nTagEnd = sHtml.IndexOf(';', nTagStart);
			while (nTagStart > -1 && nTagEnd > -1)
			{
				sHtml = sHtml.Substring(0, nTagStart) + sHtml.Substring(nTagEnd + 1);
				nTagStart = sHtml.IndexOf('&');
				if (nTagStart > -1)
					nTagEnd = sHtml.IndexOf(';', nTagStart);
			}
			return sHtml;
		}

		#endregion

	}
}
