/*
 * Declares the COM interop types for the 16.0 automation server, called late-bound through
 * IDispatch by DispId. Application, bound by CoClass to ApplicationClass, offers AppName,
 * ApplicationDirectory, GetVIReference and Quit. GetVIReference returns a VirtualInstrument whose
 * Call passes names and values by reference. Unlike the other two versions, this one also exposes
 * ApplicationDirectory, which the controller needs to build a full VI path.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;

namespace SoundCheck160
{
    /// <summary>
    /// This is the type library for the 16.0 SC automation server.
    /// </summary>

    #region Interface VirtualInstrument
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("2ED13C82-DBB0-4165-B417-115A29A2A8D2")]
    public interface VirtualInstrument
    {
        /// <summary>
        /// Both arguments go in and out as VARIANTs, so the server can replace the values array
        /// with its outputs.
        /// </summary>
        [DispId(1015)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Call([In, Out, MarshalAs(UnmanagedType.Struct), Optional] ref object paramNames, [In, Out, MarshalAs(UnmanagedType.Struct), Optional] ref object paramVals);
    }
    #endregion

    #region Interface _Application    
    [Guid("2A865D1F-E28C-4999-A3F2-D478F37A7184")]
    [DefaultMember("AppName")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface _Application
    {
        [DispId(0)]
        string AppName { [DispId(0)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        
        /// <summary>
        /// Init joins this directory with AppName and a fixed subpath to locate the control VI for
        /// this version only.
        /// </summary>
        [DispId(25)]
        string ApplicationDirectory { [DispId(25)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Receives the full VI path built in Init rather than the bare file name.
        /// </summary>
        [DispId(2004)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        VirtualInstrument GetVIReference([In, MarshalAs(UnmanagedType.BStr)] string viPath, [In, Optional, MarshalAs(UnmanagedType.Struct)] object password, [In, Optional, MarshalAs(UnmanagedType.Struct)] object resvForCall, [In, Optional, MarshalAs(UnmanagedType.Struct)] object options);
        [DispId(2013)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Quit();
    }
    #endregion
    #region Interface Application
    /// <summary>
    /// Shares the _Application GUID, so casting the created object to Application asks COM for that
    /// interface.
    /// </summary>
    [ComImport]
    [Guid("2A865D1F-E28C-4999-A3F2-D478F37A7184")]
    [CoClass(typeof(ApplicationClass))]
    public interface Application : _Application
    {
    }
    #endregion
    #region Class ApplicationClass
    /// <summary>
    /// The CLSID Init uses for its last fallback; the class stays empty because instances come from
    /// COM.
    /// </summary>
    [ComImport]
    [Guid("E418D24F-0340-4128-AD9B-AC45EBE66EC8")]
    public class ApplicationClass
    {
    }
    #endregion
}
