/*
 * Fits a three-point thermistor model, 1/T = A + B·ln R + C·(ln R)³ with T in kelvin, and derives
 * resistor values and control voltages from it. InvertForSHH fits the coefficients from
 * resistance–temperature pairs, and Temp2Res runs the model backwards. The Calc methods share
 * state through public fields: CalcR1 must run before CalcR2 and CalcR3, and those before CalcSetT
 * and CalcGain, because each reads fields the earlier ones write.
 */
using System;
using System.Linq;

namespace WTCP_Calculator2 {
   class Calculator {
      protected const Double KELVIN_OFFSET = 273.15;
      private const int X = 0, Y = 1, Z = 2;

      public Double R1;
      public Double R2;
      public Double R3;
      public Double R_Set_T;
      public Double hi_temp;
      public Double low_temp;
      public Double mid_temp;
      public Double set_temp;
      public Double R_hi_temp;
      public Double R_low_temp;
      public Double R_mid_temp;
      public Double R_Sense;
      public Double Vref;
      public Double Ilim_cool;
      public Double Ilim_heat;
      public Double Vlim;
      public Double V_Ilim_cool;
      public Double V_Ilim_heat;
      public Double V_Vlim;
      public Double V_Set_T;
      public Double A;
      public Double B;
      public Double C;
      public Double gain;
      public Boolean shhError;

      public Double[] ResPair;
      public Double[] TempPair;
      public Double[] SHHConst;

      public Calculator() {
         R1 = 14.205;
         R2 = 6.1479;
         R3 = 59.6887;
         hi_temp = 40.0;
         low_temp = 20.0;
         // Computed once here; later changes to hi_temp or low_temp do not update it.
         mid_temp = (hi_temp + low_temp) / 2.0;
         A = 1.1279e-3;
         B = 2.3429e-4;
         C = 0.87298e-7;
         Vref = 2.455;
         R_Sense = 0.008;

         ResPair = new Double[3];
         TempPair = new Double[3];
         SHHConst = new Double[3];
      }

      /// <summary>
      /// The parameters shadow the fields of the same names. Returns false when the determinant is
      /// exactly zero, leaving SHHConst untouched, or when an array is null or too short.
      /// </summary>
      public Boolean InvertForSHH( Double[] ResPair, Double[] TempPair, ref Double[] SHHConst ) {
         try {
            Double c0, c1, c2, c3;
            // Column 0 is never read; columns 1–3 hold 1, ln R and (ln R)³ per point.
            Double[,] A;
            Double a1, a2, a3, b1, b2, b3;

            a1 = Math.Log( ResPair[ 0 ] );
            a2 = Math.Log( ResPair[ 1 ] );
            a3 = Math.Log( ResPair[ 2 ] );

            A = new Double[, ] {
               { 0.0, 1.0, a1, Math.Pow( a1, 3.0 ) }
               , { 0.0, 1.0, a2, Math.Pow( a2, 3.0 ) }
               , { 0.0, 1.0, a3, Math.Pow( a3, 3.0 ) }
            };

            b1 = 1.0 / ( TempPair[ 0 ] + KELVIN_OFFSET );
            b2 = 1.0 / ( TempPair[ 1 ] + KELVIN_OFFSET );
            b3 = 1.0 / ( TempPair[ 2 ] + KELVIN_OFFSET );

            // Cramer's rule: c3 is the system determinant; c1, c2 and c0 replace column 1, 2 or 3
            // with the b values, so dividing each by c3 gives A, B and C.
            c3 = ( A[ 0, 1 ] * A[ 1, 2 ] * A[ 2, 3 ] ) + ( A[ 0, 2 ] * A[ 1, 3 ] * A[ 2, 1 ] ) + ( A[ 0, 3 ] * A[ 1, 1 ] * A[ 2, 2 ] ) - ( A[ 0, 3 ] * A[ 1, 2 ] * A[ 2, 1 ] ) - ( A[ 0, 2 ] * A[ 1, 1 ] * A[ 2, 3 ] ) - ( A[ 0, 1 ] * A[ 1, 3 ] * A[ 2, 2 ] );
            c1 = ( b1 * A[ 1, 2 ] * A[ 2, 3 ] ) + ( A[ 0, 2 ] * A[ 1, 3 ] * b3 ) + ( A[ 0, 3 ] * b2 * A[ 2, 2 ] ) - ( A[ 0, 3 ] * A[ 1, 2 ] * b3 ) - ( A[ 0, 2 ] * b2 * A[ 2, 3 ] ) - ( b1 * A[ 1, 3 ] * A[ 2, 2 ] );
            c2 = ( A[ 0, 1 ] * b2 * A[ 2, 3 ] ) + ( b1 * A[ 1, 3 ] * A[ 2, 1 ] ) + ( A[ 0, 3 ] * A[ 1, 1 ] * b3 ) - ( A[ 0, 3 ] * b2 * A[ 2, 1 ] ) - ( b1 * A[ 1, 1 ] * A[ 2, 3 ] ) - ( A[ 0, 1 ] * A[ 1, 3 ] * b3 );
            c0 = ( A[ 0, 1 ] * A[ 1, 2 ] * b3 ) + ( A[ 0, 2 ] * b2 * A[ 2, 1 ] ) + ( b1 * A[ 1, 1 ] * A[ 2, 2 ] ) - ( b1 * A[ 1, 2 ] * A[ 2, 1 ] ) - ( A[ 0, 2 ] * A[ 1, 1 ] * b3 ) - ( A[ 0, 1 ] * b2 * A[ 2, 2 ] );

            if ( c3 == 0 ) {
               throw ( new Exception( ) );
            }
            SHHConst[ 0 ] = c1 / c3;
            SHHConst[ 1 ] = c2 / c3;
            SHHConst[ 2 ] = c0 / c3;
            return ( true );
         } catch {
            return ( false );
         }
      }

