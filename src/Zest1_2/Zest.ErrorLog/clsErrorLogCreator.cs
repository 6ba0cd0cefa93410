/*
 * Queues log messages and appends them to named files in a dated folder under the user's documents
 * and project folder. The static constructor builds the queue, subscribes the handler, and,
 * outside the ZEUS.SHELL process, resolves the folder and reads the logging switch from
 * ProjectSettings.xml. SetFolderName repeats that resolution on demand. WriteLog packs a file name
 * and message and enqueues them; the handler unpacks and appends. CloseFiles waits on the queue.
 */
using System;
using System.Xml.Linq;
using System.IO;
using RENBEMEX.Zeus.ZeusQueue;
using System.Diagnostics;

namespace ErrorLog
{
	public class clsCreateLogs
	{
		/// <summary>
		/// This stays false unless a MessageLog element carries an IsAllowed attribute of exactly
		/// "1"; while it is false, WriteLog drops messages.
		/// </summary>
		private static bool IsLogginAllowed { get; set; }
		private static ZeusQueue objZeusRequestMsgQueue;
		private static string strTodayDateLogsFolder;

		static clsCreateLogs()
        {
			strTodayDateLogsFolder = string.Empty;
			// Every object enqueued by WriteLog reaches ZeusRequestMsgQueueHandler through the
			// delegate subscribed next.
			objZeusRequestMsgQueue = ZeusQueue.CreateQueue(
					 "ErrorLog",
					 true,
					 ZEBUS_QUEUE_TYPE.ZEBUS_QUEUE_SINGLE_THREADED
					 );
			objZeusRequestMsgQueue.DataDequeueHandlerDelegateFunction += new ZeusQueue.DataDequeueHandlerDelegate(ZeusRequestMsgQueueHandler);
			XElement xmlDoc;
			// In ZEUS.SHELL the folder stays empty and logging stays off until SetFolderName is
			// called.
			if(Process.GetCurrentProcess().ProcessName.ToUpper() != "ZEUS.SHELL")
            {
				strTodayDateLogsFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				if (!Directory.Exists(strTodayDateLogsFolder))
				{
					strTodayDateLogsFolder = System.Environment.GetEnvironmentVariable("HOMEPATH") + @"\My Documents";
				}

				string[] strFolders = System.Environment.CurrentDirectory.Replace("\\", "|").Split('|');
				// The second-to-last segment of the working directory names the project; for
				// example, ...\Proj\bin gives Proj.
				string ProjectFolder = strFolders[strFolders.Length - 2];
				try
				{
					xmlDoc = XElement.Load(strTodayDateLogsFolder + "\\" + ProjectFolder + "\\XML\\ProjectSettings.xml");
				}
				catch (System.Exception)
				{
					// A missing or unreadable settings file leaves an empty element, which turns
					// logging off.
					xmlDoc = new XElement("ProjectSettings");
				}
				strTodayDateLogsFolder = strTodayDateLogsFolder + "\\" + ProjectFolder + "\\" + System.DateTime.Now.ToString("ddMMMyyyy") + "Logs";
				if (xmlDoc.Element("MessageLog") != null && xmlDoc.Element("MessageLog").Attribute("IsAllowed").Value == "1")
					IsLogginAllowed = true;
				else
					IsLogginAllowed = false;
			}
		}

		public static void SetFolderName()
		{
			strTodayDateLogsFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			if (!Directory.Exists(strTodayDateLogsFolder))
			{
				strTodayDateLogsFolder = System.Environment.GetEnvironmentVariable("HOMEPATH") + @"\My Documents";
			}
			string[] strFolders = System.Environment.CurrentDirectory.Replace("\\", "|").Split('|');
			string ProjectFolder = strFolders[strFolders.Length - 2];
			XElement xmlDoc;
			try
			{
				xmlDoc = XElement.Load(strTodayDateLogsFolder + "\\" + ProjectFolder + "\\XML\\ProjectSettings.xml");
			}
			catch (System.Exception)
			{
				xmlDoc = new XElement("ProjectSettings");
			}
			strTodayDateLogsFolder = strTodayDateLogsFolder + "\\" + ProjectFolder + "\\" + System.DateTime.Now.ToString("ddMMMyyyy") + "Logs";
			if (xmlDoc.Element("MessageLog") != null && xmlDoc.Element("MessageLog").Attribute("IsAllowed").Value == "1")
				IsLogginAllowed = true;
			else
				IsLogginAllowed = false;
		}

		public static void ZeusRequestMsgQueueHandler(object objParams)
		{
			try
			{					
				if (!Directory.Exists(strTodayDateLogsFolder))
				{
					Directory.CreateDirectory(strTodayDateLogsFolder);
				}
				object[] objMsg = (object[])objParams;
				// objMsg holds the file name and then the message, as WriteLog packs them; a null
				// message writes nothing, though the folder is still created.
				string strLogFilePath = strTodayDateLogsFolder + "//" + objMsg[0].ToString();
				if (objMsg[1] != null)
                {
					System.IO.File.AppendAllText(strLogFilePath, "\n" + DateTime.Now.ToString() + objMsg[1].ToString());
				}
			}
			catch (System.Exception e)
			{
				// Failures are recorded in an extensionless ErrorLog_ file named after the
				// process, in the same folder.
				System.IO.File.AppendAllText(strTodayDateLogsFolder + "\\ErrorLog_" + Process.GetCurrentProcess().ProcessName, "Exception is  :: " + e.GetBaseException().ToString());				
			}
		}

		public static void WriteLog(string strFileName, string strMessage)
		{
			if (IsLogginAllowed)
			{
				object objMsg = new object[2] { strFileName, strMessage };
				objZeusRequestMsgQueue.Enqueue(objMsg);
			}
		} 

		public static void DeleteLog(string strFileName)
        {
			// This deletes immediately, bypassing the queue, so a message still queued for this
			// file can re-create it afterwards.
			string strPath = strTodayDateLogsFolder + "//" + strFileName;
			if(System.IO.File.Exists(strPath))
            {
				System.IO.File.Delete(strPath);
            }
		}

		public static void CloseFiles()
		{
			objZeusRequestMsgQueue.WaitUntilHandled();
		}
	}
}
