/*
 * Checks Module's wrapper contract: a wrapper holds its CompilerMetaDataInfo only between Attach
 * and Release, ShutdownAppDomain unloads the attached info's domain, and wcscpy copies into memory
 * from @new.
 */
using System;
using Microsoft.XLANGs.RuntimeTypes;
using Xunit;

public unsafe class ModuleTests
{
    [Fact]
    public void AttachKeepsInfoUntilRelease()
    {
        CompilerMetaDataInfoWrapper wrapper;
        // The wrapper lives on the stack, so it needs no @new or delete.
        CompilerMetaDataInfoWrapper* pointer = &wrapper;
        CompilerMetaDataInfo info = new CompilerMetaDataInfo(AppDomain.CurrentDomain);

        Module.Attach(pointer, info);
        Assert.Same(info, Module.GetMetaDataInfo(pointer));

        Module.Release(pointer);
        // Release zeroes the wrapper's int slot, after which GetMetaDataInfo throws.
        Assert.Equal(0, *(int*)pointer);
        Assert.Throws<InvalidOperationException>(() => Module.GetMetaDataInfo(pointer));
    }

    [Fact]
    public void ShutdownAppDomainUnloadsTheAttachedInfosDomain()
    {
        CompilerMetaDataInfoWrapper wrapper;
        AppDomain domain = AppDomain.CreateDomain("metadata");

        Module.Attach(&wrapper, new CompilerMetaDataInfo(domain));
        Module.ShutdownAppDomain(&wrapper);

        Assert.Throws<AppDomainUnloadedException>(() => domain.FriendlyName);
    }

    [Fact]
    public void WcscpyCopiesIntoMemoryFromNew()
    {
        fixed (char* text = "metadata")
        {
            // Eight characters plus the terminator, at two bytes each: (8 + 1) * 2 = 18.
            ushort* copy = (ushort*)Module.@new(18);

            Module.wcscpy(copy, (ushort*)text);
            Assert.Equal("metadata", new string((char*)copy));
            Assert.Equal(8u, Module.wcslen(copy));

            Module.delete(copy);
        }
    }
}
