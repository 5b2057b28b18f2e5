/*
 * Writes a CSV log of dated messages and exceptions, and shows message boxes that also log any
 * exception given to them. Logging stays off until EnableLogging is called on some instance,
 * because the off switch, the file name and the write lock are static and shared, while the step
 * name and the success state belong to each instance. Every TrackMessage overload ends in
 * WriteRows, which writes the header first when the file is new or is to be overwritten. The
 * success state set by CheckCall, ExceptionManaged or ShowDialogUnhandled is reported by TrackEnd.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace MultiSearch
{
    class lib_Log
    {
        public static string gsLogFile = "global-log.csv";
        public static bool gbShowDialog = true;
        public static int gnDialogDetailsLevel = 1;

        public static string gsMsgBoxCaption = Application.ProductName;
        private string gsStep;
        public string sMsgExceptionGeneric;

        /// <summary>
        /// Starts true, so every write returns at once until EnableLogging clears it; nothing in
        /// this class sets it back.
        /// </summary>
        private static bool bLogDisabled = true;
        private static object oLockWrite = new object();
        private static System.Text.Encoding geCsvFile = System.Text.Encoding.Default;

        /// <summary>
        /// Defaults to false, so TrackEnd reports an error unless CheckCall(true) has been called.
        /// </summary>
        private bool bSuccessful; // to stock the error state
        private string sErrorReason;

        public lib_Log(string sStep, string sMsgExceptionGeneric)
        {
            gsStep = sStep;
            this.sMsgExceptionGeneric = sMsgExceptionGeneric;
        }

        public lib_Log()
        {
            gsStep = "general";
            sMsgExceptionGeneric = "The program has encountered an error.";
        }

        public void EnableLogging(bool bOverwriteLog)
        {
            if (bLogDisabled)
                bLogDisabled = false;
            // With bOverwriteLog true this line starts a new file, because WriteRows rewrites the
            // header first and drops the earlier rows.
            TrackMessage("starting " + Application.ProductName + " v" + Application.ProductVersion, null, bOverwriteLog);
        }

        // TrackEnd may be called once per process in the "main" class
        public bool TrackEnd()
        {
            // Example: after ExceptionManaged("no data") the final line reads "end: ERROR: no
            // data"; after CheckCall(true) it reads "end: OK".
            string sMsg;
            if (bSuccessful)
                sMsg = "end: OK";
            else
                sMsg = "end: ERROR";
            if (sErrorReason != null)
                sMsg += ": " + sErrorReason;
            TrackMessage(sMsg);
            return bSuccessful;
        }

        public bool CreateHeader()
        {
            // Like TrackMessage, returns true only when writing failed and false when logging is
            // off or the write succeeded; on success the file holds just the header row.
            if (bLogDisabled) return false;

            string[][] lasLog;

            try
            {
                lasLog = new string[][] { new string[] { 
                    "Date",
                    "Time",
                    "Step",
                    "Message",
                    "Exception",
                    "Exception message",
                    "StackTrace"} };

                // WriteRows already holds this lock when it calls here, and a C# lock taken again
                // by the same thread does not block.
                lock (oLockWrite)
                {
                    StreamWriter swLogger = null;
                    try {
                        swLogger = new StreamWriter(gsLogFile, false, geCsvFile);
                        lib_FileCsv.WriteFile(swLogger, lasLog, -1);
                    }
                    finally {
                        swLogger.Close();
                    }
                }
            }
            catch { return true; }
            return false;
        }

        public bool TrackMessage(string sMessage)
        {
            return TrackMessage(sMessage, null, false);
        }

        public bool TrackMessage(string sMessage, Exception eException)
        {
            return TrackMessage(sMessage, eException, false);
        }

        public bool TrackMessage(string sMsgBase, string[] sValues, Exception eException)
        {
            return TrackMessage(ReplaceValuesInMessage(sMsgBase, sValues), eException);
        }

        public bool TrackMessage(string sMessage, bool bOverwriteLog)
        {
            return TrackMessage(sMessage, null, bOverwriteLog);
        }

        public bool TrackMessage(string sMessage, Exception eException, bool bOverwriteLog)
        {
            // The result is true only when an exception was caught while writing, and false
            // otherwise, including when logging is off.
            if (bLogDisabled) return false;

            DateTime dtDateTime;
            string[][] lasLog;

            try
            {
                // Stamps are in UTC, formatted with the current culture's short date and long
                // time.
                dtDateTime = DateTime.Now.ToUniversalTime();

                if (eException == null)
                    lasLog = new string[][] { new string[] {
                        dtDateTime.ToShortDateString(),
                        dtDateTime.ToLongTimeString(), // time, not date
                        gsStep,
                        sMessage,
                        null,
                        null,
                        null} };
                else
                    lasLog = new string[][] { new string[] {
                        dtDateTime.ToShortDateString(),
                        dtDateTime.ToLongTimeString(), // time, not date
                        gsStep,
                        sMessage,
                        eException.GetType().Name,
                        eException.Message,
                        eException.StackTrace} };

                WriteRows(lasLog, bOverwriteLog);
            }
            catch { return true; }
            return false;
        }

        public bool TrackMessage(ErrList elMsgExcept)
        {
            return TrackMessage(elMsgExcept, false);
        }

        public bool TrackMessage(ErrList elMsgExcept, bool bOverwriteLog)
        {
            // An empty list writes nothing and returns false, as with logging off.
            if (bLogDisabled || elMsgExcept.gloErrors.Count == 0) return false;

            DateTime dtDateTime;
            string[][] lasLog;
            DateTime dtLocalDateTime;
            string sMessage;
            Exception eException;

            try
            {
                // All collected errors become rows of a single write, each tagged with this
                // instance's step name.
                lasLog = new string[elMsgExcept.gloErrors.Count][];
                for (int nIndex = 0; nIndex < elMsgExcept.gloErrors.Count; nIndex++)
                {
                    dtLocalDateTime = (DateTime)elMsgExcept.gloErrors[nIndex][0];
                    // each row keeps the time its error was collected, in UTC like the other rows
                    dtDateTime = dtLocalDateTime.ToUniversalTime();
                    sMessage = (string)elMsgExcept.gloErrors[nIndex][1];
                    eException = (Exception)elMsgExcept.gloErrors[nIndex][2];

                    if (eException == null)
                        lasLog[nIndex] = new string[] {
                            dtDateTime.ToShortDateString(),
                            dtDateTime.ToLongTimeString(), // time, not date
                            gsStep,
                            sMessage,
                            null,
                            null,
                            null};
                    else
                        lasLog[nIndex] = new string[] {
                            dtDateTime.ToShortDateString(),
                            dtDateTime.ToLongTimeString(), // time, not date
                            gsStep,
                            sMessage,
                            eException.GetType().Name,
                            eException.Message,
                            eException.StackTrace};
                }

                WriteRows(lasLog, bOverwriteLog);
            }
            catch { return true; }
            return false;
        }

        /// <summary>
        /// Appends the rows to the log. The header is written under the same lock, so that no row
        /// written meanwhile is cut off; an overwrite starts the file again with it.
        /// </summary>
        private void WriteRows(string[][] lasLog, bool bOverwriteLog)
        {
            lock (oLockWrite) {
                // A failure inside CreateHeader is caught there, and the rows are still appended.
                if (bOverwriteLog || !File.Exists(gsLogFile))
                    CreateHeader();
                StreamWriter swLogger = null;
                try
                {
                    swLogger = new StreamWriter(gsLogFile, true, geCsvFile);
                    lib_FileCsv.WriteFile(swLogger, lasLog, -1);
                }
                finally {
                    swLogger.Close();
                }
            }
        }

        public void ShowDialog(string sMsgBase, string[] sMsgValues, Exception eException)
        {
            ShowDialog(ReplaceValuesInMessage(sMsgBase, sMsgValues), eException);
        }

        public void ShowDialog(string sMessage, Exception eException)
        {
            ShowDialog(sMessage, eException, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        public DialogResult ShowDialog(string sMessage, Exception eException, MessageBoxButtons mbbResponses, MessageBoxIcon mbiIcon)
        {
            // Only with an exception is the message logged, unchanged, and the exception text put
            // in: "Cannot open file" with "Access denied" shows "Access denied (Cannot open
            // file)", while "Failed: ${0}" shows "Failed: Access denied"; without an exception the
            // text is shown as given.
            if (eException!=null) {
                TrackMessage(sMessage, eException);
                if (sMessage.IndexOf("${0}") == -1)
                    sMessage = "${0} (" + sMessage + ")";
                sMessage = sMessage.Replace("${0}", eException.Message);
            }
            return MessageBox.Show(sMessage, gsMsgBoxCaption, mbbResponses, mbiIcon);
        }

        public void ShowDialogUnhandled(Exception eException)
        {
            ShowDialogUnhandled(eException, MessageBoxButtons.OK);
        }

        public DialogResult ShowDialogUnhandled(Exception eException, MessageBoxButtons mbbResponses)
        {
            // Marks the run as failed so a later TrackEnd reports "end: ERROR: Unhandled
            // exception", then shows the generic text with the Stop icon.
            bSuccessful = false;
            sErrorReason = "Unhandled exception";
            return ShowDialog(sMsgExceptionGeneric, eException, mbbResponses, MessageBoxIcon.Stop);
        }

        public static string ReplaceValuesInMessage(string sMsgBase, string[] sMsgValues)
        {
            // Placeholders are numbered from 1; ${0} is left for ShowDialog to fill with the
            // exception message.
            if (sMsgValues!=null) {
                // Each value's backslashes are masked as \/ first: the template File ${1}\nmissing
                // with the value C:\new becomes File C:\/new\nmissing, the next step turns only
                // the template's \n into a line break, and the last step restores C:\new.
                for (int i = 0; i < sMsgValues.Length; i++)
                    sMsgBase = sMsgBase.Replace("${" + (i + 1) + "}", sMsgValues[i].Replace("\\", "\\/"));
            }

            sMsgBase = sMsgBase.Replace(@"\n", "\n");

            // escape remaining '\', after the line breaks, so that a value's backslash-n stays
            if (sMsgValues!=null)
                sMsgBase = sMsgBase.Replace("\\/", "\\");
            return sMsgBase;
        }

        /// <summary>
        /// Records a failure and its reason for TrackEnd without logging or showing anything.
        /// </summary>
        public void ExceptionManaged(string sErrorReason)
        {
            bSuccessful = false;
            this.sErrorReason = sErrorReason;
        }

        /// <summary>
        /// This overload also clears the stored reason, so a success after a failure makes TrackEnd
        /// report a plain OK; the flag is returned so the call can sit inside a condition.
        /// </summary>
        public bool CheckCall(bool bSuccessful)
        {
            return CheckCall(bSuccessful, null);
        }

        public bool CheckCall(bool bSuccessful, string sErrorReason)
        {
            this.bSuccessful = bSuccessful;
            this.sErrorReason = sErrorReason;
            return this.bSuccessful;
        }
    }
}
