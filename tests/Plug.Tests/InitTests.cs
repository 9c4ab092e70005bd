using System.Linq;
using System.Reflection;
using Plug;
using Xunit;

// The stand-in's COM records are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plug.Tests
{
    public class InitTests
    {
        [Fact]
        public void InitWithNoServerShowsFailureAndCommandsFail()
        {
            string shown = null;
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                var box = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault();
                if (box != null)
                {
                    // Mono's message box draws its text itself and keeps it in this internal property.
                    shown = box.GetType().GetProperty("UIAMessage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box) as string;
                    box.Close();
                }
            };
            timer.Start();

            var sc = new SoundCheckControl_New();
            bool connected = sc.Init();
            timer.Stop();

            Assert.False(connected);
            Assert.Equal("SoundCheck Init Fail", shown);
            Assert.False(sc.OpenSqc("missing.sqc"));
        }
    }
}
