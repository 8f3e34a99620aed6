/*
 * Runs a console dialogue that fills a Calculator with thermistor constants, temperatures and
 * limits, then prints the network and limit values it computes. Main asks every question in a
 * fixed order through Ask, which reads one line per prompt, so scripted input must follow that
 * order. A, B and C either come straight from the user or are fitted from three
 * resistance/temperature pairs through InvertForSHH. The four temperatures become resistances
 * through Temp2Res. CalcR1 gates the remaining network steps, while the three limit voltages are
 * computed and printed whatever CalcR1 returned.
 */
using System;

namespace WTCP_Calculator2 {
   static class Program {
      /// <summary>
      /// Shared by Main and Ask. Main replaces it on each call, so every run starts from the
      /// Calculator's defaults.
      /// </summary>
      private static Calculator calc;

      public static void Main() {
         calc = new Calculator();
         Console.Write( "Fit A, B, C from three resistance/temperature pairs? (y/n) [n]: " );
         string answer = Console.ReadLine();
         // A null answer (end of input), or anything not starting with y in either case, takes the
         // manual branch.
         if ( answer != null && answer.Trim().StartsWith( "y", StringComparison.OrdinalIgnoreCase ) ) {
            for ( int i = 0; i < 3; i++ ) {
               calc.TempPair[ i ] = Ask( "Pair " + ( i + 1 ) + " temperature (°C)", calc.TempPair[ i ], -50.0, 150.0 );
               calc.ResPair[ i ] = Ask( "Pair " + ( i + 1 ) + " resistance (Ω)", calc.ResPair[ i ] );
            }
            // InvertForSHH fills SHHConst in place. On failure the run ends here, so no later
            // prompt is read and nothing more is printed.
            if ( !calc.InvertForSHH( calc.ResPair, calc.TempPair, ref calc.SHHConst ) ) {
               calc.shhError = true;
               Console.WriteLine( "These pairs give no Steinhart-Hart constants." );
               return;
            }
            calc.A = calc.SHHConst[ 0 ];
            calc.B = calc.SHHConst[ 1 ];
            calc.C = calc.SHHConst[ 2 ];
         } else {
            calc.A = Ask( "A", calc.A );
            calc.B = Ask( "B", calc.B );
            calc.C = Ask( "C", calc.C );
         }
         Show( "A", calc.A, "" );
         Show( "B", calc.B, "" );
         Show( "C", calc.C, "" );

         calc.low_temp = Ask( "low_temp (°C)", calc.low_temp, -50.0, 150.0 );
         calc.hi_temp = Ask( "hi_temp (°C)", calc.hi_temp, -50.0, 150.0 );
         calc.mid_temp = Ask( "mid_temp (°C)", calc.mid_temp, -50.0, 150.0 );
         calc.set_temp = Ask( "set_temp (°C)", calc.set_temp, -50.0, 150.0 );
         calc.Vref = Ask( "Vref (V)", calc.Vref, 0.0, 5.0 );
         calc.R_Sense = Ask( "R_Sense (Ω)", calc.R_Sense, 0.0, 1.0 );
         calc.Ilim_cool = Ask( "Ilim_cool (A)", calc.Ilim_cool, 0.0, 5.0 );
         calc.Ilim_heat = Ask( "Ilim_heat (A)", calc.Ilim_heat, 0.0, 5.0 );
         calc.Vlim = Ask( "Vlim (V)", calc.Vlim, 0.0, 5.0 );

         // Temp2Res gives ohms; the network is worked in kilohms.
         calc.R_low_temp = calc.Temp2Res( calc.low_temp, calc.A, calc.B, calc.C ) / 1000.0;
         calc.R_hi_temp = calc.Temp2Res( calc.hi_temp, calc.A, calc.B, calc.C ) / 1000.0;
         calc.R_mid_temp = calc.Temp2Res( calc.mid_temp, calc.A, calc.B, calc.C ) / 1000.0;
         calc.R_Set_T = calc.Temp2Res( calc.set_temp, calc.A, calc.B, calc.C ) / 1000.0;
         Show( "R_low_temp", calc.R_low_temp, "kΩ" );
         Show( "R_hi_temp", calc.R_hi_temp, "kΩ" );
         Show( "R_mid_temp", calc.R_mid_temp, "kΩ" );
         Show( "R_Set_T", calc.R_Set_T, "kΩ" );

         // The later network steps and their output run only when CalcR1 succeeds.
         if ( calc.CalcR1() ) {
            calc.CalcR2();
            calc.CalcR3();
            calc.CalcSetT();
            calc.CalcGain();
            Show( "R1", calc.R1, "kΩ" );
            Show( "R2", calc.R2, "kΩ" );
            Show( "R3", calc.R3, "kΩ" );
            Show( "gain", calc.gain, "" );
            Show( "V_Set_T", calc.V_Set_T, "V" );
         } else {
            Console.WriteLine( "These temperatures give no linearisation network." );
         }

         calc.CalcIlimCool();
         calc.CalcIlimHeat();
         calc.CalcVlim();
         Show( "V_Ilim_cool", calc.V_Ilim_cool, "V" );
         Show( "V_Ilim_heat", calc.V_Ilim_heat, "V" );
         Show( "V_Vlim", calc.V_Vlim, "V" );
      }

      // Asks for one number until a line is one; an empty line or the end of input keeps value.
      // With min and max the number goes through GetDoubleValueInRange, which clamps it.
      private static Double Ask( string name, Double value, Double min = Double.NaN, Double max = Double.NaN ) {
         while ( true ) {
            Console.Write( name + " [" + value + "]: " );
            string line = Console.ReadLine();
            if ( string.IsNullOrWhiteSpace( line ) ) {
               return ( value );
            }
            Double result;
            // A NaN min marks an unbounded prompt, so IsDouble is used; otherwise the current
            // value is passed along too. A rejected line loops back to the same prompt, so typing
            // abc and then Enter keeps the old value.
            Boolean ok = Double.IsNaN( min ) ? calc.IsDouble( line, out result ) : calc.GetDoubleValueInRange( min, max, value, line, out result );
            if ( ok ) {
               return ( result );
            }
            Console.WriteLine( "\"" + line.Trim() + "\" is not a number." );
         }
      }

      private static void Show( string name, Double value, string unit ) {
         // G5 keeps five significant digits, as in 8.7298E-08. TrimEnd drops the space left when
         // unit is empty, so a unitless line ends right after the number.
         Console.WriteLine( ( name + " = " + value.ToString( "G5" ) + " " + unit ).TrimEnd() );
      }
   }
}
