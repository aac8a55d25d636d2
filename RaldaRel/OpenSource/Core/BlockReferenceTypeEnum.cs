/*
 * Numbers two kinds of block reference: Alias is 1 and Template is 2.
 */
namespace RaldaRel.OpenSource.Core
{
    public enum BlockReferenceTypeEnum
    {
        // Fields
        Alias = 1,
        Template = 2
    }
}
