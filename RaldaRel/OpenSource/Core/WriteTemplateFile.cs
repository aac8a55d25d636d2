/*
 * Declares a callback that takes file spec and template content strings and returns nothing.
 */
namespace RaldaRel.OpenSource.Core
{
    public delegate void WriteTemplateFile(string fileSpec, string templateContent);
}
