/*
 * Fetches web pages by HTTP GET or form POST and returns the response text. An instance keeps one
 * cookie container, optional credentials and the last fetched URL, which it sends as the referer
 * of the next request, so successive calls act as one browsing session; the static overloads take
 * these as arguments. Static flags can record each response to a file or replay that file in place
 * of any network call. It also starts Windows tools that open the connection settings and clear
 * browsing data.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Diagnostics;

namespace MultiSearch
{
    class lib_Web
    {
        public static string gsUserAgent = "Mozilla/5.0 (Windows; U; Windows NT)";

        // POST : Content-Type, referer, useragent, scookies, post data
        // GET  :               referer, useragent, scookies
        public static Encoding geDefault = Encoding.UTF8;

        /// <summary>
        /// When gbLoadFile is set, every fetch returns the content of gsFileToSave whatever the
        /// URL; when gbSaveFile is set and a file is named, each response overwrites that file.
        /// </summary>
        public static bool gbSaveFile = false;
        public static bool gbLoadFile = false;
        public static string gsFileToSave = null;

        private NetworkCredential gncCredential;
        private string gsReferer;
        private CookieContainer gccSession = new CookieContainer();

        public lib_Web()
        {
        }

        public lib_Web(NetworkCredential ncCredential)
        {
            this.gncCredential = ncCredential;
        }

        public string FetchUrlPost(string sUrl)
        {
            // The referer is updated only after the fetch returns, so a call that throws leaves
            // the previous referer in place.
            string sReturn = FetchUrlPost(gccSession, sUrl, gsReferer, gncCredential, geDefault);
            gsReferer = sUrl;
            return sReturn;
        }

        public string FetchUrlGet(string sUrl)
        {
            string sReturn = FetchUrlGet(gccSession, sUrl, gsReferer, gncCredential, geDefault);
            gsReferer = sUrl;
            return sReturn;
        }

        public static string FetchUrlPost(CookieContainer ccSession, string sUrl, string sReferer)
        {
            return FetchUrlPost(ccSession, sUrl, sReferer, null, null);
        }

        public static string FetchUrlPost(CookieContainer ccSession, string sUrl, string sReferer, NetworkCredential ncCredential, Encoding eDatasFormat)
        {
            if (gbLoadFile)
                return FileLoad(eDatasFormat);

            int i = sUrl.IndexOf('?');

            string sParams = string.Empty;
            if (i > -1)
            {
                sParams = sUrl.Substring(i + 1);
                sUrl = sUrl.Substring(0, i);
            }

            HttpWebRequest hwrRequest = (HttpWebRequest)WebRequest.Create(sUrl);
            hwrRequest.Method = "POST";
            hwrRequest.KeepAlive = true;
            hwrRequest.UserAgent = gsUserAgent;
            hwrRequest.CookieContainer = ccSession;
            hwrRequest.Referer = sReferer;
            hwrRequest.Credentials = ncCredential;

            hwrRequest.ContentType = "application/x-www-form-urlencoded";
            // The body goes out as bytes: a StreamWriter would put the encoding's preamble (the
            // UTF-8 byte order mark) before the parameters, beyond ContentLength.
            byte[] abParams = (eDatasFormat ?? new UTF8Encoding(false)).GetBytes(sParams);
            hwrRequest.ContentLength = abParams.Length;

            Stream stPostStream = hwrRequest.GetRequestStream();
            try
            {
                stPostStream.Write(abParams, 0, abParams.Length);
            }
            finally { stPostStream.Close(); }

            string sDatas;
            StreamReader sr;
            // Without an encoding, StreamReader reads UTF-8 unless a byte order mark says
            // otherwise; the instance methods always pass geDefault.
            if (eDatasFormat == null)
                sr = new StreamReader(hwrRequest.GetResponse().GetResponseStream());
            else
                sr = new StreamReader(hwrRequest.GetResponse().GetResponseStream(), eDatasFormat);
            if (sr == null)
                return string.Empty;
            try
            {
                sDatas = sr.ReadToEnd();
            }
            finally { sr.Close(); }

            // Recording happens only after the body has been read in full, so a failed request
            // leaves the previous file untouched.
            if (gbSaveFile && gsFileToSave != null)
                FileWrite(sDatas, eDatasFormat);

            return sDatas;
        }

        public static string FetchUrlGet(CookieContainer ccSession, string sUrl, string sReferer)
        {
            return FetchUrlGet(ccSession, sUrl, sReferer, null, null);
        }

        public static string FetchUrlGet(CookieContainer ccSession, string sUrl, string sReferer, NetworkCredential ncCredential, Encoding eDatasFormat)
        {
            if (gbLoadFile)
                return FileLoad(eDatasFormat);

            HttpWebRequest hwrRequest = (HttpWebRequest)WebRequest.Create(sUrl);
            hwrRequest.Method = "GET";
            hwrRequest.KeepAlive = true;
            hwrRequest.UserAgent = gsUserAgent;
            hwrRequest.CookieContainer = ccSession;
            hwrRequest.Referer = sReferer;
            hwrRequest.Credentials = ncCredential;

            string sDatas = string.Empty;
            WebResponse WResp = hwrRequest.GetResponse(); // redir is automatic
            // The reader and the response are closed in nested finally blocks, so a failing read
            // still releases the connection.
            try	{
                StreamReader sr;
                if (eDatasFormat == null)
                    sr = new StreamReader(WResp.GetResponseStream());
                else
                    sr = new StreamReader(WResp.GetResponseStream(), eDatasFormat);
                try {
                    sDatas = sr.ReadToEnd();
                }
                finally { sr.Close(); }
            }
            finally { WResp.Close(); }

            if (gbSaveFile && gsFileToSave != null)
                FileWrite(sDatas, eDatasFormat);

            return sDatas;
        }

        private static void FileWrite(string sDatas, Encoding eDatasFormat)
        {
            StreamWriter swDatasOut;
            // Without an encoding, StreamWriter writes UTF-8 without a byte order mark; either way
            // an existing file is overwritten.
            if (eDatasFormat == null)
                swDatasOut = new StreamWriter(gsFileToSave);
            else
                swDatasOut = new StreamWriter(gsFileToSave, false, eDatasFormat);
            if (swDatasOut != null)
            {
                try {
                    swDatasOut.Write(sDatas);
                }
                finally { swDatasOut.Close(); }
            }
        }

        private static string FileLoad(Encoding eDatasFormat)
        {
            string sDatas = null;
            // read back with the encoding that FileWrite saved with
            StreamReader srDatasIn;
            if (eDatasFormat == null)
                srDatasIn = new StreamReader(gsFileToSave);
            else
                srDatasIn = new StreamReader(gsFileToSave, eDatasFormat);
            if (srDatasIn != null)
            {
                try{
                    sDatas = srDatasIn.ReadToEnd();
                }
                finally { srDatasIn.Close(); }
            }
            return sDatas;
        }

        public static Process ConnectionDialog()
        {
            // Opens the Internet Options connection settings through rundll32 and returns the
            // started process without waiting for it.
            return Process.Start("rundll32.exe",
                "inetcpl.cpl,LaunchConnectionDialog");
        }

        /// <summary>
        /// Bit values combined with | and passed as an int to ClearMyTracks: DeleteAll is 255, the
        /// low eight bits, and FullReset is 4351, which is DeleteAll plus AddOns (4096).
        /// </summary>
        public enum geClearMyTracksItem
        {
            History = 1,
            Cookies = 2,
            TemporaryInternetFiles = 8,
            FormData = 16,
            Passwords = 32,
            DeleteAll = 255,
            AddOns = 4096,
            FullReset = 4351
        }

        public static Process ClearMyTracks(int nWhatToCleanMask)
        {
            // The mask is passed as a decimal argument: (int)(History | Cookies) gives
            // "ClearMyTracksByProcess 3"; the process is returned without waiting.
            return Process.Start("rundll32.exe",
                "InetCpl.cpl,ClearMyTracksByProcess " + nWhatToCleanMask);
        }
    }
}
