namespace OBVITIX.Validators {
    using System;
    using System.Text;

	using OBVITIX.FieldProperties;
	using OBVITIX.Util;
	using System.Text.RegularExpressions;



	public class MailSpecListValidator : StringFieldValidator{
		public MailSpecListValidator() {
			mProperty = new StringFieldProperty();
		}

		public MailSpecListValidator(FieldProperty p) : base(p) {
		}

		public override bool ValidateFormat(object aValue) {

			this.ErrorMessage = "";

			try {
				if (aValue == null) return true;

				string s = StringUtil.Trim(aValue.ToString());
				string[] lst = StringUtil.Split(s, ",");
				int sz = lst.Length;

				string lsts;
				StringBuilder sb2 = new StringBuilder();
				string name, mail;
				int index;


				StringBuilder retw = new StringBuilder();
				
				for (int i = 0; i < sz; i++) {
					
					lsts = StringUtil.Trim(lst[i]);
					if (lsts == "") continue;


					index = lsts.LastIndexOf("<");
					if (index < 0) {
						index = lsts.LastIndexOf(" ");
						if (index < 0) {
							name = "";
							mail = lsts;
						} else {
							name = lsts.Substring(0, index);
							mail = lsts.Substring(index +1);
						}
					} else {
						name = lsts.Substring(0, index);
						mail = lsts.Substring(index);
					}

					name = StringUtil.Trim(name);
					name = name.Replace("\"", "");
					mail = StringUtil.ToNarrow(mail);
					mail = mail.Replace("<", "");
					mail = mail.Replace(">", "");

					Regex r = new Regex(@"^[A-Za-z0-9!#$%&'*+\-\/=?^_`{|}]+(\.?[A-Za-z0-9!#$%&'*+\-\/=?^_`{|}]+)*@(([A-Za-z0-9][A-Za-z0-9\-_]*\.)+[a-z]+)$");
					if (!r.IsMatch(mail)) {

						if (sb2.Length > 0) sb2.Append("、");
						sb2.Append(mail);
						if (retw.Length > 0) retw.Append(",");
						retw.Append(lsts);

					} else {
						if (retw.Length > 0) retw.Append(",");
						if (name == "") {
							retw.Append(mail);
						} else {
							retw.Append(name + " <" + mail + ">");
						}
					}
				}

				if (sb2.Length > 0) {
					this.ErrorMessage = mProperty.DisplayName + " アドレス " + sb2.ToString() + " が正しくありません。";
					return false;
				}
				return true;

			} catch {
				this.ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), mProperty.DisplayName);
				return false;
			}

		}

	}
}
