/*
 * Maps an act's Code to an integer weight through one large string switch. Most codes return a
 * fixed number, while some let the result depend on other fields of the same ActeCSARR. Those
 * dependent cases compare ModulateurLieu against HW, LJ, QM or XH, or compare Appareillage against
 * C. Ponderation reads these fields only when it is called, so it must run after the string
 * constructor or CodesAppareillageModulateursExtDoc has set them. Matching is exact and
 * case-sensitive, so unlisted codes and a null Code fall to the default branch and yield 0.
 */
using Selvira.SSR;

//ReSharper disable InconsistentNaming
namespace Selvira.SSR
{
  public partial class ActeCSARR
  {

    /// <summary>
    /// Returns the weight for the current Code, ModulateurLieu and Appareillage. It changes no
    /// field, so repeated calls give the same value while those fields are unchanged.
    /// </summary>
    public int Ponderation()
    {
      // A C# switch on a null string matches none of the case labels and goes to default, so a
      // null Code returns 0 instead of throwing. The constructor's Trim removes trailing spaces
      // from a code read from a line, but letter case must still match the labels exactly.
      switch (Code)
      {
        // Plain cases return a constant whatever the other fields hold: AGR+047 yields 30 for any
        // ModulateurLieu or Appareillage.
        case "AGR+047": {return 30; }
        case "AGR+102": {return 40; }
        case "AGR+298": {return 30;  }
        case "AKQ+124": {return 55; }
        case "AKQ+172": {return 38; }
        case "AKQ+219": {return 61; }
        case "AKR+074": {return 20; }
        case "AKR+229": {return 31; }
        case "ALM+024": {return 31; }
        // Only the exact value HW selects 57 here; LJ, QM, an empty string left by Trim, or null
        // all give 37. Comparing a null string with == is false rather than an error, so an unset
        // field takes the last branch.
        case "ALM+050": {return ((ModulateurLieu == "HW") ? 57 : 37 );  }
        case "ALM+126": {return 37; }
        case "ALM+139": {return 37; }
        case "ALM+167": {return 37; }
        case "ALM+172": {return 37; }
        case "ALQ+001": {return 99; }		
        case "ALQ+011": {return 132 ;}
        case "ALQ+065": {return 38; }		
        case "ALQ+105": {return 104; }		
        // Same HW-only test as ALM+050: HW gives 81, and every other ModulateurLieu, LJ included,
        // gives 61.
        case "ALQ+110": {return  ((ModulateurLieu == "HW") ? 81 : 61 );  }
        case "ALQ+111": {return 66; }		
        case "ALQ+114": {return 50; }		
        // HW gives 58, anything else 38.
        case "ALQ+137": {return ((ModulateurLieu == "HW") ? 58 : 38 );  }
        case "ALQ+176": {return 99;  }		
        case "ALQ+183": {return 55; }		
        case "ALQ+247": {return 55; }		
        case "ALQ+250": {return ((ModulateurLieu == "HW") ? 81 : 61 );  }
        case "ALQ+285": {return 99; }  
        case "ALR+004": {return 31; }		
        case "ALR+044": {return 15; }		
        case "ALR+073": {return 37; }		
        case "ALR+074": {return 19; }		
        case "ALR+085": {return 15; }		
        case "ALR+097": {return 36; }		
        case "ALR+145": {return 31; }		
        // Here both HW and LJ select the higher value, so ALR+146 gives 19 with LJ and 14 with QM
        // or an empty field.
        case "ALR+146": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 19 : 14 );  }
        case "ALR+151": {return 20; }		
        case "ALR+201": {return 31; }		
        case "ALR+220": {return 19; }		
        case "ALR+236": {return 30; }		
        // HW or LJ gives 51, anything else 31.
        case "ALR+245": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 51 : 31 );  }
        case "ALR+263": {return 20; }		
        // Three-way choice tested left to right: HW or LJ gives 42, otherwise QM gives 30,
        // otherwise 22. ModulateurLieu holds one value at a time, so only one branch can ever
        // match.
        case "ALR+298": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 42 : ((ModulateurLieu == "QM") ? 30 : 22 ));  }
        case "ALT+044": {return 15; }		
        case "ALT+074": {return 19; }		
        case "ALT+085": {return 15; }		
        case "ALT+097": {return 36; }		
        case "ALT+145": {return 31; }		
        case "ALT+151": {return 20; }		
        case "ALT+220": {return 19; }		
        case "ALT+236": {return 30; }		
        case "ALT+263": {return 20; }		
        case "ANM+009": {return 32; }		
        case "ANM+048": {return 23; }		
        case "ANM+069": {return 28; }		
        case "ANM+093": {return 32; }		
        case "ANM+201": {return 28; }		
        case "ANQ+012": {return 53; }		
        case "ANQ+067": {return 60; }		
        case "ANQ+095": {return 64; }		
        case "ANQ+105": {return 41; }		
        case "ANQ+111": {return 41; }		
        case "ANQ+126": {return 31; }		
        case "ANQ+134": {return 30; }		
        case "ANQ+171": {return 41; }		
        case "ANQ+173": {return 13; }		
        case "ANQ+179": {return 12; }		
        case "ANQ+183": {return 41; }		
        case "ANQ+217": {return 30; }		
        case "ANQ+218": {return 53; }		
        case "ANQ+234": {return 30; }		
        case "ANQ+282": {return 53; }		
        case "ANR+032": {return 36; }		
        case "ANR+036": {return 19; }		
        case "ANR+089": {return 36; }		
        case "ANR+094": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 19 : 14 );  }
        case "ANR+128": {return 36; }		
        case "ANR+153": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 19 : 14 );  }
        // HW or LJ gives 45, any other value 25.
        case "ANR+200": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 45 : 25 );  }
        case "ANR+216": {return 36; }		
        case "ANR+219": {return 36; }		
        case "ANR+237": {return 36; }		
        case "ANR+259": {return 36; }		
        case "ANR+265": {return 27; }
        case "ANR+270": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 45 : 25 );  }
        // Only QM changes the value here: QM gives 28, while HW and LJ get the default 20 like any
        // other value.
        case "ANR+283": {return ((ModulateurLieu == "QM") ? 28 : 20 );  }
        case "APR+014": {return 30; }		
        case "APR+036": {return 30; }		
        case "APR+187": {return 40; }		
        case "AZQ+131": {return 49; }		
        case "AZQ+144": {return 34; }		
        case "AZQ+164": {return 57; }		
        case "AZR+199": {return 30; }		
        case "BLQ+012": {return 67; }		
        case "BLQ+018": {return 78; }		
        case "BLQ+028": {return 44; }		
        case "BLQ+037": {return 44; }		
        case "BLQ+137": {return 54; }		
        case "BLQ+155": {return 44; }		
        case "BLQ+272": {return 77; }		
        case "BLQ+273": {return 64; }		
        case "BLR+077": {return 22; }		
        // XH adds a third tier: HW or LJ gives 56, XH gives 156, and anything else gives 36. For
        // BLR+107 the XH value is therefore 120 above the default, and the HW/LJ value is 20 above
        // it.
        case "BLR+107": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 56 :((ModulateurLieu == "XH" ) ? 156: 36) );  }
        case "BLR+131": {return 31; }		
        // Same three tiers as BLR+107: 70 for HW or LJ, 170 for XH, 50 otherwise.
        case "BLR+152": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 70 :((ModulateurLieu == "XH" ) ? 170: 50) );  }
        case "BLR+156": {return 27; }		
        case "BLR+257": {return 31; }		
        case "CDQ+111": {return 67; }		
        case "CDQ+136": {return 67; }		
        case "CDQ+139": {return 44; }		
        case "CDQ+147": {return 64; }		
        case "CDQ+273": {return 44; }		
        case "CDQ+279": {return 64; }		
        case "CDR+018": {return 27; }		
        case "CDR+063": {return 27; }		
        case "CEQ+009": {return 64; }		
        case "CEQ+151": {return 67; }		
        case "CEQ+180": {return 29; }		
        case "CEQ+219": {return 44; }		
        case "CEQ+239": {return 6; }		
        case "CEQ+275": {return 9; }		
        case "CER+030": {return 24; }		
        case "CER+223": {return 12; }		
        case "DKQ+008": {return 13; }		
        case "DKR+013": {return 17; }		
        case "DKR+016": {return 38; }		
        case "DKR+061": {return 30; }		
        case "DKR+118": {return 45; }		
        case "DKR+181": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 19 : 14 );  }
        case "DKR+182": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 20 : 15 );  }
        case "DKR+194": {return 23; }		
        // HW or LJ gives 32, anything else 12.
        case "DKR+195": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 32 : 12 );  }
        case "DKR+200": {return 14; }		
        case "DKR+247": {return 30; }		
        case "DKR+254": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 45 : 25 );  }
        case "DKR+291": {return 14; }		
        case "EQQ+206": {return 30; }		
        case "EQR+175": {return 30; }		
        case "EQR+275": {return 24; }		
        case "FCJ+089": {return 28; }		
        case "FCJ+164": {return 23; }		
        case "GKQ+042": {return 55; }		
        case "GKQ+053": {return 61; }		
        case "GKQ+054": {return 55; }		
        case "GKQ+063": {return 61; }		
        case "GKQ+102": {return 38; }		
        case "GKQ+136": {return 55; }		
        case "GKQ+139": {return 55; }		
        case "GKQ+162": {return 38; }		
        case "GKQ+177": {return 38; }		
        case "GKQ+186": {return 61; }		
        case "GKQ+190": {return 55; }		
        case "GKQ+197": {return 38; }		
        case "GKQ+207": {return 38; }		
        case "GKQ+248": {return 61; }		
        case "GKQ+262": {return 61; }		
        case "GKQ+273": {return 38; }		
        case "GKQ+274": {return 61; }		
        case "GKQ+282": {return 55; }		
        case "GKR+091": {return 44; }		
        case "GKR+096": {return 27; }		
        case "GKR+156": {return 27; }		
        case "GKR+181": {return 44; }		
        case "GKR+200": {return 20; }		
        case "GKR+213": {return 20; }		
        case "GKR+255": {return 44; }		
        case "GKR+256": {return 27; }		
        case "GLJ+050": {return 13; }		
        case "GLJ+199": {return 16; }		
        case "GLJ+255": {return 13; }		
        case "GLQ+043": {return 13; }		
        case "GLQ+175": {return 13; }		
        case "GLR+074": {return 12; }		
        case "GLR+077": {return 12; }		
        case "GLR+093": {return 14; }		
        case "GLR+118": {return 26; }		
        case "GLR+131": {return 14; }		
        case "GLR+139": {return 14; }		
        case "GLR+167": {return 14; }		
        case "GLR+169": {return 15; }		
        case "GLR+170": {return 14; }		
        case "GLR+186": {return 14; }		
        case "GLR+206": {return 7; }		
        case "GLR+224": {return 14; }		
        case "GLR+226": {return 14; }		
        case "GLR+236": {return 15; }		
        case "GLR+274": {return 26; }		
        case "GLR+285": {return 14; }		
        case "HQQ+106": {return 21; }		
        case "HQQ+136": {return 30; }		
        case "HQQ+257": {return 23; }		
        case "HQR+062": {return 23; }		
        case "HQR+293": {return 23; }		
        case "HSM+297": {return 8; }		
        case "HSQ+002": {return 56; }		
        case "HSQ+010": {return 54; }		
        case "HSQ+014": {return 20; }		
        case "HSQ+043": {return 34; }		
        case "HSQ+107": {return 21; }		
        case "HSQ+145": {return 32; }		
        case "HSQ+158": {return 51; }		
        case "HSQ+197": {return 29; }		
        case "HSQ+208": {return 42; }		
        case "HSQ+222": {return 29; }		
        case "HSQ+237": {return 26; }		
        case "HSQ+289": {return 15; }		
        case "HSR+114": {return 26; }		
        case "HSR+122": {return 20; }		
        case "HSR+155": {return 35; }		
        case "HSR+284": {return 26; }		
        case "HTQ+046": {return 13; }		
        case "HTQ+058": {return 18; }		
        case "HTQ+151": {return 36; }		
        case "HTR+037": {return 17; }		
        case "HTR+079": {return 30; }		
        case "HTR+088": {return 30; }		
        case "HTR+233": {return 23; }		
        case "HTR+248": {return 30; }		
        case "JRR+029": {return 26; }		
        case "JRR+081": {return 22; }		
        case "JRR+148": {return 26; }		
        case "JRR+167": {return 22; }		
        case "JRR+215": {return 26; }		
        case "LBQ+079": {return 7; }		
        case "LBQ+211": {return 12; }		
        case "LBQ+257": {return 30; }		
        case "LBR+138": {return 22; }		
        case "LHQ+048": {return 34; }		
        case "LHQ+063": {return 23; }		
        case "LHQ+244": {return 46; }		
        case "LHR+050": {return 30; }		
        case "LHR+113": {return 30; }		
        case "LHR+146": {return 30; }		
        case "LHR+189": {return 30; }		
        case "MKM+166": {return 43; }		
        case "MKQ+001": {return 36; }		
        case "MKQ+152": {return 25; }		
        case "MKQ+272": {return 48; }		
        case "MKR+003": {return 49; }		
        case "MKR+023": {return 30; }		
        case "MKR+074": {return 20; }		
        case "MKR+126": {return 30; }		
        case "MKR+226": {return 20; }		
        case "MKR+248": {return 30; }		
        case "MKR+287": {return 30; }		
        case "NKQ+021": {return 11; }
        case "NKQ+069": {return 13; }		
        case "NKQ+222": {return 46; }		
        case "NKQ+284": {return 34; }		
        case "NKQ+295": {return 23; }		
        // Three tiers with QM in the middle: HW or LJ gives 31, QM gives 12, and any other value
        // gives 11.
        case "NKR+006": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 31 : ((ModulateurLieu == "QM") ? 12 : 11 ));  }
        // HW or LJ gives 31, every other value 11.
        case "NKR+012": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 31  : 11 );  }
        // The inner QM test yields 10 on both branches, so this case returns 15 for HW or LJ and
        // 10 for every other value, QM included.
        case "NKR+059": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 15 :((ModulateurLieu == "QM" ) ? 10: 10) );  }
        case "NKR+074": {return 29; }		
        case "NKR+085": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 15 :((ModulateurLieu == "QM" ) ? 10: 10) );  }
        case "NKR+103": {return 29; }		
        // HW or LJ gives 32; QM and every other value give 12.
        case "NKR+117": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 32 : ((ModulateurLieu == "QM") ? 12 : 12 ));  }
        case "NKR+130": {return 40; }		
        case "NKR+174": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 31  : 11 );  }
        case "NKR+177": {return 40; }		
        case "NKR+179": {return 29; }		
        case "NKR+189": {return 11; }		
        case "NKR+204": {return 40; }		
        // HW or LJ gives 15, otherwise 10.
        case "NKR+260": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 15: 10 );  }
        case "NKR+278": {return 12; }		
        case "NKR+280": {return 40; }		
        case "PBR+256": {return 11; }		
        // The PCM cases depend only on QM: PCM+064 gives 34 with QM and 26 otherwise, HW and LJ
        // included.
        case "PCM+064": {return ((ModulateurLieu == "QM") ? 34 : 26 );  }
        case "PCM+253": {return ((ModulateurLieu == "QM") ? 18 : 17 );  }
        case "PCM+262": {return ((ModulateurLieu == "QM") ? 15 : 14 );  }
        // QM gives 23, anything else 15.
        case "PCM+283": {return ((ModulateurLieu == "QM") ? 23 : 15 );  }
        case "PCQ+163": {return 21; }		
        case "PCQ+179": {return 21; }		
        // HW or LJ gives 35, anything else 15.
        case "PCR+004": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 35 : 15 );  }
        case "PCR+025": {return 20; }		
        case "PCR+088": {return 30; }		
        case "PCR+125": {return 10; }		
        case "PCR+143": {return 21; }		
        case "PCR+272": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 19 : 14 );  }
        case "PCR+285": {return 24; }		
        case "PEB+196": {return 11; }		
        case "PEE+041": {return 12; }		
        case "PEE+175": {return 14; }		
        case "PEM+025": {return 14; }		
        // Appareillage-gated case: 28 is returned only when Appareillage is exactly "C". Any other
        // value, including empty or null, gives 0, the same result as an unlisted code.
        // Appareillage comes from the three characters at offset 7 of the line, or from a
        // one-character code passed to CodesAppareillageModulateursExtDoc.
        case "PEM+040": {return ((Appareillage == "C") ? 28 : 0 );  }
        case "PEM+049": {return ((Appareillage == "C") ? 22 : 0 );  }
        case "PEM+058": {return 30; }		
        case "PEM+112": {return 7; }		
        case "PEM+114": {return 14; }		
        case "PEM+132": {return 30; }		
        case "PEM+143": {return 14; }		
        case "PEM+155": {return ((Appareillage == "C") ? 28 : 0 );  }
        case "PEM+226": {return 14; }		
        case "PEM+241": {return 8; }		
        case "PEM+264": {return 14; }		
        case "PEM+286": {return 30; }		
        // Only XH is tested here: XH gives 143, and every other value, HW and LJ included, gives
        // 23.
        case "PEQ+004": {return ((ModulateurLieu == "XH") ? 143 : 23 );  }
        case "PEQ+017": {return 9; }		
        case "PEQ+038": {return 6; }		
        case "PEQ+059": {return 30; }		
        // HW or LJ gives 29, XH gives 129, and anything else gives 9.
        case "PEQ+064": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 29 :((ModulateurLieu == "XH" ) ? 129: 9) );  }
        case "PEQ+086": {return ((ModulateurLieu == "XH") ? 148 : 28 );  }
        case "PEQ+185": {return 23; }		
        case "PEQ+223": {return ((ModulateurLieu == "XH") ? 148 : 28 );  }
        case "PEQ+238": {return 29; }		
        case "PEQ+266": {return 21; }		
        // HW or LJ gives 29, otherwise 9.
        case "PER+043": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 29 : 9 );  }
        // HW or LJ gives 20, otherwise 15.
        case "PER+056": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 20 : 15 );  }
        case "PER+096": {return 9; }		
        case "PER+103": {return 9; }		
        case "PER+112": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 45 : 25 );  }
        case "PER+113": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 32 : 12 );  }
        case "PER+118": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 20 : 15 );  }
        case "PER+132": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 32 : 12 );  }
        case "PER+154": {return 14; }		
        case "PER+163": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 37 : 17 );  }
        // HW or LJ gives 18, otherwise 13.
        case "PER+207": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 18 : 13 );  }
        case "PER+223": {return 30; }		
        case "PER+233": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 15 : 10 );  }
        case "PER+250": {return 19; }		
        case "PER+253": {return 9; }		
        case "PER+269": {return 22; }		
        case "PER+285": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 19 : 14 );  }
        case "PZE+057": {return 11; }		
        case "PZL+208": {return 17; }		
        case "PZL+212": {return 7; }		
        // QAE+213 gives 55 with QM and 29 with any other ModulateurLieu.
        case "QAE+213": {return ((ModulateurLieu == "QM") ? 55 : 29 );  }
        case "QAQ+067": {return 39; }		
        case "QAQ+093": {return 16; }		
        case "QAQ+198": {return 23; }		
        case "QAR+001": {return 18; }		
        case "QAR+018": {return 5; }		
        case "QAR+274": {return 14; }		
        // QM gives 46, otherwise 24.
        case "QBE+119": {return ((ModulateurLieu == "QM") ? 46 : 24 );  }
        case "QCE+001": {return ((ModulateurLieu == "QM") ? 46 : 24 );  }
        case "QCE+268": {return ((ModulateurLieu == "QM") ? 55 : 29 );  }
        case "QDE+038": {return ((ModulateurLieu == "QM") ? 46 : 24 );  }
        case "QDE+094": {return ((ModulateurLieu == "QM") ? 55 : 29 );  }
        case "QZL+088": {return 16; }		
        case "QZQ+104": {return 16; }		
        case "QZQ+186": {return 39; }		
        case "QZQ+255": {return 23; }		
        case "QZR+170": {return 20; }		
        case "QZR+245": {return 20; }		
        case "QZR+281": {return 15; }		
        // The ZAM, ZBM, ZDM and ZEM blocks are mostly gated on Appareillage: with "C", ZAM+030
        // gives 71, and with an empty Appareillage it gives 0.
        case "ZAM+030": {return ((Appareillage == "C") ? 71 : 0 );  }
        case "ZAM+043": {return ((Appareillage == "C") ? 77 : 0 );  }
        case "ZAM+045": {return ((Appareillage == "C") ? 11 : 0 );  }
        case "ZAM+064": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZAM+071": {return ((Appareillage == "C") ? 71 : 0 );  }
        case "ZAM+078": {return ((Appareillage == "C") ? 71 : 0 );  }
        case "ZAM+081": {return ((Appareillage == "C") ? 13 : 0 );  }
        case "ZAM+108": {return ((Appareillage == "C") ? 15 : 0 );  }
        case "ZAM+129": {return ((Appareillage == "C") ? 71 : 0 );  }
        case "ZAM+132": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZAM+146": {return ((Appareillage == "C") ? 74 : 0 );  }
        // With Appareillage "C", ZAM+152 gives 109, the largest value among the gated cases;
        // otherwise it gives 0.
        case "ZAM+152": {return ((Appareillage == "C") ? 109 : 0 );  }
        case "ZAM+153": {return ((Appareillage == "C") ? 74 : 0 );  }
        case "ZAM+209": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZAM+221": {return ((Appareillage == "C") ? 94 : 0 );  }
        case "ZAM+227": {return ((Appareillage == "C") ? 89 : 0 );  }
        case "ZAM+230": {return ((Appareillage == "C") ? 77 : 0 );  }
        case "ZAM+240": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZAM+256": {return ((Appareillage == "C") ? 86 : 0 );  }
        case "ZAM+279": {return ((Appareillage == "C") ? 83 : 0 );  }
        case "ZAM+290": {return ((Appareillage == "C") ? 18 : 0 );  }
        // QM gives 46, any other value 24.
        case "ZBE+110": {return ((ModulateurLieu == "QM") ? 46 : 24 );  }
        case "ZBM+009": {return ((Appareillage == "C") ? 34 : 0 );  }
        case "ZBM+011": {return ((Appareillage == "C") ? 36 : 0 );  }
        case "ZBM+045": {return ((Appareillage == "C") ? 86 : 0 );  }
        case "ZBM+055": {return ((Appareillage == "C") ? 109 : 0 );  }
        case "ZBM+068": {return ((Appareillage == "C") ? 28 : 0 );  }
        case "ZBM+096": {return ((Appareillage == "C") ? 34 : 0 );  }
        case "ZBM+099": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZBM+129": {return ((Appareillage == "C") ? 34 : 0 );  }
        // Unlike its gated neighbours, ZBM+131 ignores Appareillage and always returns 20.
        case "ZBM+131": {return 20; }		
        case "ZBM+146": {return ((Appareillage == "C") ? 28 : 0 );  }
        case "ZBM+153": {return ((Appareillage == "C") ? 34 : 0 );  }
        case "ZBM+166": {return ((Appareillage == "C") ? 31 : 0 );  }
        case "ZBM+181": {return ((Appareillage == "C") ? 34 : 0 );  }
        case "ZBM+183": {return ((Appareillage == "C") ? 31 : 0 );  }
        case "ZBM+209": {return 16; }		
        case "ZBM+212": {return ((Appareillage == "C") ? 17 : 0 );  }
        case "ZBM+249": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZBM+293": {return ((Appareillage == "C") ? 38 : 0 );  }
        case "ZCM+158": {return 28; }		
        // QM gives 55, otherwise 29.
        case "ZDE+297": {return ((ModulateurLieu == "QM") ? 55 : 29 );  }
        case "ZDK+032": {return 18; }		
        case "ZDM+003": {return 35; }		
        case "ZDM+005": {return ((Appareillage == "C") ? 15 : 0 );  }
        case "ZDM+011": {return ((Appareillage == "C") ? 14 : 0 );  }
        // ZDM+013 returns 35 whatever Appareillage holds, while the ZDM entries around it return 0
        // unless Appareillage is "C".
        case "ZDM+013": {return 35; }		
        case "ZDM+020": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZDM+022": {return 40; }		
        case "ZDM+023": {return ((Appareillage == "C") ? 13 : 0 );  }
        case "ZDM+033": {return ((Appareillage == "C") ? 74 : 0 );  }
        case "ZDM+035": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZDM+046": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZDM+049": {return ((Appareillage == "C") ? 18 : 0 );  }
        case "ZDM+062": {return ((Appareillage == "C") ? 15 : 0 );  }
        case "ZDM+063": {return ((Appareillage == "C") ? 13 : 0 );  }
        case "ZDM+066": {return ((Appareillage == "C") ? 17 : 0 );  }
        case "ZDM+068": {return ((Appareillage == "C") ? 13 : 0 );  }
        case "ZDM+073": {return ((Appareillage == "C") ? 13 : 0 );  }
        case "ZDM+074": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZDM+075": {return 28; }		
        case "ZDM+078": {return ((Appareillage == "C") ? 13 : 0 );  }
        case "ZDM+079": {return ((Appareillage == "C") ? 15 : 0 );  }
        case "ZDM+087": {return ((Appareillage == "C") ? 17 : 0 );  }
        case "ZDM+096": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZDM+099": {return 14; }		
        case "ZDM+108": {return 28; }		
        case "ZDM+117": {return ((Appareillage == "C") ? 13 : 0 );  }
        case "ZDM+119": {return ((Appareillage == "C") ? 15 : 0 );  }
        case "ZDM+128": {return ((Appareillage == "C") ? 42 : 0 );  }
        case "ZDM+131": {return ((Appareillage == "C") ? 17 : 0 );  }
        case "ZDM+134": {return ((Appareillage == "C") ? 11 : 0 );  }
        case "ZDM+137": {return ((Appareillage == "C") ? 11 : 0 );  }
        case "ZDM+139": {return 12; }		
        case "ZDM+144": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZDM+164": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZDM+165": {return ((Appareillage == "C") ? 11 : 0 );  }
        case "ZDM+166": {return ((Appareillage == "C") ? 11 : 0 );  }
        case "ZDM+178": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZDM+179": {return ((Appareillage == "C") ? 86 : 0 );  }
        case "ZDM+202": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZDM+215": {return ((Appareillage == "C") ? 15 : 0 );  }
        case "ZDM+225": {return ((Appareillage == "C") ? 17 : 0 );  }
        case "ZDM+228": {return ((Appareillage == "C") ? 17 : 0 );  }
        case "ZDM+230": {return ((Appareillage == "C") ? 17 : 0 );  }
        case "ZDM+231": {return ((Appareillage == "C") ? 17 : 0 );  }
        case "ZDM+232": {return 18; }		
        case "ZDM+233": {return ((Appareillage == "C") ? 17 : 0 );  }
        case "ZDM+278": {return ((Appareillage == "C") ? 15 : 0 );  }
        case "ZDM+281": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZDM+283": {return ((Appareillage == "C") ? 17 : 0 );  }
        case "ZDM+286": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZDM+288": {return 26; }		
        case "ZDM+290": {return ((Appareillage == "C") ? 13 : 0 );  }
        case "ZDQ+016": {return 23; }		
        case "ZDQ+041": {return 13; }		
        case "ZDQ+159": {return 23; }		
        case "ZDQ+262": {return 28; }		
        case "ZDR+067": {return 14; }		
        case "ZEK+221": {return 14; }		
        case "ZEM+008": {return 26; }		
        // Appareillage "C" gives 14, anything else 0.
        case "ZEM+012": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZEM+013": {return 26; }		
        case "ZEM+040": {return 12; }		
        case "ZEM+047": {return 31; }		
        case "ZEM+059": {return ((Appareillage == "C") ? 74 : 0 );  }
        case "ZEM+079": {return ((Appareillage == "C") ? 15 : 0 );  }
        case "ZEM+089": {return 29; }		
        case "ZEM+098": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZEM+111": {return ((Appareillage == "C") ? 86 : 0 );  }
        case "ZEM+116": {return ((Appareillage == "C") ? 13 : 0 );  }
        case "ZEM+128": {return 14; }		
        case "ZEM+129": {return 29; }		
        case "ZEM+133": {return 26; }		
        case "ZEM+143": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZEM+150": {return ((Appareillage == "C") ? 11 : 0 );  }
        case "ZEM+158": {return ((Appareillage == "C") ? 13 : 0 );  }
        case "ZEM+168": {return 18; }		
        case "ZEM+173": {return ((Appareillage == "C") ? 11 : 0 );  }
        case "ZEM+188": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZEM+211": {return ((Appareillage == "C") ? 17 : 0 );  }
        case "ZEM+217": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZEM+218": {return ((Appareillage == "C") ? 21 : 0 );  }
        case "ZEM+241": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZEM+258": {return 26; }		
        case "ZEM+269": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZEM+287": {return ((Appareillage == "C") ? 14 : 0 );  }
        case "ZEQ+046": {return 21; }		
        case "ZEQ+055": {return 25; }		
        case "ZEQ+120": {return 9; }		
        case "ZEQ+198": {return 21; }		
        case "ZEQ+203": {return 9; }		
        // HW or LJ gives 25, anything else 20.
        case "ZFM+242": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 25 : 20 );  }
        // HW or LJ gives 51, XH gives 151, otherwise 31.
        case "ZFM+298": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 51 :((ModulateurLieu == "XH" ) ? 151: 31) );  }
        case "ZFQ+112": {return 25; }		
        case "ZFQ+129": {return 177; }		
        // HW or LJ gives 43, XH gives 143, otherwise 23.
        case "ZFR+002": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 43 :((ModulateurLieu == "XH" ) ? 143: 23) );  }
        case "ZFR+014": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 19 : 14 );  }
        case "ZFR+073": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 19 : 14 );  }
        case "ZFR+111": {return 30; }		
        case "ZFR+137": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 19 : 14 );  }
        case "ZFR+175": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 19 : 14 );  }
        case "ZFR+213": {return 41; }		
        case "ZFT+114": {return 11; }		
        case "ZGM+105": {return 28; }		
        case "ZGM+247": {return 46; }		
        // XH gives 190 and every other value 70.
        case "ZGQ+015": {return ((ModulateurLieu == "XH") ? 190 : 70 );  }
        case "ZGQ+046": {return ((ModulateurLieu == "XH") ? 146 : 26 );  }
        // Some ZGQ cases test HW alone, not LJ: ZGQ+099 gives 88 for HW but 68 for LJ.
        case "ZGQ+099": {return ((ModulateurLieu == "HW") ? 88 : 68 );  }
        case "ZGQ+137": {return 38; }		
        // HW-only test combined with XH: HW gives 73, XH gives 173, and LJ, QM or anything else
        // gives 53.
        case "ZGQ+180": {return ((ModulateurLieu == "HW") ? 73 :((ModulateurLieu == "XH" ) ? 173: 53) );  }
        case "ZGQ+185": {return 25; }		
        case "ZGQ+217": {return 30; }		
        // HW gives 110, and every other value, LJ included, gives 90.
        case "ZGQ+248": {return ((ModulateurLieu == "HW") ? 110 : 90 );  }
        case "ZGQ+249": {return ((ModulateurLieu == "XH") ? 154 : 34 );  }
        case "ZGQ+279": {return ((ModulateurLieu == "XH") ? 169 : 49 );  }
        case "ZGQ+286": {return ((ModulateurLieu == "XH") ? 167 : 47 );  }
        case "ZGQ+287": {return 50; }		
        // HW gives 50, XH gives 150, anything else 30; LJ falls into the last group.
        case "ZGQ+294": {return ((ModulateurLieu == "HW") ? 50 :((ModulateurLieu == "XH" ) ? 150: 30) );  }
        case "ZGR+043": {return 31; }		
        // HW gives 51, otherwise 31.
        case "ZGR+044": {return ((ModulateurLieu == "HW") ? 51 : 31 );  }
        case "ZGR+054": {return 17; }		
        case "ZGR+068": {return 30; }		
        case "ZGR+255": {return ((ModulateurLieu == "HW" || ModulateurLieu == "LJ") ? 35 : 30 );  }
        case "ZGT+017": {return 13; }		
        case "ZGT+031": {return 23; }		
        case "ZGT+044": {return 13; }		
        case "ZGT+069": {return 34; }		
        case "ZGT+094": {return 23; }		
        case "ZGT+100": {return 34; }		
        case "ZGT+136": {return 23; }		
        case "ZGT+145": {return 10; }		
        case "ZGT+162": {return 34; }		
        // XH gives 131, anything else 11.
        case "ZGT+251": {return ((ModulateurLieu == "XH") ? 131 : 11 );  }
        case "ZGT+259": {return 25; }		
        case "ZGT+295": {return 15; }		
        case "ZZB+066": {return 24; }		
        case "ZZC+028": {return 105; }		
        case "ZZC+207": {return 16; }		
        case "ZZC+221": {return 12; }		
        case "ZZC+255": {return 92; }		
        case "ZZE+026": {return 120; }
        case "ZZG+250": {return 6; }		
        case "ZZM+013": {return 18; }		
        case "ZZM+051": {return 14; }		
        case "ZZM+058": {return 24; }		
        case "ZZM+066": {return 32; }
        case "ZZM+080": {return 18; }		
        case "ZZM+092": {return 23; }		
        case "ZZM+096": {return 14; }		
        case "ZZM+117": {return 14; }		
        case "ZZM+133": {return 34; }		
        case "ZZM+140": {return 14; }		
        case "ZZM+142": {return 34; }		
        case "ZZM+143": {return 45; }
        case "ZZM+159": {return 48; }		
        case "ZZM+161": {return 48; }		
        case "ZZM+175": {return 14; }		
        case "ZZM+193": {return 14; }		
        case "ZZM+216": {return 12; }		
        case "ZZM+264": {return 9; }		
        case "ZZM+291": {return 14; }		
        case "ZZQ+027": {return 82; }		
        case "ZZQ+032": {return 11; }		
        case "ZZQ+042": {return 20; }		
        case "ZZQ+044": {return 13; }		
        case "ZZQ+062": {return 20; }		
        case "ZZQ+085": {return 165; }		
        case "ZZQ+090": {return 34; }		
        // XH gives 149, otherwise 29.
        case "ZZQ+106": {return ((ModulateurLieu == "XH") ? 149 : 29 );  }
        case "ZZQ+112": {return 85; }
        case "ZZQ+140": {return ((ModulateurLieu == "XH") ? 152 : 32 );  }
        case "ZZQ+184": {return 63; }		
        // XH gives 184, otherwise 64.
        case "ZZQ+186": {return ((ModulateurLieu == "XH") ? 184 : 64 );  }
        case "ZZQ+192": {return 84; }		
        case "ZZQ+200": {return 64; }		
        case "ZZQ+242": {return 10; }		
        case "ZZQ+243": {return 66; }		
        case "ZZQ+261": {return 106; }		
        case "ZZQ+286": {return 51; }		
        // ZZQ+291 returns 240, the largest constant in this switch.
        case "ZZQ+291": {return 240; }		
        case "ZZR+018": {return 13; }		
        case "ZZR+020": {return 25; }		
        case "ZZR+026": {return 10; }		
        // This case tests LJ without HW: LJ gives 19, QM gives 15, and HW falls through to 14 like
        // any other value.
        case "ZZR+028": {return ((ModulateurLieu == "LJ") ? 19 : ((ModulateurLieu == "QM") ? 15 : 14 ));  }
        case "ZZR+038": {return 27; }		
        case "ZZR+053": {return 23; }		
        case "ZZR+063": {return 11; }		
        case "ZZR+079": {return 13; }
        case "ZZR+145": {return 27; }
        case "ZZR+227": {return 31; }		
        case "ZZR+238": {return 25; }		
        case "ZZR+287": {return 10; }		
        case "ZZR+293": {return 20; }		
        // Any Code not listed, or null, ends here. Because the Appareillage-gated cases also
        // return 0 when Appareillage is not "C", a 0 result does not by itself show that the code
        // was unknown.
        default:
          {
            return 0;
          }
      }
    }
  }
}

//ReSharper restore InconsistentNaming
