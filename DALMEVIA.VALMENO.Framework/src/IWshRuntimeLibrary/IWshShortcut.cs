/*
 * Declares the Windows Script Host shortcut object's COM interface, so code can set a shortcut's
 * target, arguments, working directory, icon and description and then call Save. Members are
 * reached through vtable slots in declaration order. Placeholder methods hold the positions of
 * members this interface does not expose.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
  /// <summary>
  /// The GUID, together with TypeIdentifier and ComImport, lets the runtime treat this type as the
  /// same COM interface as any other declaration carrying this GUID.
  /// </summary>
  [Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
  [TypeIdentifier]
  [ComImport]
  [DefaultMember("FullName")]
  public interface IWshShortcut
  {
    [DispId(0)]
    string FullName { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; }

    [DispId(1000)]
    string Arguments { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1000)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1000)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

    [DispId(1001)]
    string Description { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1001)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1001)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

    /// <summary>
    /// Reserves two vtable slots; removing or moving any placeholder shifts every later member onto
    /// the wrong COM method.
    /// </summary>
    void _VtblGap1_2();

    [DispId(1003)]
    string IconLocation { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1003)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1003)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

    void _VtblGap2_1();

    [DispId(1005)]
    string TargetPath { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1005)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1005)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

    [DispId(1006)]
    int WindowStyle { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1006)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1006)] [param: In] set; }

    [DispId(1007)]
    string WorkingDirectory { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1007)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1007)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

    void _VtblGap3_1();

    [DispId(2001)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Save();
  }
}
