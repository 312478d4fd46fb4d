/*
 * Drives a two-motor EV3 robot (motors B and C) along a line using light sensors on ports 2 and 3.
 * It first creeps forward while recording each sensor's lowest and highest reading, then runs a
 * fixed route. The route follows the line for set encoder distances (tograd) or past a set number
 * of crossings (toline), with pivot turns (left, right), spins (around) and waits for a button
 * press (freeze). Every follow step goes through line, which rescales both readings and steers by
 * their difference. The routines share static fields: tograd reads grad, toline reads num, and
 * both test the s1 and s2 that line leaves behind.
 */
using Microsoft.SmallBasic.Library;
using SmallBasicEV3Extension;

internal sealed class _SmallBasicProgram {
  /// <summary>
  /// Lowest and highest raw readings seen on port 2 during calibration; they start at 100 and 0 so
  /// that the first reading replaces both.
  /// </summary>
  static Primitive min1;
  static Primitive max1;
  /// <summary>
  /// Same range for port 3, used by sen2.
  /// </summary>
  static Primitive min2;
  static Primitive max2;
  /// <summary>
  /// Base motor power and steering gain used by line.
  /// </summary>
  static Primitive v;
  static Primitive k;
  static Primitive s1;
  static Primitive s2;
  /// <summary>
  /// Steering error s2 minus s1 from the latest line call.
  /// </summary>
  static Primitive u;
  static Primitive i;
  /// <summary>
  /// Number of crossings toline must pass; i counts them.
  /// </summary>
  static Primitive num;
  /// <summary>
  /// Target average encoder count for tograd, in motor degrees.
  /// </summary>
  static Primitive grad;
  static Primitive col;
  static Primitive sun;

  static void Main()
  {
    _Main();
  }

  internal static void _Main()
  {
    Microsoft.SmallBasic.Library.Internal.SmallBasicApplication.BeginProgram();
    SmallBasicEV3Extension.Motor.Invert(new Primitive("B"));
    SmallBasicEV3Extension.Sensor.SetMode(new Primitive(2), new Primitive(0));
    SmallBasicEV3Extension.Sensor.SetMode(new Primitive(3), new Primitive(0));
    min1 = new Primitive(100);
    max1 = new Primitive(0);
    min2 = new Primitive(100);
    max2 = new Primitive(0);
    v = new Primitive(47);
    k = new Primitive(0.93);
    col = new Primitive(5);
    sun = new Primitive(2);
    while (true)
    {
      // Calibration drives straight at power 20 while the average motor count is below 210
      // degrees, widening each sensor's min and max with every reading.
      if (((SmallBasicEV3Extension.Motor.GetCount(new Primitive("B")) + SmallBasicEV3Extension.Motor.GetCount(new Primitive("c"))) / new Primitive(2) < new Primitive(210)))
      {
        s1 = SmallBasicEV3Extension.Sensor.ReadPercent(new Primitive(2));
        s2 = SmallBasicEV3Extension.Sensor.ReadPercent(new Primitive(3));
        if ((s1 < min1))
        {
          min1 = s1;
        }
        if ((s1 > max1))
        {
          max1 = s1;
        }
        if ((s2 < min2))
        {
          min2 = s2;
        }
        if ((s2 > max2))
        {
          max2 = s2;
        }
        SmallBasicEV3Extension.Motor.StartSync(new Primitive("BC"), 20, 20);
      }
      else
      {
        break;
      }
    }
    SmallBasicEV3Extension.Motor.Stop(new Primitive("BC"), new Primitive("true"));
    // sun picks the first distance: 670 degrees for 1, 1970 for 2.
    if ((sun == new Primitive(1)))
    {
      grad = new Primitive(670);
    }
    else if ((sun == new Primitive(2)))
    {
      grad = new Primitive(1970);
    }
    tograd();
    if ((sun == new Primitive(1)))
    {
      left();
    }
    else if ((sun == new Primitive(2)))
    {
      right();
    }
    // Counts are not reset here, so the 850 limit is measured from the reset at the start of the
    // last tograd call.
    while (true)
    {
      if (((SmallBasicEV3Extension.Motor.GetCount(new Primitive("B")) + SmallBasicEV3Extension.Motor.GetCount(new Primitive("C"))) / new Primitive(2) < new Primitive(850)))
      {
        line();
      }
      else
      {
        break;
      }
    }
    SmallBasicEV3Extension.Motor.Stop(new Primitive("BC"), new Primitive("true"));
    around();
    grad = new Primitive(500);
    tograd();
    if ((sun == new Primitive(1)))
    {
      right();
    }
    else if ((sun == new Primitive(2)))
    {
      left();
    }
    // Second distance: 130 degrees for sun 1, 1530 for sun 2.
    if ((sun == new Primitive(1)))
    {
      grad = new Primitive(130);
    }
    else if ((sun == new Primitive(2)))
    {
      grad = new Primitive(1530);
    }
    tograd();
    around();
    num = new Primitive(1);
    toline();
    // col is set to 5 above and never changed, so this branch runs.
    if ((col == new Primitive(5)))
    {
      freeze();
      grad = new Primitive(2720);
      tograd();
      right();
      // Reset so that the following 550-degree loop measures from this point.
      SmallBasicEV3Extension.Motor.ResetCount(new Primitive("BC"));
      while (true)
      {
        if (((SmallBasicEV3Extension.Motor.GetCount(new Primitive("B")) + SmallBasicEV3Extension.Motor.GetCount(new Primitive("c"))) / new Primitive(2) < new Primitive(550)))
        {
          line();
        }
        else
        {
          break;
        }
      }
      SmallBasicEV3Extension.Motor.Stop(new Primitive("BC"), new Primitive("false"));
      // Back up 150 degrees at power 60, braking, before spinning round.
      SmallBasicEV3Extension.Motor.Move(new Primitive("BC"), 0 - new Primitive(60), new Primitive(150), new Primitive("true"));
      around();
      num = new Primitive(1);
      toline();
      left();
      toline();
      right();
      toline();
      freeze();
      right();
      toline();
      right();
      num = new Primitive(7);
      toline();
      freeze();
      left();
      num = new Primitive(2);
      toline();
    }
    else
    {
      num = new Primitive(2);
      toline();
    }
    Microsoft.SmallBasic.Library.TextWindow.PauseIfVisible();
    Microsoft.SmallBasic.Library.Internal.SmallBasicApplication.EndProgram();
  }

