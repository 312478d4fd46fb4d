// Stand-in for the EV3 brick: a simulated robot on a field of black lines read from a text file.
// Wheels 5.6 cm across on B (left, mounted mirrored) and C (right), 12 cm apart; a motor at power p
// turns 10 p degrees a second and stops at once. Colour sensor 2 sits on the right and 3 on the
// left, 8 cm ahead of the axle and 1.5 cm from the middle. Time is simulated in 5 ms steps.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.SmallBasic.Library;

namespace SmallBasicEV3Extension
{
  static class Robot
  {
    const double Step = 0.005;
    const double WheelDiameter = 5.6;
    const double WheelDistance = 12;
    const double SensorAhead = 8;
    const double SensorAside = 1.5;
    // Motor A to D: degrees a second, degrees turned since the reset and degrees a Move has left,
    // all as the shaft turns; Invert reverses only the commands and counts given through Run and Count.
    static readonly double[] speed = new double[4];
    static readonly double[] turned = new double[4];
    static readonly double[] remaining = new double[4];
    static readonly bool[] inverted = new bool[4];
    static readonly List<double[]> lines = new List<double[]>();
    static double x;
    static double y;
    static double heading;

    static Robot()
    {
      string field = Environment.GetEnvironmentVariable("EV3_FIELD") ?? Path.Combine(AppContext.BaseDirectory, "field.txt");
      foreach (string item in File.ReadAllLines(field))
      {
        string[] words = item.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
          continue;
        }
        double[] numbers = Array.ConvertAll(words[1..], word => double.Parse(word, CultureInfo.InvariantCulture));
        if (words[0] == "start")
        {
          x = numbers[0];
          y = numbers[1];
          heading = numbers[2] * Math.PI / 180;
        }
        else if (words[0] == "line")
        {
          lines.Add(numbers);
        }
      }
    }

    internal static double Number(Primitive value)
    {
      return double.Parse(value.ToString(), CultureInfo.InvariantCulture);
    }

    internal static double Clamp(Primitive value)
    {
      return Math.Clamp(Number(value), -100, 100);
    }

    internal static List<int> Ports(Primitive ports)
    {
      List<int> found = new List<int>();
      foreach (char letter in ports.ToString().ToUpperInvariant())
      {
        if (letter >= 'A' && letter <= 'D')
        {
          found.Add(letter - 'A');
        }
      }
      found.Sort();
      return found;
    }

    internal static void Invert(int port)
    {
      inverted[port] = !inverted[port];
    }

    internal static void Run(int port, double power, double degrees)
    {
      speed[port] = 10 * (inverted[port] ? -power : power);
      remaining[port] = degrees;
    }

    internal static void ResetCount(int port)
    {
      turned[port] = 0;
    }

    internal static int Count(int port)
    {
      return (int)(inverted[port] ? -turned[port] : turned[port]);
    }

    // Steps time on until the motors have turned the degrees they were given.
    internal static void Finish(List<int> ports)
    {
      while (ports.Exists(port => speed[port] != 0 && remaining[port] > 0))
      {
        Tick();
      }
      ports.ForEach(port => speed[port] = 0);
    }

    internal static void Tick()
    {
      double[] delta = new double[4];
      for (int port = 0; port < 4; port++)
      {
        delta[port] = Math.Clamp(speed[port] * Step, -remaining[port], remaining[port]);
        remaining[port] -= Math.Abs(delta[port]);
        turned[port] += delta[port];
      }
      double left = -delta[1] / 360 * Math.PI * WheelDiameter;
      double right = delta[2] / 360 * Math.PI * WheelDiameter;
      double turn = (right - left) / WheelDistance;
      x += (left + right) / 2 * Math.Cos(heading + turn / 2);
      y += (left + right) / 2 * Math.Sin(heading + turn / 2);
      heading += turn;
    }

    // Reflected light under the sensor on the left (side 1) or right (side -1): 70 over white and 5
    // over a line 2 cm wide, blended across a 1 cm spot at its edge.
    internal static int Reflection(int side)
    {
      double px = x + SensorAhead * Math.Cos(heading) - side * SensorAside * Math.Sin(heading);
      double py = y + SensorAhead * Math.Sin(heading) + side * SensorAside * Math.Cos(heading);
      double black = 0;
      foreach (double[] line in lines)
      {
        double dx = line[2] - line[0];
        double dy = line[3] - line[1];
        double along = Math.Clamp(((px - line[0]) * dx + (py - line[1]) * dy) / (dx * dx + dy * dy), 0, 1);
        double distance = Math.Sqrt(Math.Pow(px - line[0] - along * dx, 2) + Math.Pow(py - line[1] - along * dy, 2));
        black = Math.Max(black, Math.Clamp(1.5 - distance, 0, 1));
      }
      return (int)Math.Round(70 - 65 * black);
    }

    internal static void Show(string what)
    {
      double degrees = (heading * 180 / Math.PI % 360 + 360) % 360;
      Console.WriteLine(FormattableString.Invariant($"{what}: x {x:F1} y {y:F1} heading {degrees:F0}"));
    }
  }
}
