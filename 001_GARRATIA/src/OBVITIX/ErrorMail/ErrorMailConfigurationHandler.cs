/*
 * Configuration section handler that turns an errorMail XML section into a MailMessage holding the
 * addresses, the subject and a normalized comment as the body.
 */
using System;
using System.Text;
using System.Configuration;
using System.Net.Mail;
using System.Xml;

namespace OBVITIX.ErrorMail
{
	public class ErrorMailConfigurationHandler : IConfigurationSectionHandler
	{
		public object Create(Object parent, Object configContext, XmlNode section)
		{
			MailMessage message = new MailMessage();

			// アドレスの設定
			XmlNode addressSection = section.SelectNodes("/errorMail/address").Item(0);
			foreach (XmlNode addressNode in addressSection)
			{
				// Text and comment nodes have no attribute collection, so they are skipped.
				if (addressNode.Attributes == null) continue;

				MailAddress address = null;
				// Without a name attribute the address has no display name; with one, the name is
				// encoded ISO-2022-JP.
				if (addressNode.Attributes["name"] == null)
					address = new MailAddress(addressNode.Attributes["address"].InnerText);
				else
					address = new MailAddress(
						addressNode.Attributes["address"].InnerText,
						addressNode.Attributes["name"].InnerText,
						System.Text.Encoding.GetEncoding("iso-2022-jp"));

				// null参照回避のswitch文
				switch (addressNode.Name)
				{
					case "from":
						message.From = address;
						break;
					case "to":
						message.To.Add(address);
						break;
					case "cc":
						message.CC.Add(address);
						break;
					case "bcc":
						message.Bcc.Add(address);
						break;
					case "replyto":
						message.ReplyTo = address;
						break;
					case "sender":
						message.Sender = address;
						break;
					default:
						// 何もしない
						break;
				}
			}

			// サブジェクト
			XmlNode subjectNode = section.SelectNodes("/errorMail/subject").Item(0);
			if (subjectNode != null)
				message.Subject = subjectNode.InnerText;

			// 本文部分（最終部分のみ）
			XmlNode commentNode = section.SelectNodes("/errorMail/comment").Item(0);
			if (commentNode != null)
				message.Body = commentNode.InnerText.Replace('\r', '\n').Replace("\n\n", "\n").Trim('\n').Replace("\n", "\r\n");
			return message;
		}
	}
}
