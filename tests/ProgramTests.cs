/*
 * Drives Program.Main end to end by redirecting Console input and output, then checks the printed
 * text. Run feeds a scripted answer string and returns everything written. Each test's input must
 * therefore match the prompt order in Main, and once input runs out every remaining prompt keeps
 * its default.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace WTCP_Calculator2.Tests {
   // Each test answers Program's prompts line by line; an empty line keeps the default.
   public class ProgramTests {
      private static string Run( string input ) {
         StringWriter output = new StringWriter();
         Console.SetIn( new StringReader( input ) );
         Console.SetOut( output );
         Program.Main();
         return ( output.ToString() );
      }

      [Fact]
      public void FitsTheDefaultConstantsBackFromTheirOwnPairs() {
         Calculator calc = new Calculator();
         string input = "y\n";
         foreach ( Double temp in new Double[] { 20.0, 30.0, 40.0 } ) {
            // The R round-trip format keeps each resistance exact, so the fit can recover the
            // constructor's constants to five digits.
            input += temp + "\n" + calc.Temp2Res( temp, calc.A, calc.B, calc.C ).ToString( "R" ) + "\n";
         }
         string output = Run( input );
         Assert.Contains( "A = 0.0011279\n", output );
         Assert.Contains( "B = 0.00023429\n", output );
         Assert.Contains( "C = 8.7298E-08\n", output );
      }

      [Fact]
      public void DefaultsGiveTheConstructorsOwnNetwork() {
         string output = Run( "" );
         Assert.Contains( "mid_temp (°C) [30]", output );
         Assert.Contains( "R1 = 14.205 kΩ\n", output );
         Assert.Contains( "R2 = 6.1479 kΩ\n", output );
         Assert.Contains( "R3 = 59.689 kΩ\n", output );
         Assert.Contains( "gain = 14.816\n", output );
      }

      [Fact]
      public void SetTemperatureAtMidGivesHalfVref() {
         // Seven empty lines pass the fit question, A, B, C and the low, hi and mid temperatures,
         // so 30 lands on set_temp; 30 is the mid_temp default.
         Assert.Contains( "V_Set_T = 1.2275 V\n", Run( "\n\n\n\n\n\n\n30\n" ) );
      }

      [Fact]
      public void LimitVoltages() {
         // Ten empty lines cover the fit question, A to C, and the six prompts through R_Sense.
         // Then 2, 1.5 and 4 go to Ilim_cool, Ilim_heat and Vlim.
         string output = Run( "\n\n\n\n\n\n\n\n\n\n2\n1.5\n4\n" );
         Assert.Contains( "V_Ilim_cool = 1.6275 V\n", output );
         Assert.Contains( "V_Ilim_heat = 0.9275 V\n", output );
         Assert.Contains( "V_Vlim = 0.8 V\n", output );
      }

      [Fact]
      public void NonNumbersAreAskedAgainAndTemperaturesClamped() {
         // abc is rejected at A and at low_temp, so each of those prompts appears twice. 200 for
         // hi_temp is clamped to 150, which the R_hi_temp line checks.
         string output = Run( "\nabc\n\n\n\nabc\n\n200\n" );
         Assert.Equal( 2, Regex.Matches( output, "\"abc\" is not a number" ).Count );
         Assert.Equal( 2, Regex.Matches( output, Regex.Escape( "A [0.0011279]: " ) ).Count );
         Assert.Equal( 2, Regex.Matches( output, Regex.Escape( "low_temp (°C) [20]: " ) ).Count );
         Calculator calc = new Calculator();
         Assert.Contains( "R_hi_temp = " + ( calc.Temp2Res( 150.0, calc.A, calc.B, calc.C ) / 1000.0 ).ToString( "G5" ) + " kΩ\n", output );
      }

      /// <summary>
      /// Equal resistances at 20 and 30 °C give InvertForSHH no solution. Three equal temperatures
      /// make CalcR1 fail.
      /// </summary>
      [Theory]
      [InlineData( "y\n20\n1\n30\n1\n40\n5000\n", "These pairs give no Steinhart-Hart constants." )]
      [InlineData( "\n\n\n\n20\n20\n20\n", "These temperatures give no linearisation network." )]
      public void InputsWithNoSolutionAreReported( string input, string message ) {
         string output = Run( input );
         Assert.Contains( message, output );
         // R1 is printed only when both the fit and CalcR1 succeed.
         Assert.DoesNotContain( "R1 =", output );
      }
   }
}
