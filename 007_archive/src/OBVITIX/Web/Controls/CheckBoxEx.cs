/*
 * Renders a checkbox input and its label inside two nested span wrappers, writing the HTML text
 * directly in RenderControl. Its settings are persisted manually in view state as one ordered
 * list, and SaveViewState and LoadViewState must agree on the slot order. On postback the checked
 * state comes from the request: SetChecked reads the form field named by GroupName and checks
 * whether this box's Value is among the comma-separated posted values. Several boxes that share a
 * GroupName post under one name, and each finds its own value in that list.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;

using AttributeCollection = System.Web.UI.AttributeCollection;

namespace OBVITIX.Web.Controls
{
    /// <summary>
    /// CheckBoxEx の概要の説明です。
    /// </summary>
    [DefaultProperty("Checked"), ToolboxData("<{0}:CheckBoxEx runat=server></{0}:CheckBoxEx>")]
    public class CheckBoxEx : System.Web.UI.Control
    {
        /// <summary>
        /// Empty means no explicit value, and the Value getter then falls back to UniqueID.
        /// </summary>
        protected string mValue = "";

        protected string mText = "";
        protected bool mChecked = false;

        /// <summary>
        /// Empty means the GroupName getter falls back to ClientID. That name is used for the
        /// input's name attribute and for the form lookup in SetChecked.
        /// </summary>
        protected string mGroupName = "";
        /// <summary>
        /// Each collection is backed by its own StateBag, not by the control's ViewState. This is
        /// why SaveViewState and LoadViewState copy the pairs by hand.
        /// </summary>
        protected AttributeCollection mAttributes = new AttributeCollection(new StateBag());
        protected AttributeCollection mLabelAttributes = new AttributeCollection(new StateBag());

        protected string mToolTip = "";
        protected string mLabelCssClass = "";
        protected string mMainCssClass = "";
        /// <summary>
        /// Right writes the box before its label, and Left writes the label before the box.
        /// </summary>
        protected TextAlign mTextAlign = TextAlign.Right;

        /// <summary>
        /// Name/value pairs are written as "name:value;" inside a style attribute: MainStyle on the
        /// wrapper span, LabelStyle on the label span.
        /// </summary>
        protected NameValueCollection mMainStyle = new NameValueCollection();
        protected NameValueCollection mLabelStyle = new NameValueCollection();

        public NameValueCollection MainStyle
        {
            get { return mMainStyle; }
            set { mMainStyle = value; }
        }

        public NameValueCollection LabelStyle
        {
            get { return mLabelStyle; }
            set { mLabelStyle = value; }
        }

        public string Value
        {
            get
            {
                // Example: with no Value set, a box whose UniqueID is "ctl00$chk1" posts
                // "ctl00$chk1". SetChecked compares against that same string, so it still
                // round-trips.
                if (mValue == "")
                    return this.UniqueID;
                else
                    return mValue;
            }
            set
            {
                mValue = value;
            }
        }

        public string Text
        {
            get { return mText; }
            set { mText = value; }
        }

        public string GroupName
        {
            get
            {
                // While ClientID is non-empty this getter never returns "". The UniqueID fallbacks
                // in RenderControl and SetChecked are therefore reached only when ClientID is
                // empty too.
                if (mGroupName == "")
                    return this.ClientID;
                else
                    return mGroupName;
            }
            set
            {
                mGroupName = value;
            }
        }

        public bool Checked
        {
            get { return mChecked; }
            set { mChecked = value; }
        }

        public string LabelCssClass
        {
            get { return mLabelCssClass; }
            set { mLabelCssClass = value; }
        }

        public string MainCssClass
        {
            get { return mMainCssClass; }
            set { mMainCssClass = value; }
        }

        public TextAlign TextAlign
        {
            get { return mTextAlign; }
            set { mTextAlign = value; }
        }

        public AttributeCollection Attributes
        {
            get { return mAttributes; }
            set { mAttributes = value; }
        }

        public AttributeCollection LabelAttributes
        {
            get { return mLabelAttributes; }
            set { mLabelAttributes = value; }
        }

        public string ToolTip
        {
            get { return mToolTip; }
            set { mToolTip = value; }
        }


        private string RenderCheckBox()
        {
            return "";
        }
        private string RenderLabel()
        {
            return "";
        }
        private string RenderMain()
        {
            return "";
        }

        /// <summary>
        /// Overrides RenderControl itself and never calls the base. Nothing is written when Visible
        /// is false, and child controls are not rendered.
        /// </summary>
        public override void RenderControl(HtmlTextWriter writer)
        {
            //html
            if (this.Visible)
            {
                string tChecked = "";
                // tGroupName is computed here, but the format call below passes the GroupName
                // property for the name slot.
                string tGroupName = GroupName;
                if (tGroupName == "")
                    tGroupName = this.UniqueID;
                // "checked" fills slot {3} as a bare attribute. When unchecked, the slot is left
                // empty.
                if (Checked)
                    tChecked = "checked";
                StringBuilder controlBuf = new StringBuilder();
                StringBuilder labelBuf = new StringBuilder();
                // Slots in order: id is ClientID, name is GroupName, value is Value, {3} is the
                // checked flag, and {4} holds extra attributes. The label's for attribute points
                // at the same ClientID, so clicking the text toggles the box.
                string htmlFormatCheckBox = @"<span><input type=""checkbox"" id=""{0}"" name=""{1}"" value=""{2}"" {3} class=""CheckBoxEx_Control"" {4}  /></span>";
                StringBuilder addInnerAttributes = new StringBuilder();
                // Each attribute is appended as ` name="value"`, with the value written exactly as
                // stored.
                if (this.Attributes.Count > 0)
                {
                    IEnumerator ie = this.Attributes.Keys.GetEnumerator();
                    while (ie.MoveNext())
                    {
                        string tn = ie.Current.ToString();
                        string tv = this.Attributes[tn];
                        addInnerAttributes.Append(" " + tn + "=\"" + tv + "\"");
                    }
                }
                controlBuf.Append(string.Format(htmlFormatCheckBox, ClientID, GroupName, Value, tChecked, addInnerAttributes.ToString()));
                string htmlFormatLabel = @"<span id=""{0}"" class=""{1}""{2}><label for=""{3}"" {4}>{5}</label></span> ";
                string tLabelCssClasses = "CheckBoxEx_Label";
                // Example: LabelCssClass "big" gives class="CheckBoxEx_Label big". When it is
                // empty, only the fixed class is used.
                if (mLabelCssClass != string.Empty)
                    tLabelCssClasses += " " + mLabelCssClass;
                StringBuilder tLabelStyleBuf = new StringBuilder();
                // The label's style attribute is written only when LabelStyle has entries.
                // Example: color=red and width=5em give ` style="color:red;width:5em;"`.
                if (mLabelStyle.Count > 0)
                {
                    tLabelStyleBuf.Append(" style=\"");
                    foreach (object obj in mLabelStyle.Keys)
                    {
                        string key = (string)obj;
                        tLabelStyleBuf.Append(key + ":");
                        tLabelStyleBuf.Append(mLabelStyle[key] + ";");
                    }
                    tLabelStyleBuf.Append("\"");
                }
                StringBuilder addInnerLabelAttributes = new StringBuilder();
                if (LabelAttributes.Count > 0)
                {
                    IEnumerator ie = LabelAttributes.Keys.GetEnumerator();
                    while (ie.MoveNext())
                    {
                        string tn = ie.Current.ToString();
                        string tv = LabelAttributes[tn];
                        addInnerLabelAttributes.Append(" " + tn + "=\"" + tv + "\"");
                    }
                }
                // The label span gets id ClientID + "_Label", so it does not clash with the
                // input's id.
                labelBuf.Append(string.Format(htmlFormatLabel, ClientID + "_Label", tLabelCssClasses, tLabelStyleBuf.ToString(), ClientID, addInnerLabelAttributes.ToString(), Text));
                StringBuilder styleBuf = new StringBuilder();
                // Unlike the label, the wrapper's style attribute is always written. With no
                // MainStyle entries it comes out as style="".
                foreach (object obj in mMainStyle.Keys)
                {
                    string key = (string)obj;
                    styleBuf.Append(key + ":");
                    styleBuf.Append(mMainStyle[key] + ";");
                }
                string tMainCssClasses = "CheckBoxEx_Wrapper";
                if (mMainCssClass != string.Empty)
                {
                    tMainCssClasses += " " + mMainCssClass;
                }
                // コントロール全体
                writer.Write(@"<span class=""CheckBoxEx""  >");

                writer.Write(@"<span class=""" + tMainCssClasses + @"""");
                writer.Write(@" style=""" + styleBuf.ToString() + @"""");

                writer.Write(@">");
                if (mTextAlign == TextAlign.Right)
                {
                    writer.Write(controlBuf.ToString());
                    writer.Write(labelBuf.ToString());
                }
                else if (mTextAlign == TextAlign.Left)
                {
                    writer.Write(labelBuf.ToString());
                    writer.Write(controlBuf.ToString());
                }
                writer.Write(@"</span>");
                writer.Write(@"</span>");
                // The trailing newline follows the closing spans and affects only the source
                // layout of the page.
                writer.WriteLine();
            }
            
        }


        /// <summary>
        /// ビューステートからデータを復元します。
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            // With no saved state, every field keeps the value it had from its initializer or from
            // properties set before this call.
            if (savedState == null)
                return;
            // Slot 0 is the base state, then the fields follow in SaveViewState's order. Each
            // later slot is read only if the list is long enough, so a shorter list leaves the
            // remaining fields unchanged.
            ArrayList allStates = (ArrayList)savedState;
            base.LoadViewState(allStates[0]);
            int index = 1;
            if (allStates.Count > index)
                mValue = (string)allStates[index];
            index++;
            if (allStates.Count > index)
                mChecked = (bool)allStates[index];
            index++;
            if (allStates.Count > index)
                mText = (string)allStates[index];
            index++;
            if (allStates.Count > index)
                mGroupName = (string)allStates[index];
            index++;
            if (allStates.Count > index)
            {
                // The attributes are stored as a flat list of alternating keys and values.
                // Example: ["onclick","f()","tabindex","2"] gives two attributes. The collection
                // is replaced outright, so attributes added before this point are dropped.
                ArrayList tmp = (ArrayList)allStates[index];
                mAttributes = new AttributeCollection(new StateBag());
                for (int tCnt = 0; tCnt < tmp.Count; tCnt += 2)
                {
                    mAttributes[(string)tmp[tCnt]] = (string)tmp[tCnt + 1];
                }
            }
            index++;
            if (allStates.Count > index)
            {
                ArrayList tmp = (ArrayList)allStates[index];
                mLabelAttributes = new AttributeCollection(new StateBag());
                for (int tCnt = 0; tCnt < tmp.Count; tCnt += 2)
                {
                    mLabelAttributes[(string)tmp[tCnt]] = (string)tmp[tCnt + 1];
                }
            }
            index++;
            if (allStates.Count > index)
                mToolTip = (string)allStates[index];
            index++;
            // TextAlign was saved as a boxed enum value, and this cast reads it back.
            if (allStates.Count > index)
                mTextAlign = (TextAlign)allStates[index];
            index++;
            if (allStates.Count > index)
                mMainCssClass = (string)allStates[index];
            index++;
            if (allStates.Count > index)
                mLabelCssClass = (string)allStates[index];
            index++;
            if (allStates.Count > index)
            {
                ArrayList tmp = (ArrayList)allStates[index];
                mMainStyle = new NameValueCollection();
                for (int tCnt = 0; tCnt < tmp.Count; tCnt += 2)
                {
                    mMainStyle[(string)tmp[tCnt]] = (string)tmp[tCnt + 1];
                }
            }
            index++;
            if (allStates.Count > index)
            {
                ArrayList tmp = (ArrayList)allStates[index];
                mLabelStyle = new NameValueCollection();
                for (int tCnt = 0; tCnt < tmp.Count; tCnt += 2)
                {
                    mLabelStyle[(string)tmp[tCnt]] = (string)tmp[tCnt + 1];
                }
            }
            // SetChecked runs after the saved fields are restored, so the posted form value takes
            // priority over the saved mChecked. OnLoad calls it again later in the page lifecycle;
            // both calls read the same form data and reach the same result.
            if (Page.IsPostBack)
            {
                // ロード時、POSSTされていたら、チェックボックスの値セットする。
                SetChecked();
            }
        }

        /// <summary>
        /// ビューステート(OutPut変数status)にデータを保存します。
        /// </summary>
        protected override object SaveViewState()
        {
            // The order in which items are added here is the contract that LoadViewState reads by
            // index. Adding or moving a field means changing both methods together.
            Object baseState = base.SaveViewState();
            ArrayList allStates = new ArrayList();
            allStates.Add(baseState);
            allStates.Add(mValue);
            allStates.Add(mChecked);
            allStates.Add(mText);
            allStates.Add(mGroupName);
            // Each collection is flattened into alternating key and value entries, because
            // LoadViewState reads them back two at a time.
            ArrayList tmp = new ArrayList();
            foreach (object obj in mAttributes.Keys)
            {
                string key = (string)obj;
                tmp.Add(key);
                tmp.Add(mAttributes[key]);
            }
            allStates.Add(tmp);

            tmp = new ArrayList();
            foreach (object obj in mLabelAttributes.Keys)
            {
                string key = (string)obj;
                tmp.Add(key);
                tmp.Add(mLabelAttributes[key]);
            }
            allStates.Add(tmp);

            allStates.Add(mToolTip);
            allStates.Add(mTextAlign);
            allStates.Add(mMainCssClass);
            allStates.Add(mLabelCssClass);

            tmp = new ArrayList();
            foreach (object obj in mMainStyle.Keys)
            {
                string key = (string)obj;
                tmp.Add(key);
                tmp.Add(mMainStyle[key]);
            }
            allStates.Add(tmp);
            tmp = new ArrayList();
            foreach (object obj in mLabelStyle.Keys)
            {
                string key = (string)obj;
                tmp.Add(key);
                tmp.Add(mLabelStyle[key]);
            }
            allStates.Add(tmp);
            return allStates;

        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Calling SetChecked here also covers postbacks on which LoadViewState is not invoked,
            // for example when view state is disabled.
            SetChecked();
        }
        // POSTされた値から、チェック状態を設定する。
        protected void SetChecked()
        {
            // On a first request, Checked keeps whatever value the page or view state gave it.
            if (Page.IsPostBack == false)
                return;
            string tGroupName = GroupName;
            if (tGroupName == "")
                tGroupName = this.UniqueID;
            // Browsers leave unchecked boxes out of the post. Values posted for the same field
            // name come back from Request.Form joined by commas.
            string data = Page.Request.Form[tGroupName];
            if (data == null)
            {
                // If the field is missing, no box with this name was checked, so this one is
                // cleared.
                Checked = false;
                return;
            }
            else
            {
                Checked = false;
                // Example: the post gives "a,b,c". A box with Value "b" becomes checked, and one
                // with Value "d" stays false. A Value that contains a comma is split apart in the
                // post, so it never matches.
                string[] tArray = data.Split(',');
                for (int tCnt = 0; tCnt < tArray.Length; tCnt++)
                {
                    if (Value == tArray[tCnt])
                    {
                        Checked = true;
                        break;
                    }
                }
            }
        }
    }
}
