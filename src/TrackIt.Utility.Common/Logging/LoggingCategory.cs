namespace TrackIt.Utility.Common.Logging
{
    /// <summary>
    /// Names a group of log messages, such as the messages meant for the user.
    /// </summary>
    public class LoggingCategory
    {
        private string _name;

        public string Name
        {
            get { return _name; }
        }

        public LoggingCategory(string name)
        {
            _name = name;
        }
    }
}