  internal static void sen1()
  {
    // Rescales the raw port 2 reading onto 0 to 100 with the calibrated range: with min1 10 and
    // max1 60, a raw 35 gives 100*25/50 = 50. Readings outside the range land below 0 or above
    // 100, and max1 must differ from min1, so calibration has to run first.
    s1 = 100 * (SmallBasicEV3Extension.Sensor.ReadPercent(new Primitive(2)) - min1) / (max1 - min1);
  }

  internal static void sen2()
  {
    s2 = 100 * (SmallBasicEV3Extension.Sensor.ReadPercent(new Primitive(3)) - min2) / (max2 - min2);
  }

  internal static void line()
  {
    sen1();
    sen2();
    // u is added to B's power and taken from C's. With s1 40, s2 60 and k 0.93, u is 20, so C gets
    // 47 - 18.6 = 28.4 and B gets 65.6; equal readings drive both motors at v.
    u = s2 - s1;
    SmallBasicEV3Extension.Motor.StartPower(new Primitive("C"), v - u * k);
    SmallBasicEV3Extension.Motor.StartPower(new Primitive("B"), v + u * k);
  }

  internal static void vir()
  {
    // Same steering as line but with base power 45 and gain 1, for an average of 30 degrees from a
    // fresh count reset, then brakes.
    SmallBasicEV3Extension.Motor.ResetCount(new Primitive("BC"));
    while (true)
    {
      if (((SmallBasicEV3Extension.Motor.GetCount(new Primitive("B")) + SmallBasicEV3Extension.Motor.GetCount(new Primitive("c"))) / new Primitive(2) < new Primitive(30)))
      {
        sen1();
        sen2();
        u = s2 - s1;
        SmallBasicEV3Extension.Motor.StartPower(new Primitive("C"), 45 - u * new Primitive(1));
        SmallBasicEV3Extension.Motor.StartPower(new Primitive("B"), 45 + u * new Primitive(1));
      }
      else
      {
        break;
      }
    }
    SmallBasicEV3Extension.Motor.Stop(new Primitive("BC"), new Primitive("true"));
  }

  internal static void around()
  {
    // Spins in place with opposite powers for 230 degrees without braking. It then keeps spinning
    // until the raw port 3 reading has first reached 50 or more and then dropped to 13 or less.
    SmallBasicEV3Extension.Motor.MoveSync(new Primitive("BC"), 0 - new Primitive(60), new Primitive(60), new Primitive(230), new Primitive("false"));
    while (true)
    {
      if ((SmallBasicEV3Extension.Sensor.ReadPercent(new Primitive(3))) < new Primitive(50))
      {
        SmallBasicEV3Extension.Motor.StartSync(new Primitive("BC"), 0 - new Primitive(30), 30);
      }
      else
      {
        break;
      }
    }
    while (true)
    {
      if ((SmallBasicEV3Extension.Sensor.ReadPercent(new Primitive(3))) > new Primitive(13))
      {
        SmallBasicEV3Extension.Motor.StartSync(new Primitive("BC"), 0 - new Primitive(30), 30);
      }
      else
      {
        break;
      }
    }
    SmallBasicEV3Extension.Motor.Stop(new Primitive("BC"), new Primitive("true"));
    // After braking, turn back 35 degrees the opposite way at power 20.
    SmallBasicEV3Extension.Motor.MoveSync(new Primitive("BC"), new Primitive(20), 0 - new Primitive(20), new Primitive(35), new Primitive("TRUE"));
  }

