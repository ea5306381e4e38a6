/*
 * Builds one checkMUI and writes its answers to the console in a fixed order, one labelled line
 * each; the arguments are not read.
 */
using System;
using ixvevo.npc;

namespace CheckMuiExample
{
    /// <summary>
    /// Prints checkMUI's seven answers for the user's region.
    /// </summary>
    internal class Program
    {
        private static void Main(string[] args)
        {
            checkMUI mui = new checkMUI();
            // The labels are padded with spaces so the seven values line up in one column.
            Console.WriteLine("ISO2:          " + mui.GetISO2LetterCode());
            Console.WriteLine("ISO3:          " + mui.GetISO3LetterCode());
            Console.WriteLine("Nation code:   " + mui.GetNationCode());
            Console.WriteLine("Friendly name: " + mui.GetFriendlyCountry());
            Console.WriteLine("Official name: " + mui.GetOfficialCountry());
            Console.WriteLine("Lang-country:  " + mui.GetLangCountryCode());
            Console.WriteLine("MUI locale:    " + mui.GetMUILocale());
        }
    }
}
