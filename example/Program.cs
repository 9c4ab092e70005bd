/*
 * Runs one sequence on a connected SoundCheck and prints its results. Init connects, OpenSqc loads
 * the file named by the first argument, and Run executes it. The code then walks the Lim step
 * names and the curve names that the control reports, printing each step's verdict, margin and
 * limits and each curve's X and Y text.
 */
using System;
using System.Collections.Generic;
using Plug;

namespace Example
{
    /// <summary>
    /// Example.exe &lt;sequence file&gt;: runs the sequence on the connected SoundCheck and prints each
    /// limit step's result and each curve's X and Y data.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            SoundCheckControl_New soundCheck = new SoundCheckControl_New();

            // Exit code 1 means no server was reached; Init shows a failure box in that case, as
            // InitTests checks.
            if (!soundCheck.Init())
            {
                return 1;
            }

            soundCheck.OpenSqc(args[0]);
            soundCheck.Run();

            List<string> limStepNames = new List<string>();
            soundCheck.GetLimStepNameList(limStepNames);
            foreach (string name in limStepNames)
            {
                Step_Result result = new Step_Result();
                soundCheck.GetStepResult(name, ref result);
                Console.WriteLine(name + ": " + (result.IsPass ? "Pass" : "Fail") + ", margin " + result.Margin + ", " + result.LimitMaxMinInfo);
            }

            List<string> curveNames = new List<string>();
            soundCheck.GetCurveNameList(curveNames);
            foreach (string name in curveNames)
            {
                // Selects the curve that GetAxisData then reads; 2 is the decimal count, so 1.234
                // prints as 1.23, values tab-separated.
                soundCheck.Curve(name, 2);
                Console.WriteLine(name + " X: " + soundCheck.GetAxisData(AxisEnum.XAxis));
                Console.WriteLine(name + " Y: " + soundCheck.GetAxisData(AxisEnum.YAxis));
            }

            // Dispose tells the connected server to quit, which the tests check through HasQuit.
            soundCheck.Dispose();

            return 0;
        }
    }
}
