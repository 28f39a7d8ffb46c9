using System;
using System.Windows.Forms;
using System.Globalization;
using System.Windows;


/// <summary>
/// A TextBox that blocks typed characters other than digits, the culture's decimal and group
/// separators, the negative sign, backspace and, if AllowSpace is set, a space. Pasted text is not
/// filtered, and separators may repeat.
/// </summary>
public class NumericTextBox : TextBox
{
    private bool allowSpace = false;
    protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
    {
        // Обработаем стандартные символы...
        base.OnKeyPress(e);
        // Получим текущий формат или разделители целой и дробной частей... 
        NumberFormatInfo numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;
        string decimalSeparator = numberFormatInfo.NumberDecimalSeparator;
        string groupSeparator = numberFormatInfo.NumberGroupSeparator;
        string negativeSign = numberFormatInfo.NegativeSign;
        // Проверяем, если в разделе с цифрами имеется необычный символ... 
        if (groupSeparator == '\u00A0'.ToString())
        {
            // ...то замещаем его обычным пробелом... 
            groupSeparator = " ";
        }
        // Представим введенный символ в строковом формате... 
        string keyInput = e.KeyChar.ToString();
        if (Char.IsDigit(e.KeyChar))
        {
            // Цифры вводить разрешено... 
        }
        else if (keyInput.Equals(decimalSeparator) || keyInput.Equals(groupSeparator) ||
          keyInput.Equals(negativeSign))
        {
            // Разрешен ввод десятичного разделителя или отделителя разрядов, или символа... 
        }
        else
        {
            // Кроме того, ни других символов не разрешаем...             
            if(e.KeyChar ==8) //backspase
                return;
            else if(allowSpace && e.KeyChar == 32) //space
            {
                return; //space
            }    
            e.Handled = true;
        }
    }

    /// <summary>
    /// Throws if the text is empty or not an integer in the current culture, such as text
    /// containing a decimal separator.
    /// </summary>
    public int IntValue
    {
        get
        {
            return int.Parse(this.Text);
        }
    }

    /// <summary>
    /// Throws on empty text or a lone separator or sign.
    /// </summary>
    public decimal DecimalValue
    {
        get
        {
            return decimal.Parse(this.Text);
        }
    }

    public bool AllowSpace
    {
        get
        {
            return allowSpace;
        }
        set
        {
            allowSpace = value;
        }
    }
}
