using System;
using Microsoft.XLANGs.RuntimeTypes;

/// <summary>
/// Does the native side's part for each name on the command line: keeps a CompilerMetaDataInfo
/// for an application domain of that name in a wrapper, stops the domain, then releases it.
/// </summary>
internal unsafe class Example
{
    public static void Main(string[] names)
    {
        foreach (string name in names)
        {
            AppDomain domain;
            CompilerMetaDataInfoWrapper* wrapper;
            ushort* copy;
            bool unloaded;

            domain = AppDomain.CreateDomain(name);

            // Native code owns the wrapper and its strings, so both come from its allocator.
            wrapper = (CompilerMetaDataInfoWrapper*)Module.@new((uint)sizeof(CompilerMetaDataInfoWrapper));
            copy = (ushort*)Module.@new((uint)(name.Length + 1) * 2);

            fixed (char* text = name)
            {
                Module.wcscpy(copy, (ushort*)text);
            }

            Module.Attach(wrapper, new CompilerMetaDataInfo(domain));
            Module.ShutdownAppDomain(wrapper);
            Module.Release(wrapper);

            // An unloaded domain throws on any use, its name included.
            try
            {
                unloaded = domain.FriendlyName == null;
            }
            catch (AppDomainUnloadedException)
            {
                unloaded = true;
            }

            Console.WriteLine("{0}: length {1}, unloaded {2}", new string((char*)copy), Module.wcslen(copy), unloaded);

            Module.delete(copy);
            Module.delete(wrapper);
        }
    }
}
