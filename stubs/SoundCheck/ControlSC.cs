// Stand-in for SoundCheck's ControlSC VI, which the automation server hands out, for this machine,
// which lacks the program. Call reads the command and answers through the named parameter slots,
// working from the sequence file that "open" loads.
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SoundCheck
{
    public class ControlSC : SoundCheck61.VirtualInstrument, SoundCheck100.VirtualInstrument, SoundCheck160.VirtualInstrument
    {
        // Rows that a run's table puts before the step rows.
        private readonly int headerRows;
        private Sequence sequence;

        public ControlSC(int headerRows)
        {
            this.headerRows = headerRows;
        }

        public void Call(ref object paramNames, ref object paramVals)
        {
            string[] names = (string[])paramNames;
            object[] values = (object[])paramVals;
            Func<string, int> slot = name => Array.IndexOf(names, name);

            string command = (string)values[slot("Command")];
            int space = command.IndexOf(' ');
            string verb = space < 0 ? command : command.Substring(0, space);
            string argument = space < 0 ? string.Empty : command.Substring(space + 1);

            Curve named = this.sequence == null ? null : this.sequence.Curves.FirstOrDefault(c => c.Name == argument);
            StringBuilder table = new StringBuilder();
            bool success = true;

            if (verb == "open")
            {
                try
                {
                    // The caller doubles each backslash of the path.
                    this.sequence = Sequence.Load(argument.Replace("\\\\", "\\"));

                    foreach (Step step in this.sequence.Steps)
                    {
                        table.Append(step.OutputChannel + "\t" + step.InputChannel + "\t" + step.Category + "\t" + step.Name + "\r\n");
                    }
                }
                catch (Exception)
                {
                    success = false;
                }
            }
            else if (verb == "run" && this.sequence != null)
            {
                Step[] limSteps = this.sequence.Steps.Where(s => s.Category == "Lim").ToArray();

                if (this.headerRows > 0)
                {
                    table.Append("Sequence\t" + this.sequence.Steps.Count + " steps\r\n");
                    table.Append("Verdict\tMargin\tLimits\r\n");
                }

                foreach (Step step in this.sequence.Steps)
                {
                    if (step.Category == "Lim")
                    {
                        table.Append((step.Margin >= 0 ? "Pass" : "Fail") + "\t" + Text(step.Margin) + "\t" + step.LimitText + "\r\n");
                    }
                    else
                    {
                        table.Append(step.Name + "\r\n");
                    }
                }

                values[slot("Pass?")] = limSteps.All(s => s.Margin >= 0);
                values[slot("Margin")] = limSteps.Select(s => s.Margin).DefaultIfEmpty(0.0).Min();
            }
            else if (verb == "names" && this.sequence != null)
            {
                foreach (Curve curve in this.sequence.Curves)
                {
                    table.Append(curve.Name + "\r\n");
                }
            }
            else if (verb == "curve" && named != null)
            {
                table.Append("N points\t" + named.X.Length + "\r\n");
                for (int i = 0; i < named.X.Length; i++)
                {
                    table.Append(Text(named.X[i]) + "\t" + Text(named.Y[i]) + "\t" + Text(named.Z[i]) + "\r\n");
                }

                // Copies, since the caller rounds the arrays it is given in place.
                values[slot("Xdatapoints")] = named.X.Clone();
                values[slot("Ydatapoints")] = named.Y.Clone();
                values[slot("Zdatapoints")] = named.Z.Clone();
            }
            else
            {
                success = false;
            }

            values[slot("Success?")] = success;
            values[slot("Table")] = table.ToString();
        }

        private static string Text(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
