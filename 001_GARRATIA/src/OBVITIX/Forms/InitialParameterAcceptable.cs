/*
 * Declares one method through which an implementing type receives InitialParameters values.
 */
using OBVITIX.Util;

namespace OBVITIX.Forms
{
    /// <summary>
    /// 初期指示パラメータ受渡可能インタフェース
    /// </summary>
    public interface InitialParameterAcceptable
    {
        void acceptParameters(InitialParameters parameter);
    }
}
