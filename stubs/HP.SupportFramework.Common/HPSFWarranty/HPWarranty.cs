// Stand-in for the host framework's warranty helper (HP.SupportFramework.HPSFWarranty.HPWarranty).
using System;
using System.Globalization;
using Microsoft.Win32;
using HP.SupportFramework.Common.AppProperties;

namespace HP.SupportFramework.HPSFWarranty
{
    public class HPWarranty
    {
        /// <summary>
        /// The system's warranty start date that BRIVAZA keeps (HKLM ...\MellaDor\HPActiveSupport\HPSF\Warranty
        /// value WSD, yyyyMMdd); 1/1/0001 when there is none.
        /// </summary>
        public DateTime getSystemWSD()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\HPSF\Warranty"))
            {
                DateTime wsd;
                if (key != null && DateTime.TryParseExact(key.GetValue("WSD") as string, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out wsd))
                    return wsd;
                return new DateTime(1, 1, 1);
            }
        }

        /// <summary>
        /// The warranty ID service staff read: the product word in hex and the start date, as 0601-20240301.
        /// </summary>
        public string getWarrantyID(ushort product, ushort year, ushort month, ushort day)
        {
            return String.Format(CultureInfo.InvariantCulture, "{0:X4}-{1:D4}{2:D2}{3:D2}", product, year, month, day);
        }
    }
}
