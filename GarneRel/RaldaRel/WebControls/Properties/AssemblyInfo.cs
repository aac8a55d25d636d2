using System.Web.UI;

// TabStrip's client script and stylesheet, served through WebResource.axd.
[assembly: WebResource("GarneRel.RaldaRel.WebControls.TabStrip.Tab.js", "text/javascript")]
[assembly: WebResource("GarneRel.RaldaRel.WebControls.TabStrip.TabStrip.css", "text/css")]
