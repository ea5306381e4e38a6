// Stand-in for the host framework's shared strings (HP.SupportFramework.Localization.Translations),
// read from HPSFStrings.xml beside this library: <Strings><String key="...">text</String></Strings>.
using System;
using System.IO;
using System.Xml;

namespace HP.SupportFramework.Localization
{
    public class Translations
    {
        private static Translations instance;
        private readonly XmlDocument strings = new XmlDocument();

        private Translations()
        {
            strings.XmlResolver = null;
            strings.Load(Path.Combine(Path.GetDirectoryName(typeof(Translations).Assembly.Location), "HPSFStrings.xml"));
        }

        public static Translations Instance
        {
            get
            {
                if (instance == null)
                    instance = new Translations();
                return instance;
            }
        }

        /// <summary>
        /// The text of key; throws where the key is not there.
        /// </summary>
        public string GetTranslationFromKey(string key)
        {
            foreach (XmlElement element in strings.DocumentElement.SelectNodes("String"))
            {
                if (element.GetAttribute("key") == key)
                    return element.InnerText;
            }
            throw new ArgumentException("No shared string " + key);
        }
    }
}
