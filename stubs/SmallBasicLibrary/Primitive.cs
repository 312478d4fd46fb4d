// Replacement for Small Basic's value type, Microsoft.SmallBasic.Library.Primitive, with only the
// members the program calls.
using System;
using System.Globalization;

namespace Microsoft.SmallBasic.Library
{
  /// <summary>
  /// Holds a value as optional text and a decimal parsed from it (0 when parsing fails); arithmetic
  /// and comparisons use only the decimal, and comparisons give the text True or False, which the
  /// bool conversion reads.
  /// </summary>
  public struct Primitive
  {
    readonly string text;
    readonly decimal number;

    public Primitive(string text)
    {
      this.text = text;
      decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
    }

    public Primitive(int number) : this((decimal)number)
    {
    }

    public Primitive(double number) : this((decimal)number)
    {
    }

    Primitive(decimal number)
    {
      text = null;
      this.number = number;
    }

    public static implicit operator Primitive(int number)
    {
      return new Primitive(number);
    }

    public static implicit operator Primitive(double number)
    {
      return new Primitive(number);
    }

    public static implicit operator bool(Primitive value)
    {
      return string.Equals(value.text, "True", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Text that is not a number adds as 0 in this stub, unlike Small Basic, which joins such text.
    /// </summary>
    public static Primitive operator +(Primitive a, Primitive b)
    {
      return new Primitive(a.number + b.number);
    }

    public static Primitive operator -(Primitive a, Primitive b)
    {
      return new Primitive(a.number - b.number);
    }

    public static Primitive operator *(Primitive a, Primitive b)
    {
      return new Primitive(a.number * b.number);
    }

    public static Primitive operator /(Primitive a, Primitive b)
    {
      return new Primitive(a.number / b.number);
    }

    public static Primitive operator <(Primitive a, Primitive b)
    {
      return Truth(a.number < b.number);
    }

    public static Primitive operator >(Primitive a, Primitive b)
    {
      return Truth(a.number > b.number);
    }

    public static Primitive operator <=(Primitive a, Primitive b)
    {
      return Truth(a.number <= b.number);
    }

    public static Primitive operator >=(Primitive a, Primitive b)
    {
      return Truth(a.number >= b.number);
    }

    public static Primitive operator ==(Primitive a, Primitive b)
    {
      return Truth(a.number == b.number);
    }

    public static Primitive operator !=(Primitive a, Primitive b)
    {
      return Truth(a.number != b.number);
    }

    public static Primitive op_And(Primitive a, Primitive b)
    {
      return Truth(a && b);
    }

    public static Primitive op_Or(Primitive a, Primitive b)
    {
      return Truth(a || b);
    }

    public override bool Equals(object other)
    {
      return other is Primitive primitive && number == primitive.number;
    }

    public override int GetHashCode()
    {
      return number.GetHashCode();
    }

    public override string ToString()
    {
      return text ?? number.ToString(CultureInfo.InvariantCulture);
    }

    static Primitive Truth(bool value)
    {
      return new Primitive(value ? "True" : "False");
    }
  }
}
