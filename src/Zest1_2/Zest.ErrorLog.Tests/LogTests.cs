/*
 * Tests run against a random temporary HOME holding three projects: Demo with message logs
 * allowed, Off with IsAllowed set to 0, and Bare with no settings file. The static constructor
 * builds this layout before any test touches the library. Error, control and status logs are
 * checked in the shared ZTP day folder, and message logs in Demo's dated Logs folder. Tests that
 * change the current directory set it back to Demo\bin and call SetFolderName, so later tests
 * still write to Demo.
 */
using System;
using System.IO;
using System.Runtime.Loader;
using ErrorLog;
using Xunit;

namespace Zest.ErrorLog.Tests
{
    // One class, so one xunit collection: HOME and the current directory are one per process.
    public class LogTests
    {
        static readonly string strDocuments;
        static readonly string strErrorLogs;
        static readonly string strMessageLogs;
        /// <summary>
        /// Computed once at type load, in the same unpadded year_month_day form as the day file
        /// names.
        /// </summary>
        static readonly string strDay = DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day;
        static readonly string NL = Environment.NewLine;

        // Runs before any test touches clsErrorLog or clsCreateLogs.
        static LogTests()
        {
            // A fresh random folder keeps each run apart from real documents and from earlier
            // runs, so files such as Order.txt start empty.
            string strHome = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            strDocuments = Path.Combine(strHome, "Documents");
            // HOME is set before either log class is first used, so their Documents path lands
            // under strHome.
            Environment.SetEnvironmentVariable("HOME", strHome);
            Directory.CreateDirectory(strDocuments + "//ZTP");
            CreateProject("Demo", "1");
            CreateProject("Off", "0");
            Directory.CreateDirectory(strDocuments + "\\Bare\\bin");
            Environment.CurrentDirectory = strDocuments + "\\Demo\\bin";
            // Error, control and status logs share one dated folder under ZTP, not under a
            // project.
            strErrorLogs = strDocuments + "//ZTP//" + DateTime.Now.ToString("ddMMMyyyy") + "Logs" + "\\";
            strMessageLogs = strDocuments + "\\Demo\\" + DateTime.Now.ToString("ddMMMyyyy") + "Logs" + "//";
        }

