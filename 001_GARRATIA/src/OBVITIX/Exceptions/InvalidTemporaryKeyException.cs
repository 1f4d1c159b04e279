/*
 * Exception for a rejected temporary key; Message is overridden and builds its Japanese text
 * around the stored key on every read.
 */
namespace OBVITIX.Exceptions
{
    public class InvalidTemporaryKeyException : System.Exception
    {
        string mTargetKey;

        public InvalidTemporaryKeyException(string targetKey)
        {
            mTargetKey = targetKey;
        }
        public override string Message
        {
            get
            {
                return "一時キー" + mTargetKey + "は無効です。";
            }
        }
    }
}
