namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// The block types that the code names (rows of RENBELIX_Block_Type_lkp).
    /// </summary>
    public enum BlockTypeEnum
    {
        BlockContainer = 1,
        PageBlockContainer = 2
    }
}
