/*
 * Sends a plain-text error mail built from merged configuration and swallows every failure. Send
 * creates the SMTP client, merges the base, common and built-in mail settings, fills a MailMessage
 * and sends it. A failure shows up only as a trace warning. The body is the DefaultErrorMail
 * header followed by the caller's message, encoded as ISO-2022-JP.
 */
using System;
using System.Text;

namespace OBVITIX.ErrorMail
{
	/// <summary> エラーメール送信に使用するプロパティを保持するクラスです。</summary>
	public class ErrorMail
	{
		/// <summary>
		/// The message is appended after the header; a null message adds nothing, because string
		/// concatenation treats null as empty.
		/// </summary>
		public static void Send(string message)
		{
			// メール送信を行います。
			// 失敗しても処理に影響がないように、メール送信処理はTry/Catchで囲んでいます。
			try
			{
				// SmtpClientを作成
				System.Net.Mail.SmtpClient smtpClient = GetSmtpClient();
				ErrorMailSection mailSection = MargeErrorMailSection();
				System.Net.Mail.MailMessage mailMessage = new System.Net.Mail.MailMessage();
				EditMailMessage(mailMessage, mailSection, message);
				smtpClient.Send(mailMessage);
			}
			catch (Exception ex)
			{
				// エラーが続けて発生しないように、Traceに出力するだけ
				System.Diagnostics.Trace.TraceWarning(ex.ToString());
			}
		}

		private static System.Net.Mail.SmtpClient GetSmtpClient()
		{
			// SmtpClient作成
			System.Net.Mail.SmtpClient smtpClient = new System.Net.Mail.SmtpClient();

			// 現状アプリケーション定義ファイルに設定されていない場合、共通設定から取得
			// 実装方法はNLogメール送信機能が変わり次第、適宜変更してください
			bool setDefualt = true;
			// The client counts as configured only when the setting its delivery method needs is
			// present: a pickup directory for SpecifiedPickupDirectory, otherwise a host.
			if (smtpClient.DeliveryMethod == System.Net.Mail.SmtpDeliveryMethod.SpecifiedPickupDirectory)
			{
				if (smtpClient.PickupDirectoryLocation == null || smtpClient.PickupDirectoryLocation == string.Empty)
					setDefualt = false;
			}
			else
			{
				if (smtpClient.Host == null || smtpClient.Host == string.Empty)
					setDefualt = false;
			}

			// When that setting is missing, every SMTP value is replaced from the common config's
			// mailSettings section, credentials included.
			if (setDefualt == false)
			{
				Config.ConfigFile commonConfig = Config.ConfigFactory.GetConfig();
				System.Configuration.Configuration config = commonConfig.GetCommonConfig();
				if (config != null)
				{
					System.Net.Configuration.SmtpSection mailConfig = (System.Net.Configuration.SmtpSection)config.GetSection("system.net/mailSettings/smtp");
					smtpClient.DeliveryMethod = mailConfig.DeliveryMethod;
					smtpClient.Host = mailConfig.Network.Host;
					smtpClient.Port = mailConfig.Network.Port;
					//↓常に取得したuser名とパスワードを設定します
					smtpClient.UseDefaultCredentials = mailConfig.Network.DefaultCredentials;
					smtpClient.Credentials = new System.Net.NetworkCredential(mailConfig.Network.UserName, mailConfig.Network.Password);
					smtpClient.PickupDirectoryLocation = mailConfig.SpecifiedPickupDirectory.PickupDirectoryLocation;
				}
			}
			return smtpClient;
		}

