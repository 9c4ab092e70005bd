/*
 * Declares the COM interop types for the 10.0 automation server, all called late-bound through
 * IDispatch using the DispIds given. Application is bound by CoClass to ApplicationClass and
 * offers AppName, GetVIReference and Quit. The VirtualInstrument that GetVIReference returns
 * exposes Call. The controller creates the server from the ApplicationClass CLSID through
 * Activator and casts the object to Application.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;

namespace SoundCheck100
{
    /// <summary>
    /// This is the type library for the 10.0 SC automation server.
    /// </summary>

    #region Interface VirtualInstrument
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("8BE6CD9F-9BB6-467A-8106-B641E4BE3FA5")]
    public interface VirtualInstrument
    {
        /// <summary>
        /// Both arguments are marshaled as VARIANTs in and out, so the server can write its outputs
        /// back into the values array.
        /// </summary>
        [DispId(1015)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Call([In, Out, MarshalAs(UnmanagedType.Struct), Optional] ref object paramNames, [In, Out, MarshalAs(UnmanagedType.Struct), Optional] ref object paramVals);
    }
    #endregion
    #region Interface _Application
    
    [Guid("4E68B627-714D-4233-B145-66113D6DFE84")]
    [DefaultMember("AppName")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface _Application
    {
        /// <summary>
        /// DispId 0 makes AppName the default member.
        /// </summary>
        [DispId(0)]
        string AppName { [DispId(0)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Optional arguments passed as null travel as empty VARIANTs.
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
    [Guid("4E68B627-714D-4233-B145-66113D6DFE84")]
    [CoClass(typeof(ApplicationClass))]
    public interface Application : _Application
    {
    }
    #endregion
    #region Class ApplicationClass
    /// <summary>
    /// This GUID is the CLSID Init passes to Type.GetTypeFromCLSID for this version; the class
    /// stays empty because instances come from COM.
    /// </summary>
    [ComImport]
    [Guid("FF1F3FB8-90FC-4527-A406-D79561591975")]
    public class ApplicationClass
    {
    }
    #endregion
}
