/*
 * Static numeric helpers for angle work: degree/radian conversion, folding an angle into one turn,
 * snapping values within a tolerance to zero or a whole number, sign testing and rotating a 3x3
 * integer grid. The tolerance-aware methods all compare through IsSameNumbers, and CheckAngle
 * feeds the rounded conversions.
 */
using System;

namespace WelveTra
{
  public class qNMath
  {
    /// <summary>
    /// Привести угол к одному обороту с учётом точности.
    /// </summary>
    public static double CheckAngle(double Angle, double q_prec)
    {
      // Removes or adds full turns until the angle lies in [-2π, 2π], keeping its sign; for
      // example, 7 becomes 0.7168 and -7 becomes -0.7168. Results within q_prec of 0 or ±2π become
      // 0, and others snap to a whole number if they are close enough.
      double r = 2.0 * Math.PI;
      while (Angle > r) Angle = Angle - r;
      if (Angle < 0)
      {
        while (Angle < r * -1) Angle = Angle + r;
      }

      if (IsSameNumbers(Angle, 0, q_prec)) return 0;
      if (IsSameNumbers(Math.Abs(Angle), r, q_prec)) return 0;
      return CheckNumberToIntByPrec(Angle, q_prec);
    }




    public static double CheckNumberIsZero(double q_Oper1, double q_prec)
    {
      if (IsSameNumbers(q_Oper1, 0, q_prec)) return 0;
      return q_Oper1;
    }


    public static double CheckNumberToIntByPrec(double q_Oper1, double q_prec)
    {
      // For negative input, the ceiling minus one lies on the floor side, so both neighbouring
      // integers get tested. For example, -2.0001 first tries -3, fails, then truncates to -2 and
      // matches if q_prec is at least 0.0001.
      double dNum3 = Math.Ceiling(q_Oper1);
      if (q_Oper1 < 0) dNum3 = dNum3 - 1;

      if (IsSameNumbers(q_Oper1, dNum3, q_prec)) return dNum3;
      if (IsSameNumbers(q_Oper1, Math.Truncate(q_Oper1), q_prec)) return Math.Truncate(q_Oper1);

      return q_Oper1;
    }

    /// <summary>
    /// Переводит градусы в радианы
    /// </summary>
    public static double dgr2rad(double Angle)
    {
      return Angle = Angle * Math.PI / 180;
    }

    /// <summary>
    /// Переводит градусы в радианы
    /// </summary>
    public static double dgr2rad(double Angle, int Round, double q_prec)
    {
      // For example, 450° gives 7.854 rad, which CheckAngle folds to 1.5708; the result is then
      // rounded to Round decimals.
      Angle = Angle * Math.PI / 180;
      return Math.Round(CheckAngle(Angle, q_prec), Round);
    }

    public static bool IsSameNumbers(double q_Oper1, double q_Oper2, double q_prec)
    {
      return (Math.Abs(q_Oper1 - q_Oper2) <= q_prec);
    }

    /// <summary>
    /// q_Oper2 and q_Oper3 are each compared only to q_Oper1, so they may differ from each other by
    /// up to twice q_prec.
    /// </summary>
    public static bool IsSameNumbers(double q_Oper1, double q_Oper2, double q_Oper3, double q_prec)
    {
      return ((Math.Abs(q_Oper1 - q_Oper2) <= q_prec) && (Math.Abs(q_Oper1 - q_Oper3) <= q_prec));
    }
    public static bool IsZero(double q_n, double q_prec)
    {
      return IsSameNumbers(q_n, 0, q_prec);
    }

    /// <summary>
    /// Вычислить знак.
    /// </summary>
    public static int NegPos0(double q_n)
    {
      if (q_n == 0) return 0;
      double z = q_n / Math.Abs(q_n);
      if (z == 0) return 0;
      if (z < 0) return -1;
      return 1;
    }

    /// <summary>
    /// Writes a rotated copy of a 3x3 grid into q_ArrOut. At 90 it sets out[r,c] = in[2-c,r],
    /// clockwise with row 0 on top; 180 mirrors both axes; 270 sets out[r,c] = in[c,2-r]. Any other
    /// angle leaves q_ArrOut unchanged.
    /// </summary>
    public static void qRotateMatrix3x3(ref int[,] q_ArrIn, ref int[,] q_ArrOut, int q_Angle)
    {
      int i, j, k, n;

      if (q_Angle == 90)
      {
        for (i = 0, n = 2; i < 3; i++, n--)
        {
          for (j = 0, k = 2; j < 3; j++, k--)
          {
            q_ArrOut[j, i] = q_ArrIn[n, j];
          }
        }
      }

      if (q_Angle == 180)
      {
        for (i = 0, n = 2; i < 3; i++, n--)
        {
          for (j = 0, k = 2; j < 3; j++, k--)
          {
            q_ArrOut[j, i] = q_ArrIn[k, n];
          }
        }
      }

      if (q_Angle == 270)
      {
        for (i = 0, n = 2; i < 3; i++, n--)
        {
          for (j = 0, k = 2; j < 3; j++, k--)
          {
            q_ArrOut[j, i] = q_ArrIn[i, k];
          }
        }
      }
    }


    public static double rad2dgr(double Angle)
    {
      return Angle = Angle * 180 / Math.PI;
    }

    public static double rad2dgr(double Angle, int Round, double q_prec)
    {
      Angle = CheckAngle(Angle, q_prec) * 180 / Math.PI;
      // The radian value is folded by CheckAngle before conversion, so the degree result stays
      // within one turn.
      return Math.Round(Angle, Round);
    }

  }
}
