namespace Selvira.SSR
{
	using System;

	public static class Date
	{
		/// <summary>
		/// Retourne une date en une chaîne de caractère au format standardisé du PMSI.
		/// </summary>
		/// <returns></returns>
		public static string ToString(DateTime date)
		{
			// DateTime.MinValue, which parsing returns on failure, is written back as eight
			// blanks.
			if (date > DateTime.MinValue)
			{
				return string.Format("{0:ddMMyyyy}", date);
			}
			else
			{
				return "        ";
			}
		}

		/// <summary>
		/// Retourne une date au format C# à partir d'une chaîne de caractère au format PMSI.
		/// </summary>
		/// <param name="date"></param>
		/// <returns></returns>
		public static DateTime FromString(string date)
		{
			try
			{
				// Input is ddMMyyyy; any parse or range failure returns DateTime.MinValue instead
				// of throwing.
				return new DateTime(int.Parse(date.Substring(4)), int.Parse(date.Substring(2, 2)), int.Parse(date.Substring(0, 2)));
			}
			catch (Exception)
			{ }
			return DateTime.MinValue;
		}

		public static DateTime FirstDayOfWeek(int year, int week)
		{
			// Week 1 starts on the Monday on or before 4 January, as in ISO 8601.
			DateTime first = new DateTime(year, 1, 4);
			while (first.DayOfWeek != DayOfWeek.Monday)
			{
				first = first.AddDays(-1);
			}
			for (int i = 1; i < week; i++)
			{
				first = first.AddDays(7);
			}
			return first;
		}

		public static int WeekNumber(DateTime date)
		{
			// From the Monday of next year's week 1 on, the date belongs to that week.
			if (date >= FirstDayOfWeek(date.Year + 1, 1))
			{
				return 1;
			}
			int nbSemaine = 1;
			DateTime dernierJourSemaine1 = FirstDayOfWeek(date.Year, 1);
			// Dates before week 1 of their year are counted from the previous year's week 1.
			if (dernierJourSemaine1 > date)
			{
				dernierJourSemaine1 = FirstDayOfWeek(date.Year - 1, 1);
			}
			dernierJourSemaine1 = dernierJourSemaine1.AddDays(6);

			while (date > dernierJourSemaine1)
			{
				dernierJourSemaine1 = dernierJourSemaine1.AddDays(7);
				nbSemaine++;
			}
			return nbSemaine;
		}
	}
}
