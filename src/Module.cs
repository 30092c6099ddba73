/*
 * Lets native code keep a managed CompilerMetaDataInfo by storing a GCHandle's value as an int in
 * the first four bytes of a CompilerMetaDataInfoWrapper. It also declares native entry points for
 * allocation, C++ exception bookkeeping and wide-string work. Attach allocates the handle and
 * writes it, GetMetaDataInfo reads that slot back to the object, and Release frees the handle and
 * zeroes the slot. So Attach must come before the other calls, and each Attach pairs with one
 * Release. ShutdownAppDomain reaches the object through GetMetaDataInfo.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.XLANGs.RuntimeTypes;

using WCHAR = System.UInt16;
using ULong = System.UInt32;
using DWORD = System.UInt32;

internal unsafe class Module
{
    [DllImport("crt")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    extern public static void* @new(DWORD size);
    
    [DllImport("crt")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    extern public static void delete(void* pointer);
    
    [DllImport("crt")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    extern public static void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("crt")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    extern public static int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("crt")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    extern public static int __CxxQueryExceptionSize();

    [DllImport("crt")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    extern public static int __CxxDetectRethrow(void* p0);

    [DllImport("crt")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    extern public static int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [DllImport("crt")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    extern public static WCHAR* wcscpy(WCHAR* destination, WCHAR* source);

    [DllImport("crt")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    extern public static ULong wcslen(WCHAR* text);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    extern public static int y(void* p0, DWORD p1, void* p2);

    public static void ShutdownAppDomain(CompilerMetaDataInfoWrapper* wrapper)
    {
        // Collecting and draining finalizers before StopAppDomain lets pending finalizers run
        // while the domain is still up, and the second pass does the same for objects left
        // unreachable after the stop.
        GC.Collect();

        GC.WaitForPendingFinalizers();

        Module.GetMetaDataInfo(wrapper).StopAppDomain();

        GC.Collect();

        GC.WaitForPendingFinalizers();
    }

    [SpecialName]
    public static CompilerMetaDataInfoWrapper* Attach(CompilerMetaDataInfoWrapper* wrapper, CompilerMetaDataInfo info)
    {
        IntPtr pointer;
        GCHandle handle;

        // The handle keeps info alive until Release frees it, even though only native memory
        // refers to it.
        handle = GCHandle.Alloc(info);
        pointer = (IntPtr)handle;

        *((int*)wrapper) = pointer.ToInt32();

        return wrapper;
    }

    public static void Release(CompilerMetaDataInfoWrapper* wrapper)
    {
        GCHandle handle;
        IntPtr pointer;

        // Rebuilds the handle from the int that Attach wrote, so the wrapper must still hold that
        // value.
        pointer = new IntPtr(*((int*)wrapper));
        handle = (GCHandle)pointer;

        // Freeing and then zeroing the slot marks the wrapper as detached.
        handle.Free();

        *((int*)wrapper) = 0;
    }

    public static CompilerMetaDataInfo GetMetaDataInfo(CompilerMetaDataInfoWrapper* wrapper)
    {
        GCHandle handle;
        IntPtr pointer;

        pointer = new IntPtr(*((int*)wrapper));
        handle = (GCHandle)pointer;

        // Attach stores only a CompilerMetaDataInfo, so this cast matches what was written.
        return (CompilerMetaDataInfo)handle.Target;
    }
}
