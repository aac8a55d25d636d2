/*
 * Serves PNG images of rounded rectangles, such as buttons, bars and box headers, drawn from
 * request parameters and cached as files. ProcessRequest reads the parameters and may replace the
 * text with a localized theme string. It then builds a file name from every parameter, so each
 * distinct combination maps to one file. Only when that file is missing does it fill a
 * Core.DynamicImage.Settings, using parameters or theme colour defaults, and have
 * Core.DynamicImage.GetRoundedRectangle draw and save it. The file is then sent with cacheable
 * headers. ToXPathLiteral quotes the resource name for the XPath lookup.
 */
namespace RaldaRel.OpenSource.HttpHandlers
{
    using System;
    using System.Web;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Holds no instance state; IsReusable is false, so ASP.NET does not pool instances and creates
    /// a new one for each request.
    /// </summary>
    public class DyImageHttpHandler : IHttpHandler
    {
        /// <summary>
        /// Processes the request.
        /// </summary>
        /// <param name="ctx">The CTX.</param>
        public void ProcessRequest(HttpContext ctx)
        {
            int cornerSize = Core.Utils.GetIntParameter("cornersize", 20);
            string type = Core.Utils.GetParameter("type", "button");
            string gType = Core.Utils.GetParameter("gtype");
            string text = Core.Utils.GetParameter("text");
            string textName = Core.Utils.GetParameter("textname");
            string color = Core.Utils.GetParameter("color");
            string subType = Core.Utils.GetParameter("subtype");
            string textColor = Core.Utils.GetParameter("textcolor");
            string backColor = Core.Utils.GetParameter("backcolor");
            string borderColor = Core.Utils.GetParameter("bordercolor");
            string backGroundColor = Core.Utils.GetParameter("bkgroundcolor");
            string border = Core.Utils.GetParameter("border");

            // A textname parameter overrides any literal text, but only when the theme config has
            // a matching entry; otherwise the text parameter is kept.
            if (!string.IsNullOrEmpty(textName))
            {
                var configXml = Core.WebUtils.LoadThemeConfigXml(Core.UIConfigurationSection.GetSection().ParentThemes);
                // The site culture is used as the child element name, so each Text entry holds one
                // child per culture. The name goes through ToXPathLiteral so that quotes inside it
                // cannot end the predicate's string.
                var node = configXml.DocumentElement.SelectSingleNode(string.Format("TextResources/Text[@name={0}]/{1}", ToXPathLiteral(textName), Core.SiteConfigurationSection.GetSection().Culture));
                if (node != null)
                {
                    text = node.InnerText;
                }
            }

            int height = Core.Utils.GetIntParameter("height", 20);
            // Zero or negative sizes fall back to the same defaults as a missing parameter, so the
            // image always has positive dimensions.
            if (height <= 0)
            {
                height = 20;
            }

            int width = Core.Utils.GetIntParameter("width", 100);
            if (width <= 0)
            {
                width = 100;
            }

            bool gradient = true;
            // TryParse writes false into its output when parsing fails, so an unrecognised value
            // disables the gradient rather than keeping the initial true.
            bool.TryParse(Core.Utils.GetParameter("gradient", "True"), out gradient);

            float fontSize = 10;
            // Likewise, an unparsable fontSize becomes 0 here, not 10.
            float.TryParse(Core.Utils.GetParameter("fontSize", "10"), out fontSize);

            string fontFamily = Core.Utils.GetParameter("fontFamily", "Arial");
            // The style name is matched ignoring case and is parsed outside the try block below,
            // so an unknown name throws straight out of the handler.
            var fontStyle = (FontStyle)Enum.Parse(typeof(FontStyle), Core.Utils.GetParameter("fontStyle", "Bold"), true);

            // With only defaults set, the name is "button___100_20_______True_20_Arial_10_1_.png":
            // empty parameters leave adjacent underscores, and Bold is written as 1. Text is
            // passed through GetUrlableString only when it is non-empty.
            string fileName = string.Format("{0}_{1}_{2}_{3}_{4}_{5}_{6}_{7}_{8}_{9}_{10}_{11}_{12}_{13}_{14}_{15}_{16}.png", type, subType, gType, width, height, string.IsNullOrEmpty(text) ? text : Core.Utils.GetUrlableString(text), color, textColor, borderColor, backColor, backGroundColor, gradient, cornerSize, fontFamily, fontSize, (int)fontStyle, border);
            // Any parameter containing a character that is invalid in a file name, such as a
            // slash, is rejected before the name is combined with the image directory.
            if (fileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                ctx.Response.Redirect(Core.SiteNavigation.BadRequestPage);
                return;
            }

            string fullFileName = System.IO.Path.Combine(Core.CoreHelper.GetImagePath(), fileName);
            // An existing file is reused as is; later requests with identical parameters never
            // redraw it.
            if (!System.IO.File.Exists(fullFileName))
            {
                var cfg = Core.UIConfigurationSection.GetSection();
                Core.DynamicImage.Settings settings = new Core.DynamicImage.Settings();

                try
                {
                    settings.CornerSize = cornerSize;
                    settings.Width = width;
                    settings.Height = height;
                    // The theme background colour is the default; a bkgroundcolor parameter
                    // replaces it and also turns on transparency.
                    settings.BackGroundColor = ColorTranslator.FromHtml(cfg.Colors.Get("Background Color").Value);
                    settings.Text = text;
                    settings.TextFont = new Font(fontFamily, fontSize, fontStyle, GraphicsUnit.Point);
                    settings.ApplyInternalFill = true;
                    settings.ApplyGradient = gradient;
                    // An explicit gtype is honoured only when the gradient is on. Each type case
                    // below supplies its own gradient direction when gtype is empty. This parse is
                    // case-sensitive.
                    if (settings.ApplyGradient && !string.IsNullOrEmpty(gType))
                    {
                        settings.GType = (Core.DynamicImage.GradientType)Enum.Parse(typeof(Core.DynamicImage.GradientType), gType);
                    }

                    if (!string.IsNullOrEmpty(backGroundColor))
                    {
                        settings.BackGroundColor = ColorTranslator.FromHtml(backGroundColor);
                        settings.MakeTransparent = true;
                    }

                    switch (type)
                    {
                        case "button":
                            // Buttons round all corners and draw a border unless border=false.
                            settings.CornerPositionMap = (int)Core.DynamicImage.ImageCorners.All;
                            settings.StartColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(color) ? cfg.Colors.Get("Accent Background Gradient Start Color").Value : color);
                            settings.BackColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(backColor) ? cfg.Colors.Get("Accent Background Color").Value : backColor);
                            settings.TextColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(textColor) ? cfg.Colors.Get("Accent Fore Color").Value : textColor);
                            settings.BorderColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(borderColor) ? cfg.Colors.Get("Border Color").Value : borderColor);
                            settings.ApplyBorder = string.IsNullOrEmpty(border) ? true : bool.Parse(border);
                            if (string.IsNullOrEmpty(gType))
                            {
                                settings.GType = Core.DynamicImage.GradientType.ForwardDiagonal;
                            }

