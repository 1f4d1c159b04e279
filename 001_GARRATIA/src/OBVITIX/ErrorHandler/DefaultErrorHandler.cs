using log4net;

using OBVITIX.Log;

namespace OBVITIX.ErrorHandler
{
	/// <summary>
	/// スーパークラスに例外出力機能を持たせるDefaultクラス
	/// アプリケーション側で参照する形を取る場合は永続化層でcatchして
	/// こちらのpublicメソッドを呼ぶようにします。
	/// アプリケーション固有の話を盛り込む場合はこのクラスを継承したものを
	/// 参照するようにし、Factoryを書き変えます。
	/// </summary>
	public class DefaultErrorHandler : ErrorHandler
	{
	}
}
