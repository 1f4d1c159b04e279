/*
 * Formats a ConnectionException three ways: for display, for logs and as XML. The display text is
 * just the exception message, while the log and XML forms add server, state, error number,
 * procedure and line number. The log form also lists every command text with each parameter's
 * name, type and value. All three need mException to hold a ConnectionException.
 */
using System.Text;
using OBVITIX.ErrorHandler;
using OBVITIX.Util;
using System.Xml;

namespace OBVITIX.Database
{
	public class ConnectionExceptionMessageBuilder : ErrorMessageBuilder
	{
		public override string BuildMessage()
		{
			return mException.Message;
		}

		public override string BuildLogMessage()
		{
			StringBuilder builder = new StringBuilder();
			// The direct cast throws InvalidCastException when mException is any other exception
			// type.
			ConnectionException e = (ConnectionException)mException;
			builder.AppendLine( BuildMessage() );
			builder.Append( "SERVER=" + e.Server );
			builder.Append( " STATE=" + e.State );
			builder.Append( " NUMBER =" + e.ErrorNumber );
			builder.Append( " AT " + e.Procedure + " LINE =" + e.LineNumber.ToString() );
			builder.AppendLine( "" );

			// Each command carried by the exception adds one "command text=" line, followed by one
			// line per parameter in the form "parameter NAME(TYPE) = VALUE".
			foreach (Command command in e.Commands)
			{
				builder.Append( "command text=" );
				builder.AppendLine( command.Text );

				foreach (Parameter param in command.Parameters)
				{
					builder.Append( "parameter " );
					builder.Append( param.ParameterName );
					builder.Append( "(" );
					builder.Append( param.ParameterType );
					builder.Append( ")" );
					builder.Append( " = " );
					builder.Append( StringUtil.StringValue( param.ParameterValue ) );
					builder.AppendLine( "" );

				}
			}

			return builder.ToString();
		}

		public override XmlNode BuildMessageAsXmlNode()
		{
			ConnectionException connectionException = mException as ConnectionException;

			// The base node is extended in place. The new elements are created through its
			// OwnerDocument because XmlNode.AppendChild rejects nodes that belong to a different
			// document.
			XmlNode node = base.BuildMessageAsXmlNode();
			XmlElement element = node.OwnerDocument.CreateElement( "server" );
			XmlText text = node.OwnerDocument.CreateTextNode( connectionException.Server );
			element.AppendChild( text );
			node.AppendChild( element );

			element = node.OwnerDocument.CreateElement( "state" );
			text = node.OwnerDocument.CreateTextNode( connectionException.State.ToString() );
			element.AppendChild( text );
			node.AppendChild( element );

			element = node.OwnerDocument.CreateElement( "errorNumber" );
			text = node.OwnerDocument.CreateTextNode( connectionException.ErrorNumber.ToString() );
			element.AppendChild( text );
			node.AppendChild( element );

			element = node.OwnerDocument.CreateElement( "procedure" );
			text = node.OwnerDocument.CreateTextNode( connectionException.Procedure );
			element.AppendChild( text );
			node.AppendChild( element );

			element = node.OwnerDocument.CreateElement( "lineNumber" );
			text = node.OwnerDocument.CreateTextNode( connectionException.LineNumber.ToString() );
			element.AppendChild( text );
			node.AppendChild( element );

			return node;
		}

	}
}
