// Stand-in for the firmware settings library (hpCasl.Command): named firmware settings such as
// "Diags.Warranty". There is no firmware here, so the settings are kept in a text file whose path is
// the environment variable HPCASL_SETTINGS, one "name<TAB>type<TAB>value" line each, so that a Set
// is seen by a Get in a later run. Without that variable there is no firmware store to answer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace hpCasl
{
    public enum ReturnCode
    {
        e_OK = 0,
        e_NotFound = 1,
        e_NoFirmware = 2,
    }

    public static class Command
    {
        public const string SettingsVariable = "HPCASL_SETTINGS";

        public static ReturnCode Get(string name, ref object value)
        {
            string file = Environment.GetEnvironmentVariable(SettingsVariable);
            if (String.IsNullOrEmpty(file))
                return ReturnCode.e_NoFirmware;
            string[] setting;
            if (!read(file).TryGetValue(name, out setting))
                return ReturnCode.e_NotFound;
            value = Convert.ChangeType(setting[1], Type.GetType(setting[0]), CultureInfo.InvariantCulture);
            return ReturnCode.e_OK;
        }

        public static ReturnCode Set(string name, object value)
        {
            string file = Environment.GetEnvironmentVariable(SettingsVariable);
            if (String.IsNullOrEmpty(file))
                return ReturnCode.e_NoFirmware;
            Dictionary<string, string[]> settings = read(file);
            settings[name] = new string[] { value.GetType().FullName, Convert.ToString(value, CultureInfo.InvariantCulture) };
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string[]> pair in settings)
                lines.Add(pair.Key + "\t" + pair.Value[0] + "\t" + pair.Value[1]);
            File.WriteAllLines(file, lines.ToArray());
            return ReturnCode.e_OK;
        }

        private static Dictionary<string, string[]> read(string file)
        {
            Dictionary<string, string[]> settings = new Dictionary<string, string[]>();
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    string[] fields = line.Split('\t');
                    if (fields.Length == 3)
                        settings[fields[0]] = new string[] { fields[1], fields[2] };
                }
            }
            return settings;
        }
    }
}