        /// <summary>
        /// Copies the shipped settings into the project's XML folder, swapping the exact text
        /// IsAllowed="1" for the given flag; if that text is absent, the copy is unchanged.
        /// </summary>
        static void CreateProject(string strProject, string strIsAllowed)
        {
            Directory.CreateDirectory(strDocuments + "\\" + strProject + "\\XML");
            Directory.CreateDirectory(strDocuments + "\\" + strProject + "\\bin");
            string strSettings = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "XML", "ProjectSettings.xml"));
            File.WriteAllText(strDocuments + "\\" + strProject + "\\XML\\ProjectSettings.xml", strSettings.Replace("IsAllowed=\"1\"", "IsAllowed=\"" + strIsAllowed + "\""));
        }

        /// <summary>
        /// Builds the expected entry only up to the "Date/Time: " label, because the time after it
        /// varies; Contains then matches this prefix anywhere in the file.
        /// </summary>
        static string Entry(string strClass, string strFunction, string strMessage, string strStack)
        {
            return "\a Class name : " + strClass + NL + "\a Function Name : " + strFunction + NL + "\a Message: " + NL + "\t" + strMessage + NL + " " + NL + "\a StackTrace: " + NL + "\t" + strStack + NL + "\a Date/Time: ";
        }

        [Fact]
        public void WriteToErrorLogAppendsEntryToDayFile()
        {
            clsErrorLog.WriteToErrorLog("clsA", "FnA", "Error A", "at A()");
            Assert.Contains(Entry("clsA", "FnA", "Error A", "at A()"), File.ReadAllText(strErrorLogs + strDay + ".txt"));
        }

        [Fact]
        public void WriteToCtrlsErrorLogAppendsEntryToControlsDayFile()
        {
            clsErrorLog.WriteToCtrlsErrorLog("clsB", "FnB", "Error B", "at B()");
            Assert.Contains(Entry("clsB", "FnB", "Error B", "at B()"), File.ReadAllText(strErrorLogs + "Controls_" + strDay + ".txt"));
        }

        [Fact]
        public void WriteToStatusLogAppendsDatedLinesInOrder()
        {
            clsErrorLog.WriteToStatusLog("Status one");
            clsErrorLog.WriteToStatusLog("Status two");
            // The Date/Time lines must each be non-empty and come before their message, in write
            // order.
            Assert.Matches("\a Date/Time: .+" + NL + "Status one" + NL + "\a Date/Time: .+" + NL + "Status two" + NL, File.ReadAllText(strErrorLogs + "Status_" + strDay + ".txt"));
        }

        [Fact]
        public void WriteLogAppendsTimeStampedMessagesInOrderBeforeCloseFilesReturns()
        {
            clsCreateLogs.WriteLog("Order.txt", "First");
            clsCreateLogs.WriteLog("Order.txt", "Second");
            clsCreateLogs.CloseFiles();
            // The file must start with a bare line feed, and each message line must carry the
            // current year before its text, with Second last.
            Assert.Matches("^\n.*" + DateTime.Now.Year + ".*First\n.*" + DateTime.Now.Year + ".*Second$", File.ReadAllText(strMessageLogs + "Order.txt"));
        }

        [Fact]
        public void SetFolderNameRereadsProjectAndMessageLogSetting()
        {
            // Off has IsAllowed 0, so the Hidden write must create no file there and must not
            // reach Demo's Gate.txt.
            Environment.CurrentDirectory = strDocuments + "\\Off\\bin";
            clsCreateLogs.SetFolderName();
            clsCreateLogs.WriteLog("Gate.txt", "Hidden");
            Environment.CurrentDirectory = strDocuments + "\\Demo\\bin";
            clsCreateLogs.SetFolderName();
            clsCreateLogs.WriteLog("Gate.txt", "Shown");
            clsCreateLogs.CloseFiles();
            Assert.False(File.Exists(strDocuments + "\\Off\\" + DateTime.Now.ToString("ddMMMyyyy") + "Logs//Gate.txt"));
            string strText = File.ReadAllText(strMessageLogs + "Gate.txt");
            Assert.Contains("Shown", strText);
            Assert.DoesNotContain("Hidden", strText);
        }

        [Fact]
        public void MissingProjectSettingsTurnMessageLogsOff()
        {
            // A second copy of the library, so its static constructor runs in a project without settings.
            Type objBareLogs = new AssemblyLoadContext("Bare").LoadFromAssemblyPath(typeof(clsCreateLogs).Assembly.Location).GetType("ErrorLog.clsCreateLogs");
            // The copy's type is first used on the next line, after this switch, so its static
            // constructor looks at Bare.
            Environment.CurrentDirectory = strDocuments + "\\Bare\\bin";
            objBareLogs.GetMethod("WriteLog").Invoke(null, new object[] { "Bare.txt", "Hidden" });
            objBareLogs.GetMethod("CloseFiles").Invoke(null, null);
            // Rereads the shared copy's settings from Bare as well, so its own Hidden write is
            // also dropped.
            clsCreateLogs.SetFolderName();
            clsCreateLogs.WriteLog("Bare.txt", "Hidden");
            Environment.CurrentDirectory = strDocuments + "\\Demo\\bin";
            // Restores Demo for the tests that follow.
            clsCreateLogs.SetFolderName();
            clsCreateLogs.CloseFiles();
            Assert.False(Directory.Exists(strDocuments + "\\Bare\\" + DateTime.Now.ToString("ddMMMyyyy") + "Logs"));
        }

        [Fact]
        public void DeleteLogRemovesOnlyAnExistingLog()
        {
            clsCreateLogs.WriteLog("Delete.txt", "Gone");
            clsCreateLogs.CloseFiles();
            Assert.True(File.Exists(strMessageLogs + "Delete.txt"));
            clsCreateLogs.DeleteLog("Delete.txt");
            // Deleting a log that does not exist must not throw.
            clsCreateLogs.DeleteLog("Missing.txt");
            Assert.False(File.Exists(strMessageLogs + "Delete.txt"));
        }
    }
}
