/*
 * Exposes a COM class that reports facts about the Windows user's nation setting through Kernel32
 * geo calls. The constructor reads the user's nation geo id once and keeps it, along with a
 * 64-character buffer that every query method reuses. Each Get method asks GetGeoInfo for one kind
 * of data about that id, in the language of the current UI culture, and returns an empty string
 * when the call returns 0. GetMUILocale instead turns the RFC 1766 tag into one of a fixed set of
 * locale names, falling back to en-US for unknown languages and for errors.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using ixvevo.npc.My;

namespace ixvevo.npc
{
    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so COM clients reach the
    /// methods only through _checkMUI.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("bab4de12-a198-4dee-8b09-b8ab107d8495")]
    [ComClass(ClassId, InterfaceId, EventsId)]
    public class checkMUI : checkMUI._checkMUI
    {

        // GUIDs of the component

        public const string ClassId = "bab4de12-a198-4dee-8b09-b8ab107d8495";
        /// <summary>
        /// ClassId and InterfaceId must stay equal to the Guid attributes on the class and on
        /// _checkMUI, because COM registration and clients depend on these ids.
        /// </summary>
        public const string InterfaceId = "312400af-93e2-477d-b137-03c7fa4ffbad";
        public const string EventsId = "aaa2fed2-d40c-4e90-9775-4130564808dc";

        /// <summary>
        /// This nation geo id is read once, in the constructor, so a later change to the user's
        /// location is not seen by this object.
        /// </summary>
        private int gId;
        /// <summary>
        /// Every GetGeoInfo call writes into this one shared buffer and overwrites it, so each
        /// method reads the result with ToString right after its call.
        /// </summary>
        private StringBuilder geoData;

        /// <summary>
        /// These values are passed as the GeoType argument of GetGeoInfo to choose which piece of
        /// information is returned.
        /// </summary>
        private const int GEO_NATION = 0x1;
        private const int GEO_LATITUDE = 0x2;
        private const int GEO_LONGITUDE = 0x3;
        private const int GEO_ISO2 = 0x4;
        private const int GEO_ISO3 = 0x5;
        private const int GEO_RFC1766 = 0x6;
        private const int GEO_LCID = 0x7;
        private const int GEO_FRIENDLYNAME = 0x8;
        private const int GEO_OFFICIALNAME = 0x9;
        private const int GEO_TIMEZONES = 0xa;
        private const int GEO_OFFICIALLANGUAGES = 0xb;
        private const int GEOCLASS_NATION = 0x10;
        private const int GEOCLASS_REGION = 0xe;
        private const int GEOID_NOT_AVAILABLE = -1;

        /// <summary>
        /// Returns the geo id of the user's location for the given geo class; the constructor asks
        /// for the nation class.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "GetUserGeoID", CharSet = CharSet.Auto)]
        private static extern int GetUserGeoID(int geoclass);

        /// <summary>
        /// Binds the ANSI entry point, so the buffer is marshalled as an LPStr. cchData is the
        /// buffer size in characters, and langid picks the language of any names returned.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "GetGeoInfoA", CharSet = CharSet.Auto)]
        private static extern int GetGeoInfo(int geoid, int GeoType, [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpGeoData, int cchData, int langid);

        /// <summary>
        /// Sizes the buffer to the 64 characters that every query passes as cchData, and stores the
        /// id that all queries ask about.
        /// </summary>
        public checkMUI()
        {
            geoData = new StringBuilder(64);
            gId = GetUserGeoID(GEOCLASS_NATION);
        }

        /// <summary>
        /// COM late-binding clients call methods by these dispatch ids, so changing or reusing one
        /// would send existing callers to a different method.
        /// </summary>
        [ComVisible(true)]
        [Guid("312400af-93e2-477d-b137-03c7fa4ffbad")]
        public interface _checkMUI
        {
            [DispId(1)] string GetISO2LetterCode();

            [DispId(2)] string GetLangCountryCode();

            [DispId(3)] string GetMUILocale();

            [DispId(4)] string GetISO3LetterCode();

            [DispId(5)] string GetOfficialCountry();

            [DispId(6)] string GetFriendlyCountry();

            [DispId(7)] string GetNationCode();

        }
        public string GetISO2LetterCode()
        {
            // A return of 0 means the call failed, so an empty string is returned instead of
            // whatever an earlier call left in the buffer.
            if (GetGeoInfo(gId, GEO_ISO2, geoData, 64, System.Globalization.CultureInfo.CurrentUICulture.LCID) == 0)
                return "";

            return geoData.ToString();
        }
        public string GetLangCountryCode()
        {
            if (GetGeoInfo(gId, GEO_RFC1766, geoData, 64, System.Globalization.CultureInfo.CurrentUICulture.LCID) == 0)
                return "";

            // The tag is trimmed and lower-cased, so "pt-BR" comes back as "pt-br".
            return geoData.ToString().Trim().ToLower();
        }
        public string GetMUILocale()
        {
            // This is the default when the call fails; the catch and the unknown-language case
            // also give en-US.
            var tmpMui = "en-US";

            try
            {
                if (GetGeoInfo(gId, GEO_RFC1766, geoData, 64, System.Globalization.CultureInfo.CurrentUICulture.LCID) == 0)
                    return tmpMui;

                tmpMui = geoData.ToString();

                // The code assumes a tag of the form ll-cc, with characters 0-1 the language and
                // 3-4 the country, e.g. "pt-BR" gives "pt" and "br". A tag shorter than five
                // characters makes Substring throw, and the catch falls back to en-US.
                var tmpLangCode = tmpMui.Substring(0, 2).ToLower();
                // The country part is only consulted for Portuguese; every other language maps to
                // one fixed locale whatever its country.
                var tmpCCode = tmpMui.Substring(3, 2).ToLower();

                switch (tmpLangCode)
                {
                    case "ar":
                        // only saudi arabia is officially supported
                        tmpMui = "ar-SA";
                        break;
                    case "ca": // add spanish catalan
                        tmpMui = "es-ES";
                        break;
                    case "gl": // add spanish galiza
                        tmpMui = "es-ES";
                        break;
                    case "eu": // add spanish basque
                        tmpMui = "es-ES";
                        break;
                    // For example, "pt-BR" gives pt-BR, while "pt-PT" or any other Portuguese
                    // country gives pt-PT.
                    case "pt":
                        if (tmpCCode == "br")
                            tmpMui = "pt-BR";
                        else
                            tmpMui = "pt-PT";
                        break;
                    case "cs":
                        tmpMui = "cs-CZ";
                        break;
                    case "da":
                        tmpMui = "da-DK";
                        break;
                    case "nl":
                        tmpMui = "nl-NL";
                        break;
                    case "en":
                        tmpMui = "en-US";
                        break;
                    case "fi":
                        tmpMui = "fi-FI";
                        break;
                    case "fr":
                        tmpMui = "fr-FR";
                        break;
                    case "de":
                        tmpMui = "de-DE";
                        break;
                    case "el":
                        tmpMui = "el-GR";
                        break;
                    case "he":
                        tmpMui = "he-IL";
                        break;
                    case "hu":
                        tmpMui = "hu-HU";
                        break;
                    case "it":
                        tmpMui = "it-IT";
                        break;
                    case "ja":
                        tmpMui = "ja-JP";
                        break;
                    case "ko":
                        tmpMui = "ko-KR";
                        break;
                    // The three Norwegian codes nb, no and nn all map to nb-NO.
                    case "nb":
                        tmpMui = "nb-NO";
                        break;
                    case "no":
                        tmpMui = "nb-NO";
                        break;
                    case "nn":
                        tmpMui = "nb-NO";
                        break;
                    case "pl":
                        tmpMui = "pl-PL";
                        break;
                    case "ru":
                        tmpMui = "ru-RU";
                        break;
                    case "sk":
                        tmpMui = "sk-SK";
                        break;
                    case "zh":
                        // The whole tag is compared lower-cased. Any tag other than the three
                        // forms listed lands on zh-CN.
                        switch (tmpMui.ToLower())
                        {
                            case "zh-cn":
                                tmpMui = "zh-CN";
                                break;
                            case "zh-hk":
                                tmpMui = "zh-HK";
                                break;
                            case "zh-tw":
                                tmpMui = "zh-TW";
                                break;
                            default:
                                tmpMui = "zh-CN";
                                break;
                        }
                        break;
                    case "es":
                        tmpMui = "es-ES";
                        break;
                    case "sv":
                        tmpMui = "sv-SE";
                        break;
                    case "tr":
                        tmpMui = "tr-TR";
                        break;
                    case "hr":
                        tmpMui = "hr-HR";
                        break;
                    case "sl":
                        tmpMui = "sl-SI";
                        break;
                    case "bg":
                        tmpMui = "bg-BG";
                        break;
                    case "lt":
                        tmpMui = "lt-LT";
                        break;
                    case "lv":
                        tmpMui = "lv-LV";
                        break;
                    case "ro":
                        tmpMui = "ro-RO";
                        break;
                    // Every sr tag maps to sr-BA, whatever its country part.
                    case "sr":
                        tmpMui = "sr-BA";
                        break;
                    case "th":
                        tmpMui = "th-TH";
                        break;
                    case "uk":
                        tmpMui = "uk-UA";
                        break;
                    case "et":
                        tmpMui = "et-EE";
                        break;
                    // Any language not listed above, such as "id-ID", falls back to en-US.
                    default:
                        tmpMui = "en-US";
                        break;
                }

            }
            catch (Exception ex)
            {
                // Any exception in the try block, not only one from a short tag, yields en-US, so
                // the method always returns a locale name.
                tmpMui = "en-US";
            }

            return tmpMui;
        }
        /// <summary>
        /// Follows the same failure rule as GetISO2LetterCode but asks for the three-letter code.
        /// </summary>
        public string GetISO3LetterCode()
        {
            if (GetGeoInfo(gId, GEO_ISO3, geoData, 64, System.Globalization.CultureInfo.CurrentUICulture.LCID) == 0)
                return "";

            return geoData.ToString();
        }
        /// <summary>
        /// The name comes back in the language of the current UI culture, because its LCID is
        /// passed as langid.
        /// </summary>
        public string GetOfficialCountry()
        {
            if (GetGeoInfo(gId, GEO_OFFICIALNAME, geoData, 64, System.Globalization.CultureInfo.CurrentUICulture.LCID) == 0)
                return "";

            return geoData.ToString();
        }
        public string GetFriendlyCountry()
        {
            if (GetGeoInfo(gId, GEO_FRIENDLYNAME, geoData, 64, System.Globalization.CultureInfo.CurrentUICulture.LCID) == 0)
                return "";

            return geoData.ToString();
        }
        /// <summary>
        /// Returns the nation value as the text GetGeoInfo wrote into the buffer, not as a number.
        /// </summary>
        public string GetNationCode()
        {
            if (GetGeoInfo(gId, GEO_NATION, geoData, 64, System.Globalization.CultureInfo.CurrentUICulture.LCID) == 0)
                return "";

            return geoData.ToString();
        }
    }
}
