/*
 * Turns trace data into short text for WPF bindings. One converter marks a statement as a call or
 * a return, using an arrow and the function name. The other shows a bool expanded state as a [-]
 * or [+] sign and reads that sign back.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;


namespace ZalnoRia.CPROVER_Plugin
{
    [ValueConversion(typeof(Statement), typeof(string))]
    class CallReturnToSimbolCoverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            Statement stmt = (Statement)value;

            // A call takes priority over a return, so a statement with both names set shows only
            // the call. A statement with neither name set shows an empty string.
            if (stmt.Function_call != "")
                return "⇙ " + stmt.Function_call;

            if (stmt.Function_return != "")
                return "⇗ " + stmt.Function_return;

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    [System.Windows.Data.ValueConversion(typeof(bool), typeof(string))]
    public class BoolToExpSignConvertor : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            bool expanded = (bool)value;
            if (expanded)
                return "[-]";
            else
                return "[+]";
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            string sign = (string)value;
            // Any text other than exactly "[+]" reads back as expanded.
            if (sign == "[+]")
                return false;
            else return true;
        }
        #endregion
    }
}
