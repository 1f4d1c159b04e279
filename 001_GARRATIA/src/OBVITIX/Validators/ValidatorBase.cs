/*
 * Base class for validators that report a boolean result from Validate and collect message strings
 * in a list held by the instance.
 */
using System.Collections.Generic;

namespace OBVITIX.Validators
{
    /// <summary>
    /// バリデータ基底クラス
    /// 
    /// クラス作成上における注意点
    /// Validateメソッドは、エラー発生時もfalseを返却するように注意。
    /// falseを返却するパターンは、以下3つ。
    /// ・チェック対象の引数に不備がある場合（引数が足りない等）
    /// ・想定する例外が発生した場合
    /// ・実行環境そのものが満たされていない場合（実行権限、ファイルが無い等）
    /// ※サーバサイドのスクリプトの誤った記載方法、サーバサイドのプログラムのバグによる想定外のエラーに関して
    /// 　はフレームワークのマニュアルよりユーザにその情報を送信することを禁止しています。
    /// 　少なくとも、そういったエラーが発生した時は、
    /// 　SystemExceptionクラスを例外として、throwしなければなりません。
    /// </summary>
    public abstract class ValidatorBase
    {
        private List<string> errorMessages;
        public List<string> ErrorMessages
        {
            get { return errorMessages; }
            set { errorMessages = value; }
        }

        public ValidatorBase()
        {
            errorMessages = new List<string>();
        }

        public void Reset()
        {
            // Clears the current list in place, so a reference taken earlier from ErrorMessages is
            // emptied too; after the setter runs, the assigned list is the one cleared.
            errorMessages.Clear();
        }

        public abstract bool Validate();
    }
}
