// Stand-in for the settings the host keeps for each resource
// (HP.SupportFramework.Common.Resources.ResourceSettings): HKCU Software\MellaDor\HPSF\Resources\<resource>.
using Microsoft.Win32;

namespace HP.SupportFramework.Common.Resources
{
    public class ResourceSettings
    {
        private const string ResourcesKey = @"Software\MellaDor\HPSF\Resources\";

        /// <summary>
        /// The setting's value; "" where it was never set.
        /// </summary>
        public string GetResourceSetting(string resource, string setting)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ResourcesKey + resource))
            {
                object value = key == null ? null : key.GetValue(setting);
                return value == null ? "" : value.ToString();
            }
        }

        public void SetResourceSetting(string resource, string setting, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ResourcesKey + resource))
            {
                key.SetValue(setting, value);
            }
        }
    }
}
