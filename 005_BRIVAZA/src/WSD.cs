/*
 * Works out a machine's warranty start date (WSD) and born-on date (BoD). It reconciles three BoD
 * sources and can also query an entitlement service, then publishes the results in the public
 * static fields. The three sources are a firmware value from Utilities.getCASLdate, a registry
 * value and a value from Utilities.getWin8BoD. run is the main path: under a named mutex it reads
 * the BoDs, repairs an invalid firmware BoD, decides from opt-in and last-check registry values
 * whether to query the service, syncs the registry WSD with the service date, pulls disagreeing
 * BoDs to the earliest one and fills warrantyStartDate and bornOnDate. All working state is
 * static, so values loaded by initialize or run stay visible to later calls such as reset.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Security.Cryptography;
using System.Threading;
using Microsoft.Win32;
using HP.SupportFramework.Shared;

namespace BRIVAZA
{
    class WSD
    {
        private static string appdata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Entitlement responses from the service are written into this folder under the local
        /// application data directory.
        /// </summary>
        private static string path = appdata + @"\MellaDor\HP Support Framework\Warranty\";
        
        /// <summary>
        /// Dates are kept as yyyyMMdd strings; for the BoD values "00000000" stands for a missing
        /// date, which getMinBoD treats as the loser whenever the other date is present.
        /// </summary>
        private static string biosBoD, regBoD, win8BoD, regWSD, esWSD, esCED;
        /// <summary>
        /// updateBiosBoD gates firmware writes in setBiosBoD; nothing here sets it back to false,
        /// so once set it stays set for the rest of the process.
        /// </summary>
        private static Boolean updateBiosBoD = false, regInitialized = false;
        /// <summary>
        /// Results read by callers after run or reset; lastCheck carries a code set by
        /// callEntitlementService or by run.
        /// </summary>
        public static string warrantyStartDate, warrantyEndDate, bornOnDate, warrantyStatus, lastCheck;

        private static Mutex mut = new Mutex(false, "MutexWSD");
            
        public WSD()
        {
            // With an external serial number the local machine's data is not used, so system
            // information is only gathered for the local case.
            if(!Utilities.isExternalSN)
            {
                Utilities.getSysInformation(); //get qw name and platform ids
            }
        }

        public void run()
        {
            try
            {
                // The named mutex is shared by every process on the machine, so only one process
                // at a time can work through the BoD and WSD registry and firmware writes.
                // When an exception is thrown, the catch below releases it.
                mut.WaitOne();
                if(DebugLog.isDebug) DebugLog.debugMessage("Process: " + Process.GetCurrentProcess().Id.ToString() + " has entered the mutex.", DebugLog.IndentType.None);
                
                //step 1: get BoDs (biosBoD, regBoD, win8BoD)              
                if (!Utilities.isExternalSN)
                {
                    // initialize sets regInitialized, so calling it before run avoids a second
                    // registry setup here.
                    if (!regInitialized) Utilities.InitializeRegistry();
                    getAllBoDs(); //gets biosBoD, regBoD, and win8BoD
                }
                // The registry WSD is read even for an external serial number, because step 6
                // publishes it in both cases.
                regWSD = Utilities.getRegWSD();
                //step 2: check if biosBoD is valid
                if (!Utilities.isExternalSN)
                {
                    // An unreadable firmware BoD shows up here as "00000000", because getAllBoDs
                    // stores that when getCASLdate returns null.
                    if (!isBiosBoDValid())
                    {
                        if (DebugLog.isDebug) DebugLog.debugMessage("Bios BOD is invalid: should initialize BODs.", DebugLog.IndentType.None);
                        initializeBoD(); //set all BoDs equal to the lowest valid.
                    }
                    else
                        if (DebugLog.isDebug) DebugLog.debugMessage("Bios BOD is valid.", DebugLog.IndentType.None);
                }
                //step 3: check optin key and last check - do we run ES?
                bool ESoptin = canSendInfo();
                bool ESaccessed = esAlreadyAccessed();
                // esResult starts true so that, when the service was already reached on an earlier
                // run, step 4 still syncs the registry with the cached service dates.
                bool esResult = true;
                bool esFlag = false; //flag to indicate whether or not ES was called
                if (DebugLog.isDebug) DebugLog.debugMessage("optin = " + ESoptin.ToString(), DebugLog.IndentType.None);
                if (DebugLog.isDebug) DebugLog.debugMessage("ES has already been accessed: " + ESaccessed, DebugLog.IndentType.None);
                if (ESoptin)
                {
                    if (!ESaccessed)
                    {
                      // callEntitlementService also sets esWSD, esCED and lastCheck, which steps 4
                      // and 6 depend on.
                      esResult = callEntitlementService();
                        if (DebugLog.isDebug) DebugLog.debugMessage("esResult = " + esResult, DebugLog.IndentType.None);
                        if (esResult)
                        {
                            Utilities.writeHPSF_Registry("HPEWS_Status", "1");
                            Utilities.writeHPSF_Registry("WSD_Source", "3");
                        }
                        else
                        {
                            Utilities.writeHPSF_Registry("HPEWS_Status", "0");
                            Utilities.writeHPSF_Registry("WSD_Source", "0");
                        }
                        // The check date is recorded whether the query succeeded or failed, so a
                        // failed attempt still counts as a check.
                        Utilities.writeHPSF_Registry("User_Check_Date", Utilities.getCurrentDate());
                        esFlag = true;
                    }
                    else
                    {
                        // The service already answered before, so its dates come from the stored
                        // entitlement data instead of a new query.
                        esWSD = Utilities.entitlementDate();
                        esCED = Utilities.entitlementCED();
                    }
                }
                //step 4: check flags - should we sync regWSD and esWSD?
                if (esResult)
                {
                    if (ESoptin)
                    {
                        setRegCED(esCED);
                        // esRegCompare rereads regWSD from the registry, so the comparison uses
                        // the stored value rather than the one loaded in step 1.
                        if (!esRegCompare())
                        {
                            if (DebugLog.isDebug) DebugLog.debugMessage("resetting regWSD based on ES...", DebugLog.IndentType.None);
                            setRegWSD(esWSD);
                            Utilities.writeHPSF_Registry("WSD_Source", "3");
                        }
                    }
                }
                //step 5: compare BoDs: compareBoDs = biosBoD == regBoD && regBoD <= win8BoD
                if (!Utilities.isExternalSN)
                {
                    // Example: biosBoD "20150310", regBoD "20150310", win8BoD "20140701" fails the
                    // check because regBoD is later, and resetBODs moves all of them to
                    // "20140701".
                    if (!compareBoDs())
                    {
                        resetBODs();
                    }
                }
                
                
                //last check code
                if (!esFlag)
                {
                    // "4" marks a run with no service call; callEntitlementService sets "0" to "3"
                    // on the other paths, and this line keeps those values.
                    lastCheck = "4";
                }
                
                //step 6: output WSD and BoD
                if (!Utilities.isExternalSN)
                {
                    // Empty, null, all-zero or single-space values all count as no WSD, and the
                    // BoD is then used as the start date.
                    if (regWSD == "" || regWSD == null || regWSD == "00000000" || regWSD == " ")
                    {
                        setRegWSD(regBoD);//if no wsd found, set wsd to the BOD
                        regWSD = regBoD;
                    }
                }
                warrantyStartDate = regWSD;
                
                if (!Utilities.isExternalSN)
                {
                    bornOnDate = regBoD;
                }
                
                if (DebugLog.isDebug) DebugLog.debugMessage("Process: " + Process.GetCurrentProcess().Id.ToString() + " is releasing the mutex.", DebugLog.IndentType.None);
                mut.ReleaseMutex();
            }
            catch (Exception e)
            {
                if (DebugLog.isDebug) DebugLog.debugMessage("Run: " + e.Message + "\r\n" + e.StackTrace, DebugLog.IndentType.None);
                mut.ReleaseMutex();
            }
        }

        public void reset()
        {
            try
            {
                if (DebugLog.isDebug) DebugLog.debugMessage("Entered reset method", DebugLog.IndentType.None);
                // The marker only counts when its checksum equals the fixed value in
                // resetFileExists; a file with any other content is ignored.
                if (resetFileExists())
                {
                    if (DebugLog.isDebug) DebugLog.debugMessage("Reset file exists", DebugLog.IndentType.None);
                    updateBiosBoD = true; //so that setBiosBoD will write the new value.
                    // updateBiosBoD is forced on because setBiosBoD writes nothing to firmware
                    // while it is false.
                    setBiosBoD("20000101");
                    Utilities.deleteWarrantyFolder();
                }
                else if (DebugLog.isDebug)
                    DebugLog.debugMessage("Reset file does not exist", DebugLog.IndentType.None);
                
                // reset reads nothing itself: it publishes whatever regWSD and biosBoD hold from
                // an earlier run or initialize, which is null if neither has run in this process.
                warrantyStartDate = regWSD;
                bornOnDate = biosBoD;
                lastCheck = "4";
            }
            catch (Exception e)
            {
                if (DebugLog.isDebug) DebugLog.debugMessage("Reset: " + e.Message, DebugLog.IndentType.None);
            }  
        }

        public void initialize()
        {
            try
            {
                // Unlike run, this always sets up the registry, then records that so run can skip
                // it.
                Utilities.InitializeRegistry();
                regInitialized = true;
                getAllBoDs();
                if (!isBiosBoDValid())
                {
                    initializeBoD();              
                }
            }
            catch (Exception e)
            {
                if (DebugLog.isDebug) DebugLog.debugMessage("Initialize: " + e.Message, DebugLog.IndentType.None);
            }
        }

        public void resetBODs()
        {
            try
            {
                if (DebugLog.isDebug) DebugLog.debugMessage("resetting BoDs...", DebugLog.IndentType.None);
                // Example: biosBoD "20160101", regBoD "00000000", win8BoD "20150505" gives
                // "20160101" after the first call and "20150505" after the second.
                string lowBoD = getMinBoD(biosBoD, regBoD);
                lowBoD = getMinBoD(lowBoD, win8BoD);
                // The firmware is rewritten only when the earliest date differs from it, unless
                // updateBiosBoD was already true from an earlier step.
                if (lowBoD != biosBoD)
                {
                    updateBiosBoD = true;
                }
                setRegBoD(lowBoD);
                setBiosBoD(lowBoD);
            }
            catch (Exception e)
            {
                if (DebugLog.isDebug) DebugLog.debugMessage("ResetBODs: " + e.Message, DebugLog.IndentType.None);
            }
        }

        
        //begin methods that assist in running the panel
        private Boolean resetFileExists()
        {
            // Compares the checksum Utilities computes for the marker file with a fixed expected
            // value.
            if (Utilities.GetChecksum("warrantyResetTest.txt") == "9B579C3C1560CF4437BDA329A29BCDCF57167D9D4C3F4DA2CC06B782DB6F163F")
                return true;
            return false;
        }

        private Boolean isBiosBoDValid()
        {
            if (Utilities.isValidDate(biosBoD))
                return true;
            return false;
        }

        private void initializeBoD()
        {
            // Formatting with a fixed culture gives Gregorian yyyyMMdd digits whatever the user's
            // regional settings are.
            string todayDate = DateTime.Now.ToString("yyyyMMdd", CultureInfo.CreateSpecificCulture("en-US"));
            if (DebugLog.isDebug) DebugLog.debugMessage("Today's date: " + todayDate, DebugLog.IndentType.None);
            
            // Including today caps the result, so missing or future dates cannot win; with win8BoD
            // and regBoD both "00000000", today's date is written to the registry and firmware.
            string lowBoD = getMinBoD(todayDate, win8BoD);
            lowBoD = getMinBoD(lowBoD, regBoD);
            
            if (DebugLog.isDebug) DebugLog.debugMessage("bod after getMin: " + lowBoD, DebugLog.IndentType.None);

            // Initializing always writes the firmware, because the current firmware value was
            // found invalid.
            updateBiosBoD = true;
            setRegBoD(lowBoD);
            setBiosBoD(lowBoD);
        }

        //So logic: optin == 1 normal
		//			optin == 1 && optinOnce == 1 normal
		//			optin == 0 && optinOnce == 1 run. switch optinOnce back to 0.
		//			optin == 0 && optinOnce == 0 dont run.
        private Boolean canSendInfo()
        {
            string optinFromReg = Utilities.getOptin();
            // A permanent opt-in of "1" wins and leaves OptinOnce untouched.
            if (optinFromReg == "1")
            {
                return true;
            }
            string optinOnceFromReg = Utilities.getOptinOnce();
            if (optinOnceFromReg == "1")
            {
                try
                {
                    // OptinOnce is consumed here, so a one-time opt-in allows exactly one send; if
                    // the write fails the send is still allowed.
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"software\MellaDor\HPSF\Warranty", true))
                        key.SetValue("OptinOnce", "0");
                }
                catch (Exception e)
                {
                    if (DebugLog.isDebug) DebugLog.debugMessage("Exception in canSendInfo(): " + e.Message , DebugLog.IndentType.None);
                }
                return true;
            }
            return false;
        }

        private Boolean esAlreadyAccessed()
        {
            //if lastCheck = 0, then it already has accessed the ES successfully
            //if lastCheck = *, then it needs to try to access it.
            //lastCheck returns an int!
            if (Utilities.getLastCheck() == 0)
                return true;
            return false;
        }

        private bool callEntitlementService()
        {
            Stopwatch stopWatch = Stopwatch.StartNew();
            // performESQuery returns null when no usable response came back, which the branch
            // below handles.
            string ESXML = Utilities.performESQuery();
            stopWatch.Stop();

            TimeSpan timeTaken = stopWatch.Elapsed;
            if (DebugLog.isDebug) DebugLog.debugMessage("Time taken for ESQuery: " + timeTaken.ToString(), DebugLog.IndentType.None);

            if (ESXML == null)
            {
                if (DebugLog.isDebug) DebugLog.debugMessage("ESXML = null.", DebugLog.IndentType.None);
                //determine if lastcheck reason is 1 or not.
                if((bool)DynamicInvoke.Invoke("HP.SupportFramework.Common", "HP.SupportFramework.Common.AppProperties.SharedCommon", "IsNetworkAvailable", null, null, true))
                {
                    lastCheck = "1";
                }
                else
                {
                    lastCheck = "0";
                }
                return false;
            }
            // The CED is stored even when the start date turns out invalid, and step 4 only writes
            // it to the registry when this method returns true.
            string esWarrantyStartDate = Utilities.extractDate(ESXML);
            esCED = Utilities.extractCED(ESXML);
            if (DebugLog.isDebug) DebugLog.debugMessage("esdate = " + esWarrantyStartDate, DebugLog.IndentType.None);

            if (Utilities.isValidDate(esWarrantyStartDate))
            {
                if (Utilities.isExternalSN)
                {
                    // For an external serial number both valid and invalid responses go to a file
                    // named after that serial, so a later response overwrites the earlier one.
                    Utilities.write(path + Utilities.serialNumber + ".xml", ESXML);
                }
                else
                {
                    Utilities.write(path + "Entitlement.xml", ESXML);//write the data from the call to entitlement
                }
                // WSD_Check is updated only on a valid response, unlike User_Check_Date, which run
                // writes after every attempt.
                Utilities.writeHPSF_Registry("WSD_Check", Utilities.getCurrentDate());
                esWSD = esWarrantyStartDate;
                lastCheck = "3";
                return true;
            }
            else //invalid date
            {
                if (Utilities.isExternalSN)
                {
                    Utilities.write(path + Utilities.serialNumber + ".xml", ESXML);//write error message that we didnt get valid date.
                }
                else
                {
                    Utilities.write(path + "EntitlementErr.xml", ESXML);//friendly error message has invalid date
                }
                lastCheck = "2";
                return false;
            }
        }

        private bool esRegCompare() //is the regwsd the same as the eswsd?
        {
            regWSD = Utilities.getRegWSD();
            if (esWSD == null)
            {
                return false;
            }
            // Plain string equality, so the same date in another format counts as different and
            // triggers a rewrite.
            if (esWSD.Equals(regWSD))
                return true;
            return false;
        }

        private void setRegCED(string date)
        {
            Utilities.writeHPSF_Registry("CED", date);
        }

        /// <summary>
        /// Keeps the registry value and the in-memory regWSD in step, so step 6 sees the new value
        /// without rereading the registry.
        /// </summary>
        public void setRegWSD(string date)
        {
            Utilities.writeHPSF_Registry("WSD", date);
            regWSD = date;
        }

        private void setRegBoD(string date)
        {
            // For an external serial number only the in-memory value changes, so the local
            // machine's registry is left alone.
            if (!Utilities.isExternalSN)
            {
                Utilities.writeHPSF_Registry("Born_On_Date", date);
            }
            regBoD = date;
        }

        private void setBiosBoD(string BoD)
        {
            if (updateBiosBoD)
            {
                // The firmware write happens before biosBoD is updated, so if it throws, biosBoD
                // keeps the old value.
                DateTime std = Utilities.convertToDate(BoD);                
                Utilities.setCASLdate(std);
                biosBoD = BoD;             
            }
        }     

        //start method to get the bod values and stores them in the bod variables
        private void getAllBoDs()
        {
            
            HPSFDate caslDate;
            caslDate = Utilities.getCASLdate();
            // A null firmware date becomes "00000000", which isBiosBoDValid rejects and getMinBoD
            // treats as missing.
            if (caslDate == null)
            {
                biosBoD = "00000000";
            }
                
            else
            {
                biosBoD = caslDate.ToString();
            }
            if (DebugLog.isDebug) DebugLog.debugMessage("biosBoD = " + biosBoD, DebugLog.IndentType.None);

            regBoD = Utilities.getRegBoD();
            if (DebugLog.isDebug) DebugLog.debugMessage("RegBoD = " + regBoD, DebugLog.IndentType.None);



            win8BoD = Utilities.getWin8BoD();
            if (DebugLog.isDebug) DebugLog.debugMessage("Win8BoD = " + win8BoD, DebugLog.IndentType.None);


        }
        
        private Boolean compareBoDs()
        {
            // Both conditions are needed: firmware and registry must match exactly, and the
            // registry date must not be later than win8BoD.
            if (biosBoD == regBoD && regLessThanWin8()) //only need to compare regBoD to winBoD
                return true;
            return false;
        }

        private Boolean regLessThanWin8()
        {
            // Equal dates count as true, because getMinBoD returns the second argument on a tie
            // and that is the same date.
            if (regBoD == getMinBoD(regBoD, win8BoD))
                return true;
            return false;
        }

        //returns the older bod between two if they are different
        private string getMinBoD(string date1, string date2)
        {
            //if 1 is 0's and 2 is not, return 2
            if (date1 == "00000000" && date2 != "00000000") return date2;
            //if 1 is not 0's and 2 is, return 1
            if (date2 == "00000000" && date1 != "00000000") return date1;
            //if valid dates, convert to datetimes
            DateTime dateTime1 = Utilities.convertToDate(date1);
            // Two "00000000" values get past both checks above and are converted like any other
            // date.
            DateTime dateTime2 = Utilities.convertToDate(date2);
            if (DebugLog.isDebug) DebugLog.debugMessage("Date1: " + dateTime1.ToString(), DebugLog.IndentType.None);
            if (DebugLog.isDebug) DebugLog.debugMessage("Date2: " + dateTime2.ToString(), DebugLog.IndentType.None);
            int dateCompare = dateTime1.CompareTo(dateTime2);
            // Example: "20150310" against "20140701" compares as 1, so "20140701" is returned;
            // equal dates compare as 0 and also return the second one, reformatted as yyyyMMdd.
            if (dateCompare == -1) //-1 means 1 is earlier, else return 2
                return dateTime1.ToString("yyyyMMdd", CultureInfo.CreateSpecificCulture("en-US"));
            return dateTime2.ToString("yyyyMMdd", CultureInfo.CreateSpecificCulture("en-US"));
        }
    }
   
}
