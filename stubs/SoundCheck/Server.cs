// Stand-in for the SoundCheck automation server's Application object, one class a version, for
// this machine, which lacks the program. Each gives the program's name and hands out its ControlSC VI.
using System;
using System.Runtime.InteropServices;

namespace SoundCheck
{
    /// <summary>
    /// What the three versions share; each version's class gives its name, the VI path it takes and
    /// the CLSID that Init creates it by.
    /// </summary>
    public abstract class Server
    {
        private readonly string viPath;
        private readonly ControlSC vi;

        protected Server(Guid clsid, string appName, string viPath, int headerRows)
        {
            this.Clsid = clsid;
            this.AppName = appName;
            this.viPath = viPath;
            this.vi = new ControlSC(headerRows);
        }

        public string AppName
        {
            get;
            private set;
        }

        // Set once the program was told to quit.
        public bool HasQuit
        {
            get;
            private set;
        }

        public Guid Clsid
        {
            get;
            private set;
        }

        public static Server ForVersion(string version)
        {
            switch (version)
            {
                case "6.1":
                    return new Server61();
                case "10.0":
                    return new Server100();
                case "16.0":
                    return new Server160();
                default:
                    throw new ArgumentException("Unknown version " + version);
            }
        }

        public void Quit()
        {
            this.HasQuit = true;
        }

        protected ControlSC GetVI(string viPath)
        {
            if (viPath != this.viPath)
            {
                throw new ArgumentException("No VI at " + viPath);
            }

            return this.vi;
        }
    }

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class Server61 : Server, SoundCheck61.Application
    {
        public Server61() : base(typeof(SoundCheck61.ApplicationClass).GUID, "SoundCheck 6.1", "ControlSC.vi", 0)
        {}

        public SoundCheck61.VirtualInstrument GetVIReference(string viPath, object password, object resvForCall, object options)
        {
            return this.GetVI(viPath);
        }
    }

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class Server100 : Server, SoundCheck100.Application
    {
        public Server100() : base(typeof(SoundCheck100.ApplicationClass).GUID, "SoundCheck 10.0", "ControlSC.vi", 0)
        {}

        public SoundCheck100.VirtualInstrument GetVIReference(string viPath, object password, object resvForCall, object options)
        {
            return this.GetVI(viPath);
        }
    }

    /// <summary>
    /// This version takes only the VI's full path under its install folder, and puts two header
    /// rows before a run's step rows.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class Server160 : Server, SoundCheck160.Application
    {
        private const string InstallFolder = "C:\\Program Files";

        public Server160() : base(typeof(SoundCheck160.ApplicationClass).GUID, "SoundCheck 16.0", InstallFolder + "\\SoundCheck 16.0\\System\\Program VIs\\ControlSC.vi", 2)
        {}

        public string ApplicationDirectory
        {
            get { return InstallFolder; }
        }

        public SoundCheck160.VirtualInstrument GetVIReference(string viPath, object password, object resvForCall, object options)
        {
            return this.GetVI(viPath);
        }
    }
}
