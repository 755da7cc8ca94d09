namespace DeltaViewer.ViewModel
{
    /// <summary>
    /// 例外が発生したときに表示させるウィンドウのビューモデルです。
    /// 実際には例外とは無関係に指定した文字列を表示させることが可能です。
    /// </summary>
    public class ExceptionWindow
    {
        /// <summary>
        /// スタックトレースも表示できるコンストラクタです。
        /// </summary>
        /// <param name="title">ウィンドウのタイトル</param>
        /// <param name="message">Messageブロックに表示させる文字列</param>
        /// <param name="stackTrace">stackTraceブロックに表示させる文字列</param>
        public ExceptionWindow(string title, string message, string stackTrace)
        {
            Message = message;
            Title = title;
            StackTrace = stackTrace;
        }

        /// <summary>
        /// スタックトレースを表示しないコンストラクタです。
        /// </summary>
        /// <param name="title">ウィンドウのタイトル</param>
        /// <param name="message">Messageブロックに表示させる文字列</param>
        public ExceptionWindow(string title, string message)
        {
            Message = message;
            Title = title;
        }

        /// <summary>
        /// ウィンドウのタイトルです。
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Messageブロックに表示させる文字列です。
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// StackTraceブロックに表示させる文字列です。
        /// </summary>
        public string StackTrace { get; }
    }
}
