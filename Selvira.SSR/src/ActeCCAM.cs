/*
 * Converts a fixed-width text record to and from a CCAM act, and looks up a weight for the act's
 * code. The string constructor slices the record at fixed offsets into public fields, ToString
 * writes those fields back in the same layout, and Ponderation maps the code to a number through a
 * fixed table.
 */
using System;

namespace Selvira.SSR
{
    public class ActeCCAM
	{
	/* public constructors */

		public ActeCCAM() { }
		/// <summary>
		/// Reads characters 0–7 as the date, 8–17 as the trimmed code, 18 and 19 as single-digit
		/// phase and activity, 20 as ExtDoc and 21–22 as the count; a line shorter than 23
		/// characters or a non-digit field throws.
		/// </summary>
		public ActeCCAM(string ligne)
		{
	        DateRealisation = Date.FromString(ligne.Substring(0, 8));

	        Code = ligne.Substring(8, 10).Trim();
	        Phase = byte.Parse(ligne.Substring(18, 1));
	        Activite = byte.Parse(ligne.Substring(19, 1));
	        ExtDoc = ligne[20];
	        NbRealisation = int.Parse(ligne.Substring(21, 2));
		}
		public override string ToString()
		{
			string codeCCAM = Code;
			// Codes of ten characters or fewer are only padded; longer ones keep ten characters
			// when position 7 is a dash and seven otherwise, e.g. "ABCD123-XYZW" becomes
			// "ABCD123-XY".
			if (codeCCAM.Length > 10)
			{
				if (codeCCAM[7] == '-')
					codeCCAM = codeCCAM.Substring(0, 10);
				else
					codeCCAM = codeCCAM.Substring(0, 7);
			}

			return
                Date.ToString(DateRealisation) +
				codeCCAM.PadRight(10, ' ') +
				Phase.ToString() +
				Activite.ToString() +
				ExtDoc.ToString() +
                NbRealisation.ToString().PadLeft(2, '0');
		}
		/// <summary>
		/// Matches Code exactly and case-sensitively; any unlisted code, including null, falls to
		/// the default and yields 0.
		/// </summary>
		public int Ponderation()
		{
			switch( Code)
			{
			case "ALQP002":  return 43;
			case "ALQP003":  return 5;
			case "ALQP004":  return 30;
			case "ALQP005":  return 43;
			case "ALQP006":  return 42;

			case "ANLP002":  return 10;
						
			case "BLRP001":  return 32;

			case "CEQP002":  return 5;
			case "CEQP005":  return 7;
			case "CERP002":  return 24;

			case "DKRP001":  return 12;
			case "DKRP002":  return 12;
			case "DKRP003":  return 12;
			case "DKRP004":  return 20;
			case "DKRP005":  return 12;

			case "EQBP001":  return 7;
			case "EQQM004":  return 20;
			case "EQQP001":  return 20;
			case "EQQP002":  return 20;
			case "EQQP003":  return 21;
			case "EQRM001":  return 20;
			case "EQRP001":  return 12;
			case "EQRP002":  return 20;

			case "FCBP001":  return 5;
			case "FCBP002":  return 5;

			case "GKQP002":  return 42;
			case "GKQP005":  return 42;
			case "GKRP001":  return 27;

			case "GLKP001":  return 5;

			case "GLLP003":  return 12;
			case "GLMF001":  return 7;
			case "GLMP001":  return 7;
			case "GLQF001":  return 5;
			case "GLQP001":  return 5;
			case "GLRP001":  return 12;
			case "GLRP002":  return 12;
			case "GLRP003":  return 21;
			case "GLRP004":  return 21;

			case "HQRP001":  return 23;

			case "HTRD001":  return 9;
			case "HTRD002":  return 20;

			case "JRRD001":  return 23;

			case "LDEP001":  return 16;
			case "LFEP002":  return 16;

			case "LHRP001":  return 11;

			case "NHRP001":  return 10;
			case "NHRP003":  return 10;

			case "NKQP001":  return 15;
			case "NKQP002":  return 13;
			case "NKQP003":  return 30;

			case "PEQP002":  return 10;
			case "PEQP003":  return 25;
			case "PEQP004":  return 10;

			case "ZFQP002":  return 30;
			case "ZFQP003":  return 5;

			default: return 0;
			}
		}

	/* public fields */

		public DateTime DateRealisation;
		public string Code;
		public byte Phase;
		public byte Activite;
		public char ExtDoc;
		public int NbRealisation;
    }
}
