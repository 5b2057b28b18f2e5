/*
 * Collects errors in memory as rows of local time, completed message and exception (which may be
 * null), so lib_Log.TrackMessage(ErrList) can write them all to the log in one pass.
 */
using System;
using System.Collections.Generic;

namespace MultiSearch
{
    class ErrList
    {
        public List<object[]> gloErrors = new List<object[]>();

        public void TrackMessage(string sContextMsg, string[] sValues, Exception eWhatOccured)
        {
            string sCompleteMessage = lib_Log.ReplaceValuesInMessage(sContextMsg, sValues);
            object[] loError = new object[] { DateTime.Now, sCompleteMessage, eWhatOccured };
            // datetime, message, ( exception )
            gloErrors.Add(loError);
        }
    }
}
