/*
 * Lets a user view, edit and reset the XSL parameters of one subscription, identified by
 * SubscriptionID in the query string. Page_Load fetches the parameters from CoreService.Default
 * and adds one XslParamField row per visible parameter. Each row chooses a checkbox list, a
 * drop-down or a text box from the parameter's options and type. Save has every row validate and
 * store its value in its parameter, and it sends the whole set only when all rows pass. Reset asks
 * the service to reset the values and then reloads the page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using eDocument.Core.Services;
using Service = eDocument.Core.Services.Service;
using System.Text.RegularExpressions;
using Common.Logging;

namespace Solnozo.Administrator
{
	public class XslParamsOnSubscription : Page
	{
        /// <summary>
        /// Static, so the nested XslParamField rows log through the same logger.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(XslParamsOnSubscription).FullName);

        private Table _table;

        /// <summary>
        /// ListItem(text) gives the placeholder the same text and value, which is why this string
        /// also serves as the validator's InitialValue.
        /// </summary>
        private const string EmptyListItem = "--- Velg ---";

        protected Panel _pnlContent;
        protected Button _btnSave;
        protected Button _btnReset;
        protected Label _lblMessage;

		/// <summary>
		/// The table is rebuilt on every request, including postbacks, so the rows exist when
		/// _btnSave_Click runs. Posted values survive because a row sets its initial text only on
		/// the first load.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
            Solnozo.Administrator.Controls.Breadcrumb.Reset();
            Solnozo.Administrator.Controls.Breadcrumb.Push(SessionData.CategoryName, null);
            Solnozo.Administrator.Controls.Breadcrumb.Push(Request.QueryString["Name"], null);

            Solnozo.Administrator.Controls.Breadcrumb.Push("Parametre", null);

			_lblMessage.Text = string.Empty;


            // SubscriptionID must be a valid Guid, or new Guid throws before anything is shown.
            var res = CoreService.Default.GetXslParams(new Guid(Request.QueryString["SubscriptionID"]), SessionData.Consumer.ConsumerID);
            if (!res.IsSuccess)
            {
                _pnlContent.Controls.Add(new LiteralControl("En feil oppstod: " + res.Message));
                _log.Error(res.Message);
                return;
            }

            if (res.Params == null || res.Params.Length == 0)
            {
                _pnlContent.Controls.Add(new LiteralControl("Ingen parametre for denne skjermdialogen."));
                _log.Debug("No params");
                return;
            }

            _table = new Table();
            _pnlContent.Controls.Add(_table);

            foreach (var param in res.Params)
            {
                // Hidden parameters get no row, so they are neither shown nor included in the
                // array sent on save.
                if (!param.Hidden)
                    _table.Rows.Add(new XslParamField(param));
            }

            // The save button is enabled only on this path, which is the only one where _table has
            // been built.
            _btnSave.Enabled = true;

        }

        protected void _btnSave_Click(object sender, EventArgs e)
        {
            var parameters = new List<Service.XslParam>();
            bool success = true;
            // The loop goes on after a failed row so that every invalid row shows its own error.
            // The success flag records whether any row failed.
            foreach (XslParamField field in _table.Rows)
            {
                if (!field.Save())
                    success = false;
                parameters.Add(field.Param);
            }

            if (success)
            {
                var result = CoreService.Default.SetXslParams(new Guid(Request.QueryString["SubscriptionID"]), parameters.ToArray(), SessionData.Consumer.ConsumerID);
                if (result.IsSuccess)
                    SetMessage("Verdier lagret", true);
                else
                    SetMessage("En feil oppstod ved lagring: " + result.Message, false);
            }
            else
                SetMessage("Verdiene ble ikke lagret fordi en eller flere av verdiene ikke har gyldig format.", false);
        }

        protected void _btnReset_Click(object sender, EventArgs e)
        {
            var result = CoreService.Default.ResetXslParams(new Guid(Request.QueryString["SubscriptionID"]), SessionData.Consumer.ConsumerID);
            if (result.IsSuccess)
            {
                // Redirecting to the same URL reloads the page as a fresh GET, so each row takes
                // its value again from the reset parameters.
                Response.Redirect(Page.Request.Url.AbsoluteUri);
            }
            else
                SetMessage("En feil oppstod ved nullstilling: " + result.Message, false);
        }

        /// <summary>
        /// Error messages are also written to the log, while success messages are only shown on the
        /// page.
        /// </summary>
        private void SetMessage(string message, bool success)
        {
            if (success)
            {
                _lblMessage.Text = message;
                _lblMessage.ForeColor = System.Drawing.Color.DarkGreen;
            }
            else
            {
                _lblMessage.Text = message;
                _lblMessage.ForeColor = System.Drawing.Color.Red;
                _log.Error(message);
            }
        }

        /// <summary>
        /// Implementing INamingContainer scopes each input's ID, which is the parameter name, to
        /// its row. That lets the RequiredFieldValidator find its input by that ID.
        /// </summary>
        public class XslParamField : TableRow, INamingContainer
        {
            private readonly Service.XslParam _param;
            private TextBox _txt;
            private ListControl _list;
            private Label _lblError;

            public Service.XslParam Param
            {
                get { return _param; }
            }

            public XslParamField(Service.XslParam param)
            {
                _param = param;
            }

            /// <summary>
            /// Builds four cells: the caption, the input, the required-field validator, and the
            /// error label followed by the description.
            /// </summary>
            protected override void CreateChildControls()
            {
                _log.DebugFormat("Loading: {0}={1}", _param.Name, _param.Value);

                TableCell c = new TableCell();
                SetCellStyle(c);
                Controls.Add(c);

                var l = new Label();
                c.Controls.Add(l);
                l.Text = _param.Caption;
                
                c = new TableCell();
                SetCellStyle(c);
                Controls.Add(c);

                if (HasOptions())
                {
                    // A single option becomes a one-item checkbox list, whose Text is "" when
                    // unchecked. Several options become a drop-down with the placeholder first.
                    if (_param.Options.Length == 1)
                    {
                        _list = new CheckBoxList();
                        _list.Items.Add(new ListItem(_param.Options[0].Name, _param.Options[0].Value));
                    }
                    else
                    {
                        _list = new DropDownList();
                        _list.Items.Add(new ListItem(EmptyListItem));
                        foreach (Service.Option o in _param.Options)
                            _list.Items.Add(new ListItem(o.Name, o.Value));
                    }

                    c.Controls.Add(_list);
                }
                else if (IsBoolean())
                {
                    // A boolean without options is one "Ja" checkbox whose value is "true".
                    _list = new CheckBoxList();
                    _list.Items.Add(new ListItem("Ja", "true"));                    
                    c.Controls.Add(_list);
                }
                else
                {
                    _txt = new TextBox();
                    c.Controls.Add(_txt);
                }

                ((Control)GetInput()).ID = _param.Name;



                c = new TableCell();
                SetCellStyle(c);
                Controls.Add(c);

                // A required parameter gets " *" after its caption. No validator is added for
                // checkbox lists, so a required checkbox is not checked by a validator.
                if (_param.Required)
                {
                    l.Text += " *";
                    RequiredFieldValidator rfv = new RequiredFieldValidator();
                    Control ctl = _list as Control ?? _txt as Control;
                    rfv.ControlToValidate = ctl.ID;
                    rfv.Text = "*";
                    // With InitialValue set to the placeholder, leaving the drop-down on "--- Velg
                    // ---" fails validation.
                    if (_list != null)
                        rfv.InitialValue = EmptyListItem;
                    // A CheckBoxList can't be validated by a RequiredFieldValidator.
                    if (!(_list is CheckBoxList))
                        c.Controls.Add(rfv);
                }

                c = new TableCell();
                SetCellStyle(c);
                Controls.Add(c);
                _lblError = new Label();
                _lblError.ForeColor = System.Drawing.Color.Red;
                c.Controls.Add(_lblError);
                _lblError.Text = null;

                l = new Label();
                c.Controls.Add(l);
                l.Text = _param.Description;

                // The field is filled only on the first load. The parameter's Value is preferred
                // over DefaultValue, and for a list, assigning Text selects the item with that
                // value.
                if (!Page.IsPostBack)
                    GetInput().Text = !string.IsNullOrEmpty(_param.Value) ? _param.Value : _param.DefaultValue;
            }

            static void SetCellStyle(TableCell cell)
            {
                cell.Attributes["valign"] = "top";
                cell.Style["border-bottom"] = "1px solid gray !important";
            }

            public void Refresh()
            {
                // Resets the input from the parameter in the same way as the first load.
                GetInput().Text = !string.IsNullOrEmpty(_param.Value) ? _param.Value : _param.DefaultValue;
            }

            bool IsBoolean()
            {
                return _param.Type == "xs:boolean";
            }

            bool HasOptions()
            {
                return _param.Options != null && _param.Options.Length > 0;
            }

            /// <summary>
            /// Normalizes the input value, validates it, and writes it to the parameter only when
            /// it passes. When it fails, the error label is set, the old value is kept and false is
            /// returned.
            /// </summary>
            public bool Save()
            {
                var input = GetInput();
                string val = input == null ? null : input.Text;
                
                // A boolean checkbox yields "true" when checked and "" when unchecked, and ""
                // becomes "false". A drop-down left on the placeholder at index 0 yields an empty
                // string.
                if (!HasOptions() && IsBoolean() && val != "true")
                    val = "false";
                else if (input is DropDownList && _list.SelectedIndex == 0) // EmptyListItem selected
                    val = string.Empty;

                // Empty values skip all validation and are stored as they are.
                if (!string.IsNullOrEmpty(val))
                {
                    bool isValid = true;
                    if (_param.Type == "xs:integer")
                    {
                        int i;
                        // For example, "12" and "-5" pass, while "12a" fails and so does
                        // "3000000000", which is outside the Int32 range.
                        isValid = Int32.TryParse(val, System.Globalization.NumberStyles.Integer, null, out i);
                    }

                    if (!isValid)
                    {
                        _lblError.Text = string.Format("'{0}' er ikke en gyldig {1}.", val, _param.Type);
                            
                        return false;
                    }

                    if (!string.IsNullOrEmpty(_param.RegEx))
                    {
                        // Regex.IsMatch succeeds when the pattern matches anywhere in the value,
                        // unless the pattern itself anchors the match.
                        if (!Regex.IsMatch(val, _param.RegEx))
                        {
                            _lblError.Text = string.Format("'{0}' er ikke en gyldig verdi for feltet ({1}).", val, _param.RegEx);
                            return false;
                        }
                    }
                }

                _param.Value = val;
                _log.DebugFormat("Saved: {0}={1}", _param.Name, _param.Value);
                return true;
            }

            // Either a textbox or listbox to input text in
            ITextControl GetInput()
            {
                // Returns the text box when one was created and the list otherwise. Both are null
                // before CreateChildControls has run.
                ITextControl i = _txt;
                return i ?? _list;
            }
        }
    }
}
