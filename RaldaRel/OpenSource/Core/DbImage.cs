/*
 * Stores images in the database and keeps copies on disk in an Images folder for each host. Get
 * loads one image row, and Add inserts bytes with a MIME type and returns the new id. GetFile
 * looks for a file already on disk and compares its write time with the database timestamp, which
 * is cached under a SqlCacheDependency. When no current file exists it calls CreateFile to write
 * the original or a scaled JPEG. GetImagePath reads HttpContext.Current, so the file methods need
 * a live web request.
 */
namespace RaldaRel.OpenSource.Core
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.IO;
    using System.Web;
    using System.Web.Caching;
    using System.Drawing;
    using System.Drawing.Imaging;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using Microsoft.Practices.EnterpriseLibrary.Data.Sql;

    public class DbImage
    {
        public const string ImageDirectory = "Images";

        private int imageId;
        private string mime;
        private DateTime timeUpdated;

        /// <summary>
        /// Raw image bytes as read from the bits column; Bits returns this same array.
        /// </summary>
        byte[] bits;

        #region PUBLIC INSTANCE PROPERTIES

        public int ImageId
        {
            get { return imageId; }
        }

        public string MIME
        {
            get { return mime; }
        }

        public DateTime TimeUpdated
        {
            get { return timeUpdated; }
        }


        public byte[] Bits
        {
            get { return bits; }
        }

        #endregion PUBLIC INSTANCE PROPERTIES

        #region INSTANCE CONSTRUCTORS

        public DbImage(int imageId,
                       byte[] bits,
                       string mime,
                       DateTime timeUpdated)
        {
            this.imageId = imageId;
            this.bits = bits;
            this.mime = mime;
            this.timeUpdated = timeUpdated;
        }

        #endregion INSTANCE CONSTRUCTORS

        #region PUBLIC CLASS METHODS

        /// <summary>
        /// Get DbImage instance by imageId.
        /// </summary>
        /// <param name="imageId"></param>
        /// <returns></returns>
        public static DbImage Get(int imageId)
        {
            // Reads only the first row and returns null when the procedure yields none; the casts
            // assume none of the four columns is DBNull.
            Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Image_Get",
                imageId);

            DbImage dbImage = null;

            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                if (dataReader.Read())
                {
                    dbImage = new DbImage((int)dataReader["imageId"], (byte[])dataReader["bits"], (string)dataReader["mime"], (DateTime)dataReader["timeUpdated"]);
                }

            }

            return dbImage;
        }


        /// <summary>
        /// Returns the value of the first column of the first row from RENBELIX_Image_Add, converted to
        /// int.
        /// </summary>
        public static int Add(byte[] bits, string mime)
        {
            // Uses the host of the current request, taken from SiteNavigation.GetHost.
            return Add(SiteNavigation.GetHost(), bits, mime);
        }

        public static int Add(string host, byte[] bits, string mime)
        {
            Database database = DBController.CreateDatabase(host);
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Image_Add", bits, mime);
            return Convert.ToInt32(database.ExecuteScalar(dbCommand));
        }


        #endregion PUBLIC CLASS METHODS

        #region Local Cache

        /// <summary>
        /// Get an image file from cache or database.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="imageId"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="noTimeStampCheck"></param>
        /// <returns></returns>
        public static string GetFile(string host, int imageId, int width, int height, bool noTimeStampCheck)
        {
            // A width or height of 0 asks for the original, named {id}.*; otherwise the scaled
            // copy is named {id}_{w}_{h}.*. Returns only the file name, or null when the image is
            // not in the database.
            string localImagePath = DbImage.GetImagePath();
            string[] imageFiles = Directory.GetFiles(localImagePath,
                width == 0 || height == 0 ? string.Format("{0}.*", imageId) : string.Format("{0}_{1}_{2}.*", imageId, width, height));

            if (imageFiles.Length > 0)
            {
                string file = imageFiles[0];
                // Skipping the check avoids both the cache and the database.
                if (noTimeStampCheck)
                    return Path.GetFileName(file);

                DateTime fileTime = File.GetLastWriteTime(file);
                DateTime imageTime;

                string cacheKey = string.Format("{0}_ImageId_{1}", host, imageId);

                // The timestamp is cached per host and image id; when the query result changes,
                // the SQL dependency removes the entry, so the next call reads it again.
                object objTimeStamp = Utils.Cache.Get(cacheKey);
                if (null == objTimeStamp)
                {
                    SqlCacheDependency dep;
                    imageTime = DbImage.GetTimeStamp(host, imageId, out dep);
                    Utils.Cache.Insert(cacheKey, imageTime, dep, Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheItemPriority.Normal, WebUtils.CacheItemRemovedCallback);
                }
                else
                {
                    imageTime = (DateTime)objTimeStamp;
                }

                // A file written at or after the database timestamp counts as current; an older
                // one is deleted and rebuilt by CreateFile below.
                if (fileTime >= imageTime)
                    return Path.GetFileName(file);
                else
                    File.Delete(file);
            }

            return DbImage.CreateFile(imageId, localImagePath, width, height);
        }

        public static string GetImagePath()
        {
            // Physical application path plus Images and the host name; the directory is created on
            // first use.
            string localImagePath = HttpContext.Current.Request.PhysicalApplicationPath + Path.Combine(DbImage.ImageDirectory, SiteNavigation.GetHost());
            if (!Directory.Exists(localImagePath)) Directory.CreateDirectory(localImagePath);
            return localImagePath;
        }
        
        private static DateTime GetTimeStamp(string host, int imageId, out SqlCacheDependency dep)
        {
            Database database = DBController.CreateDatabase(host);
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Image_GetTimeStamp",
                imageId);

            // The dependency is built from the same command before it runs, which ties the cache
            // entry to this query.
            dep = DBController.GetSqlCacheDependency(host, (SqlCommand)dbCommand);

            return Convert.ToDateTime(database.ExecuteScalar(dbCommand));
        }

        private static string CreateFile(int imageId, string localImagePath, int width, int height)
        {
            DbImage image = DbImage.Get(imageId);
            if (null == image)
                return null;

            // Uses the MIME subtype as the extension and maps a few nonstandard subtypes; for
            // example image/pjpeg becomes jpg, and image/gif stays gif.
            string[] MIME = image.MIME.Split('/');
            string extension = MIME[MIME.Length - 1];
            switch (extension)
            {
                case "pjpeg":
                    extension = "jpg";
                    break;
                case "x-png":
                    extension = "png";
                    break;
                case "x-icon":
                    extension = "ico";
                    break;
            }

            string file;
            // An unscaled request writes the stored bytes unchanged.
            if (0 == width || 0 == height)
            {
                file = string.Format("{0}.{1}", imageId, extension);
                File.WriteAllBytes(Path.Combine(localImagePath, file), image.Bits);
            }
            else
            {
                // Scaled copies are always saved as JPEG, whatever the source type.
                file = string.Format("{0}_{1}_{2}.jpg", imageId, width, height);
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream(image.Bits))
                using (System.Drawing.Bitmap bitmapFull = new System.Drawing.Bitmap(stream))
                {

                    int toWidth;
                    int toHeight;

                    // Fits the image inside width by height and keeps its aspect ratio, with
                    // integer division. Example: a 400x200 source into 100x100 gives 1 > 0.5, so
                    // the result is 100 wide and 100*200/400 = 50 high. A 200x400 source gives 1 >
                    // 2 false, so it is 100 high and 50 wide. Sources smaller than the box are
                    // enlarged.
                    if ((double)height / width > (double)bitmapFull.Height / bitmapFull.Width)
                    {
                        toWidth = width;
                        toHeight = width * bitmapFull.Height / bitmapFull.Width;
                    }
                    else
                    {
                        toWidth = height * bitmapFull.Width / bitmapFull.Height;
                        toHeight = height;
                    }
                    using (System.Drawing.Bitmap bitmapToFile = new System.Drawing.Bitmap(toWidth, toHeight))
                    using (Graphics g = Graphics.FromImage(bitmapToFile))
                    {
                        g.DrawImage(bitmapFull, 0, 0, toWidth, toHeight);
                        bitmapToFile.Save(Path.Combine(localImagePath, file), ImageFormat.Jpeg);
                    }
                }
            }

            return file;
        }

        #endregion Local Cache
    }
}
