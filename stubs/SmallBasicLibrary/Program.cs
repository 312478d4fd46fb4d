// Replacement for Small Basic's Program, TextWindow and SmallBasicApplication, with only the members
// the program calls. It opens no window.
using System.Threading;

namespace Microsoft.SmallBasic.Library
{
  public static class Program
  {
    public static void Delay(Primitive milliseconds)
    {
      Thread.Sleep(int.Parse(milliseconds.ToString()));
    }
  }

  public static class TextWindow
  {
    // The text window is never shown here, so there is nothing to pause for.
    public static void PauseIfVisible()
    {
    }
  }
}

namespace Microsoft.SmallBasic.Library.Internal
{
  public static class SmallBasicApplication
  {
    public static void BeginProgram()
    {
    }

    public static void EndProgram()
    {
    }
  }
}