      /// <summary>
      /// Solves C·L³ + B·L + (A − 1/T) = 0 for L = ln R by Cardano's formula and returns e^L. Both
      /// Pow bases stay non-negative when B/C is positive. With the defaults at 25 °C, x ≈ −25500
      /// and y ≈ 29640, so L ≈ 34.87 − 25.66 ≈ 9.21, about 10,000 ohms.
      /// </summary>
      public Double Temp2Res( Double temp, Double A, Double B, Double C ) {
         Double oneThird = 1.0 / 3.0;
         Double x = ( A - ( 1.0 / ( temp + KELVIN_OFFSET ) ) ) / C;
         Double y = Math.Sqrt( Math.Pow( ( B / ( 3.0 * C ) ), 3.0 ) + ( Math.Pow( x, 2.0 ) / 4.0 ) );
         return ( Math.Exp( Math.Pow( ( y - ( x / 2.0 ) ), oneThird ) - Math.Pow( ( y + ( x / 2.0 ) ), oneThird ) ) );
      }

      /// <summary>
      /// Returns false and keeps R1 when the divisor is zero. Example: R_hi_temp 5, R_low_temp 12,
      /// R_mid_temp 8 give divisor 1 and numerator 8·17 − 2·60 = 16, so R1 = 24.
      /// </summary>
      public Boolean CalcR1() {
         Boolean success = false;
         if ( ( R_hi_temp + R_low_temp - ( 2.0 * R_mid_temp ) ) != 0 ) {
            R1 = R_mid_temp + ( ( ( R_mid_temp * ( R_hi_temp + R_low_temp ) ) - ( 2.0 * R_hi_temp * R_low_temp ) ) / ( R_hi_temp + R_low_temp - ( 2.0 * R_mid_temp ) ) );
            success = true;
         }
         return ( success );
      }

      /// <summary>
      /// With the example, R2 = 24 − 8 = 16.
      /// </summary>
      public void CalcR2() {
         R2 = R1 - R_mid_temp;
      }
      /// <summary>
      /// With the example, R3 = 24·28/4 = 168. If R_low_temp equals R_mid_temp, double division
      /// gives infinity or NaN; nothing throws.
      /// </summary>
      public void CalcR3() {
         R3 = R1 * ( R1 + R_low_temp - R_mid_temp ) / ( R_low_temp - R_mid_temp );
      }
      /// <summary>
      /// R_Set_T has no default and starts at 0.
      /// </summary>
      public void CalcSetT() {
         V_Set_T = 0.5 * Vref * R3 * ( ( 1.0 / R3 ) - ( 1.0 / R1 ) + ( 1.0 / ( R2 + R_Set_T ) ) );
      }
      /// <summary>
      /// With the defaults, a limit of 1.0 gives 1.2275 + 0.2 = 1.4275; CalcIlimHeat subtracts the
      /// same term, giving 1.0275.
      /// </summary>
      public void CalcIlimCool() {
         V_Ilim_cool = ( Vref / 2.0 ) + ( 25.0 * Ilim_cool * R_Sense );
      }
      public void CalcIlimHeat() {
         V_Ilim_heat = ( Vref / 2.0 ) - ( 25.0 * Ilim_heat * R_Sense );
      }
      public void CalcVlim() {
         V_Vlim = ( Vlim / 5.0 );
      }
      /// <summary>
      /// With the example, 2·168/8 = 42.
      /// </summary>
      public void CalcGain() {
         gain = 2 * ( R3 / R_mid_temp );
      }

      public Boolean IsDouble( string src, out Double result ) {
         if ( !Double.TryParse( src, out result ) ) {
            return ( false );
         }
         return ( true );
      }

      /// <summary>
      /// Out-of-range values are clamped, not rejected: with min 0 and max 10, "12.5" yields 10 and
      /// true.
      /// </summary>
      public Boolean GetDoubleValueInRange( Double min, Double max, Double initialValue, string src, out Double result ) {
         result = initialValue;
         if ( !Double.TryParse( src, out result ) ) {
            return ( false );
         }
         result = Math.Min( max, Math.Max( min, result ) );
         return ( true );
      }

   }
}
