/*
 * Serves a generated rounded-rectangle JPEG built from query options, and caches it on disk under
 * the configured image folder. ProcessRequest reads the options and folds all of them into one
 * file name. A name that resolves outside that folder gets a 404. When the file is absent, it
 * fills DynamicImage.Settings from the request, with UI configuration colours as fallbacks, and
 * renders and saves the image. Every request that passes the folder check then streams the file
 * with cacheable headers.
 */
using System;
using System.Text;
using System.Web;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using GarneRel.RaldaRel.Common;
using GarneRel.RaldaRel.Common.Configuration;

namespace GarneRel.RaldaRel.HttpHandlers
{
    public class DyImageHttpHandler : IHttpHandler
    {
        #region IHttpHandler Members

        public void ProcessRequest(HttpContext ctx)
        {
            int cornerSize = Utils.GetIntParameter("cornersize", 20);
            
            string type = Utils.GetParameter("type", "button");
            string gtype = Utils.GetParameter("gtype", null);
            string text = Utils.GetParameter("text", null);
            string color = Utils.GetParameter("color",null);
            string subtype = Utils.GetParameter("subtype", null);
            string textColor = Utils.GetParameter("textcolor", null);
            string backColor = Utils.GetParameter("backcolor", null);
            string borderColor = Utils.GetParameter("bordercolor", null);
            string backgroundColor = Utils.GetParameter("bkgroundcolor", null);
            string border = Utils.GetParameter("border", null);

            int height = Utils.GetIntParameter("height", 20);
            if (height <= 0)
                height = 20;

            int width = Utils.GetIntParameter("width", 100);
            if (width <= 0)
                width = 100;

            // bool.TryParse sets its out value to false when parsing fails. The true initializer
            // therefore only shows intent: an unparseable value turns the gradient off.
            bool gradient = true;
            bool.TryParse(Utils.GetParameter("gradient", "True"), out gradient);

            // float.TryParse writes 0 on failure. A bad fontSize reaches the Font constructor as 0
            // when the image must be drawn, and that constructor rejects a size of 0.
            float fntSize = 10;
            float.TryParse(Utils.GetParameter("fontSize", "10"), out fntSize);

            string fntFamily = Utils.GetParameter("fontFamily","Arial");
            // Enum.Parse ignores case here but throws on names that are not FontStyle members. The
            // numeric value is what later goes into the file name.
            FontStyle fntStyle = (FontStyle)Enum.Parse(typeof(FontStyle), Utils.GetParameter("fontStyle","Bold"), true);

            string imagePath = WebUtils.GetImagePath();
 // The name is the cache key, so every option that changes the output has to appear in it. Null
 // parameters format as empty. With all defaults and type=button, the name is
 // "button___100_20_______True_20_Arial_10_1_.jpg" (Bold is 1).
 string fileName = string.Format("{0}\\{1}_{2}_{3}_{4}_{5}_{6}_{7}_{8}_{9}_{10}_{11}_{12}_{13}_{14}_{15}_{16}_{17}.jpg",
imagePath, type, subtype, gtype, width, height, text, color,
textColor, borderColor, backColor, backgroundColor, gradient, cornerSize, fntFamily, fntSize, (int)fntStyle, border);

            // Text and the other raw values can contain separators or "..", which would move the
            // file out of imagePath. This check runs before any file is read or written.
            if (!IsDirectlyInFolder(imagePath, fileName))
            {
                throw new HttpException(404, "Image not found.");
            }

            // The settings are built only on a cache miss. An existing file is served as-is, even
            // if the configured colours have changed since it was saved.
            if (!File.Exists(fileName))
            {
                UIConfigurationSection uics = UIConfigurationSection.GetSection();

                DynamicImage.Settings settings = new DynamicImage.Settings();
                settings.CornerSize = cornerSize;
                
                settings.Width = width;
                settings.Height = height;
                // This configured background applies to every type. The button case can override
                // it through bkgroundcolor.
                settings.BackGroundColor = ColorTranslator.FromHtml(uics.Colors.Get("Background Color").Value);
                settings.Text = text;
                settings.TextFont = new Font(fntFamily, fntSize, fntStyle);

                settings.ApplyInternalFill = true;
                settings.ApplyGradient = gradient;
                // An explicit gtype must name a GradientType member exactly, because this
                // Enum.Parse is case-sensitive. Each case below supplies its own default only when
                // gtype is empty.
                if (settings.ApplyGradient && !string.IsNullOrEmpty(gtype))
                    settings.GType = (DynamicImage.GradientType)Enum.Parse(typeof(DynamicImage.GradientType), gtype);

                // A type other than these four leaves the start, back, text and border colours
                // unset here.
                switch (type)
                {
                    case "button":
                        settings.CornerPositionMap = 15;
                        settings.StartColor = ColorTranslator.FromHtml(!string.IsNullOrEmpty(color) ? color : uics.Colors.Get("Accent Background Gradient Start Color").Value);
                        settings.BackColor = ColorTranslator.FromHtml(!string.IsNullOrEmpty(backColor) ? backColor : uics.Colors.Get("Accent Background Color").Value);
                        settings.TextColor = ColorTranslator.FromHtml(!string.IsNullOrEmpty(textColor) ? textColor : uics.Colors.Get("Accent Fore Color").Value);
                        settings.BorderColor = ColorTranslator.FromHtml(!string.IsNullOrEmpty(borderColor) ? borderColor : uics.Colors.Get("Border Color").Value);
                        if (!string.IsNullOrEmpty(backgroundColor))
                            settings.BackGroundColor = ColorTranslator.FromHtml(backgroundColor);
                        // Border defaults to on for buttons. An explicit value must parse as a
                        // bool, or bool.Parse throws.
                        settings.ApplyBorder = !string.IsNullOrEmpty(border) ? bool.Parse(border) : true;
                        if (string.IsNullOrEmpty(gtype))
                            settings.GType = DynamicImage.GradientType.VerticalTop;
                        break;
                    case "bar":
                        // Unlike button, bar takes its start colour from backcolor and its back
                        // colour from color. Its border defaults to off.
                        settings.StartColor = ColorTranslator.FromHtml(!string.IsNullOrEmpty(backColor) ? backColor : uics.Colors.Get("Accent Highlight Background Color").Value);
                        settings.BackColor = ColorTranslator.FromHtml(!string.IsNullOrEmpty(color) ? color : uics.Colors.Get("Accent Highlight Background Gradient Start").Value);
                        settings.TextColor = ColorTranslator.FromHtml(!string.IsNullOrEmpty(textColor) ? textColor : uics.Colors.Get("Accent Highlight Fore Color").Value);
                        settings.ApplyBorder = !string.IsNullOrEmpty(border) ? bool.Parse(border) : false;
                        if (string.IsNullOrEmpty(gtype))
                            settings.GType = DynamicImage.GradientType.HorizontalLeft;
                        break;
                    case "reverseBoxHeader":
                    case "boxHeader":

                        bool reverse = type == "reverseBoxHeader";
                        // The reverse variant selects a different corner map and, below, swaps the
                        // two gradient colours. Both variants share the colour lookups in between.
                        settings.CornerPositionMap = reverse ? 12 : 3;

                        if (subtype == "highlight")
                        {
                            settings.StartColor = ColorTranslator.FromHtml(!string.IsNullOrEmpty(color) ? color : uics.Colors.Get("Accent Highlight Background Gradient Start").Value);
                            settings.BackColor = ColorTranslator.FromHtml(!string.IsNullOrEmpty(backColor) ? backColor : uics.Colors.Get("Accent Highlight Background Color").Value);
                            settings.TextColor = ColorTranslator.FromHtml(!string.IsNullOrEmpty(textColor) ? textColor : uics.Colors.Get("Accent Highlight Fore Color").Value);
                        }
                        else
                        {
                            settings.StartColor = ColorTranslator.FromHtml(!string.IsNullOrEmpty(color) ? color : uics.Colors.Get("Accent Background Gradient Start Color").Value);
                            settings.BackColor = ColorTranslator.FromHtml(!string.IsNullOrEmpty(backColor) ? backColor : uics.Colors.Get("Accent Background Color").Value);
                            settings.TextColor = ColorTranslator.FromHtml(!string.IsNullOrEmpty(textColor) ? textColor : uics.Colors.Get("Accent Fore Color").Value);
                        }

                        // The swap runs after the request or configured colours are chosen. The
                        // reversed header therefore mirrors whichever pair was selected.
                        if (reverse)
                        {
                            Color c = settings.StartColor;
                            settings.StartColor = settings.BackColor;
                            settings.BackColor = c;
                        }

                        settings.BorderColor = ColorTranslator.FromHtml(!string.IsNullOrEmpty(borderColor) ? borderColor : uics.Colors.Get("Accent Highlight Background Color").Value);
                        settings.ApplyBorder = !string.IsNullOrEmpty(border) ? bool.Parse(border) : true;

                        if (string.IsNullOrEmpty(gtype))
                            settings.GType = DynamicImage.GradientType.HorizontalLeft;
                        break;
                }


                // Both the font and the bitmap are disposed once the file is written, including
                // when Save throws.
                using (settings.TextFont)
                using (System.Drawing.Bitmap img = DynamicImage.GetRoundedRectangle(settings))
                {
                    ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();
                    EncoderParameters par = new EncoderParameters(1);
                    par.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
                    // The encoder is taken by its position in the installed encoder list, and the
                    // quality is set to the maximum of 100.
                    img.Save(fileName, info[1], par);
                }
            }

            ctx.Response.ContentType = "image/jpeg";
            WebUtils.SetCacheable(ctx.Response.Cache);
            // Every request that passes the folder check ends here, whether the file was just
            // written or already existed.
            ctx.Response.TransmitFile(fileName);
        }

        /// <summary>
        /// Returning false makes ASP.NET create a handler instance per request instead of pooling
        /// one.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true only when the file's resolved parent directory equals the resolved folder,
        /// ignoring case and trailing separators. Subfolders count as outside. For example, folder
        /// "img" with path "img\a\b.jpg" gives the parent "img\a", which does not match.
        /// </summary>
        private static bool IsDirectlyInFolder(string folder, string path)
        {
            char[] separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // An empty or null folder is compared as the root of the current drive.
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "\\" : folder).TrimEnd(separators);
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            // GetDirectoryName returns null for a root path, and that case is rejected.
            return dir != null && string.Equals(dir.TrimEnd(separators), root, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
