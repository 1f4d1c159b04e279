namespace OBVITIX.Batch
{
    /// <summary>
    /// バッチ処理を定義する抽象クラス
    /// <remarks>
    /// バッチ処理は以下の流れで動作する
    /// <br/>
    /// <br/>
    /// １：システムからBatchProcessクラスが呼ばれ、Initializeメソッドが実行される
    /// <br/>
    /// ２：Mainが実行される
    /// <br/>
    /// ３：システムが終了状態と終了メッセージを書き込む
    /// <br/>
    /// ４：Terminate()が呼ばれる
    /// <br/>
    /// </remarks>
    /// </summary>
    public abstract class BatchProcess
    {
        /// <summary>
        /// 正常終了時のステータスコード
        /// </summary>
        public const int STATUS_NORMAL = 0;
        /// <summary>
        /// 最終メッセージ
        /// </summary>
        protected string lastMessage;
        /// <summary>
        /// Callers can only read these; subclasses set the protected fields.
        /// </summary>
        public string LastMessage { get { return lastMessage; } }

        /// <summary>
        /// 最終ステータスコード
        /// </summary>
        protected int lastStatus;
        public int LastStatus { get { return lastStatus; } }
        /// <summary>
        /// 初期処理を実装する
        /// </summary>
        protected abstract void Initialize();
        /// <summary>
        /// 実処理を実装する
        /// </summary>
        protected abstract void Main();
        /// <summary>
        /// 終了処理を実装する
        /// </summary>
        protected abstract void Terminate();


        public BatchProcess()
        {
            // A process that never sets these reports a normal status with an empty message.
            lastMessage = "";
            lastStatus = STATUS_NORMAL;
        }
        /// <summary>
        /// 処理を開始する
        /// </summary>
        public virtual void Start()
        {
            // Terminate runs only if Initialize and Main both return normally; an exception from
            // either skips it.
            Initialize();
            Main();
            Terminate();
        }
    }
}
