using System;

namespace Microsoft.XLANGs.RuntimeTypes
{
    /// <summary>
    /// The compiler's metadata, kept in an application domain of its own so that stopping the
    /// domain unloads it.
    /// </summary>
    public class CompilerMetaDataInfo
    {
        private AppDomain appDomain;

        public CompilerMetaDataInfo(AppDomain appDomain)
        {
            this.appDomain = appDomain;
        }

        public void StopAppDomain()
        {
            AppDomain.Unload(this.appDomain);
        }
    }
}
