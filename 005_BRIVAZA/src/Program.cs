/*
 * Runs a command-line warranty check. It prepares a per-user warranty folder under local
 * application data and removes stale data files, then reads a mode flag from the arguments. The
 * modes reset stored values, initialize after setup, process a test file of serial/product pairs,
 * or override the serial and product numbers. Serial, product and user values live in static
 * members of Utilities, and warranty results in members of WSD, which prepareLogVars fills just
 * before writeLog appends one War record to warLog.xml. The normal order is WSD.run, then
 * prepareLogVars, then writeLog; the reset and batch modes skip the final run and log, and the
 * initialize mode skips the run but still logs.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Diagnostics;
using Microsoft.Win32;
using System.Text;
using System.Globalization;
using System.Xml;


namespace BRIVAZA
{
	static class Program
	{
        static string appdata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Built once from the current user's local application data folder; it ends with a
        /// backslash so file names below are appended directly.
        /// </summary>
        static string path = appdata + "\\MellaDor\\HP Support Framework\\Warranty\\";

		[STAThread]
		static void Main(string[] args)
		{
			//Initialize Debug
			DebugLog.Initialize(@"Software\" + Utilities.set64BitPath() + @"MellaDor\HPSATest\BRIVAZA",
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + Application.CompanyName + "\\HP Support Framework\\Debug", Application.ProductName, false);

			if (DebugLog.isDebug)
				DebugLog.debugMessage("============Begin " + Application.ProductName + " v" + Application.ProductVersion + "============", DebugLog.IndentType.None);
            
			//Create Warranty Folder
			try
			{
				// Folder creation and stale-file deletion share one try block, so a failure here
				// is only logged; writeLog then skips writing if the folder still does not exist.
				if (!Directory.Exists(path))
				{
                    Directory.CreateDirectory(path);
				}
				// Removes files left by an earlier run; warLog.xml inside the warranty folder is
				// not deleted here, so writeLog keeps appending to it across runs, while the
				// warLog.xml one level up is removed.
				if (File.Exists(path + "HP_WSD.dat"))
				{
					File.Delete(path + "HP_WSD.dat");
				}

				if (File.Exists(path + "HPCASL.dat"))
				{
					File.Delete(path + "HPCASL.dat");
				}
                if (File.Exists(path + "WSLog.xml"))
                {
                    File.Delete(path + "WSLog.xml");
                }
                if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\MellaDor\\HP Support Framework\\warLog.xml"))
                {
                    File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\MellaDor\\HP Support Framework\\warLog.xml");
                }
			}
			catch (Exception ex)
			{
				if (DebugLog.isDebug)
					DebugLog.debugMessage("Exception creating Warranty folder: " + ex.Message, DebugLog.IndentType.None);
			}

			// nowriteLog suppresses the WSD.run call after parsing and checkReset suppresses the
			// final prepareLogVars/writeLog pair; /r and /f set both, /i sets only nowriteLog.
			bool nowriteLog = false;
            bool checkReset = false;
            WSD WSD = null;
            #region Parse Parameters
			//Check if parameters exist
			if (args.Length > 0)
			{
				if (DebugLog.isDebug) DebugLog.debugMessage("Argument = " + args[0], DebugLog.IndentType.None);
                // The user option is read from the third and fourth arguments, and only the value
                // hpwc is stored, lower-cased; for example "/s SN:PN /u HPWC" sets Utilities.user
                // to "hpwc".
                if (args.Length > 2)
                {
                    if (args[2].ToLower() == "/u" || args[2].ToLower() == "-u")
                    {
                        if (args.Length > 3 && args[3].ToLower() == "hpwc")
                            Utilities.user = args[3].ToLower();
                    }
                }
				// Flags match case-insensitively with either a slash or a dash prefix; only
				// args[0] selects the mode, and an unknown flag falls through to a normal run.
				if (args[0].ToLower() == "/r" || args[0].ToLower() == "-r")
				{
					//reset warranty values
                    WSD = new WSD();
                    WSD.reset();
					nowriteLog = true;
                    checkReset = true;
				}
				else if (args[0].ToLower() == "/i" || args[0].ToLower() == "-i")
				{
                    // The service is started only once setup has completed; otherwise the process
                    // exits with code 0 before any warranty values are touched.
                    if (!IsPreinstall())
                        CheckService();
                    else
                    {
                        if (DebugLog.isDebug) DebugLog.debugMessage("Machine still in setup(oobe)...exiting.", DebugLog.IndentType.None);
                        Environment.Exit(0);
                    }

                    WSD = new WSD();
					WSD.initialize();
					WSD.resetBODs();
					WSD.setRegWSD(Utilities.getRegBoD());
					WSD.lastCheck = "4";
					WSD.bornOnDate = Utilities.getRegBoD();
					WSD.warrantyStartDate = Utilities.getRegWSD();
					// The run is skipped here but checkReset stays false, so the registry-based
					// dates set above are still logged after parsing.
					nowriteLog = true;
				}
				else if (args[0].ToLower() == "/f" || args[0].ToLower() == "-f")
				{
					//read test sn/pn' from text file
					string filename = args[1];
					ArrayList snpnList = readTestSNs(filename);

					//run through each sn/pn'. run wsd logic. write log
					for (int i = 0; i < snpnList.Count; i++)
					{
						string line = (string)snpnList[i];
						// Each test line is split on single spaces: the first token is the serial,
						// the second the product number, extra tokens are ignored; "ABC123 X1Y2"
						// runs once, while a line with one token is skipped.
						string[] currSnPn = line.Split(' ');
						if (currSnPn != null && currSnPn.Length >= 2)
						{
							string sn = currSnPn[0];
							string pn = currSnPn[1];
							//Run
							setVars(pn, sn);
                            WSD = new WSD();
                            WSD.run();
							prepareLogVars();
							writeLog(Utilities.serialNumber, Utilities.pNumber, WSD.warrantyStatus, WSD.lastCheck, WSD.warrantyStartDate, WSD.warrantyEndDate, WSD.bornOnDate);
						}
					}
					nowriteLog = true;
                    checkReset = true;
				}
				else if (args[0].ToLower() == "/s" || args[0].ToLower() == "-s")
				{
					//set variables
					string spArg = args[1];
					// The value is "serial:product"; without a colon the product number stays null
					// and the check after parsing ends the process.
					string[] spArr = spArg.Split(':');
					string sn = spArr[0];
					string pn = spArr.Length > 1 ? spArr[1] : null;
					setVars(pn, sn);
				} 
                else if (args[0].ToLower() == "/u" || args[0].ToLower() == "-u")
                {
                    if (args.Length > 1 && args[1].ToLower() == "hpwc")
                        Utilities.user = args[1].ToLower();
                }
			}
            #endregion

            // The /s and /u modes, and a run with no arguments, reach here with WSD still null, so
            // a default instance is made for the normal run.
            if (WSD == null)
                WSD = new WSD();

            // Exits with code 0 if either number is null or a single space; this check also runs
            // after /r and /f, since it follows all parsing.
            if (Utilities.pNumber == null || Utilities.serialNumber == null || Utilities.pNumber == " " || Utilities.serialNumber == " ")
            {
                if (DebugLog.isDebug) DebugLog.debugMessage("Serial number or Product number do not exist in Bios...exiting", DebugLog.IndentType.None);
                Environment.Exit(0);
            }
            
			//Run WSD if no test options
			if (!nowriteLog)
				WSD.run();
            
			//Write log if not test options
			if (!checkReset)
			{
				prepareLogVars();
                writeLog(Utilities.serialNumber, Utilities.pNumber, WSD.warrantyStatus, WSD.lastCheck, WSD.warrantyStartDate, WSD.warrantyEndDate, WSD.bornOnDate);
			}

			//Debug Log
			if (DebugLog.isDebug)
				DebugLog.debugMessage("============End session============\r\n", DebugLog.IndentType.None);

		}

		/// <SUMMARY>
		/// Check if the machine is still in setup_OOBE
		/// </SUMMARY>
		static bool IsPreinstall()
		{
			//Check if the machine has never been sysprepped.
			try
			{
                // Returns false only when ImageState reads IMAGE_STATE_COMPLETE; a missing key,
                // any other value, or any exception (such as a non-string value failing the cast)
                // leaves the method returning true.
                if (Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Setup\\State") != null)
                {
                    //Check if the machine has never been sysprepped
                    string imageState = (string)Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Setup\\State").GetValue("ImageState", "");
                    if (!String.IsNullOrEmpty(imageState))
                    {
                        //if user has already initialized machine, return false.
                        if (imageState == "IMAGE_STATE_COMPLETE")
                            return false;
                    }
                }
			}
			catch { }

			return true;
		}
        
        //calculate the absolute value of the difference between Win8 BoD and Today 
        static int absWin8Today()
        {
            //if Win8 BoD is not set, use dec 15, 2012
            string win8BoD = Utilities.getWin8BoD();
            if (win8BoD == "00000000")
                win8BoD = "20121215";			
            //Convert dates
            DateTime win8DT = Utilities.convertToDate(win8BoD);
            DateTime today = DateTime.Now;
            //Take diff between dates
            TimeSpan ts = today - win8DT;
            //Get days from Diff
            int diffDays = Math.Abs(ts.Days);
            return diffDays;
        }
        //Check if the service is started
        static void CheckService()
        {
            //Start service if not started
            try
            {
                // The outer catch only logs, so an IsServiceStarted failure lets the run continue;
                // a failure launching the helper ends the process instead.
                if (!Utilities.IsServiceStarted())
                {
                    try
                    {
                        StartService();
                    }
                    catch
                    {
                        if (DebugLog.isDebug) DebugLog.debugMessage("Error starting service...exiting.", DebugLog.IndentType.None);
                        Environment.Exit(0);
                    }
                    //wait until service has been started
                    int timesWaited = 0;
                    // Each pass adds two seconds, giving sleeps of 2, 4, ... 30 seconds before the
                    // counter reaches 32 and breaks, at most 240 seconds in all; if the service is
                    // still not started, execution continues.
                    while (!Utilities.IsServiceStarted())
                    {
                        timesWaited += 2;
                        if (timesWaited > 30)
                            break;
                        System.Threading.Thread.Sleep(timesWaited * 1000);
                    }
                }
            }
            catch
            {
                if (DebugLog.isDebug) DebugLog.debugMessage("Exception in CheckService(): Service may not be running.", DebugLog.IndentType.None);

            }
        }

        //force the service to start
        static void StartService()
        {
            try
            {
                // Launches the tasks executable from the main application path with /Run in a
                // hidden window and blocks until it exits; any launch error ends this program with
                // code 0.
                Process myProcess = new Process();
                ProcessStartInfo myProcessStartInfo = new ProcessStartInfo();
                myProcessStartInfo.FileName = Utilities.getMainAppPath() + "HPSF_Tasks.exe";
                myProcessStartInfo.Arguments = "/Run";
                myProcessStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                myProcess.StartInfo = myProcessStartInfo;
                myProcess.Start();
                myProcess.WaitForExit();
            }
            catch
            {
                if (DebugLog.isDebug) DebugLog.debugMessage("Error starting service...exiting.", DebugLog.IndentType.None);
                Environment.Exit(0);
            }
        }

        //set serial and product numbers
        public static void setVars(string productNum, string serialNum)
        {
            // Overwrites the static serial and product values in Utilities, so in the /f loop each
            // entry replaces the previous one, and creates a registry key named after the serial.
            Utilities.isExternalSN = true;
            Utilities.serialRegKey = "\\" + serialNum;
            Utilities.serialNumber = serialNum;
            Utilities.pNumber = productNum;
            Utilities.createRegKeySN(serialNum);
        }

        //read testfile serial and product numbers
        public static ArrayList readTestSNs(string filename)
        {
            // Lines are kept untrimmed, and only empty or whitespace-only ones are dropped; a
            // missing file exits the process rather than returning.
            ArrayList snpnArr = new ArrayList();
            if (File.Exists(filename))
            {
                TextReader tr = new StreamReader(filename);
                string line = "";
                while ((line = tr.ReadLine()) != null)
                {
                    if (!String.IsNullOrEmpty(line.Trim()))
                        snpnArr.Add(line);
                }
                tr.Close();
            }
            else
            {
                if (DebugLog.isDebug) DebugLog.debugMessage("Test File does not exist, exiting", DebugLog.IndentType.None);
                Environment.Exit(0);
            }
            return snpnArr;
        }

        /// <summary>
        /// Fills the warranty fields of WSD that Main then passes to writeLog, and records WED, WSD
        /// and CED through writeHPSF_Registry; Main calls it after WSD.run and before writeLog.
        /// </summary>
        public static void prepareLogVars()
        {
            //Warranty End Date
            string expiration = Utilities.getExpiration();
            // Cleared first so that, when no expiration is found, an end date from a previous /f
            // entry is not logged again.
            WSD.warrantyEndDate = null;
            // Status uses the same expiration: more than zero days past gives "0", zero or fewer
            // gives "1", so the expiry day itself counts as in warranty, and no expiration gives
            // "2".
            if (expiration != null)
            {
                // Hyphens are stripped, so a value shaped "YYYY-MM-DD" is stored as "YYYYMMDD".
                Utilities.writeHPSF_Registry("WED", expiration.Replace("-", ""));
                WSD.warrantyEndDate = expiration.Replace("-", "");
            }

            //Warranty Status
            if (expiration == null)
                WSD.warrantyStatus = "2"; //Unknown
            else if (Utilities.getDaysPastExpiration(expiration) > 0)
                WSD.warrantyStatus = "0"; //Expired
            else
                WSD.warrantyStatus = "1"; //In-warranty

            //Warranty Start Date
            string wsd = Utilities.entitlementDate();
            string ced = Utilities.entitlementCED();
            // The start date is recorded only when non-empty and valid; otherwise
            // WSD.warrantyStartDate keeps the value it already held.
            if (!String.IsNullOrEmpty(wsd) && Utilities.isValidDate(wsd))
            {
                Utilities.writeHPSF_Registry("WSD", wsd);
                WSD.warrantyStartDate = wsd;
            }
            // Written whatever entitlementCED returned, with no validity check.
            Utilities.writeHPSF_Registry("CED", ced);
        }

        /// Write warranty files
        public static void writeLog(string serialnumber, string productnumber, string warrantystatus, string lastcheck, string warrantystartdate, string warrantyenddate, string bornondate)
		{
            // Nothing is written if the warranty folder is missing, for example when its creation
            // failed at startup.
            if (Directory.Exists(path))
			{
                //Write warLog.xml
                string appdata2 = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string fileName = appdata2 + "\\MellaDor\\HP Support Framework\\Warranty\\warLog.xml";

                XmlDocument doc = new XmlDocument();
                // A null resolver keeps Load from fetching external DTDs or entities.
                doc.XmlResolver = null;
                // A new file gets only an XML declaration and a Warranty element, which Close
                // ends, so it loads with an empty root.
                if (!File.Exists(fileName))
                {
                    XmlTextWriter writer = new XmlTextWriter(fileName, System.Text.Encoding.UTF8);
                    writer.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                    writer.WriteStartElement("Warranty");
                    writer.Close();
                }

                //Load the XmlDocument with the XML.
                doc.Load(fileName);

                //Append Nodes
                XmlNode root = doc.DocumentElement;

                // Each call appends one War element stamped with the current date, holding seven
                // attribute children as name/value pairs in a fixed order.
                XmlNode DOCnode = doc.CreateElement("War");

                XmlAttribute attr = doc.CreateAttribute("date");
                attr.Value = Utilities.getCurrentDate();
                DOCnode.Attributes.Append(attr);

                XmlNode attnode1 = doc.CreateElement("attribute");
                XmlAttribute attr1 = doc.CreateAttribute("name");
                XmlAttribute attr2 = doc.CreateAttribute("value");
                attr1.Value = "SerialNumber";
                attr2.Value = serialnumber;
                attnode1.Attributes.Append(attr1);
                attnode1.Attributes.Append(attr2);
                DOCnode.AppendChild(attnode1);

                XmlNode attnode2 = doc.CreateElement("attribute");
                XmlAttribute attr3 = doc.CreateAttribute("name");
                XmlAttribute attr4 = doc.CreateAttribute("value");
                attr3.Value = "ProductNumber";
                attr4.Value = productnumber;
                attnode2.Attributes.Append(attr3);
                attnode2.Attributes.Append(attr4);
                DOCnode.AppendChild(attnode2);


                XmlNode attnode3 = doc.CreateElement("attribute");
                XmlAttribute attr5 = doc.CreateAttribute("name");
                XmlAttribute attr6 = doc.CreateAttribute("value");
                attr5.Value = "LastCheck";
                attr6.Value = lastcheck;
                attnode3.Attributes.Append(attr5);
                attnode3.Attributes.Append(attr6);
                DOCnode.AppendChild(attnode3);

                XmlNode attnode4 = doc.CreateElement("attribute");
                XmlAttribute attr7 = doc.CreateAttribute("name");
                XmlAttribute attr8 = doc.CreateAttribute("value");
                attr7.Value = "WarrantyStatus";
                attr8.Value = warrantystatus;
                attnode4.Attributes.Append(attr7);
                attnode4.Attributes.Append(attr8);
                DOCnode.AppendChild(attnode4);

                XmlNode attnode5 = doc.CreateElement("attribute");
                XmlAttribute attr9 = doc.CreateAttribute("name");
                XmlAttribute attr10 = doc.CreateAttribute("value");
                attr9.Value = "WarrantyStartDate";
                attr10.Value = warrantystartdate;
                attnode5.Attributes.Append(attr9);
                attnode5.Attributes.Append(attr10);
                DOCnode.AppendChild(attnode5);

                XmlNode attnode6 = doc.CreateElement("attribute");
                XmlAttribute attr11 = doc.CreateAttribute("name");
                XmlAttribute attr12 = doc.CreateAttribute("value");
                attr11.Value = "WarrantyEndDate";
                attr12.Value = warrantyenddate;
                attnode6.Attributes.Append(attr11);
                attnode6.Attributes.Append(attr12);
                DOCnode.AppendChild(attnode6);

                XmlNode attnode7 = doc.CreateElement("attribute");
                XmlAttribute attr13 = doc.CreateAttribute("name");
                XmlAttribute attr14 = doc.CreateAttribute("value");
                attr13.Value = "BornOnDate";
                // An empty or null born-on date is logged as a fixed default string rather than
                // left blank.
                if (bornondate == "" || bornondate == null)
                    bornondate = "20000101";
                attr14.Value = bornondate;
                attnode7.Attributes.Append(attr13);
                attnode7.Attributes.Append(attr14);
                DOCnode.AppendChild(attnode7);

                root.AppendChild(DOCnode);
                // Save rewrites the whole loaded document, so earlier War records are kept.
                doc.Save(fileName);
                System.DateTime startTime = Convert.ToDateTime(DateTime.Now, new CultureInfo("en-US", true));
                // Busy-waits without sleeping until the saved file is visible, giving up once the
                // seconds part of the elapsed time exceeds 5.
                while (!File.Exists(fileName))
                {
                    //wait for file to get written
                    if ((Convert.ToDateTime(System.DateTime.Now, new CultureInfo("en-US", true)).Subtract(startTime)).Seconds > 5)
                        return;
                }

			}//end writing files

		}



	}//End class
}//End namespace
