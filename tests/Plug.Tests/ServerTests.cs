using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Plug;
using SoundCheck;
using Xunit;

namespace Plug.Tests
{
    /// <summary>
    /// Each test records one version of the stand-in server, connects to it as a caller would, and
    /// revokes it afterwards.
    /// </summary>
    public class ServerTests : IDisposable
    {
        // Two curves; a step of another category, a Lim step that passes (margin 6 - 5.678) and
        // one that fails (margin 1 - 1.5).
        private const string SequenceText =
            "curve\tResponse\t100 1000 10000\t1.234 -2.346 5.678\t0.111 0.226 -0.333\n" +
            "curve\tTHD\t100 1000\t0.5 1.5\t0 0\n" +
            "step\tOut 1\tIn 1\tStimulus\tSweep\n" +
            "step\tOut 1\tIn 1\tLim\tResponse Limit\tResponse\t-6\t6\n" +
            "step\tOut 1\tIn 1\tLim\tTHD Limit\tTHD\t0\t1\n";

        /// <summary>
        /// xUnit makes a new instance per test, so each test gets a fresh random folder, which
        /// Dispose deletes recursively.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string sequencePath;
        private readonly SoundCheckControl_New control = new SoundCheckControl_New();
        private Server server;
        /// <summary>
        /// Null when a test never connects; Dispose then has nothing to revoke.
        /// </summary>
        private IDisposable registration;

        public ServerTests()
        {
            Directory.CreateDirectory(this.folder);
            this.sequencePath = Path.Combine(this.folder, "test.sqc");
            File.WriteAllText(this.sequencePath, SequenceText);
        }

        public void Dispose()
        {
            this.registration?.Dispose();
            Directory.Delete(this.folder, true);
        }

        /// <summary>
        /// Recording must come first: Init succeeds only once a server is recorded, as InitTests
        /// shows by failing without one.
        /// </summary>
        private void Connect(string version)
        {
            this.server = Server.ForVersion(version);
            this.registration = SoundCheck.Program.Register(this.server);
            Assert.True(this.control.Init());
        }

        /// <summary>
        /// Margin is compared as text, so expected values must match the control's formatting
        /// exactly, such as "0.322".
        /// </summary>
        private void AssertResult(string stepName, bool isPass, string margin, string limit)
        {
            Step_Result result = new Step_Result();
            this.control.GetStepResult(stepName, ref result);
            Assert.Equal(isPass, result.IsPass);
            Assert.Equal(margin, result.Margin);
            Assert.Equal(limit, result.LimitMaxMinInfo);
        }

        [Theory]
        [InlineData("6.1")]
        [InlineData("10.0")]
        [InlineData("16.0")]
        public void InitConnectsToTheRecordedVersion(string version)
        {
            this.Connect(version);
            Assert.True(this.control.OpenSqc(this.sequencePath));
        }

        [Fact]
        public void OpenSqcListsLimStepsInOrder()
        {
            this.Connect("6.1");
            List<string> names = new List<string>();

            Assert.True(this.control.OpenSqc(this.sequencePath));
            this.control.GetLimStepNameList(names);
            Assert.Equal(new[] { "Response Limit", "THD Limit" }, names);

            // After the failed open the list still holds exactly the two earlier names, so the
            // failure neither empties it nor adds duplicates.
            Assert.False(this.control.OpenSqc(Path.Combine(this.folder, "missing.sqc")));
            this.control.GetLimStepNameList(names);
            Assert.Equal(new[] { "Response Limit", "THD Limit" }, names);
        }

