// Stand-in for the host framework's date helper (HP.SupportFramework.Shared.HPSFDate): a date kept
// and written as yyyyMMdd, "00000000" while no date is set.
using System;
using System.Globalization;

namespace HP.SupportFramework.Shared
{
    public class HPSFDate
    {
        private const string Format = "yyyyMMdd";
        private DateTime? date;

        public HPSFDate()
        {
        }

        public HPSFDate(DateTime date)
        {
            this.date = date.Date;
        }

        /// <summary>
        /// True when text is a real calendar date written as yyyyMMdd.
        /// </summary>
        public bool isValidDate(string text)
        {
            DateTime parsed;
            return DateTime.TryParseExact(text, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed);
        }

        /// <summary>
        /// Takes a yyyyMMdd text; any other text leaves no date set.
        /// </summary>
        public void setDate(string text)
        {
            DateTime parsed;
            if (DateTime.TryParseExact(text, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
                date = parsed;
            else
                date = null;
        }

        /// <summary>
        /// The date, or DateTime.MinValue while none is set.
        /// </summary>
        public DateTime getDate()
        {
            return date ?? DateTime.MinValue;
        }

        public void addDays(int days)
        {
            if (date.HasValue)
                date = date.Value.AddDays(days);
        }

        public override string ToString()
        {
            return date.HasValue ? date.Value.ToString(Format, CultureInfo.InvariantCulture) : "00000000";
        }

        /// <summary>
        /// The first day of the given week of the year (week 1 starts on January 1st), as yyyyMMdd.
        /// </summary>
        public static string weeksToDate(int year, int week)
        {
            return new DateTime(year, 1, 1).AddDays((week - 1) * 7).ToString(Format, CultureInfo.InvariantCulture);
        }
    }
}
