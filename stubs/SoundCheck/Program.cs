// Stand-in for the SoundCheck program's start, for this machine, which lacks it: records one
// version's automation server with the COM runtime stand-in (stubs/ole32), then runs a program
// that uses it in the same process, as if the two were running beside each other.
//   SoundCheck.exe <6.1|10.0|16.0> <program.exe> [arguments...]
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SoundCheck
{
    public static class Program
    {
        private const uint CLSCTX_LOCAL_SERVER = 4;
        private const uint REGCLS_MULTIPLEUSE = 1;

        [DllImport("ole32.dll")]
        private static extern int CoRegisterClassObject(ref Guid clsid, IntPtr obj, uint ctx, uint flags, out uint cookie);

        [DllImport("ole32.dll")]
        private static extern int CoRevokeClassObject(uint cookie);

        private class Registration : IDisposable
        {
            public uint Cookie;

            public void Dispose()
            {
                Marshal.ThrowExceptionForHR(CoRevokeClassObject(this.Cookie));
            }
        }

        // Records the server by the CLSID that Init creates its version by; disposing what it
        // returns revokes it.
        public static IDisposable Register(Server server)
        {
            Guid clsid = server.Clsid;
            IntPtr unknown = Marshal.GetIUnknownForObject(server);
            Registration registration = new Registration();

            try
            {
                Marshal.ThrowExceptionForHR(CoRegisterClassObject(ref clsid, unknown, CLSCTX_LOCAL_SERVER, REGCLS_MULTIPLEUSE, out registration.Cookie));
            }
            finally
            {
                Marshal.Release(unknown);
            }

            return registration;
        }

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("SoundCheck.exe <6.1|10.0|16.0> <program.exe> [arguments...]");
                return 2;
            }

            using (Register(Server.ForVersion(args[0])))
            {
                MethodInfo entry = Assembly.LoadFrom(args[1]).EntryPoint;
                object[] parameters = entry.GetParameters().Length == 0 ? null : new object[] { args.Skip(2).ToArray() };

                return entry.Invoke(null, parameters) as int? ?? 0;
            }
        }
    }
}