        [Theory]
        [InlineData("6.1")]
        [InlineData("16.0")]
        public void RunGivesEachLimStepsResult(string version)
        {
            this.Connect(version);
            Assert.True(this.control.OpenSqc(this.sequencePath));
            Assert.True(this.control.Run());

            // Each Y value's distance is the smaller of y - lower and upper - y. Response's 5.678
            // against 6 gives 0.322, the least of its three values, so the step passes. THD's 1.5
            // against 1 gives -0.5, so that step fails.
            this.AssertResult("Response Limit", true, "0.322", "Max 6 Min -6");
            this.AssertResult("THD Limit", false, "-0.5", "Max 1 Min 0");

            bool isPass = false;
            // The one-argument form returns the verdict itself. The ref form returns whether a Lim
            // step was found and writes the verdict into isPass.
            Assert.True(this.control.isLimStepPass("Response Limit"));
            Assert.True(this.control.isLimStepPass("Response Limit", ref isPass));
            Assert.True(isPass);
            Assert.False(this.control.isLimStepPass("THD Limit"));
            Assert.True(this.control.isLimStepPass("THD Limit", ref isPass));
            Assert.False(isPass);

            // Not a Lim step, or no step at all.
            isPass = true;
            // A step of another category counts as not found: both forms return false, and the ref
            // form leaves isPass as it was.
            Assert.False(this.control.isLimStepPass("Sweep"));
            Assert.False(this.control.isLimStepPass("Sweep", ref isPass));
            Assert.True(isPass);
            // An unknown step name leaves the result passed in unchanged, so prefilled fields
            // survive.
            Step_Result kept = new Step_Result { IsPass = true, Margin = "1", LimitMaxMinInfo = "kept" };
            this.control.GetStepResult("Unknown", ref kept);
            Assert.Equal("kept", kept.LimitMaxMinInfo);
        }

        [Theory]
        [InlineData("6.1")]
        [InlineData("16.0")]
        public void RunInThreadGivesResultsOnceFinished(string version)
        {
            this.Connect(version);
            Assert.True(this.control.OpenSqc(this.sequencePath));
            // Before any threaded run, IsRunFinishInThread reports false.
            Assert.False(this.control.IsRunFinishInThread());

            Assert.True(this.control.RunInThread());
            // Polls for up to 10 seconds; results are read only once the background run reports
            // finished.
            Assert.True(SpinWait.SpinUntil(this.control.IsRunFinishInThread, 10000));

            this.AssertResult("Response Limit", true, "0.322", "Max 6 Min -6");
            this.AssertResult("THD Limit", false, "-0.5", "Max 1 Min 0");
        }

        [Fact]
        public void CurveGivesAxisData()
        {
            this.Connect("6.1");
            Assert.True(this.control.OpenSqc(this.sequencePath));
            List<string> names = new List<string>();

            Assert.True(this.control.GetCurveNameList(names));
            Assert.Equal(new[] { "Response", "THD" }, names);

            Assert.True(this.control.Curve("Response", 2));
            Assert.Equal("100\t1000\t10000", this.control.GetAxisData(AxisEnum.XAxis));
            // With 2 decimals, -2.346 rounds to -2.35 and Z's 0.226 to 0.23, while whole X values
            // print with no decimals.
            Assert.Equal("1.23\t-2.35\t5.68", this.control.GetAxisData(AxisEnum.YAxis));
            Assert.Equal("0.11\t0.23\t-0.33", this.control.GetAxisData(AxisEnum.ZAxis));
            // GetCurveInfo gives the same rounded text, looked up through the second axis enum.
            Assert.Equal("1.23\t-2.35\t5.68", this.control.GetCurveInfo().GetValue(AxisEnum2.Y_Axis));
            Assert.Equal("0.11\t0.23\t-0.33", this.control.GetCurveInfo().GetValue(AxisEnum2.Z_Axis));

            // An unknown curve name makes Curve return false.
            Assert.False(this.control.Curve("Unknown", 2));
        }

        [Fact]
        public void DisposeQuitsTheConnectedVersion()
        {
            this.Connect("10.0");
            // Disposing must reach the connected server's Quit, which is what sets HasQuit.
            this.control.Dispose();
            Assert.True(this.server.HasQuit);
        }
    }
}
