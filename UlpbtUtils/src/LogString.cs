namespace UlpbtUtils
{
    /// <summary>
    /// One log line as a row of LogGridView's grid (bound through its single Text column).
    /// </summary>
    public class LogString
    {
        public LogString(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }
}
