/*
 * Holds one battery test result as public fields, each starting at a "not set" marker (-99999 for
 * numbers, an empty string or null for text). Raw values arrive in two positional lists,
 * debugProperties and testVariables. updateProperties and updateTestVariables copy them by fixed
 * index into the typed fields, so each list must be filled before its matching method is called.
 * BatteryHandlers later reads deviceInstance, devicesSupported and testResultCode to pick and
 * classify results.
 */
using System;
using System.Collections;
using System.Windows;

namespace PRITEVEL
{
    internal class BCResults
    {
        public string testDate = "";
        public string deviceName = "";
        /// <summary>
        /// -99999 marks a numeric field that no update has filled yet, so a value of -99999 means
        /// "not read" rather than a real reading.
        /// </summary>
        public int devicesSupported = -99999;
        public int deviceCount = -99999;
        public int deviceInstance = -99999;
        public int testResultCode = -99999;
        public string testDuration = "";
        /// <summary>
        /// Positional raw readings: updateProperties reads indexes 0 to 16, so fewer than 17
        /// entries throws ArgumentOutOfRangeException from the ArrayList indexer.
        /// </summary>
        public ArrayList debugProperties = new ArrayList();
        public string designCapacity = "";
        public string fullChargeCapacity = "";
        public string remainingCapacity = "";
        public string maxError = "";
        public int cycleCount = -99999;
        public string temperature = "";
        public string voltage = "";
        public int current = -99999;
        public string designVoltage = "";
        public int batteryStatus = -99999;
        public string cellVoltage1 = "";
        public string cellVoltage2 = "";
        public string cellVoltage3 = "";
        public string cellVoltage4 = "";
        public string serialNumber = "";
        public string manufacturerName = "";
        public string batteryCTNumber = "";
        /// <summary>
        /// Positional test settings: updateTestVariables reads indexes 0 to 16, so the list needs
        /// at least 17 entries.
        /// </summary>
        public ArrayList testVariables = new ArrayList();
        public int batteryNumber = -99999;
        public int warrantyType = -99999;
        public int calibration = -99999;
        public int systemBatterySupport = -99999;
        public int batteryCount = -99999;
        /// <summary>
        /// Text fields from here down have no initializer and stay null until updateTestVariables
        /// runs.
        /// </summary>
        public string chargeControl;
        public string acPowerOn;
        public string tempCharge;
        public string multBatteryCharge;
        public string chargeTest;
        public double chargeCapacity = -99999;
        public string tempAlarm;
        public string deepdischarge;
        public int DesignCycleCount = -99999;
        public string fullcharge;
        public string fullchargestatus;
        public string ACAdapterOK;
        public string BatteryCharge;

        /// <summary>
        /// The direct (string) casts throw InvalidCastException if an entry is not a string (a null
        /// entry passes as null). Convert.ToInt32 parses string entries, turns null into 0, and
        /// throws FormatException on non-numeric text.
        /// </summary>
        public void updateProperties()
        {
            designCapacity = (string)debugProperties[0];
            fullChargeCapacity = (string)debugProperties[1];
            remainingCapacity = (string)debugProperties[2];
            maxError = (string)debugProperties[3];
            cycleCount = Convert.ToInt32(debugProperties[4]);
            temperature = (string)debugProperties[5];
            voltage = (string)debugProperties[6];
            // Current is parsed before the sign correction below, so a raw "65000" first becomes
            // 65000 and is then corrected.
            current = Convert.ToInt32(debugProperties[7]);

            // Readings above 32767 are taken as a wrapped unsigned 16-bit value and moved into the
            // negative range. For example, 65000 becomes -536 and 65535 becomes -1.
            if (current > 32767)
                current = current - 65536;

            designVoltage = (string)debugProperties[8];
            batteryStatus = Convert.ToInt32(debugProperties[9]);
            cellVoltage1 = (string)debugProperties[10];
            cellVoltage2 = (string)debugProperties[11];
            cellVoltage3 = (string)debugProperties[12];
            cellVoltage4 = (string)debugProperties[13];
            serialNumber = (string)debugProperties[14];
            manufacturerName = (string)debugProperties[15];
            batteryCTNumber = (string)debugProperties[16];

        }

        public void updateTestVariables()
        {
            batteryNumber = Convert.ToInt32(testVariables[0]);
            warrantyType = Convert.ToInt32(testVariables[1]);
            calibration = Convert.ToInt32(testVariables[2]);
            systemBatterySupport = Convert.ToInt32(testVariables[3]);
            batteryCount = Convert.ToInt32(testVariables[4]);
            chargeControl = (String)testVariables[5];
            acPowerOn = (String)testVariables[6];
            tempCharge = (String)testVariables[7];
            chargeTest = (String)testVariables[8];
            chargeCapacity = Convert.ToDouble(testVariables[9]);
            tempAlarm = (String)testVariables[10];
            deepdischarge = (String)testVariables[11];
            fullcharge = (String)testVariables[12];
            fullchargestatus = (String)testVariables[13];
            ACAdapterOK = (String)testVariables[14];
            BatteryCharge = (String)testVariables[15];
            DesignCycleCount = Convert.ToInt32(testVariables[16]);
        }

    }
}
