namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// The XML-serialised data of a container block: its content holds the contained blocks as %%id%% tokens.
    /// </summary>
    public class BlockContainerData
    {
        private string content = string.Empty;

        public string Content
        {
            get { return content; }
            set { content = value; }
        }
    }
}
