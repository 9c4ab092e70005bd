/*
 * Drives one automation server's control VI through a single Call that takes eight named
 * parameters. Init connects to the first of three server versions whose VI lookup works. After
 * that, every command goes through SendCommand, which refills the shared paramValues array and
 * returns the Success? output. OpenSqc parses the returned table into two step lists that line up
 * by index, and Run (or RunN, on the thread RunInThread starts) fills the results by row position.
 * Curve stores the point arrays as tab-joined strings in curveInfo. The call order is Init, then
 * OpenSqc before Run, and Curve before GetAxisData or GetCurveInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoundCheck61;

namespace Plug
{
    /// <summary>
    /// Wraps one connection to the automation server of one of three program versions; Init must
    /// succeed before any command is sent, and only one version's VI is set at a time.
    /// </summary>
    public class SoundCheckControl_New
    {
        // Vi 方法的参数名称和值
        private object paramNames;
        /// <summary>
        /// Both fields are typed object because Call takes them by ref as object. After each Call,
        /// index 4 holds the table text and indexes 5 to 7 hold the X/Y/Z arrays, so these slots
        /// only describe the latest command.
        /// </summary>
        private object paramValues;

        /// <summary>
        /// SendCommand picks the first non-null VI in the order 6.1, 10.0, 16.0, the same order
        /// Init tries them in.
        /// </summary>
        private SoundCheck61.Application sc61 = null;
        private SoundCheck61.VirtualInstrument vi61 = null;

        private SoundCheck100.Application sc100 = null;
        private SoundCheck100.VirtualInstrument vi100 = null;

        private SoundCheck160.Application sc160 = null;
        private SoundCheck160.VirtualInstrument vi160 = null;

        // 允许传入的最大数据点点数
        private const int MaxPointsCount = 120;

        /// <summary>
        /// Holds the thread from the latest RunInThread call; a second call replaces it without
        /// waiting for the first.
        /// </summary>
        private System.Threading.Thread runThread;

        // 开启线程
        public bool RunInThread()
        {
            bool res = false;
            try
            {
                runThread = new System.Threading.Thread(RunN);
                // A background thread does not keep the process alive. RunN returns nothing, so
                // the caller polls IsRunFinishInThread and then reads the step results.
                runThread.IsBackground = true;
                runThread.Start();

                res = true;
            }

            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                res = false;
            }

            return res;
        }

        // 判断线程是否执行完毕了
        public bool IsRunFinishInThread()
        {
            // False both before any thread has started and while one is still running, so false
            // alone does not mean a run is underway.
            if (runThread != null)
            {
                return !runThread.IsAlive;
            }

            return false;
        }

        // 释放申请的内存
        public void Dispose()
        {
            // Every version Init created is quit: one whose VI lookup failed stays set beside the
            // newer one that Init fell through to and that is in use.
            if (this.sc61 != null)
            {
                this.sc61.Quit();
            }
            if (this.sc100 != null)
            {
                this.sc100.Quit();
            }
            if (this.sc160 != null)
            {
                this.sc160.Quit();
            }
        }

        // 初始化 VI
        public bool Init()
        {
            // The names are fixed by index. SendCommand writes values at the same positions, and
            // AxisEnum's 5 to 7 point at the three data-point entries.
            this.paramNames = new string[8];
            (this.paramNames as string[])[0] = "Command";
            (this.paramNames as string[])[1] = "Success?";
            (this.paramNames as string[])[2] = "Pass?";
            (this.paramNames as string[])[3] = "Margin";
            (this.paramNames as string[])[4] = "Table";
            (this.paramNames as string[])[5] = "Xdatapoints";
            (this.paramNames as string[])[6] = "Ydatapoints";
            (this.paramNames as string[])[7] = "Zdatapoints";

            // One values array is reused by every Call and refilled per command.
            this.paramValues = new object[8];

            // The 6.1 and 10.0 branches pass this bare VI name; the 16.0 branch replaces it with a
            // full path.
            string vi = "ControlSC.vi";

            try
            {
                // Any exception here, from a missing server or from the VI lookup, falls through
                // to the next version.
                Type type = Type.GetTypeFromCLSID(new Guid("24BCABEF-48B4-4337-BE73-18CA42438045"));
                this.sc61 = (SoundCheck61.Application)Activator.CreateInstance(type);
                this.vi61 = this.sc61.GetVIReference(vi, null, null, null);
            }
            catch
            {
                try
                {
                    Type type = Type.GetTypeFromCLSID(new Guid("FF1F3FB8-90FC-4527-A406-D79561591975"));
                    this.sc100 = (SoundCheck100.Application)Activator.CreateInstance(type);
                    this.vi100 = this.sc100.GetVIReference(vi, null, null, null);
                }
                catch
                {
                    try
                    {
                        Type type = Type.GetTypeFromCLSID(new Guid("E418D24F-0340-4128-AD9B-AC45EBE66EC8"));
                        this.sc160 = (SoundCheck160.Application)Activator.CreateInstance(type);

                        // A directory D and application name N give D\N\System\Program
                        // VIs\ControlSC.vi.
                        vi = this.sc160.ApplicationDirectory + "\\" + this.sc160.AppName + "\\System\\Program VIs\\ControlSC.vi";
                        this.vi160 = this.sc160.GetVIReference(vi, null, null, null);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());

                        // Reached only when all three versions fail; a modal message box is shown
                        // before returning false.
                        System.Windows.Forms.MessageBox.Show("SoundCheck Init Fail");

                        return false;
                    }
                }
            }

            return true;
        }

        // 发送命令给 VI
        private bool SendCommand(string cmd)
        {
            // Outputs are reset before every call, so a table or array from the previous command
            // is never read as the new one. Any exception, including one from a null VI when Init
            // never succeeded, is logged and returns false.
            bool res = false;
            try
            {
                (this.paramValues as object[])[0] = cmd;
                (this.paramValues as object[])[1] = false;
                (this.paramValues as object[])[2] = false;
                (this.paramValues as object[])[3] = 0.0;
                (this.paramValues as object[])[4] = string.Empty;
                (this.paramValues as object[])[5] = string.Empty;
                (this.paramValues as object[])[6] = string.Empty;
                (this.paramValues as object[])[7] = string.Empty;

                if (this.vi61 != null)
                {
                    this.vi61.Call(ref this.paramNames, ref this.paramValues);
                }
                else if (this.vi100 != null)
                {
                    this.vi100.Call(ref this.paramNames, ref this.paramValues);
                }
                else
                {
                    this.vi160.Call(ref this.paramNames, ref this.paramValues);
                }

                // Only index 1 (Success?) decides the result; Pass? and Margin are not read here.
                res = Convert.ToBoolean((this.paramValues as object[])[1]);
            }

            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());

                res = false;
            }

            return res;
        }

        // 打开指定路径的 sqc 文件
        public bool OpenSqc(string sqcPath)
        {
            // Backslashes are doubled, so C:\a\b.sqc is sent as open C:\\a\\b.sqc.
            bool res = this.SendCommand("open " + sqcPath.Replace("\\", "\\\\"));

            if (res)
            {
                // Both lists are cleared and rebuilt in step, so index i names the same step in
                // each; Run and isLimStepPass depend on that pairing.
                this.stepInfoList.Clear();
                this.stepResultList.Clear();

                Step_Info stepInfo;
                Step_Result stepResult;

                string table = this.GetTable();

                // Splitting on both CR and LF with empty entries removed turns CRLF line ends into
                // single rows with no blanks between them.
                string[] rows = table.Split(new char[]{'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);

                Console.WriteLine("-----------------------------open sqc-----------------------------");
                foreach (string row in rows)
                {
                    Console.WriteLine(row);
                    // Each row needs at least four tab-separated columns: output channel, input
                    // channel, category and name. A shorter row throws out of OpenSqc.
                    string[] results = row.Split(new char[] { '\t' });

                    stepInfo = new Step_Info();

                    stepInfo.OutputChannel = results[0];
                    stepInfo.InputChannel = results[1];
                    stepInfo.Category = results[2];
                    stepInfo.Name = results[3];

                    this.stepInfoList.Add(stepInfo);

                    stepResult = new Step_Result();

                    stepResult.name = results[3];
                    // A step counts as not passed, with empty text, until a run fills it in.
                    stepResult.IsPass = false;
                    stepResult.Margin = string.Empty;
                    stepResult.LimitMaxMinInfo = string.Empty;

                    this.stepResultList.Add(stepResult);
                }

                return true;
            }

            return false;
        }

        // 发送 run 命令
        public bool Run()
        {
            // Retries once with no delay; the table read below belongs to whichever attempt
            // succeeded.
            if (!this.SendCommand("run"))
            {
                if (!this.SendCommand("run"))
                {
                    return false;
                }
            }

            string table = this.GetTable();
            string[] rows = table.Split(new char[]{'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);

            Console.WriteLine("-----------------------------run sqc-----------------------------");
            for (int i = 0; i < this.stepResultList.Count; i++)
            {
                string[] results = null;

                // Steps map to rows by position. For step 0, rows[2] is read on 16.0 and rows[0]
                // otherwise. A table with fewer rows than steps makes the indexing throw.
                if (this.vi160 != null)
                {
                    results = rows[i + 2].Split(new char[] { '\t' });  // 因为从第 2 行开始才是数据

                    Console.WriteLine(rows[i + 2]);
                }
                else
                {
                    results = rows[i].Split(new char[] { '\t' });
                    Console.WriteLine(rows[i]);
                }

                // A row with fewer than three columns leaves that step's earlier values as they
                // were. Pass needs column 0 to equal exactly Pass.
                if (results.Count() >= 3)
                {
                    this.stepResultList[i].IsPass = (results[0] == "Pass");
                    this.stepResultList[i].Margin = results[1];
                    this.stepResultList[i].LimitMaxMinInfo = results[2];
                }

            }

            // True once the command succeeded, whether or not any row updated a step.
            return true;
        }

        // 新开线程调用的方法
        public void RunN()
        {
            // Runs on runThread and writes paramValues and stepResultList with no locking. A
            // second failed attempt returns silently, so results are read after
            // IsRunFinishInThread reports true.
            if (!this.SendCommand("run"))
            {
                // Unlike Run, waits one second before the retry; like Run, it reads step i at row
                // i + 2 for the newest version, past its two header rows.
                System.Threading.Thread.Sleep(1000);

                if (!this.SendCommand("run"))
                {
                    return;
                }
            }

            string table = this.GetTable();
            string[] rows = table.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < this.stepResultList.Count; i++)
            {
                // Same row offset as Run, written as a single expression.
                string[] results = rows[this.vi160 != null ? i + 2 : i].Split(new char[] { '\t' });

                if (results.Count() >= 3)
                {
                    this.stepResultList[i].IsPass = (results[0] == "Pass");
                    this.stepResultList[i].Margin = results[1];
                    this.stepResultList[i].LimitMaxMinInfo = results[2];
                }
            }
        }

        // 返回曲线数据
        public Curve_Info GetCurveInfo()
        {
            // Returns the field itself; a later Curve assigns a new object, so a reference taken
            // earlier keeps its old data.
            return this.curveInfo;
        }

        // 发送 curve 命令
        public bool Curve(string curveName, byte yPrecision)
        {
            // One immediate retry, as in Run.
            if (!this.SendCommand("curve " + curveName))
            {
                if (!this.SendCommand("curve " + curveName))
                {
                    return false;
                }
            }

            // Assigned before parsing, so if Curve returns false later, curveInfo holds only the
            // name, zero points and null axis strings.
            this.curveInfo = new Curve_Info();
            this.curveInfo.Name = curveName;

            string table = this.GetTable();

            string[] rows = table.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            // Needs more than one row, and the first must be N points, a tab, then the count; N
            // points with 120 gives nPoints 120.
            if (rows.Count() > 1)
            {
                string[] results = rows[0].Split(new char[] { '\t' });

                if (results[0] == "N points")
                {
                    // A count that is not numeric throws out of Curve.
                    this.curveInfo.nPoints = Convert.ToInt32(results[1]);
                }
                else
                {
                    return false;
                }

            }
            else
            {
                return false;
            }

            // 获取 X\Y\Z 轴数据
            this.GetDataPoints(AxisEnum.XAxis);
            // X keeps precision 10, which GetDataPoints treats as no rounding; Y and Z are rounded
            // to yPrecision digits.
            this.GetDataPoints(AxisEnum.YAxis, yPrecision);
            this.GetDataPoints(AxisEnum.ZAxis, yPrecision);

            return true;
        }

        // 根据步骤名返回步骤结果
        public void GetStepResult(string stepName, ref Step_Result stepResult)
        {
            // Copies fields into the caller's object instead of replacing it. With duplicate names
            // the last match wins; with no match stepResult is left untouched.
            foreach (Step_Result result in this.stepResultList)
            {
                if (result.name == stepName)
                {
                    stepResult.IsPass = result.IsPass;
                    stepResult.LimitMaxMinInfo = result.LimitMaxMinInfo;
                    stepResult.Margin = result.Margin;
                }
            }
        }

        // 获取数据点
        private void GetDataPoints(AxisEnum axis, byte precision = 10)
        {
            // The AxisEnum value is the paramValues index, and the slot is expected to hold a
            // double array from the last Call.
            double[] array = (this.paramValues as object[])[(int)axis] as double[];

            // 10 means no rounding. Otherwise the first nPoints values are rounded, so with
            // precision 2, 1.23456 becomes 1.23. Math.Round throws for more than 15 digits.
            if (precision != 10)
            {
                for (int i = 0; i < this.curveInfo.nPoints; i++)
                {
                    array[i] = Math.Round(array[i], precision);
                }
            }

            // 用 "\t" 分隔整个数组，返回一个字符串
            string res = string.Join("\t", array);

            if (axis == AxisEnum.XAxis)
            {
                this.curveInfo.XValue = res;
            }
            else if (axis == AxisEnum.YAxis)
            {
                this.curveInfo.YValue = res;
            }
            else if (axis == AxisEnum.ZAxis)
            {
                this.curveInfo.ZValue = res;
            }

        }

        // 供外部调用，获取坐标数据
        public string GetAxisData(AxisEnum axis)
        {
            // Before any Curve these strings are null, not empty; the empty string is returned
            // only for an axis outside the three.
            if (axis == AxisEnum.XAxis)
            {
                return this.curveInfo.XValue;
            }
            else if (axis == AxisEnum.YAxis)
            {
                return this.curveInfo.YValue;
            }
            else if (axis == AxisEnum.ZAxis)
            {
                return this.curveInfo.ZValue;
            }

            return string.Empty;
        }

        // 将 name 命令返回的曲线名字列表信息放入列表
        public bool GetCurveNameList(List<string> curveNameList)
        {
            if (!this.SendCommand("names"))
            {
                if (!this.SendCommand("names"))
                {
                    return false;
                }
            }

            // The caller's list is cleared only after the command succeeds, so a failure leaves
            // its old contents; each non-empty row becomes one name.
            curveNameList.Clear();
            string table = this.GetTable();

            string[] rows = table.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string curveName in rows)
            {
                curveNameList.Add(curveName);
            }
            
            return true;
        }

        // 获取限值步骤名字列表
        public void GetLimStepNameList(List<string> limStepNameList)
        {
            // The category must equal Lim exactly; the names come from the last opened sequence.
            limStepNameList.Clear();
            foreach (Step_Info stepInfo in this.stepInfoList)
            {
                if (stepInfo.Category == "Lim")
                {
                    limStepNameList.Add(stepInfo.Name);
                }
            }
        }

        // 判断与传入名字对应的限值步骤是否 Pass
        public bool isLimStepPass(string limStepName)
        {
            // stepResultList[i] is valid because OpenSqc keeps both lists aligned, and the first
            // matching Lim step wins. False covers both a failed step and an unknown name.
            for (int i = 0; i < this.stepInfoList.Count; i++)
            {
                if (this.stepInfoList[i].Name == limStepName && this.stepInfoList[i].Category == "Lim")
                {
                    return this.stepResultList[i].IsPass;
                }
            }

            return false;
        }

        // 判断与传入名字对应的限值步骤是否 Pass
        public bool isLimStepPass(string limStepName, ref bool isPass)
        {
            // Here the return value only says whether the step was found, and isPass is written
            // only in that case.
            for (int i = 0; i < this.stepInfoList.Count; i++)
            {
                if (this.stepInfoList[i].Name == limStepName && this.stepInfoList[i].Category == "Lim")
                {
                    isPass = this.stepResultList[i].IsPass;
                    return true;
                }
            }

            return false;
        }

        private string GetTable()
        {
            // Null when slot 4 does not hold a string.
            return (this.paramValues as object[])[4] as string;
        }

        /// <summary>
        /// Rebuilt only by OpenSqc, and kept index-aligned with stepResultList.
        /// </summary>
        private List<Step_Info> stepInfoList = new List<Step_Info>();  // 测试步骤信息列表
        private List<Step_Result> stepResultList = new List<Step_Result>();  // 测试结果结合
        /// <summary>
        /// Replaced by each Curve call whose command succeeds.
        /// </summary>
        private Curve_Info curveInfo = new Curve_Info();
    }

    // 测试步骤信息
    public class Step_Info
    {
        /// <summary>
        /// The four properties are filled from columns 0 to 3 of one OpenSqc table row.
        /// </summary>
        public string OutputChannel
        {
            get;
            set;
        }

        public string InputChannel
        {
            get;
            set;
        }

        public string Category
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public Step_Info()
        {}
    }

    // 步骤结果
    public class Step_Result
    {
        /// <summary>
        /// Matches Step_Info.Name; GetStepResult looks steps up by this value.
        /// </summary>
        public string name
        {
            get;
            set;
        }
        public bool IsPass
        {
            get;
            set;
        }

        /// <summary>
        /// Margin and LimitMaxMinInfo are raw text from columns 1 and 2 of a run row and are never
        /// parsed.
        /// </summary>
        public string Margin
        {
            get;
            set;
        }

        public string LimitMaxMinInfo
        {
            get;
            set;
        }

        public Step_Result()
        {}
    }

    // 曲线数据
    public class Curve_Info
    {
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Read from the N points row; it bounds rounding in GetDataPoints but not the length of
        /// the axis strings.
        /// </summary>
        public int nPoints
        {
            get;
            set;
        }

        /// <summary>
        /// Each axis value is a tab-joined string of numbers.
        /// </summary>
        public string XValue
        {
            get;
            set;
        }

        public string YValue
        {
            get;
            set;
        }

        public string ZValue
        {
            get;
            set;
        }

        /// <summary>
        /// Any value except Y_Axis, Z_Axis included, returns ZValue; there is no X case.
        /// </summary>
        public string GetValue(AxisEnum2 axis)
        {
            if (axis == AxisEnum2.Y_Axis)
            {
                return this.YValue;
            }
            else
            {
                return this.ZValue;
            }
        }
    }

    /// <summary>
    /// The values are paramValues indexes: 5, 6 and 7 match Xdatapoints, Ydatapoints and
    /// Zdatapoints in Init's name array, so the two orders must stay in step.
    /// </summary>
    public enum AxisEnum
    {
        XAxis = 5,
        YAxis,
        ZAxis
    }

    /// <summary>
    /// Unrelated to AxisEnum; 0 and 1 are not paramValues indexes.
    /// </summary>
    public enum AxisEnum2
    {
        Y_Axis,
        Z_Axis
    }
}
