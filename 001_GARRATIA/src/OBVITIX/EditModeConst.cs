using System;

namespace OBVITIX
{
    /// <summary> 編集モードを表す定数を定義したクラスです。 </summary>
    [Obsolete("OBVITIX.Database.TableRowStatusを使ってください")]
    public class EditModeConst
    {
        /// <summary>新規。</summary>
        public const int NEW = 1;

        /// <summary>更新。</summary>
        public const int UPDATE = 2;

        /// <summary>削除。</summary>
        public const int DELETE = 9;
    }
}
