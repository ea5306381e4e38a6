using System.Windows;

namespace PRITEVEL
{
    /// <summary>
    /// Values shared by the battery models of one results screen.
    /// </summary>
    static class GlobalDataClass
    {
        /// <summary>
        /// Whether the first battery's charge row is shown; BatteryHandlers.SetChargeVisibility sets it.
        /// </summary>
        public static Visibility ChargeVisibility { get; set; } = Visibility.Collapsed;
    }
}
