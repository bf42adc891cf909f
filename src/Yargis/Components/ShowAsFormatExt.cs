/*
 * Formats values for display. Numeric values are scaled, rounded to two decimals and decorated
 * according to the format, while anything else is returned through ToString unchanged.
 */
using System;
using Microsoft.Xna.Framework;
using XEL;

namespace Yargis.Components
{
    public static class ShowAsFormatExt
    {
        public static string FormatValue<ValueType>(this ShowAsFormat type, ValueType val)
        {
            if (ArithmeticExt.IsNumericType(typeof(ValueType)))
            {
                object nVal = type.PreFormatValue(val);
                // E.g. Percent turns 0.125 into 12.5 and then "12.50%"; Kilos turns 2500 into 2.5
                // and then "2.50K".
                string dis = Math.Round(Convert.ToDecimal(nVal), 2).ToString("f02");
                dis = type.PostFormatValue(dis);
                return dis;
            }
            return val.ToString();
        }
        public static object PreFormatValue(this ShowAsFormat type, object val)
        {
            if (type == ShowAsFormat.Percent)
                return ArithmeticExt.Evaluate(ArithmeticRole.Multiplier, val, 100f);
            if (type == ShowAsFormat.Kilos)
                return ArithmeticExt.Evaluate(ArithmeticRole.Divisor, val, 1000f);
            return val;
        }
        public static string PostFormatValue(this ShowAsFormat type, string disp)
        {
            if (type == ShowAsFormat.Percent)
                return disp + "%";
            if (type == ShowAsFormat.Money)
            {
                int ind = 0;
                // The dollar sign goes after a leading minus, so "-5.00" becomes "-$5.00".
                if (disp.StartsWith("-")) ind++;
                return disp.Insert(ind, "$");
            }
            if (type == ShowAsFormat.Kilos)
                return disp + "K";
            return disp;
        }
    }
}
