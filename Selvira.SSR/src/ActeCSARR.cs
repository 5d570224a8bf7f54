/*
 * Holds one act as public fields, read from and written back to a fixed-width text line, or built
 * empty as for XML serialization. CodesAppareillageModulateursExtDoc can then override the
 * equipment, place, patient and ExtDoc fields that Ponderation reads.
 */
using System;
using Selvira.SSR;

//ReSharper disable InconsistentNaming
namespace Selvira.SSR
{
  public partial class ActeCSARR
  {
    public string Code;
    public string Appareillage;
    public string ModulateurLieu;
    public string ModulateurPatient1;
    public string ModulateurPatient2;
    public int Intervenant;
    public int NbRealisation;
    public DateTime DateRealisation;
    public int NbPatient;
    public int NbIntervenant;
    public string ExtDoc;



    public ActeCSARR() { /* CONSTRUCTION VIDE EN VUE DE SERIALISATION XML */}

    /// <summary>
    /// Reads the fields at fixed offsets, skipping the character at offset 18. The line needs at
    /// least 35 characters or Substring throws, and blank numeric fields make int.Parse throw.
    /// </summary>
    public ActeCSARR(string ligne)
    {
      Code = ligne.Substring(0, 7).Trim();
      Appareillage = ligne.Substring(7, 3).Trim();
      ModulateurLieu = ligne.Substring(10, 2).Trim();
      ModulateurPatient1 = ligne.Substring(12, 2).Trim();
      ModulateurPatient2 = ligne.Substring(14, 2).Trim();
      Intervenant = int.Parse(ligne.Substring(16, 2).Trim());
      NbRealisation = int.Parse(ligne.Substring(19, 2).Trim());
      DateRealisation = Date.FromString(ligne.Substring(21, 8));
      NbPatient = int.Parse(ligne.Substring(29, 2).Trim());
      NbIntervenant = int.Parse(ligne.Substring(31, 2).Trim());
      ExtDoc = ligne.Substring(33, 2).Trim();

    }

    public override string ToString()
    {
      // Rebuilds the constructor's layout: text is space-padded, numbers are zero-padded to two
      // digits, and one space after Intervenant restores offset 18.
      return (
       (Code.Substring(0, 7)).PadRight(7, ' ') +
       Appareillage.PadRight(3, ' ') +
       ModulateurLieu.PadLeft(2, ' ') +
       ModulateurPatient1.PadLeft(2, ' ') +
       ModulateurPatient2.PadLeft(2, ' ') +
       Intervenant.ToString().PadLeft(2, '0') + " " +
       NbRealisation.ToString().PadLeft(2, '0') +
       Date.ToString(DateRealisation) +
       NbPatient.ToString().PadLeft(2, '0') +
       NbIntervenant.ToString().PadLeft(2, '0') +
       ExtDoc.PadLeft(2, ' ')
      );
    }

    /// <summary>
    /// A partir de l'analyse en code ccam joint à l'ACSARR la fonction seprare les codes à la place 
    /// possible partie haute pour les modulateurs
    /// </summary>
    /// <param name="codes">codes complémentaires de l'acte</param>
    public void CodesAppareillageModulateursExtDoc(string[] codes)
    {
        foreach (var code in codes)
        {
          // Skips empty codes and codes longer than two characters. A later code overwrites an
          // earlier one in the same field, except that BN and EZ fill ModulateurPatient1 first.
          if ((code != "") && (code.Length <= 2))
          {
            if (code.Length == 1)
              Appareillage = code;
            else if (code == "BN" || code == "EZ")
              if (String.IsNullOrEmpty(ModulateurPatient1))
                ModulateurPatient1 = code;
              else
                ModulateurPatient2 = code;
            else if (code[0] == 'A' || code[0] == 'P')
              ExtDoc = code;
            else
              ModulateurLieu = code;
          }
        }
    }
  }
}