		private static void EditMailMessage(System.Net.Mail.MailMessage mailMessage, ErrorMailSection section, string message)
		{
			// メールメッセージの編集
			mailMessage.From = section.From;

			for (int i = 0; i < section.To.Count; i++)
				mailMessage.To.Add(section.To[i]);
			for (int i = 0; i < section.CC.Count; i++)
				mailMessage.CC.Add(section.CC[i]);
			for (int i = 0; i < section.Bcc.Count; i++)
				mailMessage.Bcc.Add(section.Bcc[i]);
			if (section.ReplyTo != null) mailMessage.ReplyTo = section.ReplyTo; // Mono は null を受け付けない
			mailMessage.Sender = section.Sender;

			// 件名
			mailMessage.Subject = "<" + System.Environment.MachineName + ">" + section.Subject;
			// The subject set above carries the machine name: machine WEB01 with subject "Error"
			// gives "<WEB01>Error", and the subject is encoded ISO-2022-JP.
			mailMessage.SubjectEncoding = System.Text.Encoding.GetEncoding("iso-2022-jp");

			// 本文
			string body = DefaultErrorMail.MakeDefaultBody(section.Comment);
			body += message;

			// Body stays empty; the text goes out only as a text/plain ISO-2022-JP alternate view.
			// Seven-bit transfer encoding fits because ISO-2022-JP output uses only 7-bit bytes.
			mailMessage.Body = string.Empty;
			System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("iso-2022-jp");
			byte[] buf = encoding.GetBytes(body);
			System.Net.Mail.AlternateView view = new System.Net.Mail.AlternateView(
				new System.IO.MemoryStream(buf), new System.Net.Mime.ContentType("text/plain; charset=iso-2022-jp"));
			view.TransferEncoding = System.Net.Mime.TransferEncoding.SevenBit;
			mailMessage.AlternateViews.Add(view);
		}

		/// <summary>
		/// Merges settings field by field in priority order: base, then common, then built-in
		/// defaults. getAnyCommon becomes true when From or To came from base or common config, and
		/// once it is true, CC, Bcc, ReplyTo, Sender and Comment never take defaults. Example: if
		/// base gives only To, From comes from the defaults but the default CC is not added.
		/// Subject always falls back to the default.
		/// </summary>
		private static ErrorMailSection MargeErrorMailSection()
		{
			Config.ConfigFile commonConfig = Config.ConfigFactory.GetConfig();
			// base取得
			System.Configuration.Configuration base_ = commonConfig.GetBaseConfig();
			ErrorMailSection baseSection = new ErrorMailSection(base_);
			// メールコンフィグ取得
			System.Configuration.Configuration common = commonConfig.GetCommonConfig();
			ErrorMailSection commonSection = new ErrorMailSection(common);
			// デフォルト値
			ErrorMailSection defaultSection = DefaultErrorMail.MakeErrorMailSection();

			bool getAnyCommon = false;
			if (baseSection.From == null) baseSection.From = commonSection.From;
			if (baseSection.From == null) baseSection.From = defaultSection.From;
			else getAnyCommon = true;
			// This assigns the common section's collection object itself, not a copy of its
			// addresses.
			if (baseSection.To.Count == 0) baseSection.To = commonSection.To;
			if (baseSection.To.Count == 0) baseSection.To = defaultSection.To;
			else getAnyCommon = true;
			if (baseSection.CC.Count == 0) baseSection.CC = commonSection.CC;
			if (!getAnyCommon && baseSection.CC.Count == 0) baseSection.CC = defaultSection.CC;
			if (baseSection.Bcc.Count == 0) baseSection.Bcc = commonSection.Bcc;
			if (!getAnyCommon && baseSection.Bcc.Count == 0) baseSection.Bcc = defaultSection.Bcc;
			if (baseSection.ReplyTo == null) baseSection.ReplyTo = commonSection.ReplyTo;
			if (!getAnyCommon && baseSection.ReplyTo == null) baseSection.ReplyTo = defaultSection.ReplyTo;
			if (baseSection.Sender == null) baseSection.Sender = commonSection.Sender;
			if (!getAnyCommon && baseSection.Sender == null) baseSection.Sender = defaultSection.Sender;
			if (baseSection.Subject == null) baseSection.Subject = commonSection.Subject;
			if (baseSection.Subject == null) baseSection.Subject = defaultSection.Subject;
			// コメント
			if (baseSection.Comment == null) baseSection.Comment = commonSection.Comment;
			if (!getAnyCommon && baseSection.Comment == null) baseSection.Comment = defaultSection.Comment;

			return baseSection;
		}
	}
}
