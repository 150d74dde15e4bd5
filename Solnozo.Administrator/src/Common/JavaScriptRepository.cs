using System.Text;

namespace Solnozo.Administrator.Common
{
    /// <summary>
    /// Builds small inline script blocks as strings for pages to emit. Only static members, so it
    /// cannot be created.
    /// </summary>
    internal sealed class JavaScriptRepository
    {
        #region Privatte constructor

        private JavaScriptRepository() {}

        #endregion

        #region Methods

        /// <summary>
        /// Render javascript for setting focus to a control defined by an id.
        /// NOTE, rightnow this method works only with asp:button webcontrols.
        /// </summary>
        public static string SetControlFocus(string controlID)
        {
            // The ID is pasted unescaped between single quotes in the script, so a controlID
            // holding a quote or a line break breaks the generated JavaScript. Pass the control's
            // ClientID, not its server ID, for the lookup to find the element.
            StringBuilder s = new StringBuilder();
            s.Append("\n <script language=\"javascript\" type=\"text/javascript\">");
            s.Append("\n <!--");
            s.Append("\n\t\t var element = document.getElementById('" + controlID + "');");
            // The null check keeps the script from throwing when no element has that ID, so a
            // wrong ID gives no focus and no error.
            s.Append("\n\t\t if(element != null)");
            s.Append("\n\t\t {");
            s.Append("\n\t\t element.focus();");
            s.Append("\n\t\t }");
            s.Append("\n // -->");
            s.Append("\n </script>");
            return s.ToString();
        }

        #endregion
    }
}
