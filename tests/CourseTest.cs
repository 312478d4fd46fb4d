// Runs the built program as the README starts it, on the shipped field with no input.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

public static class CourseTest
{
  [Fact]
  public static void RunsTheWholeCourseToItsEnd()
  {
    ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Program.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
    start.Environment.Remove("EV3_FIELD");
    using Process program = Process.Start(start);
    program.StandardInput.Close();
    bool ended = program.WaitForExit(60000);
    if (!ended)
    {
      program.Kill();
    }
    Assert.True(ended);
    string[] lines = program.StandardOutput.ReadToEnd().Split('\n');
    Assert.Equal(3, lines.Count(line => line.StartsWith("Buttons.Wait")));
    // The shipped field starts the robot at x 28 on the line y 200, with crossings every 40 cm.
    // After the calibration stop it follows the line for 1970 degrees (96.3 cm) and on to the next
    // crossing its sensors, 8 cm ahead of the axle, meet.
    string[][] stops = lines.Where(line => line.StartsWith("Motor.Stop")).Select(line => line.Split(' ')).ToArray();
    double calibrated = double.Parse(stops[0][4], CultureInfo.InvariantCulture);
    double crossing = Math.Ceiling((calibrated + 1970 / 360.0 * Math.PI * 5.6 + 8) / 40) * 40;
    Assert.InRange(double.Parse(stops[1][4], CultureInfo.InvariantCulture), crossing - 10, crossing - 7);
    Assert.InRange(double.Parse(stops[1][6], CultureInfo.InvariantCulture), 199, 201);
    // After the first wait the stretch follows the line for 2720 degrees (132.9 cm) and on to a
    // crossing.
    Assert.True(Distance(stops[9], stops[10]) > 2720 / 360.0 * Math.PI * 5.6);
    // The 550 degrees (26.9 cm) before the coasting stop count from the right turn before them.
    int coasting = Array.FindIndex(stops, stop => stop[2] == "coasting:");
    Assert.InRange(Distance(stops[coasting - 1], stops[coasting]), 26, 29);
    // Each of the seven crossings before the last wait is passed, not just 50 degrees driven seven
    // times (17.1 cm).
    Assert.True(Distance(stops[21], stops[22]) > 40);
  }

  static double Distance(string[] from, string[] to)
  {
    double x = double.Parse(to[4], CultureInfo.InvariantCulture) - double.Parse(from[4], CultureInfo.InvariantCulture);
    double y = double.Parse(to[6], CultureInfo.InvariantCulture) - double.Parse(from[6], CultureInfo.InvariantCulture);
    return Math.Sqrt(x * x + y * y);
  }
}
