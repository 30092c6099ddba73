/// <summary>
/// The native object whose pointer Module's methods take: one int slot at its start, where
/// Module keeps the GCHandle of the CompilerMetaDataInfo it holds.
/// </summary>
internal struct CompilerMetaDataInfoWrapper
{
    private int handle;
}
