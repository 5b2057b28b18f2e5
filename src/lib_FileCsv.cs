/*
 * Turns rows of strings into comma-separated lines, quoting and escaping cells in the usual CSV
 * way; lib_Log writes its log rows through it.
 */
using System;
using System.IO;

namespace MultiSearch
{
    class lib_FileCsv
    {
        public static string gsExportSeparator = ",";

        public static string ProtectCell(string sValue, int nMaxLength)
        {
            if (sValue == null)
                return string.Empty;

            // Quoting is decided on the full value before any truncation to nMaxLength (-1 means
            // no limit), and inner quotes are always doubled: a"b becomes "a""b".
            bool bQuotesNeeded = sValue.IndexOf(gsExportSeparator) > -1 ||
                sValue.IndexOf('\"') > -1 || sValue.IndexOf('\n') > -1 || sValue.IndexOf('\r') > -1;
            if (nMaxLength > -1 && sValue.Length > nMaxLength)
                sValue = sValue.Substring(0, nMaxLength);
            sValue = sValue.Replace("\"", "\"\"");
            if (!bQuotesNeeded)
                return sValue;
            return "\"" + sValue + "\"";
        }

        public static void WriteFile(StreamWriter swFileOut, string[][] sData, int nMaxLength)
        {
            string sLine;

            foreach (string[] sLineData in sData)
            {
                sLine = string.Empty;
                for (int nIndex = 0; nIndex < sLineData.Length; nIndex++)
                    if (nIndex == 0)
                        sLine = ProtectCell(sLineData[0], nMaxLength);
                    else
                        sLine = sLine + gsExportSeparator + ProtectCell(sLineData[nIndex], nMaxLength);
                // Rows that produce an empty line, such as a row with no cells or with a single
                // null or empty cell, are not written.
                if (sLine.Length > 0)
                    swFileOut.WriteLine(sLine);
            }
        }
    }
}
