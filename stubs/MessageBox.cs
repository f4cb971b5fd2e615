// Stand-in for WPF's MessageBox, which doesn't run here: Show writes the caption and the text to
// standard error and answers OK.
namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK
    }

    public enum MessageBoxImage
    {
        Error
    }

    public enum MessageBoxResult
    {
        OK
    }

    /// <summary>
    /// 消息框的替身
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Console.Error.WriteLine(caption + " " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}
