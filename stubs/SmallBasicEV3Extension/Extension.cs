// Replacement for the EV3 extension's Motor, Sensor and Buttons, with only the members the program
// calls. It drives the stand-in robot in Robot.cs instead of a brick; each call takes 5 ms of its
// time.
using System;
using System.Collections.Generic;
using Microsoft.SmallBasic.Library;

namespace SmallBasicEV3Extension
{
  public static class Motor
  {
    public static void Invert(Primitive ports)
    {
      Robot.Tick();
      Robot.Ports(ports).ForEach(Robot.Invert);
    }

    public static void ResetCount(Primitive ports)
    {
      Robot.Tick();
      Robot.Ports(ports).ForEach(Robot.ResetCount);
    }

    public static Primitive GetCount(Primitive port)
    {
      Robot.Tick();
      return Robot.Count(Robot.Ports(port)[0]);
    }

    public static void StartPower(Primitive ports, Primitive power)
    {
      Robot.Tick();
      Robot.Ports(ports).ForEach(port => Robot.Run(port, Robot.Clamp(power), double.PositiveInfinity));
    }

    // speed1 goes to the lower port letter, speed2 to the higher.
    public static void StartSync(Primitive ports, Primitive speed1, Primitive speed2)
    {
      Robot.Tick();
      List<int> motors = Robot.Ports(ports);
      Robot.Run(motors[0], Robot.Clamp(speed1), double.PositiveInfinity);
      Robot.Run(motors[1], Robot.Clamp(speed2), double.PositiveInfinity);
    }

    public static void Move(Primitive ports, Primitive speed, Primitive degrees, Primitive brake)
    {
      Robot.Tick();
      List<int> motors = Robot.Ports(ports);
      motors.ForEach(port => Robot.Run(port, Robot.Clamp(speed), Robot.Number(degrees)));
      Robot.Finish(motors);
    }

    // The motor with the larger speed turns the degrees; the other turns in proportion, so both end
    // together.
    public static void MoveSync(Primitive ports, Primitive speed1, Primitive speed2, Primitive degrees, Primitive brake)
    {
      Robot.Tick();
      double first = Robot.Clamp(speed1);
      double second = Robot.Clamp(speed2);
      double larger = Math.Max(Math.Abs(first), Math.Abs(second));
      List<int> motors = Robot.Ports(ports);
      Robot.Run(motors[0], first, Robot.Number(degrees) * Math.Abs(first) / larger);
      Robot.Run(motors[1], second, Robot.Number(degrees) * Math.Abs(second) / larger);
      Robot.Finish(motors);
    }

    // Brake or coast, the stand-in's motors stop at once.
    public static void Stop(Primitive ports, Primitive brake)
    {
      Robot.Tick();
      Robot.Ports(ports).ForEach(port => Robot.Run(port, 0, 0));
      bool braking = string.Equals(brake.ToString(), "true", StringComparison.OrdinalIgnoreCase);
      Robot.Show("Motor.Stop " + ports + (braking ? " braking" : " coasting"));
    }
  }

  public static class Sensor
  {
    // Mode 0, reflected light, is the only one the stand-in has.
    public static void SetMode(Primitive port, Primitive mode)
    {
      Robot.Tick();
    }

    // Sensor 3 is on the left, 2 on the right.
    public static Primitive ReadPercent(Primitive port)
    {
      Robot.Tick();
      return Robot.Reflection(Robot.Number(port) == 3 ? 1 : -1);
    }
  }

  public static class Buttons
  {
    // Clicks are read only by Wait, so there is nothing earlier to forget.
    public static void Flush()
    {
    }

    // Enter on standard input stands for a click; when the input has ended it goes on at once.
    public static void Wait()
    {
      Robot.Show("Buttons.Wait");
      Console.ReadLine();
    }
  }
}
