/*
 * Converts process-measurement values between numeric unit codes in two styles. The first style is
 * a set of static switch methods: each casts an int code to Unit_Code and scales, shifts or
 * inverts the value into or out of one base unit per quantity (Fahrenheit, g/cm3, kg/m3, lb/ft3,
 * kg/L, g/s, kg/s, psi, L/s). ConvertToUnit chooses one of these converters by code range, and the
 * GetSpecialUnit… methods first combine a time code and a base mass or volume code into one rate
 * code. The second style is table-driven: the static constructor fills UnitConversionTables once,
 * and ConvertToCommon looks up a factor and a method by table name and code, then applies a
 * scalar, a bias or FunctionConversion in the requested direction. Unknown codes throw
 * NotImplementedException in the switch style but pass through unchanged in the table style.
 */
using System;
using System.Collections.Generic;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Every member is static and no instance state exists. The only shared state is the
    /// conversion-table dictionary, which code in this class writes only from the static
    /// constructor.
    /// </summary>
    public class MmiUtility
    {
        /// <summary>
        /// Maps a table name such as "PressureConversion" to a dictionary keyed by numeric unit
        /// code. In each entry, First holds the factor or bias and Second holds the
        /// UnitConversionMethod, as ConvertToCommon reads them. Keys use the default string
        /// comparer, so names must match exactly and with the same case. ConvertToCommon checks the
        /// name before lookup. GetConversionMethod indexes directly and would throw
        /// KeyNotFoundException for an unknown name.
        /// </summary>
        private static Dictionary<string, Dictionary<int, Tuple<float, UnitConversionMethod>>> UnitConversionTables =
                                     new Dictionary<string, Dictionary<int, Tuple<float, UnitConversionMethod>>>();

        static MmiUtility()
        {
            // The static constructor runs once, before first use of any member, so the tables are
            // complete before ConvertToCommon can read them. A duplicate key in any initializer or
            // Add call would raise an ArgumentException here. That exception would surface as
            // TypeInitializationException and make every member of MmiUtility unusable, including
            // the switch methods that never touch the tables.
            InitalizeUnitTables();
        }

        #region conversion for data formatting

        /// <summary>
        /// Converts a temperature in the unit named by nUnitsCode to Fahrenheit. Example: 100 in
        /// TU_CELSIUS gives 100 × 1.7999999523162842 + 32 ≈ 212. For 373.15 in TU_KELVIN, the code
        /// first subtracts 273.1499938964844 to get about 100, then scales the same way to about
        /// 212. TU_RANKINE only shifts by 459.69000244140625, so 671.69 also gives about 212.
        /// ConvertToUnit sends codes 32 to 35 here.
        /// </summary>
        public static double ConvertTemp2Fahrenheit(double sfpValue, int nUnitsCode)
        {
            
            double flChangeValue = 0.0;
            // Casting an int to an enum never throws in C#, so a code with no matching member
            // simply reaches the default case and raises NotImplementedException. Every other path
            // assigns flChangeValue, so its initial 0.0 is never returned.
            switch ((Unit_Code)nUnitsCode)
            {
                    //convert from celsius
                case Unit_Code.TU_CELSIUS:
                    flChangeValue = (sfpValue * 1.7999999523162842 + 32.0);
                    break;
                case Unit_Code.TU_FAHRENHEIT:
                    flChangeValue = sfpValue;
                    break;
                case Unit_Code.TU_KELVIN:
                    flChangeValue = (sfpValue - 273.1499938964844) * 1.7999999523162842 + 32.0;
                    break;
                case Unit_Code.TU_RANKINE:
                    flChangeValue = sfpValue - 459.69000244140625;
                    break;
                default:
                    throw new NotImplementedException();
            }
            return flChangeValue;
        }

        /// <summary>
        /// Converts a Fahrenheit value back into the four temperature units that
        /// ConvertTemp2Fahrenheit accepts. Example: 212 to TU_CELSIUS is (212 − 32) ×
        /// 0.5554999709129333 ≈ 99.99. Example: 32 to TU_KELVIN is 32 × 0.5554999709129333 +
        /// 255.3721923828125 ≈ 273.15. The factor here and the one in ConvertTemp2Fahrenheit do not
        /// multiply to exactly 1, so a value sent through both methods comes back close to, but not
        /// bit-for-bit equal to, the start.
        /// </summary>
        public static double ConvertFahrenheit2Temp(double sfpValue, int nUnitsCode)
        {
            double flChangeValue = 0.0;

            switch ((Unit_Code)nUnitsCode)
            {
                case Unit_Code.TU_CELSIUS:
                    flChangeValue = (sfpValue - 32) * 0.5554999709129333;
                    break;
                case Unit_Code.TU_FAHRENHEIT:
                    flChangeValue = sfpValue;
                    break;
                case Unit_Code.TU_KELVIN:
                    flChangeValue = sfpValue * 0.5554999709129333 + 255.3721923828125;
                    break;
                case Unit_Code.TU_RANKINE:
                    flChangeValue = sfpValue + 459.69000244140625;
                    break;
                default:
                    throw new NotImplementedException();
            }


            return sfpValue = flChangeValue;
        }

        /////////////////////////////////////////////////////////////////////////
        // conversion from a density in Gram/cm3 (GCM3) to selected unit     
        // 
        // 	
        //	Citation:	This function was taken from the Micro Motion 1700
        //				communications reference manual.
        /////////////////////////////////////////////////////////////////////////
        static public double ConvertGPerCC2Density(double sfpValue, int nUnitsCode)
        {

            double flChangeValue = 0.0;
            // Scales a density given in g/cm3 into the unit of nUnitsCode. Example: 1.0 g/cm3
            // gives 1000 for DU_KG_PER_CUMETER, 62.42795944213867 for DU_POUNDS_PER_CUFT and
            // 8.345399856567383 for DU_POUNDS_PER_USGAL. DU_GRAMS_PER_MILLILITER and
            // DU_KG_PER_LITER keep the value, because both equal g/cm3 numerically.
            switch ((Unit_Code)nUnitsCode)
            {
                // For 1.0 g/cm3, DU_SG gives 1.0009900331497192. That is close to the reciprocal
                // of the 0.9990119934082031 that ConvertDensity2GramPerCm3 uses for the same code,
                // so the two methods roughly undo each other for SG.
                case Unit_Code.DU_SG:

                    flChangeValue = sfpValue * 1.0009900331497192;
                    break;
                case Unit_Code.DU_GRAMS_PER_CUCENTIMETER:

                    flChangeValue = sfpValue;
                    break;
                case Unit_Code.DU_KG_PER_CUMETER:

                    flChangeValue = (sfpValue * 1000);
                    break;
                case Unit_Code.DU_POUNDS_PER_USGAL:

                    flChangeValue = (sfpValue * 8.345399856567383);
                    break;
                case Unit_Code.DU_POUNDS_PER_CUFT:

                    flChangeValue = (sfpValue * 62.42795944213867);
                    break;
                case Unit_Code.DU_GRAMS_PER_MILLILITER:

                    flChangeValue = (sfpValue * 1);
                    break;

                case Unit_Code.DU_KG_PER_LITER:

                    flChangeValue = (sfpValue * 1);
                    break;

                case Unit_Code.DU_GRAMS_PER_LITER:

                    flChangeValue = (sfpValue * 1000);
                    break;
                case Unit_Code.DU_POUNDS_PER_CUINCH:

                    flChangeValue = (sfpValue * 0.03612999990582466);
                    break;
                case Unit_Code.DU_SHORT_TONS_PER_CUYD:

                    flChangeValue = (sfpValue * 0.8427799940109253);
                    break;
                case Unit_Code.DU_DEGRESS_API:

                    // Degrees API is not proportional to density, so this case divides instead of
                    // multiplying: 1.0 g/cm3 gives 141.36019897460938 / 1.0 − 131.5 ≈ 9.86. A zero
                    // input skips the division and returns the initial 0.0 rather than infinity.
                    // Negative inputs are not guarded and give results below −131.5.
                    if (sfpValue != 0)
                        flChangeValue = (141.36019897460938 / sfpValue) - 131.50;
                    break;
                default:
                    throw new NotImplementedException();
            }
            return flChangeValue;
        }

        /// <summary>
        /// Converts a density in the unit of nUnitsCode into kg/m3. ConvertToUnit routes codes 90
        /// to 104 here. Example: 62.43 DU_POUNDS_PER_CUFT gives 62.43 × 16.018463134765625 ≈
        /// 1000.0, and 1.0 DU_GRAMS_PER_CUCENTIMETER gives 1000. Unknown codes throw
        /// NotImplementedException.
        /// </summary>
        static public double ConvertDensity2KgPerM3(double sfpValue, int nUnitsCode)
        {

            double densityValue = 0;
            switch ((Unit_Code)nUnitsCode)
            {
                // DU_SG uses 999.0120239257812, so SG 1.0 maps to about 999.01 kg/m3 rather than
                // 1000. ConvertKgPerCuM2Density divides by the same number, so the two methods
                // return an SG value to itself.
                case Unit_Code.DU_SG:

                    densityValue = sfpValue * 999.0120239257812;
                    break;
                case Unit_Code.DU_GRAMS_PER_CUCENTIMETER:

                    densityValue = (sfpValue * 1000);
                    break;
                case Unit_Code.DU_KG_PER_CUMETER:

                    densityValue = sfpValue;
                    break;
                case Unit_Code.DU_POUNDS_PER_USGAL:

                    densityValue = (sfpValue * 119.82643127441406);
                    break;
                case Unit_Code.DU_POUNDS_PER_CUFT:

                    densityValue = (sfpValue * 16.018463134765625);
                    break;
                case Unit_Code.DU_GRAMS_PER_MILLILITER:

                    densityValue = (sfpValue * 1000);
                    break;
                case Unit_Code.DU_KG_PER_LITER:

                    densityValue = (sfpValue * 1000);
                    break;

                case Unit_Code.DU_GRAMS_PER_LITER:

                    densityValue = sfpValue;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUINCH:

                    densityValue = (sfpValue * 27679.904296875);
                    break;
                case Unit_Code.DU_SHORT_TONS_PER_CUYD:

                    densityValue = (sfpValue * 1186.5528564453125);
                    break;
                case Unit_Code.DU_DEGRESS_API:

                    // Example: 10 °API gives 1000 × 141.36019897460938 / 141.5 ≈ 999.0 kg/m3. The
                    // guard tests exact equality, so only exactly −131.5 returns the initial 0.
                    // Inputs very close to it still divide and give very large magnitudes.
                    if (sfpValue != -131.50)
                        densityValue = 1000 * (141.36019897460938 / (sfpValue + 131.50));
                    break;

                default:
                    throw new NotImplementedException();
            }
            return densityValue;
        }

        /// <summary>
        /// Converts a kg/m3 value into the unit of nUnitsCode, the opposite direction from
        /// ConvertDensity2KgPerM3. Example: 1000 kg/m3 gives 1000 / 999.0120239257812 ≈ 1.001 for
        /// DU_SG and 1000 × 0.0010000000474974513 ≈ 1.0 for DU_GRAMS_PER_CUCENTIMETER. Unknown
        /// codes throw NotImplementedException.
        /// </summary>
        static public double ConvertKgPerCuM2Density(double sfpValue, int nUnitsCode)
        {

            double densityValue = 0;
            switch ((Unit_Code)nUnitsCode)
            {
                case Unit_Code.DU_SG:

                    densityValue = (sfpValue / 999.0120239257812);
                    break;
                case Unit_Code.DU_GRAMS_PER_CUCENTIMETER:

                    densityValue = (sfpValue * 0.0010000000474974513);
                    break;
                case Unit_Code.DU_KG_PER_CUMETER:

                    densityValue = sfpValue;
                    break;
                case Unit_Code.DU_POUNDS_PER_USGAL:

                    densityValue = (sfpValue * 0.008349999785423279);
                    break;
                case Unit_Code.DU_POUNDS_PER_CUFT:

                    densityValue = (sfpValue * 0.0624300017952919);
                    break;
                case Unit_Code.DU_GRAMS_PER_MILLILITER:

                    densityValue = (sfpValue * 0.0010000000474974513);
                    break;
                case Unit_Code.DU_KG_PER_LITER:

                    densityValue = (sfpValue * 0.0010000000474974513);
                    break;

                // Grams per litre and kilograms per cubic metre are numerically equal, so this
                // case and DU_KG_PER_CUMETER both return the input unchanged.
                case Unit_Code.DU_GRAMS_PER_LITER:

                    densityValue = sfpValue;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUINCH:

                    densityValue = (sfpValue * 0.000039999998989515007);
                    break;
                case Unit_Code.DU_SHORT_TONS_PER_CUYD:

                    densityValue = (sfpValue * 0.0008399999933317304);
                    break;
                case Unit_Code.DU_DEGRESS_API:

                    // The numerator 141360.203125 is close to 1000 times the 141.36019897460938
                    // used elsewhere, which accounts for the kg/m3 input. Example: 1000 kg/m3
                    // gives 141.3602 − 131.5 ≈ 9.86, the same as ConvertGPerCC2Density gives for
                    // 1.0 g/cm3. A zero input returns 0 instead of dividing.
                    if (sfpValue != 0)
                        densityValue = (141360.203125 / sfpValue - 131.50);
                    break;

                default:
                    throw new NotImplementedException();
            }
            return densityValue;
        }

        /// <summary>
        /// Converts a density into g/cm3 and passes the result out through densityValue. Every path
        /// that returns yields true, because unknown codes throw instead of returning false.
        /// Example: 62.43 DU_POUNDS_PER_CUFT gives 62.43 × 0.016019999980926514 ≈ 1.000. The
        /// factors equal those in ConvertDensity2KGPerL, since g/cm3 and kg/L are numerically the
        /// same.
        /// </summary>
        static public bool ConvertDensity2GramPerCm3(double sfpValue, int nUnitsCode, out double densityValue)
        {
            bool validValue = true;
            double dValue = 0;
            switch ((Unit_Code)nUnitsCode)
            {
                case Unit_Code.DU_SG:

                    dValue = sfpValue * .9990119934082031;
                    break;
                case Unit_Code.DU_GRAMS_PER_CUCENTIMETER:

                    dValue = sfpValue;
                    break;
                case Unit_Code.DU_KG_PER_CUMETER:

                    dValue = sfpValue * .001000000047497451;
                    break;
                case Unit_Code.DU_POUNDS_PER_USGAL:

                    dValue = sfpValue * .11982999742031097;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUFT:

                    dValue = sfpValue * .016019999980926514;
                    break;
                case Unit_Code.DU_GRAMS_PER_MILLILITER:

                    dValue = sfpValue * 1;
                    break;

                case Unit_Code.DU_KG_PER_LITER:

                    dValue = sfpValue * 1;
                    break;

                case Unit_Code.DU_GRAMS_PER_LITER:

                    dValue = sfpValue * .001000000047497451;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUINCH:

                    dValue = sfpValue * 27.679899215698242;
                    break;
                case Unit_Code.DU_SHORT_TONS_PER_CUYD:

                    dValue = sfpValue * 1.1865500211715698;
                    break;
                case Unit_Code.DU_DEGRESS_API:

                    // Example: 10 °API gives 141.36019897460938 / 141.5 ≈ 0.999 g/cm3. Exactly
                    // −131.5 leaves dValue at 0, and that 0 is still reported with a true result.
                    if (sfpValue != (-131.50))
                        dValue = 1 * (141.36019897460938 / (sfpValue + 131.50));
                    break;

                default:
                    throw new NotImplementedException();
            }
            // The out parameter is assigned only here, after the switch, so every normal return
            // sets it. When the default case throws, the method never completes, and the caller
            // gets no value.
            densityValue = sfpValue = dValue;
            return validValue;
        }

        /// <summary>
        /// Converts a density into lb/ft3 and passes it out through densityValue, with a true
        /// result on every completed path. Example: 1.0 DU_GRAMS_PER_CUCENTIMETER gives
        /// 62.42795944213867. Example: 1 DU_POUNDS_PER_CUINCH gives 1728, because a cubic foot
        /// holds 12 × 12 × 12 cubic inches. Unknown codes throw before densityValue is set.
        /// </summary>
        static public bool ConvertDensity2LbPerCuFt(double sfpValue, int nUnitsCode, out double densityValue)
        {
            bool validValue = true;
            double dValue = 0;
            switch ((Unit_Code)nUnitsCode)
            {
                case Unit_Code.DU_SG:

                    dValue = sfpValue * 62.49150848388672;
                    break;
                case Unit_Code.DU_GRAMS_PER_CUCENTIMETER:

                    dValue = sfpValue * 62.42795944213867;
                    break;
                case Unit_Code.DU_KG_PER_CUMETER:

                    dValue = sfpValue * 0.0624300017952919;
                    break;
                case Unit_Code.DU_POUNDS_PER_USGAL:

                    dValue = sfpValue * 7.480526924133301;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUFT:

                    dValue = sfpValue;
                    break;
                case Unit_Code.DU_GRAMS_PER_MILLILITER:

                    dValue = sfpValue * 62.42802047729492;
                    break;

                case Unit_Code.DU_KG_PER_LITER:

                    dValue = sfpValue * 62.42795944213867;
                    break;

                case Unit_Code.DU_GRAMS_PER_LITER:

                    dValue = sfpValue * 0.0624300017952919;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUINCH:

                    dValue = sfpValue * 1728;
                    break;
                case Unit_Code.DU_SHORT_TONS_PER_CUYD:

                    dValue = sfpValue * 74.07408142089844;
                    break;
                case Unit_Code.DU_DEGRESS_API:

                    // Example: 10 °API gives 8824.8291015625 / (10 + 131.5) ≈ 62.37 lb/ft3.
                    // Exactly −131.5 leaves the result at 0.
                    if (sfpValue != (-131.50))
                        dValue = 8824.8291015625 / (sfpValue + 131.50);
                    break;

                default:
                    throw new NotImplementedException();
            }
            densityValue = sfpValue = dValue;
            return validValue;
        }

        /// <summary>
        /// Converts a lb/ft3 value into the unit of nUnitsCode, the reverse of
        /// ConvertDensity2LbPerCuFt. Example: 62.43 lb/ft3 gives 62.43 × 16.01849937438965 ≈ 1000.0
        /// for DU_KG_PER_CUMETER and 62.43 × 0.016019999980926514 ≈ 1.000 for
        /// DU_GRAMS_PER_CUCENTIMETER. Unknown codes throw NotImplementedException.
        /// </summary>
        static public double ConvertLbPerCuFt2Density(double sfpValue, int nUnitsCode)
        {

            double density = 0;
            switch ((Unit_Code)nUnitsCode)
            {
                case Unit_Code.DU_SG:

                    density = sfpValue * 0.01600000075995922;
                    break;
                case Unit_Code.DU_GRAMS_PER_CUCENTIMETER:

                    density = sfpValue * 0.016019999980926514;
                    break;
                case Unit_Code.DU_KG_PER_CUMETER:

                    density = sfpValue * 16.01849937438965;
                    break;
                case Unit_Code.DU_POUNDS_PER_USGAL:

                    density = sfpValue * 0.13368000090122223;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUFT:

                    density = sfpValue;
                    break;
                case Unit_Code.DU_GRAMS_PER_MILLILITER:

                    density = sfpValue * 0.016019999980926514;
                    break;

                case Unit_Code.DU_KG_PER_LITER:

                    density = sfpValue * 0.016019999980926514;
                    break;

                case Unit_Code.DU_GRAMS_PER_LITER:

                    density = sfpValue * 16.01845932006836;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUINCH:

                    density = sfpValue * 0.0005799999926239252;
                    break;
                case Unit_Code.DU_SHORT_TONS_PER_CUYD:

                    density = sfpValue * 0.013500000350177288;
                    break;
                case Unit_Code.DU_DEGRESS_API:

                    // This case inverts the API case of ConvertDensity2LbPerCuFt. Example: 62.37
                    // lb/ft3 gives 8824.8291015625 / 62.37 − 131.5 ≈ 10. A zero input skips the
                    // division and returns 0.
                    if (sfpValue != 0)
                        density = 8824.8291015625 / sfpValue - 131.50;
                    break;

                default:
                    throw new NotImplementedException();
            }
            return sfpValue = density;
        }

        /// <summary>
        /// Converts a mass-flow rate into g/s, and ConvertToUnit routes codes 70 to 88 here.
        /// Example: 1 MU_KG_PER_MIN gives 16.66670036315918 g/s, and 1 MU_LB_PER_SEC gives
        /// 453.5923767089844 g/s. The switch has no case for MU_GM_PER_DAY, MU_MT_PER_SEC,
        /// MU_STON_PER_SEC, MU_LTON_PER_SEC or MU_LTON_PER_MIN. Those codes throw
        /// NotImplementedException here, even though ConvertMass2KGPerSec accepts them.
        /// </summary>
        static public double ConvertMass2GPerSec(double sfpValue, int nUnitsCode)
        {
            double changeValue = 0;
            switch ((Unit_Code)nUnitsCode)
            {
                case Unit_Code.MU_GM_PER_SEC:

                    changeValue = sfpValue;
                    break;
                case Unit_Code.MU_GM_PER_MIN:

                    changeValue = sfpValue * 0.016669999808073044;
                    break;
                case Unit_Code.MU_GM_PER_HR:

                    changeValue = sfpValue * 0.0002800000074785203;
                    break;
                case Unit_Code.MU_KG_PER_SEC:

                    changeValue = sfpValue * 1000;
                    break;
                case Unit_Code.MU_KG_PER_MIN:

                    changeValue = sfpValue * 16.66670036315918;
                    break;
                case Unit_Code.MU_KG_PER_HR:

                    changeValue = sfpValue * 0.2777799963951111;
                    break;
                case Unit_Code.MU_KG_PER_DAY:

                    // The per-day factors carry only a few significant digits. For example, 86400
                    // kg/day gives 86400 × 0.01157000008970499 ≈ 999.648 g/s.
                    changeValue = (sfpValue * 0.01157000008970499);
                    break;
                case Unit_Code.MU_MT_PER_MIN:

                    changeValue = (sfpValue * 16666.666015625);
                    break;
                case Unit_Code.MU_MT_PER_HR:

                    changeValue = (sfpValue * 277.77777099609375);
                    break;
                case Unit_Code.MU_MT_PER_DAY:

                    changeValue = (sfpValue * 11.57406997680664);
                    break;
                case Unit_Code.MU_LB_PER_SEC:

                    changeValue = (sfpValue * 453.5923767089844);
                    break;
                case Unit_Code.MU_LB_PER_MIN:

                    changeValue = (sfpValue * 7.559869766235352);
                    break;
                case Unit_Code.MU_LB_PER_HR:

                    changeValue = (sfpValue * 0.12599000334739685);
                    break;
                case Unit_Code.MU_LB_PER_DAY:

                    changeValue = (sfpValue * 0.005249999929219484);
                    break;
                case Unit_Code.MU_STON_PER_MIN:

                    changeValue = (sfpValue * 15111.974609375);
                    break;
                case Unit_Code.MU_STON_PER_HR:

                    changeValue = (sfpValue * 251.99575805664062);
                    break;
                case Unit_Code.MU_STON_PER_DAY:

                    changeValue = (sfpValue * 10.4998197555542);
                    break;
                case Unit_Code.MU_LTON_PER_HR:

                    changeValue = (sfpValue * 282.2352600097656);
                    break;
                case Unit_Code.MU_LTON_PER_DAY:

                    changeValue = (sfpValue * 11.75979995727539);
                    break;

                default:
                    throw new NotImplementedException();

            }
            return changeValue;
        }

        /// <summary>
        /// Converts a pressure into psi, and ConvertToUnit routes codes 1 to 14, 145 and 237 to 239
        /// here. Example: 1 PU_BAR gives 14.503780364990234 psi, and 100 PU_KPA gives about 14.504
        /// psi. Some pairs share one factor in this switch: PU_MM_HG_0_DEG_C and PU_TORR, and the
        /// 68 °F and 4 °C water-column codes of the same length unit.
        /// </summary>
        static public double ConvertPressure2Psi(double sfpValue, int nUnitsCode)
        {

            double changeValue = 0;
            switch ((Unit_Code)nUnitsCode)
            {
                case Unit_Code.PU_IN_H20_68_DEG_F:

                    changeValue = (sfpValue * 0.036010000854730606);
                    break;
                case Unit_Code.PU_IN_HG_0_DEG_C:

                    changeValue = (sfpValue * 0.49114999175071716);
                    break;
                case Unit_Code.PU_FT_H20_68_DEG_F:

                    changeValue = (sfpValue * 0.4335300028324127);
                    break;
                case Unit_Code.PU_MM_H20_68_DEG_F:

                    changeValue = (sfpValue * 0.0014199999859556556);
                    break;
                case Unit_Code.PU_MM_HG_0_DEG_C:

                    changeValue = (sfpValue * 0.019339999184012413);
                    break;
                case Unit_Code.PU_PSI:

                    changeValue = (sfpValue);
                    break;
                case Unit_Code.PU_BAR:

                    changeValue = (sfpValue * 14.503780364990234);
                    break;
                case Unit_Code.PU_MBAR:

                    changeValue = (sfpValue * 0.01450399961322546);
                    break;
                case Unit_Code.PU_GRAM_PER_CM2:

                    changeValue = (sfpValue * 0.014220000244677067);
                    break;
                case Unit_Code.PU_KG_PER_CM2:

                    changeValue = (sfpValue * 14.223569869995117);
                    break;
                case Unit_Code.PU_PA:

                    changeValue = (sfpValue * 0.00014503774582408369);
                    break;
                case Unit_Code.PU_KPA:

                    changeValue = (sfpValue * 0.14504000544548035);
                    break;
                case Unit_Code.PU_TORR:

                    changeValue = (sfpValue * 0.019339999184012413);
                    break;
                case Unit_Code.PU_ATM:

                    changeValue = (sfpValue * 14.696160316467285);
                    break;
                case Unit_Code.PU_IN_H20_60_DEG_F:

                    changeValue = (sfpValue * 0.03609199821949005);
                    break;
                case Unit_Code.PU_MPA:

                    changeValue = (sfpValue * 145.13787841796875);
                    break;
                case Unit_Code.PU_IN_H20_4_DEG_C:

                    changeValue = (sfpValue * 0.036010000854730606);
                    break;
                case Unit_Code.PU_MM_H20_4_DEG_C:

                    changeValue = (sfpValue * 0.0014199999859556556);
                    break;

                default:
                    throw new NotImplementedException();
            }
            return changeValue;
        }

        /// <summary>
        /// Converts a psi value back into the pressure unit of nUnitsCode, in place through the ref
        /// parameter. The result is true on every completed path. Example: 14.5038 psi with PU_BAR
        /// gives 14.5038 × 0.06894999742507935 ≈ 1.0000. Example: 1 psi with PU_KPA gives
        /// 6.8947601318359375.
        /// </summary>
        static public bool ConvertPsi2Pressure(ref double sfpValue, int nUnitsCode)
        {

            bool validValue = true;
            double dValue = 0;
            switch ((Unit_Code)nUnitsCode)
            {
                case Unit_Code.PU_IN_H20_68_DEG_F:

                    dValue = sfpValue * 27.772920608520508;
                    break;
                case Unit_Code.PU_IN_HG_0_DEG_C:

                    dValue = (sfpValue * 2.0360400676727295);
                    break;
                case Unit_Code.PU_FT_H20_68_DEG_F:

                    dValue = (sfpValue * 2.306649923324585);
                    break;
                case Unit_Code.PU_MM_H20_68_DEG_F:

                    dValue = (sfpValue * 704.225341796875);
                    break;
                case Unit_Code.PU_MM_HG_0_DEG_C:

                    dValue = (sfpValue * 51.71432876586914);
                    break;
                case Unit_Code.PU_PSI:

                    dValue = (sfpValue);
                    break;
                case Unit_Code.PU_BAR:

                    dValue = (sfpValue * 0.06894999742507935);
                    break;
                case Unit_Code.PU_MBAR:

                    dValue = (sfpValue * 68.94757080078125);
                    break;
                case Unit_Code.PU_GRAM_PER_CM2:

                    dValue = (sfpValue * 70.30864715576172);
                    break;
                case Unit_Code.PU_KG_PER_CM2:

                    dValue = (sfpValue * .07030999660491943);
                    break;
                case Unit_Code.PU_PA:

                    dValue = (sfpValue * 6894.7568359375);
                    break;
                case Unit_Code.PU_KPA:

                    dValue = (sfpValue * 6.8947601318359375);
                    break;
                case Unit_Code.PU_TORR:

                    dValue = (sfpValue * 51.71506881713867);
                    break;
                case Unit_Code.PU_ATM:

                    dValue = (sfpValue * 0.06804999709129333);
                    break;
                case Unit_Code.PU_IN_H20_60_DEG_F:

                    dValue = (sfpValue * 27.70697021484375);
                    break;
                case Unit_Code.PU_MPA:

                    dValue = (sfpValue * 0.006889999844133854);
                    break;
                case Unit_Code.PU_IN_H20_4_DEG_C:

                    dValue = (sfpValue * 27.679899215698242);
                    break;
                case Unit_Code.PU_MM_H20_4_DEG_C:

                    dValue = (sfpValue * 704.225341796875);
                    break;

                default:
                    throw new NotImplementedException();
            }
            // The caller's variable is written only after a case has produced dValue. When the
            // default case throws, the caller keeps its original value.
            sfpValue = dValue;
            return validValue;
        }

        /// <summary>
        /// Chooses a converter from the numeric range of unitCode and returns the value in that
        /// family's base unit: mass flow to g/s, density to kg/m3, pressure to psi, temperature to
        /// Fahrenheit. The ranges do not overlap, so each code reaches at most one converter. Codes
        /// 89 and 105, and every code outside the listed ranges, throw NotImplementedException. So
        /// does any code inside a range that the chosen converter's switch has no case for.
        /// </summary>
        static public double ConvertToUnit(string variableUnitCode, double value, int unitCode)
        {
            double convertedValue = 0;
            // The first two tests use strict inequalities, so they cover 70–88 and 90–104. The
            // pressure and temperature tests include both ends.
            if ((unitCode > 69) && (unitCode < 89))
            {
                convertedValue = MmiUtility.ConvertMass2GPerSec(value, unitCode);
            }
            else if ((unitCode > 89) && (unitCode < 105))
            {
                convertedValue = MmiUtility.ConvertDensity2KgPerM3(value, unitCode);
            }
            else if (((unitCode >= 1) && (unitCode <= 14)) ||
                (unitCode == 145) ||
                (unitCode >= 237 && unitCode <= 239))
            {
                convertedValue = MmiUtility.ConvertPressure2Psi(value, unitCode);
            }
            else if ((unitCode >= 32) && (unitCode <= 35))
            {

                convertedValue = MmiUtility.ConvertTemp2Fahrenheit(value, unitCode);
            }
            else
                throw new NotImplementedException();
            return convertedValue;
        }


        /// <summary>
        /// Returns the interval in milliseconds for the given unit. MILLISECONDS and any unit
        /// without a case pass interval through unchanged. Example: 5 MINUTES gives 300000. The
        /// products use int arithmetic, so unless the build enables checked arithmetic, a result
        /// past int.MaxValue wraps around. HOURS overflows from 597 upward, MINUTES from 35792, and
        /// SECONDS from 2147484. The initial 1000 is never returned, because every path assigns.
        /// </summary>
        public static int GetTimeInterval(int interval, TimeUnitTypeInfo unit)
        {
            int timeInterval = 1000;
            switch (unit)
            {
                case TimeUnitTypeInfo.MILLISECONDS:
                    timeInterval = interval;
                    break;
                case TimeUnitTypeInfo.SECONDS:
                    timeInterval = interval * 1000;
                    break;
                case TimeUnitTypeInfo.MINUTES:
                    timeInterval = interval * 60000;
                    break;
                case TimeUnitTypeInfo.HOURS:
                    timeInterval = interval * 3600000;
                    break;
                default:
                    timeInterval = interval;
                    break;
            }
            return timeInterval;
        }


        /// <summary>
        /// This methos is used to convert to common Volume flow unit.
        /// The common volume flow unit here is liter/sec
        /// </summary>
        /// <param name="sfpValue">The input Volume value</param>
        /// <param name="nUnitsCode">The Unit code</param>
        /// <returns>the value in the common volume flow unit, liter/sec</returns>
        public static double ConvertVolume2LiterPerSec(double sfpValue, int nUnitsCode)
        {
            // Standard and normal volume codes (SCF, NL, SL, NM3, SM3) share a case with their
            // plain counterparts, so they return the same figure with no pressure or temperature
            // correction. Example: 60 VU_L_PER_MIN gives 60 × 0.016669999808073044 ≈ 1.0002 L/s,
            // and 1 VU_M3_PER_SEC gives 1000 L/s. Unlisted codes throw NotImplementedException.
            double changeValue = 0.0;
            switch ((Unit_Code)nUnitsCode)
            {
                //barrel
                case Unit_Code.VU_B_PER_SEC:

                    changeValue = sfpValue * 158.98728942871094;
                    break;
                case Unit_Code.VU_B_PER_MIN:

                    changeValue = sfpValue * 2.649790048599243;
                    break;
                case Unit_Code.VU_B_PER_HR:

                    changeValue = sfpValue * 0.044160000979900360;
                    break;
                case Unit_Code.VU_B_PER_DAY:

                    changeValue = sfpValue * 0.00184;
                    break;
                case Unit_Code.VU_BB_PER_SEC:

                    changeValue = sfpValue * 117.3479995727539;
                    break;
                case Unit_Code.VU_BB_PER_MIN:

                    changeValue = sfpValue * 1.9558000564575195;
                    break;
                case Unit_Code.VU_BB_PER_HR:

                    changeValue = sfpValue * 0.032590001821517944;
                    break;
                case Unit_Code.VU_BB_PER_DAY:

                    changeValue = sfpValue * 0.0013500000350177288;
                    break;
                //Cubic Feet
                case Unit_Code.VU_FT3_PER_SEC:
                case Unit_Code.VU_SCF_PER_SEC:

                    changeValue = sfpValue * 28.316850662231445;
                    break;
                case Unit_Code.VU_FT3_PER_MIN:
                case Unit_Code.VU_SCF_PER_MIN:

                    changeValue = sfpValue * 0.4719499945640564;
                    break;
                case Unit_Code.VU_FT3_PER_HR:
                case Unit_Code.VU_SCF_PER_HR:

                    changeValue = sfpValue * 0.00786999985575676;
                    break;
                case Unit_Code.VU_FT3_PER_DAY:
                case Unit_Code.VU_SCF_PER_DAY:

                    changeValue = sfpValue * 0.00033000000985339284;
                    break;
                //Imperial Gallon
                case Unit_Code.VU_IMPGAL_PER_SEC:

                    changeValue = sfpValue * 4.546090126037598;
                    break;
                case Unit_Code.VU_IMPGAL_PER_MIN:

                    changeValue = sfpValue * 0.07576999813318253;
                    break;
                case Unit_Code.VU_IMPGAL_PER_HR:

                    changeValue = sfpValue * 0.0012600000482052565;
                    break;
                case Unit_Code.VU_IMPGAL_PER_DAY:

                    changeValue = sfpValue * 0.0000526167823409196;
                    break;
                //Litre
                case Unit_Code.VU_L_PER_SEC:
                case Unit_Code.VU_NL_PER_SEC:
                case Unit_Code.VU_SL_PER_SEC:

                    changeValue = sfpValue;
                    break;
                case Unit_Code.VU_L_PER_MIN:
                case Unit_Code.VU_NL_PER_MIN:
                case Unit_Code.VU_SL_PER_MIN:

                    changeValue = sfpValue * 0.016669999808073044;
                    break;
                case Unit_Code.VU_NL_PER_HR:
                case Unit_Code.VU_L_PER_HR:
                case Unit_Code.VU_SL_PER_HR:

                    changeValue = sfpValue * 0.0002800000074785203;
                    break;
                case Unit_Code.VU_NL_PER_DAY:
                case Unit_Code.VU_SL_PER_DAY:
                case Unit_Code.VU_L_PER_DAY:

                    changeValue = sfpValue * 0.000011574000382097438;
                    break;
                //Cubic Meter
                case Unit_Code.VU_M3_PER_SEC:
                case Unit_Code.VU_NM3_PER_SEC:
                case Unit_Code.VU_SM3_PER_SEC:

                    changeValue = sfpValue * 1000;
                    break;
                case Unit_Code.VU_M3_PER_MIN:
                case Unit_Code.VU_NM3_PER_MIN:
                case Unit_Code.VU_SM3_PER_MIN:
                    changeValue = sfpValue * 16.666669845581055;
                    break;
                case Unit_Code.VU_M3_PER_HR:
                case Unit_Code.VU_NM3_PER_HR:
                case Unit_Code.VU_SM3_PER_HR:

                    changeValue = sfpValue * 0.2777799963951111;
                    break;
                case Unit_Code.VU_M3_PER_DAY:
                case Unit_Code.VU_NM3_PER_DAY:
                case Unit_Code.VU_SM3_PER_DAY:

                    changeValue = sfpValue * 0.01157000008970499;
                    break;
                //Liquid US Galon
                case Unit_Code.VU_USGal_PER_SEC:

                    changeValue = sfpValue * 3.785409927368164;
                    break;
                case Unit_Code.VU_USGal_PER_MIN:

                    changeValue = sfpValue * 0.0630899965763092;
                    break;
                case Unit_Code.VU_USGal_PER_HR:

                    changeValue = sfpValue * 0.0010499999625608325;
                    break;
                case Unit_Code.VU_USGal_PER_DAY:

                    changeValue = sfpValue * 0.00004381263715913519;
                    break;
                //Million Gal US per day
                case Unit_Code.VU_MilUSGal_PER_DAY:

                    // Example: 1 million US gallons per day gives 43.81262969970703 L/s, which is
                    // 1,000,000 times the factor used for VU_USGal_PER_DAY.
                    changeValue = sfpValue * 43.81262969970703;
                    break;
                //Million Liters per day
                case Unit_Code.VU_MilL_PER_Day:

                    changeValue = sfpValue * 11.574073791503906;
                    break;

                default:
                    throw new NotImplementedException();
            }
            return changeValue;
        }

        /// <summary>
        /// Combines a time-base code and a mass-base code into one MU_* rate code, then converts
        /// the value to kg/s through ConvertMass2KGPerSec. Example: Time_Min with Base_Mass_In_KG
        /// selects MU_KG_PER_MIN, so 60 gives 60 × 0.016669999808073044 ≈ 1.0002 kg/s. An unhandled
        /// time code, or a mass code not listed under the chosen time, returns 0. That 0 cannot be
        /// told apart from a real zero flow. The mapping matches
        /// SpecialMassUnitInStandardUnitFormat case for case.
        /// </summary>
        public static double GetSpecialUnitMassValueInStandardUnitFormat(int baseTimeUnit, int baseMassUnit, double massValue)
        {

            // The int is cast to Unit_Code so the time and mass base codes can be compared with
            // enum members. Values with no member match no case and reach the final return of 0.
            Unit_Code tUnit = (Unit_Code)baseTimeUnit;
            switch (tUnit)
            {
                case Unit_Code.Time_Min:
                    switch ((Unit_Code)baseMassUnit)
                    {
                        case Unit_Code.Base_Mass_In_Gram:
                            // Convert.ToInt16 turns the enum member into its numeric code, which
                            // then widens to the int parameter. It would throw OverflowException
                            // for a member whose value lies outside the Int16 range.
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_GM_PER_MIN));
                        case Unit_Code.Base_Mass_In_KG:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_KG_PER_MIN));
                        case Unit_Code.Base_Mass_In_mTON:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_MT_PER_MIN));
                        case Unit_Code.Base_Mass_In_LBS:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_LB_PER_MIN));
                        case Unit_Code.Base_Mass_In_sTON:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_STON_PER_MIN));
                        case Unit_Code.Base_Mass_In_lTON:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_LTON_PER_MIN));
                    }
                    break;
                case Unit_Code.TIME_SEC:
                    switch ((Unit_Code)baseMassUnit)
                    {
                        case Unit_Code.Base_Mass_In_Gram:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_GM_PER_SEC));
                        case Unit_Code.Base_Mass_In_KG:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_KG_PER_SEC));
                        case Unit_Code.Base_Mass_In_mTON:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_MT_PER_SEC));
                        case Unit_Code.Base_Mass_In_LBS:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_LB_PER_SEC));
                        case Unit_Code.Base_Mass_In_sTON:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_STON_PER_SEC));
                        case Unit_Code.Base_Mass_In_lTON:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_LTON_PER_SEC));
                    }
                    break;
                case Unit_Code.Time_Hour:
                    switch ((Unit_Code)baseMassUnit)
                    {
                        case Unit_Code.Base_Mass_In_Gram:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_GM_PER_HR));
                        case Unit_Code.Base_Mass_In_KG:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_KG_PER_HR));
                        case Unit_Code.Base_Mass_In_mTON:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_MT_PER_HR));
                        case Unit_Code.Base_Mass_In_LBS:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_LB_PER_HR));
                        case Unit_Code.Base_Mass_In_sTON:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_STON_PER_HR));
                        case Unit_Code.Base_Mass_In_lTON:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_LTON_PER_HR));
                    }
                    break;
                case Unit_Code.Time_Day:
                    switch ((Unit_Code)baseMassUnit)
                    {
                        case Unit_Code.Base_Mass_In_Gram:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_GM_PER_DAY));
                        case Unit_Code.Base_Mass_In_KG:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_KG_PER_DAY));
                        case Unit_Code.Base_Mass_In_mTON:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_MT_PER_DAY));
                        case Unit_Code.Base_Mass_In_LBS:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_LB_PER_DAY));
                        case Unit_Code.Base_Mass_In_sTON:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_STON_PER_DAY));
                        case Unit_Code.Base_Mass_In_lTON:
                            return ConvertMass2KGPerSec(massValue, Convert.ToInt16(Unit_Code.MU_LTON_PER_DAY));
                    }
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Follows the same pattern as the mass variant, but for volume, and ends in L/s through
        /// ConvertVolume2LiterPerSec. Base_GSV_IN_NL, Base_GSV_IN_NM3 and Base_GSV_IN_SCF map to
        /// the plain litre, cubic-metre and cubic-foot rate codes, so their results equal the
        /// plain-volume ones. Unmatched pairs return 0. Example: TIME_SEC with Base_Volume_In_M3
        /// selects VU_M3_PER_SEC, so 0.5 gives 500 L/s.
        /// </summary>
        public static double GetSpecialUnitVolumeValueInStandardUnitFormat(int baseTimeUnit, int baseValumeUnit, double volumeValue)
        {
            Unit_Code tUnit = (Unit_Code)baseTimeUnit;
            switch (tUnit)
            {
                case Unit_Code.Time_Min:
                    switch ((Unit_Code)baseValumeUnit)
                    {
                        case Unit_Code.Base_Volume_In_USGal:
                            // Each time base repeats the same list of base-volume cases. Only the
                            // time suffix of the rate code passed on differs.
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_USGal_PER_MIN));
                        case Unit_Code.Base_Volume_In_L:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_L_PER_MIN));
                        case Unit_Code.Base_Volume_In_IMPGal:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_IMPGAL_PER_MIN));
                        case Unit_Code.Base_Volume_In_M3:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_M3_PER_MIN));
                        case Unit_Code.Base_Volume_In_BARRELS:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_B_PER_MIN));
                        case Unit_Code.Base_Volume_In_FT3:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_FT3_PER_MIN));

                        case Unit_Code.Base_GSV_IN_NL:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_L_PER_MIN));
                        case Unit_Code.Base_GSV_IN_NM3:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_M3_PER_MIN));
                        case Unit_Code.Base_GSV_IN_SCF:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_FT3_PER_MIN));

                        // These cases match a baseValumeUnit equal to VU_BB_PER_MIN, VU_BB_PER_SEC
                        // or VU_BB_PER_HR, as written. VU_BB_PER_MIN goes to the litre rate,
                        // VU_BB_PER_SEC to the VU_BB rate, and VU_BB_PER_HR to the cubic-metre
                        // rate for the current time base. The same three routes repeat under every
                        // time base.
                        case Unit_Code.VU_BB_PER_MIN:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_L_PER_MIN));
                        case Unit_Code.VU_BB_PER_SEC:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_BB_PER_MIN));
                        case Unit_Code.VU_BB_PER_HR:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_M3_PER_MIN));
                    }
                    break;
                case Unit_Code.TIME_SEC:
                    switch ((Unit_Code)baseValumeUnit)
                    {
                        case Unit_Code.Base_Volume_In_USGal:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_USGal_PER_SEC));
                        case Unit_Code.Base_Volume_In_L:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_L_PER_SEC));
                        case Unit_Code.Base_Volume_In_IMPGal:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_IMPGAL_PER_SEC));
                        case Unit_Code.Base_Volume_In_M3:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_M3_PER_SEC));
                        case Unit_Code.Base_Volume_In_BARRELS:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_B_PER_SEC));
                        case Unit_Code.Base_Volume_In_FT3:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_FT3_PER_SEC));

                        case Unit_Code.Base_GSV_IN_NL:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_L_PER_SEC));
                        case Unit_Code.Base_GSV_IN_NM3:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_M3_PER_SEC));
                        case Unit_Code.Base_GSV_IN_SCF:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_FT3_PER_SEC));

                        case Unit_Code.VU_BB_PER_MIN:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_L_PER_SEC));
                        case Unit_Code.VU_BB_PER_SEC:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_BB_PER_SEC));
                        case Unit_Code.VU_BB_PER_HR:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_M3_PER_SEC));
                    }
                    break;
                case Unit_Code.Time_Hour:
                    switch ((Unit_Code)baseValumeUnit)
                    {
                        case Unit_Code.Base_Volume_In_USGal:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_USGal_PER_HR));
                        case Unit_Code.Base_Volume_In_L:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_L_PER_HR));
                        case Unit_Code.Base_Volume_In_IMPGal:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_IMPGAL_PER_HR));
                        case Unit_Code.Base_Volume_In_M3:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_M3_PER_HR));
                        case Unit_Code.Base_Volume_In_BARRELS:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_B_PER_HR));
                        case Unit_Code.Base_Volume_In_FT3:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_FT3_PER_HR));

                        case Unit_Code.Base_GSV_IN_NL:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_L_PER_HR));
                        case Unit_Code.Base_GSV_IN_NM3:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_M3_PER_HR));
                        case Unit_Code.Base_GSV_IN_SCF:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_FT3_PER_HR));

                        case Unit_Code.VU_BB_PER_MIN:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_L_PER_HR));
                        case Unit_Code.VU_BB_PER_SEC:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_BB_PER_HR));
                        case Unit_Code.VU_BB_PER_HR:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_M3_PER_HR));
                    }
                    break;
                case Unit_Code.Time_Day:
                    switch ((Unit_Code)baseValumeUnit)
                    {
                        case Unit_Code.Base_Volume_In_USGal:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_USGal_PER_DAY));
                        case Unit_Code.Base_Volume_In_L:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_L_PER_DAY));
                        case Unit_Code.Base_Volume_In_IMPGal:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_IMPGAL_PER_DAY));
                        case Unit_Code.Base_Volume_In_M3:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_M3_PER_DAY));
                        case Unit_Code.Base_Volume_In_BARRELS:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_B_PER_DAY));
                        case Unit_Code.Base_Volume_In_FT3:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_FT3_PER_DAY));

                        case Unit_Code.Base_GSV_IN_NL:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_L_PER_DAY));
                        case Unit_Code.Base_GSV_IN_NM3:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_M3_PER_DAY));
                        case Unit_Code.Base_GSV_IN_SCF:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_FT3_PER_DAY));

                        case Unit_Code.VU_BB_PER_MIN:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_L_PER_DAY));
                        case Unit_Code.VU_BB_PER_SEC:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_BB_PER_DAY));
                        case Unit_Code.VU_BB_PER_HR:
                            return ConvertVolume2LiterPerSec(volumeValue, Convert.ToInt16(Unit_Code.VU_M3_PER_DAY));
                    }
                    break;


            }
            return 0;
        }

        /// <summary>
        /// Returns the MU_* rate code that GetSpecialUnitMassValueInStandardUnitFormat would
        /// convert through, so a caller can record the unit instead of a converted value. Example:
        /// Time_Hour with Base_Mass_In_LBS returns the numeric code of MU_LB_PER_HR. Unmatched
        /// pairs return 0.
        /// </summary>
        public static int SpecialMassUnitInStandardUnitFormat(int baseTimeUnit, int baseMassUnit)
        {
            Unit_Code tUnit = (Unit_Code)baseTimeUnit;
            switch (tUnit)
            {
                case Unit_Code.Time_Min:
                    switch ((Unit_Code)baseMassUnit)
                    {
                        case Unit_Code.Base_Mass_In_Gram:
                            return Convert.ToInt16(Unit_Code.MU_GM_PER_MIN);
                        case Unit_Code.Base_Mass_In_KG:
                            return Convert.ToInt16(Unit_Code.MU_KG_PER_MIN);
                        case Unit_Code.Base_Mass_In_mTON:
                            return Convert.ToInt16(Unit_Code.MU_MT_PER_MIN);
                        case Unit_Code.Base_Mass_In_LBS:
                            return Convert.ToInt16(Unit_Code.MU_LB_PER_MIN);
                        case Unit_Code.Base_Mass_In_sTON:
                            return Convert.ToInt16(Unit_Code.MU_STON_PER_MIN);
                        case Unit_Code.Base_Mass_In_lTON:
                            return Convert.ToInt16(Unit_Code.MU_LTON_PER_MIN);
                    }
                    break;
                case Unit_Code.TIME_SEC:
                    switch ((Unit_Code)baseMassUnit)
                    {
                        case Unit_Code.Base_Mass_In_Gram:
                            return Convert.ToInt16(Unit_Code.MU_GM_PER_SEC);
                        case Unit_Code.Base_Mass_In_KG:
                            return Convert.ToInt16(Unit_Code.MU_KG_PER_SEC);
                        case Unit_Code.Base_Mass_In_mTON:
                            return Convert.ToInt16(Unit_Code.MU_MT_PER_SEC);
                        case Unit_Code.Base_Mass_In_LBS:
                            return Convert.ToInt16(Unit_Code.MU_LB_PER_SEC);
                        case Unit_Code.Base_Mass_In_sTON:
                            return Convert.ToInt16(Unit_Code.MU_STON_PER_SEC);
                        case Unit_Code.Base_Mass_In_lTON:
                            return Convert.ToInt16(Unit_Code.MU_LTON_PER_SEC);
                    }
                    break;
                case Unit_Code.Time_Hour:
                    switch ((Unit_Code)baseMassUnit)
                    {
                        case Unit_Code.Base_Mass_In_Gram:
                            return Convert.ToInt16(Unit_Code.MU_GM_PER_HR);
                        case Unit_Code.Base_Mass_In_KG:
                            return Convert.ToInt16(Unit_Code.MU_KG_PER_HR);
                        case Unit_Code.Base_Mass_In_mTON:
                            return Convert.ToInt16(Unit_Code.MU_MT_PER_HR);
                        case Unit_Code.Base_Mass_In_LBS:
                            return Convert.ToInt16(Unit_Code.MU_LB_PER_HR);
                        case Unit_Code.Base_Mass_In_sTON:
                            return Convert.ToInt16(Unit_Code.MU_STON_PER_HR);
                        case Unit_Code.Base_Mass_In_lTON:
                            return Convert.ToInt16(Unit_Code.MU_LTON_PER_HR);
                    }
                    break;
                case Unit_Code.Time_Day:
                    switch ((Unit_Code)baseMassUnit)
                    {
                        case Unit_Code.Base_Mass_In_Gram:
                            return Convert.ToInt16(Unit_Code.MU_GM_PER_DAY);
                        case Unit_Code.Base_Mass_In_KG:
                            return Convert.ToInt16(Unit_Code.MU_KG_PER_DAY);
                        case Unit_Code.Base_Mass_In_mTON:
                            return Convert.ToInt16(Unit_Code.MU_MT_PER_DAY);
                        case Unit_Code.Base_Mass_In_LBS:
                            return Convert.ToInt16(Unit_Code.MU_LB_PER_DAY);
                        case Unit_Code.Base_Mass_In_sTON:
                            return Convert.ToInt16(Unit_Code.MU_STON_PER_DAY);
                        case Unit_Code.Base_Mass_In_lTON:
                            return Convert.ToInt16(Unit_Code.MU_LTON_PER_DAY);
                    }
                    break;
            }
            return 0;
        }

        /// <summary>
        /// This method is used to convert the input value to the common
        /// Mass unit. The common unit here is KG/sec
        /// </summary>
        /// <param name="sfpValue">input value</param>
        /// <param name="nUnitsCode">unit code</param>
        /// <returns>common mass unit in KG/sec</returns>
        public static double ConvertMass2KGPerSec(double sfpValue, int nUnitsCode)
        {
            // Unlike ConvertMass2GPerSec, this switch also handles MU_GM_PER_DAY, MU_MT_PER_SEC,
            // MU_STON_PER_SEC, MU_LTON_PER_SEC and MU_LTON_PER_MIN. That covers every rate code
            // the GetSpecialUnitMass… cases can pass in. Example: 1 MU_STON_PER_SEC gives
            // 907.1849975585938 kg/s, and 1000 MU_GM_PER_SEC gives about 1.0 kg/s. Unlisted codes
            // throw NotImplementedException, which propagates out of
            // GetSpecialUnitMassValueInStandardUnitFormat.
            double changeValue = 0;
            switch ((Unit_Code)nUnitsCode)
            {
                case Unit_Code.MU_GM_PER_SEC:

                    changeValue = sfpValue * 0.0010000000474974513;
                    break;
                case Unit_Code.MU_GM_PER_MIN:

                    changeValue = sfpValue * 0.000016666666851961054;
                    break;
                case Unit_Code.MU_GM_PER_HR:

                    changeValue = sfpValue * 0.00000027777778655035945;
                    break;
                case Unit_Code.MU_KG_PER_SEC:

                    changeValue = sfpValue;
                    break;
                case Unit_Code.MU_KG_PER_MIN:

                    changeValue = sfpValue * 0.016669999808073044;
                    break;
                case Unit_Code.MU_KG_PER_HR:

                    changeValue = sfpValue * 0.0002800000074785203;
                    break;
                case Unit_Code.MU_KG_PER_DAY:

                    changeValue = sfpValue * 0.000011574074051168282;
                    break;
                case Unit_Code.MU_MT_PER_MIN:

                    // Example: 1 t/min gives 16.666669845581055 kg/s here. ConvertMass2GPerSec
                    // gives 16666.666015625 g/s for the same code, so outputs of the two methods
                    // differ by about a factor of 1000.
                    changeValue = (sfpValue * 16.666669845581055);
                    break;
                case Unit_Code.MU_MT_PER_HR:

                    changeValue = (sfpValue * 0.2777799963951111);
                    break;
                case Unit_Code.MU_MT_PER_DAY:

                    changeValue = (sfpValue * 0.01157000008970499);
                    break;
                case Unit_Code.MU_LB_PER_SEC:

                    changeValue = (sfpValue * 0.4535900056362152);
                    break;
                case Unit_Code.MU_LB_PER_MIN:

                    changeValue = (sfpValue * 0.0075599998235702515);
                    break;
                case Unit_Code.MU_LB_PER_HR:

                    changeValue = (sfpValue * 0.00012599788897205144);
                    break;
                case Unit_Code.MU_LB_PER_DAY:

                    changeValue = (sfpValue * 0.000005249999958323315);
                    break;
                case Unit_Code.MU_STON_PER_MIN:

                    changeValue = (sfpValue * 15.11970043182373);
                    break;
                case Unit_Code.MU_STON_PER_HR:

                    changeValue = (sfpValue * 0.25200000405311584);
                    break;
                case Unit_Code.MU_STON_PER_DAY:

                    changeValue = (sfpValue * 0.010499999858438969);
                    break;
                case Unit_Code.MU_LTON_PER_HR:

                    changeValue = (sfpValue * 0.2822299897670746);
                    break;
                case Unit_Code.MU_LTON_PER_DAY:

                    changeValue = (sfpValue * 0.011760000139474869);
                    break;
                case Unit_Code.MU_STON_PER_SEC:

                    changeValue = (sfpValue * 907.1849975585938);
                    break;
                case Unit_Code.MU_LTON_PER_SEC:

                    changeValue = (sfpValue * 1016.0469360351562);
                    break;
                case Unit_Code.MU_LTON_PER_MIN:

                    changeValue = (sfpValue * 16.934120178222656);
                    break;
                case Unit_Code.MU_MT_PER_SEC:

                    changeValue = (sfpValue * 1000);
                    break;
                case Unit_Code.MU_GM_PER_DAY:
                    
                    // Example: 86,400,000 g/day (1000 kg/day) gives 86,400,000 ×
                    // 1.1574099900713009e-8 ≈ 1.0 kg/s.
                    changeValue = (sfpValue * .00000001157409990071300900);
                    break;

                default:
                    throw new NotImplementedException();

            }
            return changeValue;
        }
        #endregion
        
        #region Enhanced Scailing

        /// <summary>
        /// Builds thirteen tables: temperature, pressure, volume flow, velocity, time, density,
        /// viscosity, EMF, current, concentration, mass flow, volume and mass. ConvertToCommon
        /// applies the entries as follows. A Scalar factor multiplies for FROM_COMMON_TO_NATIVE and
        /// divides for the other direction. A Bias is added or subtracted. NONE passes the value
        /// through. Function hands the value to FunctionConversion, which ignores the stored
        /// factor.
        /// </summary>
        static void InitalizeUnitTables()
        {
            // Code 32 has a scalar of 1, so its values are the same in both directions. Codes 33
            // and 34 go to FunctionConversion, and code 35 is shifted by the −273.15 bias.
            Dictionary<int, Tuple<float, UnitConversionMethod>> temperatureConversion =
                new Dictionary<int, Tuple<float, UnitConversionMethod>>()
                {
                    {32, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar)},
                    {33, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.Function)},
                    {34, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.Function)},
                    {35, new Tuple<float, UnitConversionMethod>(-273.15f, UnitConversionMethod.Bias)},
                };

            // Callers pass these string keys as conversionTable to ConvertToCommon. A name that
            // differs in any character makes ConvertToCommon return the input unchanged.
            UnitConversionTables.Add("TemperatureConversion", temperatureConversion);

            // Code 7 has factor 1.0 and passes through unchanged, and every other pressure code is
            // a plain scalar. Example: code 8 with 0.001 turns common 100 into native 0.1, and
            // native 0.1 back into 100.
            Dictionary<int, Tuple<float, UnitConversionMethod>> pressureConvesion =
                new Dictionary<int, Tuple<float, UnitConversionMethod>>()
                {
                    {1, new Tuple<float,UnitConversionMethod>(0.0024908176f, UnitConversionMethod.Scalar)},
                    {2, new Tuple<float,UnitConversionMethod>(0.0338639f, UnitConversionMethod.Scalar)},
                    {3, new Tuple<float,UnitConversionMethod>(0.02988981f, UnitConversionMethod.Scalar)},
                    {4, new Tuple<float,UnitConversionMethod>(9.806379e-05f, UnitConversionMethod.Scalar)},
                    {5, new Tuple<float,UnitConversionMethod>(0.0013332246f, UnitConversionMethod.Scalar)},
                    {6, new Tuple<float,UnitConversionMethod>(0.068947576f, UnitConversionMethod.Scalar)},
                    {7, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar)},
                    {8, new Tuple<float,UnitConversionMethod>(0.001f, UnitConversionMethod.Scalar)},
                    {9, new Tuple<float,UnitConversionMethod>(0.000980665f, UnitConversionMethod.Scalar)},
                    {10, new Tuple<float,UnitConversionMethod>(0.980665f, UnitConversionMethod.Scalar)},
                    {11, new Tuple<float,UnitConversionMethod>(9.999967e-06f, UnitConversionMethod.Scalar)},
                    {12, new Tuple<float,UnitConversionMethod>(0.009999967f, UnitConversionMethod.Scalar)},
                    {13, new Tuple<float,UnitConversionMethod>(0.0013332246f, UnitConversionMethod.Scalar)},
                    {14, new Tuple<float,UnitConversionMethod>(1.0132495f, UnitConversionMethod.Scalar)},
                    {145, new Tuple<float,UnitConversionMethod>(0.0024884f, UnitConversionMethod.Scalar)},
                    {237, new Tuple<float,UnitConversionMethod>(10.0f, UnitConversionMethod.Scalar)},
                    {238, new Tuple<float,UnitConversionMethod>(0.0024908518f, UnitConversionMethod.Scalar)},
                    {239, new Tuple<float,UnitConversionMethod>(9.806503e-05f, UnitConversionMethod.Scalar)},
                };

            UnitConversionTables.Add("PressureConversion", pressureConvesion);

            // Keys are not contiguous. Codes 170 to 172 also appear in the volume table with
            // different factors (171 is 1.9557953 here and 1.0 there), so the table name, not only
            // the code, decides the result. Example: common 2 to native code 28 gives 2 × 1000 =
            // 2000.
            Dictionary<int, Tuple<float, UnitConversionMethod>> volumeFlowConversion =
                new Dictionary<int, Tuple<float, UnitConversionMethod>>
                {
                    {15, new Tuple<float, UnitConversionMethod>(0.47194743f, UnitConversionMethod.Scalar)},
                    {16, new Tuple<float, UnitConversionMethod>(0.0630902f, UnitConversionMethod.Scalar)},
                    {17, new Tuple<float, UnitConversionMethod>(0.016666668f, UnitConversionMethod.Scalar)},
                    {18, new Tuple<float, UnitConversionMethod>(0.075768165f, UnitConversionMethod.Scalar)},
                    {19, new Tuple<float, UnitConversionMethod>(0.2777778f, UnitConversionMethod.Scalar)},
                    {22, new Tuple<float, UnitConversionMethod>(3.7854118f, UnitConversionMethod.Scalar)},
                    {23, new Tuple<float, UnitConversionMethod>(43.812637f, UnitConversionMethod.Scalar)},
                    {24, new Tuple<float, UnitConversionMethod>(1f, UnitConversionMethod.Scalar)},
                    {25, new Tuple<float, UnitConversionMethod>(11.574074f, UnitConversionMethod.Scalar)},
                    {26, new Tuple<float, UnitConversionMethod>(28.316847f, UnitConversionMethod.Scalar)},
                    {27, new Tuple<float, UnitConversionMethod>(0.0003277413f, UnitConversionMethod.Scalar)},
                    {28, new Tuple<float, UnitConversionMethod>(1000f, UnitConversionMethod.Scalar)},
                    {29, new Tuple<float, UnitConversionMethod>(0.011574074f, UnitConversionMethod.Scalar)},
                    {30, new Tuple<float, UnitConversionMethod>(0.0012628027f, UnitConversionMethod.Scalar)},
                    {31, new Tuple<float, UnitConversionMethod>(5.2616782e-05f, UnitConversionMethod.Scalar)},
                    {121, new Tuple<float, UnitConversionMethod>(0.2777778f, UnitConversionMethod.Scalar)},
                    {122, new Tuple<float, UnitConversionMethod>(0.00027777778f, UnitConversionMethod.Scalar)},
                    {123, new Tuple<float, UnitConversionMethod>(0.47194743f, UnitConversionMethod.Scalar)},
                    {130, new Tuple<float, UnitConversionMethod>(0.00786579f, UnitConversionMethod.Scalar)},
                    {131, new Tuple<float, UnitConversionMethod>(16.666666f, UnitConversionMethod.Scalar)},
                    {132, new Tuple<float, UnitConversionMethod>(158.98729f, UnitConversionMethod.Scalar)},
                    {133, new Tuple<float, UnitConversionMethod>(2.6497881f, UnitConversionMethod.Scalar)},
                    {134, new Tuple<float, UnitConversionMethod>(0.044163138f, UnitConversionMethod.Scalar)},
                    {135, new Tuple<float, UnitConversionMethod>(0.0018401308f, UnitConversionMethod.Scalar)},
                    {136, new Tuple<float, UnitConversionMethod>(0.0010515032f, UnitConversionMethod.Scalar)},
                    {137, new Tuple<float, UnitConversionMethod>(4.54609f, UnitConversionMethod.Scalar)},
                    {138, new Tuple<float, UnitConversionMethod>(0.00027777778f, UnitConversionMethod.Scalar)},
                    {170, new Tuple<float, UnitConversionMethod>(117.34776f, UnitConversionMethod.Scalar)},
                    {171, new Tuple<float, UnitConversionMethod>(1.9557953f, UnitConversionMethod.Scalar)},
                    {172, new Tuple<float, UnitConversionMethod>(0.03259654f, UnitConversionMethod.Scalar)},
                    {173, new Tuple<float, UnitConversionMethod>(0.0013581892f, UnitConversionMethod.Scalar)},
                    {174, new Tuple<float, UnitConversionMethod>(1.1574074e-05f, UnitConversionMethod.Scalar)},
                    {175, new Tuple<float, UnitConversionMethod>(0.016666668f, UnitConversionMethod.Scalar)},
                    {176, new Tuple<float, UnitConversionMethod>(1f, UnitConversionMethod.Scalar)},
                    {177, new Tuple<float, UnitConversionMethod>(1.1574074e-05f, UnitConversionMethod.Scalar)},
                    {178, new Tuple<float, UnitConversionMethod>(0.00027777778f, UnitConversionMethod.Scalar)},
                    {179, new Tuple<float, UnitConversionMethod>(0.016666668f, UnitConversionMethod.Scalar)},
                    {180, new Tuple<float, UnitConversionMethod>(1f, UnitConversionMethod.Scalar)},
                    {181, new Tuple<float, UnitConversionMethod>(0.011574074f, UnitConversionMethod.Scalar)},
                    {182, new Tuple<float, UnitConversionMethod>(16.666666f, UnitConversionMethod.Scalar)},
                    {183, new Tuple<float, UnitConversionMethod>(1000f, UnitConversionMethod.Scalar)},
                    {184, new Tuple<float, UnitConversionMethod>(0.0003277413f, UnitConversionMethod.Scalar)},
                    {185, new Tuple<float, UnitConversionMethod>(0.00786579f, UnitConversionMethod.Scalar)},
                    {186, new Tuple<float, UnitConversionMethod>(28.316847f, UnitConversionMethod.Scalar)},
                    {187, new Tuple<float, UnitConversionMethod>(0.011574074f, UnitConversionMethod.Scalar)},
                    {188, new Tuple<float, UnitConversionMethod>(0.2777778f, UnitConversionMethod.Scalar)},
                    {189, new Tuple<float, UnitConversionMethod>(16.666666f, UnitConversionMethod.Scalar)},
                    {190, new Tuple<float, UnitConversionMethod>(1000f, UnitConversionMethod.Scalar)},
                    {235, new Tuple<float, UnitConversionMethod>(4.3812637e-05f, UnitConversionMethod.Scalar)},
                    {2400, new Tuple<float, UnitConversionMethod>(1.1574e-05f, UnitConversionMethod.Scalar)},
                };
         
            UnitConversionTables.Add("VolumeFlowConversion", volumeFlowConversion);

            // Code 21 has scalar 1 and converts to itself. Example: common 10 to native code 20
            // gives 10 × 0.3048 = 3.048, and native 3.048 divides back to 10.
            Dictionary<int, Tuple<float, UnitConversionMethod>> velocityConversions =
                new Dictionary<int, Tuple<float, UnitConversionMethod>>
                {
                    {20, new Tuple<float,UnitConversionMethod>(0.3048f,UnitConversionMethod.Scalar)},
                    {21, new Tuple<float,UnitConversionMethod>(1.0f,UnitConversionMethod.Scalar)},
                    {114, new Tuple<float,UnitConversionMethod>(0.0254f,UnitConversionMethod.Scalar)},
                    {115, new Tuple<float,UnitConversionMethod>(0.00042333335f,UnitConversionMethod.Scalar)},
                    {116, new Tuple<float,UnitConversionMethod>(0.00508f,UnitConversionMethod.Scalar)},
                    {120, new Tuple<float,UnitConversionMethod>(0.00027777778f,UnitConversionMethod.Scalar)} 

                };

            UnitConversionTables.Add("VelocityConversion", velocityConversions);

            // Code 51 is the identity. Example: code 52 with 3600 maps common 2 to native 7200,
            // and native 7200 back to 2.
            Dictionary<int, Tuple<float, UnitConversionMethod>> timeConversions =
               new Dictionary<int, Tuple<float, UnitConversionMethod>>
                {
                    {50, new Tuple<float,UnitConversionMethod>(60.0f, UnitConversionMethod.Scalar)},
                    {51, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar)},
                    {52, new Tuple<float,UnitConversionMethod>(3600.0f, UnitConversionMethod.Scalar)},
                    {53, new Tuple<float,UnitConversionMethod>(86400.0f, UnitConversionMethod.Scalar)},

                };

            UnitConversionTables.Add("TimeConversion", timeConversions);

            // Codes 100, 102, 103 and 146 to 148 are NONE, so they come back unchanged in both
            // directions. Code 104 is the only Function entry and uses the reciprocal formula in
            // FunctionConversion. Code 101 is absent, so the null lookup in ConvertToCommon passes
            // it through unchanged as well. Example: native 1.0 of code 93 divides by 0.11982643
            // to give about 8.345.
            Dictionary<int, Tuple<float, UnitConversionMethod>> densityConversions =
               new Dictionary<int, Tuple<float, UnitConversionMethod>>
               {
                   {90, new Tuple<float,UnitConversionMethod>(0.999012f, UnitConversionMethod.Scalar)},
                   {91, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar)},
                   {92, new Tuple<float,UnitConversionMethod>(0.001f, UnitConversionMethod.Scalar)},
                   {93, new Tuple<float,UnitConversionMethod>(0.11982643f, UnitConversionMethod.Scalar)},
                   {94, new Tuple<float,UnitConversionMethod>(0.016018463f, UnitConversionMethod.Scalar)},
                   {95, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar)},
                   {96, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar)},
                   {97, new Tuple<float,UnitConversionMethod>(0.001f, UnitConversionMethod.Scalar)},
                   {98, new Tuple<float,UnitConversionMethod>(27.679905f, UnitConversionMethod.Scalar)},
                   {99, new Tuple<float,UnitConversionMethod>(1.1865529f, UnitConversionMethod.Scalar)},
                   {100, new Tuple<float, UnitConversionMethod>(1f, UnitConversionMethod.NONE)},
                   {102, new Tuple<float, UnitConversionMethod>(1f, UnitConversionMethod.NONE)},
                   {103, new Tuple<float, UnitConversionMethod>(1f, UnitConversionMethod.NONE)},
                   {104, new Tuple<float, UnitConversionMethod>(1f, UnitConversionMethod.Function)},
                   {146, new Tuple<float, UnitConversionMethod>(1f, UnitConversionMethod.NONE)},
                   {147, new Tuple<float, UnitConversionMethod>(1f, UnitConversionMethod.NONE)},
                   {148, new Tuple<float, UnitConversionMethod>(1f, UnitConversionMethod.NONE)},
                   
               };

            UnitConversionTables.Add("DensityConversion",densityConversions);

            // Both entries are NONE, which gives the same result as leaving them out: the value
            // passes through unchanged.
            Dictionary<int, Tuple<float, UnitConversionMethod>> viscosityConversions =
               new Dictionary<int, Tuple<float, UnitConversionMethod>>
                {
                    {54, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.NONE)},
                    {55, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.NONE)},

                };

            UnitConversionTables.Add("ViscosityConversion", viscosityConversions);

            // Code 36 is scaled by 1000, so common 0.5 becomes native 500. Code 58 is an identity
            // scalar here and NONE in the current table, and both give a pass-through.
            Dictionary<int, Tuple<float, UnitConversionMethod>> emfConversions =
               new Dictionary<int, Tuple<float, UnitConversionMethod>>
                {
                    {36, new Tuple<float,UnitConversionMethod>(1000, UnitConversionMethod.Scalar)},
                    {58, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar)},

                };

            UnitConversionTables.Add("EMFConversion", emfConversions);

            Dictionary<int, Tuple<float, UnitConversionMethod>> currentConversion =
               new Dictionary<int, Tuple<float, UnitConversionMethod>>
                {
                    {58, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.NONE)},

                };

            UnitConversionTables.Add("CurrentConversion", currentConversion);

            // Only code 139 changes the value, by a factor of 1e-06, so common 2,000,000 becomes
            // native 2. Every other entry is NONE.
            Dictionary<int, Tuple<float, UnitConversionMethod>> concentrationConversion =
               new Dictionary<int, Tuple<float, UnitConversionMethod>>
                {
                    {100, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.NONE)},
                    {101, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.NONE)},
                    {102, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.NONE)},
                    {103, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.NONE)},
                    {105, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.NONE)},
                    {106, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.NONE)},
                    {107, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.NONE)},
                    {108, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.NONE)},
                    {109, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.NONE)},
                    {139, new Tuple<float,UnitConversionMethod>(1.000000e-06f, UnitConversionMethod.Scalar)},
                    {160, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.NONE)},
                    {169, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.NONE)},

                };

            UnitConversionTables.Add("ConcentrationConversion", concentrationConversion);

            // Code 73 is the identity scalar. Example: common 1 to native code 70 gives 1 × 0.001
            // = 0.001, and native 0.001 back gives 1. The four-digit keys 7000 to 8800 are
            // ordinary scalar entries, looked up the same way.
            Dictionary<int, Tuple<float, UnitConversionMethod>> massFlowConversion =
               new Dictionary<int, Tuple<float, UnitConversionMethod>>
                {
                    {70, new Tuple<float,UnitConversionMethod>(0.001f, UnitConversionMethod.Scalar)},
                    {71, new Tuple<float,UnitConversionMethod>(1.6666667e-05f, UnitConversionMethod.Scalar)},
                    {72, new Tuple<float,UnitConversionMethod>(2.777778e-07f, UnitConversionMethod.Scalar)},
                    {73, new Tuple<float,UnitConversionMethod>(1f, UnitConversionMethod.Scalar)},
                    {74, new Tuple<float,UnitConversionMethod>(0.016666668f, UnitConversionMethod.Scalar)},
                    {75, new Tuple<float,UnitConversionMethod>(0.00027777778f, UnitConversionMethod.Scalar)},
                    {76, new Tuple<float,UnitConversionMethod>(1.1574074e-05f, UnitConversionMethod.Scalar)},
                    {77, new Tuple<float,UnitConversionMethod>(16.666666f, UnitConversionMethod.Scalar)},
                    {78, new Tuple<float,UnitConversionMethod>(0.2777778f, UnitConversionMethod.Scalar)},
                    {79, new Tuple<float,UnitConversionMethod>(0.011574074f, UnitConversionMethod.Scalar)},
                    {80, new Tuple<float,UnitConversionMethod>(0.45359236f, UnitConversionMethod.Scalar)},
                    {81, new Tuple<float,UnitConversionMethod>(0.0075598727f, UnitConversionMethod.Scalar)},
                    {82, new Tuple<float,UnitConversionMethod>(0.00012599789f, UnitConversionMethod.Scalar)},
                    {83, new Tuple<float,UnitConversionMethod>(5.2499117e-06f, UnitConversionMethod.Scalar)},
                    {84, new Tuple<float,UnitConversionMethod>(15.119746f, UnitConversionMethod.Scalar)},
                    {85, new Tuple<float,UnitConversionMethod>(0.25199577f, UnitConversionMethod.Scalar)},
                    {86, new Tuple<float,UnitConversionMethod>(0.010499824f, UnitConversionMethod.Scalar)},
                    {87, new Tuple<float,UnitConversionMethod>(0.28223526f, UnitConversionMethod.Scalar)},
                    {88, new Tuple<float,UnitConversionMethod>(0.011759803f, UnitConversionMethod.Scalar)},
                    {7000, new Tuple<float,UnitConversionMethod>(1.1574074e-08f, UnitConversionMethod.Scalar)},
                    {7700, new Tuple<float,UnitConversionMethod>(1000f, UnitConversionMethod.Scalar)},
                    {8400, new Tuple<float,UnitConversionMethod>(907.185f, UnitConversionMethod.Scalar)},
                    {8700, new Tuple<float,UnitConversionMethod>(16.93412f, UnitConversionMethod.Scalar)},
                    {8800, new Tuple<float,UnitConversionMethod>(1016.04694f, UnitConversionMethod.Scalar)},


                };

            UnitConversionTables.Add("MassFlowConversion", massFlowConversion);

            // Codes 41, 167 and 171 have factor 1. Example: native 1 of code 40 divides to 1 /
            // 3.7854118 ≈ 0.264, and common 1 to native code 40 multiplies to about 3.785.
            Dictionary<int, Tuple<float, UnitConversionMethod>> volumeConversion =
               new Dictionary<int, Tuple<float, UnitConversionMethod>>
                {
                    {40, new Tuple<float,UnitConversionMethod>(3.7854118f, UnitConversionMethod.Scalar)},
                    {41, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar)},
                    {42, new Tuple<float,UnitConversionMethod>(4.54609f, UnitConversionMethod.Scalar)},
                    {43, new Tuple<float,UnitConversionMethod>(1000f, UnitConversionMethod.Scalar)},
                    {46, new Tuple<float,UnitConversionMethod>(158.98729f, UnitConversionMethod.Scalar)},
                    {110, new Tuple<float,UnitConversionMethod>(35.23907f, UnitConversionMethod.Scalar)},
                    {111, new Tuple<float,UnitConversionMethod>(764.5549f, UnitConversionMethod.Scalar)},
                    {112, new Tuple<float,UnitConversionMethod>(28.316847f, UnitConversionMethod.Scalar)},
                    {113, new Tuple<float,UnitConversionMethod>(0.016387064f, UnitConversionMethod.Scalar)},
                    {124, new Tuple<float,UnitConversionMethod>(119.24047f, UnitConversionMethod.Scalar)},
                    {166, new Tuple<float,UnitConversionMethod>(1000.0f, UnitConversionMethod.Scalar)},
                    {167, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar)},
                    {168, new Tuple<float,UnitConversionMethod>(28.316847f, UnitConversionMethod.Scalar)},
                    {170, new Tuple<float,UnitConversionMethod>(117.348694f, UnitConversionMethod.Scalar)},
                    {171, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar)},
                    {172, new Tuple<float,UnitConversionMethod>(1000.0f, UnitConversionMethod.Scalar)},
                    {236, new Tuple<float,UnitConversionMethod>(100.0f, UnitConversionMethod.Scalar)},

                };

            UnitConversionTables.Add("VolumeConversion", volumeConversion);

            // Code 61 is the identity. Example: code 62 turns common 2 into native 2000, and
            // native 2000 back into 2.
            Dictionary<int, Tuple<float, UnitConversionMethod>> massConversion =
               new Dictionary<int, Tuple<float, UnitConversionMethod>>
                {
                    {60, new Tuple<float,UnitConversionMethod>(0.001f, UnitConversionMethod.Scalar)},
                    {61, new Tuple<float,UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar)},
                    {62, new Tuple<float,UnitConversionMethod>(1000.0f, UnitConversionMethod.Scalar)},
                    {63, new Tuple<float,UnitConversionMethod>(0.45359236f, UnitConversionMethod.Scalar)},
                    {64, new Tuple<float,UnitConversionMethod>(907.18475f, UnitConversionMethod.Scalar)},
                    {65, new Tuple<float,UnitConversionMethod>(1016.04694f, UnitConversionMethod.Scalar)},
                    {125, new Tuple<float,UnitConversionMethod>(0.028349523f, UnitConversionMethod.Scalar)},

                };

            UnitConversionTables.Add("MassConversion", massConversion);
        }

        /// <summary>
        /// Returns the entry for unitCode, or null when the named table lacks that code. The outer
        /// indexer throws KeyNotFoundException for an unknown table name, which is why
        /// ConvertToCommon checks the name before calling.
        /// </summary>
        static Tuple<float, UnitConversionMethod> GetConversionMethod(string conversionTableKey, int unitCode)
        {
            var convTable = UnitConversionTables[conversionTableKey];
            if (convTable.ContainsKey(unitCode))
            {
                return convTable[(unitCode)];
            }


            return null;
        }

        #region Temperature Enhanced Scaling

        /// <summary>
        /// Handles the three codes that a single factor or offset cannot express. Codes 33 and 34
        /// need both a scale and an offset, and 104 is a reciprocal. Any other code comes back
        /// unchanged. Any conversionType other than FROM_COMMON_TO_NATIVE takes the else branches.
        /// The method is public and does not check which table a code came from.
        /// </summary>
        public static double FunctionConversion(UnitConversionType conversionType, int unitCode, double value)
        {
            // Starting from value makes every unhandled code an identity conversion.
            double conversionValue = value;
            switch (unitCode)
            {
                // Example: common 212 to native gives (212 − 32) / 1.8 = 100, and native 100 back
                // gives 100 × 1.7999999523162842 + 32 ≈ 212. The two directions use slightly
                // different divisor and multiplier literals, so a round trip is not bit-exact.
                case 33:
                    if (conversionType == UnitConversionType.FROM_COMMON_TO_NATIVE)
                        conversionValue = ((value - 32) / 1.8);

                    else
                        conversionValue = ((value * 1.7999999523162842) + 32);
                    break;
                // Example: common 491.6700134277344 gives native 0, and native 100 gives 100 ×
                // 1.7999999523162842 + 491.6700134277344 ≈ 671.67.
                case 34:
                    if (conversionType == UnitConversionType.FROM_COMMON_TO_NATIVE)
                        conversionValue = ((value - 491.6700134277344) / 1.7999999523162842);

                    else
                        conversionValue = ((value * 1.7999999523162842) + 491.6700134277344);
                    break;
                case 104:
                    if (conversionType == UnitConversionType.FROM_COMMON_TO_NATIVE)
                    {
                        // Example: common 10 gives 141.36019897460938 / 141.5 ≈ 0.999. Exactly
                        // −131.5 returns 0 instead of dividing by zero.
                        if (value == -131.50)
                            conversionValue = 0.0;
                        else
                        conversionValue = (141.36019897460938 / (value + 131.50));
                    }
                    else
                    {
                        // Example: native 1.0 gives 141.36019897460938 − 131.5 ≈ 9.86. Native 0
                        // returns 9999, and any result above 9999 is capped at 9999, which happens
                        // for native values below about 0.01395. Negative native values are not
                        // capped and give results below −131.5.
                        if (value == 0.0)
                            conversionValue = 9999;
                        else
                            conversionValue = (141.36019897460938 / value) - 131.50;
                        if (conversionValue > 9999)
                            conversionValue = 9999;

                    }

                        
                    break;

            }
            return conversionValue;
        }

        /// <summary>
        /// Converts one value in either direction using a named table, and conversionType alone
        /// picks the direction. An unknown table name, or a code missing from the table, returns
        /// value unchanged rather than throwing, unlike the switch methods. Example: table
        /// "PressureConversion", code 8, value 100, FROM_COMMON_TO_NATIVE gives 100 × 0.001 = 0.1.
        /// The same call in the other direction gives 100 / 0.001 = 100000.
        /// </summary>
        public static double ConvertToCommon(UnitConversionType conversionType, int unitCode, double value,
            string conversionTable)
        {
            // Starting from value means each early return, the NONE case and any method value
            // without a case all give the input back untouched.
            double converedValue = value;
            if (!UnitConversionTables.ContainsKey(conversionTable))
                return converedValue;
            var method = GetConversionMethod(conversionTable, unitCode);

            if (method == null)
                return converedValue;

            switch (method.Second)
            {
                case UnitConversionMethod.NONE:
                    converedValue = value;
                    break;
                // Example with code 35 and its −273.15 bias: FROM_COMMON_TO_NATIVE turns 0 into
                // −273.15, and the other direction turns −273.15 back into 0.
                case UnitConversionMethod.Bias:
                    if (conversionType == UnitConversionType.FROM_COMMON_TO_NATIVE)
                        converedValue = value + method.First;
                    else
                    {
                        converedValue = value - method.First;
                        }
                    break;
                case UnitConversionMethod.Scalar:
                    if (conversionType == UnitConversionType.FROM_COMMON_TO_NATIVE)
                        converedValue = value * method.First;
                    else
                    {
                        // This division relies on every Scalar factor being non-zero, and no
                        // factor in InitalizeUnitTables is zero. A zero factor would produce
                        // infinity or NaN here, not an exception, because the arithmetic is
                        // floating point.
                        converedValue = value / method.First;
                        }
                    break;
                case UnitConversionMethod.Function:
                    // Function entries ignore method.First. FunctionConversion receives the same
                    // unitCode, so a Function entry must use a code that FunctionConversion
                    // handles (33, 34 or 104), or its value passes through unchanged.
                    converedValue = FunctionConversion(conversionType, unitCode, value);
                    break;
            }
            return converedValue;

        }

        #endregion
        /////////////////////////////////////////////////////////////////////////
        // conversion from a density in the selected unit to KG/l
        /////////////////////////////////////////////////////////////////////////
        static public double ConvertDensity2KGPerL(double sfpValue, int nUnitsCode)
        {
            double density = 0;
            // Converts a density in the unit of nUnitsCode to kg/L using the same factors as
            // ConvertDensity2GramPerCm3. It returns the result directly instead of through an out
            // parameter and bool. Example: 1000 DU_KG_PER_CUMETER gives 1000 ×
            // 0.0010000000474974513 ≈ 1.0 kg/L. Unknown codes throw NotImplementedException.
            switch ((Unit_Code)nUnitsCode)
            {
                case Unit_Code.DU_SG:

                    density = sfpValue * 0.9990119934082031;
                    break;
                case Unit_Code.DU_GRAMS_PER_CUCENTIMETER:

                    density = (sfpValue * 1);
                    break;
                case Unit_Code.DU_KG_PER_CUMETER:

                    density = (sfpValue * 0.0010000000474974513);
                    break;
                case Unit_Code.DU_POUNDS_PER_USGAL:

                    density = (sfpValue * 0.11982999742031097);
                    break;
                case Unit_Code.DU_POUNDS_PER_CUFT:

                    density = (sfpValue * 0.016019999980926514);
                    break;
                case Unit_Code.DU_GRAMS_PER_MILLILITER:

                    density = (sfpValue * 1);
                    break;
                case Unit_Code.DU_KG_PER_LITER:

                    density = (sfpValue * 1);
                    break;
                case Unit_Code.DU_GRAMS_PER_LITER:

                    density = (sfpValue * .0010000000474974513);
                    break;
                case Unit_Code.DU_POUNDS_PER_CUINCH:

                    density = (sfpValue * 27.679899215698242);
                    break;
                case Unit_Code.DU_SHORT_TONS_PER_CUYD:

                    density = (sfpValue * 1.1865500211715698);
                    break;
                case Unit_Code.DU_DEGRESS_API:

                    // Example: 10 °API gives 141.36019897460938 / 141.5 ≈ 0.999 kg/L. Exactly
                    // −131.5 returns the initial 0.
                    if (sfpValue != (-131.50))
                        density = (141.36019897460938 / (sfpValue + 131.50));
                    break;

                default:
                    throw new NotImplementedException();
            }
            return density;
        }
        #endregion
    }
}
