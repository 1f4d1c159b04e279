/*
 * Holds error mail settings read from an errorMail section of a .NET configuration file, for
 * ErrorMail to merge. The config constructor gets the section's raw XML, reading it from the file
 * when the runtime returns none. SetField then scans that XML with an XmlReader and fills fields
 * by element name. Unset addresses stay null and lists stay empty, which the merge treats as
 * missing. ToStringField writes every field out as text.
 */
using System;
using System.Text;
using System.Net.Mail;
using System.Xml;
using log4net;
using OBVITIX.Log;

namespace OBVITIX.ErrorMail
{
	/// <summary> ファイル定義のエラーメール情報を格納するクラスです。</summary>
	public class ErrorMailSection
	{
		/// <summary>FROM（送信者メールアドレス）</summary>
		public MailAddress From = null;

		/// <summary> TO（送信先メールアドレス） </summary>
		public MailAddressCollection To = new MailAddressCollection();

		/// <summary> CC（副送信先メールアドレス） </summary>
		public MailAddressCollection CC = new MailAddressCollection();

		/// <summary> BCC（非表示送信先メールアドレス） </summary>
		public MailAddressCollection Bcc = new MailAddressCollection();

		/// <summary> Reply To（返信先メールアドレス） </summary>
		public MailAddress ReplyTo = null;

		/// <summary> Sender（差出人メールアドレス） </summary>
		public MailAddress Sender = null;

		/// <summary> サブジェクト（件名） </summary>
		public string Subject = null;

		/// <summary> コメント </summary>
		public string Comment = null;

		/// <summary> デフォルトコンストラクタです。</summary>
		public ErrorMailSection()
		{
		}

		/// <summary>XMLで書かれた定義ファイルから、エラーメールの情報を作成します。
		/// アプリケーションコンフィグ</summary>
		/// <param name="config">XML設定の書かれたアプリケーション定義ファイル</param>
		public ErrorMailSection(System.Configuration.Configuration config)
		{
			// アプリケーション定義ファイルを読み込む
			if (config == null) return;
			// A missing config or section leaves every field at its default, so the merge falls
			// through to the next source.
			System.Configuration.DefaultSection section =
					(System.Configuration.DefaultSection)config.GetSection("errorMail");
			if (section == null) return;
			// Mono の GetRawXml() は null を返すため、定義ファイルのセクションを設定する
			if (section.SectionInformation.GetRawXml() == null) section.SectionInformation.SetRawXml(System.Xml.Linq.XElement.Load(config.FilePath).Element("errorMail").ToString());
			// By this point the raw XML is set, either by the runtime or from the errorMail
			// element of the config file itself.
			SetField(section);
		}

		private void SetField(System.Configuration.DefaultSection section)
		{
			// フィールドに読み込んだ値をセットする
            using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(section.SectionInformation.GetRawXml())))
            {
                // Every start element at any depth is matched by name. from, replyto, sender,
                // subject and comment keep their last occurrence, while to, cc and bcc collect
                // every one.
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        switch (reader.Name)
                        {
                            case "from":
                                From = MakeMailAddress(reader);
                                break;
                            case "to":
                                To.Add(MakeMailAddress(reader));
                                break;
                            case "cc":
                                CC.Add(MakeMailAddress(reader));
                                break;
                            case "bcc":
                                Bcc.Add(MakeMailAddress(reader));
                                break;
                            case "replyto":
                                ReplyTo = MakeMailAddress(reader);
                                break;
                            case "sender":
                                Sender = MakeMailAddress(reader);
                                break;
                            case "subject":
                                Subject = reader.ReadString();
                                break;
                            case "comment":
                                // Same normalization as the section handler: line breaks become
                                // CRLF, doubled breaks collapse, and the ends are trimmed.
                                Comment = reader.ReadString().Replace('\r', '\n').Replace("\n\n", "\n").Trim('\n').Replace("\n", "\r\n");
                                break;
                        }
                    }
                }
            }
		}

		private MailAddress MakeMailAddress(XmlReader reader)
		{
		    // An element without an address attribute passes null to MailAddress, which throws,
		    // and SetField does not catch it. A display name, when given, is encoded ISO-2022-JP.
		    if (reader.GetAttribute("name") == null)
		        return new MailAddress(reader.GetAttribute("address"));
		    else
		        return new MailAddress(reader.GetAttribute("address"), reader.GetAttribute("name"), System.Text.Encoding.GetEncoding("iso-2022-jp"));
		}

		/// <summary> 文字列化します。</summary>
		/// <returns> 文字列</returns>
		public string ToStringField()
		{
			// Output has one line per single-value field, with "null" for unset ones, and a header
			// line per list followed by indented DisplayName and Address lines.
			StringBuilder sb = new StringBuilder();

			AppendMailAddressToString("From", From, sb);
			AppendMailAddressCollectionToString("To", To, sb);
			AppendMailAddressCollectionToString("CC", CC, sb);
			AppendMailAddressCollectionToString("Bcc", Bcc, sb);
			AppendMailAddressToString("ReplyTo", ReplyTo, sb);
			AppendMailAddressToString("Sender", Sender, sb);
			sb.AppendLine("Subject: " + ((Subject == null) ? "null" : Subject));
			sb.AppendLine("Comment: " + ((Comment == null) ? "null" : Comment));

			return sb.ToString();
		}

		/// <summary>
		/// Writes DisplayName and Address on one line, or "null" when the address is unset.
		/// </summary>
		private void AppendMailAddressToString(string fieldName, MailAddress address, StringBuilder sb)
		{
			sb.Append(fieldName + ": ");
			if (address == null) sb.AppendLine("null");
			else
			{
				sb.Append("DisplayName=" + address.DisplayName);
				sb.AppendLine(", Address=" + address.Address);
			}
		}

		/// <summary>
		/// An empty list prints only its header line.
		/// </summary>
		private void AppendMailAddressCollectionToString(string fieldName, MailAddressCollection addresses, StringBuilder sb)
		{
			sb.AppendLine(fieldName + ":");
			foreach (MailAddress address in addresses)
			{
				sb.Append("  DisplayName=" + address.DisplayName);
				sb.AppendLine(", Address=" + address.Address);
			}
		}
	}
}
