/*
 * Writes error and status entries as text files in a dated log folder under the user's documents
 * directory. The static constructor picks that folder once. It uses the Personal folder, or
 * HOMEPATH\My Documents if that folder is missing, then a dated "Logs" subfolder under ZTP or Zest
 * if either exists. The two error writers append a labelled block (class, function, message, stack
 * trace, time) ending in a rule line. The status writer appends a timestamp and the text.
 * Exceptions while writing are caught and discarded, so callers never see them.
 */
using System;
using System.IO;

namespace ErrorLog
{
    public static class clsErrorLog
    {
        /// <summary>
        /// This field is set only by the static constructor, so its dated part reflects the day the
        /// type was first used, while file names below take the date of each call.
        /// </summary>
        static string StatusLogpath;
        static clsErrorLog()
        {
            StatusLogpath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            if (!Directory.Exists(StatusLogpath))
            {
                StatusLogpath = System.Environment.GetEnvironmentVariable("HOMEPATH") + @"\My Documents";
            }
            // A ZTP subfolder is chosen over Zest; if neither exists, files go directly into the
            // documents folder with no dated subfolder. ddMMMyyyy gives a two-digit day, an
            // abbreviated month name and a four-digit year, followed by "Logs".
            if (Directory.Exists(StatusLogpath + @"//ZTP"))
                StatusLogpath = StatusLogpath + @"//ZTP//" + System.DateTime.Now.ToString("ddMMMyyyy") + "Logs";
            else if (Directory.Exists(StatusLogpath + @"//Zest"))
                StatusLogpath = StatusLogpath + @"//Zest//" + System.DateTime.Now.ToString("ddMMMyyyy") + "Logs";
            if (!Directory.Exists(StatusLogpath))
            {
                Directory.CreateDirectory(StatusLogpath);
            }
        }

        public static void WriteToCtrlsErrorLog(string pstrclass, string pstrfunctionname, string msg, string stktrace)
        {
            try
            {
                if (!Directory.Exists(StatusLogpath))
                {
                    Directory.CreateDirectory(StatusLogpath);
                }
                // Month and day are not zero-padded, so month 3, day 7 gives a name ending in
                // _3_7; the Controls_ prefix keeps these entries out of WriteToErrorLog's file for
                // the same day.
                string strFileName = "Controls_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day;
                string strLogFilePath = StatusLogpath + "\\" + strFileName + ".txt";
                FileStream ostrm;
                StreamWriter writer;
                // Append creates the file when absent and writes at its end; FileShare.ReadWrite
                // lets other streams keep the same file open meanwhile.
                ostrm = new FileStream(strLogFilePath, System.IO.FileMode.Append, System.IO.FileAccess.Write, FileShare.ReadWrite);
                writer = new StreamWriter(ostrm);
                writer.WriteLine("\n \a Class name : " + pstrclass);
                writer.WriteLine("\a Function Name : " + pstrfunctionname);
                writer.WriteLine("\a Message: ");
                writer.WriteLine("\t" + msg);
                writer.WriteLine(" ");
                writer.WriteLine("\a StackTrace: ");
                writer.WriteLine("\t" + stktrace);
                writer.WriteLine("\a Date/Time: " + DateTime.Now.ToString());
                writer.WriteLine("===========================================================================================");
                writer.Close();
                ostrm.Close();
            }
            catch (Exception ex) { }
        }

        public static void WriteToErrorLog(string strClass, string strfunctionname, string msg, string stacktrace)
        {
            try
            {
                if (!Directory.Exists(StatusLogpath))
                {
                    Directory.CreateDirectory(StatusLogpath);
                }
                // This uses the same naming as the controls log without the prefix, giving
                // Year_Month_Day.txt.
                string strFileName = DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day;
                string strLogFilePath = StatusLogpath + "\\" + strFileName + ".txt";
                FileStream ostrm;
                StreamWriter writer;
                ostrm = new FileStream(strLogFilePath, System.IO.FileMode.Append, System.IO.FileAccess.Write, FileShare.ReadWrite);
                writer = new StreamWriter(ostrm);
                writer.WriteLine("\n \a Class name : " + strClass);
                writer.WriteLine("\a Function Name : " + strfunctionname);
                writer.WriteLine("\a Message: ");
                writer.WriteLine("\t" + msg);
                writer.WriteLine(" ");
                writer.WriteLine("\a StackTrace: ");
                writer.WriteLine("\t" + stacktrace);
                writer.WriteLine("\a Date/Time: " + DateTime.Now.ToString());
                writer.WriteLine("===========================================================================================");
                writer.Close();
                ostrm.Close();
            }
            catch (Exception ex) { }
        }

        public static void WriteToStatusLog(string strStatus)
        {
            try
            {
                // Unlike the error writers, this does not re-create the folder; if it is gone, the
                // constructor throws and the catch drops the entry.
                FileStream ostrm = new FileStream(StatusLogpath + "\\Status_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day + ".txt", System.IO.FileMode.Append, System.IO.FileAccess.Write, FileShare.ReadWrite);
                StreamWriter writer = new StreamWriter(ostrm);
                writer.WriteLine("\a Date/Time: " + System.DateTime.Now.ToString());
                writer.WriteLine(strStatus);
                writer.Close();
                ostrm.Close();
            }
            catch (Exception ex)
            {
            }
        }
    }
}
