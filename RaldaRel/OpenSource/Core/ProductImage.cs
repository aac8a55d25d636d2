namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// An image of a product.
    /// </summary>
    public class ProductImage
    {
        private int imageId;
        private string title;
        private bool isDefault;

        public ProductImage(int imageId) : this(imageId, null)
        {
        }

        public ProductImage(int imageId, string title)
        {
            this.imageId = imageId;
            this.title = title;
        }

        public int ImageId
        {
            get { return imageId; }
        }

        public string Title
        {
            get { return title; }
        }

        /// <summary>
        /// Whether this is the product's default image.
        /// </summary>
        public bool IsDefault
        {
            get { return isDefault; }
            set { isDefault = value; }
        }
    }
}
