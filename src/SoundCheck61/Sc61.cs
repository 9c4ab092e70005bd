/*
 * Declares the COM interop types for the 6.1 automation server, called late-bound through
 * IDispatch by DispId. Application is bound by CoClass to ApplicationClass and offers AppName,
 * GetVIReference and Quit. GetVIReference returns a VirtualInstrument whose Call sends parameter
 * names and values by reference. This is the first version Init tries, and it receives the bare VI
 * file name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;

namespace SoundCheck61
{
    /// <summary>
    /// This is the type library for the 6.1 SC automation server.
    /// </summary>

    #region Interface VirtualInstrument
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("0C5A7F75-C426-4786-AA90-46B82801C46E")]
    public interface VirtualInstrument
    {
        /// <summary>
        /// Both arguments are in-out VARIANTs, so outputs come back in the same values array.
        /// </summary>
        [DispId(1015)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Call([In, Out, MarshalAs(UnmanagedType.Struct), Optional] ref object paramNames, [In, Out, MarshalAs(UnmanagedType.Struct), Optional] ref object paramVals);
    }
    #endregion
    #region Interface _Application
    
    [Guid("4BED96AA-44B3-42C1-8CC1-E2BFAC3BB210")]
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
        /// Init passes only the VI file name, with null for the optional arguments.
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
    [Guid("4BED96AA-44B3-42C1-8CC1-E2BFAC3BB210")]
    [CoClass(typeof(ApplicationClass))]
    public interface Application : _Application
    {
    }
    #endregion
    #region Class ApplicationClass
    /// <summary>
    /// The CLSID Init tries first; the class stays empty because instances come from COM.
    /// </summary>
    [ComImport]
    [Guid("24BCABEF-48B4-4337-BE73-18CA42438045")]
    public class ApplicationClass
    {
    }
    #endregion
}
