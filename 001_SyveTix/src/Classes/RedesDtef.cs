/*
 * Translates a numeric network code into a display name through one switch in the static method
 * NomeRede, with no state and no side effects. Codes 1 to 123 are contiguous, followed by 126 to
 * 131 and then 136. Every other value, including zero, negatives, 124, 125 and 132 to 135, yields
 * an empty string, never null, so a caller can detect an unknown code by testing the result for
 * emptiness.
 */
namespace SyveTix.Classes
{
    /// <summary>
    /// RedesDtef
    /// </summary>
    public static class RedesDtef
    {
        /// <summary>
        /// NomeRede
        /// </summary>
        /// <param name="CodRede"></param>
        /// <returns></returns>
        public static string NomeRede(int CodRede)
        {
            // Starting from an empty string means the method never returns null, whichever branch
            // runs; the default branch assigns the same empty value again.
            string NomeRede = string.Empty;
            // Matching is by exact integer value, with no range check and no lookup table. Adding
            // a network means adding a case with a new code, and reusing an existing code will not
            // compile, because C# rejects duplicate case labels.
            switch (CodRede)
            {
                // The first block runs from code 1 up to code 123 with no gaps. For example,
                // NomeRede(1) takes this branch, assigns the name and returns it at the single
                // exit at the end of the method.
                case 1:
                    NomeRede = "Cielo";
                    break;
                case 2:
                    NomeRede = "TEF";
                    break;
                case 3:
                    NomeRede = "Nexxera";
                    break;
                case 4:
                    NomeRede = "CooperCard";
                    break;
                case 5:
                    NomeRede = "Vida Link";
                    break;
                // This name contains accented characters, as do the names for codes 8, 35, 46, 50,
                // 51, 59, 63, 64, 70, 88 and 90. Any output that writes these names must use an
                // encoding that keeps them, such as UTF-8.
                case 6:
                    NomeRede = "Oboé";
                    break;
                case 7:
                    NomeRede = "Redecard";
                    break;
                case 8:
                    NomeRede = "PrevSaúde";
                    break;
                case 9:
                    NomeRede = "Dacasa";
                    break;
                case 10:
                    NomeRede = "Comunix";
                    break;
                case 11:
                    NomeRede = "EDM";
                    break;
                case 12:
                    NomeRede = "Paggo";
                    break;
                case 13:
                    NomeRede = "IBI Gen";
                    break;
                case 14:
                    NomeRede = "Credi-Shop";
                    break;
                case 15:
                    NomeRede = "Sicredi";
                    break;
                case 16:
                    NomeRede = "Credmais";
                    break;
                case 17:
                    NomeRede = "Amex";
                    break;
                case 18:
                    NomeRede = "Tecban";
                    break;
                case 19:
                    NomeRede = "Validata";
                    break;
                case 20:
                    NomeRede = "Ultragaz";
                    break;
                case 21:
                    NomeRede = "Fan Card";
                    break;
                case 22:
                    NomeRede = "GetNet";
                    break;
                case 23:
                    NomeRede = "Banrisul";
                    break;
                case 24:
                    NomeRede = "One Card";
                    break;
                case 25:
                    NomeRede = "IBI";
                    break;
                // Several names contain another code's name: code 26 begins with code 22's name,
                // code 95 with code 10's, code 13 with code 25's, and code 70 ends with code 46's.
                // Matching networks by name prefix or substring instead of by code can therefore
                // pick the wrong one.
                case 26:
                    NomeRede = "GetNet LAC";
                    break;
                case 27:
                    NomeRede = "Banescard";
                    break;
                case 28:
                    NomeRede = "Neus";
                    break;
                case 29:
                    NomeRede = "Central Card";
                    break;
                case 30:
                    NomeRede = "Orbitall";
                    break;
                case 31:
                    NomeRede = "Aura";
                    break;
                case 32:
                    NomeRede = "Hipercard";
                    break;
                case 33:
                    NomeRede = "UseCred";
                    break;
                case 34:
                    NomeRede = "ComproCard";
                    break;
                case 35:
                    NomeRede = "Itaú";
                    break;
                case 36:
                    NomeRede = "Bradesco";
                    break;
                case 37:
                    NomeRede = "Serasa";
                    break;
                case 38:
                    NomeRede = "Special Card";
                    break;
                case 39:
                    NomeRede = "ACSP";
                    break;
                case 40:
                    NomeRede = "Teledata";
                    break;
                case 41:
                    NomeRede = "Tivit";
                    break;
                case 42:
                    NomeRede = "CDL Rio";
                    break;
                case 43:
                    NomeRede = "Bozano";
                    break;
                case 44:
                    NomeRede = "Fininvest";
                    break;
                case 45:
                    NomeRede = "Qualycard";
                    break;
                case 46:
                    NomeRede = "Direção";
                    break;
                case 47:
                    NomeRede = "Multicheque";
                    break;
                case 48:
                    NomeRede = "Poupcard";
                    break;
                case 49:
                    NomeRede = "Sorocred";
                    break;
                case 50:
                    NomeRede = "Chq Cardápio";
                    break;
                case 51:
                    NomeRede = "Vale Refeição";
                    break;
                case 52:
                    NomeRede = "SPC Brasil";
                    break;
                case 53:
                    NomeRede = "SPC Poa";
                    break;
                case 54:
                    NomeRede = "Losango";
                    break;
                case 55:
                    NomeRede = "Zogbi";
                    break;
                case 56:
                    NomeRede = "SPC Londrina";
                    break;
                case 57:
                    NomeRede = "ACC Card";
                    break;
                case 58:
                    NomeRede = "PortalCard";
                    break;
                case 59:
                    NomeRede = "Corres Bancário";
                    break;
                case 60:
                    NomeRede = "Resomaq";
                    break;
                case 61:
                    NomeRede = "Softway";
                    break;
                case 62:
                    NomeRede = "Intellisys";
                    break;
                case 63:
                    NomeRede = "Banpará";
                    break;
                case 64:
                    NomeRede = "Evangélico";
                    break;
                case 65:
                    NomeRede = "Vale Card";
                    break;
                case 66:
                    NomeRede = "Worker Card";
                    break;
                case 67:
                    NomeRede = "Banese";
                    break;
                case 68:
                    NomeRede = "PamCard";
                    break;
                case 69:
                    NomeRede = "Telenet";
                    break;
                case 70:
                    NomeRede = "Private Direção";
                    break;
                case 71:
                    NomeRede = "Senffnet";
                    break;
                case 72:
                    NomeRede = "ChequePre";
                    break;
                // Codes 73 to 76 share the same leading word in their names and differ only in the
                // word after it.
                case 73:
                    NomeRede = "PBM ePharma";
                    break;
                case 74:
                    NomeRede = "PBM GetNet";
                    break;
                case 75:
                    NomeRede = "PBM SevenPDV";
                    break;
                case 76:
                    NomeRede = "PBM Funcional";
                    break;
                case 77:
                    NomeRede = "Sysdata";
                    break;
                case 78:
                    NomeRede = "ACPR";
                    break;
                case 79:
                    NomeRede = "Policard";
                    break;
                case 80:
                    NomeRede = "Expansiva";
                    break;
                case 81:
                    NomeRede = "Credsystem";
                    break;
                case 82:
                    NomeRede = "SmartShop";
                    break;
                case 83:
                    NomeRede = "TelecomNet";
                    break;
                case 84:
                    NomeRede = "CrediAliment";
                    break;
                case 85:
                    NomeRede = "CheckExpress";
                    break;
                case 86:
                    NomeRede = "WAPPA";
                    break;
                case 87:
                    NomeRede = "Simers";
                    break;
                case 88:
                    NomeRede = "Aut Dir Crachá";
                    break;
                case 89:
                    NomeRede = "UpSight";
                    break;
                case 90:
                    NomeRede = "Tendência";
                    break;
                case 91:
                    NomeRede = "Autorizador POS";
                    break;
                case 92:
                    NomeRede = "Accor";
                    break;
                case 93:
                    NomeRede = "Cartesys";
                    break;
                case 94:
                    NomeRede = "RV";
                    break;
                case 95:
                    NomeRede = "Comunix Visa";
                    break;
                case 96:
                    NomeRede = "DMCard";
                    break;
                // This is the only name that begins with a digit, so an alphabetical sort of the
                // names puts it before all the others.
                case 97:
                    NomeRede = "3ia";
                    break;
                case 98:
                    NomeRede = "FirstData";
                    break;
                case 99:
                    NomeRede = "SMC";
                    break;
                case 100:
                    NomeRede = "Febraban";
                    break;
                case 101:
                    NomeRede = "Siga Cred";
                    break;
                case 102:
                    NomeRede = "Guedes Card";
                    break;
                case 103:
                    NomeRede = "BR Premmia";
                    break;
                case 104:
                    NomeRede = "Trel";
                    break;
                // This is the only name that starts with a lowercase letter, so an ordinal string
                // comparison sorts it after every name with an uppercase initial.
                case 105:
                    NomeRede = "epay";
                    break;
                case 106:
                    NomeRede = "ICI";
                    break;
                case 107:
                    NomeRede = "Netpoints";
                    break;
                case 108:
                    NomeRede = "Algorix";
                    break;
                case 109:
                    NomeRede = "Borba Card";
                    break;
                case 110:
                    NomeRede = "Givex";
                    break;
                case 111:
                    NomeRede = "Elavon";
                    break;
                case 112:
                    NomeRede = "OrgCard";
                    break;
                case 113:
                    NomeRede = "CSU";
                    break;
                case 114:
                    NomeRede = "ECX Card";
                    break;
                case 115:
                    NomeRede = "Brasil Card";
                    break;
                case 116:
                    NomeRede = "Nalin";
                    break;
                case 117:
                    NomeRede = "Libercard";
                    break;
                case 118:
                    NomeRede = "Smart.Net";
                    break;
                case 119:
                    NomeRede = "Mettacard";
                    break;
                case 120:
                    NomeRede = "Rodobens";
                    break;
                case 121:
                    NomeRede = "Global Payments";
                    break;
                case 122:
                    NomeRede = "Sollus";
                    break;
                case 123:
                    NomeRede = "Now Prepay";
                    break;
                // Codes 124 and 125 have no case, so they fall through to the default branch and
                // return an empty string. The second block starts here and runs to 131.
                case 126:
                    NomeRede = "Nutricash";
                    break;
                case 127:
                    NomeRede = "Stone";
                    break;
                case 128:
                    NomeRede = "Ecopag";
                    break;
                case 129:
                    NomeRede = "Cabal";
                    break;
                case 130:
                    NomeRede = "Tribanco";
                    break;
                case 131:
                    NomeRede = "Biz";
                    break;
                // Codes 132 to 135 are skipped in the same way, which makes 136 the highest code
                // that returns a name. NomeRede(137), or any larger value, returns an empty
                // string.
                case 136:
                    NomeRede = "Sipag";
                    break;
                // Catches every unlisted code, including 0 and negative values. It assigns an
                // empty string rather than null or placeholder text, so an unknown code produces
                // blank text.
                default:
                    NomeRede = "";
                    break;
            }

            // Returns whatever name the matching branch assigned. There is no exception path, so
            // every int input produces a result.
            return NomeRede;
        }
    }
}
