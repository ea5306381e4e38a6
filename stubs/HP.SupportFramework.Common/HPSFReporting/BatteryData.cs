// Stand-in for the host framework's battery report records (HP.SupportFramework.HPSFReporting).
namespace HP.SupportFramework.HPSFReporting
{
    /// <summary>
    /// One battery's check result as the host reports it.
    /// </summary>
    public class BatteryData
    {
        public string BatteryACPower { get; set; }
        public string BatteryManufactureName { get; set; }
        public string BatterySupportedCount { get; set; }
        public string CellVoltage1 { get; set; }
        public string CellVoltage2 { get; set; }
        public string CellVoltage3 { get; set; }
        public string CellVoltage4 { get; set; }
        public string CTNumber { get; set; }
        public string Current { get; set; }
        public string CycleCount { get; set; }
        public string DesignCapacity { get; set; }
        public string DesignVoltage { get; set; }
        public string FullChargeCapicity { get; set; }
        public string Instance { get; set; }
        public string InWarranty { get; set; }
        public string ManufactureDate { get; set; }
        public string MaxError { get; set; }
        public string RemainingCapacity { get; set; }
        public string SatId { get; set; }
        public string SerialNumber { get; set; }
        public string Status { get; set; }
        public string StorageCapacity { get; set; }
        public string SubTable { get; set; }
        public string Temperature { get; set; }
        public string TerminalVoltage { get; set; }
        public string TestResult { get; set; }
    }

    /// <summary>
    /// The same record for the host's internal battery log.
    /// </summary>
    public class internalBatteryData : BatteryData
    {
    }
}
