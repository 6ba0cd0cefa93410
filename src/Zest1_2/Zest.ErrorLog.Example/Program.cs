/*
 * Sets up a Demo project under the Personal folder, copying ProjectSettings.xml from the app
 * folder if it is missing, and makes Demo\bin the current directory. It then writes one exception
 * to both error logs, a status line and two messages, flushes with CloseFiles, and prints the four
 * day files it expects.
 */
using System;
using System.IO;
using ErrorLog;

// The host program's part: the ZTP folder and the project Demo, run from Demo\bin.
string strDocuments = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
string strProject = strDocuments + "\\Demo";
Directory.CreateDirectory(strDocuments + "//ZTP");
Directory.CreateDirectory(strProject + "\\XML");
Directory.CreateDirectory(strProject + "\\bin");
// Copies only when absent, so an existing settings file is kept; File.Copy without overwrite would
// throw if the target existed.
if (!File.Exists(strProject + "\\XML\\ProjectSettings.xml"))
{
    File.Copy(Path.Combine(AppContext.BaseDirectory, "XML", "ProjectSettings.xml"), strProject + "\\XML\\ProjectSettings.xml");
}
Environment.CurrentDirectory = strProject + "\\bin";

// Clears Example.txt first so the printed file shows only this run's two messages.
clsCreateLogs.DeleteLog("Example.txt");
try
{
    throw new InvalidOperationException("Example failure");
}
catch (Exception ex)
{
    clsErrorLog.WriteToErrorLog("Program", "Main", ex.Message, ex.StackTrace);
    clsErrorLog.WriteToCtrlsErrorLog("Program", "Main", ex.Message, ex.StackTrace);
}
clsErrorLog.WriteToStatusLog("Example run");
clsCreateLogs.WriteLog("Example.txt", "First message");
clsCreateLogs.WriteLog("Example.txt", "Second message");
// The files are read only after CloseFiles, because the tests expect message lines to be on disk
// by the time it returns.
clsCreateLogs.CloseFiles();

// Month and day are not zero-padded, unlike the ddMMMyyyy folder name below.
string strDay = DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day;
string strLogs = strDocuments + "//ZTP//" + DateTime.Now.ToString("ddMMMyyyy") + "Logs" + "\\";
foreach (string strFile in new[] { strLogs + strDay + ".txt", strLogs + "Controls_" + strDay + ".txt", strLogs + "Status_" + strDay + ".txt", strProject + "\\" + DateTime.Now.ToString("ddMMMyyyy") + "Logs//Example.txt" })
{
    Console.WriteLine("== " + strFile + Environment.NewLine + File.ReadAllText(strFile) + Environment.NewLine);
}
