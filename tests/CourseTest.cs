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
  }
}
