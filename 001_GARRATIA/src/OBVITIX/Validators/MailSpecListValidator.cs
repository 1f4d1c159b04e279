/*
 * Checks a comma-separated list of mail addresses. Each entry may be a bare address, "name
 * address" or "name <address>". Every non-empty entry is split into a display name and an address;
 * the address goes through StringUtil.ToNarrow, loses its angle brackets and is matched against a
 * pattern. Addresses that fail are collected into a single error message, and any exception gives
 * the generic format message.
 */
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
				string[] entries = StringUtil.Split(s, ",");
				int count = entries.Length;

				string entry;
				StringBuilder invalidMails = new StringBuilder();
				string name, mail;
				int index;


				StringBuilder normalized = new StringBuilder();
				
				for (int i = 0; i < count; i++) {
					
					entry = StringUtil.Trim(entries[i]);
					if (entry == "") continue;


					// The last "<" splits the entry, so for "Sales <addr>" the name is "Sales "
					// and the mail is "<addr>"; the brackets are removed below.
					index = entry.LastIndexOf("<");
					if (index < 0) {
						// Without "<", the last space splits the entry, so "Sales Team addr" gives
						// the name "Sales Team"; with no space at all, the whole entry is the
						// address.
						index = entry.LastIndexOf(" ");
						if (index < 0) {
							name = "";
							mail = entry;
						} else {
							name = entry.Substring(0, index);
							mail = entry.Substring(index +1);
						}
					} else {
						name = entry.Substring(0, index);
						mail = entry.Substring(index);
					}

					name = StringUtil.Trim(name);
					name = name.Replace("\"", "");
					mail = StringUtil.ToNarrow(mail);
					mail = mail.Replace("<", "");
					mail = mail.Replace(">", "");

					// The domain needs at least one dot and must end in lowercase letters only, so
					// an address ending in ".COM" or with a host but no dot fails.
					Regex r = new Regex(@"^[A-Za-z0-9!#$%&'*+\-\/=?^_`{|}]+(\.?[A-Za-z0-9!#$%&'*+\-\/=?^_`{|}]+)*@(([A-Za-z0-9][A-Za-z0-9\-_]*\.)+[a-z]+)$");
					if (!r.IsMatch(mail)) {

						// Failing addresses are listed in their narrowed, unbracketed form,
						// separated by "、".
						if (invalidMails.Length > 0) invalidMails.Append("、");
						invalidMails.Append(mail);
						if (normalized.Length > 0) normalized.Append(",");
						normalized.Append(entry);

					} else {
						if (normalized.Length > 0) normalized.Append(",");
						if (name == "") {
							normalized.Append(mail);
						} else {
							normalized.Append(name + " <" + mail + ">");
						}
					}
				}

				if (invalidMails.Length > 0) {
					this.ErrorMessage = mProperty.DisplayName + " アドレス " + invalidMails.ToString() + " が正しくありません。";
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
