/*
 * Checks checkMUI's region and language answers for chosen POSIX locales. Each test instance saves
 * LANG and LC_ALL. forLocale clears LC_ALL and sets LANG before building the checkMUI, and Dispose
 * restores both, so after each test the process has its starting values again.
 */
using System;
using ixvevo.npc;
using Xunit;

namespace Tests
{
    /// <summary>
    /// checkMUI reads the user's nation through the Kernel32 stand-in, which takes it from LC_ALL
    /// or LANG; each test sets the locale before making the checkMUI.
    /// </summary>
    public class CheckMuiTests : IDisposable
    {
        /// <summary>
        /// Saved at construction, which xUnit does once per test; an unset variable is saved as
        /// null, and restoring null removes it again.
        /// </summary>
        private readonly string lang = Environment.GetEnvironmentVariable("LANG");
        private readonly string lcAll = Environment.GetEnvironmentVariable("LC_ALL");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LANG", lang);
            Environment.SetEnvironmentVariable("LC_ALL", lcAll);
        }

        private static checkMUI forLocale(string locale)
        {
            // LC_ALL is cleared because under POSIX it overrides LANG, so a leftover value would
            // hide the locale under test.
            Environment.SetEnvironmentVariable("LC_ALL", null);
            Environment.SetEnvironmentVariable("LANG", locale);
            return new checkMUI();
        }

        /// <summary>
        /// The encoding suffix is optional: nb_NO without one is expected to give answers like the
        /// others. The tag from GetLangCountryCode is lowercase, unlike GetMUILocale's pt-BR.
        /// </summary>
        [Theory]
        [InlineData("pt_BR.UTF-8", "BR", "BRA", "32", "Brazil", "Federative Republic of Brazil", "pt-br")]
        [InlineData("nb_NO", "NO", "NOR", "177", "Norway", "Kingdom of Norway", "nb-no")]
        public void RegionCodesComeFromTheUsersNation(string locale, string iso2, string iso3, string nation, string friendly, string official, string tag)
        {
            checkMUI mui = forLocale(locale);
            Assert.Equal(iso2, mui.GetISO2LetterCode());
            Assert.Equal(iso3, mui.GetISO3LetterCode());
            Assert.Equal(nation, mui.GetNationCode());
            Assert.Equal(friendly, mui.GetFriendlyCountry());
            Assert.Equal(official, mui.GetOfficialCountry());
            Assert.Equal(tag, mui.GetLangCountryCode());
        }

        /// <summary>
        /// Not every locale keeps its own tag. pt_AO is expected to give pt-PT, zh_MO zh-CN and
        /// is_IS en-US, while pt_BR, zh_TW, zh_HK, de_DE, uk_UA and nb_NO keep theirs.
        /// </summary>
        [Theory]
        [InlineData("pt_BR.UTF-8", "pt-BR")]
        [InlineData("pt_AO.UTF-8", "pt-PT")]
        [InlineData("nb_NO.UTF-8", "nb-NO")]
        [InlineData("de_DE.UTF-8", "de-DE")]
        [InlineData("uk_UA.UTF-8", "uk-UA")]
        [InlineData("is_IS.UTF-8", "en-US")]
        [InlineData("zh_TW.UTF-8", "zh-TW")]
        [InlineData("zh_HK.UTF-8", "zh-HK")]
        [InlineData("zh_MO.UTF-8", "zh-CN")]
        public void MuiLocaleFollowsTheNationsLanguage(string locale, string expected)
        {
            Assert.Equal(expected, forLocale(locale).GetMUILocale());
        }

        [Fact]
        public void NoRegionGivesEmptyAnswers()
        {
            // The C locale names no region, so the code answers are expected to be empty strings,
            // not null.
            checkMUI mui = forLocale("C");
            Assert.Equal("", mui.GetISO2LetterCode());
            Assert.Equal("", mui.GetNationCode());
            Assert.Equal("", mui.GetLangCountryCode());
            // With no tag the UI locale is the default, en-US.
            Assert.Equal("en-US", mui.GetMUILocale());
        }
    }
}
