// Stand-in for the AJAX Control Toolkit (not served by NuGet): the extenders that the project's pages name,
// with the markup properties they set. There is no client library: a calendar or watermark extender leaves its
// text box as it is, and a modal popup is shown or hidden by the server.
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    [NonVisualControl]
    public abstract class ExtenderControlBase : Control
    {
        [IDReferenceProperty]
        public string TargetControlID { get; set; }
        public string BehaviorID { get; set; }
        public bool Enabled { get; set; } = true;

        protected Control FindSibling(string id)
        {
            return string.IsNullOrEmpty(id) ? null : NamingContainer.FindControl(id);
        }
    }

    public class CalendarExtender : ExtenderControlBase
    {
        public string Format { get; set; }
        public string PopupButtonID { get; set; }
        public string CssClass { get; set; }
    }

    public class TextBoxWatermarkExtender : ExtenderControlBase
    {
        public string WatermarkText { get; set; }
        public string WatermarkCssClass { get; set; }
    }

    /// <summary>Its popup control is rendered hidden (display:none), and shown in the response to a request in which
    /// the server called Show() (and not Hide() after it).</summary>
    public class ModalPopupExtender : ExtenderControlBase
    {
        [IDReferenceProperty]
        public string PopupControlID { get; set; }
        public string CancelControlID { get; set; }
        public string OkControlID { get; set; }
        public string BackgroundCssClass { get; set; }
        public bool DropShadow { get; set; }
        public string PopupDragHandleControlID { get; set; }
        public string X { get; set; }
        public string Y { get; set; }

        bool Shown;

        public void Show() { Shown = true; }
        public void Hide() { Shown = false; }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            WebControl popup = FindSibling(PopupControlID) as WebControl;
            if (popup != null)
            {
                if (Shown) popup.Style.Remove(HtmlTextWriterStyle.Display);
                else popup.Style[HtmlTextWriterStyle.Display] = "none";
            }
        }
    }
}
