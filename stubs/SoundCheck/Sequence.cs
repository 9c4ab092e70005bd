// Stand-in for a SoundCheck sequence (.sqc) file, whose format is not known here: the stand-in
// server's own plain text, tab-separated lines, numbers in the invariant culture:
//   curve<TAB>name<TAB>x values<TAB>y values<TAB>z values   (values separated by spaces)
//   step<TAB>output channel<TAB>input channel<TAB>category<TAB>name
//   and for category Lim also <TAB>curve name<TAB>lower<TAB>upper
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SoundCheck
{
    public class Curve
    {
        public string Name;
        public double[] X;
        public double[] Y;
        public double[] Z;
    }

    public class Step
    {
        public string OutputChannel;
        public string InputChannel;
        public string Category;
        public string Name;

        // Set for Lim steps alone.
        public Curve Curve;
        public double Lower;
        public double Upper;

        // The smallest distance of the curve's Y values inside the limits; negative when one is outside.
        public double Margin
        {
            get { return this.Curve.Y.Min(y => Math.Min(y - this.Lower, this.Upper - y)); }
        }

        public string LimitText
        {
            get { return string.Format(CultureInfo.InvariantCulture, "Max {0} Min {1}", this.Upper, this.Lower); }
        }
    }

    public class Sequence
    {
        public List<Curve> Curves = new List<Curve>();
        public List<Step> Steps = new List<Step>();

        public static Sequence Load(string path)
        {
            Sequence sequence = new Sequence();

            foreach (string line in File.ReadAllLines(path).Where(l => l.Trim().Length > 0))
            {
                string[] fields = line.Split('\t');

                if (fields[0] == "curve")
                {
                    sequence.Curves.Add(new Curve { Name = fields[1], X = Values(fields[2]), Y = Values(fields[3]), Z = Values(fields[4]) });
                }
                else if (fields[0] == "step")
                {
                    Step step = new Step { OutputChannel = fields[1], InputChannel = fields[2], Category = fields[3], Name = fields[4] };

                    if (step.Category == "Lim")
                    {
                        step.Curve = sequence.Curves.Single(c => c.Name == fields[5]);
                        step.Lower = double.Parse(fields[6], CultureInfo.InvariantCulture);
                        step.Upper = double.Parse(fields[7], CultureInfo.InvariantCulture);
                    }

                    sequence.Steps.Add(step);
                }
                else
                {
                    throw new FormatException("Unknown line: " + line);
                }
            }

            return sequence;
        }

        private static double[] Values(string field)
        {
            return field.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }
    }
}
