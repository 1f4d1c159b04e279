using System;
using System.Web.Services.Protocols;

using OBVITIX.Web.ErrorHandler;

namespace OBVITIX.Web.Service
{
	/// <summary>
	/// SOAPメッセージ処理の最後に、発生した例外をエラーハンドラへ渡すSoapExtension
	/// </summary>
	public class SoapExtension : System.Web.Services.Protocols.SoapExtension
	{
		/// <summary>
		/// 初期化処理（何もしない）
		/// </summary>
		/// <param name="initializer">GetInitializerが返した初期化データ</param>
		public override void Initialize(object initializer)
		{
		}

		/// <summary>
		/// SOAPメッセージの各ステージで呼ばれます。
		/// AfterSerializeで例外があれば、エラーハンドラで処理します。
		/// </summary>
		/// <param name="message">this is the soap message</param>
		public override void ProcessMessage(SoapMessage message)
		{
			switch (message.Stage)
			{

				// These stages need no work but must be listed, or the default branch would throw
				// for them.
				case SoapMessageStage.BeforeDeserialize:
					break;
				case SoapMessageStage.AfterDeserialize:
					break;
				case SoapMessageStage.BeforeSerialize:
					break;

				// the final step of the soap extension
				case SoapMessageStage.AfterSerialize:
					// エラー処理
					if (message.Exception != null)
					{
						// Exceptions are passed to the handler only at AfterSerialize, the last
						// stage.
						SoapErrorHandler handler = new SoapErrorHandler();
						handler.HandleError(message.Exception);
					}
					break;

				default:
					// Any stage not listed above is treated as an error.
					throw new ApplicationException();
			}
		}

		/// <summary>
		/// 初期化データを返します（なし）
		/// </summary>
		public override object GetInitializer(LogicalMethodInfo methodInfo, SoapExtensionAttribute attribute)
		{
			return null;
		}

		/// <summary>
		/// 初期化データを返します（なし）
		/// </summary>
		public override object GetInitializer(Type WebServiceType)
		{
			return null;
		}

	}
}