                            break;
                        case "bar":
                            // Unlike the button case, backcolor feeds StartColor and color feeds
                            // BackColor here. CornerPositionMap is not set, and the border is off
                            // unless requested.
                            settings.StartColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(backColor) ? cfg.Colors.Get("Accent Highlight Background Color").Value : backColor);
                            settings.BackColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(color) ? cfg.Colors.Get("Accent Highlight Background Gradient Start").Value : color);
                            settings.TextColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(textColor) ? cfg.Colors.Get("Accent Highlight Fore Color").Value : textColor);
                            settings.ApplyBorder = string.IsNullOrEmpty(border) ? false : bool.Parse(border);
                            if (string.IsNullOrEmpty(gType))
                            {
                                settings.GType = Core.DynamicImage.GradientType.Horizontal;
                            }

                            break;
                        case "fullBoxHeader":
                        case "reverseBoxHeader":
                        case "boxHeader":
                            // The three header kinds differ only in which corners are rounded and
                            // whether the gradient colours are swapped.
                            bool reverseColor = type == "reverseBoxHeader";

                            // Corners are bit flags: boxHeader rounds Left, reverseBoxHeader
                            // rounds Right, and fullBoxHeader ORs in both.
                            settings.CornerPositionMap = (int)Core.DynamicImage.ImageCorners.None;
                            if (type == "boxHeader" || type == "fullBoxHeader")
                            {
                                settings.CornerPositionMap |= (int)Core.DynamicImage.ImageCorners.Left;
                            }

                            if (type == "reverseBoxHeader" || type == "fullBoxHeader")
                            {
                                settings.CornerPositionMap |= (int)Core.DynamicImage.ImageCorners.Right;
                            }

                            if (subType == "highlight")
                            {
                                settings.StartColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(color) ? cfg.Colors.Get("Accent Highlight Background Gradient Start").Value : color);
                                settings.BackColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(backColor) ? cfg.Colors.Get("Accent Highlight Background Color").Value : backColor);
                                settings.TextColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(textColor) ? cfg.Colors.Get("Accent Highlight Fore Color").Value : textColor);
                            }
                            else
                            {
                                settings.StartColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(color) ? cfg.Colors.Get("Accent Background Gradient Start Color").Value : color);
                                settings.BackColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(backColor) ? cfg.Colors.Get("Accent Background Color").Value : backColor);
                                settings.TextColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(textColor) ? cfg.Colors.Get("Accent Fore Color").Value : textColor);
                            }

                            // The swap happens after the colours are chosen, so for
                            // reverseBoxHeader an explicit color ends up as BackColor and
                            // backcolor as StartColor.
                            if (reverseColor)
                            {
                                Color swap = settings.StartColor;
                                settings.StartColor = settings.BackColor;
                                settings.BackColor = swap;
                            }

                            settings.BorderColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(borderColor) ? cfg.Colors.Get("Accent Highlight Background Color").Value : borderColor);
                            settings.ApplyBorder = string.IsNullOrEmpty(border) ? true : bool.Parse(border);
                            if (string.IsNullOrEmpty(gType))
                            {
                                settings.GType = Core.DynamicImage.GradientType.Horizontal;
                            }

                            break;

                        // An unrecognised type still produces an image, using only the settings
                        // assigned before the switch.
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Only exceptions whose message contains this text lead to the bad-request
                    // page; any other failure, such as an unknown gtype or a non-boolean border,
                    // is rethrown.
                    if (Regex.IsMatch(ex.Message, "is not a valid value for Int32", RegexOptions.IgnoreCase))
                    {
                        ctx.Response.Redirect(Core.SiteNavigation.BadRequestPage);
                        return;
                    }
                    else
                    {
                        throw;
                    }
                }

                // Both the font and the bitmap are disposed once the PNG is saved; from then on
                // the response relies only on the file on disk.
                using (settings.TextFont)
                using (Bitmap image = Core.DynamicImage.GetRoundedRectangle(settings))
                {
                    image.Save(fullFileName, ImageFormat.Png);
                }
            }

            ctx.Response.ContentType = "image/x-png";
            Core.WebUtils.SetCacheable(ctx.Response.Cache);
            // The file is streamed from disk whether it was just drawn or already cached.
            ctx.Response.TransmitFile(fullFileName);
        }

        /// <summary>
        /// Writes a value as an XPath string literal: in single or double quotes, or joined by concat() when it holds both.
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            // When the value holds both quote kinds, each single quote is split out as a
            // double-quoted piece: a'b"c becomes concat('a',"'",'b"c').
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