  internal static void right()
  {
    // Pivots with B at 60 and C at -30 for 210 degrees before the sensor is checked. After that it
    // keeps turning until the raw port 2 reading is 15 or lower.
    SmallBasicEV3Extension.Motor.MoveSync(new Primitive("BC"), new Primitive(60), 0 - new Primitive(30), new Primitive(210), new Primitive("false"));
    while (true)
    {
      if ((SmallBasicEV3Extension.Sensor.ReadPercent(new Primitive(2))) > new Primitive(15))
      {
        SmallBasicEV3Extension.Motor.StartSync(new Primitive("BC"), new Primitive(60), 0 - new Primitive(30));
      }
      else
      {
        break;
      }
    }
    SmallBasicEV3Extension.Motor.Stop(new Primitive("BC"), new Primitive("true"));
    // After braking, turn back 25 degrees the other way and pause 100 ms before the next step.
    SmallBasicEV3Extension.Motor.MoveSync(new Primitive("BC"), 0 - new Primitive(30), new Primitive(60), new Primitive(25), new Primitive("false"));
    Microsoft.SmallBasic.Library.Program.Delay(new Primitive(100));
  }

  internal static void left()
  {
    // Mirror of right: C leads at 60 and B runs at -30, with the same port 2 stop test and the
    // same 25-degree correction.
    SmallBasicEV3Extension.Motor.MoveSync(new Primitive("BC"), 0 - new Primitive(30), new Primitive(60), new Primitive(210), new Primitive("false"));
    while (true)
    {
      if ((SmallBasicEV3Extension.Sensor.ReadPercent(new Primitive(2))) > new Primitive(15))
      {
        SmallBasicEV3Extension.Motor.StartSync(new Primitive("BC"), 0 - new Primitive(30), 60);
      }
      else
      {
        break;
      }
    }
    SmallBasicEV3Extension.Motor.Stop(new Primitive("BC"), new Primitive("true"));
    SmallBasicEV3Extension.Motor.MoveSync(new Primitive("BC"), new Primitive(60), 0 - new Primitive(30), new Primitive(25), new Primitive("false"));
    Microsoft.SmallBasic.Library.Program.Delay(new Primitive(100));
  }

  internal static void freeze()
  {
    // Clears earlier presses so that only a new button press ends the wait.
    SmallBasicEV3Extension.Buttons.Flush();
    SmallBasicEV3Extension.Buttons.Wait();
  }

  internal static void toline()
  {
    // Passes crossings one at a time from 1 up to num; with num 0 or less the body never runs and
    // the robot only brakes.
    i = new Primitive(1);
    while (true)
    {
      if ((i <= num))
      {
        // Fresh readings keep the crossing test from using s1 and s2 taken before the last move.
        sen1();
        sen2();
        while (true)
        {
          // Keeps following while neither sensor marks a crossing. It stops when both readings are
          // 35 or below, or one is 15 or below while the other is 60 or above.
          if (Primitive.op_And(Primitive.op_And(Primitive.op_Or((s1 > new Primitive(35)), (s2 > new Primitive(35))), Primitive.op_Or((s1 < new Primitive(60)), (s2 > new Primitive(15)))), Primitive.op_Or((s1 > new Primitive(15)), (s2 < new Primitive(60)))))
          {
            line();
          }
          else
          {
            break;
          }
        }
        // Rolls 50 degrees at power 40 without braking, so that the same crossing is not counted
        // twice.
        SmallBasicEV3Extension.Motor.Move(new Primitive("BC"), new Primitive(40), new Primitive(50), new Primitive("false"));
        i += new Primitive(1);
      }
      else
      {
        break;
      }
    }
    SmallBasicEV3Extension.Motor.Stop(new Primitive("BC"), new Primitive("true"));
  }

  internal static void tograd()
  {
    // Phase one follows the line until the average count reaches grad. Phase two keeps following
    // until toline's crossing test holds, so the robot stops on a crossing at or beyond grad.
    SmallBasicEV3Extension.Motor.ResetCount(new Primitive("BC"));
    while (true)
    {
      if (((SmallBasicEV3Extension.Motor.GetCount(new Primitive("B")) + SmallBasicEV3Extension.Motor.GetCount(new Primitive("C"))) / new Primitive(2) < grad))
      {
        line();
      }
      else
      {
        break;
      }
    }
    while (true)
    {
      // s1 and s2 here come from the last line call in phase one; if that phase ran no iterations,
      // they are whatever an earlier routine left.
      if (Primitive.op_And(Primitive.op_And(Primitive.op_Or((s1 > new Primitive(35)), (s2 > new Primitive(35))), Primitive.op_Or((s1 < new Primitive(60)), (s2 > new Primitive(15)))), Primitive.op_Or((s1 > new Primitive(15)), (s2 < new Primitive(60)))))
      {
        line();
      }
      else
      {
        break;
      }
    }
    SmallBasicEV3Extension.Motor.Stop(new Primitive("BC"), new Primitive("true"));
  }
}
